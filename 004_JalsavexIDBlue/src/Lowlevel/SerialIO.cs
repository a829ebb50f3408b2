/*
 * Implements IComm over a Comm port object created for port 1, opening and closing it and passing
 * reads, writes and flushes through to it. Connect and Disconnect raise their events synchronously
 * after changing PortOpen. SetOptions changes the port number afterwards.
 */
using System;

namespace Jalsavex.IDBlue.Lowlevel
{
    public class SerialIO : IComm
    {
        private Comm myComm;

        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;

        public SerialIO()
        {
            myComm = new Comm(1, 19200, "N", 8, 1);
        }

        public void Connect()
        {
            myComm.PortOpen = true;
            // Checking for null avoids a NullReferenceException when no handler is subscribed; if
            // opening the port throws, OnConnected is not raised.
            if (OnConnected != null)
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
        /// The return value is the byte count that InputByteArray reports through bytesRead, not
        /// the count that was asked for.
        /// </summary>
        public int Read(byte[] rcvBuffer, int count)
        {
            int bytesRead = 0;
            byte[] bytes = myComm.InputByteArray(count, ref bytesRead);
            Array.Copy(bytes, 0, rcvBuffer, 0, rcvBuffer.Length);
            return bytesRead;
        }

        public void Write(byte[] txBuffer)
        {
            myComm.Output(txBuffer);
        }

        public void SetOptions(int commPort)
        {
            myComm.CommPort = commPort;
        }
    }
}
