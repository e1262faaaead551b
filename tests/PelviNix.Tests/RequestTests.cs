/*
 * Unit tests for Request.FindTag, which reads one tag's bytes from a logged answer string, and for
 * the padding that PosMessageUtility.GetEditHex gives values before they go into tags.
 */
using PelviNix.MainWindow;
using PelviNix.Service.DeviceRequest;
using Xunit;

namespace PelviNix.Tests
{
    public class RequestTests
    {
        // A payment answer as MainWindowViewModel.LogData writes it.
        private const string Answer = " FF 8E 72 13 DF 82 08 03 00 00 12 DF EE 1D 02 41 42 DF EE 26 02 30 35 00";

        [Fact]
        public void FindTag_ReadsAFieldAsHexTextByDefault()
        {
            // In Answer, DF 82 08 is followed by 03 and the bytes 00 00 12, which come back joined
            // as "000012".
            Assert.Equal("000012", Request.FindTag(Answer, "DF 82 08"));
            Assert.Equal("4142", Request.FindTag(Answer, "DF EE 1D"));
            Assert.Equal("3035", Request.FindTag(Answer, "DF EE 26"));
        }

        [Fact]
        public void FindTag_ReadsDecimalSpacedAndMissingFields()
        {
            // With false, the bytes 41 42 come back as the decimals 65 and 66; addSpaces keeps the
            // separators, and an absent tag gives "".
            Assert.Equal("6566", Request.FindTag(Answer, "DF EE 1D", false));
            Assert.Equal("00 00 12", Request.FindTag(Answer, "DF 82 08", addSpaces: true));
            Assert.Equal("", Request.FindTag(Answer, "DF EE 29"));
        }

        [Fact]
        public void GetEditHex_PadsToTheFieldLength()
        {
            // "1250" at length 6 is zero-filled on the left to 12 characters, while with the first
            // flag false "12" is filled on the right instead. Empty input stays empty only when
            // the first flag is true.
            Assert.Equal("000000001250", PosMessageUtility.GetEditHex("1250", 6, true, false));
            Assert.Equal("000031", PosMessageUtility.GetEditHex("1F", 3, true));
            Assert.Equal("", PosMessageUtility.GetEditHex("", 1, true, false));
            Assert.Equal("00", PosMessageUtility.GetEditHex("", 1, false, false));
            Assert.Equal("1200", PosMessageUtility.GetEditHex("12", 2, false, false));
        }
    }
}
