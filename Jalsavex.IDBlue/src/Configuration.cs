namespace Jalsavex.IDBlue
{
	/// <summary>
	/// Encapsulates the library and hardware device configuration data.
	/// </summary>
	/// <remarks>Use CfgIO to configure the library and hardware.</remarks>
	public class Configuration
	{
        /// <summary>
        /// Initializes a new Configuration.
        /// </summary>
        public Configuration()
        {
        }
        /// <summary>
        /// Initializes a new Configuration.
        /// </summary>
        /// <param name="devTimeout">Idle time before device will disconnect.</param>
        /// <param name="opTimeout">Time in seconds to wait for a response after each command.</param>
        /// <param name="connectedMode">The enabled modes when the idBLUE is connected.</param>
        /// <param name="disconnectedMode">The enabled modes when the idBLUE is disconnected.</param>
        /// <param name="protocol">The currently configured RFID protocol.</param>
        /// <param name="buzzerEnabled">True if the idBLUE will make beeping noise after tag reads.</param>
        /// <param name="btTimeout">The idBLUE bluetooth time out.</param>
        public Configuration(int devTimeout, int opTimeout, ConnectedOpMode connectedMode, DisconnectedOpMode disconnectedMode, RFIDProtocol protocol, bool buzzerEnabled, int btTimeout)
        {
            // Every value is stored as given; no range check applies here or in the setters,
            // including the maximum of 240 for BTTimeout.
            m_DevTimeout = devTimeout;
            m_OpTimeout = opTimeout;
            m_ConnectedOpMode = connectedMode;
            m_DisConnectedOpMode = disconnectedMode;
            m_Protocol = protocol;
            m_BuzzerEnabled = buzzerEnabled;
            m_BTTimeout = btTimeout;
        }

		#region Internal data


		//
		// Device configuration 
		//
		/// <summary>
		/// Amount of idle time (in seconds) before the device disables the reader and restarts the bluetooth timer.
		/// </summary>
		internal int m_DevTimeout = 180;

		/// <summary>
		/// Amount of time (in seconds) the host will wait for a response from the device.
		/// </summary>
		internal int m_OpTimeout = 2;

		/// <summary>
		/// The mode used when the device is connected.
		/// </summary>
		internal ConnectedOpMode m_ConnectedOpMode;

		/// <summary>
		/// The mode use when the device is disconnected.
		/// </summary>
		internal DisconnectedOpMode m_DisConnectedOpMode;

		/// <summary>
		/// The RFID protocol.
		/// </summary>
		internal RFIDProtocol m_Protocol;

		/// <summary>
		/// The Buzzer Status, 0 Buzzer is off, NonZero Buzzer is on
		/// </summary>
		internal bool m_BuzzerEnabled;

		/// <summary>
		/// The idBlue bluetooth time out. 
		/// </summary>
		/// <remarks>
		/// [Max: 240] Period the idBlue will search for a bluetooth connection before switching modes. 
		/// A value of a zero indicates continuous search for Bluetooth connection.
		/// Updates to this setting need to be sent to the idBlue device and stored there.
		/// </remarks>
		internal int m_BTTimeout;
		#endregion

		#region Properties
		/// <summary>
		/// Amount of idle time (in seconds) before the device disables the reader and restarts the bluetooth timer.
		/// </summary>
		public int DevTimeout 
		{
			get { return m_DevTimeout; }
			set { m_DevTimeout = value; }
		}

		/// <summary>
		/// Amount of time (in seconds) the host will wait for a response from the device.
		/// </summary>
		public int OpTimeout 
		{
			get { return m_OpTimeout; }
			set { m_OpTimeout = value; }
		}

        /// <summary>
        /// The mode used when the device is connected.
        /// </summary>
        /// <remarks>Reset required to take effect.</remarks>
		public ConnectedOpMode ConnectedMode 
		{
			get { return m_ConnectedOpMode; }
			set { m_ConnectedOpMode = value; }
		}

        /// <summary>
        /// The mode used when the device is disconnected.
        /// </summary>
        public DisconnectedOpMode DisconnectedMode 
		{
			get { return m_DisConnectedOpMode; }
			set { m_DisConnectedOpMode = value; }
		}

        /// <summary>
        /// The RFID protocol.
        /// </summary>
        /// <remarks>Reset required to take effect.</remarks>
		public RFIDProtocol Protocol 
		{
			get { return m_Protocol; }
			set { m_Protocol = value; }
		}

        /// <summary>
        /// True if the idBLUE will make beeping noise after tag reads.
        /// </summary>
        /// <remarks>Reset required to take effect.</remarks>
		public bool BuzzerEnabled 
		{
			get { return m_BuzzerEnabled; }
			set { m_BuzzerEnabled = value; }
		}

		/// <summary>
		/// The idBlue bluetooth time out. 
		/// </summary>
		/// <remarks>
		/// [Max: 240] Period the idBlue will search for a bluetooth connection before switching modes. 
		/// A value of a zero indicates continuous search for Bluetooth connection.
		/// Updates to this setting need to be sent to the idBlue device and stored there.
		/// </remarks>
		public int BTTimeout 
		{
			get { return m_BTTimeout; }
			set { m_BTTimeout = value; }
		}
		#endregion
	}
}
