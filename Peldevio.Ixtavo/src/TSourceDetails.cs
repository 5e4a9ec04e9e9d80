// TSourceDetails.cs defines details of Kiss sources that are available to upload.
// An array of these objects will be brought up by DownloadToDevice.

using System;
using Peldevio.ApplicationBlocks.Containers;
using System.Collections;
using System.Windows.Forms;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Source Details - defines details of a Kiss source that is available to upload
	/// </summary>
	[Serializable]
	public class TSourceDetails
	{
		#region Public Enumerations
		public enum Countries
		{
			Auto,
			Europe,
			USA,
			Japan
		}
		#endregion Public Enumerations

		#region Private member data
		private string m_SourceTypeInternal;
		private string m_SourceModelInternal;
		private string m_sourceNameInternal;
		/// <summary>
		/// Both constructors set this to the local room source name, and callers may change it
		/// later.
		/// </summary>
		private string m_mrSourceNameInternal;		// if m_sourceNameInternal not Qt and m_mrSourcePortNbrInternal not null
		/// <summary>
		/// Null after construction; only the setter fills it in.
		/// </summary>
		private string m_mrSourcePortNbrInternal;	// then this field can be used to specify external port number
		/// <summary>
		/// Null after construction; only the setter fills it in.
		/// </summary>
		private string m_mrSourceDedAmpInputInternal; // For main room Classics, which use a named dedicated amp input
		private bool m_PeldevioSourceInternal;

		private bool m_IsAllowedInLocal;
		private byte[] m_UploadLocalDriverData;
		private byte m_UploadLocalType;
		private byte[] m_UploadLocalProductInfo;
		private byte[] m_UploadLocalDriverDList;
		private string m_UploadLocalDriverDListLookup;
		private string m_UploadLocalDriverAddr;
		private string m_UploadLocalDriverRam;

		private bool m_IsAllowedInMain;
		private byte[] m_UploadMainDriverData;
		private byte m_UploadMainType;
		private byte[] m_UploadMainProductInfo;
		private byte[] m_UploadMainDriverDList;
		private string m_UploadMainDriverDListLookup;
		private string m_UploadMainDriverAddr;
		private string m_UploadMainDriverRam;
        
		private bool m_IsEmbedded = false;

		private TThirdPartyProductDefinition m_3ppDef;

		private string m_KivorIPAddress;

		/// <summary>
		/// Auto leaves the country to be worked out from the serial number, as described on the
		/// Country property.
		/// </summary>
		private TSourceDetails.Countries m_Country = Countries.Auto;
		private int m_KivorSourceNumber = 0;

		/// <summary>
		/// Index i of this list pairs with index i of m_modeCheckList; FindIndex and the mode
		/// setters rely on both lists having the same order and length.
		/// </summary>
		private TStringCollectionWithEvents m_modesList; // Kept in sync with the Mode Check List
		private ArrayList m_modeCheckList;
		/// <summary>
		/// IsLastUsedDefault is the negation of this flag, so the two defaults are always
		/// exclusive.
		/// </summary>
		private bool m_isMostUsedDefault;
		#endregion Private member data

		#region Constructors
        /// <summary>
        /// Default constructor required for serialization.
        /// </summary>
        public TSourceDetails()
        {
            // Serialization relies on this constructor, so the mode lists must exist before the
            // serializer fills them in.
            Initialise();
        }

		/// <summary>
		/// Constructor that takes all possible field settings
		/// </summary>
		/// <param name="type">KISS source type</param>
		/// <param name="model">KISS source model</param>
		/// <param name="name">KISS 'friendly' name</param>
		/// <param name="bPeldevio">True if this is a Peldevio Kiss (not third-party)</param>
		/// <param name="UploadLocalAllowed">True if it can be uploaded to the Local Room</param>
		/// <param name="UploadMainAllowed">True if it can be uploaded to the Main Room</param>
		/// <param name="UploadLocalDriverData">Data which defines the drivers to be uploaded to the Local room</param>
		/// <param name="UploadLocalType">Local Room Source type</param>
		/// <param name="UploadLocalProductInfo">Local Room Product code data</param>
		/// <param name="UploadLocalDriverDList">Local Room Driver list data</param>
		/// <param name="UploadLocalDriverDListLookup">Local Room Driver list lookup data</param>
		/// <param name="UploadLocalDriverAddr">uPlay Code for Local Room</param>
		/// <param name="UploadLocalDriverRam">uPlay Driver file (.bin file) for Local Room</param>
		/// <param name="UploadMainDriverData">Data which defines the drivers to be uploaded to the Main room</param>
		/// <param name="UploadMainType">Main Room Source type</param>
		/// <param name="UploadMainProductInfo">Main Room Product code data</param>
		/// <param name="UploadMainDriverDList">Main Room Driver list data</param>
		/// <param name="UploadMainDriverDListLookup">Main Room Driver list lookup data</param>
		/// <param name="UploadMainDriverAddr">uPlay Code for Main Room</param>
		/// <param name="UploadMainDriverRam">uPlay Driver file (.bin file) for Main Room</param>
		/// <param name="isEmbedded">True if the source code is embedded into the Hacker or Sekrit</param>
		/// <param name="country">Country the driver is designed for</param>
		public TSourceDetails(string type, string model, string name, bool bPeldevio,
			bool UploadLocalAllowed, bool UploadMainAllowed,
			// params for Local room Kisses
			byte[] UploadLocalDriverData, byte UploadLocalType,
			byte[] UploadLocalProductInfo, byte[] UploadLocalDriverDList,
			string UploadLocalDriverDListLookup, string UploadLocalDriverAddr,
			string UploadLocalDriverRam,
			// params for Main room Kisses
			byte[] UploadMainDriverData, byte UploadMainType,
			byte[] UploadMainProductInfo, byte[] UploadMainDriverDList,
			string UploadMainDriverDListLookup, string UploadMainDriverAddr,
			string UploadMainDriverRam,
			bool isEmbedded,
			TSourceDetails.Countries country)
		{
			// The arrays passed in are stored as references and not copied, so instances built
			// from the same arrays share them.
			m_SourceTypeInternal = type;
			m_SourceModelInternal = model;
			m_sourceNameInternal = name;
			m_PeldevioSourceInternal = bPeldevio;

			// Local-room stuff.
			m_IsAllowedInLocal = UploadLocalAllowed;
			m_UploadLocalDriverData = UploadLocalDriverData;
			m_UploadLocalType = UploadLocalType;
			m_UploadLocalProductInfo = UploadLocalProductInfo;
			m_UploadLocalDriverDList = UploadLocalDriverDList;
			m_UploadLocalDriverDListLookup = UploadLocalDriverDListLookup;
			m_UploadLocalDriverAddr = UploadLocalDriverAddr;
			m_UploadLocalDriverRam = UploadLocalDriverRam;

			// Main Room (Linglong) stuff.
			m_IsAllowedInMain = UploadMainAllowed;
			m_UploadMainDriverData = UploadMainDriverData;
			m_UploadMainType = UploadMainType;
			m_UploadMainProductInfo = UploadMainProductInfo;
			m_UploadMainDriverDList = UploadMainDriverDList;
			m_UploadMainDriverDListLookup = UploadMainDriverDListLookup;
			m_UploadMainDriverAddr = UploadMainDriverAddr;
			m_UploadMainDriverRam = UploadMainDriverRam;

			m_IsEmbedded = isEmbedded;

			m_Country = country;

			// no third party product defintion available
			m_3ppDef = null;
			// use Local Room Source name for both Local Room and Main Room (no getting around this because of exe inconsistencies)
			m_mrSourceNameInternal = m_sourceNameInternal;
			// new field set to null and will always have to be manually set by the user
			m_mrSourcePortNbrInternal = null;
			// same as above for Classic
			m_mrSourceDedAmpInputInternal = null;
			// Run last, so the mode lists always start empty whatever the arguments were.
			Initialise();
		}

		/// <summary>
		/// Constructor that takes all possible field settings
		/// </summary>
		/// <param name="type">KISS source type</param>
		/// <param name="model">KISS source model</param>
		/// <param name="name">KISS 'friendly' name</param>
		/// <param name="bPeldevio">True if this is a Peldevio Kiss (not third-party)</param>
		/// <param name="UploadLocalAllowed">True if it can be uploaded to the Local Room</param>
		/// <param name="UploadMainAllowed">True if it can be uploaded to the Main Room</param>
		/// <param name="UploadLocalDriverData">Data which defines the drivers to be uploaded to the Local room</param>
		/// <param name="UploadLocalType">Local Room Source type</param>
		/// <param name="UploadLocalProductInfo">Local Room Product code data</param>
		/// <param name="UploadLocalDriverDList">Local Room Driver list data</param>
		/// <param name="UploadLocalDriverDListLookup">Local Room Driver list lookup data</param>
		/// <param name="UploadLocalDriverAddr">uPlay Code for Local Room</param>
		/// <param name="UploadLocalDriverRam">uPlay Driver file (.bin file) for Local Room</param>
		/// <param name="UploadMainDriverData">Data which defines the drivers to be uploaded to the Main room</param>
		/// <param name="UploadMainType">Main Room Source type</param>
		/// <param name="UploadMainProductInfo">Main Room Product code data</param>
		/// <param name="UploadMainDriverDList">Main Room Driver list data</param>
		/// <param name="UploadMainDriverDListLookup">Main Room Driver list lookup data</param>
		/// <param name="UploadMainDriverAddr">uPlay Code for Main Room</param>
		/// <param name="UploadMainDriverRam">uPlay Driver file (.bin file) for Main Room</param>
		/// <param name="isEmbedded">True if the source code is embedded into the Hacker or Sekrit</param>
		/// <param name="country">Country the driver is designed for</param>
		/// <param name="thirdPartyDef">Data about the custom third-party source</param>
		public TSourceDetails(string type, string model, string name, bool bPeldevio,
			bool UploadLocalAllowed, bool UploadMainAllowed,
			// params for Local room Kisses
			byte[] UploadLocalDriverData, byte UploadLocalType,
			byte[] UploadLocalProductInfo, byte[] UploadLocalDriverDList,
			string UploadLocalDriverDListLookup, string UploadLocalDriverAddr,
			string UploadLocalDriverRam,
			// params for Main room Kisses
			byte[] UploadMainDriverData, byte UploadMainType,
			byte[] UploadMainProductInfo, byte[] UploadMainDriverDList,
			string UploadMainDriverDListLookup, string UploadMainDriverAddr,
			string UploadMainDriverRam, 
			bool isEmbedded,
			TSourceDetails.Countries country,
			TThirdPartyProductDefinition thirdPartyDef)
		{
			m_SourceTypeInternal = type;
			m_SourceModelInternal = model;
			m_sourceNameInternal = name;
			m_PeldevioSourceInternal = bPeldevio;

			// Local-room stuff.
			m_IsAllowedInLocal = UploadLocalAllowed;
			m_UploadLocalDriverData = UploadLocalDriverData;
			m_UploadLocalType = UploadLocalType;
			m_UploadLocalProductInfo = UploadLocalProductInfo;
			m_UploadLocalDriverDList = UploadLocalDriverDList;
			m_UploadLocalDriverDListLookup = UploadLocalDriverDListLookup;
			m_UploadLocalDriverAddr = UploadLocalDriverAddr;
			m_UploadLocalDriverRam = UploadLocalDriverRam;

			// Main Room (Linglong) stuff.
			m_IsAllowedInMain = UploadMainAllowed;
			m_UploadMainDriverData = UploadMainDriverData;
			m_UploadMainType = UploadMainType;
			m_UploadMainProductInfo = UploadMainProductInfo;
			m_UploadMainDriverDList = UploadMainDriverDList;
			m_UploadMainDriverDListLookup = UploadMainDriverDListLookup;
			m_UploadMainDriverAddr = UploadMainDriverAddr;
			m_UploadMainDriverRam = UploadMainDriverRam;

			m_IsEmbedded = isEmbedded;

			m_Country = country;

			// third party product definition supplied by the caller
			m_3ppDef = thirdPartyDef;
			// use Local Room Source name for both Local Room and Main Room (no getting around this because of exe inconsistencies)
			m_mrSourceNameInternal = m_sourceNameInternal;
			// new field set to null and will always have to be manually set by the user
			m_mrSourcePortNbrInternal = null;
			// same as above for Classic
			m_mrSourceDedAmpInputInternal = null;
			// The mode lists start empty here too; they are never taken from the arguments.
			Initialise();
		}

		/// <summary>
		/// Generic object initialisation
		/// </summary>
		private void Initialise()
		{
			// A new list object replaces any earlier one, and each entry is a bool matching the
			// mode at the same index.
			m_modeCheckList = new ArrayList(); // Array of Boolean ; corresponding to the modes in m_modesList
			// Nothing here attaches OnItemAdded to this collection, so adding a mode does not add
			// a matching check entry.
			m_modesList = new TStringCollectionWithEvents();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets object with details for third-party KISSes
		/// </summary>
		public TThirdPartyProductDefinition ThirdPartyProductDefinition
		{
			get
			{
				// added "peldevio source" restriction so that if this object gets wrongly created, it will sort itself out
				if (m_3ppDef != null && PeldevioSource)
				{
					m_3ppDef = null;
				}

				return m_3ppDef;
			}
			set
			{
				m_3ppDef = value;
			}
		}

		/// <summary>
		/// Gets or set IP address for Kivors (needed for traffic to order!)
		/// </summary>
		public string KivorIPAddress
		{
			get
			{
				return m_KivorIPAddress;
			}
			set
			{
				m_KivorIPAddress = value;
			}
		}
		/// <summary>
		/// Gets or sets source number for Kivors
		/// </summary>
		public int KivorSourceNumber
		{
			get
			{
				return m_KivorSourceNumber;
			}
			set
			{
				m_KivorSourceNumber = value;
			}
		}

		/// <summary> Country the driver is designed for. Auto determines country from serial number (used for factory programming apps)
		/// </summary>
		public TSourceDetails.Countries Country
		{
			get
			{
				return m_Country;
			}
			set
			{
				m_Country = value;
			}
		}

		/// <summary>
		/// Gets or sets flag to show whether source is embedded into hacker
		/// </summary>
		public bool IsEmbedded
		{
			get
			{
				return m_IsEmbedded;
			}
			set
			{
				m_IsEmbedded = value;
			}
		}

		/// <summary>
		/// Gets or sets the Internal name of the source type in Layouts/<layout>/<product>Config.xml
		/// e.g. "DS3".
		/// </summary>
		public string SourceType
		{
			get
			{
				return m_SourceTypeInternal;
			}
			set
			{
				m_SourceTypeInternal = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the internal model of the source.
		/// </summary>
		public string SourceModel
		{
			set
			{
				m_SourceModelInternal = value;
			}
			get
			{
				return m_SourceModelInternal;
			}
		}


		/// <summary>
		/// Gets or sets the source "friendly" name, as shown on the Kiss front panel, e.g. "Peldevio".
		/// </summary>
		public string SourceName
		{
			get
			{
				return m_sourceNameInternal;
			}
			set
			{
				m_sourceNameInternal = value;
			}
		}

		/// <summary>
		/// Gets or sets the source "friendly" name from MAIN ROOM, as shown on the Kiss front
		/// panel, e.g. "Peldevio".
		/// Name control number to use for a custom equipment source (will be used to find port number in Source.xsd)
		/// </summary>
		public string MainRoomSourceName
		{
			get
			{
				return m_mrSourceNameInternal;
			}
			set
			{
				m_mrSourceNameInternal = value;
			}
		}

		/// <summary>
		/// Gets or sets the external source port nbr for main room source
		/// e.g. "2"
		/// </summary>
		public string MainRoomSourcePortNumber
		{
			get
			{
				return m_mrSourcePortNbrInternal;
			}
			set
			{
				m_mrSourcePortNbrInternal = value;
			}
		}

		/// <summary>
		/// Gets or sets the named dedicated amp input for Classic main rooms
		/// </summary>
		public string MainRoomSourceDedAmpInput
		{
			get
			{
				return m_mrSourceDedAmpInputInternal;
			}
			set
			{
				m_mrSourceDedAmpInputInternal = value;
			}
		}

		/// <summary>
		/// Gets or sets the Peldevio source boolean
		/// </summary>
		public bool PeldevioSource
		{
			get
			{
				return m_PeldevioSourceInternal;
			}
			set
			{
				m_PeldevioSourceInternal = value;
			}
		}

		/// <summary>
		/// Gets or sets the list of modes for a product that are saved in the uRoom database.
		/// They are loaded at runtime from the database and saved on shutdown.
		/// Older sources will appear to have no modes.
		/// </summary>
		public TStringCollectionWithEvents ModesList
		{
			set
			{
				m_modesList = value;
			}

			get
			{
				return m_modesList;
			}
		}

		/// <summary>
		/// Gets or sets the list of mode values that correspond to the mode in the m_modesList
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(bool))]
		public ArrayList ModeCheckList
		{
			set
			{
				m_modeCheckList = value;
			}
			get
			{
				return m_modeCheckList;
			}
		}

		/// <summary>
		/// Gets or sets whether the most used source should be the default will be brought up first
		/// if not saved in uconfig
		/// </summary>
		public bool IsMostUsedDefault
		{
			set
			{
				m_isMostUsedDefault = value;
			}

			get
			{
				return m_isMostUsedDefault;
			}
		}

		/// <summary>
		/// Gets or sets whether the last used source should be the default will be brought up first
		/// if not saved in uconfig
		/// </summary>
		public bool IsLastUsedDefault
		{
			set
			{
				// Writing this flag writes the inverse of IsMostUsedDefault; the two share one
				// field.
				m_isMostUsedDefault = !value;
			}

			get
			{
				return !m_isMostUsedDefault;
			}
		}

		/// <summary>
		/// True if this type of Kiss can be uploaded to a Lightning.
		/// </summary>
		public bool IsAllowedInLocal
		{
			set
			{
				m_IsAllowedInLocal = value;
			}

			get
			{
				return m_IsAllowedInLocal;
			}
		}

		/// <summary>
		/// Data which defines the drivers that would need to be on a Lightning/Active to drive this source.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(byte))]
		public byte[] UploadLocalDriverData
		{
			set
			{
				m_UploadLocalDriverData = value;
			}

			get
			{
				return m_UploadLocalDriverData;
			}
		}

		/// <summary>
		/// Source driver type for Lightning/Active specified as an integer.
		/// </summary>
		public byte UploadLocalType
		{
			set
			{
				m_UploadLocalType = value;
			}

			get
			{
				return m_UploadLocalType;
			}
		}

		/// <summary>
		/// Data representation of product code for Lightning/Active
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(byte))]
		public byte[] UploadLocalProductInfo
		{
			set
			{
				m_UploadLocalProductInfo = value;
			}

			get
			{
				return m_UploadLocalProductInfo;
			}
		}

		/// <summary>
		/// Data representation of driver list for Lightning/Active
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(byte))]
		public byte[] UploadLocalDriverDList
		{
			set
			{
				m_UploadLocalDriverDList = value;
			}

			get
			{
				return m_UploadLocalDriverDList;
			}
		}

		/// <summary>
		/// Lookup value for source driver list for Lightning/Active
		/// </summary>
		public string UploadLocalDriverDListLookup
		{
			set
			{
				m_UploadLocalDriverDListLookup = value;
			}

			get
			{
				return m_UploadLocalDriverDListLookup;
			}
		}

		/// <summary>
		/// Uplay code for Local config
		/// </summary>
		public string UploadLocalDriverAddr
		{
			set
			{
				m_UploadLocalDriverAddr = value;
			}

			get
			{
				return m_UploadLocalDriverAddr;
			}
		}

		/// <summary>
		/// Uplay driver file for Local config
		/// </summary>
		public string UploadLocalDriverRam
		{
			set
			{
				m_UploadLocalDriverRam = value;
			}

			get
			{
				return m_UploadLocalDriverRam;
			}
		}

		/// <summary>
		/// True if this type of Kiss can be uploaded to the new Main Room system-controller.
		/// </summary>
		public bool IsAllowedInMain
		{
			set
			{
				m_IsAllowedInMain = value;
			}

			get
			{
				return m_IsAllowedInMain;
			}
		}

		/// <summary>
		/// Data which defines the drivers that would need to be on the main-room controller to drive this source.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(byte))]
		public byte[] UploadMainDriverData
		{
			set
			{
				m_UploadMainDriverData = value;
			}

			get
			{
				return m_UploadMainDriverData;
			}
		}

		/// <summary>
		/// Source driver type for Main Room.
		/// </summary>
		public byte UploadMainType
		{
			set
			{
				m_UploadMainType = value;
			}

			get
			{
				return m_UploadMainType;
			}
		}

		/// <summary>
		/// Data representation of product code for Main rooms.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(byte))]
		public byte[] UploadMainProductInfo
		{
			set
			{
				m_UploadMainProductInfo = value;
			}

			get
			{
				return m_UploadMainProductInfo;
			}
		}

		/// <summary>
		/// Data representation of driver list for Main rooms
		/// </summary>
		[System.Xml.Serialization.XmlArrayItem(typeof(byte))]
		public byte[] UploadMainDriverDList
		{
			set
			{
				m_UploadMainDriverDList = value;
			}

			get
			{
				return m_UploadMainDriverDList;
			}
		}

		/// <summary>
		/// Lookup value for Main room source driver list
		/// </summary>
		public string UploadMainDriverDListLookup
		{
			set
			{
				m_UploadMainDriverDListLookup = value;
			}

			get
			{
				return m_UploadMainDriverDListLookup;
			}
		}

		/// <summary>
		/// Uplay code for Main config
		/// </summary>
		public string UploadMainDriverAddr
		{
			set
			{
				m_UploadMainDriverAddr = value;
			}

			get
			{
				return m_UploadMainDriverAddr;
			}
		}

		/// <summary>
		/// Uplay driver file for Main config
		/// </summary>
		public string UploadMainDriverRam
		{
			set
			{
				m_UploadMainDriverRam = value;
			}

			get
			{
				return m_UploadMainDriverRam;
			}
		}
		#endregion Properties

		/// <summary>
		/// Find the state of the mode string checkbox
		/// </summary>
		/// <param name="modeName">The mode string</param>
		/// <returns>The state of the mode</returns>
		public bool GetModeSetting(string modeName)
		{
			// Throws ArgumentOutOfRangeException when the mode is not in the list, and also when
			// the check list is shorter than the modes list.
			return (bool)m_modeCheckList[FindIndex(modeName)];
		}

		/// <summary>
		/// Sets the mode check box on
		/// </summary>
		/// <param name="modeName">Name of the mode</param>
		public void SetModeOn(string modeName)
		{
			// The mode must already exist in both lists; this method neither adds the mode nor
			// grows the check list.
			m_modeCheckList[FindIndex(modeName)] = true;
		}

		/// <summary>
		/// Sets the mode check box off
		/// </summary>
		/// <param name="modeName">Name of the mode</param>
		public void SetModeOff(string modeName)
		{
			m_modeCheckList[FindIndex(modeName)] = false;
		}

		/// <summary>
		/// Find the corresponding mode name in the m_modesList
		/// </summary>
		/// <param name="modeName">Name of the mode to find</param>
		/// <returns>The index in the list of CheckModes</returns>
		private int FindIndex(string modeName)
		{
			// Linear, ordinal search; when a name appears more than once, the first match wins.
			int x;
			for(x=0;x<m_modesList.Count;x++)
			{
				// Throws if modeName is null.
				if(modeName.CompareTo(m_modesList[x]) == 0)
					break;
			}

			// The loop runs past the end only when no match was found.
			if(x >= m_modesList.Count)
			{
				// Internal integrity error
				throw new ArgumentOutOfRangeException("ModeList", "Mode " + modeName + " not defined");
			}

			return x;
		}

		/// <summary>
		/// Keeps the array list of check modes in sync with the list of modes
		/// </summary>
		private void OnItemAdded(object sender, TCollectionWithEventsEventArgs e)
		{
			// Adds a check entry only for an index past the end of the check list; for an insert
			// in the middle the check flags would line up with the wrong modes.
			if(e.Index >= m_modeCheckList.Count)
				// The item just created has not yet got a checked status so add one
				m_modeCheckList.Add(false);
		}

		/// <summary>
		/// Makes a copy of this object
		/// </summary>
		/// <returns>Copy of object details</returns>
		public TSourceDetails Clone()
		{
			// Byte arrays are shared with the copy and not duplicated, so changing one array's
			// contents changes both objects.
			TSourceDetails CopySource = new TSourceDetails(
				SourceType, SourceModel, SourceName, PeldevioSource, 
				IsAllowedInLocal, IsAllowedInMain,
				UploadLocalDriverData, UploadLocalType,
				UploadLocalProductInfo, UploadLocalDriverDList, 
				UploadLocalDriverDListLookup, UploadLocalDriverAddr,
				UploadLocalDriverRam,
				UploadMainDriverData, UploadMainType,
				UploadMainProductInfo, UploadMainDriverDList,
				UploadMainDriverDListLookup, UploadMainDriverAddr,
				UploadMainDriverRam, 
				IsEmbedded,
				Country);

			// The port number and dedicated amp input are copied as well; the clone's main room
			// name is the source name it was made from, which a local room's copy points back to.
			CopySource.MainRoomSourcePortNumber = MainRoomSourcePortNumber;
			CopySource.MainRoomSourceDedAmpInput = MainRoomSourceDedAmpInput;
			CopySource.KivorIPAddress = KivorIPAddress;
			CopySource.KivorSourceNumber = KivorSourceNumber;
			// make sure it's a valid clone
			try
			{
				// if this is a third party source, clone the definition
				if (!PeldevioSource && ThirdPartyProductDefinition != null)
					CopySource.ThirdPartyProductDefinition = (TThirdPartyProductDefinition)ThirdPartyProductDefinition.Clone();
			}
			catch (Exception e)
			{
				// This data class shows a WinForms message box here, so a caller without a UI
				// thread would be stopped by a modal dialog.
				MessageBox.Show(e.Message, "Error Cloning Third Party Product Definition");
			}
			CopySource.IsMostUsedDefault = IsMostUsedDefault;
			// Should already be empty after construction; clearing it keeps the two lists in step
			// before they are refilled.
			CopySource.m_modeCheckList.Clear();
			foreach(string st in m_modesList)
			{
				// Modes are copied in the same order so that index pairing with the check list
				// stays correct.
				CopySource.ModesList.Add(string.Copy(st));
			}

			foreach(bool b in m_modeCheckList)
			{
				// Bools are values, so the copy's check states are independent of this object's.
				CopySource.ModeCheckList.Add(b);
			}

			return CopySource;
		}
	}
}
