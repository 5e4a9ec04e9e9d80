/*
 * Holds one installation as an XML document (rooms, customer and installer details, description,
 * version) and runs uploads of it to the hardware as a state machine. Each public Upload entry
 * point records an upload type and target, resets the stage, and starts a worker through an
 * asynchronous delegate call, then returns at once. A worker picks a sub-uploader (a controller
 * uploader, a room or an RCU uploader), attaches this object's progress and status handlers to it
 * and starts it. UploaderStatusUpdate then advances the stage each time that sub-uploader reports
 * Complete, often starting the next worker. A full upload walks the main room controller's room
 * boxes and sockets in order through a shared box and socket cursor, where 0/0 stands for the main
 * room. It may pause before each room when the upload options allow room skipping, and
 * UploadContinue or UploadSkip resumes it.
 */
namespace Peldevio.Ixtavo {
    using System.Xml.Serialization;
    
    /// <summary>
    /// TInstallationDefinition.
    /// </summary>
    public class TInstallationDefinition : Peldevio.ApplicationBlocks.DocumentView.TDocumentBaseXml, Peldevio.Ixtavo.UploadInterfaces.IUploadable {
        
        /// <summary>
        /// RcuConnectionType.
        /// </summary>
        public enum RcuConnectionType {
            
            /// <remarks/>
            ViaDriver,
            
            /// <remarks/>
            ViaReceiver,
            
            /// <remarks/>
            ViaMainRoomRcu,
            
            /// <remarks/>
            Direct,
        }
        
        /// <summary>
        /// RcuUploadType.
        /// </summary>
        public enum RcuUploadType {
            
            /// <remarks/>
            Software,
            
            /// <remarks/>
            Settings,
        }
        
        /// <summary>
        /// RoomConnectionType.
        /// </summary>
        public enum RoomConnectionType {
            
            /// <remarks/>
            ViaDriver,
            
            /// <remarks/>
            Direct,
        }
        
        /// <summary>
        /// UploadStage.
        /// </summary>
        private enum UploadStage {
            
            /// <remarks/>
            NotStarted,
            
            /// <remarks/>
            MainRoomController,
            
            /// <remarks/>
            SwitchingRoom,
            
            /// <remarks/>
            Room,
            
            /// <remarks/>
            RcuOnly,
            
            /// <remarks/>
            ReceiverOnly,
            
            /// <remarks/>
            ThirdParty,
            
            /// <remarks/>
            SettingTimeAndDate,
            
            /// <remarks/>
            Complete,
            
            /// <remarks/>
            EndReceiverUpload,
        }
        
        /// <summary>
        /// UploadType.
        /// </summary>
        private enum UploadType {
            
            /// <remarks/>
            Full,
            
            /// <remarks/>
            RoomOnly,
            
            /// <remarks/>
            RcuOnly,
            
            /// <remarks/>
            ReceiverOnly,
            
            /// <remarks/>
            ThirdPartyOnly,
            
            /// <remarks/>
            None,
        }
        
        /// <summary>
        /// UploadWorkerDelegate.
        /// </summary>
        private delegate void UploadWorkerDelegate();
        
        /// <summary>
        /// SLEEP_TIME.
        /// </summary>
        private const int SLEEP_TIME = 7000;
        
        /// <summary>
        /// Upload stage.
        /// </summary>
        private UploadStage m_CurrentUploadStageInternal = UploadStage.NotStarted;
        
        /// <summary>
        /// Upload type.
        /// </summary>
        private UploadType m_CurrentUploadType = UploadType.None;
        
        /// <summary>
        /// Upload progress event.
        /// </summary>
        private Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler m_ProgressEventDelegate;
        
        /// <summary>
        /// Upload status event.
        /// </summary>
        private Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler m_StatusEventDelegate;
        
        /// <summary>
        /// Upload worker.
        /// </summary>
        private UploadWorkerDelegate m_UploadWorker;
        
        /// <summary>
        /// Upload async.
        /// </summary>
        private System.IAsyncResult m_CurrentAsyncResult;
        
        /// <summary>
        /// Main room connection box number.
        /// </summary>
        private int m_UploadRoomBoxNumber = 1;
        
        /// <summary>
        /// Main room connection socket number.
        /// </summary>
        private int m_UploadRoomNumber = 1;
        
        /// <summary>
        /// Installer details.
        /// </summary>
        private TInstallerDetails m_InstallerDetailsInternal;
        
        /// <summary>
        /// Customer details.
        /// </summary>
        private TCustomerDetails m_CustomerDetailsInternal;
        
        /// <summary>
        /// Room list.
        /// </summary>
        private Peldevio.Ixtavo.IxtavoCollections.TRoomList m_RoomList;
        
        /// <summary>
        /// L1 mode.
        /// </summary>
        private bool m_L1Mode;
        
        /// <summary>
        /// Version.
        /// </summary>
        private string m_Version;
        
        /// <summary>
        /// Upload options.
        /// </summary>
        private Peldevio.Ixtavo.UploadInterfaces.TUploadOptions m_UploadOptions;
        
        /// <summary>
        /// Next room.
        /// </summary>
        private TRoom m_UploadNextRoom;
        
        /// <summary>
        /// Specific room to upload.
        /// </summary>
        private TRoom m_RoomToUploadTo;
        
        /// <summary>
        /// Specific connection type.
        /// </summary>
        private RoomConnectionType m_ConnectionToRoom;
        
        /// <summary>
        /// Specific RCU to upload to.
        /// </summary>
        private TRoomControlUnit m_RcuToUploadTo;
        
        /// <summary>
        /// Specific RCu connection type.
        /// </summary>
        private RcuConnectionType m_ConnectionToRcu;
        
        /// <summary>
        /// Specific RCU upload type.
        /// </summary>
        private RcuUploadType m_RcuUploadType;
        
        /// <summary>
        /// Progress event backing field.
        /// </summary>
        private Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler ProgressUpdateEvent;
        
        /// <summary>
        /// Status event backing field.
        /// </summary>
        private Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler StatusUpdateEvent;
        
        /// <summary>
        /// Description.
        /// </summary>
        private string m_DescriptionInternal;
        
        /// <summary>
        /// Current upload in progress.
        /// </summary>
        private Peldevio.Ixtavo.UploadInterfaces.IUploadable m_CurrentUploader = null;
        
        /// <summary>
        /// Current progress value.
        /// </summary>
        private int m_CurrentUploadProgress = 0;
        
        /// <summary>
        /// Upload message.
        /// </summary>
        private string m_CurrentUploadMessage = "Waiting for upload to begin";
        
        /// <summary>
        /// Upload status.
        /// </summary>
        private Peldevio.Ixtavo.UploadInterfaces.UploadStatus m_CurrentUploadStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Waiting;
        
        /// <summary>
        /// Upload stage.
        /// </summary>
        private UploadStage m_CurrentUploadStage {
        	// Every stage change is written to the console as old->new, which gives a trace of the
        	// upload state machine; all stage writes in this class go through this setter.
        	set {
        		System.Console.WriteLine("Installation Definition:" + this.m_CurrentUploadStageInternal + "->" + value);
        		this.m_CurrentUploadStageInternal = value;
        	}
        	get {
        		return this.m_CurrentUploadStageInternal;
        	}
        }
        
        /// <summary>
        /// Current Progress.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public int CurrentProgress {
        	// Each assignment raises ProgressUpdate, even when the value is unchanged, so
        	// forwarding a sub-uploader's progress re-publishes it under this object as sender.
        	set {
        		m_CurrentUploadProgress = value;
        		if (ProgressUpdateEvent != null) {
        			ProgressUpdateEvent(this, new Peldevio.Ixtavo.UploadInterfaces.TUploadProgressEventArgs(m_CurrentUploadProgress));
        		}
        	}
        	get {
        		return m_CurrentUploadProgress;
        	}
        }
        
