/*
 * Holds the configuration of one controller product: capacity flags and limits, a grid of room
 * sockets, groups, ports, advanced key-value properties, and driver payloads for local and main
 * upload, all marked for XML and binary serialization. The full constructor builds the socket grid
 * from RoomBoxes times SocketsPerRoomBox, with every socket enabled and empty. PlugInRoom and
 * UnplugRoom then set and clear room names on those sockets, and AvailableRoomSockets reports the
 * ones still free. The uploader is made lazily through TControllerFactory on first read unless one
 * was supplied. Clone copies values and references and rebuilds the collections, cloning a
 * dedicated amplifier through the factory.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

using Peldevio.Ixtavo.UploadInterfaces;
using Peldevio.Ixtavo.IxtavoCollections;

namespace Peldevio.Ixtavo
{
    /// <summary>
    /// The parameterless constructor and read-write properties let XmlSerializer rebuild an
    /// instance; properties marked XmlIgnore are left out of the XML.
    /// </summary>
    [Serializable]	
    public class TControllerDetails 
    {

        // < private variables
        private string m_productName;
        private bool m_ContainsDedicatedAmplifier = false;
        private bool m_SupportsDedicatedAmplifier = false;
        private TController m_DedicatedAmplifier = null;
        private bool m_SupportsSubzone = false;
        private int m_NumberOfControllerPorts = 0;
        /// <summary>
        /// Box counts default to 1 while sockets per box default to 0, so an instance made with the
        /// parameterless constructor has no sockets until RoomSocketsList is set or deserialized.
        /// </summary>
        private int m_maxRoomBoxes = 1;
        private int m_roomBoxes = 1;
        private int m_socketsPerRoomBox = 0;

        private int m_maxSourceBoxes = 1;
        private int m_sourceBoxes = 1;
        private int m_socketsPerSourceBox = 0;

        /// <summary>
        /// The socket list is where room assignments live; PlugInRoom and UnplugRoom edit its
        /// entries in place rather than replacing them.
        /// </summary>
        private TControllerRoomSocketList m_RoomSocketsList = new TControllerRoomSocketList();
        private bool m_SupportsGlobalOff = false;
        private bool m_SupportsGroups = false;
        private TGroupList m_Groups = new TGroupList();
        private int m_MaxRoomsPerGroup = 0;
        private int m_MaxGroups = 0;
        private bool m_AdvancedProperties = false;
        private string m_AdvancedPropertiesControlReflectionName;
        private TKeyValuePairList m_AdvancedPropertiesList = new TKeyValuePairList();
        private bool m_NeedsUpload = false;
        private string m_ControllerUploaderReflectionName;
        /// <summary>
        /// Stays null after XML deserialization, because its property is XmlIgnore; the getter then
        /// fills it from the factory.
        /// </summary>
        private TControllerUploader m_ControllerUploader;
        private bool m_SupportRoomBox = false;
        private bool m_UploadDomainInputRequired = false;
        private bool m_IsAllowedInLocal = false;
        private bool m_IsAllowedInMain = false;
        /// <summary>
        /// Driver payloads for the local and main targets; the XmlArrayItem attributes on their
        /// properties write each array as a sequence of byte elements.
        /// </summary>
        private byte[] m_UploadLocalDriverData;
        private byte[] m_UploadLocalProductInfo;
        private byte[] m_UploadLocalDriverDList;
        private string m_UploadLocalDriverAddr;
        private string m_UploadLocalDriverRam;
        private byte[] m_UploadMainDriverData;
        private byte[] m_UploadMainProductInfo;
        private byte[] m_UploadMainDriverDList;
        private string m_UploadMainDriverAddr;
        private string m_UploadMainDriverRam;
        private TControllerPortList m_ControllerPorts = new TControllerPortList();
        // > end of private variables

        // < public properties
        public string ProductName
        {
            get { return m_productName; }
            set { m_productName = value; }
        }

        public bool ContainsDedicatedAmplifier
        {
            get { return m_ContainsDedicatedAmplifier;}
            set {m_ContainsDedicatedAmplifier = value;}
        }

        public bool SupportsDedicatedAmplifier
        {
            get { return m_SupportsDedicatedAmplifier;}
            set {m_SupportsDedicatedAmplifier= value;}
        }

        public TController DedicatedAmplifier
        {
            get{ return m_DedicatedAmplifier;}
            set{m_DedicatedAmplifier = value;}
        }

        public bool SupportsSubzone
        {
            get {return m_SupportsSubzone;}
            set {m_SupportsSubzone = value;}
        }

        public int NumberOfControllerPorts 
        {
            get { return m_NumberOfControllerPorts; }
            set { m_NumberOfControllerPorts = value; }
        }

        /// <summary>
        /// Only stored and copied here; nothing in this class checks RoomBoxes against this limit.
        /// </summary>
        public int MaxRoomBoxes
        {
            get { return m_maxRoomBoxes;}
            set {m_maxRoomBoxes = value;}
        }

        public int RoomBoxes
        {
            get{return m_roomBoxes;}
            set{ m_roomBoxes = value;}
        }
        public int SocketsPerRoomBox
        {
            get {return m_socketsPerRoomBox;}
            set {m_socketsPerRoomBox = value;}
        }

        public int MaxSourceBoxes
        {
            get { return m_maxSourceBoxes;}
            set { this.m_maxSourceBoxes = value;}
        }
        public int SourceBoxes
        {
            get{return this.m_sourceBoxes;}
            set{m_sourceBoxes = value;}
        }
        public int SocketsPerSourceBox
        {
            get {return m_socketsPerSourceBox;}
            set {m_socketsPerSourceBox = value;}
        }

        [XmlArrayItemAttribute(Type=typeof(TControllerRoomSocket))]	
        public TControllerRoomSocketList RoomSocketsList
        {
            get { return m_RoomSocketsList; }
            set { m_RoomSocketsList = value; }
        }

        [XmlIgnoreAttribute]
        public ArrayList AvailableRoomSockets
        {
            // Builds a new list on each read, so changes to the returned ArrayList do not touch
            // RoomSocketsList, though the socket objects are shared. With 2 boxes of 3 sockets,
            // one room plugged in and one socket disabled, it returns 4 sockets.
            get 
            {
                ArrayList availableSockets = new ArrayList();
                foreach (TControllerRoomSocket socket in this.RoomSocketsList)
                { 
                    // A null RoomName marks a free socket; a disabled socket never appears here,
                    // even when empty.
                    if( (socket.Enabled) && (socket.RoomName == null) )
                    {
                        availableSockets.Add( socket);
                    }
                }
                return availableSockets;
            }
        }

        public bool SupportsGlobalOff
        {
            get {return m_SupportsGlobalOff;}
            set {m_SupportsGlobalOff = value;}
        }

        public bool SupportsGroups
        {
            get { return m_SupportsGroups; }
            set { m_SupportsGroups = value; }
        }

        /// <summary>
        /// There is no setter, so callers add groups to this list in place, and Clone swaps the
        /// backing field directly.
        /// </summary>
        [XmlArrayItemAttribute(Type=typeof(TGroup))]	
        public TGroupList Groups
        {
            get {return m_Groups;}
        }

        public int MaxRoomsPerGroup
        {
            get { return m_MaxRoomsPerGroup; }
            set { m_MaxRoomsPerGroup = value;}
        }

        public int MaxGroups
        {
            get { return m_MaxGroups; }
            set { m_MaxGroups = value; }
        }

        public bool AdvancedProperties
        {
            get { return m_AdvancedProperties; }
            set { m_AdvancedProperties = value;}
        }

        public string AdvancedPropertiesControlReflectionName
        {
            get {return m_AdvancedPropertiesControlReflectionName;}
            set { m_AdvancedPropertiesControlReflectionName = value; }
        }

        [XmlArrayItemAttribute(typeof(TKeyValuePair))]
        public TKeyValuePairList AdvancedPropertiesList
        {
            get {return m_AdvancedPropertiesList;}
            set {m_AdvancedPropertiesList = value;}
        }

        public bool NeedsUpload
        {
            get { return m_NeedsUpload;}
            set { m_NeedsUpload = value;}
        }

        public string ControllerUploaderReflectionName
        {
            get {return m_ControllerUploaderReflectionName;}
            set {m_ControllerUploaderReflectionName = value;}
        }

        [XmlIgnoreAttribute]
        public TControllerUploader ControllerUploader
        {
            // A null value set earlier is replaced by a factory-made uploader on the next read.
            get 
            {
                if(m_ControllerUploader == null)
                {
                    // Passes this details object itself to the factory, and caches the result for
                    // later reads.
                    m_ControllerUploader = TControllerFactory.Instance.CreateControllerUploader(this);
                }
                return m_ControllerUploader;
            }
            set { m_ControllerUploader = value;}
        }

        public bool SupportRoomBox
        {
            get { return m_SupportRoomBox; }
            set { m_SupportRoomBox = value;}
        }

        public bool UploadDomainInputRequired
        {
            get { return m_UploadDomainInputRequired; }
            set {m_UploadDomainInputRequired = value;}
        }

        public bool IsAllowedInLocal
        {
            get { return m_IsAllowedInLocal;}
            set {m_IsAllowedInLocal = value;}
        }
        
        public bool IsAllowedInMain
        {
            get {return m_IsAllowedInMain;}
            set { m_IsAllowedInMain = value;}
        }

        [XmlArrayItemAttribute(typeof(byte))]
        public byte[] UploadLocalDriverData
        {
            get {return m_UploadLocalDriverData;}
            set {m_UploadLocalDriverData = value;}
        }

        [XmlArrayItemAttribute(typeof(byte))]
        public byte[] UploadLocalProductInfo
        {
            get {return m_UploadLocalProductInfo;}
            set {m_UploadLocalProductInfo = value;}
        }

        [XmlArrayItemAttribute(typeof(byte))]
        public byte[] UploadLocalDriverDList
        {
            get { return m_UploadLocalDriverDList; }
            set {m_UploadLocalDriverDList = value;}
        }

        public string UploadLocalDriverAddr
        {
            get { return m_UploadLocalDriverAddr;}
            set {m_UploadLocalDriverAddr = value;}
        }

        public string UploadLocalDriverRam
        {
            get {return m_UploadLocalDriverRam;}
            set {m_UploadLocalDriverRam = value;}
        }

        [XmlArrayItemAttribute(typeof(byte))]
        public byte[] UploadMainDriverData
        {
            get {return m_UploadMainDriverData;}
            set {m_UploadMainDriverData = value;}
        }

        [XmlArrayItemAttribute(typeof(byte))]
        public byte[] UploadMainProductInfo
        {
            get {return m_UploadMainProductInfo;}
            set { m_UploadMainProductInfo = value;}
        }

        [XmlArrayItemAttribute(typeof(byte))]
        public byte[] UploadMainDriverDList
        {
            get {return m_UploadMainDriverDList;}
            set { m_UploadMainDriverDList = value;}
        }

        public string UploadMainDriverAddr
        {
            get { return m_UploadMainDriverAddr;}
            set { m_UploadMainDriverAddr = value;}
        }

        public string UploadMainDriverRam
        {
            get { return m_UploadMainDriverRam;}
            set {m_UploadMainDriverRam = value;}
        }

        public TControllerPortList ControllerPorts
        {
            get {return m_ControllerPorts;}
            set { m_ControllerPorts = value;}
        }
        // > end of public properties
        
        public TControllerDetails()	
        {		
        }

        /// <summary>
        /// Name and room box layout are set first because the socket loop below reads RoomBoxes and
        /// SocketsPerRoomBox; a zero in either leaves the socket list empty. Fields not among the
        /// parameters keep their initializer defaults, such as MaxRoomBoxes 1 and SupportsSubzone
        /// false.
        /// </summary>
        public TControllerDetails(string name, int numberroomboxes, int numbersocketsperbox, bool supportsRoomBoxes, bool advancedProperties,
            string advancedPropertiesReflectionName, string advancedPropertiesControlReflectionName, TControllerUploader controllerUploader, 
			string controllerUploaderReflectionName, bool isAllowedInLocal, bool isAllowedInMain, int maxGroups, int maxRoomsPerGroup,
            int numberOfControllerPorts, bool supportsGroups, TControllerPortList controllerPorts, 
			string uploadLocalDriverAddr, byte[] uploadLocalDriverData, byte[] uploadLocalDriverDList, string uploadLocalDriverRam, byte[] uploadLocalProductInfo,
			string uploadMainDriverAddr, byte[] uploadMainDriverData, byte[] uploadMainDriverDList, string uploadMainDriverRam, byte[] uploadMainProductInfo)
        {
            this.ProductName = name;
            this.RoomBoxes = numberroomboxes;
            this.SocketsPerRoomBox = numbersocketsperbox;
            this.SupportRoomBox = supportsRoomBoxes;

            // Numbers are 1-based: with 2 boxes and 3 sockets the list gets six entries in the
            // order (1,1), (1,2), (1,3), (2,1), (2,2), (2,3).
            for (int room = 0; room < this.RoomBoxes; room++)
            {
                for (int socket = 0; socket < this.SocketsPerRoomBox; socket++)
                {
                    TControllerRoomSocket maxSocket = new TControllerRoomSocket();
                    maxSocket.RoomBoxNumber = room + 1;
                    maxSocket.RoomSocketNumber = socket + 1;
                    maxSocket.RoomName = null;
                    maxSocket.Enabled = true;
                    this.m_RoomSocketsList.Add(maxSocket);
                }
            }

            this.AdvancedProperties = advancedProperties;
            this.AdvancedPropertiesControlReflectionName = advancedPropertiesControlReflectionName;
            // Stored as given; if null, the ControllerUploader getter creates one through the
            // factory when it is first read.
            this.ControllerUploader = controllerUploader;
            this.ControllerUploaderReflectionName = controllerUploaderReflectionName;
            this.IsAllowedInLocal = isAllowedInLocal;
            this.IsAllowedInMain = isAllowedInMain;
            this.MaxGroups = maxGroups;
            this.MaxRoomsPerGroup = maxRoomsPerGroup;
            this.NumberOfControllerPorts = numberOfControllerPorts;
            this.SupportsGroups = supportsGroups;
			this.UploadLocalDriverAddr = uploadLocalDriverAddr;
			this.UploadLocalDriverData = uploadLocalDriverData;
			this.UploadLocalDriverDList = uploadLocalDriverDList;
			this.UploadLocalDriverRam = uploadLocalDriverRam;
			this.UploadLocalProductInfo = uploadLocalProductInfo;
			this.UploadMainDriverAddr = uploadMainDriverAddr;
			this.UploadMainDriverData = uploadMainDriverData;
			this.UploadMainDriverDList = uploadMainDriverDList;
			this.UploadMainDriverRam = uploadMainDriverRam;
			this.UploadMainProductInfo = uploadMainProductInfo;
            // The port list passed in is stored by reference, not copied.
            this.ControllerPorts = controllerPorts;
        }

        /// <summary>
        /// Assigns the room to the first socket matching the 1-based box and socket numbers. A
        /// disabled or occupied socket throws before anything changes; if no socket matches, the
        /// call does nothing. A null roomname leaves the matched socket free.
        /// </summary>
        public void PlugInRoom(int boxnumber, int socketnumber, string roomname)
        {
            foreach (TControllerRoomSocket s in this.RoomSocketsList)
            {
                if ( (s.RoomBoxNumber == boxnumber) && (s.RoomSocketNumber == socketnumber))
                {
                    if (!s.Enabled)
                    {
                        throw new Exception("Socket is disabled");                        
                    }
                    if (s.RoomName != null)
                    {
                        throw new Exception("Socket is aleady being used");
                    }
                    s.RoomName = roomname;
                    break;
                }
            }
        }

        /// <summary>
        /// Clears only the first socket whose room name equals the argument by string equality, so
        /// a room plugged into several sockets needs one call per socket. An unknown name changes
        /// nothing, and a null name matches the first free socket and leaves it free.
        /// </summary>
        public void UnplugRoom(string roomname)
        {
            foreach (TControllerRoomSocket socket in this.RoomSocketsList)
            {
                if (socket.RoomName == roomname)
                {
                    socket.RoomName = null;                    
                    break;
                }
            }
        }

        /// <summary>
        /// Value properties and references are copied one by one; the collections are rebuilt so
        /// that adding or removing items on the clone leaves the source lists alone.
        /// </summary>
        public TControllerDetails Clone()
        {
            TControllerDetails clonedControllerDetails = new TControllerDetails();
            clonedControllerDetails.AdvancedProperties = this.AdvancedProperties;
            clonedControllerDetails.ProductName = this.ProductName;
            clonedControllerDetails.RoomBoxes = this.RoomBoxes;
            clonedControllerDetails.SocketsPerRoomBox = this.SocketsPerRoomBox;
            clonedControllerDetails.SupportRoomBox = this.SupportRoomBox;
            clonedControllerDetails.UploadDomainInputRequired = this.UploadDomainInputRequired;
            clonedControllerDetails.AdvancedPropertiesControlReflectionName = this.AdvancedPropertiesControlReflectionName;
            // Reading the getter here can create the source's uploader through the factory, and
            // source and clone then share that one uploader instance.
            clonedControllerDetails.ControllerUploader = this.ControllerUploader;
            clonedControllerDetails.ControllerUploaderReflectionName = this.ControllerUploaderReflectionName;
            clonedControllerDetails.IsAllowedInLocal = this.IsAllowedInLocal;
            clonedControllerDetails.IsAllowedInMain = this.IsAllowedInMain;
            clonedControllerDetails.MaxGroups = this.MaxGroups;
            clonedControllerDetails.MaxRoomsPerGroup = this.MaxRoomsPerGroup;
            clonedControllerDetails.NeedsUpload = this.NeedsUpload;
            clonedControllerDetails.NumberOfControllerPorts = this.NumberOfControllerPorts;
            clonedControllerDetails.SupportsGroups = this.SupportsGroups;
            clonedControllerDetails.UploadLocalDriverAddr = this.UploadLocalDriverAddr;
            // The byte arrays are assigned by reference, so both objects share the same array
            // contents.
            clonedControllerDetails.UploadLocalDriverData = this.UploadLocalDriverData;
            clonedControllerDetails.UploadLocalDriverDList = this.UploadLocalDriverDList;
            clonedControllerDetails.UploadLocalDriverRam = this.UploadLocalDriverRam;
            clonedControllerDetails.UploadLocalProductInfo = this.UploadLocalProductInfo;
            clonedControllerDetails.UploadMainDriverAddr = this.UploadMainDriverAddr;
            clonedControllerDetails.UploadMainDriverData = this.UploadMainDriverData;
            clonedControllerDetails.UploadMainDriverDList = this.UploadMainDriverDList;
            clonedControllerDetails.UploadMainDriverRam = this.UploadMainDriverRam;
            clonedControllerDetails.UploadMainProductInfo = this.UploadMainProductInfo;
            clonedControllerDetails.SupportsSubzone = this.SupportsSubzone;
            clonedControllerDetails.SupportsDedicatedAmplifier = this.SupportsDedicatedAmplifier;
            clonedControllerDetails.MaxRoomBoxes = this.MaxRoomBoxes;
            clonedControllerDetails.SocketsPerSourceBox = this.SocketsPerSourceBox;
            clonedControllerDetails.SourceBoxes = this.SourceBoxes;
            clonedControllerDetails.MaxSourceBoxes = this.MaxSourceBoxes;
            clonedControllerDetails.ContainsDedicatedAmplifier = this.ContainsDedicatedAmplifier;
            clonedControllerDetails.SupportsGlobalOff = this.SupportsGlobalOff;
            
            // The amplifier is rebuilt by cloning its details recursively and pairing them with
            // the same ProductDetails object through the factory.
            if(this.DedicatedAmplifier != null)
            {
                clonedControllerDetails.DedicatedAmplifier = TControllerFactory.Instance.CreateController(this.DedicatedAmplifier.ControllerDetails.Clone(), this.DedicatedAmplifier.ProductDetails);    
            }
            
            // Each socket is cloned so that plugging a room into the clone leaves the source's
            // socket objects unchanged.
            clonedControllerDetails.RoomSocketsList = new TControllerRoomSocketList();
            foreach (TControllerRoomSocket socket in this.RoomSocketsList)
            {
                clonedControllerDetails.RoomSocketsList.Add(socket.Clone());
            }
            // Groups has no setter, so the backing field is replaced directly; the TGroup objects
            // themselves are shared with the source, not cloned.
            clonedControllerDetails.m_Groups = new TGroupList();
            foreach (TGroup group in this.Groups)
            {
                clonedControllerDetails.Groups.Add(group);
            }

            clonedControllerDetails.m_ControllerPorts = new TControllerPortList();			
            foreach(TControllerPort port in this.m_ControllerPorts)
            {
                // Each port is rebuilt from its Source, PortNumber, PortName, Enabled and
                // PortsUsed values, so the clone holds new TControllerPort objects.
                clonedControllerDetails.m_ControllerPorts.Add(new TControllerPort(port.Source, port.PortNumber, port.PortName, port.Enabled, port.PortsUsed));
            }

            clonedControllerDetails.AdvancedPropertiesList = new TKeyValuePairList();
            foreach (TKeyValuePair kp in this.AdvancedPropertiesList)
            {
                // A new pair with the same Key and Value, so changing a value on the clone leaves
                // the source's pair as it was.
                TKeyValuePair newkp = new TKeyValuePair();
                newkp.Key = kp.Key;
                newkp.Value = kp.Value;
                clonedControllerDetails.AdvancedPropertiesList.Add(newkp);
            }
            return clonedControllerDetails;
        }
    }
}
