/*
 * Implements IComm on top of a Comm serial port object. The port opens by default as port 1 at
 * 19200 baud, no parity, 8 data bits and 1 stop bit. Connect and Disconnect open or close the port
 * and then raise the matching event. Read, Write, Flush and BytesAvailable pass straight through
 * to Comm.
 */
namespace Jalsavex.IDBlue.Lowlevel
{
    using System;

    public class SerialIO : IComm
    {
        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;
        private Comm myComm;

        public SerialIO()
        {
            myComm = new Comm(1, 19200, "N", 8, 1);
        }

        public void Connect()
        {
            // The event is raised only after the port is opened, so handlers can use it at once.
            myComm.PortOpen = true;
            if (OnConnected != null)  // Then the higher level driver can tell the application
            {
                OnConnected(this, new EventArgs());
            }
        }

        public void Disconnect()
        {
            myComm.PortOpen = false;
            if (OnDisconnected != null)
            {
                OnDisconnected(this, new EventArgs());
            }
        }

        public int BytesAvailable
        {
            get
            {
                return myComm.BytesAvailable;
            }
        }

        public void Flush()
        {
            myComm.FlushOut();
        }

        /// <summary>
        /// Copies rcvBuffer.Length bytes from the array Comm returns. It returns the count reported
        /// by Comm, not the number of bytes copied.
        /// </summary>
        public int Read(byte[] rcvBuffer, int count)
        {
            int bytesInBuffer = 0; 

            byte[] rcvBytes = myComm.InputByteArray(count, ref bytesInBuffer);
            Array.Copy(rcvBytes, 0, rcvBuffer, 0, rcvBuffer.Length); // Avoid reassignment of array
            return bytesInBuffer;
        }

        public void Write(byte[] txBuffer)
        {
            myComm.Output(txBuffer);
        }

        /// <summary>
        /// This only sets the port number. It does not open or reopen the port.
        /// </summary>
        public void SetOptions(int commPort)
        {
            myComm.CommPort = commPort;
        }

    }
}
