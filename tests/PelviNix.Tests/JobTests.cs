/*
 * Runs the built program end to end. Each test seeds the platform replacement's data file through
 * the shared Platform fixture and launches the program with a query string through Run. It then
 * asserts on the order's stored status, payment, reject or lastError, the printer file, the log,
 * and whether a batch file appeared. Some tests also build a WebTransaction in process with Web to
 * check the exact error text of a platform call. Within a test the terminal's batch carries over
 * between runs, so the order of Run calls matters: a cancel needs the earlier sale.
 */
using PelraRex;
using PelviNix.Service;
using Xunit;

namespace PelviNix.Tests
{
    /// <summary>
    /// Each job run as the platform runs it: the built program as a process, against the platform
    /// replacement and the terminal stand-in, read back from their files and logs/log.txt.
    /// </summary>
    public class JobTests : IClassFixture<Platform>
    {
        private readonly Platform _p;

        public JobTests(Platform platform)
        {
            _p = platform;
            // xUnit builds this class anew for each test while the Platform fixture is shared, so
            // Reset clears the terminal's d10_ files to give each test an empty batch and printer.
            _p.Reset();
        }

        private static WebTransaction Web(string launch)
        {
            // The WebTransaction constructor reads UdmUnit.ExeParams, so it must be set first;
            // being static, it stays set for later tests in the process.
            UdmUnit.ExeParams = launch;
            return new WebTransaction(AppContext.BaseDirectory);
        }

        [Fact]
        public void Sale_IsPaidOnThePlatformAndPrinted()
        {
            // Each tuple holds the token, amount, payment type, instalment count and sequence
            // number; amount "1250" prints as 12,50 TL.
            _p.Orders(("ORD-1", "1250", "01", "", ""));

            _p.Run("token=ORD-1&method=satis");

            var order = _p.Order("ORD-1");
            Assert.Equal("paid", (string?) order["status"]);
            var payment = order["payment"]!;
            Assert.Equal("000001", (string?) payment["SeqNo"]);
            Assert.Equal("000001", (string?) payment["BatchNo"]);
            Assert.Equal("000001", (string?) payment["StanNo"]);
            Assert.Equal("A00001", (string?) payment["AuthCode"]);
            Assert.Equal("454360******1234", (string?) payment["CardPan"]);
            Assert.Equal("000000012345678", (string?) payment["MerchantId"]);
            Assert.Equal("PX000001", (string?) payment["TerminalId"]);
            // The replacement copies the payment's SeqNo onto the order, which the copy and cancel
            // tests rely on.
            Assert.Equal("000001", (string?) order["seqNo"]);
            Assert.Contains("SATIS\nSEQ NO: 000001", _p.Printer);
            Assert.Contains("TUTAR: 12,50 TL", _p.Printer);
            // The log holds terminal answers as spaced hex, the format FindTag reads in
            // RequestTests.
            Assert.Contains("DF EE 29 02 00 00", _p.Log);
        }

        [Fact]
        public void InstalmentSale_CarriesTheInstalmentCount()
        {
            _p.Orders(("ORD-2", "36000", "02", "3", ""));

            // Even without a method parameter the order is paid.
            _p.Run("token=ORD-2");

            Assert.Equal("paid", (string?) _p.Order("ORD-2")["status"]);
            // The program pads the count "3" to the field length, so the stored payment shows
            // "03".
            Assert.Equal("03", (string?) _p.Order("ORD-2")["payment"]!["InsCount"]);
            Assert.Contains("TAKSITLI SATIS", _p.Printer);
            Assert.Contains("TAKSIT: 3", _p.Printer);
        }

