/*
 * Runs one terminal session from start to finish. Execute checks the app permission, the version,
 * the invoice and the terminal link in that order, waits, and then takes one of three branches:
 * duplicate slip, GunSonuIstek, or payment. Each device step goes through _mainVm: it assigns the
 * request parameters, calls GetResp, turns the reply into a string with LogData, and reads tagged
 * values from that string with Request.FindTag. Results are written into
 * _webTransaction.PaymentValues, which the server calls SendPut, SendPayment and SendDaylight then
 * use. Most failure paths send the Eot byte, set and log a status, and end the run through
 * KillAndExit or Close.
 */
using PelraRex;
using PelviNix.Device;
using PelviNix.MainWindow;
using PelviNix.Service.DeviceRequest;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace PelviNix.Service
{
    /// <summary>
    /// Every step reads and writes _webTransaction.PaymentValues, so the order of calls in Execute
    /// decides which fields are already filled when a server call runs.
    /// </summary>
    public class Transaction
    {
        /// <summary>
        /// Carries PaymentValues, which the branches fill from device replies, and makes the server
        /// calls that send them.
        /// </summary>
        private readonly WebTransaction _webTransaction;

        /// <summary>
        /// Provides device requests and replies, status text, logging, and the calls that end the
        /// run.
        /// </summary>
        private readonly MainWindowViewModel _mainVm;

        /// <summary>
        /// Only stores the two references. Nothing is checked and no call is made until Execute
        /// runs.
        /// </summary>
        public Transaction(WebTransaction webTransaction, MainWindowViewModel mainVm)
        {
            _webTransaction = webTransaction;
            _mainVm = mainVm;
        }

        /// <summary>
        /// Each guard has already reported and ended the run when it returns false, so Execute only
        /// stops. SlipType is tested before GunSonuIstek, so when both are set only the duplicate
        /// slip runs.
        /// </summary>
        public async Task Execute()
        {
            if (!await ValidateApp())
            {
                return;
            }

            // The version is checked next. A failed lookup or an update ends the run.
            if (!await ValidateVersion())
            {
                return;
            }

            // GetInvoice passes without a server call under DevDebug, or for a GunSonuIstek run
            // without SlipType.
            if (!await GetInvoice())
            {
                return;
            }

            if (!await ValidatePosConnection())
            {
                return;
            }

            // The fixed pause comes after the link check and before any device request.
            await WaitForPos();

            if (_webTransaction.PaymentValues.SlipType)
            {
                await DuplicateSlipRequest();
            }
            else if (_webTransaction.PaymentValues.GunSonuIstek)
            {
                await GunSonuIstek();
            }
            else
            {
                // With neither flag set, the payment branch runs, and PaymentType picks a sale, an
                // installment sale or a cancel.
                await HandlePayment();
            }
        }

        /// <summary>
        /// Loops only on TimeoutException, up to three attempts in all. tryCount goes 1, 2, then 3,
        /// and the third timeout ends the run with code 0104. Every other outcome leaves either by
        /// return or by the break at the bottom, and only that break leads on to SaveValue and
        /// Print.
        /// </summary>
        private async Task HandlePayment()
        {
            var tryCount = 0;
            while (true)
            {
                // An unknown PaymentType keeps the current status text.
                _mainVm.Status = _webTransaction.PaymentValues.PaymentType switch
                {
                    "01" => "Satis Islemi Gerceklestiriliyor",
                    "02" => "Taksitli Satis Islemi Gerceklestiriliyor",
                    "30" => "Iptal Islemi Gerceklestiriliyor",
                    _ => _mainVm.Status,
                };

                try
                {
                    // The parameters are assigned again on every attempt, so a retry sends a fresh
                    // request.
                    _mainVm.AssignPaymentParams();

                    // rc above zero means a reply came. Zero and negative values are handled by
                    // the branches further down.
                    var rc = _mainVm.GetResp(out var mainTag, out var data);

                    // The container tag is only checked when rc is above zero. A reply with any
                    // other tag counts as incomplete and ends the run with 0101.
                    if (rc > 0 && mainTag != UdmUnit.Dvcgmp3PayResp)
                    {
                        await HandleError("0101", "Istek Cevabi Bilgileri Eksik!", "Istek Cevabi Bilgileri Eksik!", "");
                        return;
                    }

                    // LogData reads the unmanaged buffer into a string before it is freed, so
                    // nothing may read data.Data after FreeHGlobal.
                    var datastr = MainWindowViewModel.LogData(ref data);
                    Marshal.FreeHGlobal(data.Data);

                    _mainVm.SaveLog(datastr);

                    if (rc > 0)
                    {
                        // rc 4 is treated as a user cancel. Code 0004 goes to the server through
                        // SendPut, not through PrepareSendReject.
                        if (rc == 4) // 4 User Cancelled
                        {
                            D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                            _mainVm.Status = "Islem Sonlandiriliyor...";
                            _webTransaction.PaymentValues.ErrorCode = "0004";
                            _webTransaction.PaymentValues.ErrorDescription = "Siparis Iptal Edildi!";
                            await _webTransaction.SendPut();
                            await _mainVm.KillAndExit();
                            return;
                        }
                        else // Other codes
                        {

                            // Each value is pulled from the reply by its tag. The values passed
                            // through HexToAscii arrive as hex text and become characters, while
                            // the others are kept as found. An odd-length hex value makes
                            // HexToAscii throw, which lands in the general catch below with code
                            // 0105.
                            _webTransaction.PaymentValues.SeqNo = Request.FindTag(datastr, "DF 82 08");
                            _webTransaction.PaymentValues.MerchantId = HexToAscii(Request.FindTag(datastr, "DF EE 08"));
                            _webTransaction.PaymentValues.TerminalId = HexToAscii(Request.FindTag(datastr, "DF EE 09"));
                            _webTransaction.PaymentValues.AuthCode = HexToAscii(Request.FindTag(datastr, "DF EE 1D"));
                            _webTransaction.PaymentValues.RefNo = Request.FindTag(datastr, "DF EE 30");
                            _webTransaction.PaymentValues.CardPan = HexToAscii(Request.FindTag(datastr, "DF EE 10"));
                            _webTransaction.PaymentValues.BatchNo = Request.FindTag(datastr, "DF EE 0A");
                            _webTransaction.PaymentValues.StanNo = Request.FindTag(datastr, "DF EE 0B");
                            _webTransaction.PaymentValues.InsCount = Request.FindTag(datastr, "DF EE 13", addSpaces: true);
                            // The values of two tags are joined with one space to form
                            // SlipDateTime.
                            _webTransaction.PaymentValues.SlipDateTime = Request.FindTag(datastr, "DF EE 11") + " " + Request.FindTag(datastr, "DF EE 12");
                            var respCode = Request.FindTag(datastr, "DF EE 26");

                            // Seven response codes pass: empty, 00, 08, 11, 3030, 3038 and 3131.
                            // Any other code, for example 05, goes to HandleError as the
                            // errorCode, with the "Istek Cevabi: " prefix.
                            if (respCode != "" && respCode != "00" && respCode != "08" && respCode != "11" && respCode != "3030" && respCode != "3038" && respCode != "3131")
                            {
                                await HandleError(respCode, "Provizyon Alinamadi!\r\nBankaniz Ile Iletisime Geciniz..", "Provizyon Alinamadi!", "Istek Cevabi: ");
                                return;
                            }

                            // The overload returns true when it has already ended the run. When it
                            // returns false, control leaves the if and reaches the break.
                            if (await HandlePayment(datastr, respCode)) return;
                        }

                    }
                    else if (rc == 0)
                    {
                        // A zero from GetResp is treated as a reply timeout. Unlike the
                        // negative-rc branch, this branch also closes the device link.
                        D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                        D10Wrapper.D10_CommsClose();
                        _mainVm.Status = "Istek Cevabi Zaman Asimina Ugradi!";
                        _mainVm.SaveLog(_mainVm.Status);
                        _webTransaction.PaymentValues.ErrorCode = "0102";
                        _webTransaction.PaymentValues.ErrorDescription = "Istek Cevabi Zaman Asimina Ugradi!";
                        await _webTransaction.SendPut();
                        await _mainVm.KillAndExit();
                        return;
                    }
                    else
                    {
                        // A negative rc means no reply, code 0103. The link is not closed here.
                        D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                        _mainVm.Status = "Istek Cevabi Alinamadi!";
                        _mainVm.SaveLog(_mainVm.Status);
                        _webTransaction.PaymentValues.ErrorCode = "0103";
                        _webTransaction.PaymentValues.ErrorDescription = "Istek Cevabi Alinamadi!";
                        await _webTransaction.SendPut();
                        await _mainVm.KillAndExit();
                        return;
                    }
                }
                catch (TimeoutException)
                {
                    // The counter is incremented before the test, so the first and second timeouts
                    // continue the loop and the third falls through. There is no delay, so each
                    // retry follows at once.
                    if (++tryCount != 3)
                        continue;

                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    D10Wrapper.D10_CommsClose();
                    _mainVm.Status = "Istek Zaman Asimina Ugradi!";
                    _mainVm.SaveLog(_mainVm.Status);
                    _webTransaction.PaymentValues.ErrorCode = "0104";
                    _webTransaction.PaymentValues.ErrorDescription = "Istek Zaman Asimina Ugradi!";
                    await _webTransaction.SendPut();
                    await _mainVm.KillAndExit();
                    return;
                }
                catch
                {
                    // Any other exception, including one from HexToAscii or from a device call,
                    // ends the run at once without a retry.
                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    _mainVm.Status = "Istek Basarisiz!";
                    _mainVm.SaveLog(_mainVm.Status);
                    _webTransaction.PaymentValues.ErrorCode = "0105";
                    _webTransaction.PaymentValues.ErrorDescription = "Istek Basarisiz!";
                    await _webTransaction.SendPut();
                    await _mainVm.KillAndExit();
                    return;
                }

                // Reached only when the overload returned false, meaning the tagged values passed
                // its checks.
                break;
            }

            // Printing happens only after the save step returns true.
            if (!await SaveValue())
                return;

            await Print();
        }

        /// <summary>
        /// Fixed 2000 ms pause. It does not query the device.
        /// </summary>
        private static async Task WaitForPos()
        {
            await Task.Delay(2000);
        }

        /// <summary>
        /// Sends the save request and checks its reply. Returns true only when the reply carries
        /// the save tag and its DF EE 29 status is none of the three listed failures. Every false
        /// return has already gone through HandleError, which ends the run.
        /// </summary>
        private async Task<bool> SaveValue()
        {
            try
            {
                _mainVm.AssignSaveReqParams();
                // The return code is not used here. Only the container tag decides.
                _mainVm.GetResp(out var mainTag, out var data);

                if (mainTag != UdmUnit.DVCGMP3_SAVE_RESP)
                {
                    _webTransaction.PaymentValues.ErrorDescription = "Kaydet Cevabi Bilgileri Eksik!";
                    await HandleError("1100", "Kaydet Cevabi Bilgileri Eksik!", "Kaydet Cevabi Bilgileri Eksik!", "");
                    return false;
                }

                var datastr = MainWindowViewModel.LogData(ref data);
                Marshal.FreeHGlobal(data.Data);

                _mainVm.SaveLog(datastr);
                // The status is copied into ErrorCode before the switch, so it is kept whichever
                // way the switch goes.
                var responseCode = Request.FindTag(datastr, "DF EE 29");

                _webTransaction.PaymentValues.ErrorCode = responseCode;

                switch (responseCode)
                {
                    case "0010":
                        // Codes at this stage get a 1 in front, which separates them from
                        // payment-stage codes. For example, 0010 is sent as 10010.
                        await HandleError("1" + responseCode, "Baglanti Kurulamadi!", "Baglanti Kurulamadi!", "Istek Cevabi: ");
                        return false;
                    case "0011":
                        await HandleError("1" + responseCode, "Cevap Alinamadi!", "Cevap Alinamadi!", "Istek Cevabi: ");
                        return false;
                    case "0041":
                        await HandleError("1" + responseCode, "Islem Yigina Kaydedilemedi!", "Islem Yigina Kaydedilemedi!", "Istek Cevabi: ");
                        return false;
                }
            }
            catch (TimeoutException)
            {
                await HandleError("1101", "Kaydet Istegi Zaman Asimina Ugradi!", "Kaydet Istegi Zaman Asimina Ugradi!", "");
                return false;
            }
            catch
            {
                await HandleError("1102", "Kaydet Istegi Basarisiz!", "Kaydet Istegi Basarisiz!", "");
                return false;
            }

            // Any other status, an empty one included, counts as saved.
            return true;
        }

        /// <summary>
        /// Reads the DF EE 29 status from the payment reply. The listed codes end the run through
        /// HandleError and return true. Otherwise respCode is checked again, then the parsed
        /// fields. If all fields are present and DevDebug is off, a cancel (PaymentType 30) goes
        /// out through PrepareSendReject and any other type through SendPayment. Returns false only
        /// when the caller should go on to SaveValue.
        /// </summary>
        private async Task<bool> HandlePayment(string data, string respCode)
        {
            var statusCode = Request.FindTag(data, "DF EE 29");

            switch (statusCode)
            {
                case "0010":
                    await HandleError(statusCode, "Baglanti Kurulamadi!", "Baglanti Kurulamadi!", "Istek Cevabi: ");
                    return true;
                case "0011":
                    await HandleError(statusCode, "Cevap Alinamadi!", "Cevap Alinamadi!", "Istek Cevabi: ");
                    return true;
                case "0020":
                    await HandleError(statusCode, "Gun Sonu Yapilmali!", "Gun Sonu Yapilmali!", "Istek Cevabi: ");
                    return true;
                case "0021":
                    await HandleError(statusCode, "Gun Sonu Hatali!", "Gun Sonu Hatali!", "Istek Cevabi: ");
                    return true;
                case "0030":
                    await HandleError(statusCode, "Terminal Keyleri Yuklenmeli!", "Terminal Keyleri Yuklenmeli!", "Istek Cevabi: ");
                    return true;
                case "0031":
                    await HandleError(statusCode, "Terminal Kurulum Yapilmali!", "Terminal Kurulum Yapilmali!", "Istek Cevabi: ");
                    return true;
                case "0032":
                    await HandleError(statusCode, "Terminal Key Exchange Yapilmali!", "Terminal Key Exchange Yapilmali!", "Istek Cevabi: ");
                    return true;
                case "0033":
                    await HandleError(statusCode, "Terminal Parametre Yuklenmeli/Guncellenmeli!", "Terminal Parametre Yuklenmeli/Guncellenmeli!", "Istek Cevabi: ");
                    return true;
                case "0040":
                    await HandleError(statusCode, "Islem Yigin Icerisinde Bulunamadi!", "Islem Yigin Icerisinde Bulunamadi!", "Istek Cevabi: ");
                    return true;
                case "0043":
                    await HandleError(statusCode, "Yiginda Islem Yok!", "Yiginda Islem Yok!", "Istek Cevabi: ");
                    return true;
                default:
                    {
                        // Same seven accepted codes as in the caller. Here the reject is sent with
                        // the fixed code 3936, and the run ends by Close rather than KillAndExit.
                        if (respCode != "" && respCode != "00" && respCode != "08" && respCode != "11" && respCode != "3030" && respCode != "3038" && respCode != "3131")
                        {
                            D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                            _mainVm.Status = "Istek Cevabi: Provizyon Alinamadi!\r\nBankaniz Ile Iletisime Geciniz.";
                            _mainVm.SaveLog(_mainVm.Status);

                            if (!_mainVm.PrepareSendReject("3936", "Provizyon Alinamadi!"))
                            {
                                _mainVm.SaveLog("Siparis Iptali Sunucuya Gönderilemedi!\r\n" +
                                _webTransaction.PaymentValues.ErrorDescription);
                            }

                            await _mainVm.Close();
                            return true;
                        }

                        // SeqNo, BatchNo and StanNo must parse as int, and AuthCode, RefNo and
                        // CardPan must not be blank. For example, a SeqNo of 00A1 fails TryParse
                        // and the run ends with code 0100.
                        if (int.TryParse(_webTransaction.PaymentValues.SeqNo, out _) &&
                            !string.IsNullOrWhiteSpace(_webTransaction.PaymentValues.AuthCode) &&
                            !string.IsNullOrWhiteSpace(_webTransaction.PaymentValues.RefNo) &&
                            !string.IsNullOrWhiteSpace(_webTransaction.PaymentValues.CardPan) &&
                            int.TryParse(_webTransaction.PaymentValues.BatchNo, out _) &&
                            int.TryParse(_webTransaction.PaymentValues.StanNo, out _))
                        {
                            // Under DevDebug no server call is made, and the method goes straight
                            // to return false.
                            if (!UdmUnit.DevDebug)
                            {
                                if (_webTransaction.PaymentValues.PaymentType == "30")
                                {
                                    // For PaymentType 30 the cancel goes out with an empty code
                                    // and message. A failure here ends the run by Close without
                                    // sending Eot.
                                    if (!_mainVm.PrepareSendReject("", ""))
                                    {
                                        _mainVm.Status = "Siparis Iptali Sunucuya Gönderilemedi!";
                                        _mainVm.SaveLog(_mainVm.Status);
                                        await _mainVm.Close();
                                        return true;
                                    }
                                }
                                else if (!await _webTransaction.SendPayment())
                                {
                                    // For other types, a failed SendPayment sends Eot and appends
                                    // ErrorDescription to the status before Close.
                                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                                    _mainVm.Status = "Veriler Sunucuya Gönderilemedi!\r\n" +
                                        _webTransaction.PaymentValues.ErrorDescription;
                                    _mainVm.SaveLog(_mainVm.Status);
                                    await _mainVm.Close();
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            await HandleError("0100", "Istek Cevabi Bilgileri Hatali!", "Istek Cevabi Bilgileri Hatali!", "");
                            return true;
                        }

                        // Returning false sends the caller to its break, and from there to
                        // SaveValue.
                        return false;
                    }
            }
        }

        /// <summary>
        /// Sends the slip request and reads the print reply. Only the two early exits call
        /// KillAndExit. The switch paths send Eot and set a status, but do not call KillAndExit or
        /// Close.
        /// </summary>
        private async Task Print()
        {
            uint mainTag;
            LvData data;
            var datastr = "";



            try
            {
                // If preparing the request throws, the order is rejected and the process is told
                // to exit.
                _mainVm.AssignSlipReqParams(_mainVm.LogData(MainWindowViewModel.PrepareData(UdmUnit.DVCGMP3_SAVE_REQ)));
            }
            catch (Exception)
            {
                _mainVm.PrepareSendReject("", "");
                _mainVm.Status = "Yazdir Cevabi Bilgileri Eksik!";
                _mainVm.SaveLog(_mainVm.Status);
                await _mainVm.KillAndExit();
                return;
            }

            // The reply is read only after the request parameters were assigned without an
            // exception.
            _mainVm.GetResp(out mainTag, out data);

            // As in HandlePayment, the string is taken before the buffer is freed.
            datastr = MainWindowViewModel.LogData(ref data);
            Marshal.FreeHGlobal(data.Data);
            _mainVm.SaveLog(datastr);

            // The print response has its own container tag. A mismatch is logged and ends the
            // run.
            if (mainTag != UdmUnit.DVCGMP3_PRINTOUT_RESP)
            {
                D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                _mainVm.Status = "Yazdir Cevabi Bilgileri Eksik!";
                _mainVm.SaveLog(_mainVm.Status);
                await _mainVm.KillAndExit();
                return;
            }

            // The DF EE 29 status picks the message. 0010, 0011 and 0042 each set their own
            // failure text.
            switch (Request.FindTag(datastr, "DF EE 29"))
            {
                case "0010":
                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    _mainVm.Status = "Yazdir Cevabi: Baglanti Kurulamadi!";
                    _mainVm.SaveLog(_mainVm.Status);
                    break;
                case "0011":
                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    _mainVm.Status = "Yazdir Cevabi: Cevap Alinamadi!";
                    _mainVm.SaveLog(_mainVm.Status);
                    break;
                case "0042":
                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    _mainVm.Status = "Yazdir Cevabi: Islem Yiginda Var, Slip Verilemiyor!";
                    _mainVm.SaveLog(_mainVm.Status);
                    break;
                default:
                    {
                        D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                        // Any other status that parses as an int counts as success, for example
                        // 0000. An empty or non-numeric value gives the failure text, and only
                        // that text is logged.
                        if (int.TryParse(Request.FindTag(datastr, "DF EE 29"), out _))
                            _mainVm.Status = "Islem Basarili.";
                        else
                        {
                            _mainVm.Status = "Islem Basarisiz!";
                            _mainVm.SaveLog(_mainVm.Status);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Takes two characters at a time, reads them as a base-16 number and appends the matching
        /// char, so 4142 gives AB. Input must have even length, because an odd length makes
        /// Substring throw ArgumentOutOfRangeException. A pair that is not hex throws
        /// FormatException. Empty input returns an empty string.
        /// </summary>
        private string HexToAscii(string hexString)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < hexString.Length; i += 2)
            {
                var hs = hexString.Substring(i, 2);
                sb.Append(Convert.ToChar(Convert.ToUInt32(hs, 16)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Asks the device for an extra copy of a slip. Every path through the try block ends the
        /// run with KillAndExit, and the loop repeats only on TimeoutException, up to three
        /// attempts. The reply is judged first by the DF EE 29 status, then by whether the FF 8E 74
        /// tag has content, and only then by rc.
        /// </summary>
        private async Task DuplicateSlipRequest()
        {
            int tryCount = 0;
            while (true)
            {
                _mainVm.Status = "Ek Nusha Aliniyor";

                try
                {
                    _mainVm.AssignAdditionalCopyParams();
                    // This GetResp overload returns only rc. The reply string is built from
                    // PrepareData with the copy-print tag.
                    var rc = _mainVm.GetResp();
                    var datastr = _mainVm.LogData(MainWindowViewModel.PrepareData(UdmUnit.DVCGMP3_COPY_PRINT_RESP));

                    _mainVm.SaveLog(datastr);

                    // 0040 and 0042 are compared after Trim, so padding around the status does not
                    // hide them.
                    if (Request.FindTag(datastr, "DF EE 29").Trim() == "0040")
                    {
                        D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                        _mainVm.Status = "Islem Batch Icerisinde Bulunamadi!";
                        _mainVm.SaveLog(_mainVm.Status);
                    }
                    else if (Request.FindTag(datastr, "DF EE 29").Trim() == "0042")
                    {
                        D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                        _mainVm.Status = "Islem Icin Slip Verilemiyor!";
                        _mainVm.SaveLog(_mainVm.Status);
                    }
                    else if (!string.IsNullOrWhiteSpace(Request.FindTag(datastr, "FF 8E 74", false)))
                    {
                        // rc above zero is the success path and only sends Eot, so the status
                        // keeps its earlier text.
                        switch (rc)
                        {
                            case > 0:
                                D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                                break;
                            case 0:
                                D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                                D10Wrapper.D10_CommsClose();
                                _mainVm.Status = "Ek Nusha Cevabi Zaman Asimina Ugradi!";
                                _mainVm.SaveLog(_mainVm.Status);
                                break;
                            default:
                                D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                                _mainVm.Status = "Ek Nusha Cevabi Alinamadi!";
                                _mainVm.SaveLog(_mainVm.Status);
                                break;
                        }
                    }
                    else
                    {
                        D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                        _mainVm.Status = "Ek Nusha Cevabi Bilgileri Eksik!";
                        _mainVm.SaveLog(_mainVm.Status);
                    }

                    await _mainVm.KillAndExit();
                    return;
                }
                catch (TimeoutException)
                {
                    // No Eot is sent between retries. The request is simply assigned and sent
                    // again.
                    tryCount++;

                    if (tryCount != 3)
                        continue;

                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    _mainVm.Status = "Ek Nusha Alimi Zaman Asimina Ugradi!";
                    _mainVm.SaveLog(_mainVm.Status);
                    await _mainVm.KillAndExit();
                    return;
                }
                catch
                {
                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    _mainVm.Status = "Ek Nusha Alinamadi!";
                    _mainVm.SaveLog(_mainVm.Status);
                    await _mainVm.KillAndExit();
                    return;
                }
            }
        }

        /// <summary>
        /// Waits one second before each attempt, sends the GunSonuIstek request and judges the
        /// reply, first by DF EE 29 status 0021, then by content in the FF 8E 75 tag, then by rc.
        /// Only rc above zero with that tag present calls SendDaylight. As in the duplicate slip,
        /// every path through the try block ends with KillAndExit, and a timeout retries up to
        /// three attempts.
        /// </summary>
        private async Task GunSonuIstek()
        {
            int tryCount = 0;
            while (true)
            {
                _mainVm.Status = "Gunsonu Aliniyor...";
                // The delay sits inside the loop, so each retry waits again.
                await Task.Delay(1000);

                try
                {
                    _mainVm.AssignDaylightReqParams();
                    var rc = _mainVm.GetResp();
                    var datastr = _mainVm.LogData(MainWindowViewModel.PrepareData(UdmUnit.DVCGMP3_BATCH_CLOSE_RESP));

                    _mainVm.SaveLog(datastr);

                    if (Request.FindTag(datastr, "DF EE 29").Trim() == "0021")
                    {
                        D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                        _mainVm.Status = "Gun Sonu Hatali!";
                        _mainVm.SaveLog(_mainVm.Status);
                    }
                    else if (!string.IsNullOrWhiteSpace(Request.FindTag(datastr, "FF 8E 75", false)))
                    {
                        switch (rc)
                        {
                            case > 0:
                                D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                                await _webTransaction.SendDaylight();
                                break;
                            case 0:
                                D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                                // A zero rc closes the device link as well as sending Eot.
                                D10Wrapper.D10_CommsClose();
                                _mainVm.Status = "Gunsonu Cevabi Zaman Asimina Ugradi!";
                                _mainVm.SaveLog(_mainVm.Status);
                                break;
                            default:
                                D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                                _mainVm.Status = "Gunsonu Cevabi Alinamadi!";
                                _mainVm.SaveLog(_mainVm.Status);
                                break;
                        }
                    }
                    else
                    {
                        D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                        _mainVm.Status = "Gun Sonu Cevabi Bilgileri Eksik!";
                        _mainVm.SaveLog(_mainVm.Status);
                    }

                    await _mainVm.KillAndExit();
                    return;
                }
                catch (TimeoutException)
                {
                    tryCount++;

                    if (tryCount != 3)
                        continue;

                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    // After the third timeout the link is also closed, which the duplicate-slip
                    // timeout exit does not do.
                    D10Wrapper.D10_CommsClose();
                    _mainVm.Status = "Gun Sonu Zaman Asimina Ugradi!";
                    _mainVm.SaveLog(_mainVm.Status);
                    await _mainVm.KillAndExit();
                    return;
                }
                catch (Exception)
                {
                    D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
                    _mainVm.Status = "Gun Sonu Alinamadi!";
                    _mainVm.SaveLog(_mainVm.Status);
                    await _mainVm.KillAndExit();
                    return;
                }
            }
        }

        /// <summary>
        /// Shared failure exit. It sends Eot, shows and logs the prefix followed by errorMessage,
        /// sends a reject with errorCode and errorMessage2, and then ends the run. A failed reject
        /// is only logged together with ErrorDescription, and KillAndExit runs either way. Callers
        /// pass an empty prefix to drop the default one.
        /// </summary>
        private async Task HandleError(string errorCode, string errorMessage, string errorMessage2, string prefix = "Istek Cevabi: ")
        {
            D10Wrapper.D10_SendByte(UdmUnit.Eot, 1);
            _mainVm.Status = prefix + errorMessage;
            _mainVm.SaveLog(_mainVm.Status);

            if (!_mainVm.PrepareSendReject(errorCode, errorMessage2))
            {
                _mainVm.SaveLog("Siparis Iptali Sunucuya Gönderilemedi!\r\n" +
                    _webTransaction.PaymentValues.ErrorDescription);
            }

            await _mainVm.KillAndExit();
        }

        /// <summary>
        /// Passes when Pos.PosConnected is set. Otherwise it reports code 500 to the server through
        /// SendPut and ends the run by Close rather than KillAndExit.
        /// </summary>
        private async Task<bool> ValidatePosConnection()
        {
            if (_mainVm.Pos.PosConnected) return true;
            _mainVm.Status = "Pos Baglantisi Kapali!";
            _webTransaction.PaymentValues.ErrorCode = "500";
            _webTransaction.PaymentValues.ErrorDescription = "Pos Baglantisi Kapali!";
            await _webTransaction.SendPut();
            await _mainVm.Close();
            return false;
        }

        private async Task<bool> ValidateVersion()
        {
            // DevDebug skips both the check and its server call.
            if (UdmUnit.DevDebug) return true;

            // A failed lookup stops the run. A version the lookup reports as not valid hands over
            // to the update, which ends the run.
            if (await _webTransaction.CheckVersion())
            {
                if (!_webTransaction.ValidVersion())
                {
                    await _mainVm.DownloadNewExeFile();
                    return false;
                }
            }
            else
            {
                // The status shows the address from RcVersion together with the failure text.
                _mainVm.Status = "Uygulama Versiyon Bilgisi Alinamadi!" + _webTransaction.RcVersion.AbsoluteUri;
                await _mainVm.KillAndExit();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the server for the invoice amount before the terminal is used. It is skipped under
        /// DevDebug, and when GunSonuIstek is set without SlipType, because Execute then takes the
        /// GunSonuIstek branch and not the payment.
        /// </summary>
        private async Task<bool> GetInvoice()
        {
            if (UdmUnit.DevDebug || (_webTransaction.PaymentValues.GunSonuIstek &&
                !_webTransaction.PaymentValues.SlipType)) return true;
            _mainVm.Status = "Siparis Kontrol Ediliyor...";

            if (await _webTransaction.GetInvoiceAmount())
                return true;

            _mainVm.Status = "Siparis Bilgisi Alinamadi!\r\n" + _webTransaction.PaymentValues.ErrorDescription;
            await _mainVm.KillAndExit();
            return false;
        }

        /// <summary>
        /// Acts on PaymentValues.Oturum. kontrol checks the app state and stops on failure.
        /// aktiflestir activates the app and always ends the run, whether it succeeds or fails, so
        /// no payment follows an activation. Any other value, null included, passes without a
        /// server call.
        /// </summary>
        private async Task<bool> ValidateApp()
        {
            switch (_webTransaction.PaymentValues.Oturum)
            {
                case "kontrol":
                    _mainVm.Status = "Uygulama Yetkisi Kontrol Ediliyor...";
                    if (!await _webTransaction.CheckAppState())
                    {
                        _mainVm.Status = _webTransaction.PaymentValues.ErrorDescription;
                        await _mainVm.KillAndExit();
                        return false;
                    }

                    break;
                case "aktiflestir":
                    {
                        _mainVm.Status = "Uygulama Aktiflestirliyor...";
                        if (await _webTransaction.ActivateApp())
                        {
                            // The device link is closed on both outcomes before the run ends.
                            D10Wrapper.D10_CommsClose();
                            _mainVm.Status = "Uygulama Aktiflestirme Basarili.";
                        }
                        else
                        {
                            D10Wrapper.D10_CommsClose();
                            _mainVm.Status = "Uygulama Aktiflestirilemedi!\r\n" + _webTransaction.PaymentValues.ErrorDescription;
                        }

                        await _mainVm.KillAndExit();
                        return false;
                    }
            }

            return true;
        }
    }
}