        /// <summary>
        /// IR device info.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public System.Collections.Hashtable IRDeviceInfo {
        	// Builds a new table on every read, so changes to it do not reach the rooms and
        	// repeated reads repeat the whole scan over all rooms.
        	get {
        		System.Collections.Hashtable info = new System.Collections.Hashtable();
        		
        		foreach(TRoom room in m_RoomList) {		
        			// Pass 1 reads the sources attached to the room controller and pass 2 reads
        			// the room's unplugged sources, so a translator is listed whether or not its
        			// source is currently plugged in.
        			for(int pass = 1; pass <= 2; pass++) {		
        				System.Collections.IList sourceList;		
        				
        				if(pass == 1) {
        					sourceList = room.RoomController.SourceList;
        				} else {
        					sourceList = room.UnpluggedSourceList;
        				}
        				
        				foreach(TSourceDevice source in sourceList) {
        					if(source is TThirdPartySourceDevice) {
        						TThirdPartySourceDevice tpSrc = (TThirdPartySourceDevice) source;
        						
        						// Sources with a null or empty translator id are left out, so the
        						// table only has keys with at least one character.
        						if(tpSrc.IrTranslatorId != null && tpSrc.IrTranslatorId.Length > 0) {
        							if (!info.ContainsKey(tpSrc.IrTranslatorId)) {
        								info[tpSrc.IrTranslatorId] = tpSrc.FlasherIds;
        							} else {
        								// Flasher ids for a translator shared by several sources
        								// are appended without a separator. For example, ids "a"
        								// then "b" under the same translator give "ab". The cast
        								// means the stored value must be a string.
        								string flasherIds = (string) info[tpSrc.IrTranslatorId];
        								flasherIds += tpSrc.FlasherIds;
        								info[tpSrc.IrTranslatorId] = flasherIds;
        							}
        						}
        					}
        				}
        			}
        		}
        				
        		return info;
        	}        	
        }
        
        /// <summary>
        /// Current status.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public Peldevio.Ixtavo.UploadInterfaces.UploadStatus CurrentStatus {
        	// The status event carries m_CurrentUploadMessage, so every caller in this class sets
        	// the message before assigning the status. Otherwise the event would report the
        	// previous message.
        	set {
        		System.Console.WriteLine(this.ToString() + " Status:" + m_CurrentUploadStatus + "->" + value);
        		m_CurrentUploadStatus = value;
        		if (StatusUpdateEvent != null) {
        			StatusUpdateEvent(this, new Peldevio.Ixtavo.UploadInterfaces.TUploadStatusEventArgs(m_CurrentUploadStatus, m_CurrentUploadMessage));
        		}
        	}
        	get {
        		return m_CurrentUploadStatus;
        	}
        }
        
        /// <summary>
        /// Progress Update.
        /// </summary>
        public event Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler ProgressUpdate {
        	// Synchronized add and remove lock the instance, so handlers added from different
        	// threads are combined one at a time. Raising the event in CurrentProgress does not
        	// take that lock.
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        	add {
        		this.ProgressUpdateEvent = ((Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler)(System.Delegate.Combine(this.ProgressUpdateEvent, value)));
        	}
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        	remove {
        		this.ProgressUpdateEvent = ((Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler)(System.Delegate.Remove(this.ProgressUpdateEvent, value)));
        	}
        }

        /// <summary>
        /// Status Update.
        /// </summary>
        public event Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler StatusUpdate {
        	// Same locking pattern as ProgressUpdate, applied to the status event's backing field.
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        	add {
        		this.StatusUpdateEvent = ((Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler)(System.Delegate.Combine(this.StatusUpdateEvent, value)));
        	}
        	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        	remove {
        		this.StatusUpdateEvent = ((Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler)(System.Delegate.Remove(this.StatusUpdateEvent, value)));
        	}
        }
        
        /// <summary>
        /// Upload Options.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public Peldevio.Ixtavo.UploadInterfaces.TUploadOptions UploadOptions {
        	// Not serialized, so it must be set after loading and before an upload starts.
        	// FullUploadWorker and NonPeldevioFullUploadWorker read AllowRoomSkip and
        	// SetRcuDateTime from it without a null check.
        	set {
        		m_UploadOptions = value;
        	}
        	get {
        		return m_UploadOptions;
        	}
        }
        
        /// <summary>
        /// Customer details.
        /// </summary>
        public TCustomerDetails m_CustomerDetails {
        	// Setting the customer, installer details or description marks the document as Changed
        	// in the base class. Ixtavo1Mode and Version do not.
        	set {
        		m_CustomerDetailsInternal = value;
        		base.State = Peldevio.ApplicationBlocks.DocumentView.TDocumentState.Changed;
        	}
        	get {
        		return m_CustomerDetailsInternal;
        	}
        }
        
        /// <summary>
        /// Installer details.
        /// </summary>
        public TInstallerDetails m_InstallerDetails {
        	set {
        		m_InstallerDetailsInternal = value;
        		base.State = Peldevio.ApplicationBlocks.DocumentView.TDocumentState.Changed;
        	}
        	get {
        		return m_InstallerDetailsInternal;
        	}
        }
        
        /// <summary>
        /// Installation Name.
        /// </summary>
        public string InstallationName {
        	// The name is stored through the base document's SetName and read back from Name, so
        	// it is the document's own name rather than a separate field.
        	set {
        		this.SetName(value);
        		base.State = Peldevio.ApplicationBlocks.DocumentView.TDocumentState.Changed;
        	}
        	get {
        		return this.Name;
        	}
        }
        
        /// <summary>
        /// L1 connection.
        /// </summary>
        public bool Ixtavo1Mode {
        	// When true, NonPeldevioFullUploadWorker skips the third-party pass and reports the
        	// full upload Complete at progress 100.
        	set {
        		m_L1Mode = value;
        	}
        	get {
        		return m_L1Mode;
        	}
        }
        
        /// <summary>
        /// Installation version.
        /// </summary>
        public string Version {
        	set {
        		m_Version = value;
        	}
        	get {
        		return m_Version;
        	}
        }
        
        /// <summary>
        /// Room list.
        /// </summary>
        public Peldevio.Ixtavo.IxtavoCollections.TRoomList RoomList {
        	// Only a getter is exposed. Rooms are added and removed through the list itself or
        	// through PlugInRoom and UnplugRoom.
        	get {
        		return m_RoomList;
        	}
        }
        
        /// <summary>
        /// Description.
        /// </summary>
        public string m_Description {
        	set {
        		m_DescriptionInternal = value;
        		base.State = Peldevio.ApplicationBlocks.DocumentView.TDocumentState.Changed;
        	}
        	get {
        		return m_DescriptionInternal;
        	}
        }
        
        /// <summary>
        /// Get main room.
        /// </summary>
        /// <returns>Main room.</returns>
        public TRoom GetMainRoom() {
        	// Returns the first room flagged as main, or null when there is none. Most upload
        	// paths dereference the result directly, so an installation without a main room throws
        	// a NullReferenceException as soon as an upload starts.
        	TRoom mainRoom = null;
        	foreach (TRoom room in m_RoomList)
        	{
        		if (room.IsMainRoom) {
        			mainRoom = room;
        			break;
        		}
        	}
        	return mainRoom;
        }
        
        /// <summary>
        /// Plug in room.
        /// </summary>
        /// <param name="room">Room.</param>
        public void PlugInRoom(TRoom room) {
        	// Only a non-main room with a main room connection can be plugged in. Box number 0 is
        	// rejected because the cursor uses box and socket 0/0 to stand for the main room.
        	if (room.IsMainRoom) {
        		throw new System.Exception("Main room cannot be plugged in");
        	}
        	
        	if (room.MainRoomConnectionBoxNumber == 0) {
        		throw new System.Exception("No main room connection specified");
        	}
        	
        	// The socket number is only checked against its upper bound, so a socket number of 0
        	// passes these checks.
        	int boxNumber = room.MainRoomConnectionBoxNumber;
        	int sockNumber = room.MainRoomConnectionRoomNumber;
        	
        	TRoom mainRoom = this.GetMainRoom();
        	int maxBoxNumber = mainRoom.RoomController.ControllerDetails.RoomBoxes;
        	int maxSockNumber =  mainRoom.RoomController.ControllerDetails.SocketsPerRoomBox;
        	
        	// The box and socket must fit on the main room controller. For example, with 2 room
        	// boxes of 4 sockets each, box 3 or socket 5 throws, while box 2 socket 4 is accepted.
        	if (boxNumber > maxBoxNumber || sockNumber > maxSockNumber) {
        		throw new System.Exception("Socket does not exist on controller");
        	}
        	
        	// The controller is updated before the list. If the controller rejects the room and
        	// throws, the room is not added to RoomList.
        	mainRoom.RoomController.ControllerDetails.PlugInRoom(boxNumber, sockNumber, room.RoomName);
        	
        	RoomList.Add(room);
        }
        
        /// <summary>
        /// Unplug room.
        /// </summary>
        /// <param name="room">Room.</param>
        public void UnplugRoom(TRoom room) {
        	// The controller drops the room by its name, not by box and socket, so the room's name
        	// must match the one used when it was plugged in.
        	TRoom mainRoom = this.GetMainRoom();
        	
        	mainRoom.RoomController.ControllerDetails.UnplugRoom(room.RoomName);
        	
        	RoomList.Remove(room);
        }
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TInstallationDefinition() {
        	// Starts with an empty room list. Deserialization or callers fill it, and one room
        	// must be flagged as main before any upload.
        	m_RoomList = new Peldevio.Ixtavo.IxtavoCollections.TRoomList();
        	
        	this.ShowContinuousUpdates = true;
        	
        	// Both handlers are created once and kept, so every += and -= on the sub-uploaders in
        	// this class uses the same delegate instances.
        	this.m_ProgressEventDelegate = new Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler(this.UploaderProgressUpdate);
        	this.m_StatusEventDelegate = new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(this.UploaderStatusUpdate);
        }
        
        /// <summary>
        /// Upload entire installation.
        /// </summary>
        public void Upload() {
        	System.Console.WriteLine("******************");
        	System.Console.WriteLine("Upload method call");
        	System.Console.WriteLine("******************");
        	
        	// A full upload is the only type that walks every socket and then the time and date
        	// and third-party passes, all decided by the Full branch of UploaderStatusUpdate.
        	m_CurrentUploadType = UploadType.Full;
        	
        	m_CurrentUploadStage = UploadStage.NotStarted;
        	
        	// The cursor starts at box 1 socket 1, the first plugged-in room.
        	m_UploadRoomBoxNumber = 1;
        	m_UploadRoomNumber = 1;
        	
        	// When the RCU rules check on the main room's RCUs returns a result whose Fail is
        	// false, the cursor starts at 0/0, and the scan in FullUploadWorker then matches the
        	// main room first.
        	if (!TRcuRulesController.Instance.NeedsUpload(this.GetMainRoom().RcuList).Fail) {
        		m_UploadRoomBoxNumber = 0;
        		m_UploadRoomNumber = 0;
        	}
        	
        	// The main controller's uploader is created and reset here only when the main
        	// controller needs an upload. FullUploadWorker also resets it when the cursor is at
        	// 1/1.
        	if (this.GetMainRoom().RoomController.NeedsUpload) {
        		TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        		GetMainRoom().RoomController.ControllerDetails.ControllerUploader.ResetUpload();
        	}
        	
        	m_UploadWorker = new UploadWorkerDelegate(this.FullUploadWorker);
        	
        	System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
        	// BeginInvoke runs FullUploadWorker on a thread-pool thread, so Upload returns before
        	// any hardware work starts. Progress and completion arrive only through the
        	// ProgressUpdate and StatusUpdate events.
        	m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        }
        
        /// <summary>
        /// Upload receiver.
        /// </summary>
        /// <param name="roomToUpload">Room to upload.</param>
        /// <param name="connectionType">Connection type.</param>
        public void UploadReceiver(TRoom roomToUpload, RoomConnectionType connectionType) {
        	System.Console.WriteLine("******************");
        	System.Console.WriteLine("UploadReceiver method call");
        	System.Console.WriteLine("******************");
        	
        	// Later Complete events are routed by this type through MainRoomController,
        	// SwitchingRoom, ReceiverOnly and EndReceiverUpload.
        	m_CurrentUploadType = UploadType.ReceiverOnly;
        	
        	m_CurrentUploadStage = UploadStage.NotStarted;
        	
        	this.m_RoomToUploadTo = roomToUpload;
        	this.m_ConnectionToRoom = connectionType;
        	
        	// Only a connection through the driver with a main controller that needs upload moves
        	// the cursor to the target room's socket and resets the main controller uploader.
        	// Otherwise the cursor keeps whatever value a previous upload left.
        	if (connectionType == RoomConnectionType.ViaDriver) {
        		if (GetMainRoom().RoomController.NeedsUpload) {
        			m_UploadRoomBoxNumber = roomToUpload.MainRoomConnectionBoxNumber;
        			m_UploadRoomNumber = roomToUpload.MainRoomConnectionRoomNumber;
        			TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        			GetMainRoom().RoomController.ControllerDetails.ControllerUploader.ResetUpload();
        		}
        	}
        	
        	m_UploadWorker = new UploadWorkerDelegate(this.ReceiverUploadWorker);
        	
        	System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
        	m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        }
        
        /// <summary>
        /// Upload specific room.
        /// </summary>
        /// <param name="theRoom">Room to upload.</param>
        /// <param name="connectionType">Connection type.</param>
        public void UploadRoom(TRoom theRoom, RoomConnectionType connectionType) {
        	System.Console.WriteLine("******************");
        	System.Console.WriteLine("UploadRoom method call");
        	System.Console.WriteLine("******************");
        		
        	// Complete events are routed by this type: through the main controller and a room
        	// switch when going via the driver, or straight from Room to Complete.
        	m_CurrentUploadType = UploadType.RoomOnly;
        	
        	m_CurrentUploadStage = UploadStage.NotStarted;
        	
        	this.m_RoomToUploadTo = theRoom;
        	this.m_ConnectionToRoom = connectionType;
        	
        	// As in UploadReceiver, the cursor and main controller reset are touched only for a
        	// driver connection whose main controller needs upload.
        	if (connectionType == RoomConnectionType.ViaDriver) {
        		if (GetMainRoom().RoomController.NeedsUpload) {
        			m_UploadRoomBoxNumber = theRoom.MainRoomConnectionBoxNumber;
        			m_UploadRoomNumber = theRoom.MainRoomConnectionRoomNumber;
        			TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        			GetMainRoom().RoomController.ControllerDetails.ControllerUploader.ResetUpload();
        		}
        	}
        	
        	m_UploadWorker = new UploadWorkerDelegate(this.RoomUploadWorker);
        	
        	System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
        	m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        }
        
        /// <summary>
        /// Upload thrid party stuff.
        /// </summary>
        /// <param name="theRoom">Room to upload to.</param>
        public void UploadThirdPartyProducts(TRoom theRoom) {
        	System.Console.WriteLine("************************************");
        	System.Console.WriteLine("UploadThirdPartyProducts method call");
        	System.Console.WriteLine("************************************");
        	
        	// There is no cursor or controller step here. NonPeldevioUploadWorker uploads the
        	// given room's third-party products and the ThirdPartyOnly branch reports Complete.
        	m_CurrentUploadType = UploadType.ThirdPartyOnly;
        	
        	m_CurrentUploadStage = UploadStage.NotStarted;
        		
        	this.m_RoomToUploadTo = theRoom;
        	
        	m_UploadWorker = new UploadWorkerDelegate(this.NonPeldevioUploadWorker);
        	
        	System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
        	m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        }
        
        /// <summary>
        /// Upload specific Rcu.
        /// </summary>
        /// <param name="theRoom">Room Rcu is belongs to.</param>
        /// <param name="theRcu">Rcu.</param>
        /// <param name="connectionType">Connection type.</param>
        /// <param name="uploadType">Upload type.</param>
        public void UploadRcu(TRoom theRoom, TRoomControlUnit theRcu, RcuConnectionType connectionType, RcuUploadType uploadType) {
        	System.Console.WriteLine("******************");
        	System.Console.WriteLine("UploadRcu method call");
        	System.Console.WriteLine("******************");
        		
        	// The target room, RCU, connection and settings-or-software choice are all kept in
        	// fields, because several later Complete events in UploaderStatusUpdate need them to
        	// start the next step.
        	m_CurrentUploadType = UploadType.RcuOnly;
        	
        	m_CurrentUploadStage = UploadStage.NotStarted;
        	
        	this.m_RoomToUploadTo = theRoom;
        	this.m_RcuToUploadTo = theRcu;
        	this.m_ConnectionToRcu = connectionType;
        	this.m_RcuUploadType = uploadType;
        	
        	// Both driver and main-room-RCU connections pass through the main controller, so its
        	// uploader is prepared and the cursor moved to the room's socket only in those cases.
        	if ((connectionType == RcuConnectionType.ViaDriver) || (connectionType == RcuConnectionType.ViaMainRoomRcu)) {
        		if (GetMainRoom().RoomController.NeedsUpload) {
        			m_UploadRoomBoxNumber = theRoom.MainRoomConnectionBoxNumber;
        			m_UploadRoomNumber = theRoom.MainRoomConnectionRoomNumber;
        			TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        			GetMainRoom().RoomController.ControllerDetails.ControllerUploader.ResetUpload();
        		}
        	}
        	
        	m_UploadWorker = new UploadWorkerDelegate(this.RcuUploadWorker);
        	
        	System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
        	m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        }
        
        /// <summary>
        /// Thread method for individual Rcu upload.
        /// </summary>
        private void RcuUploadWorker() {
        	// Each connection type chooses its first step here. Every later step for an RCU upload
        	// is started by the RcuOnly branch of UploaderStatusUpdate when the current step
        	// reports Complete.
        	switch (m_ConnectionToRcu) {
        		// A direct connection goes straight to the RCU uploader. Settings calls UploadRcu
        		// and any other upload type calls UploadSoftware.
        		case RcuConnectionType.Direct:
        			TRcuFactory.Instance.CreateRcuUploader(m_RcuToUploadTo.RcuDetails);
					
        			m_CurrentUploadStage = UploadStage.RcuOnly;        	
					
        			m_CurrentUploader = m_RcuToUploadTo.RcuDetails.RcuUploader;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        			if (m_RcuUploadType == RcuUploadType.Settings) {
        				((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadRcu(this, m_RoomToUploadTo);
        			} else {
        				((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadSoftware(this, m_RoomToUploadTo);
        			}
        			break;
        		// Through a receiver, the room's own controller is uploaded first when it needs it
        		// (stage ReceiverOnly), and the RCU follows when that step completes. Otherwise
        		// the RCU is uploaded at once.
        		case RcuConnectionType.ViaReceiver:
        			if (m_RoomToUploadTo.RoomController.NeedsUpload) {
        				m_CurrentUploadStage = UploadStage.ReceiverOnly;
        				TControllerFactory.Instance.CreateControllerUploader(m_RoomToUploadTo.RoomController.ControllerDetails);
        			
        				m_CurrentUploader = m_RoomToUploadTo.RoomController.ControllerDetails.ControllerUploader;
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadController(this, m_RoomToUploadTo);
        			} else {
        				TRcuFactory.Instance.CreateRcuUploader(m_RcuToUploadTo.RcuDetails);
					
        				m_CurrentUploadStage = UploadStage.RcuOnly;        	
					
        				m_CurrentUploader = m_RcuToUploadTo.RcuDetails.RcuUploader;
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        				if (m_RcuUploadType == RcuUploadType.Settings) {
        					((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadRcu(this, m_RoomToUploadTo);
        				} else {
        					((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadSoftware(this, m_RoomToUploadTo);
        				}
        			}
        			break;
        		// Through the driver, the order is main controller, then room switch, then the
        		// room's controller if needed, then the RCU. Only the first step that still needs
        		// doing is started here.
        		case RcuConnectionType.ViaDriver:
        			if (GetMainRoom().RoomController.NeedsUpload) {
        				TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        				
        				m_CurrentUploader = GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
        				m_CurrentUploadStage = UploadStage.MainRoomController;
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).ResetUpload();
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadControllerForRoom(this, GetMainRoom(), m_RoomToUploadTo);
        			} else if (m_RoomToUploadTo.RoomController.NeedsUpload) {
        				m_CurrentUploadStage = UploadStage.ReceiverOnly;
        				TControllerFactory.Instance.CreateControllerUploader(m_RoomToUploadTo.RoomController.ControllerDetails);
        			
        				m_CurrentUploader = m_RoomToUploadTo.RoomController.ControllerDetails.ControllerUploader;
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadController(this, m_RoomToUploadTo);
        			} else {
        				TRcuFactory.Instance.CreateRcuUploader(m_RcuToUploadTo.RcuDetails);
					
        				m_CurrentUploadStage = UploadStage.RcuOnly;        	
					
        				m_CurrentUploader = m_RcuToUploadTo.RcuDetails.RcuUploader;
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        				if (m_RcuUploadType == RcuUploadType.Settings) {
        					((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadRcu(this, m_RoomToUploadTo);
        				} else {
        					((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadSoftware(this, m_RoomToUploadTo);
        				}
        			}
        			break;
        		// Through the main room's RCU, the main controller is uploaded for the main room
        		// itself. The SwitchingRoom step then switches to the main room and skips the
        		// receiver step before uploading the RCU.
        		case RcuConnectionType.ViaMainRoomRcu:
        			if (GetMainRoom().RoomController.NeedsUpload) {
        				TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        				
        				m_CurrentUploader = GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
        				m_CurrentUploadStage = UploadStage.MainRoomController;
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).ResetUpload();
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadControllerForRoom(this, GetMainRoom(), GetMainRoom());
        			} else {
        				TRcuFactory.Instance.CreateRcuUploader(m_RcuToUploadTo.RcuDetails);
					
        				m_CurrentUploadStage = UploadStage.RcuOnly;        	
					
        				m_CurrentUploader = m_RcuToUploadTo.RcuDetails.RcuUploader;
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        				if (m_RcuUploadType == RcuUploadType.Settings) {
        					((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadRcu(this, m_RoomToUploadTo);
        				} else {
        					((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadSoftware(this, m_RoomToUploadTo);
        				}
        			}
        			break;
        	}
        }
        
        /// <summary>
        /// Thread method for individual room upload.
        /// </summary>
        private void RoomUploadWorker() {
        	// Going through the driver with a main controller that needs upload takes three steps:
        	// main controller, switch, then room upload via UploaderStatusUpdate. Otherwise the
        	// room is uploaded directly.
        	if ((m_ConnectionToRoom == RoomConnectionType.ViaDriver) && (this.GetMainRoom().RoomController.NeedsUpload)) {
        		m_CurrentUploadStage = UploadStage.MainRoomController;
        		
        		TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        		
        		m_CurrentUploader = GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
        		((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).ResetUpload();
        		m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        		m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        		((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadControllerForRoom(this, GetMainRoom(), m_RoomToUploadTo);
        	} else {
        		// This direct path calls UploadRoomOnly. The path after a room switch in
        		// UploaderStatusUpdate calls the room's Upload instead.
        		m_CurrentUploadStage = UploadStage.Room;
        		
        		m_CurrentUploader = m_RoomToUploadTo;
        		m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        		m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        		// The room is given this installation before its upload starts, so the room can
        		// reach installation-wide data during the upload.
        		m_RoomToUploadTo.CurrentInstallation = this;
        		m_RoomToUploadTo.UploadRoomOnly();	
        	}
        }
        
        /// <summary>
        /// Thread method for receiver uploads.
        /// </summary>
        private void ReceiverUploadWorker() {
        	// This mirrors RoomUploadWorker. After the switch, the RoomOnly branch uploads the
        	// room but the ReceiverOnly branch uploads the room's controller and then ends it with
        	// UploadEnd.
        	if ((m_ConnectionToRoom == RoomConnectionType.ViaDriver) && (this.GetMainRoom().RoomController.NeedsUpload)) {
        		m_CurrentUploadStage = UploadStage.MainRoomController;

        		TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        		
        		m_CurrentUploader = GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
        		((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).ResetUpload();
        		m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        		m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        		((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadControllerForRoom(this, GetMainRoom(), m_RoomToUploadTo);
        	} else {
        		// The room's controller uploader is created here because the upload type's routing
        		// expects ReceiverOnly as the stage in which the room controller runs.
        		m_CurrentUploadStage = UploadStage.ReceiverOnly;
        		
        		TControllerFactory.Instance.CreateControllerUploader(m_RoomToUploadTo.RoomController.ControllerDetails);
        		
        		m_CurrentUploader = m_RoomToUploadTo.RoomController.ControllerDetails.ControllerUploader;
        		m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        		m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        		((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadController(this, m_RoomToUploadTo);
        	}	
        }
        
        /// <summary>
        /// Called when the upload is completed in one way or another.
        /// </summary>
        /// <param name="ar">Async result.</param>
        private void UploadMethodEnd(System.IAsyncResult ar) {
        }
        
        /// <summary>
        /// Abort the upload.
        /// </summary>
        public void UploadAbort() {
        	// A running sub-uploader is asked to abort and is then detached, so status events it
        	// raises later are no longer forwarded by this object.
        	if (m_CurrentUploader != null) {
        		m_CurrentUploader.UploadAbort();
        		m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        		m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        	} else {
        		// With no sub-uploader, for example while paused before a room in skip mode,
        		// EndInvoke waits for the last worker to return. InvalidOperationException, which
        		// EndInvoke throws when called twice for the same call, is ignored.
        		if (m_UploadWorker != null) {
        			try {
        				m_UploadWorker.EndInvoke (m_CurrentAsyncResult);
        			}  catch (System.InvalidOperationException) {
        			}
        			m_UploadWorker = null;
        		}
        		
        		// In this branch no sub-uploader reports the abort, so this object reports Aborted
        		// itself, with the message set first so the event carries it.
        		m_CurrentUploadMessage = "Upload Aborted";
        		
        		this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Aborted;
        	}
        }
        
        /// <summary>
        /// Continue the upload after a pause.
        /// </summary>
        public void UploadContinue() {
        	// With a sub-uploader attached, continuing is passed on to it. A null uploader means
        	// the full upload is paused before m_UploadNextRoom and this object resumes it.
        	if (m_CurrentUploader != null) {
        		m_CurrentUploader.UploadContinue();
        	} else {
        		// A pause in the third-party pass resumes by uploading that room's third-party
        		// products. The ThirdParty branch of UploaderStatusUpdate then moves the cursor
        		// on.
        		if (m_CurrentUploadStage == UploadStage.ThirdParty) {
        			m_CurrentUploader = m_UploadNextRoom;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			m_UploadNextRoom.UploadThirdPartyProducts();
        		} else {
        			TRoom mainRoom = this.GetMainRoom();
			
        			TControllerFactory.Instance.CreateControllerUploader(mainRoom.RoomController.ControllerDetails);
        			Peldevio.Ixtavo.UploadInterfaces.TControllerUploader upl = mainRoom.RoomController.ControllerDetails.ControllerUploader;
        			// FullUploadWorker already resets the uploader at cursor 1/1 before pausing,
        			// so here the reset is done only for the main-room position 0/0.
        			if ((m_UploadRoomBoxNumber == 0) && (m_UploadRoomNumber == 0)) {
        				upl.ResetUpload();
        			}
        			// Stage MainRoomController makes the uploader's Complete lead to SwitchingRoom
        			// and then Room in the Full branch of UploaderStatusUpdate.
        			m_CurrentUploadStage = UploadStage.MainRoomController;
        			m_CurrentUploader = upl;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			upl.UploadControllerForRoom(this, this.GetMainRoom(), m_UploadNextRoom);
        		}
        	}
        }
        
        /// <summary>
        /// Skip to next thing.
        /// </summary>
        public void UploadSkip() {
        	// Skipping moves to the next socket, or the next box at a socket boundary. At the last
        	// socket of the last box, Complete is reported and no worker is started.
        	if (m_UploadRoomNumber == GetMainRoom().RoomController.ControllerDetails.SocketsPerRoomBox) {
        		if (m_UploadRoomBoxNumber == GetMainRoom().RoomController.ControllerDetails.RoomBoxes) {
        			this.CurrentProgress = 100;
        			m_CurrentUploadMessage = "Upload Complete";
        			this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        			return;
        		} else {
        			m_UploadRoomBoxNumber++;
        			m_UploadRoomNumber = 1;
        		}
        	} else {
        		// From the main-room position 0/0, a skip gives 0/1. FullUploadWorker then scans
        		// 0/1 up to the last socket of box 0 without a match, since PlugInRoom refuses box
        		// 0, and moves on to 1/1.
        		m_UploadRoomNumber++;
        	}
        
        	// A skip during the third-party pass rescans for the next room with third-party
        	// sources. Otherwise it rescans for the next room of the controller pass.
        	if (m_CurrentUploadStage == UploadStage.ThirdParty) {
        		m_UploadWorker = new UploadWorkerDelegate(this.NonPeldevioFullUploadWorker);
        		System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
        		m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        	} else {
        		m_UploadWorker = new UploadWorkerDelegate(this.FullUploadWorker);
        		System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
        		m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        	}
        }
        
        /// <summary>
        /// Set the date time stuff on Rcus.
        /// </summary>
        private void TimeAndDateUploadWorker() {
        	// No sub-uploader is attached while scanning, so an abort during the scan takes the
        	// branch of UploadAbort that waits for this worker.
        	m_CurrentUploader = null;
        	TRoom mainRoom = this.GetMainRoom();
			
        	TRoom nextRoomToCheck = null;
        	// The scan tries the room list at the cursor and moves one socket on, or to socket 1
        	// of the next box, until a room matches or the last socket of the last box is passed.
        	while (nextRoomToCheck == null) {
        		foreach (TRoom room in this.RoomList) {
        			// A non-main room matches when its connection box and socket equal the cursor,
        			// and the main room matches only at 0/0. For example, with the cursor at 0/0
        			// the main room is chosen, and at 1/2 the room plugged into box 1 socket 2 is
        			// chosen.
        			if (((room.MainRoomConnectionBoxNumber == m_UploadRoomBoxNumber) && (room.MainRoomConnectionRoomNumber == m_UploadRoomNumber) && (room.IsMainRoom == false))
        				|| (((room.IsMainRoom) && ((m_UploadRoomBoxNumber == 0) && (m_UploadRoomNumber == 0))))) {
        					nextRoomToCheck = room;
        					break;
        				}
        		}
        		
        		if (nextRoomToCheck == null) {
        			if (m_UploadRoomNumber == GetMainRoom().RoomController.ControllerDetails.SocketsPerRoomBox) {
        				if (m_UploadRoomBoxNumber == GetMainRoom().RoomController.ControllerDetails.RoomBoxes) {
        					// After the last socket the time and date pass is over. The cursor
        					// goes back to 0/0 and the third-party pass starts on another thread.
        					m_UploadRoomBoxNumber = 0;
        					m_UploadRoomNumber = 0;
        					m_UploadWorker = new UploadWorkerDelegate(this.NonPeldevioFullUploadWorker);
        					System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
                			m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
                			return;
        				} else {
        					m_UploadRoomBoxNumber++;
        					m_UploadRoomNumber = 1;
        				}
        			} else {
        				m_UploadRoomNumber++;
        			}
        		}
        	}
        	
        	m_UploadNextRoom = nextRoomToCheck;
        	// The stage is set to SettingTimeAndDate while SetTimeAndDate runs, so its Complete
        	// moves the time and date pass on to the next room.
        	m_CurrentUploadStage = UploadStage.SettingTimeAndDate;
        	
        	// The main controller's uploader is used without being created here, because both
        	// places that start this pass call CreateControllerUploader just before.
        	m_CurrentUploader = mainRoom.RoomController.ControllerDetails.ControllerUploader;
    		m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
    		m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        	mainRoom.RoomController.ControllerDetails.ControllerUploader.SetTimeAndDate(m_UploadNextRoom);
        }
        
        /// <summary>
        /// Only upload non-Peldevio stuff.
        /// </summary>
        private void NonPeldevioFullUploadWorker() {
        	// In Ixtavo1Mode there is no third-party pass, and the full upload completes here
        	// with progress 100.
        	if (!this.Ixtavo1Mode) {
        		// The scan matches the same way as in FullUploadWorker but keeps only rooms with a
        		// third-party source, so rooms without one are passed over without a pause.
        		m_CurrentUploader = null;
        		TRoom mainRoom = this.GetMainRoom();
			
        		TRoom nextRoomToCheck = null;
        		while (nextRoomToCheck == null) {
        			foreach (TRoom room in this.RoomList) {
        				if (((room.MainRoomConnectionBoxNumber == m_UploadRoomBoxNumber) && (room.MainRoomConnectionRoomNumber == m_UploadRoomNumber) && (room.IsMainRoom == false))
        					|| (((room.IsMainRoom) && ((m_UploadRoomBoxNumber == 0) && (m_UploadRoomNumber == 0))))) {
        						if (room.HasThirdPartySource) {
        							nextRoomToCheck = room;
        							break;
        						}
        					}
        			}
        			
        			if (nextRoomToCheck == null) {
        				if (m_UploadRoomNumber == GetMainRoom().RoomController.ControllerDetails.SocketsPerRoomBox) {
        					if (m_UploadRoomBoxNumber == GetMainRoom().RoomController.ControllerDetails.RoomBoxes) {
        						// After the last socket of the last box the full upload is
        						// reported Complete. Unlike the Ixtavo1Mode branch, progress is
        						// left at its last value.
        						m_CurrentUploadMessage = "Upload Complete";
                				this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        						return;
        					} else {
        						m_UploadRoomBoxNumber++;
        						m_UploadRoomNumber = 1;
        					}
        				} else {
        					m_UploadRoomNumber++;
        				}
        			}
        		}
        		
        		m_UploadNextRoom = nextRoomToCheck;
        		
        		m_CurrentUploadStage = UploadStage.ThirdParty;
			
        		// With room skipping allowed, the upload pauses before each third-party room with
        		// progress 0. UploadContinue or UploadSkip resumes it while the stage is
        		// ThirdParty.
        		if (m_UploadOptions.AllowRoomSkip) {
        			m_CurrentUploadMessage = "Upload non-peldevio products in room " + m_UploadNextRoom.RoomName;
        			this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Paused;
        			this.CurrentProgress = 0;
        		} else {
        			// Without skipping, the room's third-party upload starts at once, and the
        			// ThirdParty branch of UploaderStatusUpdate advances to the next room when it
        			// completes.
        			m_CurrentUploader = m_UploadNextRoom;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			m_UploadNextRoom.UploadThirdPartyProducts();
        		}
        	} else {
        		m_CurrentUploadMessage = "Upload Complete";
				this.CurrentProgress = 100;
        		this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        	}
        }
        
        /// <summary>
        /// Non-Peldevio specific upload - start of thread.
        /// </summary>
        private void NonPeldevioUploadWorker() {
        	// The single-room third-party upload skips any cursor scan. The ThirdPartyOnly branch
        	// of UploaderStatusUpdate reports Complete when the room finishes.
        	m_CurrentUploadType = UploadType.ThirdPartyOnly;
        	
        	m_CurrentUploadStage = UploadStage.ThirdParty;
        	
        	m_CurrentUploader = m_RoomToUploadTo;
    		m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
    		m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        	m_RoomToUploadTo.UploadThirdPartyProducts();
        }
        
        /// <summary>
        /// Thread method to do the whole upload.
        /// </summary>
        private void FullUploadWorker() {
        	// Re-run by UploaderStatusUpdate and UploadSkip for each cursor position, so one run
        	// handles only one room.
        	m_CurrentUploader = null;
        	TRoom mainRoom = this.GetMainRoom();
			
        	TRoom nextRoomToCheck = null;
        	// For example, with 2 boxes of 4 sockets and rooms only at 1/1 and 2/3, starting at
        	// 1/2 scans 1/2, 1/3, 1/4 and 2/1, 2/2, then stops at 2/3.
        	while (nextRoomToCheck == null) {
        		foreach (TRoom room in this.RoomList) {
        			if (((room.MainRoomConnectionBoxNumber == m_UploadRoomBoxNumber) && (room.MainRoomConnectionRoomNumber == m_UploadRoomNumber) && (room.IsMainRoom == false))
        				|| (((room.IsMainRoom) && ((m_UploadRoomBoxNumber == 0) && (m_UploadRoomNumber == 0))))) {
        					nextRoomToCheck = room;
        					break;
        				}
        		}
        		
        		if (nextRoomToCheck == null) {
        			if (m_UploadRoomNumber == GetMainRoom().RoomController.ControllerDetails.SocketsPerRoomBox) {
        				if (m_UploadRoomBoxNumber == GetMainRoom().RoomController.ControllerDetails.RoomBoxes) {
        					// The uploader is created only when the main controller needs upload.
        					// The next condition checks NeedsUpload before reading
        					// ControllerUploader, so that property is only read when the uploader
        					// was created.
        					if (this.GetMainRoom().RoomController.NeedsUpload) {
        						TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        					}
        					// Past the last socket, the time and date pass runs only when the
        					// options ask for it, the main controller needs upload and its
        					// uploader supports it. Both following passes restart the cursor at
        					// 0/0.
        					if (m_UploadOptions.SetRcuDateTime && this.GetMainRoom().RoomController.NeedsUpload && this.GetMainRoom().RoomController.ControllerDetails.ControllerUploader.SupportsTimeAndDate) {
        						m_CurrentUploadStage = UploadStage.SettingTimeAndDate;
        						m_UploadRoomBoxNumber = 0;
        						m_UploadRoomNumber = 0;
        						m_UploadWorker = new UploadWorkerDelegate(this.TimeAndDateUploadWorker);
        						System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
                				m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
                				return;
        					} else {   
        						m_UploadRoomBoxNumber = 0;
        						m_UploadRoomNumber = 0;
        						m_UploadWorker = new UploadWorkerDelegate(this.NonPeldevioFullUploadWorker);
        						System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
                				m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
                				return;
        					}
        				} else {
        					m_UploadRoomBoxNumber++;
        					m_UploadRoomNumber = 1;
        				}
        			} else {
        				m_UploadRoomNumber++;
        			}
        		}
        	}
        	
        	m_UploadNextRoom = nextRoomToCheck;
        	
        	// Rooms reached through a main controller that needs upload go through that controller
        	// first. Otherwise the room is uploaded directly.
        	if (mainRoom.RoomController.NeedsUpload) {
        		TControllerFactory.Instance.CreateControllerUploader(mainRoom.RoomController.ControllerDetails);
        		
        		Peldevio.Ixtavo.UploadInterfaces.TControllerUploader upl = mainRoom.RoomController.ControllerDetails.ControllerUploader;
        		// The main controller uploader is reset only at the first socket of the first box,
        		// so its state carries across the rest of the walk.
        		if ((m_UploadRoomBoxNumber == 1) && (m_UploadRoomNumber == 1)) {
        			upl.ResetUpload();
        		}
        		
        		// The pause before a room happens only on the controller path. Rooms uploaded
        		// directly never pause, whatever AllowRoomSkip says.
        		if (m_UploadOptions.AllowRoomSkip) {
        			m_CurrentUploadMessage = "Upload room " + m_UploadNextRoom.RoomName;
        			this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Paused;
        			this.CurrentProgress = 0;
        		} else {
        			m_CurrentUploadStage = UploadStage.MainRoomController;
        			m_CurrentUploader = upl;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			upl.UploadControllerForRoom(this, mainRoom, m_UploadNextRoom);
        		}
        	} else {
        		// The stage is still Room when this worker runs again after a direct room upload,
        		// so consecutive direct uploads are separated by SLEEP_TIME milliseconds (7
        		// seconds). The first room follows NotStarted and does not wait.
        		if (m_CurrentUploadStage == UploadStage.Room) {
        			System.Threading.Thread.Sleep(SLEEP_TIME);
        		}
        		m_CurrentUploadStage = UploadStage.Room;
        		m_CurrentUploader = m_UploadNextRoom;
        			
        		m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        		m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        		m_UploadNextRoom.CurrentInstallation = this;
        		m_CurrentUploader.Upload();
        	}
        }
        
        /// <summary>
        /// Called when progress updates.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void UploaderProgressUpdate(object sender, Peldevio.Ixtavo.UploadInterfaces.TUploadProgressEventArgs e) {
        	this.CurrentProgress = e.Progress;
        }
        
        /// <summary>
        /// Called when status updates.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void UploaderStatusUpdate(object sender, Peldevio.Ixtavo.UploadInterfaces.TUploadStatusEventArgs e) {
        	// Every status other than Complete is forwarded as this object's status with the
        	// sub-uploader's message. Only Complete drives the state machine below.
        	if (e.CurrentStatus != Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete) {
        		m_CurrentUploadMessage = e.Message;
        		this.CurrentStatus = e.CurrentStatus;
        		return;
        	}
        	
        	// Complete is routed by upload type and then by stage. A Complete in a stage not
        	// listed for the current type is dropped without effect.
        	if (m_CurrentUploadType == UploadType.Full) {
        		// The main controller has finished for this room and now switches to it. The same
        		// uploader stays attached, so its handlers are not removed here.
        		if (m_CurrentUploadStage == UploadStage.MainRoomController) {
        			m_CurrentUploadStage = UploadStage.SwitchingRoom;
        			m_CurrentUploader = GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
        			((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).SwitchToRoom(m_UploadNextRoom);
        		} else if (m_CurrentUploadStage == UploadStage.SwitchingRoom) {
        			// After the switch the handlers move from the controller uploader to the room,
        			// and the room's own upload starts.
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			m_CurrentUploadStage = UploadStage.Room;
        			m_CurrentUploader = m_UploadNextRoom;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        			m_UploadNextRoom.CurrentInstallation = this;
        			m_CurrentUploader.Upload();
        		} else if (m_CurrentUploadStage == UploadStage.Room) {
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			// The cursor moves on one socket, or to socket 1 of the next box. For example,
        			// with 4 sockets per box, a room finished at 1/4 gives 2/1, and one finished
        			// at 0/0 gives 0/1.
        			if (m_UploadRoomNumber == GetMainRoom().RoomController.ControllerDetails.SocketsPerRoomBox) {
        				if (m_UploadRoomBoxNumber == GetMainRoom().RoomController.ControllerDetails.RoomBoxes) {
        					// Here the uploader is created whether or not the controller needs
        					// upload, before SupportsTimeAndDate might be read.
        					TControllerFactory.Instance.CreateControllerUploader(GetMainRoom().RoomController.ControllerDetails);
        					if (m_UploadOptions.SetRcuDateTime && this.GetMainRoom().RoomController.NeedsUpload && this.GetMainRoom().RoomController.ControllerDetails.ControllerUploader.SupportsTimeAndDate) {
        						m_CurrentUploadStage = UploadStage.SettingTimeAndDate;
        						m_UploadRoomBoxNumber = 0;
        						m_UploadRoomNumber = 0;
        						m_UploadWorker = new UploadWorkerDelegate(this.TimeAndDateUploadWorker);
        						System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
                				m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        					} else {   
        						m_UploadRoomBoxNumber = 0;
        						m_UploadRoomNumber = 0;
        						m_UploadWorker = new UploadWorkerDelegate(this.NonPeldevioFullUploadWorker);
        						System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
                				m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        					}
        					return;
        				} else {
        					m_UploadRoomBoxNumber++;
        					m_UploadRoomNumber = 1;
        				}
        			} else {
        				m_UploadRoomNumber++;
        			}
        			
        			// The next position is scanned by a fresh FullUploadWorker on another thread,
        			// so this handler returns to the room that raised Complete.
        			m_UploadWorker = new UploadWorkerDelegate(this.FullUploadWorker);
        			System.AsyncCallback nextCb = new System.AsyncCallback(this.UploadMethodEnd);
        			m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(nextCb, this);
        		} else if (m_CurrentUploadStage == UploadStage.SettingTimeAndDate) {
        			// A finished time and date setting moves the cursor just as a finished room
        			// does, then rescans with TimeAndDateUploadWorker. After the last socket it
        			// starts the third-party pass at 0/0.
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			if (m_UploadRoomNumber == GetMainRoom().RoomController.ControllerDetails.SocketsPerRoomBox) {
        				if (m_UploadRoomBoxNumber == GetMainRoom().RoomController.ControllerDetails.RoomBoxes) {
        					m_UploadRoomBoxNumber = 0;
        					m_UploadRoomNumber = 0;
        					m_UploadWorker = new UploadWorkerDelegate(this.NonPeldevioFullUploadWorker);
        					System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
                			m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        					return;
        				} else {
        					m_UploadRoomBoxNumber++;
        					m_UploadRoomNumber = 1;
        				}
        			} else {
        				m_UploadRoomNumber++;
        			}
        			
        			m_UploadWorker = new UploadWorkerDelegate(this.TimeAndDateUploadWorker);
        			System.AsyncCallback nextCb = new System.AsyncCallback(this.UploadMethodEnd);
        			m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(nextCb, this);
        		} else if (m_CurrentUploadStage == UploadStage.ThirdParty) {
        			// A finished third-party room moves the cursor on and rescans for the next
        			// room that has third-party sources.
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			// At the last socket of the last box the upload is reported Complete and
        			// no further worker is queued.
        			if (m_UploadRoomNumber == GetMainRoom().RoomController.ControllerDetails.SocketsPerRoomBox) {
        				if (m_UploadRoomBoxNumber == GetMainRoom().RoomController.ControllerDetails.RoomBoxes) {
        					this.CurrentProgress = 100;
        					m_CurrentUploadMessage = "Upload Complete";
        					this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        					return;
        				} else {
        					m_UploadRoomBoxNumber++;
        					m_UploadRoomNumber = 1;
        				}
        			} else {
        				m_UploadRoomNumber++;
        			}
        					
        			m_UploadWorker = new UploadWorkerDelegate(this.NonPeldevioFullUploadWorker);
        			System.AsyncCallback cb = new System.AsyncCallback(this.UploadMethodEnd);
        			m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(cb, this);
        		}
        	} else if (m_CurrentUploadType == UploadType.RoomOnly) {
        		// A RoomOnly upload via the driver goes main controller, switch, then room upload.
        		// A direct upload reaches only the Room stage.
        		if (m_CurrentUploadStage == UploadStage.MainRoomController) {
        			m_CurrentUploadStage = UploadStage.SwitchingRoom;
        			m_CurrentUploader = GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
        			((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).SwitchToRoom(m_RoomToUploadTo);
        		} else if (m_CurrentUploadStage == UploadStage.SwitchingRoom) {
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			m_CurrentUploadStage = UploadStage.Room;
        			m_CurrentUploader = m_RoomToUploadTo;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        			m_RoomToUploadTo.CurrentInstallation = this;
        			m_CurrentUploader.Upload();
        		} else if (m_CurrentUploadStage == UploadStage.Room) {
        			// The single room's own Complete finishes the whole upload at progress 100
        			// with the room-upload message.
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			m_CurrentUploadMessage = "Room Upload complete";
        			this.CurrentProgress = 100;
        			this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        		}
        	} else if (m_CurrentUploadType == UploadType.ReceiverOnly) {
        		// After the switch the room's controller is uploaded, and its Complete leads to
        		// UploadEnd on the same uploader. The Complete of that UploadEnd finishes the
        		// receiver upload.
        		if (m_CurrentUploadStage == UploadStage.MainRoomController) {
        			m_CurrentUploadStage = UploadStage.SwitchingRoom;
        			m_CurrentUploader = GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
        			((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).SwitchToRoom(m_RoomToUploadTo);
        		} else if (m_CurrentUploadStage == UploadStage.SwitchingRoom) {
        			m_CurrentUploadStage = UploadStage.ReceiverOnly;
        			TControllerFactory.Instance.CreateControllerUploader(m_RoomToUploadTo.RoomController.ControllerDetails);
        			
        			m_CurrentUploader = m_RoomToUploadTo.RoomController.ControllerDetails.ControllerUploader;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadController(this, m_RoomToUploadTo);
        		} else if (m_CurrentUploadStage == UploadStage.ReceiverOnly) {
        			// The controller uploader stays attached for UploadEnd, so its next Complete
        			// arrives in the EndReceiverUpload branch below.
        			m_CurrentUploadStage = UploadStage.EndReceiverUpload;
        			((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadEnd();
        		} else if (m_CurrentUploadStage == UploadStage.EndReceiverUpload) {
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			m_CurrentUploadMessage = "Room Upload complete";
        			this.CurrentProgress = 100;
        			this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        		}
        	} else if (m_CurrentUploadType == UploadType.ThirdPartyOnly) {
        		// Only the ThirdParty stage is expected for this type, since
        		// NonPeldevioUploadWorker always sets it before starting the room.
        		if (m_CurrentUploadStage == UploadStage.ThirdParty) {
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			m_CurrentUploadMessage = "Non-Peldevio Upload complete";
        			this.CurrentProgress = 100;
        			this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        		}
        	} else if (m_CurrentUploadType == UploadType.RcuOnly) {
        		if (m_CurrentUploadStage == UploadStage.RcuOnly) {
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			// When the room's controller needed an upload and the RCU was reached through
        			// the driver or a receiver, the receiver upload is closed with UploadEnd
        			// before reporting Complete. Otherwise the RCU's Complete ends the upload.
        			if (m_RoomToUploadTo.RoomController.NeedsUpload) {
        				if ((m_ConnectionToRcu == RcuConnectionType.ViaDriver) || (m_ConnectionToRcu == RcuConnectionType.ViaReceiver)) {
        					m_CurrentUploader = m_RoomToUploadTo.RoomController.ControllerDetails.ControllerUploader;
        					m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        					m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        					m_CurrentUploadStage = UploadStage.EndReceiverUpload;
        					((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadEnd();
        				} else {
        					m_CurrentUploadMessage = "Rcu Upload complete";
                			this.CurrentProgress = 100;
                			this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        				}
        			} else {
        				m_CurrentUploadMessage = "Rcu Upload complete";
        				this.CurrentProgress = 100;
        				this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        			}
        		} else if (m_CurrentUploadStage == UploadStage.EndReceiverUpload) {
        			m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			m_CurrentUploadMessage = "Rcu Upload complete";
        			this.CurrentProgress = 100;
        			this.CurrentStatus = Peldevio.Ixtavo.UploadInterfaces.UploadStatus.Complete;
        		} else if (m_CurrentUploadStage == UploadStage.MainRoomController) {
        			// For a driver connection the controller switches to the target room. For the
        			// main-room-RCU connection it switches to the main room, where the RCU is
        			// reached.
        			m_CurrentUploadStage = UploadStage.SwitchingRoom;
        			if (m_CurrentUploader != null) {
        				m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			}
        			m_CurrentUploader = GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			if (m_ConnectionToRcu == RcuConnectionType.ViaDriver) {
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).SwitchToRoom(m_RoomToUploadTo);
        			} else {
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).SwitchToRoom(GetMainRoom());
        			}
        		} else if (m_CurrentUploadStage == UploadStage.SwitchingRoom) {
        			if (m_CurrentUploader != null) {
        				m_CurrentUploader.ProgressUpdate -= this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate -= this.m_StatusEventDelegate;
        			}
        			// The receiver step runs only for a non-main room whose controller needs
        			// upload and when the RCU is not reached through the main room's RCU. In every
        			// other case the RCU upload starts straight after the switch.
        			if ((m_RoomToUploadTo.RoomController.NeedsUpload) && (!m_RoomToUploadTo.IsMainRoom) && (m_ConnectionToRcu != RcuConnectionType.ViaMainRoomRcu)) {
        				m_CurrentUploadStage = UploadStage.ReceiverOnly;
        				TControllerFactory.Instance.CreateControllerUploader(m_RoomToUploadTo.RoomController.ControllerDetails);
        			
        				m_CurrentUploader = m_RoomToUploadTo.RoomController.ControllerDetails.ControllerUploader;
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        				((Peldevio.Ixtavo.UploadInterfaces.TControllerUploader) m_CurrentUploader).UploadController(this, m_RoomToUploadTo);
        			} else {
        				TRcuFactory.Instance.CreateRcuUploader(m_RcuToUploadTo.RcuDetails);
					
        				m_CurrentUploadStage = UploadStage.RcuOnly;        	
					
        				m_CurrentUploader = m_RcuToUploadTo.RcuDetails.RcuUploader;
        				m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        				m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        				if (m_RcuUploadType == RcuUploadType.Settings) {
        					((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadRcu(this, m_RoomToUploadTo);
        				} else {
        					((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadSoftware(this, m_RoomToUploadTo);
        				}
        			}
        		} else if (m_CurrentUploadStage == UploadStage.ReceiverOnly) {
        			// The room's controller has finished, so the RCU upload follows. Its Complete
        			// then arrives in the RcuOnly branch, which closes the receiver with
        			// UploadEnd.
        			TRcuFactory.Instance.CreateRcuUploader(m_RcuToUploadTo.RcuDetails);       	
        			
        			m_CurrentUploadStage = UploadStage.RcuOnly;
					
        			m_CurrentUploader = m_RcuToUploadTo.RcuDetails.RcuUploader;
        			m_CurrentUploader.ProgressUpdate += this.m_ProgressEventDelegate;
        			m_CurrentUploader.StatusUpdate += this.m_StatusEventDelegate;
        			
        			if (m_RcuUploadType == RcuUploadType.Settings) {
        				((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadRcu(this, m_RoomToUploadTo);
        			} else {
        				((Peldevio.Ixtavo.UploadInterfaces.TRcuUploader) m_CurrentUploader).UploadSoftware(this, m_RoomToUploadTo);
        			}
        		}
        	}
        }
        
        /// <summary>
        /// OnLoad.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnLoaded(System.EventArgs e) {
        	// After loading, each port's source on a controller with a dedicated amplifier is
        	// replaced by the amplifier's source with the same name, so the port and the amplifier
        	// share one source object.
        	foreach(TRoom room in this.RoomList) {
        		TController ctrl = room.RoomController;
        		
        		TController amp = ctrl.ControllerDetails.DedicatedAmplifier;
        		
        		if (amp != null) {
        			// Ports with a source are collected first, so the replacement loop below does
        			// not change the port collection while it is being read.
        			System.Collections.ArrayList sourcePorts = new System.Collections.ArrayList();
        			foreach(TControllerPort port in ctrl.ControllerDetails.ControllerPorts) {
        				if (port.Source != null) {
        					sourcePorts.Add(port);
        				}
        			}
        			
        			foreach(TControllerPort port in sourcePorts) {
        				string sourceName = port.Source.SourceDetails.SourceName;
        				
        				// Only the first amplifier source with a matching name is used. A port
        				// whose source name has no match keeps its loaded source object.
        				foreach(TSourceDevice source in amp.SourceList) {
        					if (sourceName == source.SourceDetails.SourceName) {
        						// the driver's list takes the same object as its port
        						ctrl.SourceList[((System.Collections.IList) ctrl.SourceList).IndexOf(port.Source)] = source;
        						port.Source = source;
        						break;
        					}
        				}
        			}
        		}
        	}
        	// The base load handling runs only after every room has been relinked.
        	base.OnLoaded(e);
        }
        
        /// <summary>
        /// Gets the IR device room.
        /// </summary>
        public TRoom GetIrDeviceRoom(string irDeviceId) {
        	// Returns the first room, in list order, that reports the device id, or null when no
        	// room does.
        	foreach(TRoom room in this.RoomList) {
        		if (room.ContainsIrDevice(irDeviceId)) {
        			return room;
        		}
        	}
        	return null;
        }  
        
        /// <summary>
        /// Check and repair.
        /// </summary>
        /// <returns>Repaired.</returns>
        public bool CheckAndRepair() {
        	// Duplicates are looked for within each room's main-room source list only. The same
        	// main-room source name in two different rooms is left alone.
        	bool problem = false;
        	
        	foreach (TRoom room in this.RoomList)
        	{
        		System.Collections.ArrayList mainRoomSourceNames = new System.Collections.ArrayList();
        		System.Collections.ArrayList sourcesToRemove = new System.Collections.ArrayList();
        		
        		foreach (TSourceDevice source in room.MainRoomSourceList) {
					bool nameExists = false;
        			// Sources are compared by MainRoomSourceName against the first source kept for
        			// each name. For example, names A, B, A in that order keep the first A and B,
        			// and mark the second A for removal.
        			foreach(TSourceDevice existing in mainRoomSourceNames) {
        				if (source.SourceDetails.MainRoomSourceName == existing.SourceDetails.MainRoomSourceName) {
        					problem = true;
        					nameExists = true;
        					sourcesToRemove.Add(source);
        				}
        			}
        			
        			if (!nameExists) {
        				mainRoomSourceNames.Add(source);
        			}
        		}
        		
        		// Removal happens after the scan, so the list is not changed while it is being
        		// enumerated.
        		foreach (TSourceDevice source in sourcesToRemove)
        		{
        			room.MainRoomSourceList.Remove(source);
        		}
        	}
        	
        	// True means at least one duplicate was removed from some room. False means no list
        	// was changed.
        	return problem;
        }
    }
}
