namespace Jalsavex.IDBlue
{
	/// <summary>
	/// A configuration for the system and the protocol being used and the connection
	/// for bluetooth comms
	/// </summary>
	public class Configuration
	{
		internal ConnectedOpMode m_ConnectedOpMode;
		internal DisconnectedOpMode m_DisConnectedOpMode;
		internal RFIDProtocol m_Protocol;
		internal bool m_BuzzerEnabled;
		/// <summary>
		/// Default device timeout of 180 seconds is used unless the full constructor or the setter
		/// replaces it.
		/// </summary>
		internal int m_DevTimeout = 180;
		/// <summary>
		/// Default operation timeout is 2 seconds; BTTimeout has no default and stays 0 until set.
		/// </summary>
		internal int m_OpTimeout = 2;
		internal int m_BTTimeout;

	
		public Configuration()
		{
		}

		/// <summary>
		/// An indiviudalized constructor
		/// </summary>
		/// <param name="devTimeout">The device timeout in seconds</param>
		/// <param name="opTimeout">The operation Timeout in seconds</param>
		/// <param name="connectedMode">The connected mode to use</param>
		/// <param name="disconnectedMode">The disconnected mode to use</param>
		/// <param name="protocol">The type of protocol to use</param>
		/// <param name="buzzerEnabled">Disable or enable buzzer</param>
		/// <param name="btTimeout">The bluetooth inactivity timeout</param>
		public Configuration(int devTimeout, int opTimeout, ConnectedOpMode connectedMode, 
			DisconnectedOpMode disconnectedMode, RFIDProtocol protocol, bool buzzerEnabled, int btTimeout)
		{
			// SetConfig packs each timeout into a single byte with Convert.ToByte, so values
			// outside 0..255 throw an OverflowException there rather than here.
			m_DevTimeout = devTimeout;
			m_OpTimeout = opTimeout;
			m_ConnectedOpMode = connectedMode;
			m_DisConnectedOpMode = disconnectedMode;
			m_Protocol = protocol;
			m_BuzzerEnabled = buzzerEnabled;
			m_BTTimeout = btTimeout;
		}

		/// <summary>
		/// (Only set if the driver is bluetooth) feature used to 
		/// specify the number of seconds board will remain
		/// powered between disconnects and reconnects.
		/// </summary>
		public int DevTimeout
		{
			get { return m_DevTimeout; }
			set { m_DevTimeout = value; }
		}

		/// <summary>
		/// The number of seconds for an operation to time out
		/// 
		/// </summary>
		public int OpTimeout
		{
			get { return m_OpTimeout; }
			set { m_OpTimeout = value; }
		}

		/// <summary>
		/// The connected operation mode
		/// </summary>
		public ConnectedOpMode ConnectedMode
		{
			get { return m_ConnectedOpMode; }
			set { m_ConnectedOpMode = value; }
		}

		/// <summary>
		/// The type of disconnected operation mode to use
		/// </summary>
		public DisconnectedOpMode DisconnectedMode
		{
			get { return m_DisConnectedOpMode; }
			set { m_DisConnectedOpMode = value; }
		}

		/// <summary>
		/// The type of protocol to use
		/// </summary>
		public RFIDProtocol Protocol
		{
			get { return m_Protocol; }
			set { m_Protocol = value; }
		}

		/// <summary>
		/// Whether or not the buzzer is enabled
		/// </summary>
		public bool BuzzerEnabled
		{
			get { return m_BuzzerEnabled; }
			set { m_BuzzerEnabled = value; }
		}

		/// <summary>
		/// (Only used if the driver is bluetooth) the
		/// length in seconds for the bluetooth inactivity timeout
		/// </summary>
		public int BTTimeout
		{
			get { return m_BTTimeout; }
			set { m_BTTimeout = value; }
		}
	}
}
