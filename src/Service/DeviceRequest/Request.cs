/*
 * Base class for device requests that are built as tag lists in an unmanaged 4097-byte buffer.
 * Send clears every entry in the shared UdmUnit.TagInfo table and lets the subclass set its tags.
 * It then appends each flagged tag to the buffer in TagType order, prepares the message for its
 * type and sends it, requiring an ACK. The buffer is freed inside Send, so each instance sends
 * once. FindTag reads values back out of the space-separated hex dumps that
 * MainWindowViewModel.LogData produces.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using PelviNix.Device;
using TagType = PelviNix.Models.TagType;
using static PelraRex.UdmUnit;

namespace PelviNix.Service.DeviceRequest
{
    public abstract class Request
    {
        private readonly int _msgType;

        protected LvData Data;

        protected abstract void AssignParams();

        protected Request(int msgType)
        {
            Data = new LvData {Data = ByteArrayToIntPtr(new byte[4097])};
            _msgType = msgType;
        }

        /// <summary>
        /// Throws TimeoutException for a 0 code and a plain Exception for anything other than 1, so
        /// a normal return means the device acknowledged.
        /// </summary>
        public void Send()
        {
            TagFlagClean();
            AssignParams();
            AttachParams();
            var code = SendRequest();
            Marshal.FreeHGlobal(Data.Data);
            if (code == 0)
                throw new TimeoutException();
            if (code != 1)
                throw new Exception();
        }

        /// <summary>
        /// Zero-fills each value array in place, so a tag's array keeps the length of its last
        /// MsgRenew value.
        /// </summary>
        private static void TagFlagClean()
        {
            for (var i = 0; i < TagTypeSize; i++)
            {
                var tagType = (TagType) i;
                TagInfo[tagType].Flag = false;
                Array.Fill(TagInfo[tagType].Value, (byte) 0x00);
            }
        }

        private void AttachParams()
        {
            foreach (TagType tagType in Enum.GetValues(typeof (TagType)))
            {
                var ti = TagInfo[tagType];
                if (ti.Flag &&
                    D10Wrapper.D10TlvAppendData(ti.Tag, ti.MaxLength, ti.Value, ref Data) != 1)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public static string FindTag(string data, string tagName, bool hex = true, bool addSpaces = false)
        {
            var returnResult = "";
            var tagPointer = data.IndexOf(tagName, StringComparison.Ordinal);
            if (tagPointer < 0) return returnResult.Trim();
            tagPointer += tagName.Length + 1;
            // The tag name is followed by one space and a two-digit hex length, then that many
            // 3-character " XX" entries. For " DF 82 08 03 01 02 03" and tag "DF 82 08", the
            // length is 3 and the result is "010203", or "123" with hex false. A missing tag gives
            // "".
            var byteCount = int.Parse(data.Substring(tagPointer, 2).Replace(" ", ""), NumberStyles.HexNumber);
            tagPointer += 3;
            var byteSubStr = data.Substring(tagPointer - 1, byteCount * 3);
            var splitChar = new[] {' '};
            var response = byteSubStr.Trim().Split(splitChar, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var responseAsHex in response)
            {
                if (!hex)
                {
                    returnResult += int.Parse(responseAsHex, NumberStyles.HexNumber).ToString();
                }
                else
                {
                    returnResult += responseAsHex;
                }
                if (addSpaces) returnResult += " ";
            }
            return returnResult.Trim();
        }
        
        private int SendRequest()
        {
            D10Wrapper.D10_SetMsgDurationTimes(MsgTimeout);
            D10Wrapper.D10_SetAckDurationTimes(AckTimeout);

            // Returns 1 only when preparation did not fail and the device answered with ACK; every
            // other outcome becomes -1.
            if (D10Wrapper.D10_Prepare_Msg(_msgType, ref Data) == -1)
                return -1;
            if (SendReceiveMessage() != ACK)
                return -1;
            return 1;
        }

        private int SendReceiveMessage()
        {
            D10Wrapper.D10_SetAckDurationTimes(AckTimeout);
            // Copies the prepared DataL bytes into a managed array for the native send call.
            byte[] message = new byte[Data.DataL];
            Marshal.Copy(Data.Data, message, 0, (int) Data.DataL);
            return D10Wrapper.D10_SendReceiveMessage(message, Data.DataL) != ACK
                ? -1
                : ACK;
        }

        /// <summary>
        /// Copies the array into unmanaged memory that the holder of the pointer frees with
        /// Marshal.FreeHGlobal when it is done with it.
        /// </summary>
        public static IntPtr ByteArrayToIntPtr(byte[] bytes)
        {
            var pointer = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, pointer, bytes.Length);
            return pointer;
        }
    }
}
