/*
 * Models one room of an installation: its controller, dedicated amplifier sources, unplugged
 * sources, remote control units and settings. Each edit is checked through TRoomRulesController
 * and then announced through RoomChangedEvent. It also runs a multi-step upload as a chain of
 * callbacks. Upload starts UploadWorker on a thread-pool thread, and every sub-uploader reports
 * back through UpdateStatus, where a Complete status picks the next step from the current
 * UploadStage instead of being passed on. IR translator uploads for third-party sources run in a
 * second chain started by UploadThirdPartyProducts, which pauses for the user and resumes through
 * UploadContinue. Both chains keep their progress in shared instance fields.
 */
using System;
using System.Collections;
using System.Threading;
using System.Xml.Serialization;

using Peldevio;
using Peldevio.ApplicationBlocks;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.Ixtavo.Uploader;
using Peldevio.Ixtavo.UploadInterfaces;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.Ixtavo.IxtavoCollections;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// The XmlIgnore attributes keep runtime-only state out of XML serialization, such as
	/// CurrentInstallation, AllSources and the upload status. That serialization works through the
	/// public read/write properties and the parameterless constructor.
	/// </summary>
	[Serializable]
	public class TRoom : IUploadable
	{
		/// <summary>
		/// Signature of UploadWorker, which Upload runs through BeginInvoke so that the caller
		/// returns at once.
		/// </summary>
		private delegate void				UploadWorkerDelegate();
		public delegate void				RoomChangedDelegate( object sender, EventArgs e );
		
		private const int					SLEEP_TIME = 7000;
		private TInstallationDefinition		m_CurrentInstallation = null;
		private TPresetTable				m_Presets = new TPresetTable();
		
		// Upload Interface
		private UploadWorkerDelegate				m_UploadWorker;
		private int									m_CurrentUploadProgress = 0;
		private enum UploadStage					{ None, Receiver, SwitchRoom, Rcu, ThirdParty, EndUpload }
		/// <summary>
		/// The stage the chain is in. UpdateStatus reads it on every Complete event to choose the
		/// next step, so it must be set before the matching sub-upload starts.
		/// </summary>
		private UploadStage							m_CurrentUploadStageInternal = UploadStage.None;
		/// <summary>
		/// Sent inside every status event raised by the CurrentStatus setter, so it has to be
		/// assigned before CurrentStatus to reach subscribers.
		/// </summary>
		private string								m_CurrentUploadMessage = "Waiting for upload to begin";
		private UploadStatus						m_CurrentUploadStatus = UploadStatus.Waiting;

		private UploadProgressEventHandler			m_UploadProgress;
		private UploadStatusEventHandler			m_UploadStatus;
		private RoomChangedDelegate					m_RoomChangedEvent;
		private IAsyncResult						m_CurrentAsyncResult;

		/// <summary>
		/// Index in RcuList of the RCU whose upload was last started, or -1 before any.
		/// UploadNextRcu searches from the next index and detaches handlers from this one.
		/// </summary>
		private int									m_CurrentUploadableRcu = -1;
		/// <summary>
		/// Devices reported by the last poll. UploadNextDevice uploads a translator only when its
		/// id appears here.
		/// </summary>
		private ArrayList							m_polledIrDevices;
		/// <summary>
		/// Parallel lists filled by BuildThirdPartySourceList: entry i of m_thirdPartySourcePorts
		/// is the controller port of source i.
		/// </summary>
		private ArrayList							m_thirdPartySources;
		private ArrayList							m_thirdPartySourcePorts;
		/// <summary>
		/// Maps an IR translator id to an object[3] of {TSourceList of its sources, ArrayList of
		/// their FlasherIds, ArrayList of their ports}, all three in the same order.
		/// </summary>
		private Hashtable							m_sourceDataByDevice;
		/// <summary>
		/// Translator id currently being handled. Null or empty means UploadNextDevice takes the
		/// next key from m_sourceDataIterator.
		/// </summary>
		private string								m_deviceToUpload;
		private IEnumerator							m_sourceDataIterator;
		private TIrTranslator						m_uploadIrTranslator;
		/// <summary>
		/// Alternation flag. It is set when the main room has just been switched to this room
		/// between two RCU uploads, so the next UploadNextRcu call uploads the RCU instead of
		/// switching again.
		/// </summary>
		private bool								m_MainRoomSwitchedAgain = false;
		/// <summary>
		/// True for UploadRoomOnly, which leaves out the main-room switches and the main-room
		/// handler removal in UploadNextRcu.
		/// </summary>
		private bool								m_RoomOnlyUpload = false;
		// End Upload Interface

		public struct MainRoomConnectionDetails
		{
			public int BoxNumber;
			public int RoomNumber;
		}

		private MainRoomConnectionDetails				m_mainRoomConnection;
		
		private bool									m_isMainRoom = false;
		private TController								m_roomController = null;
		private TSourceList								m_mainRoomSourceList = null;
		private TSourceList								m_unselectedMainRoomSourceList = null;
		private TSourceList								m_unpluggedSourceList = new TSourceList();

		private TRcuList								m_rcuList = null;
		
		private string									m_roomName = "";
		private ArrayList								m_controlledGroupNames = null;
		private int										m_volumeLimit = 100;
		private bool									m_rs232Control = false;

		/// <summary>
		/// Creates a room with empty group-name and RCU lists. The parameterless constructor below
		/// leaves these two lists null until their setters are called.
		/// </summary>
		public TRoom( string roomName, bool isMainRoom )
		{
			m_controlledGroupNames = new ArrayList();
			m_rcuList = new TRcuList();

			m_roomName = roomName;
			m_isMainRoom = isMainRoom;
		}

		/// <summary>
		/// Leaves the controller, the RCU list and the group names null. Clone fills them through
		/// the property setters.
		/// </summary>
		public TRoom()
		{

		}
		
		public TPresetTable Presets
		{
			get { return m_Presets; }
			set { m_Presets = value; }
		}
		
		[XmlIgnore()]
		public TInstallationDefinition CurrentInstallation
		{
			get { return m_CurrentInstallation; }
			set { m_CurrentInstallation = value; }
		}

		[XmlIgnore()]
		public int TotalSourceCount
		{
			// Builds the whole AllSources list on each call.
			get { return AllSources.Count; }
		}

		[XmlIgnore()]
		public ArrayList AllSources
		{
			get 
			{
				// Collects the controller's plugged sources, then the unplugged ones, then the
				// dedicated amplifier sources not already collected (Contains uses Equals). A
				// source plugged into both the controller and the amplifier therefore appears
				// once. A room controller is required, since m_roomController is dereferenced
				// here.
				ArrayList sourcesInRoom = new ArrayList();
				foreach(TSourceDevice sourceDevice in m_roomController.SourceList)
				{
					sourcesInRoom.Add(sourceDevice);
				}
				foreach(TSourceDevice sourceDevice in m_unpluggedSourceList)
				{
					sourcesInRoom.Add(sourceDevice);
				}
				if (m_roomController.ControllerDetails.DedicatedAmplifier != null)
				{
					foreach(TSourceDevice sourceDevice in m_roomController.ControllerDetails.DedicatedAmplifier.SourceList)
					{
						if(!sourcesInRoom.Contains(sourceDevice))
						{
							sourcesInRoom.Add(sourceDevice);
						}
					}
				}
				return sourcesInRoom;
			}
		}

		//Upload Interface
		private UploadStage m_CurrentUploadStage
		{
			get { return m_CurrentUploadStageInternal; }
			set 
			{ 
				// Logs every stage change to the console, using ToString, which returns the room
				// name.
				System.Console.WriteLine( this.ToString() + ": " + m_CurrentUploadStageInternal + " -> " + value);
				m_CurrentUploadStageInternal = value; 
			}		  
		}
				
		[XmlIgnore()]
		public int CurrentProgress
		{
			get { return m_CurrentUploadProgress; }
			set
			{
				// Raises ProgressUpdate synchronously with this room as sender on every
				// assignment, even when the value is unchanged.
				m_CurrentUploadProgress = value;
				if(m_UploadProgress != null)
				{
					m_UploadProgress( this, new TUploadProgressEventArgs( m_CurrentUploadProgress ) );
				}
			}
		}
			
		[XmlIgnore()]
		public UploadStatus CurrentStatus
		{
			get { return m_CurrentUploadStatus; }
			set
			{ 
				// Raised on every assignment, including a repeat of the same status.
				m_CurrentUploadStatus = value;
				if( m_UploadStatus != null )
				{
					m_UploadStatus( this, new TUploadStatusEventArgs( m_CurrentUploadStatus, m_CurrentUploadMessage ) );
				}
			}
		}

		/// <summary>
		/// The explicit accessors store handlers in m_UploadProgress, which both the
		/// CurrentProgress setter and UpdateProgress invoke.
		/// </summary>
		public event UploadProgressEventHandler ProgressUpdate
		{
			add
			{
				m_UploadProgress += value;
			}
			
			remove
			{
				m_UploadProgress -= value;
			}
		}
		
		public event UploadStatusEventHandler StatusUpdate
		{
			add
			{
				m_UploadStatus += value;
			}
			
			remove
			{
				m_UploadStatus -= value;
			}
		}

		/// <summary>
		/// Raised through RoomChanged after each successful edit of sources, RCUs, controller or
		/// amplifier.
		/// </summary>
		public event RoomChangedDelegate RoomChangedEvent
		{
			add
			{
				m_RoomChangedEvent += value;
			}
			
			remove
			{
				m_RoomChangedEvent -= value;
			}
		}

		/// <summary>
		/// Starts a full upload: resets progress and the RCU index, reports Waiting, then queues
		/// UploadWorker through BeginInvoke and returns. The events that follow come from the
		/// worker thread or from the threads of the sub-uploaders, not from the caller's thread.
		/// </summary>
		public void Upload()
		{
			m_RoomOnlyUpload = false;

			CurrentProgress = 0;
			m_CurrentUploadMessage = "Uploading room " + RoomName;
			CurrentStatus = UploadStatus.Waiting;
			m_CurrentUploadableRcu = -1;
			// Delegate operation
			m_UploadWorker = new UploadWorkerDelegate(this.UploadWorker);
			AsyncCallback callBack = new AsyncCallback(this.UploadMethodEnd);
			m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(callBack, this );
		}

		/// <summary>
		/// Same as Upload but with m_RoomOnlyUpload set. UploadNextRcu then never switches the main
		/// room to this room and never touches the main room uploader's handlers.
		/// </summary>
		public void UploadRoomOnly()
		{
			m_RoomOnlyUpload = true;

			CurrentProgress = 0;
			m_CurrentUploadMessage = "Uploading room " + RoomName;
			CurrentStatus = UploadStatus.Waiting;
			m_CurrentUploadableRcu = -1;

			// Delegate operation
			m_UploadWorker = new UploadWorkerDelegate(this.UploadWorker);
			AsyncCallback callBack = new AsyncCallback(this.UploadMethodEnd);
			m_CurrentAsyncResult = m_UploadWorker.BeginInvoke(callBack, this);
		}
		
		/// <summary>
		/// A non-main room whose controller needs upload starts with the controller (Receiver
		/// stage), and its Complete status leads UpdateStatus to UploadNextRcu. Otherwise the chain
		/// begins directly with the RCUs.
		/// </summary>
		private void UploadWorker()
		{
			if (RoomController.ControllerDetails.NeedsUpload && !IsMainRoom)
			{
				m_CurrentUploadStage = UploadStage.Receiver;
				
				// A fresh uploader is created and subscribed on each run. UpdateStatus
				// unsubscribes it when the Receiver stage completes.
				RoomController.ControllerDetails.ControllerUploader = TControllerFactory.Instance.CreateControllerUploader(RoomController.ControllerDetails);
				RoomController.ControllerDetails.ControllerUploader.ProgressUpdate += new Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler(UpdateProgress);
				RoomController.ControllerDetails.ControllerUploader.StatusUpdate += new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
				RoomController.ControllerDetails.ControllerUploader.UploadController(CurrentInstallation, this);
			}
			else
			{
				UploadNextRcu();
			}
		}

		/// <summary>
		/// Clearing the map forces PrepareIrDeviceData to rebuild it from the current sources.
		/// Because the polled list starts empty, the first translator always pauses for the user
		/// before any poll, and a room without third-party sources reports Complete at once.
		/// </summary>
		public void UploadThirdPartyProducts()
		{
			// re-initialise ready for an upload
			m_sourceDataByDevice = null;			
			m_sourceDataIterator = null;
			m_deviceToUpload = null;
			m_polledIrDevices = new ArrayList();
			
			BuildThirdPartySourceList();
			PrepareIrDeviceData();
			m_CurrentUploadStage = UploadStage.ThirdParty;
			UploadThirdPartyWorker();
		}
		
		/// <summary>
		/// Also the resume point for UploadContinue. With a device pending it polls for that
		/// device; otherwise it moves on to the next device.
		/// </summary>
		private void UploadThirdPartyWorker()
		{
			if (m_deviceToUpload != null && m_deviceToUpload.Length > 0)
			{
				PollDevice();
			}
			else
			{
				UploadNextDevice();
			}
		}
		
		private void PollDevice()
		{
			// Clears earlier results first, so a device found by a previous poll does not count as
			// present now.
			m_polledIrDevices.Clear();
			TPoller poller = null;
			
			try
			{
				// The port comes from the registry item "commport" cast to int. A value that is
				// not a boxed int makes the cast throw, and the catch turns that into an Error
				// status that ends the chain without trying another device.
				poller = new TPoller((int)TPeldevioInfoRegistry.Instance.GetItem("commport"),
					new TPoller.PollCompleteDelegate(IrDevicePollingComplete),
					new TPoller.DeviceDetectedDelegate(IrDevicePollingDeviceDetected));
			}
			catch (Exception e)
			{
				m_CurrentUploadMessage = "Error creating poller for IR Devices " + e.Message;
				CurrentStatus = UploadStatus.Error;
				
				return;
			}

			CurrentStatus = UploadStatus.Waiting;
			m_CurrentUploadMessage = "Polling for IR Translator device " + m_deviceToUpload;
			
			// Results come back through the two delegates handed to the poller.
			poller.Poll(m_deviceToUpload);
		}

		private void IrDevicePollingDeviceDetected(object sender, TPollingEventArgs e)
		{
			// Only updates the message shown to the user. The detected ids are recorded when
			// polling completes.
			m_CurrentUploadMessage = "IR Translator device " + e.PolledDevices[0] + " detected" + 
									Environment.NewLine + "Continuing poll for device " + m_deviceToUpload;
			CurrentStatus = UploadStatus.Waiting;
		}
		
		private void IrDevicePollingComplete(object sender, TPollingEventArgs e)
		{
			// A non-empty poll message is reported as Error, but the devices found are still
			// recorded. The chain still continues to UploadNextDevice, which either uploads or
			// pauses again.
			if (e.PollMessage.Length > 0)
			{
				m_CurrentUploadMessage = e.PollMessage;
				CurrentStatus = UploadStatus.Error;
			}
	
			for (int i = 0; i < e.PolledDevices.Length; i++)
			{
				m_polledIrDevices.Add(e.PolledDevices[i]);
			}	
		
			UploadNextDevice();	
		}
		
		/// <summary>
		/// Groups m_thirdPartySources by IrTranslatorId and does nothing if the map already exists.
		/// Example: S1 and S3 on translator A at ports 2 and 5, and S2 on B at port 3, give A →
		/// {[S1,S3], [S1.FlasherIds,S3.FlasherIds], [2,5]} and B → {[S2], [S2.FlasherIds], [3]}.
		/// </summary>
		private void PrepareIrDeviceData()
		{
			if (m_sourceDataByDevice == null)
			{
				m_sourceDataByDevice = new Hashtable();
				
				for (int i = 0; i < m_thirdPartySources.Count; i++)
				{
					TThirdPartySourceDevice thirdPartySource = (TThirdPartySourceDevice)(m_thirdPartySources[i]);
					
					if (m_sourceDataByDevice.ContainsKey(thirdPartySource.IrTranslatorId))
					{
						object[] dataForDevice = (object[])(m_sourceDataByDevice[thirdPartySource.IrTranslatorId]);
						TSourceList sources = (TSourceList)dataForDevice[0];
						sources.Add(thirdPartySource);
						
						ArrayList flasherIds = (ArrayList)dataForDevice[1];
						flasherIds.Add(thirdPartySource.FlasherIds);
						
						ArrayList ports = (ArrayList)dataForDevice[2];
						// Takes index i from the parallel port list, so m_thirdPartySources and
						// m_thirdPartySourcePorts must stay in the same order.
						ports.Add(m_thirdPartySourcePorts[i]);
					}
					else
					{
						object[] dataForDevice = new object[3];
						
						TSourceList sources = new TSourceList();
						sources.Add(thirdPartySource);
						
						ArrayList flasherIds = new ArrayList();
						flasherIds.Add(thirdPartySource.FlasherIds);

						ArrayList ports = new ArrayList();
						ports.Add(m_thirdPartySourcePorts[i]);

						dataForDevice[0] = sources;
						dataForDevice[1] = flasherIds;
						dataForDevice[2] = ports; 
						
						m_sourceDataByDevice[thirdPartySource.IrTranslatorId] = dataForDevice;
					}
				}
			
				// Hashtable key order is unspecified, so translators are handled in no fixed
				// order. The enumerator stays valid only while the map is not modified.
				m_sourceDataIterator = m_sourceDataByDevice.Keys.GetEnumerator();
			}
		}

		/// <summary>
		/// Advances to a new translator only when none is pending, so after a pause or a poll the
		/// same device is tried again. A device seen in the last poll is uploaded, an unseen one
		/// pauses with a request to connect it, and running out of keys reports Complete at 100.
		/// </summary>
		private void UploadNextDevice()
		{
			bool haveDeviceToUpload = true;
		
			if (m_deviceToUpload == null || m_deviceToUpload.Length == 0)
			{
				if (!m_sourceDataIterator.MoveNext())
				{
					haveDeviceToUpload = false;
				}
				else
				{
					m_deviceToUpload = (string)m_sourceDataIterator.Current;
				}
			}
			
			if (haveDeviceToUpload)
			{
				if (m_polledIrDevices.Contains(m_deviceToUpload))
				{
					object[] dataForDevice = (object[])m_sourceDataByDevice[m_deviceToUpload];

					TSourceList sources = (TSourceList)dataForDevice[0];
					ArrayList flasherIds = (ArrayList)dataForDevice[1];
					ArrayList ports = (ArrayList)dataForDevice[2];
					
					m_uploadIrTranslator = new TIrTranslator(m_deviceToUpload, 
								(int)TPeldevioInfoRegistry.Instance.GetItem("commport"),
								flasherIds, sources, ports);
					// The translator reports through UpdateProgress and UpdateStatus. Its Complete
					// status makes UpdateStatus clear m_deviceToUpload and call back here for the
					// next device.
					m_uploadIrTranslator.Upload(new UploadProgressEventHandler(UpdateProgress), new UploadStatusEventHandler(UpdateStatus));
				}
				else
				{
					CurrentProgress = 0;
					
					m_CurrentUploadMessage = "Connect IR Device " + m_deviceToUpload +
											" or press Abort to stop upload";
					
					// The chain stops here until UploadContinue polls for m_deviceToUpload, or
					// until UploadAbort ends the upload.
					CurrentStatus = UploadStatus.Paused;
				}
			}
			else
			{
				m_CurrentUploadMessage = "IR Device Upload Complete";
				CurrentStatus = UploadStatus.Complete;
				CurrentProgress = 100;
			}
		}

		/// <summary>
		/// Finds the first RCU after m_CurrentUploadableRcu whose details need upload. Example with
		/// three RCUs where RCU 0 and RCU 2 need upload and the main room's controller needs
		/// upload. The first call uploads RCU 0. On its Complete, the search from 1 finds 2, but
		/// the main room is first switched to this room. That switch's Complete arrives while the
		/// stage is still Rcu and calls here again, now with the flag set, so RCU 2 is uploaded.
		/// After that, the search from 3 finds nothing.
		/// </summary>
		private void UploadNextRcu()
		{
			int uploadableRcu = -1;
			int nextIndex = m_CurrentUploadableRcu + 1;

			// Keeps the search from starting at a negative index.
			if (nextIndex < 0)
			{
				nextIndex = 0;
			}

			for (int i = nextIndex; i < RcuList.Count; i++)
			{
				if (RcuList[i].RcuDetails.NeedsUpload)
				{
					uploadableRcu = i;
					break;
				}
			}

			if (uploadableRcu > -1)
			{
				// Switch branch: taken only between two RCU uploads of a full upload, and once per
				// gap, because m_MainRoomSwitchedAgain is set here and cleared in the else branch.
				if (m_CurrentUploadableRcu > -1 && !m_MainRoomSwitchedAgain && !m_RoomOnlyUpload && m_CurrentInstallation.GetMainRoom().RoomController.NeedsUpload)
				{
					m_MainRoomSwitchedAgain = true;
					// m_CurrentUploadableRcu is at least 0 here, because the condition requires that
					// an earlier RCU was already uploaded.
					TRoomControlUnit roomControlUnit = RcuList[m_CurrentUploadableRcu];
					// Removing a new delegate instance works because delegates compare equal by
					// target and method. Removing a handler that is not subscribed leaves the
					// event unchanged.
					roomControlUnit.RcuDetails.RcuUploader.ProgressUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler(UpdateProgress);
					roomControlUnit.RcuDetails.RcuUploader.StatusUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
					// Blocks, for eight seconds, the thread that delivered the previous Complete
					// status, before the next step.
					Thread.Sleep(8000);

					// Only status is subscribed for the switch. The stage and
					// m_CurrentUploadableRcu are left as they are, so the switch's Complete
					// reaches the Rcu case and the next search again starts after the finished
					// RCU.
					m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader.StatusUpdate += new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
					m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader.SwitchToRoom(this);
				}
				else
				{
					m_MainRoomSwitchedAgain = false;
					Thread.Sleep(8000);

					// Detaches the handler added for the switch. When no switch took place, the
					// removal has no effect.
					if (m_CurrentInstallation.GetMainRoom().RoomController.NeedsUpload && !m_RoomOnlyUpload)
					{
						m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader.StatusUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
					}

					if (m_CurrentUploadableRcu > -1)
					{
						TRoomControlUnit roomControlUnit = RcuList[m_CurrentUploadableRcu];
						roomControlUnit.RcuDetails.RcuUploader.ProgressUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler(UpdateProgress);
						roomControlUnit.RcuDetails.RcuUploader.StatusUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
					}

					// Recorded before the upload starts, so the next call both searches after this
					// RCU and detaches its handlers.
					m_CurrentUploadableRcu = uploadableRcu;
					TRoomControlUnit roomControlUnit1 = RcuList[m_CurrentUploadableRcu];
					// The return value is not kept. The following lines read RcuUploader from the
					// RCU's details.
					TRcuFactory.Instance.CreateRcuUploader(roomControlUnit1.RcuDetails);
					roomControlUnit1.RcuDetails.RcuUploader.ProgressUpdate += new Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler(UpdateProgress);
					roomControlUnit1.RcuDetails.RcuUploader.StatusUpdate += new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
					// Set before UploadRcu, so a Complete raised during that call is already
					// routed to UploadNextRcu.
					m_CurrentUploadStage = UploadStage.Rcu;
					roomControlUnit1.RcuDetails.RcuUploader.UploadRcu(CurrentInstallation, this);
				}
			}
			else if (RoomController.ControllerDetails.NeedsUpload)
			{
				// No RCU is left. A controller that needs upload gets its closing step in the
				// EndUpload stage, whose Complete makes UpdateStatus report the room as done.
				if (m_CurrentUploadableRcu > -1)
				{
					TRoomControlUnit roomControlUnit = RcuList[m_CurrentUploadableRcu];
					roomControlUnit.RcuDetails.RcuUploader.ProgressUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler(UpdateProgress);
					roomControlUnit.RcuDetails.RcuUploader.StatusUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
				}

				RoomController.ControllerDetails.ControllerUploader.ProgressUpdate += new Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler(UpdateProgress);
				RoomController.ControllerDetails.ControllerUploader.StatusUpdate += new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
				m_CurrentUploadStage = UploadStage.EndUpload;
				RoomController.ControllerDetails.ControllerUploader.UploadEnd();
			}
			else
			{
				// Nothing else remains to send, so completion is reported directly.
				m_CurrentUploadMessage = "Room Upload Complete";
				CurrentStatus = UploadStatus.Complete;
				CurrentProgress = 100;
			}
		}
		
		/// <summary>
		/// Passes sub-uploader progress straight through with the sub-uploader as sender, unlike
		/// the CurrentProgress setter, which sends this room.
		/// </summary>
		private void UpdateProgress( object sender, TUploadProgressEventArgs e )
		{
			if( m_UploadProgress != null )
			{
				m_UploadProgress( sender, e );
			}
		}
		
		private void UpdateStatus( object sender, TUploadStatusEventArgs e )
		{
			// Complete statuses from sub-uploaders are consumed here and never forwarded.
			// Subscribers see Complete only from the room's own CurrentStatus assignments.
			if( e.CurrentStatus == UploadStatus.Complete )
			{
				// Decide the next step
				switch( m_CurrentUploadStage )
				{
					// A Complete in this stage starts no further step.
					case UploadStage.SwitchRoom:
						break;
					case UploadStage.Receiver:
						// Detaches the controller uploader before moving on to the RCUs.
						RoomController.ControllerDetails.ControllerUploader.ProgressUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadProgressEventHandler(UpdateProgress);
						RoomController.ControllerDetails.ControllerUploader.StatusUpdate -= new Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler(UpdateStatus);
						UploadNextRcu();
						break;
					
					case UploadStage.Rcu:
						UploadNextRcu();
						break;

					case UploadStage.EndUpload:
						m_CurrentUploadMessage = "Upload complete";
						CurrentProgress = 100;
						CurrentStatus = UploadStatus.Complete;
						break;
				
					case UploadStage.ThirdParty:
						// Clearing the pending id makes UploadNextDevice take the next translator
						// key.
						m_deviceToUpload = null;
						UploadNextDevice();
						break;
			
				}
				
			}
			else
			{
				if( m_UploadStatus != null )
				{
					// Every other status is forwarded with the sub-uploader as sender.
					m_UploadStatus( sender, e );
				}
			}
		}
		
		private void UploadMethodEnd( IAsyncResult ar )
		{

		}

		/// <summary>
		/// Aborts the sub-uploader directly only in the Receiver or ThirdParty stage. In every
		/// stage it then calls TUploader.Instance.AbortUpload and reports Aborted with its own
		/// message.
		/// </summary>
		public void UploadAbort()
		{
			if (m_CurrentUploadStage == UploadStage.Receiver)
			{
				RoomController.ControllerDetails.ControllerUploader.UploadAbort();
			}
			else if (m_CurrentUploadStage == UploadStage.ThirdParty && m_uploadIrTranslator != null)
			{
				m_uploadIrTranslator.UploadAbort();
			}
			
			TUploader.Instance.AbortUpload();
			m_CurrentUploadMessage = "Upload Aborted";
			CurrentStatus = UploadStatus.Aborted;
		}

		public void UploadContinue()
		{
			// Only the third-party chain can be resumed. In any other stage this does nothing.
			if (m_CurrentUploadStage == UploadStage.ThirdParty)
			{
				UploadThirdPartyWorker();
			}
		}
		
		public void UploadSkip()
		{
		}
		
		// End Upload Interface
		
		public MainRoomConnectionDetails MainRoomConnection
		{
			get { return m_mainRoomConnection; }
			set { m_mainRoomConnection = value; }
		}

		/// <summary>
		/// MainRoomConnectionDetails is a struct, so the MainRoomConnection getter returns a copy.
		/// These two properties write the stored field directly, and TransferRoomSockets uses them
		/// to record where this room is wired on the main room's controller.
		/// </summary>
		public int MainRoomConnectionBoxNumber
		{
			get { return m_mainRoomConnection.BoxNumber; }
			set { m_mainRoomConnection.BoxNumber = value; }
		}

		public int MainRoomConnectionRoomNumber
		{
			get { return m_mainRoomConnection.RoomNumber; }
			set { m_mainRoomConnection.RoomNumber = value; }
		}

		public bool IsMainRoom
		{
			get { return m_isMainRoom; }
			set { m_isMainRoom = value; }
		}
		
		public bool NeedsUpload
		{
			get
			{
				// A Warn result also yields true; only Fail gives false.
				TRoomRulesController ctrlr = TRoomRulesController.Instance;
				return (!ctrlr.NeedsUpload(this).Fail);
			}
		}

		public TController RoomController
		{
			get { return m_roomController; }
			set 
			{
				// Only the first assignment is allowed, as in Clone on a new instance. Later
				// changes go through SetRoomController, which validates the controller and moves
				// sockets and groups.
				if (m_roomController != null)
				{
					throw new Exception("Do not use the set method of RoomController property to change the room controller. Use SetRoomController()");
				}
				m_roomController = value; 
			}
		}
		
		public TSourceList MainRoomSourceList
		{
			get 
			{ 
				// Created on first read, so callers never get null, even after null was assigned.
				if (m_mainRoomSourceList == null)
				{
					m_mainRoomSourceList = new TSourceList();
				}
				return m_mainRoomSourceList; 
			}
			set { m_mainRoomSourceList = value; }
		}
		
		public TSourceList UnselectedMainRoomSourceList
		{
			get 
			{
				if (m_unselectedMainRoomSourceList == null)
				{
					m_unselectedMainRoomSourceList = new TSourceList();
				}
				return m_unselectedMainRoomSourceList;
			}
			set { m_unselectedMainRoomSourceList = value; }
		}

		public TSourceList UnpluggedSourceList
		{
			get 
			{
				// No setter exists; Clone writes the field directly.
				if (m_unpluggedSourceList == null)
				{
					m_unpluggedSourceList = new TSourceList();
				}
				return m_unpluggedSourceList;
			}
		}

		public TRcuList RcuList
		{
			get { return m_rcuList; }
			set { m_rcuList = value; }
		}

		public string RoomName
		{
			get { return m_roomName; }
			set { m_roomName = value; }
		}
		
		[XmlArrayItem(typeof(string))]
		public ArrayList ControlledGroupNames
		{
			get { return m_controlledGroupNames; }
			set { m_controlledGroupNames = value; }
		}
		
		public int VolumeLimit
		{
			get { return m_volumeLimit; }
			set
			{	
				// Values outside 0 to 100 are ignored without error. For example, setting 150
				// keeps the previous limit.
				if (value >= 0 && value <= 100)
					m_volumeLimit = value;
			}
		}

		public bool RS232Control
		{
			get { return m_rs232Control; }
			set { m_rs232Control = value; }
		}

		public bool HasThirdPartySource
		{
			get
			{
				// Looks only at sources plugged into the controller. Unplugged sources and
				// amplifier-only sources are not considered.
				if (RoomController == null)
				{
					return false;
				}
					
				foreach (TSourceDevice source in RoomController.SourceList)
				{
					if (!source.SourceDetails.PeldevioSource)
					{
						return true;
					}
				}

				return false;
			}
		}
		
		/// <summary>
		/// For a first assignment, a pass or an accepted warning installs the controller as is, and
		/// any other result is returned unchanged. For a replacement, a pass moves main-room
		/// sockets and groups over through ReplaceController. An accepted warning does the same
		/// through ForceNewController and becomes a pass result under the same rule name. Anything
		/// else leaves the room untouched.
		/// </summary>
		public TRuleResult SetRoomController(TInstallationDefinition inst, TController ctrlr, bool ignoreWarnings)
		{
			TRuleResult result;
			
			if (RoomController == null)
			{
				result = TRoomRulesController.Instance.AddRoomController(this, ctrlr);
				if (result.Pass || (result.Warn && ignoreWarnings))
				{
					m_roomController = ctrlr;
					RoomChanged();
					return result;
				}
			}
			else
			{
				result = TRoomRulesController.Instance.ChangeRoomController(inst, this, ctrlr);
			}
			
			if (result.Warn && ignoreWarnings)
			{
				ForceNewController(inst, ctrlr);
				result = TRuleResult.GetPassRuleResult(result.RuleName);
			}
			else if (result.Pass)
			{
				ReplaceController(ctrlr, inst);
			}
			
			return result;
		}

		/// <summary>
		/// An accepted warning and a pass both call ReplaceDedicatedAmplifier, and the warning
		/// becomes a pass under the same rule name. The pass path raises RoomChangedEvent once
		/// more, after the one raised inside ReplaceDedicatedAmplifier.
		/// </summary>
		public TRuleResult SetDedicatedAmplifier(TController amp, TControllerDetails newController,bool ignoreWarnings)
		{
			TRuleResult result = TRoomRulesController.Instance.SetDedicatedAmplifier(this, newController, amp);
			if(result.Warn && ignoreWarnings)
			{
				ReplaceDedicatedAmplifier(newController,amp);
				result = TRuleResult.GetPassRuleResult(result.RuleName);
			}
			else if (result.Pass)
			{
				ReplaceDedicatedAmplifier(newController,amp);
				RoomChanged();
			}
			return result;
		}
		
		private void ForceNewController(TInstallationDefinition inst, TController ctrlr)
		{
			// TransferRoomSockets does nothing for a non-main room anyway. Sockets and groups are
			// read from the current RoomController, so they must be transferred before
			// m_roomController is replaced.
			if (IsMainRoom)
			{
				TransferRoomSockets(ctrlr,inst);
			}
			TransferGroups(ctrlr);
			
			m_roomController = ctrlr;
			RoomChanged();
		}
		
		private void ReplaceController(TController ctrlr, TInstallationDefinition inst)
		{
			TransferRoomSockets(ctrlr, inst);
			TransferGroups(ctrlr);
				
			m_roomController = ctrlr;
			RoomChanged();
		}

		/// <summary>
		/// Does nothing unless the controller supports a dedicated amplifier. Attaching an
		/// amplifier disables room box 1 socket 1 and controller port 1. Removing it (amp null)
		/// enables port 1 again, and enables the socket only if a freshly created controller of the
		/// same product has that socket enabled.
		/// </summary>
		private void ReplaceDedicatedAmplifier(TControllerDetails controller, TController amp)
		{
			if( controller != null && controller.SupportsDedicatedAmplifier )			
			{
				controller.DedicatedAmplifier = amp;
				RoomChanged();
				
				bool shouldBeEnabled = false;

				if( amp == null )
				{
					shouldBeEnabled = true;
				}
			
				//		Set pres to available or to unavailable
				TProductDetails det = new TProductDetails( controller.ProductName,
					TProductDetails.ItemTypes.Driver,
					controller.ProductName );
				TController control = TControllerFactory.Instance.CreateController( TControllerFactory.Instance.CreateControllerDetails(det),det);
								
				foreach(  TControllerRoomSocket room in controller.RoomSocketsList )
				{
					// The freshly created controller serves as the reference for the product's
					// default state of its first room socket.
					if( room.RoomBoxNumber == 1 && room.RoomSocketNumber == 1 && control.ControllerDetails.RoomSocketsList[0].Enabled)
					{
						room.Enabled =  shouldBeEnabled;
					}
				}

				foreach( TControllerPort port in controller.ControllerPorts)
				{
					if( port.PortNumber == 1)
					{
						port.Enabled = shouldBeEnabled;
					}
				}	
			}
		}
		
		/// <summary>
		/// Adds a source with no IR translator and no flasher outputs.
		/// </summary>
		public TRuleResult AddSource(TSourceDevice srcDev, TSourceDetails srcDetails, TProductDetails prodDetails, int portNumber, int amplifierPortNumber)
		{
			return AddSource(srcDev, srcDetails, prodDetails, portNumber, amplifierPortNumber, string.Empty, string.Empty);
		}
		
		/// <summary>
		/// Validates the source and then places it. Port and amplifier port both 0 put it in the
		/// unplugged list. Otherwise it is plugged into the controller port, the amplifier port, or
		/// both when both are non-zero. A Fail result is returned as is; on success a new pass
		/// result named SourceValidForRoom is returned, so warnings from validation are not passed
		/// back.
		/// </summary>
		public TRuleResult AddSource(TSourceDevice srcDev, TSourceDetails srcDetails, TProductDetails prodDetails, int portNumber, int amplifierPortNumber, string irTranslatorId, string flasherOutputs)
		{
			if (srcDetails == null)
			{
				throw new ArgumentNullException("srcDetails");
			}
			if (prodDetails == null)
			{
				throw new ArgumentNullException("prodDetails");
			}
			if (irTranslatorId == null)
			{
				irTranslatorId = string.Empty;
			}
			if (flasherOutputs == null)
			{
				flasherOutputs = string.Empty;
			}

			TSourceFactory fact = TSourceFactory.Instance;

			// A given device is reused and receives the new details; otherwise the factory builds
			// a new one.
			if (srcDev == null)
			{
				srcDev = fact.CreateSource(srcDetails, prodDetails);
			}
			else
			{
				srcDev.SourceDetails = srcDetails;
				srcDev.ProductDetails = prodDetails;
			}
			
			// Non-Peldevio sources are cast to TThirdPartySourceDevice, so in that case srcDev
			// must be of that type or the cast throws InvalidCastException.
			if (!srcDetails.PeldevioSource)
			{
				((TThirdPartySourceDevice)srcDev).IrTranslatorId = irTranslatorId;
				((TThirdPartySourceDevice)srcDev).FlasherIds = flasherOutputs;
			}
			
			TRoomRulesController roomRules = TRoomRulesController.Instance;

			if (portNumber == 0 && amplifierPortNumber == 0)
			{
				TRuleResult result = null;
				
				// The third-party rule check is used only when the device carries a
				// ThirdPartyProductDef.
				if (srcDev.SourceDetails.PeldevioSource || ((TThirdPartySourceDevice)srcDev).ThirdPartyProductDef == null)
				{
					result = roomRules.ValidateProspectiveSource(this, srcDev);
				}
				else
				{
					result = roomRules.ValidateProspectiveThirdPartySource(this, (TThirdPartySourceDevice)srcDev, false);
				}
				
				if (result.Fail)
				{
					return result;
				}

				// at the moment just put it in the unplugged sources
				UnpluggedSourceList.Add(srcDev);
				RoomChanged();
			}
			else
			{
				TRuleResult result = null;
				
				if (srcDev.SourceDetails.PeldevioSource || ((TThirdPartySourceDevice)srcDev).ThirdPartyProductDef == null)
				{
					result = roomRules.ValidateProspectiveSource(this, srcDev, portNumber, amplifierPortNumber);
				}
				else
				{
					result = roomRules.ValidateProspectiveThirdPartySource(this, (TThirdPartySourceDevice)srcDev, portNumber, amplifierPortNumber, false);
				}
				
				if (result.Fail)
				{
					return result;
				}
				
				if (portNumber != 0)
				{
					m_roomController.PlugInSource(srcDev, portNumber);
					RoomChanged();
				}
				if (amplifierPortNumber != 0)
				{
					// A non-zero amplifierPortNumber requires a dedicated amplifier on the
					// controller, since DedicatedAmplifier is dereferenced here.
					RoomController.ControllerDetails.DedicatedAmplifier.PlugInSource(srcDev, amplifierPortNumber);
					RoomChanged();
				}
			}

			return TRuleResult.GetPassRuleResult("SourceValidForRoom");
		}
		
		/// <summary>
		/// Matches by reference. An unplugged source is simply removed. Otherwise the source is
		/// unplugged from the controller and from the dedicated amplifier wherever it is found,
		/// which can be both.
		/// </summary>
		public void DeleteSource(TSourceDevice srcDevice)
		{
			if (srcDevice == null)
			{
				throw new ArgumentNullException("srcDevice");
			}
			
			int i;
			
			for (i = 0; i < UnpluggedSourceList.Count; i++)
			{
				if (UnpluggedSourceList[i] == srcDevice)
				{
					break;
				}
			}

			if (i < UnpluggedSourceList.Count)
			{
				UnpluggedSourceList.RemoveAt(i);
				RoomChanged();
				return;
			}

			// sourceFound starts true and is cleared on each removal. It stays true only if the
			// device was in none of the lists, and that leads to the exception at the end.
			bool sourceFound = true;
			
			for (i = 0; i < RoomController.SourceList.Count; i++)
			{
				if (m_roomController.SourceList[i] == srcDevice)
				{
					break;
				}
			}
			
			if (i < RoomController.SourceList.Count)
			{
				RoomController.UnplugSource(srcDevice);
				RoomChanged();
				sourceFound = false;
			}
			

			TController amplifier = RoomController.ControllerDetails.DedicatedAmplifier;
			
			if (amplifier != null)
			{
				for (i = 0; i < amplifier.SourceList.Count; i++)
				{
					if (amplifier.SourceList[i] == srcDevice)
					{
						break;
					}
				}
				
				if (i < amplifier.SourceList.Count)
				{
					amplifier.UnplugSource(srcDevice);
					RoomChanged();
					sourceFound = false;
				}
			}
			
			if (sourceFound)
			{
				throw new Exception("Source not assigned to room or plugged into controller");
			}	
		}

		/// <summary>
		/// Chooses the subzone or zone rule from the RCU's InSubzone flag. A warning still adds the
		/// RCU.
		/// </summary>
		public TRuleResult AddRcu(TRoomControlUnit rcu)
		{
			if (rcu == null)
			{
				throw new ArgumentNullException("rcu");
			}
			
			TRuleResult result = null;
			if (rcu.RcuDetails.InSubzone)
			{
				result = TRoomRulesController.Instance.RcuValidForSubzone(this);
			}
			else
			{
				result = TRoomRulesController.Instance.RcuValidForZone(this);
			}
			if (!(result.Fail))
			{
				// do the add
				RcuList.Add(rcu);
				RoomChanged();
			}
			return result;
		}

		public TRuleResult ReplaceRcu(TRoomControlUnit rcu)
		{
			if (rcu == null)
			{
				throw new ArgumentNullException("rcu");
			}
			
			TRuleResult result = null;
			if (rcu.RcuDetails.InSubzone)
			{
				result = TRoomRulesController.Instance.RcuValidForSubzone(this);
			}
			else
			{
				result = TRoomRulesController.Instance.RcuValidForZone(this);
			}
			if (!result.Fail)
			{
				// The entry to replace is the first with the same ProductName and an equal
				// SerialNumber advanced property, compared case-sensitively. It is replaced in
				// place and keeps its position in RcuList.
				int indexOfRcu = -1;
				string serialNumber = "";
				foreach (TKeyValuePair property in rcu.RcuDetails.AdvancedPropertiesList)
				{
					if (property.Key == "SerialNumber")
					{
						serialNumber = property.Value;
						break;
					}
				}
				for (int i = 0; i < RcuList.Count; i++)
				{
					if (RcuList[i].RcuDetails.ProductName == rcu.RcuDetails.ProductName)
					{
						foreach (TKeyValuePair property in RcuList[i].RcuDetails.AdvancedPropertiesList)
						{
							if (property.Key == "SerialNumber" && property.Value == serialNumber)
							{
								indexOfRcu = i;
								break;
							}
						}
						if (indexOfRcu != -1)
						{
							break;
						}
					}
				}

				RcuList[indexOfRcu] = rcu;
				RoomChanged();
			}
			return result;
		}

		/// <summary>
		/// Invokes the subscribers synchronously on the calling thread.
		/// </summary>
		private void RoomChanged()
		{
			if( m_RoomChangedEvent != null)
			{
				m_RoomChangedEvent( this, new EventArgs() );
			}
		}

		/// <summary>
		/// Matches by reference and throws ArgumentException when the RCU is not in this room.
		/// </summary>
		public void RemoveRcu(TRoomControlUnit rcu)
		{
			if (rcu == null)
			{
				throw new ArgumentNullException("rcu");
			}

			// so find it
			int i;
			for (i = 0; i < RcuList.Count; i++)
			{
				if (RcuList[i] == rcu)
				{
					break;
				}
			}
			if (i < RcuList.Count)
			{
				RcuList.RemoveAt(i);
				RoomChanged();
			}
			else
			{
				throw new ArgumentException("RCU not assigned to room so cannot remove", "rcu");
			}
		}

		private void TransferGroups(TController ctrlr)
		{
			// Copies groups only when the new controller's MaxGroups is no smaller than the current
			// group count. Groups are shared, not cloned.
			if (ctrlr.ControllerDetails.SupportsGroups
				&& RoomController.ControllerDetails.Groups != null && RoomController.ControllerDetails.Groups.Count > 0
				&& ctrlr.ControllerDetails.MaxGroups >= RoomController.ControllerDetails.Groups.Count)
			{
				foreach (TGroup grp in RoomController.ControllerDetails.Groups)
				{
					ctrlr.ControllerDetails.Groups.Add(grp);
				}
			}
		}

		/// <summary>
		/// Grows the controller to roomBoxes boxes, adding SocketsPerRoomBox enabled sockets
		/// numbered from 1 for each new box, and never removes boxes. Example: with 1 box of 4
		/// sockets and roomBoxes 3, it adds boxes 2 and 3, eight sockets in all. With roomBoxes 1
		/// or less it adds nothing.
		/// </summary>
		private void CreateRoomBoxes(TControllerDetails controller, int roomBoxes)
		{
			TControllerRoomSocketList socketList = controller.RoomSocketsList;

			while (controller.RoomBoxes < roomBoxes)
			{
				controller.RoomBoxes++;
				for (int j = 1; j < (controller.SocketsPerRoomBox + 1); j++)
				{
					TControllerRoomSocket socket = new TControllerRoomSocket();
					socket.RoomBoxNumber = controller.RoomBoxes;
					socket.RoomSocketNumber = j;
					socket.Enabled = true;
					socketList.Add(socket);
				}
			}
			controller.RoomSocketsList = socketList;
		}

		/// <summary>
		/// Main room only. Moves the names of the rooms wired to the current controller's sockets
		/// onto ctrlr and updates each named room's connection numbers. When every used box and
		/// socket number fits ctrlr and its used box-1 sockets are enabled, rooms keep their
		/// numbers. Otherwise they are packed in order into ctrlr's next enabled sockets.
		/// </summary>
		private void TransferRoomSockets(TController ctrlr, TInstallationDefinition inst)
		{
			if (IsMainRoom)
			{
				int numberOfRooms = 0;
				int roomBoxes = 0;
				int roomSockets = 0;
				bool setBoxNumbers = true;
				foreach (TControllerRoomSocket socket in RoomController.ControllerDetails.RoomSocketsList)
				{
					if (!(socket.RoomName == "" || socket.RoomName == null))
					{
						numberOfRooms++;
						if (socket.RoomBoxNumber > roomBoxes)
						{
							roomBoxes = socket.RoomBoxNumber;
						}
						if (socket.RoomSocketNumber > roomSockets)
						{
							roomSockets = socket.RoomSocketNumber;
						}
						if (socket.RoomBoxNumber == 1)
						{
							// Looks up ctrlr's socket by list index RoomSocketNumber-1, which
							// relies on box 1's sockets being the first entries of that list, in
							// order.
							if (socket.RoomSocketNumber > ctrlr.ControllerDetails.SocketsPerRoomBox)
							{
								setBoxNumbers = false;
							}
							else if (!ctrlr.ControllerDetails.RoomSocketsList[socket.RoomSocketNumber-1].Enabled)
							{
								setBoxNumbers = false;
							}
						}

					}
				}

				// Example: MaxRoomBoxes 2 and SocketsPerRoomBox 4 allow at most 8 named rooms. A
				// ninth throws here before anything is changed.
				if (numberOfRooms > ctrlr.ControllerDetails.MaxRoomBoxes * ctrlr.ControllerDetails.SocketsPerRoomBox)
				{
					throw new Exception("Attempting to force too many rooms into controller");
				}

				if ((roomBoxes <= ctrlr.ControllerDetails.MaxRoomBoxes) && (roomSockets <= ctrlr.ControllerDetails.SocketsPerRoomBox)
					&& setBoxNumbers)
				{
					CreateRoomBoxes(ctrlr.ControllerDetails, roomBoxes);
				}
				else
				{
					// Packing mode may use any box up to MaxRoomBoxes.
					setBoxNumbers = false;
					roomBoxes = ctrlr.ControllerDetails.MaxRoomBoxes;
				}
				roomSockets = ctrlr.ControllerDetails.SocketsPerRoomBox;

				int roomBox = 1;
				int roomSocket = 1;

				foreach (TControllerRoomSocket mrSocket in RoomController.ControllerDetails.RoomSocketsList)
				{
					if (!(mrSocket.RoomName == "" || mrSocket.RoomName == null))
					{
						int boxNumber;
						int socketNumber;

						if (setBoxNumbers)
						{
							boxNumber = mrSocket.RoomBoxNumber;
							socketNumber = mrSocket.RoomSocketNumber;
						}
						else
						{
							// Packing walks a cursor (roomBox, roomSocket) that carries over from
							// one room to the next. It creates each box when the cursor first
							// reaches that box's socket 1 and skips disabled sockets. Example with
							// 4 sockets per box and socket (1,1) disabled: the first room lands on
							// (1,2), the next two on (1,3) and (1,4), and the fourth on (2,1).
							bool foundMatch = false;
							boxNumber = 0;
							socketNumber = 0;
							while (!foundMatch)
							{
								if (roomBox > roomBoxes)
								{
									throw new Exception("Attempting to add too many room boxes into controller");
								}
								boxNumber = roomBox;
								socketNumber = roomSocket;
								if (roomSocket == 1)
								{
									CreateRoomBoxes(ctrlr.ControllerDetails, roomBox);
								}

								for (int i = 0; i < ctrlr.ControllerDetails.RoomSocketsList.Count; i++)
								{
									TControllerRoomSocket socket = ctrlr.ControllerDetails.RoomSocketsList[i];
									if (boxNumber == socket.RoomBoxNumber && socketNumber == socket.RoomSocketNumber)
									{
										if (socket.Enabled)
										{
											foundMatch = true;
										}
										break;
									}
								}

								roomSocket++;
								if (roomSocket > roomSockets)
								{
									roomBox++;
									roomSocket = 1;
									// Throws when the cursor runs past the last box without
									// finding an enabled socket for this room.
									if (roomBox > roomBoxes && !foundMatch)
									{
										throw new Exception("Attempting to add too many room boxes into controller");
									}
								}
							}
						}

						for (int i = 0; i < ctrlr.ControllerDetails.RoomSocketsList.Count; i++)
						{
							TControllerRoomSocket socket = ctrlr.ControllerDetails.RoomSocketsList[i];
							if (boxNumber == socket.RoomBoxNumber && socketNumber == socket.RoomSocketNumber)
							{
								socket.RoomName = mrSocket.RoomName;
								// Only the first room in the installation with this name receives
								// the new connection numbers.
								foreach (TRoom room in inst.RoomList)
								{
									if (room.RoomName == mrSocket.RoomName)
									{
										room.MainRoomConnectionBoxNumber = boxNumber;
										room.MainRoomConnectionRoomNumber = socketNumber;
										break;
									}
								}
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a socket in which boxConnection becomes the socket number and boxNumber the box
		/// number.
		/// </summary>
		private TControllerRoomSocket NewRoomSocket(int boxConnection, int boxNumber, string roomName, bool enabled)
		{
			TControllerRoomSocket newSocket = new TControllerRoomSocket();
			newSocket.RoomSocketNumber = boxConnection;
			newSocket.RoomBoxNumber = boxNumber;
			newSocket.RoomName = roomName;
			newSocket.Enabled = enabled;

			return newSocket;
		}

		/// <summary>
		/// Moves a source from the controller to the unplugged list. The add to the unplugged list
		/// happens unconditionally.
		/// </summary>
		public void UnPlugSource(TSourceDevice source)
		{
			m_roomController.UnplugSource(source);
			m_unpluggedSourceList.Add(source);
			RoomChanged();
		}

		/// <summary>
		/// Builds a separate room. The controller, RCUs and unplugged sources are recreated through
		/// their factories from cloned details, passing the original ProductDetails, and group
		/// names are copied into a new list. Presets, CurrentInstallation, the main-room source
		/// lists and the event handlers keep a new instance's defaults. A room controller is
		/// required.
		/// </summary>
		public TRoom Clone()
		{
			TRoom clone = new TRoom();
			
			clone.IsMainRoom = this.IsMainRoom;
			clone.MainRoomConnection = this.MainRoomConnection;
			clone.RoomName = this.RoomName;
			clone.RS232Control = this.RS232Control;
			clone.VolumeLimit = this.VolumeLimit;
			// controller
			clone.RoomController = TControllerFactory.Instance.CreateController(this.RoomController.ControllerDetails.Clone(), this.RoomController.ProductDetails);
			
			// group list
			clone.ControlledGroupNames = new ArrayList();
			foreach (string group in ControlledGroupNames)
			{
				clone.ControlledGroupNames.Add(group);
			}
			
			// rcu list
			clone.RcuList = new TRcuList();
			foreach (TRoomControlUnit rcu in RcuList)
			{
				clone.RcuList.Add(TRcuFactory.Instance.CreateRcu(rcu.RcuDetails.Clone(), rcu.ProductDetails));
			}

			// unplugged source list
			clone.m_unpluggedSourceList = new TSourceList();
			foreach (TSourceDevice source in UnpluggedSourceList)
			{
				clone.m_unpluggedSourceList.Add(TSourceFactory.Instance.CreateSource(source.SourceDetails.Clone(), source.ProductDetails));
			}

			return clone;
		}

		public override string ToString()
		{
			return RoomName;
		}
		
		public int GetSourceInputNumber(TSourceDevice srcDevice)
		{
			// have to do this as many roomcontrol sources don't actually have an input
			return 0;
		}

		/// <summary>
		/// Collects only sources plugged into the controller, each with its port from the
		/// controller, keeping the two lists index-aligned for PrepareIrDeviceData.
		/// </summary>
		private void BuildThirdPartySourceList()
		{
			m_thirdPartySources = new ArrayList();
			m_thirdPartySourcePorts = new ArrayList();
			foreach (TSourceDevice source in m_roomController.SourceList)
			{
				if (source is TThirdPartySourceDevice)
				{
					m_thirdPartySources.Add(source);
					m_thirdPartySourcePorts.Add(m_roomController.GetPortNumber(source));
				}
			}
		}
		
		/// <summary>
		/// Compares translator ids ignoring case, across plugged and unplugged sources. Dedicated
		/// amplifier sources are not searched.
		/// </summary>
		public bool ContainsIrDevice(string deviceId)
		{
			foreach (TSourceDevice source in m_roomController.SourceList)
			{
				if (source is TThirdPartySourceDevice)
				{
					TThirdPartySourceDevice thirdPartySource = (TThirdPartySourceDevice)source;
					if (string.Compare(thirdPartySource.IrTranslatorId, deviceId, true) == 0)
					{
						return true;
					}
				}
			}
			foreach (TSourceDevice source in m_unpluggedSourceList)
			{
				if (source is TThirdPartySourceDevice)
				{
					TThirdPartySourceDevice thirdPartySource = (TThirdPartySourceDevice)source;
					if (string.Compare(thirdPartySource.IrTranslatorId, deviceId, true) == 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		public ArrayList GetThirdPartySourcesForIrDevice(string deviceId)
		{
			// Unplugged matches come first, then plugged ones. The capacity is sized for the case
			// where every source matches.
			int cap = m_roomController.SourceList.Count + m_unpluggedSourceList.Count;
			ArrayList srcs = new ArrayList(cap);
			
			foreach (TSourceDevice source in m_unpluggedSourceList)
			{
				if (source is TThirdPartySourceDevice)
				{
					TThirdPartySourceDevice thirdPartySource = (TThirdPartySourceDevice)source;
					if (String.Compare(deviceId, thirdPartySource.IrTranslatorId, true) == 0)
					{
						srcs.Add(thirdPartySource);
					}	
				}
			}
			foreach (TSourceDevice source in m_roomController.SourceList)
			{
				if (source is TThirdPartySourceDevice)
				{
					TThirdPartySourceDevice thirdPartySource = (TThirdPartySourceDevice)source;
					if (String.Compare(deviceId, thirdPartySource.IrTranslatorId, true) == 0)
					{
						srcs.Add(thirdPartySource);
					}	
				}
			}
			
			return srcs;
		}
		
		/// <summary>
		/// Matches by SourceName ignoring case rather than by reference, so with two sources of the
		/// same name the first port holding either one is returned. A result of -1 means no port
		/// holds it.
		/// </summary>
		public int GetPortNumber(TSourceDevice source)
		{
			foreach (TControllerPort port in m_roomController.ControllerDetails.ControllerPorts)
			{
				if (port.Source != null)
				{
					if (String.Compare(port.Source.SourceDetails.SourceName, source.SourceDetails.SourceName, true) == 0)
					{
						return port.PortNumber;
					}
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// Same name-based lookup on the dedicated amplifier's ports. Returns -1 when there is no
		/// amplifier or no match.
		/// </summary>
		public int GetDedicatedAmplifierPortNumber(TSourceDevice source)
		{
			if (m_roomController.ControllerDetails.DedicatedAmplifier != null)
			{
				foreach (TControllerPort port in m_roomController.ControllerDetails.DedicatedAmplifier.ControllerDetails.ControllerPorts)
				{
					if (port.Source != null)
					{
						if (String.Compare(port.Source.SourceDetails.SourceName, source.SourceDetails.SourceName, true) == 0)
						{
							return port.PortNumber;
						}
					}
				}
			}
			
			return -1;
		}
	}
}
