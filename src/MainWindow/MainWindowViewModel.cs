/*
 * Runs one POS transaction session in the background and shows how it goes through the reactive
 * Status, Progress and IsBusy properties, which the window binds to. The constructor starts
 * Transact. Transact connects to the device, sends a configuration request, executes a Transaction
 * with this view model, and then closes the app. Each Assign*Params method builds a device Request
 * and calls Send, which throws unless the device acknowledged. GetResp, PrepareData and LogData
 * wrap the native D10Wrapper calls that fill a 4097-byte unmanaged buffer and turn it into hex
 * text. Close and Exit disconnect the POS and end the process, and the updater path downloads a
 * new executable and restarts.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Controls.ApplicationLifetimes;
using ReactiveUI;
using PelraRex;
using PelviNix.Device;
using PelviNix.Models;
using PelviNix.Service;
using PelviNix.Service.DeviceRequest;
using PelviNix.Setup;

namespace PelviNix.MainWindow
{
    public class MainWindowViewModel : ViewModelBase
    {
        private bool _isBusy;
        public ViewModelActivator Activator { get; }
        /// <summary>
        /// Shown until the first status update from the background session replaces it.
        /// </summary>
        private string _status = "POS'a Bağlanılıyor!";

        public string Status
        {
            get => _status;
            set => this.RaiseAndSetIfChanged(ref _status, value);
        }

        /// <summary>
        /// Starts at 1; in this class only KillAndExit changes it, and it sets it straight to 100.
        /// </summary>
        private int _progress = 1;

        public int Progress
        {
            get => _progress;
            set => this.RaiseAndSetIfChanged(ref _progress, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        private readonly WebTransaction _webTransaction;
        private readonly byte[] _bankCode;
        private readonly Logger _logger;
        private readonly string _startupPath;
        /// <summary>
        /// Built from the UdmUnit serial-port settings when the view model is created, but not
        /// opened until ConnectPos runs in Transact.
        /// </summary>
        public Pos Pos { get; } = new Pos(UdmUnit.ComPort, UdmUnit.BaudRate, UdmUnit.Parity, UdmUnit.DataBits, UdmUnit.StopBits);

        /// <summary>
        /// Stores the dependencies before starting Transact on the thread pool without awaiting it.
        /// The session therefore begins as soon as the view model exists, and every property update
        /// comes from a background thread.
        /// </summary>
        public MainWindowViewModel(WebTransaction webTransaction, byte[] bankCode, Logger logger, string startupPath)
        {
            _webTransaction = webTransaction;
            _bankCode = bankCode;
            _logger = logger;
            _startupPath = startupPath;
            Task.Run(Transact);
        }

        /// <summary>
        /// Leaves every dependency null and starts no session.
        /// </summary>
        public MainWindowViewModel()
        {
        }

        private async Task Transact()
        {

            // The steps run strictly in order: connect, configure, run the transaction, then
            // close. Any exception that escapes them only lands in Status. This path does not
            // close the app, so the message stays on screen.
            try
            {
                IsBusy = true;
                Pos.ConnectPos(UdmUnit.AckTimeout, UdmUnit.ConnType);
                // On failure this call closes the application itself rather than throwing.
                await SendConfiguration();

                await new Transaction(_webTransaction, this).Execute();
                await KillAndExit();
            }
            catch (Exception exc)
            {
                Status = exc.Message;
            }
        }

        /// <summary>
        /// Shows the message in the window and also appends it, timestamped, to the log file.
        /// </summary>
        public void SaveLog(string datastr)
        {
            Status = datastr;
            _logger.Log(datastr);
        }

        /// <summary>
        /// A non-success HTTP status returns without creating the file, and DownloadNewExeFile
        /// relies on the file being absent to detect that.
        /// </summary>
        private async Task DownloadAndSaveAsync(string url, string filePath)
        {
            var httpClient = new HttpClient();
            var response = await httpClient.GetAsync(url);
            if (!response.IsSuccessStatusCode)
                return;

            using var file = System.IO.File.Create(filePath);
            await response.Content.CopyToAsync(file);
        }

        /// <summary>
        /// Update flow: set aside any existing executable, download the new one to the startup
        /// path, then restart if the file now exists, or show an error and close if it does not.
        /// </summary>
        public async Task DownloadNewExeFile()
        {
            const string exeFileName = "PelviNixTEB.exe";

            var tempFile = "";

            Status = "Guncel Uygulama Indiriliyor...";

            try
            {
                // A file already at the target path is set aside first, so that only this download
                // counts as the update and the else branch below can restore it.
                if (System.IO.File.Exists(_startupPath + exeFileName))
                    AppLifeCycle.ChangeExeName(_startupPath + exeFileName);
                try
                {
                    var rand = new Random().Next();
                    // The random number becomes a query value, for example "?rand=12345", so
                    // repeated downloads use distinct URLs.
                    var url = UdmUnit.ApiUrlExe + "?rand=";
                    tempFile = _startupPath + exeFileName;
                    // Blocks until the download finishes. An exception from it surfaces wrapped in
                    // an AggregateException, but only after the finally block below has run.
                    DownloadAndSaveAsync(url + rand, tempFile).Wait();
                }
                finally
                {
                    // Success is judged only by a file existing at the target path, not by its
                    // contents.
                    if (System.IO.File.Exists(tempFile))
                    {
                        Status = "Guncelleme tamamlandi. Uygulama yeniden baslatiliyor...";
                        AppLifeCycle.RestartApplication();
                    }
                    else
                    {
                        AppLifeCycle.ChangeExeName(_startupPath + @"PelviNixTEB.old");
                        Status = "Dosya indirilemedi!";
                        SaveLog(Status);
                        await Close();
                    }
                }
            }
            catch
            {
                // The finally block runs first, so a download that leaves no file has already
                // reached Close, which ends the process through Environment.Exit. This catch
                // covers exceptions that get here some other way, such as from ChangeExeName
                // before the download.
                Status = "Uygulama Guncelleme Hatasi!";
                SaveLog(Status);
                await Close();
            }
        }

        /// <summary>
        /// Writes the code and description into the transaction's payment values, then blocks on
        /// SendReject and returns its result. The calling thread waits for the whole web call.
        /// </summary>
        public bool PrepareSendReject(string code, string description)
        {
            _webTransaction.PaymentValues.ErrorCode = code;
            _webTransaction.PaymentValues.ErrorDescription = description;
            return _webTransaction.SendReject().Result;

        }

        /// <summary>
        /// If building or sending the config request throws, for example on a device timeout, the
        /// method returns quietly without reading a reply. Otherwise it reads the device's reply
        /// with GetResp and formats a prepared config response as hex.
        /// </summary>
        private void SendConfiguration(string confType)
        {
            try
            {
                AssignConfigReqParams(confType);
            }
            catch (Exception)
            {
                return;
            }

            GetResp();
            this.LogData(PrepareData(UdmUnit.Dvcgmp3ConfigResp));
        }
        
        /// <summary>
        /// Connects to the POS and sends the configuration with the kilitPasifSlipAc setting. On
        /// any failure the exception message is shown for 500 ms, then replaced by a
        /// closed-connection notice, and Close ends the application.
        /// </summary>
        private async Task SendConfiguration()
        {
            try
            {
                Pos.ConnectPos(UdmUnit.AckTimeout, UdmUnit.ConnType);
                SendConfiguration(UdmUnit.kilitPasifSlipAc);
            }
            catch (Exception e)
            {
                Status = e.Message;
                await Task.Delay(500);
                Status = "Pos Baglantisi Kapali!";
                await Close();
            }
        }
        
        /// <summary>
        /// Zeroes a 4097-byte buffer, copies it into unmanaged memory, applies the ack and message
        /// timeouts, and asks the native layer for the device's next message. The buffer is freed
        /// before returning, so only the native return code leaves this method.
        /// </summary>
        public int GetResp()
        {
            uint tag = 0;
            uint requestTimeout = 0;
            uint ackTimeout = 0;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(13);

            LvData val = default;
            byte[] data = new byte[4097];
            Array.Fill(data, (byte) 0x00);
            val.Data = Request.ByteArrayToIntPtr(data);

            D10Wrapper.D10_SetAckDurationTimes(UdmUnit.AckTimeout);
            D10Wrapper.D10_SetMsgDurationTimes(UdmUnit.MsgTimeout);
            D10Wrapper.D10_GetDurationTimes(ref ackTimeout, ref requestTimeout);

            var rc = D10Wrapper.D10_GETRequestMessage(ref tag, ref val, sb);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(val.Data);
            return rc;
        }
        /// <summary>
        /// Does the same read as the other overload but hands the unmanaged buffer back in lvData,
        /// together with the message tag. The caller then owns lvData.Data and frees it with
        /// Marshal.FreeHGlobal.
        /// </summary>
        public int GetResp(out uint mainTag, out LvData lvData)
        {
            mainTag = 0;
            uint requestTimeout = 0;
            uint ackTimeout = 0;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(13);
            D10Wrapper.D10_SetAckDurationTimes(UdmUnit.AckTimeout);
            D10Wrapper.D10_SetMsgDurationTimes(UdmUnit.MsgTimeout);
            D10Wrapper.D10_GetDurationTimes(ref ackTimeout, ref requestTimeout);
            lvData = new LvData {Data = Request.ByteArrayToIntPtr(new byte[4097])};
            return D10Wrapper.D10_GETRequestMessage(ref mainTag, ref lvData, sb);
        }

        /// <summary>
        /// Copies DataL bytes out of the native buffer and formats them as space-separated hex; for
        /// example, {0x0A, 0xFF} gives "0A FF".
        /// </summary>
        public static string LogData(ref LvData data)
        {
            byte[] tmp = new byte[data.DataL];
            System.Runtime.InteropServices.Marshal.Copy(data.Data, tmp, 0, (int) data.DataL);
            return BitConverter.ToString(tmp).Replace("-", " ");
        }

        /// <summary>
        /// Adds " XX" for each byte, with a leading space, and stops once a run of 20 zero bytes
        /// ends at index i. It then drops the last 13 entries (39 characters). For {0x01, 0x02}
        /// followed by 38 zeros, the check first passes at i = 21, when t holds 21 entries, and the
        /// result is " 01 02 00 00 00 00 00 00". An array with no such run is printed in full.
        /// Request.FindTag parses this format.
        /// </summary>
        public string LogData(byte[] data)
        {
            var t = "";
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 19 && data.Skip(i - 19).Take(20).All(b => b == 0))
                {
                    t = t[..^39];
                    break;
                }

                t += " " + data[i].ToString("X2");
            }

            return t;
        }

        /// <summary>
        /// Returns a managed copy and frees the native buffer right away, so the caller has nothing
        /// to release.
        /// </summary>
        public static byte[] PrepareData(int msgType)
        {
            var tmp = PrepareData(msgType, out var lvData);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(lvData.Data);
            return tmp;
        }

        /// <summary>
        /// Asks the native layer to fill a fresh 4097-byte buffer with a message of msgType. The
        /// returned copy is one byte longer than DataL, so DataL = 10 gives 11 bytes ending in a
        /// zero. The caller owns lvData.Data and must free it.
        /// </summary>
        public static byte[] PrepareData(int msgType, out LvData lvData)
        {
            D10Wrapper.D10_SetMsgDurationTimes(UdmUnit.MsgTimeout);
            lvData = new LvData {Data = Request.ByteArrayToIntPtr(new byte[4097])};
            D10Wrapper.D10_Prepare_Msg(msgType, ref lvData);
            byte[] tmp = new byte[lvData.DataL + 1];
            System.Runtime.InteropServices.Marshal.Copy(lvData.Data, tmp, 0, (int) lvData.DataL);
            return tmp;
        }

        /// <summary>
        /// Resets the tag table through UdmUnit.TagInitialize before sending, as the copy, daylight
        /// and config paths do; the save and slip paths do not. Each Send throws unless the device
        /// acknowledged, so these methods return only on success.
        /// </summary>
        public void AssignPaymentParams()
        {
            UdmUnit.TagInitialize();
            new PayRequest(_bankCode, _webTransaction).Send();
        }

        public void AssignSaveReqParams()
        {
            new SaveRequest(_bankCode, _webTransaction, this).Send();
        }

        public void AssignSlipReqParams(string data)
        {
            new SlipRequest(_bankCode, data).Send();
        }

        public void AssignAdditionalCopyParams()
        {
            UdmUnit.TagInitialize();
            new CopyPrintRequest(_bankCode, _webTransaction).Send();
        }


        public void AssignDaylightReqParams()
        {
            UdmUnit.TagInitialize();
            new DaylightRequest(_bankCode).Send();
        }
        
        private void AssignConfigReqParams(string req)
        {
            UdmUnit.TagInitialize();
            new ConfigRequest(_bankCode, req).Send();
        }

        /// <summary>
        /// Waits 2.5 s before disconnecting the POS. A native SEHException from the disconnect is
        /// only logged, and Exit runs in every case, so the process ends even when disconnecting
        /// fails.
        /// </summary>
        public async Task Close()
        {
            try
            {
                await Task.Delay(2500);
                Pos.DisconnectPos();
            }
            catch (System.Runtime.InteropServices.SEHException)
            {
                _logger.Log("SEHException occured while killing the app.");
            }
            finally
            {
                Exit();
            }
        }

        /// <summary>
        /// Shuts down the desktop lifetime when there is one, then runs AppLifeCycle.KillTask for
        /// the startup path. After both, Environment.Exit(0) ends the process.
        /// </summary>
        private void Exit()
        {
            if (Avalonia.Application.Current.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                desktop.Shutdown();
            }
            AppLifeCycle.KillTask(_startupPath);
            Environment.Exit(0);
        }

        /// <summary>
        /// Marks the session as finished in the UI before closing.
        /// </summary>
        public async Task KillAndExit()
        {
            IsBusy = false;
            Progress = 100;
            await Close();
        }
    }
}