        [Fact]
        public void Cancellation_CancelsTheSaleOnce()
        {
            // ORD-C and ORD-D both name sequence 000001 with type "30", and only the first of them
            // may cancel the sale.
            _p.Orders(("ORD-1", "1250", "01", "", ""), ("ORD-C", "1250", "30", "", "000001"), ("ORD-D", "1250", "30", "", "000001"));
            _p.Run("token=ORD-1");

            _p.Run("token=ORD-C");
            _p.Run("token=ORD-D");

            // The replacement marks an order cancelled only when the DELETE body's ErrorCode is ""
            // and the order's type is "30"; otherwise it marks it rejected.
            Assert.Equal("cancelled", (string?) _p.Order("ORD-C")["status"]);
            Assert.Contains("IPTAL EDILEN SEQ NO: 000001", _p.Printer);
            Assert.Equal("rejected", (string?) _p.Order("ORD-D")["status"]);
            // The second cancel of the same sale comes back with ErrorCode 0040.
            Assert.Equal("0040", (string?) _p.Order("ORD-D")["reject"]!["ErrorCode"]);
        }

        [Fact]
        public void DuplicateSlip_PrintsACopyOfASlipInTheBatch()
        {
            _p.Orders(("ORD-1", "1250", "01", "", ""), ("ORD-X", "500", "01", "", "000077"));
            _p.Run("token=ORD-1");

            // The copy slip is found by the order's stored seqNo, 000001 from the sale just made.
            _p.Run("token=ORD-1&method=eknusha");
            Assert.Contains("EK NUSHA\nSATIS\nSEQ NO: 000001", _p.Printer);

            // ORD-X names 000077, which no sale in this batch has, so nothing with that number is
            // printed.
            _p.Run("token=ORD-X&method=eknusha");
            Assert.Contains("Islem Batch Icerisinde Bulunamadi!", _p.Log);
            Assert.DoesNotContain("000077", _p.Printer);
        }

        [Fact]
        public void EndOfDay_ClosesTheBatchAndTellsThePlatform()
        {
            _p.Orders(("ORD-1", "1250", "01", "", ""), ("ORD-2", "700", "01", "", ""));
            _p.Run("token=ORD-1");

            // Without a token, only the uid that Run appends (POS-7) is sent, and it is recorded
            // in the daylight list.
            _p.Run("method=gunsonu");

            // Only ORD-1 was paid before the close, giving one transaction totalling 12,50 TL in
            // batch 000001.
            Assert.Contains("GUN SONU RAPORU\nBATCH: 000001\nISLEM SAYISI: 1\nTOPLAM: 12,50 TL", _p.Printer);
            Assert.Equal("POS-7", (string?) _p.Read()["daylight"]![0]!["uid"]);
            _p.Run("token=ORD-2");
            // A sale after the close goes into the next batch, 000002.
            Assert.Equal("000002", (string?) _p.Order("ORD-2")["payment"]!["BatchNo"]);
        }

        [Fact]
        public void BankDecline_RejectsTheOrder()
        {
            _p.Orders(("ORD-1", "1250", "01", "", ""));

            // The environment variable makes the terminal answer with response code 05.
            _p.Run("token=ORD-1", ("D10_RESPONSE_CODE", "05"));

            Assert.Equal("rejected", (string?) _p.Order("ORD-1")["status"]);
            Assert.Equal("3035", (string?) _p.Order("ORD-1")["reject"]!["ErrorCode"]);
            Assert.Equal("Provizyon Alinamadi!", (string?) _p.Order("ORD-1")["reject"]!["ErrorDescription"]);
            // A declined payment prints nothing.
            Assert.Equal("", _p.Printer);
        }

        [Fact]
        public void CardholderCancel_IsTheOrdersLastError()
        {
            _p.Orders(("ORD-1", "1250", "01", "", ""));

            _p.Run("token=ORD-1", ("D10_CANCEL", "1"));

            // A cardholder cancel leaves the order without a status and records the PUT error as
            // its lastError.
            Assert.Null(_p.Order("ORD-1")["status"]);
            Assert.Equal("0004", (string?) _p.Order("ORD-1")["lastError"]!["ErrorCode"]);
        }

