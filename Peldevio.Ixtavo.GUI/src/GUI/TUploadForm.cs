/*
 * Runs a dialog in two phases: the user first picks what to upload (everything, the main room
 * driver, a room, a receiver, an RCU or a room's non-Peldevio sources) and how it is connected,
 * and then the same window shows the upload's progress. Changing the type combo fills the room or
 * RCU list, picking from that list fills the connection choices, and IsValid decides whether
 * Continue is enabled. Continue records the upload type, swaps the selection controls for the
 * status and progress controls, subscribes the stored delegates to the installation or to the main
 * room's controller uploader, and starts the upload. Progress and status events return through
 * ProgressUpdate and StatusUpdate, which act on m_CurrentUploadType: they wait for Continue or
 * Skip, chain a driver upload after a completed upload of everything, or close the window on
 * abort. Cancel, Skip and closing the window send abort or skip requests to whichever uploader is
 * running.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.OptionsForm;
using Peldevio.Ixtavo.UploadInterfaces;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// Dialog used to select and run an upload of the installation or parts of it.
	/// </summary>
	public class TUploadForm : System.Windows.Forms.Form
	{
		#region Private Declarations
		private System.Windows.Forms.Label m_StatusLabel;
		private System.Windows.Forms.Label m_ProgressLabel;
		private System.Windows.Forms.ProgressBar m_ProgressBar;
		private System.Windows.Forms.Button m_ContinueButton;
		private System.Windows.Forms.Button m_SkipButton;
		private System.Windows.Forms.Button m_AbortButton;
		private System.Windows.Forms.Label m_TypeDescriptionLabel;
		private System.Windows.Forms.ComboBox m_TypeSelectionComboBox;
		private System.Windows.Forms.Label m_TypeRoomOrRCULabel;
		/// <summary>
		/// Shared by several upload types: it lists room names for Room, Receiver and third-party
		/// uploads, and "ProductName[serial] in RoomName" entries for RCU uploads, so its text is
		/// parsed differently depending on the selected type.
		/// </summary>
		private System.Windows.Forms.ComboBox m_TypeRoomOrRCUComboBox;
		private System.Windows.Forms.ComboBox m_TypeSoftwareOrSettingsComboBox;
		private System.Windows.Forms.Label m_TypeSoftwareOrSettingsLabel;
		/// <summary>
		/// The installation passed to the constructor. It is both the source of the rooms listed in
		/// the combos and the object whose Upload, UploadRoom, UploadRcu, UploadContinue,
		/// UploadSkip and UploadAbort methods drive every upload except the driver upload.
		/// </summary>
		private TInstallationDefinition m_CurrentInstallation;
		/// <summary>
		/// Created once in the constructor and kept for two uses: ProgressUpdate re-invokes it on
		/// the window's thread, and the same instances are added to and removed from the
		/// installation's and controller uploader's events.
		/// </summary>
		private UploadProgressEventHandler m_ProgressEventDelegate;
		private System.Windows.Forms.ComboBox m_TypeConnectionComboBox;
		private System.Windows.Forms.Label m_TypeConnectionLabel;
		private Peldevio.Ixtavo.UploadInterfaces.UploadStatusEventHandler m_StatusEventDelegate;
		/// <summary>
		/// Set only when an Aborted status arrives. After that, later Paused and Aborted statuses
		/// are ignored, and the Closing handler does not send a second abort.
		/// </summary>
		private Boolean m_HasAborted = false;
		/// <summary>
		/// Makes sure the driver upload is chained at most once after a completed upload of
		/// everything; without it, the driver's own Complete status would start it again.
		/// </summary>
		private Boolean m_UploadedDriver = false;
		/// <summary>
		/// Makes sure the error form is shown once per pause or abort. StatusUpdate clears it after
		/// showing a message, and Cancel and Skip set it again.
		/// </summary>
		private Boolean m_ShowErrorMsg = true;
		/// <summary>
		/// Stays None while the user is still choosing. Continue sets it when an upload starts,
		/// StatusUpdate switches it to Driver or Complete, and every button, status and closing
		/// handler branches on it.
		/// </summary>
		private UploadType m_CurrentUploadType = UploadType.None;

		/// <summary>
		/// Upload phases. None means no upload has started yet, and Complete means the last status
		/// received was a completion with nothing left to chain. The other values name what is
		/// currently running.
		/// </summary>
		private enum UploadType
		{
			None,
			All,
			Driver,
			Room,
			RCU,
			Receiver,
			ThirdParty,
			Complete
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructors / destructors
		/// <summary>
		/// Fills the type combo only with the options this installation can use. Each loop stops at
		/// the first matching room, so each option is added at most once; for example, three rooms
		/// with RCUs still add a single "RCU" entry.
		/// </summary>
		public TUploadForm(TInstallationDefinition installation)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			// Creates delegate for progress events
			//
			m_ProgressEventDelegate = new UploadProgressEventHandler(ProgressUpdate);
			// Both handlers must exist before Continue subscribes them and before StatusUpdate
			// chains the driver upload.
			m_StatusEventDelegate = new UploadStatusEventHandler(StatusUpdate);
			//
			// store the upload params passed in
			//
			m_CurrentInstallation = installation;
			//
			// fix the form layout according to existing drivers and products
			//
			m_TypeSelectionComboBox.Items.Add("All");
			// "All" and "Room" are always offered. The other options are added only when some room
			// qualifies, so SelectType calls may name an entry that is not in the list.
			m_TypeSelectionComboBox.Items.Add("Room");
			// "Driver" depends only on the main room's controller.
			if (m_CurrentInstallation.GetMainRoom().RoomController.NeedsUpload)
			{
				m_TypeSelectionComboBox.Items.Add("Driver");
			}
			foreach (TRoom room in m_CurrentInstallation.RoomList)
			{
				// Any room with at least one RCU is enough to offer "RCU", even if none of its
				// RCUs need an upload; the RCU list built later filters by NeedsUpload.
				if (room.RcuList.Count != 0)
				{
					m_TypeSelectionComboBox.Items.Add("RCU");
					break;
				}
			}
			foreach (TRoom room in m_CurrentInstallation.RoomList)
			{
				// The main room is excluded here because its controller is reached through the
				// "Driver" entry instead.
				if (!room.IsMainRoom && room.RoomController.NeedsUpload)
				{
					m_TypeSelectionComboBox.Items.Add("Receiver");
					break;
				}
			}
			foreach (TRoom room in m_CurrentInstallation.RoomList)
			{
				// Third-party sources are not offered in Ixtavo1Mode.
				if (room.HasThirdPartySource && !m_CurrentInstallation.Ixtavo1Mode)
				{
					m_TypeSelectionComboBox.Items.Add("Non-Peldevio Sources");
					break;
				}
			}
			//
			// Resets the upload state
			//
			m_UploadedDriver = false;
			// These flags are already at their initial values at this point. The assignments
			// restate the starting state for a fresh dialog.
			m_ShowErrorMsg = true;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// This functions is used to go directly to the dialog type selecting to all
		/// </summary>
		public void SelectType()
		{
			// Setting SelectedItem raises the combo's SelectedIndexChanged, which shows "Press
			// continue to upload all rooms" and enables Continue.
			m_TypeSelectionComboBox.SelectedItem = "All";
		}

		/// <summary>
		/// This functions is used to go directly to the dialog type selecting to Non-Peldevio Source
		/// </summary>
		public void SelectType(TRoom SelectedRoom, TSourceDevice NonPeldevioSource)
		{
			// Selecting the type first matters: its SelectedIndexChanged fills the room combo with
			// rooms that have third-party sources, and only after that can IndexOf find the room's
			// name. The NonPeldevioSource argument is not used.
			m_TypeSelectionComboBox.SelectedItem = "Non-Peldevio Sources";
			if (SelectedRoom != null)
			{
				// IndexOf returns -1 when the room is not listed, which leaves the room combo with
				// no selection.
				m_TypeRoomOrRCUComboBox.SelectedIndex = m_TypeRoomOrRCUComboBox.Items.IndexOf(SelectedRoom.RoomName);
			}
		}

		/// <summary>
		/// This functions is used to go directly to the dialog type selecting to a specified room
		/// </summary>
		public void SelectType(TRoom SelectedRoom, Boolean DriverReceiver)
		{
			// "Room" is selected first so that its handler runs and fills the room list. If
			// "Driver" or "Receiver" is then selected, the handler runs again and rebuilds or
			// clears that list.
			m_TypeSelectionComboBox.SelectedItem = "Room";
			if (SelectedRoom != null)
			{
				if (DriverReceiver)
				{
					if (SelectedRoom.IsMainRoom)
					{
						// The "Driver" handler clears the room combo, so the IndexOf below returns
						// -1 for the main room.
						m_TypeSelectionComboBox.SelectedItem = "Driver";
					} 
					else
					{
						// The "Receiver" list holds only non-main rooms whose controller needs an
						// upload, so the room is found only if it meets those conditions.
						m_TypeSelectionComboBox.SelectedItem = "Receiver";
					}
				}
				// Selecting a room raises the room combo's handler, which fills the connection
				// choices; the connection itself stays unselected, so Continue remains disabled.
				m_TypeRoomOrRCUComboBox.SelectedIndex = m_TypeRoomOrRCUComboBox.Items.IndexOf(SelectedRoom.RoomName);
			}
		}

		/// <summary>
		/// This functions is used to go directly to the dialog type selecting to a specified RCU
		/// </summary>
		public void SelectType(TRoomControlUnit SelectedRCU)
		{
			// Selecting "RCU" first fills the room combo with "ProductName[serial] in RoomName"
			// entries, which are searched below.
			m_TypeSelectionComboBox.SelectedItem = "RCU";
			if (SelectedRCU != null)
			{
				String strRcuNumber = "";
				// Reads the RCU's serial number from its property list. For a serial 42, the
				// prefix searched for is "RCU[42]".
				foreach (TKeyValuePair KeyValue in SelectedRCU.RcuDetails.AdvancedPropertiesList)
				{
					if (KeyValue.Key == "SerialNumber")
					{
						strRcuNumber = "RCU[" + KeyValue.Value + "]";
						break;
					}
				}
				for (int i = 0; i < m_TypeRoomOrRCUComboBox.Items.Count; i++)
				{
					// Picks the first entry that starts with the prefix and stops. If none
					// matches, the current selection is left as it is.
					if (m_TypeRoomOrRCUComboBox.Items[i].ToString().StartsWith(strRcuNumber))
					{
						m_TypeRoomOrRCUComboBox.SelectedIndex = i;
						return;
					}
				}
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Updates the percentage label and the bar from one progress event. The bar keeps the
		/// default 0 to 100 range set in the designer, so a Progress of 42 shows "42%" and fills
		/// the bar to 42; a value outside that range would be rejected by ProgressBar.Value.
		/// </summary>
		private void ProgressUpdate(Object sender, TUploadProgressEventArgs e)
		{
			// Progress and status come from the upload's worker threads. Mono's controls must be
			// changed on the window's own thread, so both handlers are marshalled to it.
			if (InvokeRequired)
			{
				// Invoke blocks the worker thread until the handler has run on the window's
				// thread, where InvokeRequired is false, so the update below is applied there.
				Invoke(m_ProgressEventDelegate, new object[] {sender, e});
				return;
			}
			// Reached only on the window's thread.
			m_ProgressLabel.Text = e.Progress + "%";
			m_ProgressBar.Value = e.Progress;
		}
		 
		/// <summary>
		/// Updates the main window according to the upload progress.
		/// </summary>
		private void StatusUpdate(Object sender, TUploadStatusEventArgs e)
		{
			// Runs the status logic on the window's thread in the same way as ProgressUpdate. The
			// error forms below are modal, so the worker thread waits inside Invoke until they are
			// dismissed.
			if (InvokeRequired)
			{
				Invoke(m_StatusEventDelegate, new object[] {sender, e});
				return;
			}
			// has the upload paused (for example between rooms)?
			if (e.CurrentStatus == UploadStatus.Paused)
			{
				// has the upload has not been aborted
				if (!m_HasAborted)
				{
					// the upload hasn't been aborted so show the current status if necessary
					if (m_ShowErrorMsg)
					{
						// e.Message explains why the upload paused; the form is shown modally
						// before the buttons change.
						TUploadErrorForm ErrorForm = new TUploadErrorForm(e.Message);
						ErrorForm.ShowDialog();
						// The message is shown only once. Cancel and Skip set the flag again so
						// that the next Paused or Aborted status shows one.
						m_ShowErrorMsg = false;
					}
					// When uploading everything, Paused leaves the window open and enables
					// Skip and Continue. For Room, RCU, Receiver and third-party uploads the
					// window also stays open after the message.
					if(m_CurrentUploadType == UploadType.All)
					{
						// Skip is enabled here regardless of the AllowRoomSkip option, unlike the
						// Error branch below.
						m_SkipButton.Enabled = true;
						m_ContinueButton.Enabled = true;
						return;
					}
					else if(m_CurrentUploadType == UploadType.Driver)
					{
						// remove our event listeners
						TControllerUploader CurrentUploader =
							m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
						// The handlers are detached before aborting so that the uploader's own
						// Aborted status no longer reaches this window.
						CurrentUploader.ProgressUpdate -= m_ProgressEventDelegate;
						CurrentUploader.StatusUpdate -= m_StatusEventDelegate;

						// driver has finished so close window
						m_AbortButton_Click(sender, e);
						Close();
						return;		
						
					}
				}
				// nothing more to do
				return;
			}
			// has the user abort the upload
			if (e.CurrentStatus == UploadStatus.Aborted)
			{
				// has the upload been aborted already
				if (!m_HasAborted)
				{
					// the upload has not been aborted already but need to close window
					m_HasAborted = true;


					// Only All and Driver detach here. Room, RCU, Receiver and third-party uploads
					// stay subscribed to the installation until the Closing handler removes the
					// delegates.
					if(m_CurrentUploadType == UploadType.All)
					{
						// upload aborted whilst uploading all so stop the upload and any event listeners
						m_CurrentInstallation.ProgressUpdate -= m_ProgressEventDelegate;
						m_CurrentInstallation.StatusUpdate -= m_StatusEventDelegate;

					}
					else if(m_CurrentUploadType == UploadType.Driver)
					{
						//upload aborted whilst uploading driver so remove event handlers

						// remove our event listeners
						TControllerUploader CurrentUploader =
							m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
						CurrentUploader.ProgressUpdate -= m_ProgressEventDelegate;
						CurrentUploader.StatusUpdate -= m_StatusEventDelegate;
					}

					// show the current status if necessary					
					if (m_ShowErrorMsg)
					{
						// Uses a fixed text rather than e.Message, and is skipped if a message was
						// already shown and no button has set the flag since.
						TUploadErrorForm ErrorForm = new TUploadErrorForm("Upload Aborted");
						ErrorForm.ShowDialog();
						m_ShowErrorMsg = false;
					}		
					
	
					
					// close window
					this.Close();
					// The else branch below covers repeated Aborted statuses, including those
					// produced by the uploads that closing the window aborts.
					return;
				}	
				else 
				{
					// error form already has been displayed so do nothing
					return;
				}
				
			}
			
			// has the upload just completed
			if (e.CurrentStatus == UploadStatus.Complete)
			{
				// is there a driver within the installation that needs updating?
				if (m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.DedicatedAmplifier != null)
				{
					// is there a driver that hasn't already been uploaded AND are we uploading everything?
					if (!m_UploadedDriver && m_CurrentUploadType == UploadType.All)
					{
						// we need to do the driver upload as well
						m_UploadedDriver = true;
						// Switching the type before starting means that the driver's own Complete
						// status skips this branch and falls through to the completion display,
						// and that Continue, Cancel and Closing now address the controller
						// uploader.
						m_CurrentUploadType = UploadType.Driver;

						// create a new controller uploader
						TControllerFactory.Instance.CreateControllerUploader(m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails);
						TControllerUploader CurrentUploader = 
							m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
						
						// Add progress and status update event listeners
						CurrentUploader.ProgressUpdate += m_ProgressEventDelegate;
						// Subscribes before UploadController runs so that no early status is
						// missed. The installation's delegates are still attached, so this window
						// now listens to both sources.
						CurrentUploader.StatusUpdate += m_StatusEventDelegate;

						// upload driver 

						CurrentUploader.UploadController(m_CurrentInstallation, m_CurrentInstallation.GetMainRoom());

						return;
						
					}
				}	

				// nothing more to upload so show the upload has been completed
				this.m_CurrentUploadType = UploadType.Complete;

				// update to show upload has been completed
				m_StatusLabel.Text = "Upload Complete";
				// Only Continue, relabelled OK, stays usable. Its click handler closes the window
				// when the type is Complete.
				m_AbortButton.Visible = false;
				m_SkipButton.Visible = false;
				m_ContinueButton.Text = "OK";
				m_ContinueButton.Enabled = true;
				return;
			}

			// display the status text
			m_StatusLabel.Text = e.Message;
		
			// is there an error within the upload and if so allow able to continue
			if (e.CurrentStatus == UploadStatus.Error)
			{
				// AllowRoomSkip is read from the main form's options at the time of each error and
				// converted with Convert.ToBoolean. Only the All upload type makes Skip visible,
				// so for other types this only changes the hidden button's state.
				if (!Convert.ToBoolean(((TGeneralOptions)TMainForm.Instance.MainOptions).UploadOptions.AllowRoomSkip))
				{
					m_SkipButton.Enabled = false;
				}
				else
				{
					m_SkipButton.Enabled = true;
				}
				// Continue is always enabled on an error, and a click sends UploadContinue to the
				// running uploader.
				m_ContinueButton.Enabled = true;
				return;
			}
		
			// otherwise the user can neither continue nor skip
			m_ContinueButton.Enabled = false;
			// Any other status, such as an ordinary progress message, shows its text and leaves
			// the user nothing to press except Cancel.
			m_SkipButton.Enabled = false;
		}
		 
		#endregion
	
		#region Dispose / Constructor Generated Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed, and only when called from Dispose rather than
			// from a finaliser.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TUploadForm));
			this.m_StatusLabel = new System.Windows.Forms.Label();
			this.m_ProgressLabel = new System.Windows.Forms.Label();
			this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
			this.m_ContinueButton = new System.Windows.Forms.Button();
			this.m_SkipButton = new System.Windows.Forms.Button();
			this.m_AbortButton = new System.Windows.Forms.Button();
			this.m_TypeDescriptionLabel = new System.Windows.Forms.Label();
			this.m_TypeSelectionComboBox = new System.Windows.Forms.ComboBox();
			this.m_TypeRoomOrRCULabel = new System.Windows.Forms.Label();
			this.m_TypeRoomOrRCUComboBox = new System.Windows.Forms.ComboBox();
			this.m_TypeSoftwareOrSettingsLabel = new System.Windows.Forms.Label();
			this.m_TypeSoftwareOrSettingsComboBox = new System.Windows.Forms.ComboBox();
			this.m_TypeConnectionComboBox = new System.Windows.Forms.ComboBox();
			this.m_TypeConnectionLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_StatusLabel
			// 
			this.m_StatusLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_StatusLabel.Location = new System.Drawing.Point(20, 16);
			this.m_StatusLabel.Name = "m_StatusLabel";
			this.m_StatusLabel.Size = new System.Drawing.Size(396, 96);
			this.m_StatusLabel.TabIndex = 1;
			this.m_StatusLabel.Text = "Waiting...";
			this.m_StatusLabel.Visible = false;
			// 
			// m_ProgressLabel
			// 
			this.m_ProgressLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_ProgressLabel.Location = new System.Drawing.Point(12, 128);
			this.m_ProgressLabel.Name = "m_ProgressLabel";
			this.m_ProgressLabel.TabIndex = 2;
			this.m_ProgressLabel.Text = "0%";
			this.m_ProgressLabel.Visible = false;
			// 
			// m_ProgressBar
			// 
			this.m_ProgressBar.Location = new System.Drawing.Point(12, 160);
			this.m_ProgressBar.Name = "m_ProgressBar";
			this.m_ProgressBar.Size = new System.Drawing.Size(404, 23);
			this.m_ProgressBar.TabIndex = 3;
			this.m_ProgressBar.Visible = false;
			// 
			// m_ContinueButton
			// 
			this.m_ContinueButton.Enabled = false;
			this.m_ContinueButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_ContinueButton.Location = new System.Drawing.Point(344, 216);
			this.m_ContinueButton.Name = "m_ContinueButton";
			this.m_ContinueButton.TabIndex = 4;
			this.m_ContinueButton.Text = "Continue";
			this.m_ContinueButton.Click += new System.EventHandler(this.m_ContinueButton_Click);
			// 
			// m_SkipButton
			// 
			this.m_SkipButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SkipButton.Location = new System.Drawing.Point(280, 216);
			this.m_SkipButton.Name = "m_SkipButton";
			this.m_SkipButton.Size = new System.Drawing.Size(56, 23);
			this.m_SkipButton.TabIndex = 5;
			this.m_SkipButton.Text = "Skip";
			this.m_SkipButton.Visible = false;
			this.m_SkipButton.Click += new System.EventHandler(this.m_SkipButton_Click);
			// 
			// m_AbortButton
			// 
			this.m_AbortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_AbortButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_AbortButton.Location = new System.Drawing.Point(208, 216);
			this.m_AbortButton.Name = "m_AbortButton";
			this.m_AbortButton.Size = new System.Drawing.Size(64, 23);
			this.m_AbortButton.TabIndex = 6;
			this.m_AbortButton.Text = "Cancel";
			this.m_AbortButton.Click += new System.EventHandler(this.m_AbortButton_Click);
			// 
			// m_TypeDescriptionLabel
			// 
			this.m_TypeDescriptionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TypeDescriptionLabel.Location = new System.Drawing.Point(20, 16);
			this.m_TypeDescriptionLabel.Name = "m_TypeDescriptionLabel";
			this.m_TypeDescriptionLabel.Size = new System.Drawing.Size(396, 40);
			this.m_TypeDescriptionLabel.TabIndex = 7;
			this.m_TypeDescriptionLabel.Text = "Please select which type of upload you require";
			// 
			// m_TypeSelectionComboBox
			// 
			this.m_TypeSelectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_TypeSelectionComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TypeSelectionComboBox.Location = new System.Drawing.Point(16, 64);
			this.m_TypeSelectionComboBox.Name = "m_TypeSelectionComboBox";
			this.m_TypeSelectionComboBox.Size = new System.Drawing.Size(400, 24);
			this.m_TypeSelectionComboBox.TabIndex = 8;
			this.m_TypeSelectionComboBox.SelectedIndexChanged += new System.EventHandler(this.m_TypeSelectionComboBox_SelectedIndexChanged);
			// 
			// m_TypeRoomOrRCULabel
			// 
			this.m_TypeRoomOrRCULabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TypeRoomOrRCULabel.Location = new System.Drawing.Point(20, 104);
			this.m_TypeRoomOrRCULabel.Name = "m_TypeRoomOrRCULabel";
			this.m_TypeRoomOrRCULabel.Size = new System.Drawing.Size(48, 23);
			this.m_TypeRoomOrRCULabel.TabIndex = 9;
			this.m_TypeRoomOrRCULabel.Text = "Room:";
			this.m_TypeRoomOrRCULabel.Visible = false;
			// 
			// m_TypeRoomOrRCUComboBox
			// 
			this.m_TypeRoomOrRCUComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_TypeRoomOrRCUComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TypeRoomOrRCUComboBox.Location = new System.Drawing.Point(112, 104);
			this.m_TypeRoomOrRCUComboBox.Name = "m_TypeRoomOrRCUComboBox";
			this.m_TypeRoomOrRCUComboBox.Size = new System.Drawing.Size(304, 24);
			this.m_TypeRoomOrRCUComboBox.TabIndex = 10;
			this.m_TypeRoomOrRCUComboBox.Visible = false;
			this.m_TypeRoomOrRCUComboBox.SelectedIndexChanged += new System.EventHandler(this.m_TypeRoomOrRCUComboBox_SelectedIndexChanged);
			// 
			// m_TypeSoftwareOrSettingsLabel
			// 
			this.m_TypeSoftwareOrSettingsLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TypeSoftwareOrSettingsLabel.Location = new System.Drawing.Point(20, 168);
			this.m_TypeSoftwareOrSettingsLabel.Name = "m_TypeSoftwareOrSettingsLabel";
			this.m_TypeSoftwareOrSettingsLabel.Size = new System.Drawing.Size(88, 23);
			this.m_TypeSoftwareOrSettingsLabel.TabIndex = 11;
			this.m_TypeSoftwareOrSettingsLabel.Text = "Type:";
			this.m_TypeSoftwareOrSettingsLabel.Visible = false;
			// 
			// m_TypeSoftwareOrSettingsComboBox
			// 
			this.m_TypeSoftwareOrSettingsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_TypeSoftwareOrSettingsComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_TypeSoftwareOrSettingsComboBox.Items.AddRange(new object[] {
            "Software",
            "Settings"});
			this.m_TypeSoftwareOrSettingsComboBox.Location = new System.Drawing.Point(112, 168);
			this.m_TypeSoftwareOrSettingsComboBox.Name = "m_TypeSoftwareOrSettingsComboBox";
			this.m_TypeSoftwareOrSettingsComboBox.Size = new System.Drawing.Size(304, 24);
			this.m_TypeSoftwareOrSettingsComboBox.TabIndex = 12;
			this.m_TypeSoftwareOrSettingsComboBox.Visible = false;
			this.m_TypeSoftwareOrSettingsComboBox.SelectedIndexChanged += new System.EventHandler(this.m_TypeSoftwareOrSettingsComboBox_SelectedIndexChanged);
			// 
			// m_TypeConnectionComboBox
			// 
			this.m_TypeConnectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_TypeConnectionComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TypeConnectionComboBox.Location = new System.Drawing.Point(112, 136);
			this.m_TypeConnectionComboBox.Name = "m_TypeConnectionComboBox";
			this.m_TypeConnectionComboBox.Size = new System.Drawing.Size(304, 24);
			this.m_TypeConnectionComboBox.TabIndex = 14;
			this.m_TypeConnectionComboBox.Visible = false;
			this.m_TypeConnectionComboBox.SelectedIndexChanged += new System.EventHandler(this.m_TypeConnectionComboBox_SelectedIndexChanged);
			// 
			// m_TypeConnectionLabel
			// 
			this.m_TypeConnectionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TypeConnectionLabel.Location = new System.Drawing.Point(20, 136);
			this.m_TypeConnectionLabel.Name = "m_TypeConnectionLabel";
			this.m_TypeConnectionLabel.Size = new System.Drawing.Size(88, 23);
			this.m_TypeConnectionLabel.TabIndex = 13;
			this.m_TypeConnectionLabel.Text = "Type:";
			this.m_TypeConnectionLabel.Visible = false;
			// 
			// TUploadForm
			// 
			this.AcceptButton = this.m_ContinueButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_AbortButton;
			this.ClientSize = new System.Drawing.Size(434, 256);
			this.Controls.Add(this.m_TypeConnectionComboBox);
			this.Controls.Add(this.m_TypeConnectionLabel);
			this.Controls.Add(this.m_TypeSoftwareOrSettingsComboBox);
			this.Controls.Add(this.m_TypeSoftwareOrSettingsLabel);
			this.Controls.Add(this.m_TypeRoomOrRCUComboBox);
			this.Controls.Add(this.m_TypeRoomOrRCULabel);
			this.Controls.Add(this.m_TypeSelectionComboBox);
			this.Controls.Add(this.m_TypeDescriptionLabel);
			this.Controls.Add(this.m_AbortButton);
			this.Controls.Add(this.m_SkipButton);
			this.Controls.Add(this.m_ContinueButton);
			this.Controls.Add(this.m_ProgressBar);
			this.Controls.Add(this.m_ProgressLabel);
			this.Controls.Add(this.m_StatusLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(440, 288);
			this.MinimizeBox = false;
			this.Name = "TUploadForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Upload...";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TUploadForm_Closing);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	
		/// <summary>
		/// Continue has two roles. While m_CurrentUploadType is None it starts the upload chosen in
		/// the combos; afterwards it resumes a paused upload, or closes the window once the upload
		/// is Complete.
		/// </summary>
		private void m_ContinueButton_Click(object sender, System.EventArgs e)
		{
			if (this.m_CurrentUploadType == UploadType.None)
			{
				if ((string)this.m_TypeSelectionComboBox.SelectedItem == "All")
				{
					// Skip was made invisible in the designer and is shown just below. When the
					// option forbids skipping, it appears but stays disabled until an Error status
					// re-evaluates the option.
					if (!Convert.ToBoolean(((TGeneralOptions)TMainForm.Instance.MainOptions).UploadOptions.AllowRoomSkip))
					{
						m_SkipButton.Enabled = false;
					}
					this.m_CurrentUploadType = UploadType.All;
					m_TypeDescriptionLabel.Visible = false;
					m_TypeSelectionComboBox.Visible = false;
					m_StatusLabel.Visible = true;
					m_ProgressLabel.Visible = true;
					m_ProgressBar.Visible = true;
					m_AbortButton.Visible = true;
					m_SkipButton.Visible = true;
					// Handlers are attached before Upload is called so that the first progress and
					// status events reach the window.
					m_CurrentInstallation.ProgressUpdate += m_ProgressEventDelegate;
					m_CurrentInstallation.StatusUpdate += m_StatusEventDelegate;
					m_CurrentInstallation.Upload();
					return;
				}
				else if ((string)this.m_TypeSelectionComboBox.SelectedItem == "Driver")
				{
					this.m_CurrentUploadType = UploadType.Driver;
					m_TypeDescriptionLabel.Visible = false;
					m_TypeSelectionComboBox.Visible = false;
					m_StatusLabel.Visible = true;
					m_ProgressLabel.Visible = true;
					m_ProgressBar.Visible = true;
					m_AbortButton.Visible = true;
					//
					// Convert application data to a valid controller uploader
					//
					TControllerFactory.Instance.CreateControllerUploader(m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails);
					TControllerUploader CurrentUploader = 
						m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
					CurrentUploader.ProgressUpdate += m_ProgressEventDelegate;
					CurrentUploader.StatusUpdate += m_StatusEventDelegate;
					//
					// Start upload
					//
					CurrentUploader.UploadController(m_CurrentInstallation, m_CurrentInstallation.GetMainRoom());
					return;
				}
				else if ((string)this.m_TypeSelectionComboBox.SelectedItem == "Room")
				{
					this.m_CurrentUploadType = UploadType.Room;
					TRoom room = null;
					// The room combo holds plain room names for this type, so the room is found by
					// comparing names; the first room with a matching name is used.
					String SelectedRoom = (String)this.m_TypeRoomOrRCUComboBox.SelectedItem;
					foreach (TRoom room2 in m_CurrentInstallation.RoomList)
					{
						if (room2.RoomName == SelectedRoom)
						{
							room = room2;
							break;
						}
					}
					TInstallationDefinition.RoomConnectionType connectionType =
						TInstallationDefinition.RoomConnectionType.Direct;
					// Maps the connection text to the installation's enum, with Direct as the
					// starting value. For the main room, "Direct" is also mapped to ViaDriver, so
					// both choices upload the main room via the driver.
					switch ((string)m_TypeConnectionComboBox.SelectedItem)
					{
						case "Via Driver":
							connectionType = TInstallationDefinition.RoomConnectionType.ViaDriver;
							break;
						case "Direct":
							if (room.IsMainRoom)
							{
								connectionType = TInstallationDefinition.RoomConnectionType.ViaDriver;
							} 
							else
							{
								connectionType = TInstallationDefinition.RoomConnectionType.Direct;
							}
							break;
					}
					m_TypeDescriptionLabel.Visible = false;
					m_TypeSelectionComboBox.Visible = false;
					m_TypeRoomOrRCUComboBox.Visible = false;
					m_TypeRoomOrRCULabel.Visible = false;
					m_TypeConnectionComboBox.Visible = false;
					m_TypeConnectionLabel.Visible = false;
					m_StatusLabel.Visible = true;
					m_ProgressLabel.Visible = true;
					m_ProgressBar.Visible = true;
					m_AbortButton.Visible = true;
					m_CurrentInstallation.ProgressUpdate += m_ProgressEventDelegate;
					m_CurrentInstallation.StatusUpdate += m_StatusEventDelegate;
					// Unlike the All and Driver branches, this one falls through to the end of the
					// method instead of returning, with the same effect.
					m_CurrentInstallation.UploadRoom(room, connectionType);
				}
				else if ((string)this.m_TypeSelectionComboBox.SelectedItem == "Non-Peldevio Sources")
				{
					this.m_CurrentUploadType = UploadType.ThirdParty;
					TRoom room = null;
					// Third-party uploads have no connection choice; only the room is resolved and
					// passed on.
					String SelectedRoom = (String)this.m_TypeRoomOrRCUComboBox.SelectedItem;
					foreach (TRoom room2 in m_CurrentInstallation.RoomList)
					{
						if (room2.RoomName == SelectedRoom)
						{
							room = room2;
							break;
						}
					}
					m_TypeDescriptionLabel.Visible = false;
					m_TypeSelectionComboBox.Visible = false;
					m_TypeRoomOrRCUComboBox.Visible = false;
					m_TypeRoomOrRCULabel.Visible = false;
					m_TypeConnectionComboBox.Visible = false;
					m_TypeConnectionLabel.Visible = false;
					m_StatusLabel.Visible = true;
					m_ProgressLabel.Visible = true;
					m_ProgressBar.Visible = true;
					m_AbortButton.Visible = true;
					m_CurrentInstallation.ProgressUpdate += m_ProgressEventDelegate;
					m_CurrentInstallation.StatusUpdate += m_StatusEventDelegate;
					m_CurrentInstallation.UploadThirdPartyProducts(room);
				}
				else if ((string)this.m_TypeSelectionComboBox.SelectedItem == "Receiver")
				{
					this.m_CurrentUploadType = UploadType.Receiver;
					TRoom room = null;
					String SelectedRoom = (String)this.m_TypeRoomOrRCUComboBox.SelectedItem;
					foreach (TRoom room2 in m_CurrentInstallation.RoomList)
					{
						if (room2.RoomName == SelectedRoom)
						{
							room = room2;
							break;
						}
					}
					TInstallationDefinition.RoomConnectionType connectionType =
						TInstallationDefinition.RoomConnectionType.ViaDriver;
					// The default label catches everything except "Via Driver", so "Direct" and a
					// missing selection both map to Direct.
					switch ((string)m_TypeConnectionComboBox.SelectedItem)
					{
						default /* Direct */:
							connectionType = TInstallationDefinition.RoomConnectionType.Direct;
							break;
						case "Via Driver":
							connectionType = TInstallationDefinition.RoomConnectionType.ViaDriver;
							break;
						}
					m_TypeDescriptionLabel.Visible = false;
					m_TypeSelectionComboBox.Visible = false;
					m_TypeRoomOrRCUComboBox.Visible = false;
					m_TypeRoomOrRCULabel.Visible = false;
					m_TypeConnectionComboBox.Visible = false;
					m_TypeConnectionLabel.Visible = false;
					m_StatusLabel.Visible = true;
					m_ProgressLabel.Visible = true;
					m_ProgressBar.Visible = true;
					m_AbortButton.Visible = true;
					m_CurrentInstallation.ProgressUpdate += m_ProgressEventDelegate;
					m_CurrentInstallation.StatusUpdate += m_StatusEventDelegate;
					m_CurrentInstallation.UploadReceiver(room, connectionType);
				}
				else if ((string)this.m_TypeSelectionComboBox.SelectedItem == "RCU")
				{
					this.m_CurrentUploadType = UploadType.RCU;
					TRoomControlUnit RCU = null;
					TRoom SelectedRoom = null;
					// The entry format is "ProductName[serial] in RoomName". For "Remote[42] in
					// Lounge", the room name is the text after the first "in " ("Lounge") and the
					// serial is the text between the first "[" and the first "]" ("42").
					String strRoomName = ((String)this.m_TypeRoomOrRCUComboBox.SelectedItem).Substring(((String)this.m_TypeRoomOrRCUComboBox.SelectedItem).IndexOf("in ") + 3);
					String strRcuNumber = ((String)this.m_TypeRoomOrRCUComboBox.SelectedItem).Substring(((String)this.m_TypeRoomOrRCUComboBox.SelectedItem).IndexOf("[") + 1, ((String)this.m_TypeRoomOrRCUComboBox.SelectedItem).IndexOf("]") - (((String)this.m_TypeRoomOrRCUComboBox.SelectedItem).IndexOf("[") + 1));
					foreach (TRoom room in m_CurrentInstallation.RoomList)
					{
						// Both the room name and the serial must match. The outer loop stops once
						// an RCU is found, and otherwise continues with the next room that has the
						// same name.
						if (room.RoomName == strRoomName)
						{
							foreach (TRoomControlUnit rcu in room.RcuList)
							{
								String RcuNumber = "";
								foreach (TKeyValuePair KeyValue in rcu.RcuDetails.AdvancedPropertiesList)
								{
									if (KeyValue.Key == "SerialNumber")
									{
										RcuNumber = KeyValue.Value;
										break;
									}
								}
								if (RcuNumber == strRcuNumber)
								{
									SelectedRoom = room;
									RCU = rcu;
									break;
								}
							}
							if (RCU != null)
							{
								break;
							}
						}
					}
					// Direct is the default.
					TInstallationDefinition.RcuConnectionType connectionType =
						TInstallationDefinition.RcuConnectionType.Direct;
					// Direct is kept for any text not listed. "Via Receiver" and "Via Main room
					// RCU" are offered only when the room combo's handler added them.
					switch ((string)m_TypeConnectionComboBox.SelectedItem)
					{
						case "Via Driver":
							connectionType = TInstallationDefinition.RcuConnectionType.ViaDriver;
							break;
						case "Via Receiver":
							connectionType = TInstallationDefinition.RcuConnectionType.ViaReceiver;
							break;
						case "Via Main room RCU":
							connectionType = TInstallationDefinition.RcuConnectionType.ViaMainRoomRcu;
							break;
						case "Direct":
							connectionType = TInstallationDefinition.RcuConnectionType.Direct;
							break;
					}
					TInstallationDefinition.RcuUploadType uploadType = 
						TInstallationDefinition.RcuUploadType.Settings;
					// Settings is used if nothing is selected, although IsValid only enables
					// Continue for RCUs once both combos have a selection.
					switch ((string)m_TypeSoftwareOrSettingsComboBox.SelectedItem)
					{
						case "Software":
							uploadType = TInstallationDefinition.RcuUploadType.Software;
							break;
						case "Settings":
							uploadType = TInstallationDefinition.RcuUploadType.Settings;
							break;
					}
					m_TypeDescriptionLabel.Visible = false;
					m_TypeSelectionComboBox.Visible = false;
					m_TypeRoomOrRCUComboBox.Visible = false;
					m_TypeRoomOrRCULabel.Visible = false;
					m_TypeConnectionComboBox.Visible = false;
					m_TypeConnectionLabel.Visible = false;
					m_TypeSoftwareOrSettingsLabel.Visible = false;
					m_TypeSoftwareOrSettingsComboBox.Visible = false;
					m_StatusLabel.Visible = true;
					m_ProgressLabel.Visible = true;
					m_ProgressBar.Visible = true;
					m_AbortButton.Visible = true;
					// The same installation events serve the RCU upload, so the Paused, Error and
					// Aborted handling in StatusUpdate applies unchanged.
					m_CurrentInstallation.ProgressUpdate += m_ProgressEventDelegate;
					m_CurrentInstallation.StatusUpdate += m_StatusEventDelegate;
					m_CurrentInstallation.UploadRcu(SelectedRoom, RCU, connectionType, uploadType);
				}
			}
			else
			{
				// Every type except Driver resumes through the installation. The type is never
				// None in this branch, because the first click always sets it.
				if (this.m_CurrentUploadType == UploadType.All)
				{
					m_CurrentInstallation.UploadContinue();
					return;
				}
				else if (this.m_CurrentUploadType == UploadType.Room)
				{
					m_CurrentInstallation.UploadContinue();
					return;
				}
				else if (this.m_CurrentUploadType == UploadType.RCU)
				{
					m_CurrentInstallation.UploadContinue();
					return;
				}
				else if (this.m_CurrentUploadType == UploadType.Receiver)
				{
					m_CurrentInstallation.UploadContinue();
					return;
				}
				else if (this.m_CurrentUploadType == UploadType.Driver)
				{
					// A driver upload resumes through the controller uploader that was created
					// when it started, including one chained after uploading everything.
					TControllerUploader CurrentUploader =
						m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
					CurrentUploader.UploadContinue();
					return;
				}
				else if (this.m_CurrentUploadType == UploadType.ThirdParty)
				{
					m_CurrentInstallation.UploadContinue();
					return;
				}
				else if (this.m_CurrentUploadType == UploadType.Complete)
				{
					// Complete is reached only after StatusUpdate has relabelled this button OK.
					Close();
					return;
				}
			}
		}

		/// <summary>
		/// Rebuilds the dependent controls for the newly chosen type. Each case hides or clears the
		/// controls the type does not use, so an earlier choice cannot leak into the next upload.
		/// </summary>
		private void m_TypeSelectionComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch ((String)this.m_TypeSelectionComboBox.SelectedItem)
			{
				case "All":
					m_TypeDescriptionLabel.Text = "Press continue to upload all rooms";
					// All and Driver need no further choice, so Continue is enabled at once.
					m_ContinueButton.Enabled = true;
					m_TypeRoomOrRCULabel.Visible = false;
					m_TypeRoomOrRCUComboBox.Visible = false;
					m_TypeRoomOrRCUComboBox.Items.Clear();
					m_TypeSoftwareOrSettingsComboBox.Visible = false;
					m_TypeSoftwareOrSettingsLabel.Visible = false;
					m_TypeSoftwareOrSettingsComboBox.SelectedIndex = -1;
					m_TypeConnectionLabel.Visible = false;
					m_TypeConnectionComboBox.Visible = false;
					m_TypeConnectionComboBox.Items.Clear();
					break;
				case "Driver":
					m_TypeDescriptionLabel.Text = "Press continue to upload Main room driver";
					m_ContinueButton.Enabled = true;
					m_TypeRoomOrRCULabel.Visible = false;
					m_TypeRoomOrRCUComboBox.Visible = false;
					m_TypeRoomOrRCUComboBox.Items.Clear();
					m_TypeSoftwareOrSettingsComboBox.Visible = false;
					m_TypeSoftwareOrSettingsLabel.Visible = false;
					m_TypeSoftwareOrSettingsComboBox.SelectedIndex = -1;
					m_TypeConnectionLabel.Visible = false;
					m_TypeConnectionComboBox.Visible = false;
					m_TypeConnectionComboBox.Items.Clear();
					break;
				case "Room":
					m_TypeDescriptionLabel.Text = "Please select a room";
					m_TypeRoomOrRCULabel.Visible = true;
					m_TypeRoomOrRCULabel.Text = "Room:";
					m_TypeRoomOrRCUComboBox.Visible = true;
					// Only rooms whose NeedsUpload is set are listed, and the connection combo
					// stays disabled and empty until a room is picked.
					m_TypeRoomOrRCUComboBox.Items.Clear();
					foreach (TRoom currentRoom in m_CurrentInstallation.RoomList)
					{
						if (currentRoom.NeedsUpload)
						{
							m_TypeRoomOrRCUComboBox.Items.Add(currentRoom.RoomName);
						}
					}
					m_TypeConnectionLabel.Visible = true;
					m_TypeConnectionLabel.Text = "Connected:";
					m_TypeConnectionComboBox.Visible = true;
					m_TypeConnectionComboBox.Enabled = false;
					m_TypeConnectionComboBox.Items.Clear();
					m_TypeSoftwareOrSettingsComboBox.Visible = false;
					m_TypeSoftwareOrSettingsLabel.Visible = false;
					m_TypeSoftwareOrSettingsComboBox.SelectedIndex = -1;
					m_ContinueButton.Enabled = false;
					break;
				case "Non-Peldevio Sources":
					m_TypeDescriptionLabel.Text = "Please select a room";
					m_TypeRoomOrRCULabel.Visible = true;
					m_TypeRoomOrRCULabel.Text = "Room:";
					m_TypeRoomOrRCUComboBox.Visible = true;
					m_TypeRoomOrRCUComboBox.Items.Clear();
					foreach (TRoom currentRoom in m_CurrentInstallation.RoomList)
					{
						if (currentRoom.HasThirdPartySource)
						{
							m_TypeRoomOrRCUComboBox.Items.Add(currentRoom.RoomName);
						}
					}
					// Third-party uploads use no connection, so the connection controls are only
					// hidden.
					m_TypeConnectionLabel.Visible = false;
					m_TypeConnectionComboBox.Visible = false;
					m_TypeSoftwareOrSettingsComboBox.Visible = false;
					m_TypeSoftwareOrSettingsLabel.Visible = false;
					m_TypeSoftwareOrSettingsComboBox.SelectedIndex = -1;
					m_ContinueButton.Enabled = false;
					break;
				case "RCU":
					m_TypeDescriptionLabel.Text = "Please select an RCU ";
					m_TypeRoomOrRCULabel.Visible = true;
					m_TypeRoomOrRCULabel.Text = "RCU:";
					m_TypeRoomOrRCUComboBox.Visible = true;
					m_TypeRoomOrRCUComboBox.Items.Clear();
					foreach (TRoom currentRoom in m_CurrentInstallation.RoomList)
					{
						if (currentRoom.NeedsUpload)
						{
							for (int nRCU=0; nRCU<currentRoom.RcuList.Count; nRCU++)
							{
								TRoomControlUnit RCU = currentRoom.RcuList[nRCU];
								// An RCU without a SerialNumber property is shown as "ProductName[
								// - ] in RoomName". Only RCUs that need an upload, inside rooms
								// that need one, are listed.
								String strRcuNumber = " - ";
								foreach (TKeyValuePair KeyValue in RCU.RcuDetails.AdvancedPropertiesList)
								{
									if (KeyValue.Key == "SerialNumber")
									{
										strRcuNumber = KeyValue.Value;
										break;
									}
								}
								if (RCU.RcuDetails.NeedsUpload)
								{
									m_TypeRoomOrRCUComboBox.Items.Add(RCU.ProductDetails.ProductName + "[" + strRcuNumber + "] in " + currentRoom.RoomName);
								}
							}
						}
					}
					m_TypeConnectionLabel.Visible = true;
					m_TypeConnectionLabel.Text = "Connection:";
					m_TypeConnectionComboBox.Visible = true;
					m_TypeConnectionComboBox.Enabled = false;
					m_TypeConnectionComboBox.Items.Clear();
					m_TypeSoftwareOrSettingsLabel.Visible = true;
					m_TypeSoftwareOrSettingsLabel.Text = "Type:";
					m_TypeSoftwareOrSettingsComboBox.Visible = true;
					// The Software/Settings choice is cleared and stays disabled until an RCU is
					// picked.
					m_TypeSoftwareOrSettingsComboBox.Enabled = false;
					m_TypeSoftwareOrSettingsComboBox.SelectedIndex = -1;
					m_ContinueButton.Enabled = false;
					break;
				case "Receiver":
					m_TypeDescriptionLabel.Text = "Please select a room ";
					m_TypeRoomOrRCULabel.Visible = true;
					m_TypeRoomOrRCULabel.Text = "Room:";
					m_TypeRoomOrRCUComboBox.Visible = true;
					m_TypeRoomOrRCUComboBox.Items.Clear();
					foreach (TRoom currentRoom in m_CurrentInstallation.RoomList)
					{
						// Uses the same condition as the constructor's "Receiver" test, so the
						// list is non-empty whenever the option is offered.
						if (currentRoom.RoomController.NeedsUpload && !currentRoom.IsMainRoom)
						{
							m_TypeRoomOrRCUComboBox.Items.Add(currentRoom.RoomName);
						}
					}
					m_TypeConnectionLabel.Visible = true;
					m_TypeConnectionLabel.Text = "Connected:";
					m_TypeConnectionComboBox.Visible = true;
					m_TypeConnectionComboBox.Enabled = false;
					m_TypeConnectionComboBox.Items.Clear();
					m_TypeSoftwareOrSettingsComboBox.Visible = false;
					m_TypeSoftwareOrSettingsLabel.Visible = false;
					m_TypeSoftwareOrSettingsComboBox.SelectedIndex = -1;
					m_ContinueButton.Enabled = false;
					break;
			}
		}

		/// <summary>
		/// Cancel. Before an upload starts it just closes the window; during an upload it only
		/// requests an abort, and the window closes when the resulting Aborted status reaches
		/// StatusUpdate.
		/// </summary>
		private void m_AbortButton_Click(object sender, System.EventArgs e)
		{
			// Set again so that the coming Aborted status can show its message even if a Paused
			// message was already shown.
			this.m_ShowErrorMsg = true;
			switch (m_CurrentUploadType)
			{
				// With no upload running there is nothing to abort, and the Closing handler finds
				// the type None and does nothing more.
				case UploadType.None:
					Close();
					break;
				case UploadType.All:
					m_CurrentInstallation.UploadAbort();
					break;
				case UploadType.Driver:
					TControllerUploader CurrentUploader =
						m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
					CurrentUploader.UploadAbort();
					break;
				case UploadType.RCU:
					m_CurrentInstallation.UploadAbort();
					break;
				case UploadType.Room:
					m_CurrentInstallation.UploadAbort();
					break;
				case UploadType.Receiver:
					m_CurrentInstallation.UploadAbort();
					break;
				case UploadType.ThirdParty:
					m_CurrentInstallation.UploadAbort();
					break;
				// Complete falls here: a finished upload has nothing to abort.
				default:
					break;
			}
		}

		/// <summary>
		/// Skip is shown only for the All type, so only that type forwards a request; the
		/// installation decides what to skip.
		/// </summary>
		private void m_SkipButton_Click(object sender, System.EventArgs e)
		{
			// Set again so that the next pause after the skip shows its message.
			this.m_ShowErrorMsg = true;
			switch (m_CurrentUploadType)
			{
				case UploadType.All:
					m_CurrentInstallation.UploadSkip();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Runs on every close, whether from Cancel, OK, StatusUpdate or the window's close box. If
		/// no Aborted status has been handled yet, it sends an abort to a running All or Driver
		/// upload; other types are not aborted here.
		/// </summary>
		private void TUploadForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!this.m_HasAborted)
			{
				switch (m_CurrentUploadType)
				{
					case UploadType.All:
						m_CurrentInstallation.UploadAbort();
						break;
					case UploadType.Driver:
						TControllerUploader CurrentUploader =
							m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ControllerUploader;
						CurrentUploader.UploadAbort();
						break;
					default:
						break;
				}
			}
			// A closed window no longer follows the installation, so a later upload window is
			// the only one that hears its statuses.
			m_CurrentInstallation.ProgressUpdate -= m_ProgressEventDelegate;
			m_CurrentInstallation.StatusUpdate -= m_StatusEventDelegate;
		}

		/// <summary>
		/// Fills the connection choices for the selected room or RCU. Clearing and re-adding the
		/// items leaves no connection selected, so picking another room or RCU disables Continue
		/// until a connection is chosen again.
		/// </summary>
		private void m_TypeRoomOrRCUComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch ((String)this.m_TypeSelectionComboBox.SelectedItem)
			{
				case "Room":
					this.m_TypeConnectionComboBox.Enabled = true;
					this.m_TypeConnectionComboBox.Items.Clear();
					m_TypeConnectionComboBox.Items.Add("Direct");
					m_TypeConnectionComboBox.Items.Add("Via Driver");
					m_TypeDescriptionLabel.Text = "Please select connection";
					break;
				case "Receiver":
					this.m_TypeConnectionComboBox.Enabled = true;
					this.m_TypeConnectionComboBox.Items.Clear();
					m_TypeConnectionComboBox.Items.Add("Direct");
					m_TypeConnectionComboBox.Items.Add("Via Driver");
					m_TypeDescriptionLabel.Text = "Please select connection";
					break;
				case "RCU":
					this.m_TypeConnectionComboBox.Enabled = true;
					this.m_TypeConnectionComboBox.Items.Clear();
					m_TypeConnectionComboBox.Items.Add("Direct");
					m_TypeConnectionComboBox.Items.Add("Via Driver");
					m_TypeDescriptionLabel.Text = "Please select connection and type";
					// For RCU uploads this holds the whole "ProductName[serial] in RoomName"
					// entry, not just a room name.
					String SelectedRoom = (String)this.m_TypeRoomOrRCUComboBox.SelectedItem;
					// "Via Receiver" and, if the main room has any RCUs, "Via Main room RCU" are
					// added only when the entry text differs from the main room's name and does
					// not end with "Main".
					if (SelectedRoom != m_CurrentInstallation.GetMainRoom().RoomName &&
						!m_TypeRoomOrRCUComboBox.SelectedItem.ToString().EndsWith("Main"))
					{
						m_TypeConnectionComboBox.Items.Add("Via Receiver");
						if (m_CurrentInstallation.GetMainRoom().RcuList.Count != 0)
						{
							m_TypeConnectionComboBox.Items.Add("Via Main room RCU");
						}
					}
					// Enabled only now, so the software/settings choice follows the choice of RCU.
					this.m_TypeSoftwareOrSettingsComboBox.Enabled = true;
					break;
			}
			// Non-Peldevio Sources has no case above, so IsValid enables Continue for it as soon
			// as a room is picked.
			m_ContinueButton.Enabled = IsValid();
		}

		private void m_TypeConnectionComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Re-checks after every connection change, including the change caused by clearing the
			// items.
			m_ContinueButton.Enabled = IsValid();
		}

		private void m_TypeSoftwareOrSettingsComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_ContinueButton.Enabled = IsValid();
		}

		/// <summary>
		/// Decides whether Continue may be enabled for the current selection. When it may, the
		/// description text is updated as a side effect. "Non-Peldevio Sources" is valid without any
		/// further choice.
		/// </summary>
		private bool IsValid()
		{
			bool IsValid = false;
			switch ((String)this.m_TypeSelectionComboBox.SelectedItem)
			{
				case "Room":
					// SelectedIndex is -1 while nothing is chosen, which happens right after the
					// items are cleared and rebuilt.
					if (this.m_TypeConnectionComboBox.SelectedIndex > -1)
					{
						IsValid = true;
						m_TypeDescriptionLabel.Text = "Press continue to upload the room";
					}
					else
					{
						IsValid = false;
					}
					break;
				case "RCU":
					if (this.m_TypeConnectionComboBox.SelectedIndex > -1 &&
						this.m_TypeSoftwareOrSettingsComboBox.SelectedIndex > -1)
					{
						IsValid = true;
						m_TypeDescriptionLabel.Text = "Press continue to upload the RCU";
					}
					else
					{
						IsValid = false;
					}
					break;
				case "Receiver":
					if (this.m_TypeConnectionComboBox.SelectedIndex > -1)
					{
						IsValid = true;
						m_TypeDescriptionLabel.Text = "Press continue to upload the Receiver";
					}
					else
					{
						IsValid = false;
					}
					break;
				case "Non-Peldevio Sources":
					IsValid = true;
					m_TypeDescriptionLabel.Text = "Press continue to upload the non-Peldevio sources";
					break;
				// All and Driver fall here and return false; their Continue button is enabled
				// directly by the type combo's handler, and IsValid is only called from the combos
				// that follow it.
				default:
					IsValid = false;
					break;
			}
			return IsValid;
		}

	}
}
