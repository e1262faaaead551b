/*
 * Holds one tag slot: its tag number, a value buffer sized to its maximum length, and a Flag.
 * MsgRenew sets the Flag when a non-empty value arrives, and Request attaches only flagged tags.
 */
using System;
using System.Linq;

namespace PelviNix.Models
{
    public class TagInfo
    {
        public readonly int Tag;
        public readonly int MaxLength;
        public byte[] Value;
        public bool Flag;

        public TagInfo(int tag, byte maxLength)
        {
            Tag = tag;
            MaxLength = maxLength;
            Value = new byte[MaxLength];
        }

        public void MsgRenew(string inputMsg)
        {
            if (inputMsg == "") return;
            Flag = true;
            Value = StringToByteArray(inputMsg);
        }
        
        public void MsgRenew(byte[] inputMsg)
        {
            if (inputMsg.Length == 0) return;
            Flag = true;
            Value = inputMsg;
        }
        
        /// <summary>
        /// Reads pairs of hex digits, so "0A1B" gives {0x0A, 0x1B}. An odd-length string throws on
        /// the last Substring.
        /// </summary>
        static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }
    }
}
