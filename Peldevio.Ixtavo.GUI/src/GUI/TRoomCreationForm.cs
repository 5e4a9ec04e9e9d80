/*
 * Runs a fixed-size dialog that creates or edits one room of an installation definition. A main
 * room gets a driver; a secondary room gets a receiver and a socket on the main room's controller.
 * createForm builds the controls, fills the product list and the room-box and room-number choices
 * from the main room's sockets, and loads the room's current values. Input events keep the OK
 * button enabled only while the entered data passes the rule checks. The OK handler re-runs those
 * rules, swaps the controller when its product changed, writes the values back and adds or
 * re-plugs the room. CreateRoomRemotely fills the same form from the room definition parser
 * singleton and then calls the OK handler directly; the Closing handler blocks any close that
 * neither OK success nor Cancel has allowed.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.Ixtavo.IxtavoCollections;
using Peldevio.Ixtavo.PropertiesControls;


namespace Peldevio.Ixtavo.GUI
{
	public class TRoomCreationForm : System.Windows.Forms.Form
    {
		#region Member Properties

		private System.Windows.Forms.TextBox m_nameTextBox;
		private System.Windows.Forms.Label m_nameLabel;
		private System.Windows.Forms.Label m_volumeLabel;
		private System.Windows.Forms.TrackBar m_volumeTrackBar;
		private System.Windows.Forms.Label m_driverLabel;
		private Peldevio.ApplicationBlocks.FormsAndControls.TImageComboBox m_driverComboBox ;
		private System.Windows.Forms.GroupBox m_connectedToGroupBox;
		private System.Windows.Forms.Label m_roomBoxNumberLabel;
		private System.Windows.Forms.Label m_roomNumberLabel;
		private System.Windows.Forms.CheckBox m_rs232CheckBox;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.ComboBox m_roomNumberComboBox;
		private System.Windows.Forms.ComboBox m_roomBoxNumberComboBox;
		
		/// <summary>
		/// The room being created or edited; the constructors and the handlers change this object
		/// directly, so edits stay on it even when the dialog is cancelled.
		/// </summary>
		private TRoom m_room;
		/// <summary>
		/// True when the room is new and must be added to the installation on OK; false when an
		/// existing room is being edited in place.
		/// </summary>
		private bool m_wasCreated;
		private TInstallationDefinition m_installationDefinition;
		private System.Windows.Forms.Button m_editDriverButton;
		/// <summary>
		/// Controller details for the product picked in the combo box, which OK applies to the
		/// room: a clone or fresh details when the product changes, or the room's own details at
		/// load.
		/// </summary>
		private TControllerDetails m_driverControllerSelected;
		private TProductDetails m_driverProductSelected;
		/// <summary>
		/// True only for a secondary room whose main controller supports room boxes; it makes
		/// PopulateRoomList and ValidateEnableOKButton read the room-box combo.
		/// </summary>
		private bool m_useRoomBox;
		private bool m_useRoomNumber;
		/// <summary>
		/// Set by CreateRoomRemotely for secondary rooms so that OK reads the box and room numbers
		/// from the combo texts even when those combos are hidden.
		/// </summary>
		private bool m_RemoteCreation = false;
		/// <summary>
		/// Sockets offered for connection, taken from the main room's controller in createForm and
		/// filtered by box in PopulateRoomList.
		/// </summary>
		private ArrayList m_socketList;
		private System.Windows.Forms.TextBox m_volumeTextBox;
		private System.Windows.Forms.Label m_volumePercentLabel;
		private System.Windows.Forms.Button m_presetButton;
        private System.Windows.Forms.Button m_mainRoomSourcesButton;
		/// <summary>
		/// While true, TRoomCreationForm_Closing cancels every close attempt; only a successful OK
		/// or the Cancel button clears it.
		/// </summary>
		private bool m_cancelClose = true;
        /// <summary>
        /// OK button of the advanced-properties dialog that is open at that moment, so
        /// PropertiesControl_SettingsValidChanged can enable it; null when no such dialog is shown.
        /// </summary>
        private Button m_editOKButton = null;
        private bool m_Ixtavo1 = false;
		/// <summary>
		/// Properties control hosted by the open advanced-properties dialog;
		/// PropertiesControl_Closing commits through it.
		/// </summary>
		private Peldevio.Ixtavo.PropertiesControls.TPropertiesControl m_control = null;
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Main-room sources as seen from this secondary room, rebuilt by
        /// ConstructMainRoomSourceList and edited through the main room sources dialog.
        /// </summary>
        private ArrayList m_mainRoomSources = new ArrayList();
        /// <summary>
        /// Rooms unplugged by DisconnectLocalRooms while the main room's controller is replaced,
        /// kept so ReconnectLocalRooms can plug them back.
        /// </summary>
        private ArrayList m_LocalRoomsList = new ArrayList();
		
		#endregion
		
		#region Constructors

		/// <summary>
		/// Edit constructor: the caller passes the room to change; wasCreated tells whether OK
		/// should add it as a new room or re-plug it as an existing one.
		/// </summary>
		public TRoomCreationForm(TInstallationDefinition installationDefinition, TRoom editRoom, bool wasCreated, bool ixtavo1)
		{
            m_wasCreated = wasCreated;
            m_Ixtavo1 = ixtavo1;
            m_room = editRoom;
            m_installationDefinition = installationDefinition;
			this.Text = "Edit ";
			createForm();
            // For a new secondary room, the main room's sources are copied into the room's
            // main-room source list.
            if (!m_room.IsMainRoom)
            {
                if (wasCreated)
                {
                    ConstructMainRoomSourceList();
                    AddMainRoomSourcesListToRoomDef();
                }
            }
		}

        /// <summary>
        /// Create constructor: the new room is the main room only when the installation has no main
        /// room yet.
        /// </summary>
        public TRoomCreationForm(TInstallationDefinition installationDefinition, bool ixtavo1)
        {
            m_wasCreated = true;
            m_Ixtavo1 = ixtavo1;
            m_room = new TRoom("", installationDefinition.GetMainRoom() == null);
            m_installationDefinition = installationDefinition;
            this.Text = "Create ";
            createForm();
            if (!m_room.IsMainRoom)
            {
                ConstructMainRoomSourceList();
                AddMainRoomSourcesListToRoomDef();
            }
        }

        /// <summary>
        /// Parameterless constructor; it builds no controls.
        /// </summary>
        private TRoomCreationForm()
        {
        }
		#endregion
		
		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Window Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_nameTextBox = new System.Windows.Forms.TextBox();
            this.m_nameLabel = new System.Windows.Forms.Label();
            this.m_volumeLabel = new System.Windows.Forms.Label();
            this.m_volumeTrackBar = new System.Windows.Forms.TrackBar();
            this.m_driverLabel = new System.Windows.Forms.Label();
            this.m_driverComboBox = new Peldevio.ApplicationBlocks.FormsAndControls.TImageComboBox();
            this.m_connectedToGroupBox = new System.Windows.Forms.GroupBox();
            this.m_roomNumberComboBox = new System.Windows.Forms.ComboBox();
            this.m_roomBoxNumberComboBox = new System.Windows.Forms.ComboBox();
            this.m_roomBoxNumberLabel = new System.Windows.Forms.Label();
            this.m_roomNumberLabel = new System.Windows.Forms.Label();
            this.m_rs232CheckBox = new System.Windows.Forms.CheckBox();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_editDriverButton = new System.Windows.Forms.Button();
            this.m_volumeTextBox = new System.Windows.Forms.TextBox();
            this.m_volumePercentLabel = new System.Windows.Forms.Label();
            this.m_presetButton = new System.Windows.Forms.Button();
            this.m_mainRoomSourcesButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_volumeTrackBar)).BeginInit();
            this.m_connectedToGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_nameTextBox
            // 
            this.m_nameTextBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_nameTextBox.Location = new System.Drawing.Point(144, 24);
            this.m_nameTextBox.MaxLength = 8;
            this.m_nameTextBox.Name = "m_nameTextBox";
            this.m_nameTextBox.Size = new System.Drawing.Size(72, 22);
            this.m_nameTextBox.TabIndex = 0;
            this.m_nameTextBox.Text = "";
            this.m_nameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_nameTextBox_KeyPress);
            this.m_nameTextBox.TextChanged += new System.EventHandler(this.m_nameTextBox_TextChanged);
            // 
            // m_nameLabel
            // 
            this.m_nameLabel.Location = new System.Drawing.Point(64, 24);
            this.m_nameLabel.Name = "m_nameLabel";
            this.m_nameLabel.Size = new System.Drawing.Size(56, 23);
            this.m_nameLabel.TabIndex = 1;
            this.m_nameLabel.Text = "Name:";
            this.m_nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_volumeLabel
            // 
            this.m_volumeLabel.Location = new System.Drawing.Point(56, 64);
            this.m_volumeLabel.Name = "m_volumeLabel";
            this.m_volumeLabel.Size = new System.Drawing.Size(96, 23);
            this.m_volumeLabel.TabIndex = 2;
            this.m_volumeLabel.Text = "Volume Limit:";
            this.m_volumeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_volumeTrackBar
            // 
            this.m_volumeTrackBar.LargeChange = 50;
            this.m_volumeTrackBar.Location = new System.Drawing.Point(168, 56);
            this.m_volumeTrackBar.Maximum = 100;
            this.m_volumeTrackBar.Name = "m_volumeTrackBar";
            this.m_volumeTrackBar.Size = new System.Drawing.Size(112, 42);
            this.m_volumeTrackBar.SmallChange = 10;
            this.m_volumeTrackBar.TabIndex = 1;
            this.m_volumeTrackBar.TickFrequency = 10;
            this.m_volumeTrackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.m_volumeTrackBar.Scroll += new System.EventHandler(this.m_volumeTrackBar_Scroll);
            // 
            // m_driverLabel
            // 
            this.m_driverLabel.Location = new System.Drawing.Point(8, 128);
            this.m_driverLabel.Name = "m_driverLabel";
            this.m_driverLabel.Size = new System.Drawing.Size(80, 23);
            this.m_driverLabel.TabIndex = 4;
            this.m_driverLabel.Text = "Driver:";
            this.m_driverLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_driverComboBox
            // 
            this.m_driverComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_driverComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_driverComboBox.ItemHeight = 32;
            this.m_driverComboBox.Location = new System.Drawing.Point(96, 120);
            this.m_driverComboBox.Name = "m_driverComboBox";
            this.m_driverComboBox.Size = new System.Drawing.Size(312, 38);
            this.m_driverComboBox.TabIndex = 3;
            this.m_driverComboBox.SelectionChangeCommitted += new System.EventHandler(this.m_driverComboBox_SelectionChangeCommitted);
            // 
            // m_connectedToGroupBox
            // 
            this.m_connectedToGroupBox.Controls.Add(this.m_roomNumberComboBox);
            this.m_connectedToGroupBox.Controls.Add(this.m_roomBoxNumberComboBox);
            this.m_connectedToGroupBox.Controls.Add(this.m_roomBoxNumberLabel);
            this.m_connectedToGroupBox.Controls.Add(this.m_roomNumberLabel);
            this.m_connectedToGroupBox.Location = new System.Drawing.Point(64, 208);
            this.m_connectedToGroupBox.Name = "m_connectedToGroupBox";
            this.m_connectedToGroupBox.Size = new System.Drawing.Size(296, 96);
            this.m_connectedToGroupBox.TabIndex = 6;
            this.m_connectedToGroupBox.TabStop = false;
            this.m_connectedToGroupBox.Text = "Connected to";
            // 
            // m_roomNumberComboBox
            // 
            this.m_roomNumberComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_roomNumberComboBox.Location = new System.Drawing.Point(192, 56);
            this.m_roomNumberComboBox.Name = "m_roomNumberComboBox";
            this.m_roomNumberComboBox.Size = new System.Drawing.Size(56, 24);
            this.m_roomNumberComboBox.TabIndex = 7;
            this.m_roomNumberComboBox.SelectedIndexChanged += new System.EventHandler(this.m_roomNumberComboBox_SelectedIndexChanged);
            // 
            // m_roomBoxNumberComboBox
            // 
            this.m_roomBoxNumberComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_roomBoxNumberComboBox.Location = new System.Drawing.Point(192, 24);
            this.m_roomBoxNumberComboBox.Name = "m_roomBoxNumberComboBox";
            this.m_roomBoxNumberComboBox.Size = new System.Drawing.Size(56, 24);
            this.m_roomBoxNumberComboBox.TabIndex = 6;
            this.m_roomBoxNumberComboBox.SelectedIndexChanged += new System.EventHandler(this.m_roomBoxNumberComboBox_SelectedIndexChanged);
            // 
            // m_roomBoxNumberLabel
            // 
            this.m_roomBoxNumberLabel.Location = new System.Drawing.Point(40, 24);
            this.m_roomBoxNumberLabel.Name = "m_roomBoxNumberLabel";
            this.m_roomBoxNumberLabel.Size = new System.Drawing.Size(136, 23);
            this.m_roomBoxNumberLabel.TabIndex = 9;
            this.m_roomBoxNumberLabel.Text = "Room Box Number:";
            this.m_roomBoxNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_roomNumberLabel
            // 
            this.m_roomNumberLabel.Location = new System.Drawing.Point(72, 56);
            this.m_roomNumberLabel.Name = "m_roomNumberLabel";
            this.m_roomNumberLabel.Size = new System.Drawing.Size(104, 23);
            this.m_roomNumberLabel.TabIndex = 10;
            this.m_roomNumberLabel.Text = "Room Number:";
            this.m_roomNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_rs232CheckBox
            // 
            this.m_rs232CheckBox.Location = new System.Drawing.Point(80, 176);
            this.m_rs232CheckBox.Name = "m_rs232CheckBox";
            this.m_rs232CheckBox.Size = new System.Drawing.Size(200, 24);
            this.m_rs232CheckBox.TabIndex = 5;
            this.m_rs232CheckBox.Text = "Control Room Via RS232";
            // 
            // m_okButton
            // 
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_okButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_okButton.Location = new System.Drawing.Point(256, 352);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.TabIndex = 8;
            this.m_okButton.Text = "&OK";
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_cancelButton.Location = new System.Drawing.Point(336, 352);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(72, 23);
            this.m_cancelButton.TabIndex = 9;
            this.m_cancelButton.Text = "&Cancel";
            this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
            // 
            // m_editDriverButton
            // 
            this.m_editDriverButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_editDriverButton.Location = new System.Drawing.Point(344, 160);
            this.m_editDriverButton.Name = "m_editDriverButton";
            this.m_editDriverButton.Size = new System.Drawing.Size(64, 23);
            this.m_editDriverButton.TabIndex = 4;
            this.m_editDriverButton.Text = "Edit ...";
            this.m_editDriverButton.Click += new System.EventHandler(this.m_editDriverButton_Click);
            // 
            // m_volumeTextBox
            // 
            this.m_volumeTextBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_volumeTextBox.Location = new System.Drawing.Point(280, 64);
            this.m_volumeTextBox.MaxLength = 3;
            this.m_volumeTextBox.Name = "m_volumeTextBox";
            this.m_volumeTextBox.Size = new System.Drawing.Size(32, 22);
            this.m_volumeTextBox.TabIndex = 2;
            this.m_volumeTextBox.Text = "";
            this.m_volumeTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_volumeTextBox_KeyPress);
            this.m_volumeTextBox.TextChanged += new System.EventHandler(this.m_volumeTextBox_TextChanged);
            // 
            // m_volumePercentLabel
            // 
            this.m_volumePercentLabel.Location = new System.Drawing.Point(312, 64);
            this.m_volumePercentLabel.Name = "m_volumePercentLabel";
            this.m_volumePercentLabel.Size = new System.Drawing.Size(16, 23);
            this.m_volumePercentLabel.TabIndex = 17;
            this.m_volumePercentLabel.Text = "%";
            this.m_volumePercentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_presetButton
            // 
            this.m_presetButton.Location = new System.Drawing.Point(16, 352);
            this.m_presetButton.Name = "m_presetButton";
            this.m_presetButton.Size = new System.Drawing.Size(152, 23);
            this.m_presetButton.TabIndex = 18;
            this.m_presetButton.Text = "Edit Tuner &Presets...";
            this.m_presetButton.Click += new System.EventHandler(this.m_presetButton_Click);
            // 
            // m_mainRoomSourcesButton
            // 
            this.m_mainRoomSourcesButton.Location = new System.Drawing.Point(16, 320);
            this.m_mainRoomSourcesButton.Name = "m_mainRoomSourcesButton";
            this.m_mainRoomSourcesButton.Size = new System.Drawing.Size(152, 23);
            this.m_mainRoomSourcesButton.TabIndex = 19;
            this.m_mainRoomSourcesButton.Text = "Main Room Sources";
            this.m_mainRoomSourcesButton.Click += new System.EventHandler(this.m_mainRoomSourcesButton_Click);
            // 
            // TRoomCreationForm
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(426, 391);
            this.ControlBox = false;
            this.Controls.Add(this.m_mainRoomSourcesButton);
            this.Controls.Add(this.m_presetButton);
            this.Controls.Add(this.m_volumePercentLabel);
            this.Controls.Add(this.m_volumeTextBox);
            this.Controls.Add(this.m_driverComboBox);
            this.Controls.Add(this.m_nameTextBox);
            this.Controls.Add(this.m_editDriverButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_rs232CheckBox);
            this.Controls.Add(this.m_connectedToGroupBox);
            this.Controls.Add(this.m_driverLabel);
            this.Controls.Add(this.m_volumeTrackBar);
            this.Controls.Add(this.m_volumeLabel);
            this.Controls.Add(this.m_nameLabel);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TRoomCreationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TRoomCreationForm_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.m_volumeTrackBar)).EndInit();
            this.m_connectedToGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);


		}
		#endregion

		#region Private Methods
		private void createForm()
		{
			// InitializeComponent must run first, because every later step reads or moves the
			// designer controls.
			InitializeComponent();
			Hashtable driversTable;
			if (m_room.IsMainRoom)
			{
				// The group box sits above the OK button, so difference is negative: 208 - 352 =
				// -144, which moves OK, Cancel and Preset up to the group box row and shrinks the
				// form by 144.
				int difference = m_connectedToGroupBox.Top - m_okButton.Top;

				m_okButton.Top += difference;
				m_cancelButton.Top += difference;
				m_presetButton.Top += difference;
				this.Height += difference;

				this.m_connectedToGroupBox.Visible = false;
				this.m_roomBoxNumberLabel.Visible = false;
				this.m_roomBoxNumberComboBox.Visible = false;
				this.m_roomNumberComboBox.Visible = false;
				this.m_roomNumberLabel.Visible = false;
				
				// A main room chooses among products of type Driver, and a secondary room among
				// Receivers, which is also why the label text changes.
				driversTable = TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.Driver);

				m_useRoomNumber = false;

				this.Text = this.Text + "main room";
			}
			else
			{
				m_driverLabel.Text = "Receiver:";
				driversTable = TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.Receiver);
				m_useRoomNumber = true;
				this.Text = this.Text + "secondary room";
			}
			
			// Sort the driver table.
			ArrayList driverList = new ArrayList(driversTable.Values);
			// Products are sorted by name with TControllerCompare, and one named product is held
			// back so it can be appended after all the others.
			IComparer myComparer = new TControllerCompare();
			driverList.Sort(myComparer);
			TProductDetails loewe = null;

			foreach (TProductDetails controller in driverList)
			{
				if (controller.ProductName != "LOEWE")
					m_driverComboBox.Items.Add(new TImageComboBoxItemWithProductDetails(controller));
				else
					loewe = controller;
			}
			// Add Loewe last
			m_driverComboBox.Items.Add(new TImageComboBoxItemWithProductDetails(loewe));

			TRoom mainRoom;
			mainRoom = m_installationDefinition.GetMainRoom();

			if (mainRoom != null)
			{
				// Sockets come from the main room's controller. If there is no main room, the
				// connection combos stay empty and m_useRoomBox keeps its default.
				m_socketList = mainRoom.RoomController.ControllerDetails.AvailableRoomSockets;
				if (!m_wasCreated)
				{
					// An existing room already occupies its socket, so that socket is added back
					// to the list and the list is re-sorted by box and socket so the room can keep
					// its own connection.
					TControllerRoomSocket roomSocket = new TControllerRoomSocket();
					roomSocket.RoomBoxNumber = m_room.MainRoomConnectionBoxNumber;
					roomSocket.RoomSocketNumber = m_room.MainRoomConnectionRoomNumber;
					roomSocket.RoomName = null;
					roomSocket.Enabled = true;
					m_socketList.Add(roomSocket);
					m_socketList.Sort(new TSocketComparer());
				}

				if (mainRoom.RoomController.ControllerDetails.SupportRoomBox == true)
				{
					foreach (TControllerRoomSocket roomSocket in m_socketList)
					{
						if (roomSocket.Enabled == true)
						{
							// Each enabled box number is listed once, even though many sockets
							// share it.
							if (!m_roomBoxNumberComboBox.Items.Contains(roomSocket.RoomBoxNumber))
							{
								m_roomBoxNumberComboBox.Items.Add(roomSocket.RoomBoxNumber);
							}
						}
					}
					m_useRoomBox = !m_room.IsMainRoom;
				}
				else
				{
					this.m_roomBoxNumberLabel.Visible = false;
					this.m_roomBoxNumberComboBox.Visible = false;
					m_useRoomBox = false;
				}
			}

			m_nameTextBox.Text = m_room.RoomName;
            m_volumeTrackBar.Value = m_room.VolumeLimit;
			m_volumeTextBox.Text = m_room.VolumeLimit.ToString();
			m_rs232CheckBox.Checked = m_room.RS232Control;

			if (m_roomBoxNumberComboBox.Items.Count > 0)
			{
				// The first box is preselected, which raises SelectedIndexChanged and so runs
				// PopulateRoomList before the explicit call below.
				m_roomBoxNumberComboBox.Text = m_roomBoxNumberComboBox.Items[0].ToString();
			}

			if (mainRoom != null)
			{
				PopulateRoomList();
			}

			if (m_roomNumberComboBox.Items.Count > 0)
			{
				m_roomNumberComboBox.Text = m_roomNumberComboBox.Items[0].ToString();
			}

			if (m_room.RoomController != null)
			{
				m_driverControllerSelected = m_room.RoomController.ControllerDetails;

				// The combo item is matched to the room's current controller by product name, not
				// by object.
				foreach (TImageComboBoxItemWithProductDetails controller in m_driverComboBox.Items)
				{
					if (controller.ProductDetails.ProductName == m_room.RoomController.ProductDetails.ProductName)
					{
						m_driverProductSelected = controller.ProductDetails;
						m_driverComboBox.SelectedItem = controller;
						break;
					}
				}
			}

			if (m_wasCreated == false && m_room != null)
			{
				// When editing, the stored connection numbers replace the first-item defaults
				// chosen above.
				m_roomBoxNumberComboBox.Text = m_room.MainRoomConnectionBoxNumber.ToString();
				m_roomNumberComboBox.Text = m_room.MainRoomConnectionRoomNumber.ToString();
			}

			// The other inputs are enabled only while the name is valid and unique; OK also needs
			// a product and the required socket choices.
			EnableInputControls(ValidateName());
			ValidateEnableOKButton();
		}

		private void PopulateRoomList()
		{
			// Box 1 is assumed when room boxes are not used, so all enabled sockets of box 1 are
			// listed.
			int roomBoxNumber = 1;
			if (m_useRoomBox == true)
			{
				// The box number is parsed from the combo text, which holds the selected box
				// number as a decimal string.
				roomBoxNumber = Convert.ToInt32(m_roomBoxNumberComboBox.Text, 10);
			}
			m_roomNumberComboBox.Items.Clear();
			// A box number of 0 or less leaves the room-number list empty and disables it.
			if (roomBoxNumber > 0)
			{
				m_roomNumberComboBox.Enabled = true;
				foreach (TControllerRoomSocket roomSocket in m_socketList)
				{
					if (roomSocket.Enabled == true)
					{
						if (roomSocket.RoomBoxNumber == roomBoxNumber)
						{
							m_roomNumberComboBox.Items.Add(roomSocket.RoomSocketNumber);
						}
					}
				}
			}
			else
			{
				m_roomNumberComboBox.Enabled = false;
			}
		}

		private void ValidateEnableOKButton()
		{
			// OK is enabled only when the name passes, a product is chosen, and each connection
			// combo in use has a selection.
			bool valid = ValidateName();

			if (m_driverComboBox.SelectedIndex == -1)
			{
				valid = false;
			}
			if (m_useRoomNumber == true)
			{
				if (m_roomNumberComboBox.SelectedIndex == -1)
				{
					valid = false;
				}
			}
			if (m_useRoomBox == true)
			{
				if (m_roomBoxNumberComboBox.SelectedIndex == -1)
				{
					valid = false;
				}
			}
			this.m_okButton.Enabled = valid;
		}

		private bool ValidateName()
		{
			bool valid = false;
			TRuleResult result;
			// The name must pass the validity rule and then be unique among the installation's
			// rooms, excluding m_room itself.
			result = TInstallationDefinitionRulesController.Instance.RoomNameValid(m_nameTextBox.Text);
			if (result.Pass)
			{
				result = TInstallationDefinitionRulesController.Instance.RoomNameUnique(m_installationDefinition.RoomList, m_nameTextBox.Text, m_room);
				if (result.Pass)
				{
					valid = true;
				}
			}
			return valid;
		}

		private void EnableInputControls(bool enable)
		{
			m_volumeTrackBar.Enabled = enable;
			m_volumeTextBox.Enabled = enable;
			EnableDriverControls(enable);
			// RS232 control is offered only when the inputs are enabled and, for a controller with
			// subzone support, every RCU is in a subzone; otherwise the room must have no RCUs.
			if (m_room.RoomController != null)
			{
				if (m_room.RoomController.ControllerDetails.SupportsSubzone)
				{
					bool isRoomInSubzone = false;
					for (int i = 0; i < m_room.RcuList.Count; i++)
					{
						if (!m_room.RcuList[i].RcuDetails.InSubzone)
						{
							// This flag becomes true as soon as one RCU is not in a subzone, and
							// that disables the checkbox.
							isRoomInSubzone = true;
							break;
						}
					}
					m_rs232CheckBox.Enabled = enable && !isRoomInSubzone;
				}
				else
				{
					m_rs232CheckBox.Enabled = enable && (m_room.RcuList.Count == 0);
				}
			}
			else
			{
				m_rs232CheckBox.Enabled = enable && (m_room.RcuList.Count == 0);
			}
			m_connectedToGroupBox.Enabled = enable;
		}

		/// <summary>
		/// The edit button follows the selected details' AdvancedProperties flag, but only while
		/// the inputs are enabled and some details are selected.
		/// </summary>
		private void EnableDriverControls(bool enable)
		{
			m_driverComboBox.Enabled = enable;
			if (m_driverControllerSelected != null)
			{
				if (enable == true)
				{
					m_editDriverButton.Enabled = m_driverControllerSelected.AdvancedProperties;
					return;
				}
			}
			m_editDriverButton.Enabled = false;
		}

		private void m_editDriverButton_Click(object sender, System.EventArgs e)
		{
			// The factory builds a properties control for the room and the selected details, and
			// ShowPropertiesControl hosts it in a modal dialog.
			TControllerPropertiesControl properties = TControllerFactory.Instance.CreateControllerProperties(m_room, m_driverControllerSelected);
			ShowPropertiesControl(properties);
		}

		private void m_driverComboBox_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			bool newController = false;
			// The product counts as new when nothing was selected before or its name differs from
			// the selected details' product.
			TProductDetails selectedProduct = ((TImageComboBoxItemWithProductDetails)m_driverComboBox.Items[m_driverComboBox.SelectedIndex]).ProductDetails;
			if (m_driverControllerSelected == null)
			{
				newController = true;
			}
			else
			{
				if (selectedProduct.ProductName != m_driverControllerSelected.ProductName)
				{
					newController = true;
				}
			}
			if (newController)
			{
				if (m_room.RoomController != null)
				{
					// Going back to the room's own product restores a clone of its existing
					// details instead of fresh factory details, and its sources are kept.
					if (m_room.RoomController.ProductDetails.ProductName == selectedProduct.ProductName)
					{
						newController = false;
					}
				}
				if (newController == true)
				{
					// A fresh clone is used, so the edit dialog changes only this copy until OK
					// assigns it to the room.
					m_driverControllerSelected = TControllerFactory.Instance.CreateControllerDetails(selectedProduct).Clone();
					m_driverProductSelected = selectedProduct;
					if (m_room.RoomController != null)
					{
						// Switching to another product drops the old controller's sources.
						// Embedded ones are deleted; the others, and any on the dedicated
						// amplifier, are unplugged. Both remove from the list, so a copy is walked.
						foreach (TSourceDevice device in new ArrayList(m_room.RoomController.SourceList))
						{
							if (device.SourceDetails.IsEmbedded == true)
							{
								m_room.DeleteSource(device);
							} 
							else
							{
								m_room.UnPlugSource(device);
							}
						}
						if (m_room.RoomController.ControllerDetails.DedicatedAmplifier != null)
						{
							foreach (TSourceDevice device in new ArrayList(m_room.RoomController.ControllerDetails.DedicatedAmplifier.SourceList))
							{
								m_room.RoomController.ControllerDetails.DedicatedAmplifier.UnplugSource(device);
							}
						}
					}
				} 
				else
				{
					m_driverControllerSelected = m_room.RoomController.ControllerDetails.Clone();
					m_driverProductSelected = selectedProduct;
				}
			}

			// Alert first-time users that advanced properties are useful
			if (newController == true)
			{
				// The hint appears only on a real switch to one of two receiver products, not when
				// the room's own product is reselected.
				if (selectedProduct.ProductName == "LINE RECEIVER 2" || selectedProduct.ProductName == "ROOM AMP 2")
				{
					string statement1 = "To upload through this receiver you will need the product ID which can be ";
					string statement2 = "retrieved electronically. Select the 'Edit' button on the Create secondary room form";
					MessageBox.Show(statement1 + statement2, "Recommendation");
				}
			}

			// A product is selected at this point, so the edit button follows AdvancedProperties.
			EnableDriverControls(true);
			ValidateEnableOKButton();
		}

		private void m_okButton_Click(object sender, System.EventArgs e)
		{
			string oldRoomName = null;
			// Every path that fails a rule leaves m_cancelClose true, so the dialog stays open and
			// the user can correct the input.
			m_cancelClose = true;
			TController oldController = null;

			if (m_installationDefinition != null && m_installationDefinition.GetMainRoom() != null && m_installationDefinition.GetMainRoom().RoomController != null)
			{
				// The main room's current controller is recorded before any change, so a main-room
				// controller swap can tell old from new and reconnect rooms against the old socket
				// layout.
				oldController = m_installationDefinition.GetMainRoom().RoomController;
			}

			
			m_LocalRoomsList.Clear();

			TInstallationDefinitionRulesController rulesController = TInstallationDefinitionRulesController.Instance;
			TRuleResult ruleResult = rulesController.RoomNameValid(m_nameTextBox.Text);
			// Each TRuleResultForm.Display call reports the rule result, and a false return stops
			// the chain here.
			if (TRuleResultForm.Display("Problem with Room Details", ruleResult))
			{

				ruleResult = rulesController.RoomNameUnique(m_installationDefinition.RoomList, m_nameTextBox.Text, m_room);
				if (TRuleResultForm.Display("Problem with Room Details", ruleResult))
				{

					ruleResult = rulesController.ControllerValidForRoom(m_installationDefinition, m_driverControllerSelected, m_room);

					if (TRuleResultForm.Display("Problem with Room Details", ruleResult))
					{
						bool validDriverCreated = false;
						bool controllerSame = true;
						// A new controller is built only when the room has none or its product
						// name differs; otherwise the selected details are assigned to the
						// existing controller.
						if ((m_room.RoomController == null) || (m_room.RoomController.ProductDetails.ProductName != m_driverControllerSelected.ProductName))
						{
							TController driver = TControllerFactory.Instance.CreateController(m_driverControllerSelected, m_driverProductSelected);
							// SetRoomController is called first with false. If Display then
							// returns true and the result carries a warning, it is called again
							// with true.
							ruleResult = m_room.SetRoomController(m_installationDefinition, driver, false);
							validDriverCreated = ruleResult.Pass;
							if (TRuleResultForm.Display("Problem Changing Controllers", ruleResult) && ruleResult.Warn == true)
							{
								// For a main room getting a new controller, all other rooms are
								// unplugged before the swap and plugged back in afterwards.
								if (m_room.IsMainRoom && driver != oldController)
								{
									DisconnectLocalRooms(driver);
								}
								m_room.SetRoomController(m_installationDefinition, driver, true);
								validDriverCreated = true;
								if (m_room.IsMainRoom && driver != oldController)
								{
									ReconnectLocalRooms(oldController);
								}
							}
						}
						else
						{
							m_room.RoomController.ControllerDetails = m_driverControllerSelected;
							// controllerSame is false on this path, so the values below are always
							// applied after a details-only change.
							controllerSame = false;
						}
						if ((controllerSame == true && validDriverCreated == true) || controllerSame == false)
						{
							m_room.RS232Control = m_rs232CheckBox.Checked;
							m_room.VolumeLimit = m_volumeTrackBar.Value;

							try
							{
								// Only an edited secondary room is unplugged here; it is plugged
								// back in further down with its new connection numbers.
								if ((m_room.IsMainRoom == false) && (m_wasCreated == false))
								{
									// Try to unplug the room from the installation to see if it can be
									// unplugged. If it can't be unplugged we don't really care
									m_installationDefinition.UnplugRoom(m_room);
								}
							}
							catch (Exception)
							{}

							oldRoomName = m_room.RoomName;
							m_room.RoomName = m_nameTextBox.Text;

							if ((m_roomBoxNumberComboBox.Visible == true) || (m_RemoteCreation))
							{
								// Hidden combos (main room, or no room boxes) give box and room
								// number 1, unless this is a remote creation.
								m_room.MainRoomConnectionBoxNumber = Convert.ToInt32(m_roomBoxNumberComboBox.Text, 10);
							}
							else
							{
								m_room.MainRoomConnectionBoxNumber = 1;
							}

							if ((m_roomNumberComboBox.Visible == true) || (m_RemoteCreation))
							{
								m_room.MainRoomConnectionRoomNumber = Convert.ToInt32(m_roomNumberComboBox.Text, 10);
							}
							else
							{
								m_room.MainRoomConnectionRoomNumber = 1;
							}

							if (m_wasCreated)
							{
								// A new room must pass RoomCanBeAddedToInstallation. A main room
								// is appended to RoomList, and a secondary room is plugged into
								// its socket.
								ruleResult = rulesController.RoomCanBeAddedToInstallation(m_installationDefinition, m_room);

								if (TRuleResultForm.Display("Problem with Room Details", ruleResult))
								{
									if (m_room.IsMainRoom == true)
									{
										m_installationDefinition.RoomList.Add(m_room);
									}
									else
									{
										m_installationDefinition.PlugInRoom(m_room);
									}
									m_cancelClose = false;
								}
							}
							else
							{
								if (m_room.RoomName != oldRoomName)
								{
									// After a rename, every entry of the old name in the main
									// controller's groups is replaced with the new name.
									for (int groupNum = 0; groupNum < m_installationDefinition.GetMainRoom().RoomController.ControllerDetails.Groups.Count; ++groupNum)
									{
										TGroup group = m_installationDefinition.GetMainRoom().RoomController.ControllerDetails.Groups[groupNum];
										for (int roomNum = 0; roomNum < group.Rooms.Count; ++roomNum)
										{
											if (group.Rooms[roomNum].ToString() == oldRoomName)
											{
												group.Rooms[roomNum] = m_room.RoomName;
											}
										}

									}
								}
								if (!m_room.IsMainRoom)
								{
									m_installationDefinition.PlugInRoom(m_room);
								}
								else if (controllerSame)
								{
									// A main room that got a new controller (controllerSame stays true
									// on that path) rebuilds the main-room source list and appends it
									// to every other room, from index 1 on.
									m_mainRoomSources.Clear();
									ConstructMainRoomSourceList();
									for (int ix = 1; ix < m_installationDefinition.RoomList.Count; ix++)
									{
										TRoom roomRef = m_installationDefinition.RoomList[ix];
										foreach (TSourceDevice dev in m_mainRoomSources)
										{
											roomRef.MainRoomSourceList.Add(dev);
										}
									}
								}
								m_cancelClose = false;
							}
						}
					}
				}
			}
			// Mono raises Closing when the button sets DialogResult, before this handler runs;
			// setting it again closes the dialog once the close is allowed.
			if (!m_cancelClose)
				DialogResult = DialogResult.OK;
		}

		private void DisconnectLocalRooms(TController cont)
		{
			// Index 0 is left in place, so everything from index 1 on is unplugged and kept in
			// m_LocalRoomsList.
			while (m_installationDefinition.RoomList.Count > 1)
			{
				TRoom roomToDisconnect = m_installationDefinition.RoomList[1];
				m_installationDefinition.UnplugRoom(roomToDisconnect);
				m_LocalRoomsList.Add(roomToDisconnect);
			}
		}

		private void ReconnectLocalRooms(TController oldCont)
		{
			TControllerDetails newControllerDetails = m_installationDefinition.GetMainRoom().RoomController.ControllerDetails;
			TControllerDetails oldControllerDetails = oldCont.ControllerDetails;
			for (int i = 0; i < m_LocalRoomsList.Count; i++)
			{
				TRoom roomToReconnect = (TRoom)m_LocalRoomsList[i];
				// With the same socket count, each room is plugged back into the socket it had.
				// Otherwise it takes the number of the first enabled socket with no RoomName,
				// counted from 1, as in j = 2 giving room number 3.
				if (newControllerDetails.RoomSocketsList.Count == oldControllerDetails.RoomSocketsList.Count)
				{
					m_installationDefinition.PlugInRoom(roomToReconnect);
				}
				else
				{
					try
					{
						for (int j = 0; j < newControllerDetails.RoomSocketsList.Count; j++)
						{
							TControllerRoomSocket socket = newControllerDetails.RoomSocketsList[j];
							if (socket.Enabled == true)
							{
								if (socket.RoomName == null)
								{
									roomToReconnect.MainRoomConnectionRoomNumber = j + 1;
									break;
								}
							}
						}
						m_installationDefinition.PlugInRoom(roomToReconnect);
					}
					catch
					{
						// Any failure while reconnecting becomes one generic exception, which
						// reaches the caller of m_okButton_Click.
						throw new Exception("Unable to configure all rooms into available sockets");

					}
				}
			}
		}

		private void m_nameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Any name change re-checks validity, resets the visible connection combos to their
			// first entry, and recomputes the OK button.
			EnableInputControls(ValidateName());
			if (m_roomBoxNumberComboBox.Visible == true)
			{
				m_roomBoxNumberComboBox.SelectedIndex = 0;
			}
			if (m_roomNumberComboBox.Visible == true)
			{
				m_roomNumberComboBox.SelectedIndex = 0;
			}
			ValidateEnableOKButton();
		}

		private void m_nameTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Only control characters (below 32), ASCII letters, digits and space get through;
			// every other key is swallowed, in line with ValidateName(string).
			e.Handled = (((e.KeyChar < 32))
				|| (('A' <= e.KeyChar) && (e.KeyChar <= 'Z'))
				|| (('a' <= e.KeyChar) && (e.KeyChar <= 'z'))
				|| (('0' <= e.KeyChar) && (e.KeyChar <= '9'))
				|| (' ' == e.KeyChar)) == false;
		}

		private void m_roomBoxNumberComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A new box changes the room numbers offered, so the list is rebuilt before OK is
			// re-checked.
			PopulateRoomList();
			ValidateEnableOKButton();
		}

		private void m_roomNumberComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ValidateEnableOKButton();
		}

		private void m_volumeTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Empty text throws a FormatException, and a value above the track bar maximum,
				// such as 150, throws ArgumentOutOfRangeException; both set the bar to 0.
				m_volumeTrackBar.Value = Convert.ToInt32(m_volumeTextBox.Text);
			}
			catch (Exception)
			{
				m_volumeTrackBar.Value = 0;
			}
		}

		private void m_volumeTrackBar_Scroll(object sender, System.EventArgs e)
		{
            m_volumeTextBox.Text = m_volumeTrackBar.Value.ToString();
		}
		
		private void m_volumeTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Only control characters and digits get through, and MaxLength 3 caps the value at
			// 999 before the range check above.
			e.Handled = (((e.KeyChar < 32))
				|| (('0' <= e.KeyChar) && (e.KeyChar <= '9'))) == false;
		}

		private void TRoomCreationForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Every close, including one through the title bar or the form's DialogResult, is
			// vetoed while m_cancelClose is true.
			e.Cancel = this.m_cancelClose;
		}

		private void m_cancelButton_Click(object sender, System.EventArgs e)
		{
			// Cancel clears the veto so the dialog can close, but changes already made to m_room
			// are not undone.
			m_cancelClose = false;
			DialogResult = DialogResult.Cancel;
		}

		public void ShowPropertiesControl(TPropertiesControl control)
		{

			// The dialog wraps the control: with a 300 x 200 control and 75 x 23 buttons, the
			// client area is 310 x 229, the buttons sit at top 204, Cancel at left 230 and OK at
			// left 150.
			Size size = control.ControlSize;
			Form dialog = new Form();
			Button okButton = new Button();
			Button cancelButton= new Button();
            m_editOKButton = okButton;
			
			okButton.Text = "&OK";
			cancelButton.Text = "&Cancel";
			
			dialog.AcceptButton = okButton;
			dialog.CancelButton = cancelButton;
			okButton.DialogResult = DialogResult.OK;
			okButton.FlatStyle = FlatStyle.System;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.FlatStyle = FlatStyle.System;
			okButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			cancelButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			// OK starts with the control's current validity, and the SettingsValidChanged handler
			// keeps it in step after that.
			okButton.Enabled = control.SettingsValid;
			if ((okButton.Width + cancelButton.Width + 15) > (size.Width + 10))
			{
				size.Width = okButton.Width + cancelButton.Width + 15;
			}
			else
			{
				size.Width = size.Width + 10;
			}
			size.Height = size.Height + (okButton.Height + 6);
			dialog.ClientSize = size;

			control.Size = control.ControlSize;
			cancelButton.Top = 4 + control.ControlSize.Height;
			cancelButton.Left = size.Width - 5 - cancelButton.Width;
			okButton.Top = 4 + control.ControlSize.Height; 
			okButton.Left = cancelButton.Left - 5 - okButton.Width;
			control.Top = 2;
			control.Left = 5;
			
			m_control = control;
			dialog.Controls.Add(okButton);
			dialog.Controls.Add(cancelButton);
			dialog.Controls.Add(control);
			control.SettingsValidChanged += new TPropertiesControl.SettingsEventHandler(PropertiesControl_SettingsValidChanged);
			dialog.Text = "Edit " + m_driverControllerSelected.ProductName + " Advanced Properties";
			dialog.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			dialog.ControlBox = false;
			dialog.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			dialog.ShowInTaskbar = false;
			dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			dialog.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dialog.Closing += new System.ComponentModel.CancelEventHandler(PropertiesControl_Closing);
			// The dialog runs modally. m_control and m_editOKButton are only meaningful during
			// this call and are cleared afterwards.
			dialog.ShowDialog(this);
			m_control = null;
			m_editOKButton = null;
		}

		private void PropertiesControl_SettingsValidChanged(object sender, TPropertiesControl.SettingsEventArgs e)
		{
			this.m_editOKButton.Enabled = e.SettingsValid;
		}

		private void PropertiesControl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Form propertiesForm = (Form)sender;
			// Changes are committed only on OK. Sources on a dedicated amplifier are unplugged
			// before CommitChanges(false).
			if (propertiesForm.DialogResult == DialogResult.OK)
			{
				if (m_room.RoomController != null)
				{
					if (m_room.RoomController.ControllerDetails.DedicatedAmplifier != null)
					{					
						foreach (TSourceDevice device in new ArrayList(m_room.RoomController.ControllerDetails.DedicatedAmplifier.SourceList))
						{
							m_room.RoomController.ControllerDetails.DedicatedAmplifier.UnplugSource(device);
						}
					}
				}
				
				TRuleResult result = m_control.CommitChanges(false);
				if (!result.Pass)
				{
					// When the first commit fails, a false return from Display keeps the dialog
					// open; a true one commits again with true.
					if (TRuleResultForm.Display("Problem with " + m_driverControllerSelected.ProductName + " Advanced Properties", result) == false)
					{
						e.Cancel = true;
					}
					else
					{
						result = m_control.CommitChanges(true);
					}
				}
			}
		}

		private void m_presetButton_Click(object sender, System.EventArgs e)
		{
			TSourcePresetForm sourceForm = new TSourcePresetForm(m_room, m_installationDefinition);
			sourceForm.ShowDialog();
		}

        private void m_mainRoomSourcesButton_Click(object sender, System.EventArgs e)
        {
            // The list is rebuilt from the main room each time before the dialog opens, and the
            // dialog's list replaces it only on OK.
            ConstructMainRoomSourceList();
            TMainRoomSourcesForm theForm = new TMainRoomSourcesForm(m_room, m_installationDefinition, m_Ixtavo1);
            theForm.SourceList = m_mainRoomSources; // copy the list over
            if (theForm.ShowDialog() == DialogResult.OK)
            {
                m_mainRoomSources = theForm.SourceList; // copy the changes back
            }
        }

        private void ConstructMainRoomSourceList()
        {
            // go through the list of main room sources and add them to the local list
            m_mainRoomSources.Clear();
            // The main room and its controller must exist, since both are dereferenced without
            // checks.
            TRoom room = m_installationDefinition.GetMainRoom();
            string port = null;
            string dedAmp = null;

            foreach (TSourceDevice sourceDevice in room.RoomController.SourceList)
            {
                // A main-room name that is unset or equal to the model is replaced by the source
                // name; this changes the main room's own source details.
                if (sourceDevice.SourceDetails.MainRoomSourceName == sourceDevice.SourceDetails.SourceModel
                    || sourceDevice.SourceDetails.MainRoomSourceName == null)
                {
                    sourceDevice.SourceDetails.MainRoomSourceName = sourceDevice.SourceDetails.SourceName;
                }
                // Sources named "None" are skipped. For the others, port and dedAmp stay null
                // unless a controller port or a dedicated-amplifier port carries a source with
                // that name.
                if (sourceDevice.SourceDetails.SourceName != "None")
                {                    
                    port = null;
                    dedAmp = null;
                    // go through the port list comparing source names
                    foreach (TControllerPort portP in room.RoomController.ControllerDetails.ControllerPorts)
                    {
                        if (portP.Source != null)
                        {
                            if (portP.Source.SourceDetails.SourceName == sourceDevice.SourceDetails.MainRoomSourceName)
                            {
                                port = portP.PortNumber.ToString();
                                break;
                            }
                        }
                    }
                    if (room.RoomController.ControllerDetails.DedicatedAmplifier != null)
                    {
                        foreach (TControllerPort portP in room.RoomController.ControllerDetails.DedicatedAmplifier.ControllerDetails.ControllerPorts)
                        {
                            if (portP.Source != null)
                            {
                                if (portP.Source.SourceDetails.SourceName == sourceDevice.SourceDetails.MainRoomSourceName)
                                {
                                    dedAmp = portP.PortNumber.ToString();                                    
                                    break;
                                }
                            }
                        }
                    }
                    // The details are cloned, so the port fields set here do not touch the main
                    // room's source.
                    TSourceDetails mainRoomSourceDetails = sourceDevice.SourceDetails.Clone();                    
                    mainRoomSourceDetails.MainRoomSourcePortNumber = port;
                    mainRoomSourceDetails.MainRoomSourceDedAmpInput = dedAmp;

                    TSourceDevice MainRoomSource;

                    // Non-Peldevio sources are cast to TThirdPartySourceDevice to carry over the IR
                    // translator and flasher ids; any other type throws InvalidCastException.
                    if (mainRoomSourceDetails.PeldevioSource == true)
                    {
                        MainRoomSource = TSourceFactory.Instance.CreateSource(mainRoomSourceDetails, new TProductDetails(mainRoomSourceDetails.SourceName, TProductDetails.ItemTypes.Source, mainRoomSourceDetails.SourceName + ".bmp"));

                    }
                    else
                    {
                        MainRoomSource = new TThirdPartySourceDevice(mainRoomSourceDetails, new TProductDetails(mainRoomSourceDetails.SourceName, TProductDetails.ItemTypes.Source, mainRoomSourceDetails.SourceName + ".bmp"));
                        ((TThirdPartySourceDevice)MainRoomSource).IrTranslatorId = ((TThirdPartySourceDevice)sourceDevice).IrTranslatorId;
                        ((TThirdPartySourceDevice)MainRoomSource).FlasherIds = ((TThirdPartySourceDevice)sourceDevice).FlasherIds;
                    }                    
                    m_mainRoomSources.Add(MainRoomSource);                    
                }
            }
        }

        private void AddMainRoomSourcesListToRoomDef()
        {
            // go through the main room sources in the list and add the ones that
            // exist upstairs
            foreach (TSourceDevice mainSource in m_mainRoomSources)
            {
                // A main-room source is added only when the main controller still has a source
                // whose name equals its main-room name; the first match is enough.
                foreach (TSourceDevice source in m_installationDefinition.GetMainRoom().RoomController.SourceList)
                {
                    if (source.SourceDetails.SourceName == mainSource.SourceDetails.MainRoomSourceName)
                    {
                        m_room.MainRoomSourceList.Add(mainSource);
                        break;
                    }
                }
            }
        }

		/// <summary>
		/// Builds a room from the parser's current record without user input, showing the dialog
		/// only when no listed product matches the parsed controller. True means m_okButton_Click
		/// returned without throwing.
		/// </summary>
		public bool CreateRoomRemotely(int roomNbr)
		{
			bool valid = false;
			TProductDetails product = null;
			// The parsed name is kept when it passes the rule; otherwise ValidateName(string)
			// derives one that fits.
			m_nameTextBox.Text = ValidateName(TRoomDefFileParser.Instance.RoomName);

			// Absolute necessity: Controller
			if (m_installationDefinition.RoomList.Count == 0)
			{
				// First room in
				m_room.IsMainRoom = true;
				string controller = TRoomDefFileParser.Instance.Controller;
				// Only a main controller name longer than nine characters that starts with that
				// nine-character prefix triggers the socket count and presets the box combo.
				if (controller.Length > 9)
				{
					if (controller.Substring(0,9) == "INTERSEKT")
					{
						TRoomDefFileParser.Instance.CountRequiredSockets();
						m_roomBoxNumberComboBox.Text = TRoomDefFileParser.Instance.RoomBoxes.ToString();
					}
				}
			}
			else
			{
				// Not the first room in
				m_room.IsMainRoom = false;
				// For a secondary room, the parsed box and room numbers are written as combo
				// texts.
				m_roomBoxNumberComboBox.Text = TRoomDefFileParser.Instance.RoomBoxNumber.ToString();
				m_roomNumberComboBox.Text = TRoomDefFileParser.Instance.RoomNumber.ToString();
			}
			int i;

			for (i = 0; i < m_driverComboBox.Items.Count; i++)
			{
				TImageComboBoxItemWithProductDetails item = (TImageComboBoxItemWithProductDetails)m_driverComboBox.Items[i];
				if (item.ProductDetails.ProductName == TRoomDefFileParser.Instance.Controller)
				{
					product = item.ProductDetails;
					// The controller is set with false only, and the selected fields and combo
					// index are aligned with it.
					TController controller = TControllerFactory.Instance.CreateController(TControllerFactory.Instance.CreateControllerDetails(product), product);
					m_room.SetRoomController(m_installationDefinition, controller, false);
					m_driverControllerSelected = m_room.RoomController.ControllerDetails;
					m_driverProductSelected = product;
					m_driverComboBox.SelectedIndex = i;
					
					// A length of 11 covers the 11-character Substring below, and the only such
					// name, INTERSEKT 8, never reaches the 12-character one. With a dedicated
					// amplifier, the driver ends with 1 source box for INTERSEKT 8 and 2 for
					// INTERSEKT 16.
					if (m_room.IsMainRoom && product.ProductName.Length >= 11 && product.ProductName.Substring(0, 9) == "INTERSEKT")
					{
						// Both branches size the driver to its maximum source boxes and the parsed
						// room boxes; a dedicated amplifier then resizes it to 1 or 2 source
						// boxes.
						if (product.ProductName.Substring(0, 11) == "INTERSEKT 8")
						{
							ConfigureDriver(controller.ControllerDetails.MaxSourceBoxes, TRoomDefFileParser.Instance.RoomBoxes);
							if (TRoomDefFileParser.Instance.DedicatedAmp != null)
							{
								CreateDedicatedAmplifier(product, 1);
							}
						}
						else if (product.ProductName.Substring(0, 12) == "INTERSEKT 16")
						{
							ConfigureDriver(controller.ControllerDetails.MaxSourceBoxes, TRoomDefFileParser.Instance.RoomBoxes);
							if (TRoomDefFileParser.Instance.DedicatedAmp != null)
							{
								CreateDedicatedAmplifier(product, 2);
							}
						}
					}
					break;
				}
            }

			if (product == null)
			{
				// With no matching product, the dialog is shown so the user can finish the room;
				// valid stays false.
				this.ShowDialog();
			}
			else
			{
				//controller created

				// ensure that driver is created so presets can be set.
				if (m_room.RoomController == null)
				{
					m_room.RoomController = TControllerFactory.Instance.CreateController(m_driverControllerSelected, product);
				}

				if (!m_room.IsMainRoom)
				{
					// When the parsed room has more room boxes than the main controller, the main
					// controller's room-box count is raised and its properties control rebuilt.
					if (TRoomDefFileParser.Instance.RoomBoxes > m_installationDefinition.GetMainRoom().RoomController.ControllerDetails.RoomBoxes)
					{
						m_installationDefinition.GetMainRoom().RoomController.ControllerDetails.RoomBoxes = TRoomDefFileParser.Instance.RoomBoxes;
						TControllerFactory.Instance.CreateControllerProperties(m_installationDefinition.GetMainRoom(), m_installationDefinition.GetMainRoom().RoomController.ControllerDetails);
					}
					string mainDriverName = m_installationDefinition.GetMainRoom().RoomController.ProductDetails.ProductName;
					// A main driver whose name is under nine characters or lacks the prefix has no
					// room boxes, so box 1 and roomNbr are used as the connection.
					if (mainDriverName.Length < 9)
					{
						m_roomBoxNumberComboBox.Text = "1";
						m_roomNumberComboBox.Text = roomNbr.ToString();
					}
					else
					{
						string mainDriverSub = mainDriverName.Substring(0, 9);
						if (mainDriverSub != "INTERSEKT")
						{
							m_roomBoxNumberComboBox.Text = "1";
							m_roomNumberComboBox.Text = roomNbr.ToString();
						}
					}
				}

                // The parser gives -1 for a room with no VOLUME_LIMIT; the form's own limit stays.
                if (TRoomDefFileParser.Instance.VolLimit >= 0)
                {
                    m_volumeTrackBar.Value = TRoomDefFileParser.Instance.VolLimit;
                    m_volumeTextBox.Text = TRoomDefFileParser.Instance.VolLimit.ToString();
                }
				m_rs232CheckBox.Checked = TRoomDefFileParser.Instance.RS232;

				if (m_room.IsMainRoom == true)
				{
					// A remotely created main room is given the maximum source boxes and room
					// boxes.
					m_room.RoomController.ControllerDetails.SourceBoxes = m_room.RoomController.ControllerDetails.MaxSourceBoxes;
					m_room.RoomController.ControllerDetails.RoomBoxes = m_room.RoomController.ControllerDetails.MaxRoomBoxes;
				}
				else
				{
					// For a secondary room, the flag makes OK read the combo texts, and its
					// main-room sources come from the parser's source view.
					m_RemoteCreation = true;
					CreateMainRoomSourcesView();
				}

				for (i = 0; i < TRoomDefFileParser.Instance.Presets.Count; i++)
				{
					TRoomDefFileParser.PresetDef x = (TRoomDefFileParser.PresetDef)TRoomDefFileParser.Instance.Presets[i];
					// Each parsed preset becomes an FM aerial preset.
					TPreset preset = new TPreset(x.Name);
					preset.AerialBand = TPreset.PresetBand.BandFM;
					// A Frequency of 98 stores 9800.
					preset.AerialFrequency = x.Frequency * 100;
					preset.SelectedType = TPreset.PresetType.Aerial;
					preset.ValidType = TPreset.PresetType.Aerial;
					m_room.Presets.Presets.Add(preset);
				}

				if (m_nameTextBox.Text != null)
				{
					try
					{
						// The OK handler is called directly with a null EventArgs; any exception
						// from it, such as from ReconnectLocalRooms, turns into the error message
						// and false.
						this.m_okButton_Click(this,null);
						valid = true;
					}
					catch
					{
						MessageBox.Show("Some aspects of this room do not conform to current validation rules - " + m_nameTextBox.Text + " will not be created", "Error");
						valid = false;
					}
				}
			}
			return valid;
		}

		private void CreateDedicatedAmplifier(TProductDetails product, int sourceBoxes)
		{
			TProductDetails amplifierProduct = new TProductDetails("AV 5103", TProductDetails.ItemTypes.DedicatedAmp, "Images\\AV System Controller.bmp");
			TController amplifier = TControllerFactory.Instance.CreateController(TControllerFactory.Instance.CreateControllerDetails(amplifierProduct), amplifierProduct);

			// ConfigureDriver runs before the amplifier is attached, so the driver's ports match
			// sourceBoxes first.
			ConfigureDriver(sourceBoxes, TRoomDefFileParser.Instance.RoomBoxes);
			TRuleResult result = TRuleResult.GetPassRuleResult("IntersektControllerAdvancedProperties");
			result.EmbeddedRules.Add(m_room.SetDedicatedAmplifier(amplifier, m_room.RoomController.ControllerDetails, false));
			// The selected details are flagged as holding a dedicated amplifier.
			m_driverControllerSelected.ContainsDedicatedAmplifier = true;
		}

		private void ConfigureDriver(int sourceBoxes, int roomBoxes)
		{
			m_driverControllerSelected.SourceBoxes = sourceBoxes;
			// With 4 sockets per source box and 2 boxes there are 8 ports. Existing ports numbered
			// 1 to 8 are kept and loop ends at the last kept number, so only the missing higher
			// numbers are added.
			m_driverControllerSelected.NumberOfControllerPorts = m_driverControllerSelected.SourceBoxes * m_driverControllerSelected.SocketsPerSourceBox;
			
			TControllerPortList controllerPortList = new TControllerPortList();
			int loop = 0;
			foreach (TControllerPort port in m_driverControllerSelected.ControllerPorts)
			{
				if (port.PortNumber <= m_driverControllerSelected.NumberOfControllerPorts)
				{
					controllerPortList.Add(port);
					loop = port.PortNumber;
				}
			}

			// Numbering resumes after the last kept port: with ports 1 to 4 kept and 8 needed,
			// ports 5 to 8 are created empty.
			loop++;
			for (; loop <= m_driverControllerSelected.NumberOfControllerPorts; loop++)
			{
				TControllerPort port = new TControllerPort(null, loop, "", true, new ArrayList());
				controllerPortList.Add(port);
			}

			m_driverControllerSelected.ControllerPorts = controllerPortList;

			m_driverControllerSelected.RoomBoxes = roomBoxes;
			TControllerRoomSocketList roomSocketsList = new TControllerRoomSocketList();
			
			// All existing sockets are kept. loop goes up by one each time a socket's box differs
			// from it, so sockets grouped as boxes 1, 1, 2, 2 leave loop at 2.
			loop = 1;
			foreach (TControllerRoomSocket roomSocket in m_driverControllerSelected.RoomSocketsList)
			{
				if (roomSocket.RoomBoxNumber != loop)
				{
					loop++;
				}
				roomSocketsList.Add(roomSocket);
			}
			// Boxes after the last counted one are filled with full sets of sockets: with loop at
			// 3 and RoomBoxes 4, boxes 3 and 4 each get SocketsPerRoomBox sockets.
			loop++;

			for (; loop <= m_driverControllerSelected.RoomBoxes; loop++)
			{
				for (int socketNumber = 1; socketNumber <= m_driverControllerSelected.SocketsPerRoomBox; socketNumber++)
				{
					TControllerRoomSocket roomSocket = new TControllerRoomSocket();
					roomSocket.RoomBoxNumber = loop;
					roomSocket.RoomSocketNumber = socketNumber;
					roomSocket.Enabled = true;;
					roomSocketsList.Add(roomSocket);
				}
			}
			m_driverControllerSelected.RoomSocketsList = roomSocketsList;
		}

		private string ValidateName(string rawName)
		{
			string name = rawName;
			string validName = string.Empty;

			// A name that fails the rule keeps only ASCII letters, digits and spaces. "Kid's-Room"
			// becomes "KidsRoom", while an empty result or one longer than 8, such as "Living
			// Room", becomes "ROOM" plus the current room count.
			if (!TInstallationDefinitionRulesController.Instance.RoomNameValid(rawName).Pass)
			{
				foreach (char letter in rawName.ToCharArray())
				{
					if ((('A' <= letter) && (letter <= 'Z'))
						|| (('a' <= letter) && (letter <= 'z'))
						|| (('0' <= letter) && (letter <= '9'))
						|| (' ' == letter))
					{
						validName += letter.ToString();
					}
				}

				if ((validName.Length == 0) || (validName.Length > 8))
				{
					name = "ROOM" + m_installationDefinition.RoomList.Count.ToString();
				}
				else
				{
					name = validName;
				}
			}
			return name;
		}

        private void CreateMainRoomSourcesView()
        {   
            // add source codes to main room
            foreach (TRoomDefFileParser.SourceDef current in TRoomDefFileParser.Instance.MainRoomSourceView)
            {
                // The product name is the upper-cased user name, and the image path is built from
                // the model name.
                TProductDetails sourceProduct = new TProductDetails((current.UserName).ToUpper(), TProductDetails.ItemTypes.Source, "Images\\" + current.ModelName + ".bmp");
                TSourceDetails deviceDetails = new TSourceDetails();
                // CREATE SOURCE DEVICE  
                deviceDetails.SourceName = current.UserName;
                deviceDetails.SourceModel = current.ModelName;
                deviceDetails.SourceType = current.DeviceType;
                // All mode flags are cleared first, then a flag is set for each parsed mode whose
                // name appears in ModesList; names not in the list are ignored.
                for (int i = 0; i < deviceDetails.ModeCheckList.Count; i++)
                {
                    deviceDetails.ModeCheckList[i] = false;
                }
                foreach (string currentMode in current.Modes)
                {
                    for (int i = 0; i < deviceDetails.ModesList.Count; i++)
                    {
                        string name = (string)deviceDetails.ModesList[i];
                        if (currentMode == name)
                        {
                            deviceDetails.ModeCheckList[i] = true;
                            break;
                        }
                    }
                }
                TSourceDevice SourceDevice = TSourceFactory.Instance.CreateSource(deviceDetails, sourceProduct);            
                
            m_room.MainRoomSourceList.Add(SourceDevice);        
        }
        }
		#endregion		
		
		#region Local Classes

		/// <summary>
		/// Orders sockets by room box number, then by socket number within a box. Box 2 socket 1
		/// against box 1 socket 4 gives 2 - 1 = 1, so box 1 comes first.
		/// </summary>
		private class TSocketComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				TControllerRoomSocket socket1 = (TControllerRoomSocket)x;
				TControllerRoomSocket socket2 = (TControllerRoomSocket)y;

				int result;

				if (socket1.RoomBoxNumber == socket2.RoomBoxNumber)
				{
					result = socket1.RoomSocketNumber - socket2.RoomSocketNumber;
				}
				else
				{
					result = socket1.RoomBoxNumber - socket2.RoomBoxNumber;
				}
				return result;
			}
		}

		/// <summary>
		/// Orders products by ProductName using string.CompareTo, which is culture-sensitive.
		/// </summary>
		private class TControllerCompare : IComparer
		{
			public int Compare(object x, object y)
			{
				TProductDetails controller1 = (TProductDetails)x;
				TProductDetails controller2 = (TProductDetails)y;
				return controller1.ProductName.CompareTo(controller2.ProductName);
			}
		}
		
		/// <summary>
		/// Combo item that shows a product's name with its cached image and keeps the product
		/// details for lookup by the form's handlers.
		/// </summary>
		class TImageComboBoxItemWithProductDetails : TImageComboBox.TImageComboBoxItem
		{
			public TProductDetails ProductDetails;

			public TImageComboBoxItemWithProductDetails(TProductDetails productDetails)
				: base(productDetails.ProductName, TImageCache.Instance.GetImage(productDetails.ImageName))
			{
				ProductDetails = productDetails;
			}
		}


		#endregion Local Classes
	}
}
