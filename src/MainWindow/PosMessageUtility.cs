/*
 * Zero-pads strings and turns padded hex text into zero-padded decimal digits for POS message
 * fields.
 */
using System.Globalization;

namespace PelviNix.MainWindow
{
    public static class PosMessageUtility
    {
        public static string LeftPad(string value, int len)
        {
            while (value.Length < len) value = "0" + value;
            return value;
        }

        public static string RightPad(string value, int len)
        {
            while (value.Length < len) value = value + "0";
            return value;
        }

        /// <summary>
        /// Pads val to len*2 characters. When convert is set, it reads that text as hex and
        /// left-pads the decimal value. For example, ("1A", 2, true) gives "001A", then 26, then
        /// "0026". Longer input is not cut down.
        /// </summary>
        public static string GetEditHex(string val, int len, bool useLeftPad, bool convert = true)
        {
            if (useLeftPad && val.Length == 0)
                return "";

            var tranceiveString = useLeftPad ? LeftPad(val, len * 2) : RightPad(val, len * 2);
            if (convert)
                tranceiveString = LeftPad(long.Parse(tranceiveString, NumberStyles.HexNumber).ToString(), len * 2);

            return tranceiveString;
        }
    }
}
