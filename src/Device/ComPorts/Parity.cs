/*
 * Lists the parity modes a serial port setting can choose from.
 */
namespace PelviNix.Device.ComPorts
{
    public enum Parity
    {
        NoParity,
        OddParity,
        EvenParity,
        MarkParity,
        SpaceParity
    }
}
