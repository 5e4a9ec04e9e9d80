/*
 * Edits the controller-specific settings of one product in a form, working on a private copy of
 * the controller details. The constructor loads or creates those details, copies them into the
 * controls, and sets which parts of the layout are enabled or visible. From then on, each handler
 * writes its control's value straight into m_controllerDetails and sets Modified. Changes to box
 * or socket counts rebuild the room socket list or the controller port list from the new counts.
 * Nothing reaches TProducts until ApplyChanges removes the entry under the original name and adds
 * the edited details.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Peldevio.Ixtavo.IxtavoCollections;
using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Every numeric field uses the 1..256 range set in InitializeComponent. Each one is wired to
	/// the same handler for both ValueChanged and TextChanged.
	/// </summary>
	public class TControllerAdditionalInfoControl : TAdditionalInfoControl
	{
		#region Disposing and Constructors
		/// <summary>
		/// The working copy that every handler writes into. ApplyChanges registers it with
		/// TProducts. It stays null only under the parameterless designer constructor.
		/// </summary>
		private TControllerDetails m_controllerDetails;
		/// <summary>
		/// Its checked state enables or disables the whole groups box. The box's values stay in the
		/// model while it is disabled.
		/// </summary>
		private System.Windows.Forms.CheckBox m_groupsSupportedCheckBox;
		private System.Windows.Forms.GroupBox m_groupGroupBox;
		private System.Windows.Forms.Label m_groupsMaxLabel;
		private System.Windows.Forms.NumericUpDown m_groupsMaxNumericUpDown;
		private System.Windows.Forms.Label m_groupsMaxRoomsLabel;
		/// <summary>
		/// Unlike the groups checkbox, this one hides the room box count rather than disabling a
		/// box.
		/// </summary>
		private System.Windows.Forms.CheckBox m_roomBoxSupportedCheckBox;
		private System.Windows.Forms.GroupBox m_roomBoxGroupBox;
		private System.Windows.Forms.Label m_roomBoxesLabel;
		private System.Windows.Forms.Label m_roomBoxSocketsLabel;
		private System.Windows.Forms.NumericUpDown m_roomBoxesNumericUpDown;
		private System.Windows.Forms.NumericUpDown m_roomBoxSocketsNumericUpDown;
		private System.Windows.Forms.CheckBox m_isAllowedInMainCheckBox;
		private System.Windows.Forms.CheckBox m_isAllowedInLocalCheckBox;
		private System.Windows.Forms.NumericUpDown m_groupsMaxRoomsNumericUpDown;
		private System.Windows.Forms.GroupBox m_controllerPortsGroupBox;
		private System.Windows.Forms.NumericUpDown m_portsNumericUpDown;
		private System.Windows.Forms.Label m_portsLabel;
		/// <summary>
		/// Holds one TControllerPortControl per entry in ControllerPorts. CreateControllerPortsList
		/// clears and refills it.
		/// </summary>
		private Peldevio.ApplicationBlocks.FormsAndControls.TControlListBox m_controllerPortListControl;
		private System.Windows.Forms.Label m_settingLabel;
		private System.Windows.Forms.Button m_uploaderButton;
		private System.Windows.Forms.Label m_uploaderLabel;
		private System.Windows.Forms.TextBox m_uploaderTextBox;
		private System.Windows.Forms.Button m_localUploadSettingsButton;
		private System.Windows.Forms.Button m_mainUploadSettingsButton;
		private System.Windows.Forms.Label m_advancedPropertiesLabel;
		private System.Windows.Forms.Button m_advancedPropertiesButton;
		private System.Windows.Forms.TextBox m_advancedPropertiesTextBox;
		private System.Windows.Forms.CheckBox m_needsUploadCheckBox;
		private System.Windows.Forms.CheckBox m_advancedPropertiesCheckBox;
		private System.Windows.Forms.CheckBox m_supportsSubzoneCheckBox;
		private System.Windows.Forms.NumericUpDown m_maxSourceBoxesNumericUpDown;
		private System.Windows.Forms.Label m_maxSourceBoxesLabel;
		private System.Windows.Forms.NumericUpDown m_socketsPerSourceBoxNumericUpDown;
		private System.Windows.Forms.Label m_socketsPerSourceBoxLabel;
		private System.Windows.Forms.GroupBox m_sourceBoxesGroupBox;
		private System.Windows.Forms.GroupBox m_dedicatedAmplifierGroupBox;
		/// <summary>
		/// These three buttons sit in one group box, so only one is checked at a time.
		/// DedicatedAmplifierSettings maps them onto two model flags.
		/// </summary>
		private System.Windows.Forms.RadioButton m_ampNoneRadioButton;
		private System.Windows.Forms.RadioButton m_ampDesignedRadioButton;
		private System.Windows.Forms.RadioButton m_ampSelectableRadioButton;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Edits work on a clone of the factory's controller details, so the shared instance stays
        /// untouched until ApplyChanges. Without a product name, or with no existing details, the
        /// editor starts from a fresh TControllerDetails.
        /// </summary>
        public TControllerAdditionalInfoControl(TProductDetails productDetails) : base(productDetails)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// The value handlers test for null, so changes raised while the controls are being
			// created do not touch a model.
			m_controllerDetails = null;

            // The factory is consulted only when a product name exists. Otherwise the null check
            // below picks the fresh-details branch.
            if (m_productDetails != null && m_productDetails.ProductName != null)
            {
                m_controllerDetails = TControllerFactory.Instance.CreateControllerDetails(m_productDetails);
            }

			if (m_controllerDetails != null)
			{
                // The name is captured before cloning. This is the name the existing entry is
                // registered under.
                m_existingProductName = m_controllerDetails.ProductName;
				m_controllerDetails = m_controllerDetails.Clone();
			}
			else
			{
				m_controllerDetails = new TControllerDetails();

				// A new controller has no socket or port lists yet. These calls give it lists
				// sized from its default counts.
				CreateRoomSocketsList();
				CreateControllerPortsList();
			}

            this.m_showAdditionalProperties = true;

			// Populating must come before EnableRoomBox and EnableGroups, because those read the
			// checkbox states that this call sets.
			PopulateControllerInfo();
			EnableRoomBox();
			EnableGroups();
			// Validity is computed last, so it sees the populated checkboxes and the uploader name
			// loaded into the model.
			CheckValidity();
		}


        /// <summary>
        /// A controller is valid only if it is allowed in at least one of main or local and has an
        /// uploader reflection name. Both conditions are re-evaluated from scratch on every call.
        /// </summary>
        protected override void CheckValidity()
        {
            this.m_valid = true;

            if (!m_isAllowedInLocalCheckBox.Checked && !m_isAllowedInMainCheckBox.Checked)
            {
                this.m_valid = false;
            }
            // For example, with main checked, local unchecked and an empty uploader name, the
            // first test passes but this one still clears m_valid. A single failed rule is enough.
            if (m_controllerDetails.ControllerUploaderReflectionName == "")
            {
                this.m_valid = false;
            }
        }

        /// <summary>
        /// Parameterless constructor for the Forms designer. It leaves m_controllerDetails null,
        /// which is why the value handlers test for null.
        /// </summary>
        public TControllerAdditionalInfoControl()
		{
            InitializeComponent();
		}

		/// <summary>
		/// Clearing the name makes the edited details be treated as a new product rather than the
		/// one loaded.
		/// </summary>
		public override void MakeUnique()
		{
			// After this, ProductName is null until ApplyChanges copies a name in from
			// m_productDetails.
			m_controllerDetails.ProductName = null;
		}

        /// <summary>
        /// The entry under the original name is removed before the new one is added. A rename
        /// therefore leaves no stale entry, and keeping the same name does not produce a duplicate.
        /// </summary>
        public override void ApplyChanges(TProductDetails productDetails, string originalProductName)
		{
			// A null original name means there is no registered entry yet, so the remove step is
			// skipped.
			if (originalProductName != null)
			{
                TProducts.Instance.Remove(originalProductName, m_productDetails.ItemType);
			}

            // The name comes from m_productDetails, not from the productDetails argument.
            m_controllerDetails.ProductName = m_productDetails.ProductName;
            // The entry pairs the productDetails argument with the edited controller details.
            TProducts.Instance.Add(productDetails, m_controllerDetails);

            // Modified is cleared only after the new entry is added, so the editor reports unsaved
            // changes until registration has happened.
            this.Modified = false;
		}

		/// <summary>
		/// Copies the model into the controls. Setting a control raises its changed handler, which
		/// writes the value back into m_controllerDetails.
		/// </summary>
		private void PopulateControllerInfo()
		{
			// If this changes the checked state, the checkbox handler runs, calls EnableGroups,
			// writes SupportsGroups back and sets Modified.
			m_groupsSupportedCheckBox.Checked = m_controllerDetails.SupportsGroups;
			// NumericUpDown.Value throws when the value lies outside Minimum..Maximum, which is
			// 1..256 here. The catch blocks clamp an out-of-range stored value to the minimum and
			// store that minimum in the model, so control and model agree.
			try
			{
				m_groupsMaxNumericUpDown.Value = m_controllerDetails.MaxGroups;
			}
			catch (Exception)
			{
				m_groupsMaxNumericUpDown.Value = m_groupsMaxNumericUpDown.Minimum;
				m_controllerDetails.MaxGroups = Convert.ToInt32(m_groupsMaxNumericUpDown.Minimum);
			}
			try
			{
				m_groupsMaxRoomsNumericUpDown.Value = m_controllerDetails.MaxRoomsPerGroup;
			}
			catch (Exception)
			{
				m_groupsMaxRoomsNumericUpDown.Value = m_groupsMaxRoomsNumericUpDown.Minimum;
				m_controllerDetails.MaxRoomsPerGroup = Convert.ToInt32(m_groupsMaxRoomsNumericUpDown.Minimum);
			}
			m_roomBoxSupportedCheckBox.Checked = m_controllerDetails.SupportRoomBox;
			try
			{
				m_roomBoxesNumericUpDown.Value = m_controllerDetails.MaxRoomBoxes;
			}
			catch (Exception)
			{
				m_roomBoxesNumericUpDown.Value = m_roomBoxesNumericUpDown.Minimum;
				m_controllerDetails.MaxRoomBoxes = Convert.ToInt32(m_roomBoxesNumericUpDown.Minimum);
			}
			try
			{
				m_roomBoxSocketsNumericUpDown.Value = m_controllerDetails.SocketsPerRoomBox;
			}
			catch (Exception)
			{
				m_roomBoxSocketsNumericUpDown.Value = m_roomBoxSocketsNumericUpDown.Minimum;
				m_controllerDetails.SocketsPerRoomBox = Convert.ToInt32(m_roomBoxSocketsNumericUpDown.Minimum);
			}
			try
			{
                // All three source-box values share one try block, so a single out-of-range value
                // resets all three to their minimum. For example, SocketsPerSourceBox of 300 also
                // resets a valid SourceBoxes of 4 to 1.
                m_portsNumericUpDown.Value = m_controllerDetails.SourceBoxes;
                m_socketsPerSourceBoxNumericUpDown.Value = m_controllerDetails.SocketsPerSourceBox;
                m_maxSourceBoxesNumericUpDown.Value = m_controllerDetails.MaxSourceBoxes;
			}
			catch (Exception)
			{
				m_portsNumericUpDown.Value = m_portsNumericUpDown.Minimum;
				m_controllerDetails.SourceBoxes = Convert.ToInt32(m_portsNumericUpDown.Minimum);
                m_socketsPerSourceBoxNumericUpDown.Value = m_socketsPerSourceBoxNumericUpDown.Minimum;
                m_controllerDetails.SocketsPerSourceBox = Convert.ToInt32(m_socketsPerSourceBoxNumericUpDown.Minimum);
                m_maxSourceBoxesNumericUpDown.Value = m_maxSourceBoxesNumericUpDown.Minimum;
                m_controllerDetails.MaxSourceBoxes = Convert.ToInt32(m_maxSourceBoxesNumericUpDown.Minimum);
			}			
			// Ports are rebuilt only after the source-box counts are set, because the port count
			// is derived from them.
			CreateControllerPortsList();
			// A change of checked state here runs the handler, which checks the attached sources
			// on the ports just rebuilt above.
			m_isAllowedInMainCheckBox.Checked = m_controllerDetails.IsAllowedInMain;
			m_isAllowedInLocalCheckBox.Checked = m_controllerDetails.IsAllowedInLocal;
			// The button is set directly because the checkbox handler, which would also set it,
			// runs only when the checked state changes.
			m_mainUploadSettingsButton.Enabled = m_controllerDetails.IsAllowedInMain;
            this.m_supportsSubzoneCheckBox.Checked = m_controllerDetails.SupportsSubzone;
            m_needsUploadCheckBox.Checked = m_controllerDetails.NeedsUpload;
            // Selectable takes precedence over Designed when both flags are set, and None is used
            // only when neither is set.
            if (m_controllerDetails.SupportsDedicatedAmplifier == true)
            {
                m_ampSelectableRadioButton.Checked = true;
            }
            else
            {
                if (m_controllerDetails.ContainsDedicatedAmplifier == true)
                {
                    m_ampDesignedRadioButton.Checked = true;
                }
                else
                {
                    m_ampNoneRadioButton.Checked = true;
                }
            }
            m_advancedPropertiesCheckBox.Checked = m_controllerDetails.AdvancedProperties;
            // Like the main upload button, the advanced properties button follows the model flag,
            // not the event.
            m_advancedPropertiesButton.Enabled = m_controllerDetails.AdvancedProperties;
			// Both text boxes are read-only, so only the picker buttons change these names after
			// loading.
			m_uploaderTextBox.Text = m_controllerDetails.ControllerUploaderReflectionName;
            m_advancedPropertiesTextBox.Text = m_controllerDetails.AdvancedPropertiesControlReflectionName;
		}

		#endregion

		#region Dispose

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
			// The base class is disposed whether disposing is true or false, after this class's
			// own container.
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_groupsSupportedCheckBox = new System.Windows.Forms.CheckBox();
			this.m_groupGroupBox = new System.Windows.Forms.GroupBox();
			this.m_groupsMaxRoomsLabel = new System.Windows.Forms.Label();
			this.m_groupsMaxRoomsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_groupsMaxNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_groupsMaxLabel = new System.Windows.Forms.Label();
			this.m_roomBoxSupportedCheckBox = new System.Windows.Forms.CheckBox();
			this.m_roomBoxGroupBox = new System.Windows.Forms.GroupBox();
			this.m_roomBoxSocketsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_roomBoxesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_roomBoxSocketsLabel = new System.Windows.Forms.Label();
			this.m_roomBoxesLabel = new System.Windows.Forms.Label();
			this.m_isAllowedInMainCheckBox = new System.Windows.Forms.CheckBox();
			this.m_isAllowedInLocalCheckBox = new System.Windows.Forms.CheckBox();
			this.m_controllerPortsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_settingLabel = new System.Windows.Forms.Label();
			this.m_controllerPortListControl = new Peldevio.ApplicationBlocks.FormsAndControls.TControlListBox();
			this.m_portsLabel = new System.Windows.Forms.Label();
			this.m_portsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_uploaderTextBox = new System.Windows.Forms.TextBox();
			this.m_uploaderButton = new System.Windows.Forms.Button();
			this.m_uploaderLabel = new System.Windows.Forms.Label();
			this.m_localUploadSettingsButton = new System.Windows.Forms.Button();
			this.m_mainUploadSettingsButton = new System.Windows.Forms.Button();
			this.m_advancedPropertiesLabel = new System.Windows.Forms.Label();
			this.m_advancedPropertiesButton = new System.Windows.Forms.Button();
			this.m_advancedPropertiesTextBox = new System.Windows.Forms.TextBox();
			this.m_needsUploadCheckBox = new System.Windows.Forms.CheckBox();
			this.m_advancedPropertiesCheckBox = new System.Windows.Forms.CheckBox();
			this.m_supportsSubzoneCheckBox = new System.Windows.Forms.CheckBox();
			this.m_maxSourceBoxesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_maxSourceBoxesLabel = new System.Windows.Forms.Label();
			this.m_socketsPerSourceBoxNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_socketsPerSourceBoxLabel = new System.Windows.Forms.Label();
			this.m_sourceBoxesGroupBox = new System.Windows.Forms.GroupBox();
			this.m_dedicatedAmplifierGroupBox = new System.Windows.Forms.GroupBox();
			this.m_ampNoneRadioButton = new System.Windows.Forms.RadioButton();
			this.m_ampDesignedRadioButton = new System.Windows.Forms.RadioButton();
			this.m_ampSelectableRadioButton = new System.Windows.Forms.RadioButton();
			this.m_groupGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_groupsMaxRoomsNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_groupsMaxNumericUpDown)).BeginInit();
			this.m_roomBoxGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_roomBoxSocketsNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_roomBoxesNumericUpDown)).BeginInit();
			this.m_controllerPortsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_portsNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_maxSourceBoxesNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_socketsPerSourceBoxNumericUpDown)).BeginInit();
            this.m_dedicatedAmplifierGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_groupsSupportedCheckBox
			// 
			this.m_groupsSupportedCheckBox.Location = new System.Drawing.Point(176, 48);
			this.m_groupsSupportedCheckBox.Name = "m_groupsSupportedCheckBox";
			this.m_groupsSupportedCheckBox.Size = new System.Drawing.Size(120, 24);
			this.m_groupsSupportedCheckBox.TabIndex = 0;
			this.m_groupsSupportedCheckBox.Text = "Supports &Groups";
			this.m_groupsSupportedCheckBox.CheckedChanged += new System.EventHandler(this.m_groupsSupportedCheckBox_CheckedChanged);
			// 
			// m_groupGroupBox
			// 
			this.m_groupGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.m_groupsMaxRoomsLabel,
																						  this.m_groupsMaxRoomsNumericUpDown,
																						  this.m_groupsMaxNumericUpDown,
																						  this.m_groupsMaxLabel});
			this.m_groupGroupBox.Location = new System.Drawing.Point(168, 72);
			this.m_groupGroupBox.Name = "m_groupGroupBox";
			this.m_groupGroupBox.Size = new System.Drawing.Size(144, 120);
			this.m_groupGroupBox.TabIndex = 1;
			this.m_groupGroupBox.TabStop = false;
			this.m_groupGroupBox.Text = "Groups";
			// 
			// m_groupsMaxRoomsLabel
			// 
			this.m_groupsMaxRoomsLabel.Location = new System.Drawing.Point(16, 72);
			this.m_groupsMaxRoomsLabel.Name = "m_groupsMaxRoomsLabel";
			this.m_groupsMaxRoomsLabel.Size = new System.Drawing.Size(120, 16);
			this.m_groupsMaxRoomsLabel.TabIndex = 4;
			this.m_groupsMaxRoomsLabel.Text = "Max Rooms per Group";
			this.m_groupsMaxRoomsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_groupsMaxRoomsNumericUpDown
			// 
			this.m_groupsMaxRoomsNumericUpDown.Location = new System.Drawing.Point(56, 88);
			this.m_groupsMaxRoomsNumericUpDown.Maximum = new System.Decimal(new int[] {
																						  256,
																						  0,
																						  0,
																						  0});
			this.m_groupsMaxRoomsNumericUpDown.Minimum = new System.Decimal(new int[] {
																						  1,
																						  0,
																						  0,
																						  0});
			this.m_groupsMaxRoomsNumericUpDown.Name = "m_groupsMaxRoomsNumericUpDown";
			this.m_groupsMaxRoomsNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.m_groupsMaxRoomsNumericUpDown.TabIndex = 3;
			this.m_groupsMaxRoomsNumericUpDown.Value = new System.Decimal(new int[] {
																						1,
																						0,
																						0,
																						0});
			this.m_groupsMaxRoomsNumericUpDown.ValueChanged += new System.EventHandler(this.m_groupsMaxRoomsNumericUpDown_ValueChanged);
			this.m_groupsMaxRoomsNumericUpDown.TextChanged += new System.EventHandler(this.m_groupsMaxRoomsNumericUpDown_ValueChanged);
			// 
			// m_groupsMaxNumericUpDown
			// 
			this.m_groupsMaxNumericUpDown.Location = new System.Drawing.Point(56, 32);
			this.m_groupsMaxNumericUpDown.Maximum = new System.Decimal(new int[] {
																					 256,
																					 0,
																					 0,
																					 0});
			this.m_groupsMaxNumericUpDown.Minimum = new System.Decimal(new int[] {
																					 1,
																					 0,
																					 0,
																					 0});
			this.m_groupsMaxNumericUpDown.Name = "m_groupsMaxNumericUpDown";
			this.m_groupsMaxNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.m_groupsMaxNumericUpDown.TabIndex = 2;
			this.m_groupsMaxNumericUpDown.Value = new System.Decimal(new int[] {
																				   1,
																				   0,
																				   0,
																				   0});
			this.m_groupsMaxNumericUpDown.ValueChanged += new System.EventHandler(this.m_groupsMaxNumericUpDown_ValueChanged);
			this.m_groupsMaxNumericUpDown.TextChanged += new System.EventHandler(this.m_groupsMaxNumericUpDown_ValueChanged);
			// 
			// m_groupsMaxLabel
			// 
			this.m_groupsMaxLabel.Location = new System.Drawing.Point(16, 16);
			this.m_groupsMaxLabel.Name = "m_groupsMaxLabel";
			this.m_groupsMaxLabel.Size = new System.Drawing.Size(72, 16);
			this.m_groupsMaxLabel.TabIndex = 0;
			this.m_groupsMaxLabel.Text = "Max Groups";
			// 
			// m_roomBoxSupportedCheckBox
			// 
			this.m_roomBoxSupportedCheckBox.Location = new System.Drawing.Point(16, 48);
			this.m_roomBoxSupportedCheckBox.Name = "m_roomBoxSupportedCheckBox";
			this.m_roomBoxSupportedCheckBox.Size = new System.Drawing.Size(144, 24);
			this.m_roomBoxSupportedCheckBox.TabIndex = 2;
			this.m_roomBoxSupportedCheckBox.Text = "Supports Room &Boxes";
			this.m_roomBoxSupportedCheckBox.CheckedChanged += new System.EventHandler(this.m_roomBoxSupportedCheckBox_CheckedChanged);
			// 
			// m_roomBoxGroupBox
			// 
			this.m_roomBoxGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.m_roomBoxSocketsNumericUpDown,
																							this.m_roomBoxesNumericUpDown,
																							this.m_roomBoxSocketsLabel,
																							this.m_roomBoxesLabel});
			this.m_roomBoxGroupBox.Location = new System.Drawing.Point(8, 72);
			this.m_roomBoxGroupBox.Name = "m_roomBoxGroupBox";
			this.m_roomBoxGroupBox.Size = new System.Drawing.Size(152, 120);
			this.m_roomBoxGroupBox.TabIndex = 3;
			this.m_roomBoxGroupBox.TabStop = false;
			this.m_roomBoxGroupBox.Text = "Room Connections";
			// 
			// m_roomBoxSocketsNumericUpDown
			// 
			this.m_roomBoxSocketsNumericUpDown.Location = new System.Drawing.Point(64, 88);
			this.m_roomBoxSocketsNumericUpDown.Maximum = new System.Decimal(new int[] {
																						  256,
																						  0,
																						  0,
																						  0});
			this.m_roomBoxSocketsNumericUpDown.Minimum = new System.Decimal(new int[] {
																						  1,
																						  0,
																						  0,
																						  0});
			this.m_roomBoxSocketsNumericUpDown.Name = "m_roomBoxSocketsNumericUpDown";
			this.m_roomBoxSocketsNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.m_roomBoxSocketsNumericUpDown.TabIndex = 3;
			this.m_roomBoxSocketsNumericUpDown.Value = new System.Decimal(new int[] {
																						1,
																						0,
																						0,
																						0});
			this.m_roomBoxSocketsNumericUpDown.ValueChanged += new System.EventHandler(this.m_roomBoxSocketsNumericUpDown_ValueChanged);
			this.m_roomBoxSocketsNumericUpDown.TextChanged += new System.EventHandler(this.m_roomBoxSocketsNumericUpDown_ValueChanged);
			// 
			// m_roomBoxesNumericUpDown
			// 
			this.m_roomBoxesNumericUpDown.Location = new System.Drawing.Point(64, 32);
			this.m_roomBoxesNumericUpDown.Maximum = new System.Decimal(new int[] {
																					 256,
																					 0,
																					 0,
																					 0});
			this.m_roomBoxesNumericUpDown.Minimum = new System.Decimal(new int[] {
																					 1,
																					 0,
																					 0,
																					 0});
			this.m_roomBoxesNumericUpDown.Name = "m_roomBoxesNumericUpDown";
			this.m_roomBoxesNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.m_roomBoxesNumericUpDown.TabIndex = 2;
			this.m_roomBoxesNumericUpDown.Value = new System.Decimal(new int[] {
																				   1,
																				   0,
																				   0,
																				   0});
			this.m_roomBoxesNumericUpDown.ValueChanged += new System.EventHandler(this.m_roomBoxesNumericUpDown_ValueChanged);
			this.m_roomBoxesNumericUpDown.TextChanged += new System.EventHandler(this.m_roomBoxesNumericUpDown_ValueChanged);
			// 
			// m_roomBoxSocketsLabel
			// 
			this.m_roomBoxSocketsLabel.Location = new System.Drawing.Point(16, 72);
			this.m_roomBoxSocketsLabel.Name = "m_roomBoxSocketsLabel";
			this.m_roomBoxSocketsLabel.Size = new System.Drawing.Size(128, 16);
			this.m_roomBoxSocketsLabel.TabIndex = 1;
			this.m_roomBoxSocketsLabel.Text = "Sockets Per Room Box";
			// 
			// m_roomBoxesLabel
			// 
			this.m_roomBoxesLabel.Location = new System.Drawing.Point(16, 16);
			this.m_roomBoxesLabel.Name = "m_roomBoxesLabel";
			this.m_roomBoxesLabel.Size = new System.Drawing.Size(112, 16);
			this.m_roomBoxesLabel.TabIndex = 0;
			this.m_roomBoxesLabel.Text = "Max Room Boxes";
			// 
			// m_isAllowedInMainCheckBox
			// 
			this.m_isAllowedInMainCheckBox.Location = new System.Drawing.Point(8, 8);
			this.m_isAllowedInMainCheckBox.Name = "m_isAllowedInMainCheckBox";
			this.m_isAllowedInMainCheckBox.Size = new System.Drawing.Size(144, 24);
			this.m_isAllowedInMainCheckBox.TabIndex = 4;
			this.m_isAllowedInMainCheckBox.Text = "Is Allowed in &Main";
			this.m_isAllowedInMainCheckBox.CheckedChanged += new System.EventHandler(this.m_isAllowedInMainCheckBox_CheckedChanged);
			// 
			// m_isAllowedInLocalCheckBox
			// 
			this.m_isAllowedInLocalCheckBox.Location = new System.Drawing.Point(168, 8);
			this.m_isAllowedInLocalCheckBox.Name = "m_isAllowedInLocalCheckBox";
			this.m_isAllowedInLocalCheckBox.Size = new System.Drawing.Size(144, 24);
			this.m_isAllowedInLocalCheckBox.TabIndex = 5;
			this.m_isAllowedInLocalCheckBox.Text = "Is Allowed in &Local";
			this.m_isAllowedInLocalCheckBox.CheckedChanged += new System.EventHandler(this.m_isAllowedInLocalCheckBox_CheckedChanged);
			// 
			// m_controllerPortsGroupBox
			// 
			this.m_controllerPortsGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																									this.m_settingLabel,
																									this.m_controllerPortListControl,
																									this.m_portsLabel,
																									this.m_portsNumericUpDown});
			this.m_controllerPortsGroupBox.Location = new System.Drawing.Point(320, 8);
			this.m_controllerPortsGroupBox.Name = "m_controllerPortsGroupBox";
			this.m_controllerPortsGroupBox.Size = new System.Drawing.Size(304, 168);
			this.m_controllerPortsGroupBox.TabIndex = 6;
			this.m_controllerPortsGroupBox.TabStop = false;
			this.m_controllerPortsGroupBox.Text = "Controller Ports";
			// 
			// m_settingLabel
			// 
			this.m_settingLabel.Location = new System.Drawing.Point(16, 40);
			this.m_settingLabel.Name = "m_settingLabel";
			this.m_settingLabel.Size = new System.Drawing.Size(72, 16);
			this.m_settingLabel.TabIndex = 3;
			this.m_settingLabel.Text = "Port Settings";
			// 
			// m_controllerPortListControl
			// 
			this.m_controllerPortListControl.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.m_controllerPortListControl.ItemHeight = 24;
			this.m_controllerPortListControl.Location = new System.Drawing.Point(8, 56);
			this.m_controllerPortListControl.Name = "m_controllerPortListControl";
			this.m_controllerPortListControl.ScrollAlwaysVisible = true;
			this.m_controllerPortListControl.Size = new System.Drawing.Size(288, 100);
			this.m_controllerPortListControl.TabIndex = 2;
			// 
			// m_portsLabel
			// 
			this.m_portsLabel.Location = new System.Drawing.Point(152, 16);
			this.m_portsLabel.Name = "m_portsLabel";
			this.m_portsLabel.Size = new System.Drawing.Size(144, 16);
			this.m_portsLabel.TabIndex = 1;
			this.m_portsLabel.Text = "Number of Source Boxes";
			// 
			// m_portsNumericUpDown
			// 
			this.m_portsNumericUpDown.Location = new System.Drawing.Point(224, 32);
			this.m_portsNumericUpDown.Maximum = new System.Decimal(new int[] {
																				 256,
																				 0,
																				 0,
																				 0});
			this.m_portsNumericUpDown.Minimum = new System.Decimal(new int[] {
																				 1,
																				 0,
																				 0,
																				 0});
			this.m_portsNumericUpDown.Name = "m_portsNumericUpDown";
			this.m_portsNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.m_portsNumericUpDown.TabIndex = 0;
			this.m_portsNumericUpDown.Value = new System.Decimal(new int[] {
																			   1,
																			   0,
																			   0,
																			   0});
			this.m_portsNumericUpDown.ValueChanged += new System.EventHandler(this.m_portsNumericUpDown_ValueChanged);
			this.m_portsNumericUpDown.TextChanged += new System.EventHandler(this.m_portsNumericUpDown_ValueChanged);
			// 
			// m_uploaderTextBox
			// 
			this.m_uploaderTextBox.Location = new System.Drawing.Point(120, 312);
			this.m_uploaderTextBox.Name = "m_uploaderTextBox";
			this.m_uploaderTextBox.ReadOnly = true;
			this.m_uploaderTextBox.Size = new System.Drawing.Size(472, 20);
			this.m_uploaderTextBox.TabIndex = 7;
			this.m_uploaderTextBox.Text = "";
			// 
			// m_uploaderButton
			// 
			this.m_uploaderButton.Location = new System.Drawing.Point(600, 312);
			this.m_uploaderButton.Name = "m_uploaderButton";
			this.m_uploaderButton.Size = new System.Drawing.Size(24, 23);
			this.m_uploaderButton.TabIndex = 8;
			this.m_uploaderButton.Text = "...";
			this.m_uploaderButton.Click += new System.EventHandler(this.m_uploaderButton_Click);
			// 
			// m_uploaderLabel
			// 
			this.m_uploaderLabel.Location = new System.Drawing.Point(16, 312);
			this.m_uploaderLabel.Name = "m_uploaderLabel";
			this.m_uploaderLabel.Size = new System.Drawing.Size(100, 16);
			this.m_uploaderLabel.TabIndex = 9;
			this.m_uploaderLabel.Text = "Uploader";
			this.m_uploaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_localUploadSettingsButton
			// 
			this.m_localUploadSettingsButton.Location = new System.Drawing.Point(488, 344);
			this.m_localUploadSettingsButton.Name = "m_localUploadSettingsButton";
			this.m_localUploadSettingsButton.Size = new System.Drawing.Size(136, 23);
			this.m_localUploadSettingsButton.TabIndex = 10;
			this.m_localUploadSettingsButton.Text = "Local Upload Settings ...";
			this.m_localUploadSettingsButton.Click += new System.EventHandler(this.m_localUploadSettingsButton_Click);
			// 
			// m_mainUploadSettingsButton
			// 
			this.m_mainUploadSettingsButton.Location = new System.Drawing.Point(344, 344);
			this.m_mainUploadSettingsButton.Name = "m_mainUploadSettingsButton";
			this.m_mainUploadSettingsButton.Size = new System.Drawing.Size(136, 23);
			this.m_mainUploadSettingsButton.TabIndex = 11;
			this.m_mainUploadSettingsButton.Text = "Main Upload Settings ...";
			this.m_mainUploadSettingsButton.Click += new System.EventHandler(this.m_mainUploadSettingsButton_Click);
			// 
			// m_advancedPropertiesLabel
			// 
			this.m_advancedPropertiesLabel.Location = new System.Drawing.Point(16, 280);
			this.m_advancedPropertiesLabel.Name = "m_advancedPropertiesLabel";
			this.m_advancedPropertiesLabel.Size = new System.Drawing.Size(96, 16);
			this.m_advancedPropertiesLabel.TabIndex = 14;
			this.m_advancedPropertiesLabel.Text = "Properties Control";
			this.m_advancedPropertiesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_advancedPropertiesButton
			// 
			this.m_advancedPropertiesButton.Location = new System.Drawing.Point(600, 280);
			this.m_advancedPropertiesButton.Name = "m_advancedPropertiesButton";
			this.m_advancedPropertiesButton.Size = new System.Drawing.Size(24, 23);
			this.m_advancedPropertiesButton.TabIndex = 13;
			this.m_advancedPropertiesButton.Text = "...";
			this.m_advancedPropertiesButton.Click += new System.EventHandler(this.m_advancedPropertiesButton_Click);
			// 
			// m_advancedPropertiesTextBox
			// 
			this.m_advancedPropertiesTextBox.Location = new System.Drawing.Point(120, 280);
			this.m_advancedPropertiesTextBox.Name = "m_advancedPropertiesTextBox";
			this.m_advancedPropertiesTextBox.ReadOnly = true;
			this.m_advancedPropertiesTextBox.Size = new System.Drawing.Size(472, 20);
			this.m_advancedPropertiesTextBox.TabIndex = 12;
			this.m_advancedPropertiesTextBox.Text = "";
			// 
			// m_needsUploadCheckBox
			// 
			this.m_needsUploadCheckBox.Location = new System.Drawing.Point(216, 344);
			this.m_needsUploadCheckBox.Name = "m_needsUploadCheckBox";
			this.m_needsUploadCheckBox.TabIndex = 15;
			this.m_needsUploadCheckBox.Text = "Needs Upload";
			this.m_needsUploadCheckBox.CheckedChanged += new System.EventHandler(this.m_needsUploadCheckBox_CheckedChanged);
			// 
			// m_advancedPropertiesCheckBox
			// 
			this.m_advancedPropertiesCheckBox.Location = new System.Drawing.Point(320, 248);
			this.m_advancedPropertiesCheckBox.Name = "m_advancedPropertiesCheckBox";
			this.m_advancedPropertiesCheckBox.Size = new System.Drawing.Size(128, 24);
			this.m_advancedPropertiesCheckBox.TabIndex = 16;
			this.m_advancedPropertiesCheckBox.Text = "Advanced Properties";
			this.m_advancedPropertiesCheckBox.CheckedChanged += new System.EventHandler(this.m_advancedPropertiesCheckBox_CheckedChanged);
			// 
			// m_supportsSubzoneCheckBox
			// 
			this.m_supportsSubzoneCheckBox.Location = new System.Drawing.Point(320, 184);
			this.m_supportsSubzoneCheckBox.Name = "m_supportsSubzoneCheckBox";
			this.m_supportsSubzoneCheckBox.Size = new System.Drawing.Size(144, 24);
			this.m_supportsSubzoneCheckBox.TabIndex = 17;
			this.m_supportsSubzoneCheckBox.Text = "Supports Subzone";
			this.m_supportsSubzoneCheckBox.CheckedChanged += new System.EventHandler(this.m_supportsSubzoneCheckBox_CheckedChanged);
			// 
			// m_maxSourceBoxesNumericUpDown
			// 
			this.m_maxSourceBoxesNumericUpDown.Location = new System.Drawing.Point(88, 232);
			this.m_maxSourceBoxesNumericUpDown.Maximum = new System.Decimal(new int[] {256, 0, 0, 0});
			this.m_maxSourceBoxesNumericUpDown.Minimum = new System.Decimal(new int[] {1, 0, 0, 0});
			this.m_maxSourceBoxesNumericUpDown.Name = "m_maxSourceBoxesNumericUpDown";
			this.m_maxSourceBoxesNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.m_maxSourceBoxesNumericUpDown.TabIndex = 20;
			this.m_maxSourceBoxesNumericUpDown.Value = new System.Decimal(new int[] {1, 0, 0, 0});
			this.m_maxSourceBoxesNumericUpDown.ValueChanged += new System.EventHandler(this.m_maxSourceBoxesNumericUpDown_ValueChanged);
			this.m_maxSourceBoxesNumericUpDown.TextChanged += new System.EventHandler(this.m_maxSourceBoxesNumericUpDown_ValueChanged);
			// 
			// m_maxSourceBoxesLabel
			// 
			this.m_maxSourceBoxesLabel.Location = new System.Drawing.Point(40, 216);
			this.m_maxSourceBoxesLabel.Name = "m_maxSourceBoxesLabel";
			this.m_maxSourceBoxesLabel.Size = new System.Drawing.Size(112, 16);
			this.m_maxSourceBoxesLabel.TabIndex = 19;
			this.m_maxSourceBoxesLabel.Text = "Max Source Boxes";
			// 
			// m_socketsPerSourceBoxNumericUpDown
			// 
			this.m_socketsPerSourceBoxNumericUpDown.Location = new System.Drawing.Point(232, 232);
			this.m_socketsPerSourceBoxNumericUpDown.Maximum = new System.Decimal(new int[] {256, 0, 0, 0});
			this.m_socketsPerSourceBoxNumericUpDown.Minimum = new System.Decimal(new int[] {1, 0, 0, 0});
			this.m_socketsPerSourceBoxNumericUpDown.Name = "m_socketsPerSourceBoxNumericUpDown";
			this.m_socketsPerSourceBoxNumericUpDown.Size = new System.Drawing.Size(72, 20);
			this.m_socketsPerSourceBoxNumericUpDown.TabIndex = 22;
			this.m_socketsPerSourceBoxNumericUpDown.Value = new System.Decimal(new int[] {1, 0, 0, 0});
			this.m_socketsPerSourceBoxNumericUpDown.ValueChanged += new System.EventHandler(this.m_socketsPerSourceBoxNumericUpDown_ValueChanged);
			this.m_socketsPerSourceBoxNumericUpDown.TextChanged += new System.EventHandler(this.m_socketsPerSourceBoxNumericUpDown_ValueChanged);
			// 
			// m_socketsPerSourceBoxLabel
			// 
			this.m_socketsPerSourceBoxLabel.Location = new System.Drawing.Point(176, 216);
			this.m_socketsPerSourceBoxLabel.Name = "m_socketsPerSourceBoxLabel";
			this.m_socketsPerSourceBoxLabel.Size = new System.Drawing.Size(128, 16);
			this.m_socketsPerSourceBoxLabel.TabIndex = 21;
			this.m_socketsPerSourceBoxLabel.Text = "Sockets Per Source Box";
			// 
			// m_sourceBoxesGroupBox
			// 
			this.m_sourceBoxesGroupBox.Location = new System.Drawing.Point(8, 200);
			this.m_sourceBoxesGroupBox.Name = "m_sourceBoxesGroupBox";
			this.m_sourceBoxesGroupBox.Size = new System.Drawing.Size(304, 72);
			this.m_sourceBoxesGroupBox.TabIndex = 23;
			this.m_sourceBoxesGroupBox.TabStop = false;
			this.m_sourceBoxesGroupBox.Text = "Source Boxes";
			// 
			// m_dedicatedAmplifierGroupBox
			// 
			this.m_dedicatedAmplifierGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																										this.m_ampSelectableRadioButton,
																										this.m_ampDesignedRadioButton,
																										this.m_ampNoneRadioButton});
			this.m_dedicatedAmplifierGroupBox.Location = new System.Drawing.Point(456, 184);
			this.m_dedicatedAmplifierGroupBox.Name = "m_dedicatedAmplifierGroupBox";
			this.m_dedicatedAmplifierGroupBox.Size = new System.Drawing.Size(168, 72);
			this.m_dedicatedAmplifierGroupBox.TabIndex = 24;
			this.m_dedicatedAmplifierGroupBox.TabStop = false;
			this.m_dedicatedAmplifierGroupBox.Text = "Dedicated Amplifier Support";
			// 
			// m_ampNoneRadioButton
			// 
			this.m_ampNoneRadioButton.Location = new System.Drawing.Point(16, 16);
			this.m_ampNoneRadioButton.Name = "m_ampNoneRadioButton";
			this.m_ampNoneRadioButton.Size = new System.Drawing.Size(64, 24);
			this.m_ampNoneRadioButton.TabIndex = 0;
			this.m_ampNoneRadioButton.Text = "None";
			this.m_ampNoneRadioButton.CheckedChanged += new System.EventHandler(this.m_ampNoneRadioButton_CheckedChanged);
			// 
			// m_ampDesignedRadioButton
			// 
			this.m_ampDesignedRadioButton.Location = new System.Drawing.Point(88, 16);
			this.m_ampDesignedRadioButton.Name = "m_ampDesignedRadioButton";
			this.m_ampDesignedRadioButton.Size = new System.Drawing.Size(72, 24);
			this.m_ampDesignedRadioButton.TabIndex = 1;
			this.m_ampDesignedRadioButton.Text = "Designed";
			this.m_ampDesignedRadioButton.CheckedChanged += new System.EventHandler(this.m_ampDesignedRadioButton_CheckedChanged);
			// 
			// m_ampSelectableRadioButton
			// 
			this.m_ampSelectableRadioButton.Location = new System.Drawing.Point(16, 40);
			this.m_ampSelectableRadioButton.Name = "m_ampSelectableRadioButton";
			this.m_ampSelectableRadioButton.TabIndex = 2;
			this.m_ampSelectableRadioButton.Text = "Selectable";
			this.m_ampSelectableRadioButton.CheckedChanged += new System.EventHandler(this.m_ampSelectableRadioButton_CheckedChanged);
			// 
			// TControllerAdditionalInfoControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_dedicatedAmplifierGroupBox,
																		  this.m_socketsPerSourceBoxNumericUpDown,
																		  this.m_socketsPerSourceBoxLabel,
																		  this.m_maxSourceBoxesNumericUpDown,
																		  this.m_maxSourceBoxesLabel,
																		  this.m_supportsSubzoneCheckBox,
																		  this.m_advancedPropertiesCheckBox,
																		  this.m_needsUploadCheckBox,
																		  this.m_advancedPropertiesLabel,
																		  this.m_advancedPropertiesButton,
																		  this.m_advancedPropertiesTextBox,
																		  this.m_mainUploadSettingsButton,
																		  this.m_localUploadSettingsButton,
																		  this.m_uploaderLabel,
																		  this.m_uploaderButton,
																		  this.m_uploaderTextBox,
																		  this.m_controllerPortsGroupBox,
																		  this.m_isAllowedInLocalCheckBox,
																		  this.m_isAllowedInMainCheckBox,
																		  this.m_roomBoxGroupBox,
																		  this.m_roomBoxSupportedCheckBox,
																		  this.m_groupGroupBox,
																		  this.m_groupsSupportedCheckBox,
																		  this.m_sourceBoxesGroupBox});
			this.Name = "TControllerAdditionalInfoControl";
			this.Size = new System.Drawing.Size(632, 376);
			this.m_groupGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_groupsMaxRoomsNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_groupsMaxNumericUpDown)).EndInit();
			this.m_roomBoxGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_roomBoxSocketsNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_roomBoxesNumericUpDown)).EndInit();
			this.m_controllerPortsGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_portsNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_maxSourceBoxesNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_socketsPerSourceBoxNumericUpDown)).EndInit();
            this.m_dedicatedAmplifierGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Handlers
		/// <summary>
		/// The new state is applied to the model first so the attached-source check sees it. If the
		/// user cancels, both model and checkbox go back to the old state. Setting Checked back
		/// raises this handler again, and that second pass checks against the restored state.
		/// </summary>
		private void m_isAllowedInMainCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool isAllowedInMain = m_controllerDetails.IsAllowedInMain;
			m_controllerDetails.IsAllowedInMain = m_isAllowedInMainCheckBox.Checked;
            if (this.CheckPortsForAttachedSources())
			{
                this.Modified = true;
			}
			else
			{
				m_controllerDetails.IsAllowedInMain = isAllowedInMain;
				m_isAllowedInMainCheckBox.Checked = isAllowedInMain;
			}
			// The button follows the model rather than the checkbox event, so it also reflects a
			// reverted change.
			m_mainUploadSettingsButton.Enabled = m_controllerDetails.IsAllowedInMain;
		}

		/// <summary>
		/// This handler uses the same apply, check and revert steps as the main handler, but no
		/// button depends on this flag.
		/// </summary>
		private void m_isAllowedInLocalCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool isAllowedInLocal = m_controllerDetails.IsAllowedInLocal;
			m_controllerDetails.IsAllowedInLocal = m_isAllowedInLocalCheckBox.Checked;
            if (this.CheckPortsForAttachedSources())
			{
                this.Modified = true;
			}
			else
			{
				m_controllerDetails.IsAllowedInLocal = isAllowedInLocal;
				m_isAllowedInLocalCheckBox.Checked = isAllowedInLocal;
			}
		}

		/// <summary>
		/// Lists every port whose attached source is not allowed in a location this controller is
		/// now allowed in. Returns true when there are no conflicts, or when the user accepts
		/// removing the conflicting sources. Returns false on Cancel, and in that case nothing is
		/// removed.
		/// </summary>
		private bool CheckPortsForAttachedSources()
		{
			string reason = "";
			bool success = true;

			// For each port, the local rule is tested before the main rule. A source that fails
			// both gets two entries in the message.
			foreach (TControllerPort port in m_controllerDetails.ControllerPorts)
			{
				if (port.Source != null)
				{
					TSourceDetails sourceDetails = port.Source.SourceDetails;
					if (!sourceDetails.IsAllowedInLocal && m_controllerDetails.IsAllowedInLocal)
					{
						if (reason != "")
						{
							// Entries are separated by a comma and a new line. The final entry is
							// followed by a period in the message text.
							reason += "," + Environment.NewLine;
						}
						// The number shown is the port's own PortNumber, not its position in the
						// list.
						reason += "port " + port.PortNumber + " has attached source " + sourceDetails.SourceName + " which is not allowed in a secondary room";
					}
					if (!sourceDetails.IsAllowedInMain && m_controllerDetails.IsAllowedInMain)
					{
						if (reason != "")
						{
							reason += "," + Environment.NewLine;
						}
						reason += "port " + port.PortNumber + " has attached source " + sourceDetails.SourceName + " which is not allowed in main room";
					}
				}
			}
			if (reason != "")
			{
				// For example, two conflicts give a heading line, then "port 2 ... not allowed in
				// main room," and "port 5 ... not allowed in a secondary room.", then the line
				// about removal.
				reason = "Controller has the following problems:" + Environment.NewLine + reason + "." + Environment.NewLine + "Continuing will remove these sources.";
				// Only OK removes sources. Closing the box any other way returns false and leaves
				// every port as it was.
				if (MessageBox.Show(this, reason, "Controller Has Attached Sources", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
				{
					foreach (TControllerPort port in m_controllerDetails.ControllerPorts)
					{
						if (port.Source != null)
						{
							TSourceDetails sourceDetails = port.Source.SourceDetails;
							// The else branch clears a source that fails both rules only once.
							// Either rule alone is enough to detach it.
							if (!sourceDetails.IsAllowedInLocal && m_controllerDetails.IsAllowedInLocal)
							{
								port.Source = null;
							}
							else
							{
								if (!sourceDetails.IsAllowedInMain && m_controllerDetails.IsAllowedInMain)
								{
									port.Source = null;
								}
							}
						}
					}
					success = true;
				}
				else
				{
					success = false;
				}
			}
			return success;
		}

		/// <summary>
		/// Without room box support there is only a single set of sockets, so the room box count is
		/// hidden and the sockets field is relabeled.
		/// </summary>
		private void EnableRoomBox()
		{
			// The sockets field stays visible in both states. Only the room box count and its
			// label are hidden.
			if (m_roomBoxSupportedCheckBox.Checked)
			{
				m_roomBoxesNumericUpDown.Visible = true;
				m_roomBoxesLabel.Visible = true;
				m_roomBoxSocketsLabel.Text = "Sockets per Room Box";
			}
			else
			{
				m_roomBoxesNumericUpDown.Visible = false;
				m_roomBoxesLabel.Visible = false;
				m_roomBoxSocketsLabel.Text = "Sockets";
			}
		}

		private void m_roomBoxSupportedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The layout is updated before the model is written. Neither step depends on the
			// other.
			EnableRoomBox();
			m_controllerDetails.SupportRoomBox = m_roomBoxSupportedCheckBox.Checked;
            this.Modified = true;
		}

		private void EnableGroups()
		{
			m_groupGroupBox.Enabled = m_groupsSupportedCheckBox.Checked;
		}

		private void m_groupsSupportedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableGroups();
			m_controllerDetails.SupportsGroups = m_groupsSupportedCheckBox.Checked;
            this.Modified = true;
		}

		/// <summary>
		/// The room socket list depends on the box and socket counts, so it is rebuilt after each
		/// change.
		/// </summary>
		private void m_roomBoxesNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_controllerDetails != null)
			{
				// The control holds whole numbers in 1..256, so the conversion does not round or
				// overflow.
				m_controllerDetails.MaxRoomBoxes = Convert.ToInt32(m_roomBoxesNumericUpDown.Value);
				CreateRoomSocketsList();
                this.Modified = true;
			}
		}

		private void m_roomBoxSocketsNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_controllerDetails != null)
			{
				m_controllerDetails.SocketsPerRoomBox = Convert.ToInt32(m_roomBoxSocketsNumericUpDown.Value);
				CreateRoomSocketsList();
                this.Modified = true;
			}
		}

		private void m_groupsMaxNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_controllerDetails != null)
			{
				m_controllerDetails.MaxGroups = Convert.ToInt32(m_groupsMaxNumericUpDown.Value);
                this.Modified = true;
			}
		}

		private void m_groupsMaxRoomsNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_controllerDetails != null)
			{
				m_controllerDetails.MaxRoomsPerGroup = Convert.ToInt32(m_groupsMaxRoomsNumericUpDown.Value);
                this.Modified = true;
			}
		}

		/// <summary>
		/// Builds the list box by box, socket by socket, numbering from 1. For example, 2 boxes
		/// with 3 sockets each give 6 entries: (1,1), (1,2), (1,3), (2,1), (2,2), (2,3). The list
		/// is replaced on every call, so earlier room names are discarded.
		/// </summary>
		private void CreateRoomSocketsList()
		{
			m_controllerDetails.RoomSocketsList = new TControllerRoomSocketList();
			// The nested loops make the list length RoomBoxes × SocketsPerRoomBox. For example, 2
			// boxes with 3 sockets each give 6 entries.
			for (int roomBox = 1; roomBox <= m_controllerDetails.RoomBoxes; roomBox++)
			{
				for (int roomSocket = 1; roomSocket <= m_controllerDetails.SocketsPerRoomBox; roomSocket++)
				{
					TControllerRoomSocket controllerRoomSocket = new TControllerRoomSocket();
					controllerRoomSocket.RoomBoxNumber = roomBox;
					controllerRoomSocket.RoomSocketNumber = roomSocket;
					// RoomName is cleared on every entry, so rebuilding the list discards any
					// names assigned earlier.
					controllerRoomSocket.RoomName = null;
					// When the controller contains a dedicated amplifier, the first socket of the
					// first box is disabled.
					if ((roomSocket == 1) && (roomBox == 1))
					{
						// For example, with ContainsDedicatedAmplifier set, a 2 × 3 list has only
						// entry (1,1) disabled. With the flag clear, all six are enabled.
						controllerRoomSocket.Enabled = !m_controllerDetails.ContainsDedicatedAmplifier;
					}
					else
					{
						controllerRoomSocket.Enabled = true;
					}
					m_controllerDetails.RoomSocketsList.Add(controllerRoomSocket);
				}
			}
		}

		private void m_portsNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_controllerDetails != null)
			{
				m_controllerDetails.SourceBoxes = Convert.ToInt32(m_portsNumericUpDown.Value);
				// The port list is rebuilt at once, so the port controls always match the new
				// source-box count.
				CreateControllerPortsList();
                this.Modified = true;
			}
		}

		/// <summary>
		/// The port count is always derived as SocketsPerSourceBox × SourceBoxes, and this
		/// overwrites any value set before the call. For example, 4 sockets × 3 boxes gives 12
		/// ports.
		/// </summary>
		private void CreateControllerPortsList()
		{
            m_controllerDetails.NumberOfControllerPorts = m_controllerDetails.SocketsPerSourceBox * m_controllerDetails.SourceBoxes;
			TControllerPortList controllerPortList = new TControllerPortList();
			int counter = 0;

			// Existing ports, with their attached sources, are kept in order up to the new count.
			// Ports beyond the new count are dropped.
			foreach (TControllerPort controllerPort in m_controllerDetails.ControllerPorts)
			{
				counter++;
				// When shrinking, for example from 12 ports to 8, ports 1 to 8 are kept. The
				// counter still ends at 12, so the loop below adds nothing.
				if (counter <= m_controllerDetails.NumberOfControllerPorts)
				{
					controllerPortList.Add(controllerPort);
				}
			}
			// Missing ports are appended with numbers continuing from the existing count. For
			// example, growing from 8 to 12 adds ports 9 through 12, each with no source.
			while (counter < m_controllerDetails.NumberOfControllerPorts)
			{
				counter++;
				// New numbers come from the count of existing entries, not from their PortNumber
				// values.
				controllerPortList.Add(new TControllerPort(null, counter, "", true, new ArrayList()));
			}
			m_controllerDetails.ControllerPorts = controllerPortList;

			// The visible list is rebuilt from the new port list. Each port control reports its
			// edits through PortSettingsChanged, which marks this editor modified.
			m_controllerPortListControl.Clear();
			foreach (TControllerPort port in m_controllerDetails.ControllerPorts)
			{
				TControllerPortControl controllerPortControl = new TControllerPortControl(port, m_controllerDetails);
				// Each new control reports through this handler. The old controls are removed with
				// Clear before the new ones are added.
				controllerPortControl.PortChanged += new EventHandler(PortSettingsChanged);
				m_controllerPortListControl.Add(controllerPortControl);
			}
		}

		private void PortSettingsChanged(object sender, EventArgs e)
		{
            // Port edits only set Modified here. The port objects themselves are shared with
            // m_controllerDetails.ControllerPorts.
            this.Modified = true;
		}

		/// <summary>
		/// An empty result leaves the current uploader and the Modified flag unchanged.
		/// </summary>
		private void m_uploaderButton_Click(object sender, System.EventArgs e)
		{
			// The picker receives the product name, which is null after MakeUnique.
			string reflectionName = TReflectionNameForm.GetReflectionName(this, "Peldevio.Ixtavo.UploadInterfaces.TControllerUploader", "Uploader for Controller", m_controllerDetails.ProductName, false);
			if (reflectionName != "")
			{
				m_controllerDetails.ControllerUploaderReflectionName = reflectionName;
				// The model and the read-only text box are updated together, so they show the same
				// name.
				m_uploaderTextBox.Text = reflectionName;
                this.Modified = true;
			}
		}

		/// <summary>
		/// The dialog edits a separate data object. Values are copied back into the model only on
		/// OK, so Cancel leaves the main upload settings untouched.
		/// </summary>
		private void m_mainUploadSettingsButton_Click(object sender, System.EventArgs e)
		{
			TUploadControllerDataForm.UploadControllerData uploadControllerData = new TUploadControllerDataForm.UploadControllerData();
			uploadControllerData.Text = "Main Upload Settings";
			uploadControllerData.DriverRam = m_controllerDetails.UploadMainDriverRam;
			uploadControllerData.DriverAddr = m_controllerDetails.UploadMainDriverAddr;
			uploadControllerData.DriverData = m_controllerDetails.UploadMainDriverData;
			uploadControllerData.DriverDlist = m_controllerDetails.UploadMainDriverDList;
			uploadControllerData.ProductInfo = m_controllerDetails.UploadMainProductInfo;
			// After OK the values are read back from the same object handed to the form, so the
			// form writes its edits into that object.
			TUploadControllerDataForm uploadControllerDataForm = new TUploadControllerDataForm(uploadControllerData);
			if (uploadControllerDataForm.ShowDialog(this) == DialogResult.OK)
			{
				m_controllerDetails.UploadMainDriverRam = uploadControllerData.DriverRam;
				m_controllerDetails.UploadMainDriverAddr = uploadControllerData.DriverAddr;
				m_controllerDetails.UploadMainDriverData = uploadControllerData.DriverData;
				m_controllerDetails.UploadMainDriverDList = uploadControllerData.DriverDlist;
				m_controllerDetails.UploadMainProductInfo = uploadControllerData.ProductInfo;
                this.Modified = true;
			}
		}

		/// <summary>
		/// Same as the main settings, but for the local upload fields. Only OK writes back.
		/// </summary>
		private void m_localUploadSettingsButton_Click(object sender, System.EventArgs e)
		{
			TUploadControllerDataForm.UploadControllerData uploadControllerData = new TUploadControllerDataForm.UploadControllerData();
			uploadControllerData.Text = "Local Upload Settings";
			uploadControllerData.DriverRam = m_controllerDetails.UploadLocalDriverRam;
			uploadControllerData.DriverAddr = m_controllerDetails.UploadLocalDriverAddr;
			uploadControllerData.DriverData = m_controllerDetails.UploadLocalDriverData;
			uploadControllerData.DriverDlist = m_controllerDetails.UploadLocalDriverDList;
			uploadControllerData.ProductInfo = m_controllerDetails.UploadLocalProductInfo;
			// The local fields are copied in and out exactly as the main fields are. Only the
			// UploadLocal properties are touched.
			TUploadControllerDataForm uploadControllerDataForm = new TUploadControllerDataForm(uploadControllerData);
			if (uploadControllerDataForm.ShowDialog(this) == DialogResult.OK)
			{
				m_controllerDetails.UploadLocalDriverRam = uploadControllerData.DriverRam;
				m_controllerDetails.UploadLocalDriverAddr = uploadControllerData.DriverAddr;
				m_controllerDetails.UploadLocalDriverData = uploadControllerData.DriverData;
				m_controllerDetails.UploadLocalDriverDList = uploadControllerData.DriverDlist;
				m_controllerDetails.UploadLocalProductInfo = uploadControllerData.ProductInfo;
                this.Modified = true;
			}
		}

		private void m_supportsSubzoneCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
            // This flag has no dependent controls, so only the model and Modified change.
            m_controllerDetails.SupportsSubzone = this.m_supportsSubzoneCheckBox.Checked;
            this.Modified = true;
		}

		private void m_advancedPropertiesCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
            m_controllerDetails.AdvancedProperties = this.m_advancedPropertiesCheckBox.Checked;
            // The button is enabled from the model value just written, matching how
            // PopulateControllerInfo sets it.
            this.m_advancedPropertiesButton.Enabled = m_controllerDetails.AdvancedProperties;
            this.Modified = true;
		}

        private void m_advancedPropertiesButton_Click(object sender, System.EventArgs e)
		{
			// An empty result leaves the current control name and the Modified flag unchanged.
			string reflectionName = TReflectionNameForm.GetReflectionName(this, "Peldevio.Ixtavo.PropertiesControls.TControllerPropertiesControl", "Advanced Properties Control for Controller", m_controllerDetails.ProductName, false);
			if (reflectionName != "")
			{
                m_controllerDetails.AdvancedPropertiesControlReflectionName = reflectionName;
                this.m_advancedPropertiesTextBox.Text = reflectionName;
                this.Modified = true;
			}
		}

		private void m_needsUploadCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
            // Changing NeedsUpload does not enable or disable either upload settings button.
            m_controllerDetails.NeedsUpload = m_needsUploadCheckBox.Checked;
            this.Modified = true;
		}

		private void m_maxSourceBoxesNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (m_controllerDetails != null)
			{
				// The port list is not rebuilt here, because the port count uses only SourceBoxes
				// and SocketsPerSourceBox.
				m_controllerDetails.MaxSourceBoxes = Convert.ToInt32(m_maxSourceBoxesNumericUpDown.Value);
                this.Modified = true;
			}
		}

		/// <summary>
		/// Changing the sockets per source box changes the derived port count, so the ports are
		/// rebuilt.
		/// </summary>
		private void m_socketsPerSourceBoxNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (m_controllerDetails != null)
			{
				m_controllerDetails.SocketsPerSourceBox = Convert.ToInt32(m_socketsPerSourceBoxNumericUpDown.Value);
				// For example, raising sockets per box from 4 to 5 with 3 boxes grows the port
				// list from 12 to 15 entries.
				CreateControllerPortsList();
                this.Modified = true;
			}
		}

        /// <summary>
        /// Maps the three radio buttons onto two flags. Designed sets only
        /// ContainsDedicatedAmplifier, Selectable sets only SupportsDedicatedAmplifier, and None
        /// clears both. The flags are read from whichever button is checked, not from the sender.
        /// This makes the result the same whether the call comes from the button being unchecked or
        /// from the one being checked.
        /// </summary>
        private void DedicatedAmplifierSettings()
        {
            // The buttons are tested in the same order of precedence as PopulateControllerInfo
            // reads the flags: Selectable, then Designed, then None.
            if (this.m_ampSelectableRadioButton.Checked == true)
            {
                m_controllerDetails.SupportsDedicatedAmplifier = true;
                m_controllerDetails.ContainsDedicatedAmplifier = false;
            }
            else
            {
                if (this.m_ampDesignedRadioButton.Checked == true)
                {
                    m_controllerDetails.SupportsDedicatedAmplifier = false;
                    m_controllerDetails.ContainsDedicatedAmplifier = true;
                }
                else
                {
                    m_controllerDetails.SupportsDedicatedAmplifier = false;
                    m_controllerDetails.ContainsDedicatedAmplifier = false;
                }
            }
            // Modified is set even when the flags end up as they were, for example on the second
            // of the two calls one selection raises.
            this.Modified = true;
        }

        /// <summary>
        /// One selection raises CheckedChanged on the button being unchecked and on the one being
        /// checked. DedicatedAmplifierSettings therefore runs twice, with the same result both
        /// times.
        /// </summary>
        private void m_ampSelectableRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            DedicatedAmplifierSettings();
        }

        private void m_ampNoneRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // This also runs when PopulateControllerInfo checks a button, so loading the amplifier
            // setting marks the editor modified.
            DedicatedAmplifierSettings();
        }

        private void m_ampDesignedRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // All three handlers do the same work, so the sender makes no difference to the
            // result.
            DedicatedAmplifierSettings();
        }
        #endregion
	}
}
