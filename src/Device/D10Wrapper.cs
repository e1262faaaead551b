/*
 * Declares the managed entry points into the native D10.dll library and the LvData
 * length-and-pointer struct that several of those calls exchange. The calls cover serial or IP
 * connection setup, opening and closing communication, logging, serial number and timeout
 * settings, appending tagged values into an LvData frame, and sending or receiving messages.
 * Callers reach the library only through these static declarations, and the class keeps no state
 * of its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PelviNix.Device
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps the length before the pointer with no padding between
    /// them, so the native side reads the same bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LvData
    {
        public uint DataL;
        public IntPtr Data;
    }

    internal static class D10Wrapper
    {
        /// <summary>
        /// With CharSet.Ansi, the port name is marshalled as an ANSI string, and the parity,
        /// bit-count and stop-bit char arguments are each passed as a single-byte ANSI character.
        /// </summary>
        [DllImport("D10.dll", CharSet = CharSet.Ansi)]
        public static extern void D10_Serial_Set_Params(string portName, uint baudRate, char parity, char numBits, char stopBits);

        [DllImport("D10.dll", CharSet = CharSet.Ansi)]
        public static extern void D10_Ip_Set_Params(string port, int timeout);

        [DllImport("D10.dll")]
        public static extern void D10_Set_Connection_Type(char connType);

        [DllImport("D10.dll")]
        public static extern char D10_Get_Connection_Type();

        [DllImport("D10.dll", CharSet = CharSet.Ansi)]
        public static extern int D10_GetHostInfo(string localip, string hostname);

        [DllImport("D10.dll")]
        public static extern int D10_CommsOpen();

        [DllImport("D10.dll")]
        public static extern int D10_CommsClose();

        [DllImport("D10.dll")]
        public static extern void D10_Log_Enable(string logName);

        [DllImport("D10.dll")]
        public static extern void D10_Log_Disable();

        [DllImport("D10.dll")]
        public static extern void D10_Set_Serial_Number(string serialNo);

        [DllImport("D10.dll")]
        public static extern void D10_Get_Serial_Number(string serialNo);

        [DllImport("D10.dll")]
        public static extern void D10_SetAckDurationTimes(uint ackTimeOut);

        [DllImport("D10.dll")]
        public static extern void D10_SetMsgDurationTimes(uint msgTimeOut);

        [DllImport("D10.dll")]
        public static extern void D10_GetDurationTimes(
            [In, Out] ref uint ackTimeOut,
            [In, Out] ref uint msgTimeOut);

        /// <summary>
        /// SizeParamIndex = 1 tells the marshaller that iLength holds the element count of pbValue,
        /// and dataFrame is passed by reference so the native call can update it.
        /// </summary>
        [DllImport("D10.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int D10TlvAppendData(
            int tag, 
            int iLength,

            [In, Out]
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]
            byte[] pbValue,

            [In, Out] ref LvData dataFrame);

        [DllImport("D10.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int D10_Prepare_Msg(int tag, ref LvData data);

        [DllImport("D10.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int D10_SendReceiveMessage(
            [In, Out] byte[] data,
            uint len);

        [DllImport("D10.dll")]
        public static extern int D10_SendByte(
            byte pbyDataBuffer,
            uint usDataLen);

        /// <summary>
        /// The StringBuilder must be given enough capacity before the call, because the native code
        /// writes its text into that preallocated buffer.
        /// </summary>
        [DllImport("D10.dll", CharSet = CharSet.Ansi)]
        public static extern int D10_GETRequestMessage(
            [In, Out] ref uint mainTag,
            [In, Out] ref LvData data,
            StringBuilder serialNo);
    }
}