        [Fact]
        public async Task UnknownOrder_EndsBeforeTheTerminal()
        {
            _p.Orders(("ORD-1", "1250", "01", "", ""));
            var before = File.ReadAllText(_p.DataFile);

            _p.Run("token=NONE");

            // The data file must be byte-for-byte unchanged, because the replacement answers 404
            // before saving anything.
            Assert.Equal(before, File.ReadAllText(_p.DataFile));
            Assert.False(_p.TerminalUsed);
            // Repeats the failing call in process, pointed by api at the running replacement, to
            // check the exact message.
            var web = Web("token=NONE&uid=POS-7&api=" + _p.Url);
            Assert.False(await web.GetInvoiceAmount());
            Assert.Equal("Siparis Bulunamadi: NONE", web.PaymentValues.ErrorDescription);
        }

        [Theory]
        [InlineData("kontrol", "Uygulama Yetkisi Yok!")]
        [InlineData("aktiflestir", "Uygulama Aktiflestirilemez!")]
        public async Task Authorisation_IsRefused(string oturum, string refusal)
        {
            _p.Orders(("ORD-1", "1250", "01", "", ""));

            // Both oturum values lead to a platform check that the replacement always refuses with
            // 403.
            _p.Run("token=ORD-1&oturum=" + oturum);

            Assert.Null(_p.Order("ORD-1")["status"]);
            Assert.False(_p.TerminalUsed);
            var web = Web("token=ORD-1&uid=POS-7&oturum=" + oturum + "&api=" + _p.Url);
            Assert.False(oturum == "kontrol" ? await web.CheckAppState() : await web.ActivateApp());
            Assert.Equal(refusal, web.PaymentValues.ErrorDescription);
        }

        [Fact]
        public async Task VersionUnreachable_EndsWithoutAPayment()
        {
            _p.Orders(("ORD-1", "1250", "01", "", ""));
            // The port was free a moment ago, so the version check is expected to fail to connect.
            var api = "http://127.0.0.1:" + Platform.FreePort();

            _p.Run("token=ORD-1&uid=POS-7&api=" + api);

            Assert.Null(_p.Order("ORD-1")["status"]);
            Assert.False(_p.TerminalUsed);
            var web = Web("token=ORD-1&api=" + api);
            Assert.False(await web.CheckVersion());
            // RcVersion holds the address even though the call failed.
            Assert.Equal(api + UdmUnit.ApiUrlCheckVersion, web.RcVersion.AbsoluteUri);
        }

        [Fact]
        public void OtherVersion_UpdatesAndEndsWhenTheDownloadFails()
        {
            // Writes a version other than the built program's, so the run attempts an update.
            _p.Data("0.0.0.1", ("ORD-1", "1250", "01", "", ""));

            // The replacement maps no /missing path, so the download fails.
            _p.Run("token=ORD-1&exe=" + _p.Url + "/missing/PelviNix.exe");

            Assert.Contains("Uygulama Guncelleme Hatasi!", _p.Log);
            Assert.Null(_p.Order("ORD-1")["status"]);
            Assert.False(_p.TerminalUsed);

            // Earlier updates leave PelviNixTEB.exe and PelviNixTEB.old in the program's folder.
            var exe = Path.Combine(Platform.ProgramDir, "PelviNixTEB.exe");
            var old = Path.ChangeExtension(exe, ".old");
            File.WriteAllText(exe, "current");
            File.WriteAllText(old, "earlier");
            try
            {
                // Runs again with both files present; the download must fail and leave
                // PelviNixTEB.exe as it was.
                _p.Run("token=ORD-1&exe=" + _p.Url + "/missing/PelviNix.exe");

                Assert.Contains("Dosya indirilemedi!", _p.Log);
                Assert.Equal("current", File.ReadAllText(exe));
            }
            finally
            {
                // Removed so that later runs in ProgramDir start without them.
                File.Delete(exe);
                File.Delete(old);
            }
        }
    }
}
