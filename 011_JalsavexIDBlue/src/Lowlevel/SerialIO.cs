/*
 * Adapts a Comm serial port to the IComm transport. Connect and Disconnect open or close the port
 * and then raise the matching event, while reads, writes and the byte count pass straight through
 * to Comm.
 */
using System;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Lowlevel
{
	/// <summary>
	/// This is to wrap the basic IO functions of the serial port used to communicate
	/// with the Decoder module.
	/// </summary>
	internal class SerialIO : IComm
	{
		private Comm myComm;
		private event EventHandler OnConnectedEvent;
		public event EventHandler OnConnected 
		{
			add{OnConnectedEvent+=value;}
			remove{OnConnectedEvent-=value;}
		}

		private event EventHandler OnDisconnectedEvent;
		public event EventHandler OnDisconnected 
		{
			add{OnDisconnectedEvent+=value;}
			remove{OnDisconnectedEvent-=value;}
		}

		private Logging log;

		public SerialIO()
		{
            // Defaults to port 1 at 19200 baud, no parity, 8 data bits, 1 stop bit; SetOptions
            // replaces only the port number.
            this.myComm = new Comm(1,19200,"N",8,1);
			log = Logging.Instance;
		}

		public void Connect()
		{
			log.debug("Connecting to com port: " + myComm.CommPort.ToString());
			myComm.PortOpen = true;
			// The event is raised only after PortOpen has been set and only if it has subscribers.
			if(OnConnectedEvent!=null)
			{
				OnConnectedEvent(this, new EventArgs());
			}
		}

		public void Disconnect()
		{
			log.debug("Disconnecting from com port: " + myComm.CommPort.ToString());

			myComm.PortOpen = false;
			if(OnDisconnectedEvent!=null)
			{
				OnDisconnectedEvent(this, new EventArgs());
			}
		}
		       

		public int BytesAvailable
		{
			get {return myComm.BytesAvailable;}
		}

		public void Flush()
		{
			myComm.FlushOut();
		}

		public int Read(byte[] rcvBuffer, int count)
		{
			int bytesReceived = 0;
			byte[] bytes = myComm.InputByteArray(count, ref bytesReceived);
			Array.Copy(bytes,0,rcvBuffer,0,rcvBuffer.Length);
			// Returns the count reported by Comm, not the buffer length, so callers should use
			// only that many bytes.
			return bytesReceived;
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
