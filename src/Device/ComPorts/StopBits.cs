/*
 * Lists the stop-bit settings: one, one and a half, or two.
 */
namespace PelviNix.Device.ComPorts
{
    public enum StopBits
    {
        OneStopBit,
        One5StopBits,
        TwoStopBits
    }
}
