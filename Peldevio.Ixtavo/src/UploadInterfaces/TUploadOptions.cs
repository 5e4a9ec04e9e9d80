using System;


namespace Peldevio.Ixtavo.UploadInterfaces
{
	/// <summary>
	/// The user's upload settings. The GUI keeps them in its XML-persisted options and hands them
	/// to the installation before an upload, so they have a public default constructor and
	/// read/write properties.
	/// </summary>
	[Serializable]
	public class TUploadOptions
	{
		/// <summary>
		/// When RCU software is sent: on every upload, only when the unit's version differs, or never.
		/// </summary>
		public enum RcuSoftwareMode {Always, Check, Never};

		/// <summary>
		/// COM1 until the user picks a port, the port the options page falls back to.
		/// </summary>
		private int				m_ComPort				= 1;
		private bool			m_AllowRoomSkip			= false;
		private bool			m_SetRcuDateTime		= false;
		private bool			m_OutputDebugTables		= false;
		private string			m_RCUSoftwareVersion	= "";
		private RcuSoftwareMode	m_UploadRcuSoftware		= RcuSoftwareMode.Check;

		public TUploadOptions()
		{
		}

		/// <summary>
		/// Number of the serial port used for uploads, 1 for COM1.
		/// </summary>
		public int ComPort
		{
			get {return m_ComPort;}
			set {m_ComPort = value;}
		}

		/// <summary>
		/// Pause before each room of a full upload so that the user can skip it.
		/// </summary>
		public bool AllowRoomSkip
		{
			get {return m_AllowRoomSkip;}
			set {m_AllowRoomSkip = value;}
		}

		/// <summary>
		/// Set the time and date on the RCUs at the end of a full upload.
		/// </summary>
		public bool SetRcuDateTime
		{
			get {return m_SetRcuDateTime;}
			set {m_SetRcuDateTime = value;}
		}

		/// <summary>
		/// Write each compiled table to the data folder's Debug\Tables folder.
		/// </summary>
		public bool OutputDebugTables
		{
			get {return m_OutputDebugTables;}
			set {m_OutputDebugTables = value;}
		}

		/// <summary>
		/// The RCU software version, shown on the debug options page.
		/// </summary>
		public string RCUSoftwareVersion
		{
			get {return m_RCUSoftwareVersion;}
			set {m_RCUSoftwareVersion = value;}
		}

		public RcuSoftwareMode UploadRcuSoftware
		{
			get {return m_UploadRcuSoftware;}
			set {m_UploadRcuSoftware = value;}
		}
	}
}
