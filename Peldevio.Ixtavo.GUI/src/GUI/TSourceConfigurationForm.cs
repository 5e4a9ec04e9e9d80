/*
 * Lets the user configure one audio source in a room: which controller input and
 * dedicated-amplifier input it uses, its name, which mode controls it offers, the default-controls
 * choice, its country and, for third-party sources, which IR device outputs drive it. One
 * constructor adds a new source from product details; the other edits an existing device or, when
 * remote, configures a main-room source from another room. ConstructDialog builds the variable
 * controls, and the event handlers write the user's choices into the working m_sourceDetails and
 * the selected-output fields while ProcessOkButton decides whether OK is allowed. OnFormClosing
 * commits everything on OK: it takes an edited device out of the room, unplugs sources that the
 * chosen ports displace, validates and adds the device, and for the main room copies the result
 * into every other room's main-room source list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;

using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.Ixtavo.Uploader;
using System.Text;

namespace Peldevio.Ixtavo.GUI
{
    public sealed class TSourceConfigurationForm : TDynamicControlsForm
    {
        #region Designer Controls

        private Label m_inputNumberLabel;
        private System.ComponentModel.Container components = null;
        private Label m_sourceNameLabel;
        private GroupBox m_controlsGroup;
        private GroupBox m_defaultControlsGroup;
        private ComboBox m_inputNumberCombo;
        private TextBox m_sourceNameTextBox;
        private RadioButton m_mostUsedRadioBtn;
        private RadioButton m_lastUsedRadioBtn;
        private Button m_OkBtn;
        private Button m_cancelBtn;
		private Label m_messageLabel;

        #endregion

        #region Local Variables
        // This is the room that the source is to be added to.
        private bool m_Ixtavo1Mode = false;
        /// <summary>
        /// Room whose controller ports are offered and which receives the source; in remote mode
        /// the port lists come from the installation's main room instead.
        /// </summary>
        private TRoom m_room;
        // This is the product details for the source the user has selected.
        private TProductDetails m_productDetails;
        // The source details for the source to be added to the room.
        private TSourceDetails m_sourceDetails;
        // This is the installation that the room is part of.
        private TInstallationDefinition m_installation;
        /// <summary>
        /// Null when adding a new source, otherwise the device being edited or configured remotely;
        /// OnFormClosing uses null to choose the plain add path.
        /// </summary>
        private TSourceDevice m_sourceDevice;
        private Label m_CountryLabel;
        private ComboBox m_CountryComboBox;
        private ComboBox m_dedicatedAmplifierInputNumberComboBox;
        private Label m_dedicatedAmplifierLabel;
        private TabControl m_deviceOutputTab;
        private Button m_pollButton;
        private Button m_addDeviceButton;
        // Set to true if we are editing an existing controller.
        private bool m_Editing = false;
        /// <summary>
        /// Ids of IR devices that already have an output tab, used by AddDeviceId to ignore
        /// duplicates; it is created only in ConstructDialog for third-party sources, where the
        /// poll and add buttons become visible.
        /// </summary>
        private ArrayList m_irDevicesIds;
        /// <summary>
        /// Device id for the next tab page, set by AddDeviceId just before AddTabPage runs, because
        /// AddTabPage is invoked as an argument-less MethodInvoker.
        /// </summary>
        private string m_pageToAdd;
        /// <summary>
        /// Outputs to pre-check on the next tab page, handed to ProcessTabPage by way of this field
        /// for the same reason as m_pageToAdd.
        /// </summary>
        private string m_checkedOutputs;
        /// <summary>
        /// Text of the tab (the device id) whose outputs are currently checked; checking outputs on
        /// another tab replaces it, so only one device is selected at a time.
        /// </summary>
        private string m_selectedOutputDevice;
        /// <summary>
        /// Checked output box texts joined without separators while the form is open, for example
        /// "13"; FormatFlasherOutputs turns it into a comma list at close.
        /// </summary>
        private string m_selectedFlasherOutputs;
        private Hashtable m_irDeviceOutputInfo; // Will be a hashtable of TDeviceOutputInfo indexed by device id.
        /// <summary>
        /// Result of the last name check in m_sourceNameTextBox_TextChanged, read by
        /// ProcessOkButton.
        /// </summary>
        private bool m_sourceNameValid;
        /// <summary>
        /// True when configuring a main-room source from another room; ports come from the main
        /// room and the room itself is not changed on close.
        /// </summary>
        private bool m_RemoteControl = false;
        private TSourceDevice m_mainRoomSource = null; // This will not be null if we are configuring a source remotely.
        /// <summary>
        /// Created only when SourceModel is "KIVOR"; OnFormClosing reads it under the same test, so
        /// it stays null for all other sources.
        /// </summary>
        private TIPAddressTextBox m_IPAddressTextBox;
        /// <summary>
        /// Holds the numbers 1 to 16 for the KIVOR model; null for all other sources.
        /// </summary>
        private ComboBox m_SourceOutputComboBox;
        /// <summary>
        /// Passed to ValidateProspectiveThirdPartySource when an edited third-party source is
        /// validated on close.
        /// </summary>
        private bool m_moveOperation;
        #endregion

        public bool MoveOperation
        {
            get
            {
                return m_moveOperation;
            }
            set
            {
                // Only a true value while editing is stored; false, or any value when not editing,
                // is ignored, so once set the flag stays set for the life of the form.
                if (value && m_Editing)
                {
                    m_moveOperation = value;
                }
            }
        }

        /// <summary>
        /// Add path: the details come fresh from the source factory for the chosen product, and no
        /// device exists yet, so m_sourceDevice stays null until OnFormClosing adds one.
        /// </summary>
        public TSourceConfigurationForm(TRoom room, TProductDetails productDetails, TInstallationDefinition installation, bool ixtavo1)
            : base(TDynamicControlsForm.LayoutType.MultiColumnWithScroll)
		{
			InitializeComponent();

			m_room				= room;
			m_productDetails	= productDetails;
			m_installation		= installation;
			m_sourceDevice		= null;
			m_Editing			= false;
            m_RemoteControl     = false;
            m_mainRoomSource    = null;
            m_Ixtavo1Mode     = ixtavo1;

			TSourceFactory ttranslator		= TSourceFactory.Instance;
			// Get the source details for the source the user wants to add.
            m_sourceDetails = ttranslator.LoadSourceDetails(m_productDetails);
			
			// A null result from the factory stops construction, so every other method can assume
			// m_sourceDetails is set.
			if (m_sourceDetails == null)
				throw new Exception("Unable to retrieve source details for source " + m_productDetails.ProductName);

			ConstructDialog();
			// Index 0 always exists, because AddControllerPorts appends "Unplugged" after the free
			// ports; with no free port the default is "Unplugged".
			m_inputNumberCombo.SelectedIndex = 0;
            // The amplifier combo is empty when there is no dedicated amplifier, and setting index
            // 0 on an empty combo would throw.
            if (m_dedicatedAmplifierInputNumberComboBox.Items.Count > 0)
            {
                m_dedicatedAmplifierInputNumberComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Edit or remote path: bRemote picks between configuring a main-room source from another
        /// room and editing a device already in m_room.
        /// </summary>
        public TSourceConfigurationForm(TRoom room, TSourceDevice sourceDevice, TInstallationDefinition installation, bool bRemote, bool ixtavo1)
            : base(TDynamicControlsForm.LayoutType.MultiColumnWithScroll)
        {
            InitializeComponent();
            this.m_RemoteControl = bRemote;
            m_room = room;
            m_productDetails = sourceDevice.ProductDetails;
            m_installation = installation;
            m_sourceDevice = sourceDevice;
            m_Ixtavo1Mode = ixtavo1;

            // Remote path: m_Editing stays false and the details are taken from the main-room
            // copy, so port choices are read from, and shown for, the main room.
            if (m_RemoteControl)
            {
                this.m_RemoteControl = true;
                m_Editing = false;
                m_sourceDetails = GetSourceDetails(sourceDevice);
                ConstructDialog();

                this.m_sourceNameTextBox.Text = m_sourceDetails.SourceName;

                // The port is found by matching the main-room source name rather than the device
                // object; if no port matches, the combo keeps no selection and OnFormClosing
                // treats it as no port.
                foreach (TControllerPort port in this.m_installation.GetMainRoom().RoomController.ControllerDetails.ControllerPorts)             
                {
                    if (port.Source != null && port.Source.SourceDetails.SourceName == m_sourceDevice.SourceDetails.MainRoomSourceName)
                    {
                        m_inputNumberCombo.SelectedItem = port;
                        break;
                    }
                }

                // Items exist only when the main room has a dedicated amplifier, which protects
                // the DedicatedAmplifier access in the loop below.
                if (m_dedicatedAmplifierInputNumberComboBox.Items.Count > 0)
                {
                    foreach (TControllerPort port in this.m_installation.GetMainRoom().RoomController.ControllerDetails.DedicatedAmplifier.ControllerDetails.ControllerPorts)
                    {
                        if (port.Source != null && port.Source.SourceDetails.SourceName == m_sourceDevice.SourceDetails.MainRoomSourceName)
                        {
                            m_dedicatedAmplifierInputNumberComboBox.SelectedItem = port;
                            break;
                        }
                    }
                }
                // These are disabled after ConstructDialog, which set Enabled from IsEmbedded, so
                // a remote source's ports are always read-only here.
                m_inputNumberCombo.Enabled = false;
                this.m_dedicatedAmplifierInputNumberComboBox.Enabled = false;
                return;
            }

            m_Editing = true;

            // The dialog works on a clone, so the live device is untouched until OK; OnFormClosing
            // later compares the device's own details with this clone in SourceModified.
            m_sourceDetails = sourceDevice.SourceDetails.Clone();

            ConstructDialog();

            m_sourceNameTextBox.Text = m_sourceDetails.SourceName;
            // Defaults to the last item, "Unplugged", and is overridden only if a port holds this
            // exact device object.
            m_inputNumberCombo.SelectedIndex = m_inputNumberCombo.Items.Count - 1;

            foreach (TControllerPort port in m_room.RoomController.ControllerDetails.ControllerPorts)
            {
                if (port.Source == m_sourceDevice)
                {
                    m_inputNumberCombo.SelectedItem = port;
                    break;
                }
            }
            if (m_dedicatedAmplifierInputNumberComboBox.Items.Count > 0)
            {
                // Same default of "Unplugged" for the dedicated amplifier, replaced when an
                // amplifier port holds this device.
                m_dedicatedAmplifierInputNumberComboBox.SelectedIndex = m_dedicatedAmplifierInputNumberComboBox.Items.Count - 1;
                foreach (TControllerPort port in m_room.RoomController.ControllerDetails.DedicatedAmplifier.ControllerDetails.ControllerPorts)
                {
                    if (port.Source == m_sourceDevice)
                    {
                        m_dedicatedAmplifierInputNumberComboBox.SelectedItem = port;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the details object held in m_room's main-room source list whose SourceName
        /// matches the device, as it stands without Clone; when no entry matches it falls back to a
        /// clone of the device's own details.
        /// </summary>
        private TSourceDetails GetSourceDetails(TSourceDevice device)
        {
            // Default to getting the sourceDetails of device,
            // we only want the IR data from the main room.
            TSourceDetails source = device.SourceDetails.Clone();
            for (int x = 0; x < m_room.MainRoomSourceList.Count; x++)
            {
                TSourceDetails details = m_room.MainRoomSourceList[x].SourceDetails;
                if (details.SourceName == device.SourceDetails.SourceName)
                {
                    source = details;
                    break;
                }
            }
            return source;
        }

        /// <summary>
        /// In remote mode OnFormClosing sets this to the configured device, so callers can read the
        /// updated main-room source after the dialog closes.
        /// </summary>
        public TSourceDevice MainRoomSource
        {
            get
            {
                return this.m_mainRoomSource;
            }
            set
            {
                m_mainRoomSource = value;
            }
        }

        /// <summary>
        /// Constructs the source configuration dialog.
        /// </summary>
		private void ConstructDialog()
		{
            // Builds the variable part of the dialog; the order matters because the mode controls
            // are placed relative to AttachControl, and the port lists must exist before the
            // country, enablement and third-party setup that follows.
            this.Text = "Configure " + m_sourceDetails.SourceModel;
			Rectangle controlsRectangle = new Rectangle(m_controlsGroup.DisplayRectangle.Left, m_controlsGroup.DisplayRectangle.Top,
				m_controlsGroup.DisplayRectangle.Width, m_controlsGroup.DisplayRectangle.Height);

			// Must be set before CreateSourceModeControls, which hides this group and places the
			// KIVOR panels relative to its location.
			AttachControl = m_controlsGroup;

			ControlDrawArea = controlsRectangle;
			ControlDrawAreaAnchor = m_controlsGroup.Anchor;

            CreateSourceModeControls();
            AddControllerPorts();
            SetDefaultMode();
            SetupCountries();
            // Embedded sources keep whatever port the constructor selects; the user cannot change
            // it.
            m_inputNumberCombo.Enabled = !m_sourceDetails.IsEmbedded;
            m_dedicatedAmplifierInputNumberComboBox.Enabled = !m_sourceDetails.IsEmbedded;
            // Remote third-party source: the buttons are shown but disabled and the existing
            // device tab is loaded read-only; OK is not disabled on this path.
            if (m_RemoteControl && m_sourceDetails.ThirdPartyProductDefinition != null)
            {
                m_pollButton.Visible = true;
                m_addDeviceButton.Visible = true;
                m_pollButton.Enabled = false;
                m_addDeviceButton.Enabled = false;
                m_irDevicesIds = new ArrayList();
                // The cast assumes that a source with a third-party product definition is always a
                // TThirdPartySourceDevice; any other device type throws InvalidCastException here.
                TThirdPartySourceDevice tp = (TThirdPartySourceDevice)m_sourceDevice;
                if (tp.IrTranslatorId != null && tp.IrTranslatorId.Length > 0)
                {
                    AddDeviceId(tp.IrTranslatorId, tp.FlasherIds);
                    m_selectedOutputDevice = tp.IrTranslatorId;
                    m_selectedFlasherOutputs = tp.FlasherIds;
                }
                this.m_deviceOutputTab.Enabled = false;
            }
            else
            {
                // OK stays off until ProcessOkButton enables it, which first happens when the name
                // text changes, for example when the edit constructor fills in the current name.
                m_OkBtn.Enabled = false;  // dont enable OK until correct number of devices selected.)
                if (m_sourceDetails.ThirdPartyProductDefinition != null)
                {
                    m_irDevicesIds = new ArrayList();
                    m_pollButton.Visible = true;
                    m_addDeviceButton.Visible = true;
                    // The hint stays visible until AddDeviceId adds a tab and hides it.
                    ShowPollMessage();
                    // When editing, the current IR device is loaded as a tab and AddTabPage widens
                    // the form; a new source gets the widened, empty tab area straight away.
                    if (m_Editing)
                    {
                        if (m_sourceDevice != null)
                        {
                            TThirdPartySourceDevice tp = (TThirdPartySourceDevice)m_sourceDevice;
                            if (tp.IrTranslatorId != null && tp.IrTranslatorId.Length > 0)
                            {
                                AddDeviceId(tp.IrTranslatorId, tp.FlasherIds);
                                m_selectedOutputDevice = tp.IrTranslatorId;
                                m_selectedFlasherOutputs = tp.FlasherIds;
                            }
                        }
                    }
                    else
                        SetExtendedForm();
                }
                else
                {
                    // No third party output for this source so shrink form down to normal size
                    this.Size = new System.Drawing.Size(336, 432);
                    // Hidden along with the smaller size, so the output tab area takes no space
                    // for ordinary sources.
                    m_deviceOutputTab.Visible = false;
                }
            }
        }

        /// <summary>
        /// Sources whose Country is Auto get no country choice; the others choose among three fixed
        /// values, and a Country outside those three leaves nothing selected.
        /// </summary>
        private void SetupCountries()
        {
            if (m_sourceDetails.Country == TSourceDetails.Countries.Auto)
            {
                m_CountryComboBox.Visible = false;
                m_CountryLabel.Visible = false;
                return;
            }
            this.m_CountryComboBox.Items.Add(TSourceDetails.Countries.Europe);
            this.m_CountryComboBox.Items.Add(TSourceDetails.Countries.USA);
            this.m_CountryComboBox.Items.Add(TSourceDetails.Countries.Japan);
            // Setting SelectedItem raises SelectedIndexChanged, which writes the same value back
            // into m_sourceDetails.
            m_CountryComboBox.SelectedItem = m_sourceDetails.Country;
        }

        /// <summary>
        /// The KIVOR model gets an IP address and source-number picker in place of the mode
        /// checkboxes; every other model gets one checkbox per mode that is in use.
        /// </summary>
        private void CreateSourceModeControls()
        {
            if (m_sourceDetails.SourceModel == "KIVOR")
            {
                this.AttachControl.Visible = false;

                Label ipAddressLabel = new Label();
                ipAddressLabel.Text = "IP Address:";
                ipAddressLabel.Width = 90;

                this.m_IPAddressTextBox = new TIPAddressTextBox();
                m_IPAddressTextBox.Location = new System.Drawing.Point(ipAddressLabel.Location.X + ipAddressLabel.Width, ipAddressLabel.Location.Y);

                // IPAddress.Parse throws FormatException if the stored address string is not a
                // valid address.
                if (m_sourceDetails.KivorIPAddress != null)
                    m_IPAddressTextBox.IPAddress = IPAddress.Parse(m_sourceDetails.KivorIPAddress);
                else
                {
                    // With no stored address, the address of another KIVOR source on the same room
                    // controller is reused, so they share one address; the built-in default
                    // applies only if no other source supplies one.
                    string addr = "";
                    foreach (TSourceDevice source in m_room.RoomController.SourceList)
                    {
                        if (source.SourceDetails.SourceModel == "KIVOR" &&
                            source.SourceDetails.KivorIPAddress != null)
                        {
                            addr = source.SourceDetails.KivorIPAddress;
                            break;
                        }
                    }
                    if (addr != "")
                        m_sourceDetails.KivorIPAddress = addr;
                    else
                        m_sourceDetails.KivorIPAddress = "192.168.0.162";
                    m_IPAddressTextBox.IPAddress = IPAddress.Parse(m_sourceDetails.KivorIPAddress);
                }

                Panel ipAddressPanel = new Panel();
                ipAddressPanel.Width = ipAddressLabel.Width + m_IPAddressTextBox.Width;
                ipAddressPanel.Height = ipAddressLabel.Height;
                ipAddressPanel.Controls.Add(ipAddressLabel);
                ipAddressPanel.Controls.Add(m_IPAddressTextBox);
                ipAddressPanel.Location = new System.Drawing.Point(this.AttachControl.Location.X + 30, this.AttachControl.Location.Y + 50);
                this.Controls.Add(ipAddressPanel);

                Label sourceOutputLabel = new Label();
                sourceOutputLabel.Text = "Kivor source:";
                sourceOutputLabel.Width = 105;

                m_SourceOutputComboBox = new ComboBox();
                m_SourceOutputComboBox.Location = new System.Drawing.Point(sourceOutputLabel.Location.X + sourceOutputLabel.Width, sourceOutputLabel.Location.Y);

                // The items are the numbers 1 to 16, so a source number n is shown at index n - 1;
                // for example 5 selects index 4, and a number above 16 would make SelectedIndex
                // throw.
                for (int i = 1; i < 17; i++)
                    m_SourceOutputComboBox.Items.Add(i);
                // Numbers below 1 are clamped to 1 and written back to the details, so the value
                // saved at close is always within 1 to 16.
                if (m_sourceDetails.KivorSourceNumber < 1)
                {
                    m_sourceDetails.KivorSourceNumber = 1;
                    m_SourceOutputComboBox.SelectedIndex = 0;
                }
                else
                    m_SourceOutputComboBox.SelectedIndex = m_sourceDetails.KivorSourceNumber - 1;

                m_SourceOutputComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

                Panel sourceOutputPanel = new Panel();
                sourceOutputPanel.Width = sourceOutputLabel.Width + m_SourceOutputComboBox.Width;
                sourceOutputPanel.Controls.Add(sourceOutputLabel);
                sourceOutputPanel.Controls.Add(m_SourceOutputComboBox);
                sourceOutputPanel.Location = new System.Drawing.Point(this.AttachControl.Location.X + 30, ipAddressPanel.Location.Y + ipAddressPanel.Height + 10);
                this.Controls.Add(sourceOutputPanel);
            }
            else
            {
                TSourceFactory ttrans = TSourceFactory.Instance;

                for (int i = 0; i < m_sourceDetails.ModesList.Count; i++)
                {
                    // For a new, local, third-party source, a mode whose check entry is false is
                    // renamed "Unused" in the working details, so it gets no checkbox; ModesList
                    // and ModeCheckList must line up index for index.
                    if ((m_Editing == false) && (m_RemoteControl == false) && (!m_sourceDetails.PeldevioSource) && (!((bool)m_sourceDetails.ModeCheckList[i])))
                    {
                        // This is a third party source that has a mode switched off so don't display it.
                        m_sourceDetails.ModesList[i] = "Unused";
                    }

                    if (m_sourceDetails.ModesList[i] != "Unused")
                    {
                        CheckBox checkBox = new CheckBox();
                        checkBox.Text = m_sourceDetails.ModesList[i];
                        // The box starts from the stored setting for that mode name; later clicks
                        // reach Control_Click, which switches the mode by the same text.
                        checkBox.Checked = m_sourceDetails.GetModeSetting(checkBox.Text);
                        checkBox.CheckAlign = ContentAlignment.MiddleLeft;
                        checkBox.TextAlign = ContentAlignment.MiddleLeft;
                        // Add the height of the text to allow more room.
                        checkBox.Height += 4;
                        checkBox.Width += 10;

                        // AddControl places the box in the controls area set up by
                        // ConstructDialog.
                        this.AddControl(checkBox);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the controller ports that a specific type of source has been plugged into for the installation.
        /// </summary>        
        private void AddControllerPorts()
        {
            // Fills the input combo with free ports and the amplifier combo with amplifier ports,
            // always ending each list with "Unplugged"; remote mode reads the main room and
            // matches by source name, local mode reads m_room and matches by device object.
            TController controller;
            if (m_RemoteControl)
            {
                controller = m_installation.GetMainRoom().RoomController;

                ArrayList inputPortList = new ArrayList();
                ArrayList usedPorts = new ArrayList();

                // First pass collects port numbers already claimed through PortsUsed by plugged
                // sources; m_Editing is false in remote mode, so every plugged source's claims
                // count here.
                foreach (TControllerPort port in controller.ControllerDetails.ControllerPorts)
                {
                    if (port.Enabled && port.Source != null && port.PortsUsed != null && port.PortsUsed.Count > 0)
                    {
                        if (!this.m_Editing)
                            usedPorts.AddRange(port.PortsUsed);
                        else if (port.Source != m_sourceDevice)
                            usedPorts.AddRange(port.PortsUsed);
                    }
                }

                // Second pass offers enabled ports not claimed above that are empty or hold the
                // main-room source by name; for example, if port 1 holds a source with PortsUsed
                // {2, 3}, ports 2 and 3 are left out even when empty.
                foreach (TControllerPort port in controller.ControllerDetails.ControllerPorts)
                {
                    if (!usedPorts.Contains(port.PortNumber) && port.Enabled)
                    {
                        if (port.Source == null)
                        {
                            inputPortList.Add(port);
                        }
                        else if (port.Source.SourceDetails.SourceName == m_sourceDevice.SourceDetails.MainRoomSourceName)
                        {
                            inputPortList.Add(port);
                        }
                    }
                }

                m_inputNumberCombo.Items.AddRange(inputPortList.ToArray());
                m_inputNumberCombo.Items.Add("Unplugged");
                // The remote amplifier list applies no PortsUsed filtering, only the enabled,
                // empty-or-same-name test.
                controller = m_installation.GetMainRoom().RoomController.ControllerDetails.DedicatedAmplifier;
                if (controller != null)
                {
                    inputPortList = new ArrayList();
                    foreach (TControllerPort port in controller.ControllerDetails.ControllerPorts)
                    {
                        if (port.Enabled)
                        {
                            if (port.Source == null)
                            {
                                inputPortList.Add(port);
                            }
                            else if (port.Source.SourceDetails.SourceName == m_sourceDevice.SourceDetails.MainRoomSourceName)
                            {
                                inputPortList.Add(port);
                            }
                        }
                    }
                    m_dedicatedAmplifierInputNumberComboBox.Items.AddRange(inputPortList.ToArray());
                    m_dedicatedAmplifierInputNumberComboBox.Items.Add("Unplugged");
                }
                else
                {
                    // Hiding both controls leaves the amplifier combo empty, which later code
                    // tests with Items.Count.
                    this.m_dedicatedAmplifierInputNumberComboBox.Visible = false;
                    this.m_dedicatedAmplifierLabel.Visible = false;
                }

            }
            else
            {
                controller = m_room.RoomController;

                // Get the input numbers of the ports that have already had a controller plugged into them one by one.

                ArrayList inputPortList = new ArrayList();
                ArrayList usedPorts = new ArrayList();

                // Same claim collection as the remote path, except that while editing the device's
                // own claims are skipped so its current ports stay available.
                foreach (TControllerPort port in controller.ControllerDetails.ControllerPorts)
                {
                    if (port.Enabled && port.Source != null && port.PortsUsed != null && port.PortsUsed.Count > 0)
                    {
                        if (!this.m_Editing)
                            usedPorts.AddRange(port.PortsUsed);
                        else if (port.Source != m_sourceDevice)
                            usedPorts.AddRange(port.PortsUsed);
                    }
                }


                foreach (TControllerPort port in controller.ControllerDetails.ControllerPorts)
                {
                    if (!usedPorts.Contains(port.PortNumber)  && port.Enabled)
                    {
                        // Matching is by object, so a port holding the device being edited stays
                        // in the list and can be reselected.
                        if ((port.Source == null) || (port.Source == m_sourceDevice))
                        {
                            inputPortList.Add(port);
                        }
                    }
                }

                // This is a bit of a hack to get around the fact that the Ixtavo server sent an invalid name of PCM for Aux2 - Tuner
                //to the ixtavo client we need to keep the bad name here until we get the server fixed
                // but we want it to be displayed properly as aux2 - tuner to the user
                if(controller.ControllerDetails.ProductName== "LINE RECEIVER" || controller.ControllerDetails.ProductName == "ROOM AMP" )
                {
                    // Only ports already in the offered list are renamed; any name other than
                    // these three is left as it is.
                    for (int i = 0; i < inputPortList.Count; i++)
                    {
                        TControllerPort port = (TControllerPort)inputPortList[i];
                        switch (port.PortName)
                        {
                            case "Tuner":
                                port.PortName= "Aux 2 - Tuner";
                                break;
                            case "CD":
                                port.PortName = "Aux 3 - CD";
                                break;
                            case "Aux":
                                port.PortName = "Aux 4 - Aux";
                                break;
                            default:
                                break;
                        }
                    }
                }
                //end of hack  



                m_inputNumberCombo.Items.AddRange(inputPortList.ToArray());
                m_inputNumberCombo.Items.Add("Unplugged");
                controller = this.m_room.RoomController.ControllerDetails.DedicatedAmplifier;
                if (controller != null)
                {
                    inputPortList = new ArrayList();
                    // Collects amplifier ports that another source claims, so they can be dropped
                    // from the offered list.
                    ArrayList usedPortList = new ArrayList();
                    // Get the input numbers of the ports that have already had a controller plugged into them one by one.
                    foreach (TControllerPort port in controller.ControllerDetails.ControllerPorts)
                    {
                        if (port.Enabled)
                        {
                            if ((port.Source == null) || (port.Source == m_sourceDevice))
                            {
                                inputPortList.Add(port);
                            }
                        }
                        // Amplifier ports listed in PortsUsed of a port owned by another source
                        // are removed from the list. This is done after each port, and the used
                        // list is kept, so later ports are removed once they have been added.
                        foreach (int i in port.PortsUsed)
                        {
                            foreach (TControllerPort iPort in controller.ControllerDetails.ControllerPorts)
                            {
                                // A port is treated as claimed only when the amplifier port naming
                                // it holds a source other than the one being configured.
                                if (iPort.PortNumber == i && port.Source != null && port.Source != m_sourceDevice)
                                {
                                    usedPortList.Add(iPort);
                                }
                            }
                        }
                        // Removing an item that is not in the list does nothing; for example, if
                        // amplifier port 1 belongs to another source with PortsUsed {2}, port 2
                        // enters the used list on the first pass and is removed as soon as it is
                        // itself added.
                        foreach (TControllerPort uPort in usedPortList)
                        {
                            inputPortList.Remove(uPort);
                        }
                    }
                    m_dedicatedAmplifierInputNumberComboBox.Items.AddRange(inputPortList.ToArray());
                    m_dedicatedAmplifierInputNumberComboBox.Items.Add("Unplugged");
                }
                else
                {
                    this.m_dedicatedAmplifierInputNumberComboBox.Visible = false;
                    this.m_dedicatedAmplifierLabel.Visible = false;
                }


            }
        }

        /// <summary>
        /// Sets the default controls to be last used or most used.
        /// </summary>
        private void SetDefaultMode()
        {
            // Setting Checked raises the CheckedChanged handlers, which write IsMostUsedDefault
            // back; if both flags are false neither radio starts checked.
            m_mostUsedRadioBtn.Checked = m_sourceDetails.IsMostUsedDefault;
            m_lastUsedRadioBtn.Checked = m_sourceDetails.IsLastUsedDefault;
        }


        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_inputNumberLabel = new System.Windows.Forms.Label();
            this.m_sourceNameLabel = new System.Windows.Forms.Label();
            this.m_controlsGroup = new System.Windows.Forms.GroupBox();
            this.m_defaultControlsGroup = new System.Windows.Forms.GroupBox();
            this.m_lastUsedRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_mostUsedRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_inputNumberCombo = new System.Windows.Forms.ComboBox();
            this.m_sourceNameTextBox = new System.Windows.Forms.TextBox();
            this.m_OkBtn = new System.Windows.Forms.Button();
            this.m_cancelBtn = new System.Windows.Forms.Button();
            this.m_CountryLabel = new System.Windows.Forms.Label();
            this.m_CountryComboBox = new System.Windows.Forms.ComboBox();
            this.m_dedicatedAmplifierInputNumberComboBox = new System.Windows.Forms.ComboBox();
            this.m_dedicatedAmplifierLabel = new System.Windows.Forms.Label();
            this.m_deviceOutputTab = new System.Windows.Forms.TabControl();
            this.m_pollButton = new System.Windows.Forms.Button();
            this.m_addDeviceButton = new System.Windows.Forms.Button();
            this.m_messageLabel = new System.Windows.Forms.Label();
            this.m_defaultControlsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_inputNumberLabel
            // 
            this.m_inputNumberLabel.Location = new System.Drawing.Point(36, 8);
            this.m_inputNumberLabel.Name = "m_inputNumberLabel";
            this.m_inputNumberLabel.Size = new System.Drawing.Size(144, 40);
            this.m_inputNumberLabel.TabIndex = 0;
            this.m_inputNumberLabel.Text = "Driver/Receiver Input:";
            this.m_inputNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_sourceNameLabel
            // 
            this.m_sourceNameLabel.Location = new System.Drawing.Point(80, 80);
            this.m_sourceNameLabel.Name = "m_sourceNameLabel";
            this.m_sourceNameLabel.TabIndex = 1;
            this.m_sourceNameLabel.Text = "Source Name:";
            this.m_sourceNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_controlsGroup
            // 
            this.m_controlsGroup.Location = new System.Drawing.Point(16, 104);
            this.m_controlsGroup.Name = "m_controlsGroup";
            this.m_controlsGroup.Size = new System.Drawing.Size(288, 144);
            this.m_controlsGroup.TabIndex = 3;
            this.m_controlsGroup.TabStop = false;
            this.m_controlsGroup.Text = "Controls";
            // 
            // m_defaultControlsGroup
            // 
            this.m_defaultControlsGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.m_lastUsedRadioBtn,
            this.m_mostUsedRadioBtn});
            this.m_defaultControlsGroup.Location = new System.Drawing.Point(16, 264);
            this.m_defaultControlsGroup.Name = "m_defaultControlsGroup";
            this.m_defaultControlsGroup.Size = new System.Drawing.Size(288, 64);
            this.m_defaultControlsGroup.TabIndex = 3;
            this.m_defaultControlsGroup.TabStop = false;
            this.m_defaultControlsGroup.Text = "Default Controls";
            // 
            // m_lastUsedRadioBtn
            // 
            this.m_lastUsedRadioBtn.Location = new System.Drawing.Point(144, 24);
            this.m_lastUsedRadioBtn.Name = "m_lastUsedRadioBtn";
            this.m_lastUsedRadioBtn.Size = new System.Drawing.Size(92, 24);
            this.m_lastUsedRadioBtn.TabIndex = 1;
            this.m_lastUsedRadioBtn.Text = "Last Used";
            this.m_lastUsedRadioBtn.CheckedChanged += new System.EventHandler(this.m_lastUsedRadioBtn_CheckedChanged);
            // 
            // m_mostUsedRadioBtn
            // 
            this.m_mostUsedRadioBtn.Location = new System.Drawing.Point(32, 24);
            this.m_mostUsedRadioBtn.Name = "m_mostUsedRadioBtn";
            this.m_mostUsedRadioBtn.Size = new System.Drawing.Size(92, 24);
            this.m_mostUsedRadioBtn.TabIndex = 0;
            this.m_mostUsedRadioBtn.Text = "Most Used";
            this.m_mostUsedRadioBtn.CheckedChanged += new System.EventHandler(this.m_mostUsedRadioBtn_CheckedChanged);
            // 
            // m_inputNumberCombo
            // 
            this.m_inputNumberCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_inputNumberCombo.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_inputNumberCombo.Location = new System.Drawing.Point(184, 16);
            this.m_inputNumberCombo.Name = "m_inputNumberCombo";
            this.m_inputNumberCombo.Size = new System.Drawing.Size(128, 24);
            this.m_inputNumberCombo.TabIndex = 1;
            // 
            // m_sourceNameTextBox
            // 
            this.m_sourceNameTextBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_sourceNameTextBox.Location = new System.Drawing.Point(184, 80);
            this.m_sourceNameTextBox.Name = "m_sourceNameTextBox";
            this.m_sourceNameTextBox.Size = new System.Drawing.Size(128, 22);
            this.m_sourceNameTextBox.TabIndex = 0;
            this.m_sourceNameTextBox.Text = "";
            this.m_sourceNameTextBox.TextChanged += new System.EventHandler(this.m_sourceNameTextBox_TextChanged);
            // 
            // m_OkBtn
            // 
            this.m_OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_OkBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_OkBtn.Location = new System.Drawing.Point(184, 376);
            this.m_OkBtn.Name = "m_OkBtn";
            this.m_OkBtn.Size = new System.Drawing.Size(64, 23);
            this.m_OkBtn.TabIndex = 5;
            this.m_OkBtn.Text = "OK";
            // 
            // m_cancelBtn
            // 
            this.m_cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_cancelBtn.Location = new System.Drawing.Point(256, 376);
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_cancelBtn.Size = new System.Drawing.Size(64, 23);
            this.m_cancelBtn.TabIndex = 6;
            this.m_cancelBtn.Text = "Cancel";
            // 
            // m_CountryLabel
            // 
            this.m_CountryLabel.Location = new System.Drawing.Point(68, 336);
            this.m_CountryLabel.Name = "m_CountryLabel";
            this.m_CountryLabel.Size = new System.Drawing.Size(64, 24);
            this.m_CountryLabel.TabIndex = 9;
            this.m_CountryLabel.Text = "Country:";
            this.m_CountryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_CountryComboBox
            // 
            this.m_CountryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_CountryComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_CountryComboBox.Location = new System.Drawing.Point(140, 336);
            this.m_CountryComboBox.Name = "m_CountryComboBox";
            this.m_CountryComboBox.Size = new System.Drawing.Size(121, 24);
            this.m_CountryComboBox.TabIndex = 4;
            this.m_CountryComboBox.SelectedIndexChanged += new System.EventHandler(this.m_CountryComboBox_SelectedIndexChanged);
            // 
            // m_dedicatedAmplifierInputNumberComboBox
            // 
            this.m_dedicatedAmplifierInputNumberComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_dedicatedAmplifierInputNumberComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_dedicatedAmplifierInputNumberComboBox.Location = new System.Drawing.Point(184, 48);
            this.m_dedicatedAmplifierInputNumberComboBox.Name = "m_dedicatedAmplifierInputNumberComboBox";
            this.m_dedicatedAmplifierInputNumberComboBox.Size = new System.Drawing.Size(128, 24);
            this.m_dedicatedAmplifierInputNumberComboBox.TabIndex = 2;
            // 
            // m_dedicatedAmplifierLabel
            // 
            this.m_dedicatedAmplifierLabel.Location = new System.Drawing.Point(4, 40);
            this.m_dedicatedAmplifierLabel.Name = "m_dedicatedAmplifierLabel";
            this.m_dedicatedAmplifierLabel.Size = new System.Drawing.Size(176, 40);
            this.m_dedicatedAmplifierLabel.TabIndex = 12;
            this.m_dedicatedAmplifierLabel.Text = "Dedicated Amplifier Input:";
            this.m_dedicatedAmplifierLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_deviceOutputTab
            // 
            this.m_deviceOutputTab.Location = new System.Drawing.Point(16, 368);
            this.m_deviceOutputTab.Name = "m_deviceOutputTab";
            this.m_deviceOutputTab.SelectedIndex = 0;
            this.m_deviceOutputTab.Size = new System.Drawing.Size(296, 72);
            this.m_deviceOutputTab.TabIndex = 13;
            // 
            // m_pollButton
            // 
            this.m_pollButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_pollButton.Location = new System.Drawing.Point(8, 376);
            this.m_pollButton.Name = "m_pollButton";
            this.m_pollButton.TabIndex = 14;
            this.m_pollButton.Text = "&Poll";
            this.m_pollButton.Visible = false;
            this.m_pollButton.Click += new System.EventHandler(this.m_pollButton_Click);
            // 
            // m_addDeviceButton
            // 
            this.m_addDeviceButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_addDeviceButton.Location = new System.Drawing.Point(88, 376);
            this.m_addDeviceButton.Name = "m_addDeviceButton";
            this.m_addDeviceButton.TabIndex = 15;
            this.m_addDeviceButton.Text = "&Add Device";
            this.m_addDeviceButton.Visible = false;
            this.m_addDeviceButton.Click += new System.EventHandler(this.m_addDeviceButton_Click);
            // 
            // m_messageLabel
            // 
            this.m_messageLabel.Location = new System.Drawing.Point(32, 376);
            this.m_messageLabel.Name = "m_messageLabel";
            this.m_messageLabel.Size = new System.Drawing.Size(256, 56);
            this.m_messageLabel.TabIndex = 16;
            this.m_messageLabel.Text = "Select one or more IR device outputs by pressing the &Poll and/or &Add Device butt" +
                "on";
            this.m_messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.m_messageLabel.Visible = false;
            // 
            // TSourceConfigurationForm
            // 
            this.AcceptButton = this.m_OkBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
            this.CancelButton = this.m_cancelBtn;
            this.ClientSize = new System.Drawing.Size(328, 495);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.m_messageLabel,
            this.m_addDeviceButton,
            this.m_pollButton,
            this.m_dedicatedAmplifierLabel,
            this.m_dedicatedAmplifierInputNumberComboBox,
            this.m_CountryComboBox,
            this.m_CountryLabel,
            this.m_cancelBtn,
            this.m_OkBtn,
            this.m_sourceNameTextBox,
            this.m_inputNumberCombo,
            this.m_defaultControlsGroup,
            this.m_controlsGroup,
            this.m_sourceNameLabel,
            this.m_inputNumberLabel,
            this.m_deviceOutputTab});
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TSourceConfigurationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TSourceConfigurationForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnFormClosing);
            this.m_defaultControlsGroup.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
        #endregion

        #region Local Event Handlers

        // Changes the source details for the source appropriately.
        protected override void Control_Click(object sender, System.EventArgs e)
		{
			// Every control added through AddControl here is a mode CheckBox whose text is the
			// mode name, so the cast holds and the text keys SetModeOn and SetModeOff.
			CheckBox checkbox = (CheckBox) sender;

			if (checkbox.Checked)
				m_sourceDetails.SetModeOn(checkbox.Text);
			else
				m_sourceDetails.SetModeOff(checkbox.Text);
		}

		/// <summary>
		/// Checking Most Used stores true; the radio being unchecked because Last Used was picked
		/// stores false.
		/// </summary>
		private void m_mostUsedRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_mostUsedRadioBtn.Checked)			
                SetMostUsed(true);			
			else			
                SetMostUsed(false);			
		}

		/// <summary>
		/// Both radios write the same IsMostUsedDefault flag, so whichever one changes, the stored
		/// value ends up matching the Most Used radio.
		/// </summary>
		private void m_lastUsedRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_lastUsedRadioBtn.Checked)            
                m_sourceDetails.IsMostUsedDefault = false;			
			else            
                m_sourceDetails.IsMostUsedDefault = true;		
		}

        private void SetMostUsed(bool isMostUsed)
        {
            m_sourceDetails.IsMostUsedDefault = isMostUsed;
        }

        //Changes the source details for the source appropriately.
		private void m_sourceNameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Names are capped at 8 characters; assigning Text raises this handler again, and the
			// nested call sees at most 8 characters and validates before the outer call carries
			// on.
			if (m_sourceNameTextBox.Text.Length > 8)
			{
				int cursor = m_sourceNameTextBox.SelectionStart;

				m_sourceNameTextBox.Text = m_sourceNameTextBox.Text.Substring(0,8);

				// Restores the caret, for example typing a 9th character at the end gives cursor 9
				// on 8 characters of text; any exception from SelectionStart is swallowed, keeping
				// the truncated text.
				try
				{
					m_sourceNameTextBox.SelectionStart = cursor;
				}
				catch (Exception)
				{}
			}
            // Remote configuration skips the room name rules, so any name of at most 8 characters
            // is accepted.
            if (this.m_RemoteControl)
                m_sourceNameValid = true;
            else
            {
                // m_sourceDevice is null when adding, and the edited device when editing, is
                // passed together with the room and new name to the name rule.
                TRuleResult ruleResult = TRoomRulesController.Instance.IsSourceNameValid(m_room, m_sourceNameTextBox.Text, m_sourceDevice);
                m_sourceNameValid = !ruleResult.Fail;
            }
            ProcessOkButton();
		}

        private void ProcessOkButton()
        {
            // Starting disabled means OK stays off unless one of the conditions below holds.
            m_OkBtn.Enabled = false;
            // OK needs a valid name in every case. A third-party source also needs at least one
            // flasher output. Peldevio sources, and any source in Ixtavo1 mode, need only the
            // name.
            if (m_sourceNameValid && !m_sourceDetails.PeldevioSource &&
                m_selectedFlasherOutputs != null && m_selectedFlasherOutputs.Length > 0)
                m_OkBtn.Enabled = true;
            else if (m_sourceNameValid && (m_sourceDetails.PeldevioSource || m_Ixtavo1Mode))
                m_OkBtn.Enabled = true;
        }

		/// <summary>
		/// When the form is closed, update all the relevant objects with the new source configuration.
		/// </summary>		
		private void OnFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            // Commits the dialog on OK and cancels the close, keeping the dialog open, when the
            // room rules refuse the change; Cancel leaves everything untouched because only the
            // cloned details were edited.
            TSourceDetails originalSourceDetails=null; 
            // Set only once the edited device is out of the room, so a refused edit can put it back.
            int[] originalPorts = null;
            string originalIrTranslatorId = null;
            string originalFlasherIds = null;
			
            if (this.DialogResult == DialogResult.OK) 
            {
                // Editing removes the old device from the room first, so that validation and
                // AddSource see its ports and IR outputs as free.
                if (m_Editing)
                {
                    try
                    {
                        originalSourceDetails = m_sourceDevice.SourceDetails;
                        // Negative port results are clamped to 0, the same number used below for
                        // "Unplugged", so a restore can pass them straight back to AddSource.
                        int[] ports = new int[] {Math.Max(m_room.GetPortNumber(m_sourceDevice), 0), Math.Max(m_room.GetDedicatedAmplifierPortNumber(m_sourceDevice), 0)};
                        if (m_sourceDevice is TThirdPartySourceDevice)
                        {
                            originalIrTranslatorId = ((TThirdPartySourceDevice)m_sourceDevice).IrTranslatorId;
                            originalFlasherIds = ((TThirdPartySourceDevice)m_sourceDevice).FlasherIds;
                        }
                        // If any step up to here throws, the exception is swallowed and
                        // originalPorts stays null, so a later refusal does not try to put the
                        // device back.
                        m_room.DeleteSource(m_sourceDevice);                        
                        originalPorts = ports;
                    }
                    catch (Exception) 
                    {
                        
                    }
                }
                
                if (m_sourceDetails.SourceModel == "KIVOR")
                {
                    // The KIVOR values are read from the panel controls only now; until then they
                    // are not written back to the details.
                    m_sourceDetails.KivorIPAddress = this.m_IPAddressTextBox.IPAddress.ToString();
                    m_sourceDetails.KivorSourceNumber = (int)this.m_SourceOutputComboBox.SelectedItem;
                }

                m_sourceDetails.SourceName = m_sourceNameTextBox.Text;

			    // Get the controller number of the selected port.
			    int controllerNum = 0;
			    // Holds the amplifier port number, 0 meaning no amplifier input.
			    int controllerNum2 = 0;
                ArrayList portsUsed = new ArrayList();
			    if (m_inputNumberCombo.SelectedItem != null) 
			    {
				    // The "Unplugged" entry is a string, not a port, and gives port number 0.
				    if (m_inputNumberCombo.SelectedItem is TControllerPort)
				    {
					    controllerNum = ((TControllerPort) m_inputNumberCombo.SelectedItem).PortNumber;
					    if (((TControllerPort)m_inputNumberCombo.SelectedItem).PortsUsed != null 
                            && ((TControllerPort)m_inputNumberCombo.SelectedItem).PortsUsed.Count>0)
					    {
						    portsUsed.AddRange(((TControllerPort)m_inputNumberCombo.SelectedItem).PortsUsed);
					    }
				    }
				    else 
					    controllerNum = 0;
			    }
                // Sources sitting on ports the chosen input claims are unplugged; for example,
                // choosing port 1 with PortsUsed {2, 3} unplugs whatever is on ports 2 and 3.
                if (portsUsed.Count > 0)
                {
                    foreach (TControllerPort port in m_room.RoomController.ControllerDetails.ControllerPorts)
                    {
                        if (port.Source != null && portsUsed.Contains(port.PortNumber))
                        {
                            m_room.UnPlugSource(port.Source);
                        }
                    }

                }
			    if (m_dedicatedAmplifierInputNumberComboBox.SelectedItem != null) 
			    {
                    // Casting the "Unplugged" string throws, and the catch turns that into port 0.
                    try
                    {
                        controllerNum2 = ((TControllerPort)m_dedicatedAmplifierInputNumberComboBox.SelectedItem).PortNumber;
                    }
                    catch (Exception)
                    {
                        controllerNum2 = 0;
                    }				    
			    }

                // The amplifier checked here is always the main room's dedicated amplifier,
                // whichever room is being configured; a main room being placed from the room
                // library is not in the installation yet.
                TController dedAmplifier = (m_room.IsMainRoom ? m_room : m_installation.GetMainRoom()).RoomController.ControllerDetails.DedicatedAmplifier;
                ArrayList removedports = new ArrayList();
                if (dedAmplifier != null)
                {
                    // For each amplifier port whose PortsUsed names a port of m_room's controller,
                    // that number is collected when the amplifier port is occupied or is the
                    // amplifier port just chosen.
                    foreach (TControllerPort port in dedAmplifier.ControllerDetails.ControllerPorts)
                    {
                        foreach (int i in port.PortsUsed)
                        {
                            foreach (TControllerPort rPort in m_room.RoomController.ControllerDetails.ControllerPorts)
                            {
                                if (rPort.PortNumber == i)
                                {
                                    if (port.Source != null || controllerNum2 == port.PortNumber)
                                    {
                                        removedports.Add(rPort.PortNumber);
                                    }
                                }
                            }
                        }
                    }
                    // Occupied amplifier ports whose own numbers are among the collected numbers
                    // then have their sources unplugged.
                    if (removedports.Count > 0)
                    {
                        foreach (TControllerPort removePort in dedAmplifier.ControllerDetails.ControllerPorts)
                        {
                            if (removePort.Source != null && removedports.Contains(removePort.PortNumber))
                            {
                                dedAmplifier.UnplugSource(removePort.Source);
                            }
                        }
                    }

                }
                // Formatting happens after the last possible change to the outputs and before
                // either AddSource call, which receives the comma list.
                FormatFlasherOutputs();
			    // Adding a new source: AddSource creates the device; a refusal is shown to the
			    // user and the close is cancelled so the choices can be changed.
			    if (m_sourceDevice == null)
			    {
                    m_room.CurrentInstallation = m_installation;
                    TRuleResult ruleResult = m_room.AddSource(m_sourceDevice, this.m_sourceDetails, m_productDetails, controllerNum, controllerNum2, m_selectedOutputDevice,m_selectedFlasherOutputs);
                    if (ruleResult.Fail)
                    {
                        TRuleResultForm.Display(this, "Cannot Add Source to Room", ruleResult);
                        e.Cancel = true;
                        return;
                    }
                    
			    }
			    else 
			    {
                    // Remote mode changes nothing in the room; it copies the new name, ports, mode
                    // checks and defaults onto the main-room device, storing the ports as the
                    // selected item's text.
                    if (this.m_RemoteControl)
                    {
                        m_mainRoomSource = m_sourceDevice;
                        m_mainRoomSource.SourceDetails.SourceName = m_sourceDetails.SourceName;
                        if (m_inputNumberCombo.SelectedItem != null)
                            m_mainRoomSource.SourceDetails.MainRoomSourcePortNumber = m_inputNumberCombo.SelectedItem.ToString();
                        m_mainRoomSource.SourceDetails.ModeCheckList = m_sourceDetails.ModeCheckList;
                        m_mainRoomSource.SourceDetails.IsMostUsedDefault = m_sourceDetails.IsMostUsedDefault;
                        m_mainRoomSource.SourceDetails.IsLastUsedDefault = m_sourceDetails.IsLastUsedDefault;
                        if (this.m_dedicatedAmplifierInputNumberComboBox.Visible && m_dedicatedAmplifierInputNumberComboBox.SelectedItem != null)
                            m_mainRoomSource.SourceDetails.MainRoomSourceDedAmpInput = m_dedicatedAmplifierInputNumberComboBox.SelectedItem.ToString();
                    }
                    else
                    {
                        // Create a dummy source device so that we can validate whether its possible to create it.
                        TSourceDevice testSource = TSourceFactory.Instance.CreateSource(m_sourceDetails, m_productDetails);

                        m_room.CurrentInstallation = m_installation;

                        TRuleResult ruleResult = null;
                        if(testSource is TThirdPartySourceDevice && ((TThirdPartySourceDevice)testSource).ThirdPartyProductDef != null)
                        {
                            TThirdPartySourceDevice test = (TThirdPartySourceDevice)testSource;
                            test.FlasherIds = this.m_selectedFlasherOutputs;
                            test.IrTranslatorId = this.m_selectedOutputDevice;
                            ruleResult = TRoomRulesController.Instance.ValidateProspectiveThirdPartySource(m_room, test, m_moveOperation);
                        }
                        else
                            ruleResult = TRoomRulesController.Instance.ValidateProspectiveSource(m_room, testSource);

                        // Only a passing validation reaches AddSource; a failure from either step
                        // lands in the check below.
                        if (ruleResult.Pass)
                        {
                            // Update source in the room.
                            ruleResult = m_room.AddSource(m_sourceDevice, this.m_sourceDetails, m_productDetails, controllerNum, controllerNum2, m_selectedOutputDevice, m_selectedFlasherOutputs);
                        }

                        // On refusal the removed device is put back with its snapshot when one was
                        // taken, and the close is cancelled.
                        if (ruleResult.Fail)
                        {
                            TRuleResultForm.Display(this, "Cannot Modify Source in Room", ruleResult);
                            if (originalPorts != null)
                                m_room.AddSource(m_sourceDevice, originalSourceDetails, m_productDetails, originalPorts[0], originalPorts[1], originalIrTranslatorId, originalFlasherIds);
                            e.Cancel = true;
                            return;
                        }
                    }
			     }
			    // Reached only when the change was accepted or made remotely.
			    e.Cancel = false;

                 // Copy the source details back to the room?
                 if (m_room.IsMainRoom)
                 {
                     // Changes to a main-room source are copied into the other rooms; RoomList
                     // index 0 is skipped and only the first entry in each room that carries the
                     // original name is replaced.
                     if (SourceModified(originalSourceDetails))
                     {
                         for (int i = 1; i < m_installation.RoomList.Count; i++)
                         {
                             TRoom room = m_installation.RoomList[i];
                             for (int j = 0; j < room.MainRoomSourceList.Count; j++)
                             {
                                 TSourceDevice mrSource =(TSourceDevice) room.MainRoomSourceList[j];
                                 // Entries are matched on the old SourceName, so a rename still
                                 // finds the entries made under the previous name.
                                 if (originalSourceDetails.SourceName == mrSource.SourceDetails.MainRoomSourceName)
                                 {
                                     room.MainRoomSourceList.RemoveAt(j);
                                     // The replacement's image path follows the new name, for
                                     // example a source named DVD1 gets \Images\DVD1.bmp.
                                     TProductDetails pdetails = new TProductDetails(m_sourceDetails.SourceName,TProductDetails.ItemTypes.Source, @"\Images\" + m_sourceDetails.SourceName + ".bmp");
                                     // Each room gets its own clone of the edited details, so
                                     // later edits in one room do not reach the others through
                                     // shared details.
                                     room.MainRoomSourceList.Add(TSourceFactory.Instance.CreateSource(m_sourceDetails.Clone(), pdetails));
                                     break;
                                 }
                             }
                         }
                     }
                     else if (originalSourceDetails==null)
                     {
                         // add the source to all rooms
                         foreach (TRoom room in m_installation.RoomList)
                         {
                             // A new main-room source is added to every room in RoomList,
                             // including index 0, each time with its own cloned details.
                             TProductDetails pdetails = new TProductDetails(m_sourceDetails.SourceName, TProductDetails.ItemTypes.Source, @"\Images\" + m_sourceDetails.SourceName + ".bmp");
                               room.MainRoomSourceList.Add(TSourceFactory.Instance.CreateSource(m_sourceDetails.Clone(), pdetails));
                         }
                     }                     
                }                
            }
		    else
		    {
			    // Cancel closes without applying anything; the cloned details and selections are
			    // dropped with the form.
			    e.Cancel = false;
		    }
		}

        /// <summary>
        /// Returns false for null, which is the add case; otherwise true if any mode check differs
        /// by index or if the name, last-used default, dedicated amplifier input, main-room port
        /// number, KIVOR address or KIVOR number differs.
        /// </summary>
        private bool SourceModified(TSourceDetails source)
        {
            bool modified = false;
            if (source != null)
            {
                // Compares by index over the original list, so the edited ModeCheckList must be at
                // least as long.
                for (int i = 0; i < source.ModeCheckList.Count; i++)
                {
                    if (((bool)source.ModeCheckList[i]) != ((bool)m_sourceDetails.ModeCheckList[i]))
                    {
                        modified = true;
                        break;
                    }
                }

                // Check other variables.

                if (!modified)
                {
                    if (source.SourceName != m_sourceDetails.SourceName ||
                          source.IsLastUsedDefault != m_sourceDetails.IsLastUsedDefault ||
                          source.MainRoomSourceDedAmpInput != m_sourceDetails.MainRoomSourceDedAmpInput ||
                          source.MainRoomSourcePortNumber != m_sourceDetails.MainRoomSourcePortNumber)
                    {
                        modified = true;
                    }

                    if (source.KivorIPAddress != m_sourceDetails.KivorIPAddress ||
                          source.KivorSourceNumber != m_sourceDetails.KivorSourceNumber)
                    {
                        modified = true;
                    }
                }
            }
            return modified;
        }

        private void FormatFlasherOutputs()
        {
            if (m_selectedFlasherOutputs != null && m_selectedFlasherOutputs.Length > 0)
            {
                StringBuilder sb = new StringBuilder();
                // Turns the unseparated output characters into a comma list, for example "134"
                // becomes "1,3,4". It runs once at close, after the last edit to the outputs and
                // before they are passed to AddSource. Existing commas are skipped, so running it
                // twice gives the same result.
                foreach (char c in m_selectedFlasherOutputs)
                {
                    if (c == ',')
                        continue;
                    sb.Append(c);
                    sb.Append(',');

                }
                // Drops the trailing comma left by the loop; the builder is empty only when the
                // input held nothing but commas.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);
                m_selectedFlasherOutputs = sb.ToString();
            }
        }
        #endregion

        private void m_CountryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also raised by SetupCountries when it selects the current value; the items are the
            // enum values themselves, so the cast holds.
            m_sourceDetails.Country = (TSourceDetails.Countries)m_CountryComboBox.SelectedItem;
        }

        /// <summary>
        /// Polling starts from scratch, clearing the selected device, outputs and tabs; the form
        /// stays disabled with a wait cursor until PollingComplete runs.
        /// </summary>
        private void m_pollButton_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            this.Enabled = false;
            this.m_selectedFlasherOutputs = String.Empty;
            this.m_selectedOutputDevice = String.Empty;
            m_irDevicesIds.Clear();
            this.ClearTabPages();
            // The comm port number comes from the registry item "commport" and must be stored as
            // an int for this cast.
            TPoller poller = new TPoller((int)TPeldevioInfoRegistry.Instance.GetItem("commport"), 
                                          new TPoller.PollCompleteDelegate(PollingComplete), null);
            poller.Poll();
        }

        /// <summary>
        /// Re-enables the form, reports any poll message, then offers each polled device that
        /// belongs to no room or to this room.
        /// </summary>
        private void PollingComplete(object sender, TPollingEventArgs e)
        {
            this.Enabled = true;
            this.Cursor = Cursors.Default;
            if (e.PollMessage.Length > 0)
                MessageBox.Show(this, e.PollMessage, "Polling Message", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            for (int i = 0; i < e.PolledDevices.Length; i++)
            {
                TRoom room = m_installation.GetIrDeviceRoom(e.PolledDevices[i]);
                if (room == null || m_room.Equals(room))
                {
                    // Check we've not already allocated this device to our room
                    ArrayList sources=m_room.GetThirdPartySourcesForIrDevice(e.PolledDevices[i]);
                    // Also make sure the device does not already have 4 sources allocated to it in our room.
                    if (sources.Count < 4)
                        AddDeviceId(e.PolledDevices[i]);                   
                }
            }
            // With nothing offered, the hint reappears so the user knows to poll again or add a
            // device by hand.
            if (m_irDevicesIds.Count == 0)
            {
                MessageBox.Show(this, "No devices detected or detected devices" + Environment.NewLine +
                                      "are already allocated to other rooms or already have 4 connected sources." + Environment.NewLine +
                                      "Attach a new IR Device or edit the existing ones", "Polling Result", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                if (this.InvokeRequired)
                    this.Invoke(new MethodInvoker(ShowPollMessage));
                else
                    ShowPollMessage();
            }
        }

        private void ClearTabPages()
        {
            // Controls is copied into an ArrayList first, because removing pages while enumerating
            // the live collection would disturb the enumeration.
            foreach (Control c in new ArrayList(m_deviceOutputTab.Controls))
            {
                if (c is TabPage)
                {
                    m_deviceOutputTab.Controls.Remove(c);
                    c.Dispose();
                }
            }
        }

        private void AddDeviceId(string id)
        {
            // Manually added or polled devices start with "0" as their checked-outputs string.
            AddDeviceId(id, "0");
        }

        private void AddDeviceId(string id, string checkedNums)
        {
            // A device that already has a tab is ignored, so polling or adding the same id twice
            // creates one tab only.
            if (!m_irDevicesIds.Contains(id))
            {
                this.HidePollMessage();
                m_irDevicesIds.Add(id);
                m_pageToAdd = id;
                m_checkedOutputs = checkedNums;
                // The tab is built on the form's thread; the parameters travel through m_pageToAdd
                // and m_checkedOutputs.
                if (this.InvokeRequired)
                    this.Invoke(new MethodInvoker(AddTabPage));
                else
                    AddTabPage();
            }
        }

        private void AddTabPage()
        {
            try
            {
                // The first page widens the form; SetExtendedForm does nothing on later pages.
                this.SetExtendedForm();
                if (m_irDeviceOutputInfo == null)
                {
                    // Fill with third party devices information for the installation
                    m_irDeviceOutputInfo = m_installation.IRDeviceInfo;
                }

                TabPage page = new TabPage(m_pageToAdd);
                TDeviceOutputControl control = new TDeviceOutputControl();
                control.Dock = DockStyle.Fill;
                page.Controls.Add(control);
                this.ProcessTabPage(page);

                m_deviceOutputTab.Controls.Add(page);

                // Assumes TDeviceOutputControl contains only CheckBoxes, since the foreach casts
                // each child.
                foreach (CheckBox box in control.Controls)
                    box.Click += new EventHandler(OutputClicked);
            }
            catch (Exception e)
            {
                // Any failure while building the page is reported and closes the whole form.
                MessageBox.Show(e.Message, "Error Adding Page to Tab Control", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        private void SetExtendedForm()
        {
            // Runs once, because the tab becomes visible here; it enlarges the form and moves the
            // four buttons down 80 pixels, for example OK from y 376 to 456.
            if (!m_deviceOutputTab.Visible)
            {
                this.m_deviceOutputTab.Visible = true;
                this.Size = new System.Drawing.Size(336, 520);
                this.m_pollButton.Location = new System.Drawing.Point(m_pollButton.Left, m_pollButton.Top + 80);
                this.m_addDeviceButton.Location = new System.Drawing.Point(m_addDeviceButton.Left, m_addDeviceButton.Top + 80);
                this.m_OkBtn.Location = new System.Drawing.Point(m_OkBtn.Left, m_OkBtn.Top + 80);
                this.m_cancelBtn.Location = new System.Drawing.Point(m_cancelBtn.Left, m_cancelBtn.Top + 80);
            }
        }

        private void ProcessTabPage(TabPage page)
        {
            TDeviceOutputControl tControl = (TDeviceOutputControl)page.Controls[0];
            foreach (CheckBox box in tControl.Controls)
            {
                // Boxes are pre-checked only when editing or in remote mode, and a box counts as
                // checked if its text occurs anywhere in m_checkedOutputs, for example "1,3"
                // checks boxes 1 and 3.
                if (this.m_Editing || this.m_RemoteControl)
                    if (this.m_checkedOutputs.IndexOf(box.Text) >= 0)
                        box.Checked = true;
            }
        }

        private void OutputClicked(object sender, EventArgs e)
        {
            CheckBox box = (CheckBox)sender;
            // Unchecking removes one character at the first match, which assumes one-character box
            // texts; for example "13" becomes "3" when box 1 is cleared, and removing the last
            // output also clears the device.
            if (!box.Checked)
            {
                int pos = this.m_selectedFlasherOutputs.IndexOf(box.Text);
                if (pos >= 0)
                    m_selectedFlasherOutputs = m_selectedFlasherOutputs.Remove(pos, 1);
                if (m_selectedFlasherOutputs.Length == 0)
                    this.m_selectedOutputDevice = String.Empty;
            }
            else
            {
                // Checking a box on another device's tab starts a fresh selection for that device,
                // keeping outputs to a single device.
                if (m_deviceOutputTab.SelectedTab.Text != this.m_selectedOutputDevice)
                    m_selectedFlasherOutputs = String.Empty;
                m_selectedOutputDevice = m_deviceOutputTab.SelectedTab.Text;
                if (m_selectedFlasherOutputs.IndexOf(box.Text) == -1)
                    m_selectedFlasherOutputs = m_selectedFlasherOutputs + box.Text;
                foreach (TabPage page in this.m_deviceOutputTab.TabPages)
                {
                    if (!page.Equals(m_deviceOutputTab.SelectedTab))
                    {
                        TDeviceOutputControl tControl = (TDeviceOutputControl)page.Controls[0];
                        foreach (CheckBox tbox in tControl.Controls)
                        {
                            // Setting Checked in code does not raise Click, so clearing boxes on
                            // other tabs does not run this handler again.
                            tbox.Checked = false;
                        }
                    }
                }
            }
            // Every change to the outputs re-evaluates OK, since third-party sources need at least
            // one output.
            ProcessOkButton();
        }

        private void ShowPollMessage(bool showStatus)
        {
            m_messageLabel.Visible = showStatus;
        } 

        private void ShowPollMessage()
        {
            ShowPollMessage(true);
        }

        private void HidePollMessage()
        {
            ShowPollMessage(false);
        }

        /// <summary>
        /// Lets the user add a device by id without polling; it starts with the same "0"
        /// checked-outputs string as a polled device.
        /// </summary>
        private void m_addDeviceButton_Click(object sender, EventArgs e)
        {
            TSelectDeviceAndFlasher selector = new TSelectDeviceAndFlasher();
            if (selector.ShowDialog() == DialogResult.OK)
            {
                AddDeviceId(selector.DeviceID);
            }
        }

        /// <summary>
        /// Fills the dialog from entry index of the parsed room definition and commits it without
        /// user input by calling OnFormClosing directly with DialogResult OK.
        /// </summary>
        public void CreateSourceRemotely(int index)
        {
            TRoomDefFileParser.SourceDef source=(TRoomDefFileParser.SourceDef)TRoomDefFileParser.Instance.Sources[index];
            
            // Setting the name raises TextChanged, which validates it and updates OK.
            this.m_sourceNameTextBox.Text=source.UserName;
            for (int i = 0; i < this.m_CountryComboBox.Items.Count; i++)
            {
                if (source.Country == this.m_CountryComboBox.Items[i].ToString())
                {
                    this.m_CountryComboBox.SelectedIndex = i;
                    break;
                }
            }
            
            // The "Unplugged" string fails the cast and is skipped by the catch, so only real
            // ports can match the stored input number.
            for (int i = 0; i < m_inputNumberCombo.Items.Count; i++)
            {
                try
                {
                    TControllerPort port = (TControllerPort)m_inputNumberCombo.Items[i];
                    if (source.Input == port.PortNumber)
                    {
                        m_inputNumberCombo.SelectedIndex = i;
                        break;
                    }
                }
                catch { }
            }

            // All modes are cleared first, so only modes named in the definition end up on.
            for (int i = 0; i < m_sourceDetails.ModeCheckList.Count; i++)
            {
                m_sourceDetails.ModeCheckList[i] = false;
            }
            foreach (string mode in source.Modes)
            {
                for (int j = 0; j < m_sourceDetails.ModesList.Count; j++)
                {
                    string modeListMember = (string)m_sourceDetails.ModesList[j];

                    if (mode == modeListMember)
                    {
                        m_sourceDetails.ModeCheckList[j] = true;
                        break;
                    }
                }
            }

            // DialogResult must be OK before the call, since OnFormClosing only commits in that
            // case.
            this.DialogResult = DialogResult.OK;
            System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs();
            this.OnFormClosing(this, args);
        }
    }
}
