/*
 * Opens and closes a serial link to a point-of-sale device through static D10Wrapper calls, and
 * keeps whether it is open in PosConnected. ConnectPos sets the serial parameters, connection type
 * and ack timeout again before each open attempt. DisconnectPos closes the link only when it is
 * marked connected.
 */
using System;

namespace PelviNix.Device
{ 

public class Pos
{
    private readonly string _comport;
    private readonly uint _baudRate;
    private readonly char _parity;
    private readonly char _dataBits;
    private readonly char _stopBits;
    
    public Pos(string comport, uint baudRate, char parity, char dataBits, char stopBits)
    {
        _comport = comport;
        _baudRate = baudRate;
        _parity = parity;
        _dataBits = dataBits;
        _stopBits = stopBits;
    }

    public bool PosConnected { get; private set; }
    
    public void ConnectPos(uint ackTimeout, char connectionType )
    {
        int connectionRequestCounter = 0;

        do
        {
            D10Wrapper.D10_Serial_Set_Params(_comport,
                _baudRate, _parity, _dataBits, _stopBits);

            D10Wrapper.D10_Set_Connection_Type(connectionType);
            D10Wrapper.D10_Get_Connection_Type();

            D10Wrapper.D10_SetAckDurationTimes(ackTimeout);
            
            var connectionResult = D10Wrapper.D10_CommsOpen();

            // A result of -1 throws at once. A result of 0 counts as one failed try. Any other
            // value ends the loop early.
            if (connectionResult != -1)
            {
                if (connectionResult == 0)
                    connectionRequestCounter++;
                else
                    break;
            }
            else
            {
                throw new ApplicationException("Pos Baglantisi Kurulamadi!");
            }

        } while (connectionRequestCounter != 3);

        // A count of 3 means three results of 0, so the link is closed and a timeout is thrown.
        // Otherwise CommsOpen is called once more, and PosConnected is set only if it returns 1.
        if (connectionRequestCounter != 3)
        {
            PosConnected = D10Wrapper.D10_CommsOpen() == 1;
        }
        else
        {
            D10Wrapper.D10_CommsClose();
            throw new ApplicationException("Pos Baglanti Zaman Asimi!");
        }
    }

    public void DisconnectPos()
    {
        if (!PosConnected) return;
        D10Wrapper.D10_CommsClose();
        PosConnected = false;
    }
}
}
