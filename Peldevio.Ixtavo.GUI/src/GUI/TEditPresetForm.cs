/*
 * Runs a modal dialog that edits one tuner preset in place: its name, whether it is a DAB, aerial
 * or cable preset, the band and frequency for aerial and cable, the DAB station ID and which type
 * is selected. The constructor copies the preset into the controls and restricts the allowed
 * types. Each edit then reaches EnableOKButton, directly or through a TextChanged event, and that
 * method re-runs the whole validation to enable or disable OK. KeyPress filters limit what can be
 * typed, and static validators check the full text. Only the OK click writes the controls back
 * into the preset.
 */
namespace Peldevio.Ixtavo.GUI {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Peldevio;
    using Peldevio.ApplicationBlocks.DocumentView;

#pragma warning  disable 105
    using System.Globalization;
#pragma warning restore 105

    public class TEditPresetForm : System.Windows.Forms.Form {
        #region Fields
        /// <summary>
        /// Setting this property recomputes the radio selection and the OK state, since both depend
        /// on it.
        /// </summary>
        public bool ShowSelectedPresetType {
            get {
                return m_showSelectedPresetType;
            }
            set {
                // The field is written first because CheckSelectionButton and EnableOKButton both
                // read it.
                m_showSelectedPresetType = value;
                m_selectedPresetGroupBox.Visible = value;
                CheckSelectionButton();
                EnableOKButton();
            }
        }
        /// <summary>
        /// Starts false, so a selected type is not needed for OK until the property is set. The
        /// group box keeps its designer visibility until the property is assigned.
        /// </summary>
        private bool m_showSelectedPresetType = false;

        /// <summary>
        /// EnableOKButton treats every result other than Valid alike, so TooBig and TooSmall only
        /// keep the reason apart.
        /// </summary>
        private enum FrequencyValid { Valid, Invalid, TooBig, TooSmall };

        private System.Windows.Forms.CheckBox m_cableCheckBox;
        private System.Windows.Forms.CheckBox m_aerialCheckBox;
        private System.Windows.Forms.ComboBox m_cableBandComboBox;
        private System.Windows.Forms.GroupBox m_aerialGroupBox;
        private System.Windows.Forms.GroupBox m_cableGroupBox;
        private System.Windows.Forms.ComboBox m_aerialBandComboBox;
        private System.Windows.Forms.TextBox m_nameTextBox;
        private System.Windows.Forms.Label m_nameLabel;
        private System.Windows.Forms.Label m_cableFrequencyLabel;
        private System.Windows.Forms.Label m_cableBandLabel;
        private System.Windows.Forms.TextBox m_aerialFrequencyTextBox;
        private System.Windows.Forms.Label m_aerialBandLabel;
        private System.Windows.Forms.Label m_AerialFrequencyLabel;
        private System.Windows.Forms.TextBox m_cableFrequencyTextBox;
        private System.Windows.Forms.RadioButton m_aerialRadioButton;
        private System.Windows.Forms.RadioButton m_cableRadioButton;
        private System.Windows.Forms.GroupBox m_selectedPresetGroupBox;
        private System.Windows.Forms.Button m_cancelButton;
        private System.Windows.Forms.Button m_okButton;

        /// <summary>
        /// The preset being edited. It is changed in place, and only by m_okButton_Click.
        /// </summary>
        private TPreset m_preset;
        /// <summary>
        /// The types this dialog may edit. It limits which of the aerial and cable check boxes stay
        /// enabled, and which radio button CheckSelectionButton checks automatically.
        /// </summary>
        private TPreset.PresetType m_presetType;
        /// <summary>
        /// Used only for the name-uniqueness check. It may be null, and then every name counts as
        /// unique.
        /// </summary>
        private TPresetTable m_presetTable;
        private System.Windows.Forms.Label m_aerialRangeLabel;
        private System.Windows.Forms.Label m_cableRangeLabel;
        private System.Windows.Forms.TextBox m_dabStationIDTextBox;
        private System.Windows.Forms.GroupBox m_dabGroupBox;
        private System.Windows.Forms.Label m_dabStationIDLabel;
        private System.Windows.Forms.CheckBox m_dabCheckBox;

		private System.ComponentModel.Container components = null;
		#endregion Fields

        #region Management
        public TEditPresetForm(TPreset preset, TPresetTable presetTable, TPreset.PresetType presetType)
		{
			// InitializeComponent must run first: it creates the controls and attaches the
			// handlers that the assignments below trigger.
			InitializeComponent();
            m_preset = preset;
            m_presetTable = presetTable;
            m_presetType = presetType;

            // This raises TextChanged and so EnableOKButton. The DAB group is still enabled from
            // the designer, so that first check only tests the station ID.
            m_nameTextBox.Text = preset.Name;
            // The CheckedChanged handlers run during these assignments and call EnableOKButton, so
            // m_preset and m_presetTable must already be set. Checking aerial or cable afterwards
            // clears the DAB box.
            m_dabGroupBox.Enabled = m_dabCheckBox.Checked = (preset.ValidType == TPreset.PresetType.Dab);
            m_aerialCheckBox.Checked = (preset.ValidType == TPreset.PresetType.Aerial || preset.ValidType == TPreset.PresetType.CableAerial);
            m_cableCheckBox.Checked = (preset.ValidType == TPreset.PresetType.Cable || preset.ValidType == TPreset.PresetType.CableAerial);
            m_aerialGroupBox.Enabled = m_aerialCheckBox.Checked;                
            m_cableGroupBox.Enabled = m_cableCheckBox.Checked;    
            // With CableAerial both assignments run, but the two radio buttons share a group box, so
            // checking cable unchecks aerial and cable ends up selected.
            m_aerialRadioButton.Checked = (preset.SelectedType == TPreset.PresetType.Aerial || preset.SelectedType == TPreset.PresetType.CableAerial);
            m_cableRadioButton.Checked = (preset.SelectedType == TPreset.PresetType.Cable || preset.SelectedType == TPreset.PresetType.CableAerial);
            // A radio button is usable only when its type is checked, which matches what the check
            // box handlers keep up later.
            m_cableRadioButton.Enabled = m_cableCheckBox.Checked;
            m_aerialRadioButton.Enabled = m_aerialCheckBox.Checked;

            // Item i of each list must describe band value i, because SelectedIndex is cast
            // straight to PresetBand. With min 500, max 1600 and multiplier 10, the text reads
            // "(50-160", then the unit, then ")".
            foreach (TPreset.PresetBand currentBand in TPreset.PresetBands) {
                string bandString = 
                    TPreset.FrequencyBand[(int)currentBand] + 
                    " (" + 
                    ((double)TPreset.FrequencyMin[(int)currentBand] / (double)TPreset.FrequencyMultiplier[(int)currentBand]).ToString() + 
                    "-" + 
                    ((double)TPreset.FrequencyMax[(int)currentBand] / (double)TPreset.FrequencyMultiplier[(int)currentBand]).ToString() + 
                    TPreset.FrequencyRange[(int)currentBand] + 
                    ")";

                m_aerialBandComboBox.Items.Add(bandString);
                m_cableBandComboBox.Items.Add(bandString);
            }

            // Setting SelectedIndex raises SelectedIndexChanged, which fills the frequency box
            // with the band minimum and sets the unit label. The stored frequencies below must
            // therefore be written after this step, or they would be overwritten. A stored
            // frequency of zero leaves the band minimum in place.
            m_aerialBandComboBox.SelectedIndex = (int)(preset.AerialBand);
            m_cableBandComboBox.SelectedIndex = (int)(preset.CableBand);

            m_dabStationIDTextBox.Text = preset.DabStationID;

            if (preset.AerialFrequency != 0) {
                    m_aerialFrequencyTextBox.Text = ((double)preset.AerialFrequency / (double)TPreset.FrequencyMultiplier[(int)(preset.AerialBand)]).ToString();
                }

            if (preset.CableFrequency != 0) {
                m_cableFrequencyTextBox.Text = ((double)preset.CableFrequency / (double)TPreset.FrequencyMultiplier[(int)(preset.CableBand)]).ToString();
            }

            // Check whether allowed to edit preset type
            if (m_presetType != TPreset.PresetType.Aerial && m_presetType != TPreset.PresetType.CableAerial) {
                m_aerialCheckBox.Checked = false;
                m_aerialCheckBox.Enabled = false;
            }
            if (m_presetType != TPreset.PresetType.Cable && m_presetType != TPreset.PresetType.CableAerial) {
                m_cableCheckBox.Checked = false;
                m_cableCheckBox.Enabled = false;
            }
            
            // CheckedChanged fires only when a value changes, so the assignments above may have
            // left the OK state unset. This final call brings it up to date.
            EnableOKButton();
        }

        /// <summary>
        /// Disposes the designer component container and then the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
        #endregion Management

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_nameTextBox = new System.Windows.Forms.TextBox();
            this.m_nameLabel = new System.Windows.Forms.Label();
            this.m_aerialFrequencyTextBox = new System.Windows.Forms.TextBox();
            this.m_cableFrequencyLabel = new System.Windows.Forms.Label();
            this.m_cableBandLabel = new System.Windows.Forms.Label();
            this.m_cableCheckBox = new System.Windows.Forms.CheckBox();
            this.m_aerialCheckBox = new System.Windows.Forms.CheckBox();
            this.m_aerialBandLabel = new System.Windows.Forms.Label();
            this.m_cableBandComboBox = new System.Windows.Forms.ComboBox();
            this.m_AerialFrequencyLabel = new System.Windows.Forms.Label();
            this.m_cableFrequencyTextBox = new System.Windows.Forms.TextBox();
            this.m_aerialGroupBox = new System.Windows.Forms.GroupBox();
            this.m_aerialBandComboBox = new System.Windows.Forms.ComboBox();
            this.m_aerialRangeLabel = new System.Windows.Forms.Label();
            this.m_cableGroupBox = new System.Windows.Forms.GroupBox();
            this.m_cableRangeLabel = new System.Windows.Forms.Label();
            this.m_aerialRadioButton = new System.Windows.Forms.RadioButton();
            this.m_cableRadioButton = new System.Windows.Forms.RadioButton();
            this.m_selectedPresetGroupBox = new System.Windows.Forms.GroupBox();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_dabGroupBox = new System.Windows.Forms.GroupBox();
            this.m_dabStationIDLabel = new System.Windows.Forms.Label();
            this.m_dabStationIDTextBox = new System.Windows.Forms.TextBox();
            this.m_dabCheckBox = new System.Windows.Forms.CheckBox();
            this.m_aerialGroupBox.SuspendLayout();
            this.m_cableGroupBox.SuspendLayout();
            this.m_selectedPresetGroupBox.SuspendLayout();
            this.m_dabGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_nameTextBox
            // 
            this.m_nameTextBox.Font = new System.Drawing.Font("Arial", 9.75F);
            this.m_nameTextBox.Location = new System.Drawing.Point(72, 24);
            this.m_nameTextBox.MaxLength = 6;
            this.m_nameTextBox.Name = "m_nameTextBox";
            this.m_nameTextBox.TabIndex = 0;
            this.m_nameTextBox.Text = "";
            this.m_nameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_nameTextBox_KeyPress);
            this.m_nameTextBox.TextChanged += new System.EventHandler(this.m_nameTextBox_TextChanged);
            // 
            // m_nameLabel
            // 
            this.m_nameLabel.Location = new System.Drawing.Point(16, 24);
            this.m_nameLabel.Name = "m_nameLabel";
            this.m_nameLabel.Size = new System.Drawing.Size(48, 16);
            this.m_nameLabel.TabIndex = 1;
            this.m_nameLabel.Text = "Name";
            // 
            // m_aerialFrequencyTextBox
            // 
            this.m_aerialFrequencyTextBox.Font = new System.Drawing.Font("Arial", 9.75F);
            this.m_aerialFrequencyTextBox.Location = new System.Drawing.Point(105, 64);
            this.m_aerialFrequencyTextBox.Name = "m_aerialFrequencyTextBox";
            this.m_aerialFrequencyTextBox.Size = new System.Drawing.Size(55, 22);
            this.m_aerialFrequencyTextBox.TabIndex = 5;
            this.m_aerialFrequencyTextBox.Text = "";
            this.m_aerialFrequencyTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_aerialFrequencyTextBox_KeyPress);
            this.m_aerialFrequencyTextBox.TextChanged += new System.EventHandler(this.m_aerialFrequencyTextBox_TextChanged);
            // 
            // m_cableFrequencyLabel
            // 
            this.m_cableFrequencyLabel.Location = new System.Drawing.Point(16, 64);
            this.m_cableFrequencyLabel.Name = "m_cableFrequencyLabel";
            this.m_cableFrequencyLabel.Size = new System.Drawing.Size(88, 16);
            this.m_cableFrequencyLabel.TabIndex = 3;
            this.m_cableFrequencyLabel.Text = "Frequency";
            // 
            // m_cableBandLabel
            // 
            this.m_cableBandLabel.Location = new System.Drawing.Point(8, 24);
            this.m_cableBandLabel.Name = "m_cableBandLabel";
            this.m_cableBandLabel.Size = new System.Drawing.Size(44, 24);
            this.m_cableBandLabel.TabIndex = 5;
            this.m_cableBandLabel.Text = "Band";
            this.m_cableBandLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_cableCheckBox
            // 
            this.m_cableCheckBox.Location = new System.Drawing.Point(248, 72);
            this.m_cableCheckBox.Name = "m_cableCheckBox";
            this.m_cableCheckBox.Size = new System.Drawing.Size(112, 16);
            this.m_cableCheckBox.TabIndex = 6;
            this.m_cableCheckBox.Text = "Cable Preset";
            this.m_cableCheckBox.CheckedChanged += new System.EventHandler(this.m_cableCheckBox_CheckedChanged);
            // 
            // m_aerialCheckBox
            // 
            this.m_aerialCheckBox.Location = new System.Drawing.Point(16, 72);
            this.m_aerialCheckBox.Name = "m_aerialCheckBox";
            this.m_aerialCheckBox.Size = new System.Drawing.Size(112, 16);
            this.m_aerialCheckBox.TabIndex = 2;
            this.m_aerialCheckBox.Text = "Aerial Preset";
            this.m_aerialCheckBox.CheckedChanged += new System.EventHandler(this.m_aerialCheckBox_CheckedChanged);
            // 
            // m_aerialBandLabel
            // 
            this.m_aerialBandLabel.Location = new System.Drawing.Point(8, 24);
            this.m_aerialBandLabel.Name = "m_aerialBandLabel";
            this.m_aerialBandLabel.Size = new System.Drawing.Size(44, 24);
            this.m_aerialBandLabel.TabIndex = 11;
            this.m_aerialBandLabel.Text = "Band";
            this.m_aerialBandLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_cableBandComboBox
            // 
            this.m_cableBandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cableBandComboBox.Font = new System.Drawing.Font("Arial", 9.75F);
            this.m_cableBandComboBox.Location = new System.Drawing.Point(56, 24);
            this.m_cableBandComboBox.Name = "m_cableBandComboBox";
            this.m_cableBandComboBox.Size = new System.Drawing.Size(160, 24);
            this.m_cableBandComboBox.TabIndex = 8;
            this.m_cableBandComboBox.SelectedIndexChanged += new System.EventHandler(this.m_cableBandComboBox_SelectedIndexChanged);
            // 
            // m_AerialFrequencyLabel
            // 
            this.m_AerialFrequencyLabel.Location = new System.Drawing.Point(16, 64);
            this.m_AerialFrequencyLabel.Name = "m_AerialFrequencyLabel";
            this.m_AerialFrequencyLabel.Size = new System.Drawing.Size(88, 16);
            this.m_AerialFrequencyLabel.TabIndex = 9;
            this.m_AerialFrequencyLabel.Text = "Frequency";
            // 
            // m_cableFrequencyTextBox
            // 
            this.m_cableFrequencyTextBox.Font = new System.Drawing.Font("Arial", 9.75F);
            this.m_cableFrequencyTextBox.Location = new System.Drawing.Point(105, 64);
            this.m_cableFrequencyTextBox.Name = "m_cableFrequencyTextBox";
            this.m_cableFrequencyTextBox.Size = new System.Drawing.Size(47, 22);
            this.m_cableFrequencyTextBox.TabIndex = 9;
            this.m_cableFrequencyTextBox.Text = "";
            this.m_cableFrequencyTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_cableFrequencyTextBox_KeyPress);
            this.m_cableFrequencyTextBox.TextChanged += new System.EventHandler(this.m_cableFrequencyTextBox_TextChanged);
            // 
            // m_aerialGroupBox
            // 
            this.m_aerialGroupBox.Controls.Add(this.m_AerialFrequencyLabel);
            this.m_aerialGroupBox.Controls.Add(this.m_aerialFrequencyTextBox);
            this.m_aerialGroupBox.Controls.Add(this.m_aerialBandComboBox);
            this.m_aerialGroupBox.Controls.Add(this.m_aerialBandLabel);
            this.m_aerialGroupBox.Controls.Add(this.m_aerialRangeLabel);
            this.m_aerialGroupBox.Location = new System.Drawing.Point(16, 88);
            this.m_aerialGroupBox.Name = "m_aerialGroupBox";
            this.m_aerialGroupBox.Size = new System.Drawing.Size(232, 100);
            this.m_aerialGroupBox.TabIndex = 3;
            this.m_aerialGroupBox.TabStop = false;
            this.m_aerialGroupBox.Text = "Aerial Preset Settings";
            // 
            // m_aerialBandComboBox
            // 
            this.m_aerialBandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_aerialBandComboBox.Font = new System.Drawing.Font("Arial", 9.75F);
            this.m_aerialBandComboBox.Location = new System.Drawing.Point(56, 24);
            this.m_aerialBandComboBox.Name = "m_aerialBandComboBox";
            this.m_aerialBandComboBox.Size = new System.Drawing.Size(160, 24);
            this.m_aerialBandComboBox.TabIndex = 4;
            this.m_aerialBandComboBox.SelectedIndexChanged += new System.EventHandler(this.m_aerialBandComboBox_SelectedIndexChanged);
            // 
            // m_aerialRangeLabel
            // 
            this.m_aerialRangeLabel.Location = new System.Drawing.Point(168, 64);
            this.m_aerialRangeLabel.Name = "m_aerialRangeLabel";
            this.m_aerialRangeLabel.Size = new System.Drawing.Size(40, 24);
            this.m_aerialRangeLabel.TabIndex = 15;
            this.m_aerialRangeLabel.Text = "Hz";
            this.m_aerialRangeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_cableGroupBox
            // 
            this.m_cableGroupBox.Controls.Add(this.m_cableBandComboBox);
            this.m_cableGroupBox.Controls.Add(this.m_cableBandLabel);
            this.m_cableGroupBox.Controls.Add(this.m_cableFrequencyLabel);
            this.m_cableGroupBox.Controls.Add(this.m_cableFrequencyTextBox);
            this.m_cableGroupBox.Controls.Add(this.m_cableRangeLabel);
            this.m_cableGroupBox.Location = new System.Drawing.Point(248, 88);
            this.m_cableGroupBox.Name = "m_cableGroupBox";
            this.m_cableGroupBox.Size = new System.Drawing.Size(232, 100);
            this.m_cableGroupBox.TabIndex = 7;
            this.m_cableGroupBox.TabStop = false;
            this.m_cableGroupBox.Text = "Cable Preset Settings";
            // 
            // m_cableRangeLabel
            // 
            this.m_cableRangeLabel.Location = new System.Drawing.Point(168, 64);
            this.m_cableRangeLabel.Name = "m_cableRangeLabel";
            this.m_cableRangeLabel.Size = new System.Drawing.Size(40, 24);
            this.m_cableRangeLabel.TabIndex = 16;
            this.m_cableRangeLabel.Text = "Hz";
            this.m_cableRangeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_aerialRadioButton
            // 
            this.m_aerialRadioButton.Location = new System.Drawing.Point(8, 16);
            this.m_aerialRadioButton.Name = "m_aerialRadioButton";
            this.m_aerialRadioButton.Size = new System.Drawing.Size(144, 24);
            this.m_aerialRadioButton.TabIndex = 14;
            this.m_aerialRadioButton.Text = "Use Aerial Preset";
            this.m_aerialRadioButton.CheckedChanged += new System.EventHandler(this.m_aerialRadioButton_CheckedChanged);
            // 
            // m_cableRadioButton
            // 
            this.m_cableRadioButton.Location = new System.Drawing.Point(144, 16);
            this.m_cableRadioButton.Name = "m_cableRadioButton";
            this.m_cableRadioButton.Size = new System.Drawing.Size(136, 24);
            this.m_cableRadioButton.TabIndex = 15;
            this.m_cableRadioButton.Text = "Use Cable Preset";
            this.m_cableRadioButton.CheckedChanged += new System.EventHandler(this.m_cableRadioButton_CheckedChanged);
            // 
            // m_selectedPresetGroupBox
            // 
            this.m_selectedPresetGroupBox.Controls.Add(this.m_cableRadioButton);
            this.m_selectedPresetGroupBox.Controls.Add(this.m_aerialRadioButton);
            this.m_selectedPresetGroupBox.Location = new System.Drawing.Point(192, 8);
            this.m_selectedPresetGroupBox.Name = "m_selectedPresetGroupBox";
            this.m_selectedPresetGroupBox.Size = new System.Drawing.Size(288, 48);
            this.m_selectedPresetGroupBox.TabIndex = 1;
            this.m_selectedPresetGroupBox.TabStop = false;
            this.m_selectedPresetGroupBox.Text = "Selected Preset";
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelButton.Location = new System.Drawing.Point(400, 256);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.TabIndex = 11;
            this.m_cancelButton.Text = "&Cancel";
            // 
            // m_okButton
            // 
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_okButton.Location = new System.Drawing.Point(320, 256);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.TabIndex = 10;
            this.m_okButton.Text = "&OK";
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_dabGroupBox
            // 
            this.m_dabGroupBox.Controls.Add(this.m_dabStationIDLabel);
            this.m_dabGroupBox.Controls.Add(this.m_dabStationIDTextBox);
            this.m_dabGroupBox.Location = new System.Drawing.Point(16, 224);
            this.m_dabGroupBox.Name = "m_dabGroupBox";
            this.m_dabGroupBox.Size = new System.Drawing.Size(232, 56);
            this.m_dabGroupBox.TabIndex = 12;
            this.m_dabGroupBox.TabStop = false;
            this.m_dabGroupBox.Text = "DAB Preset Settings";
            // 
            // m_dabStationIDLabel
            // 
            this.m_dabStationIDLabel.Location = new System.Drawing.Point(16, 32);
            this.m_dabStationIDLabel.Name = "m_dabStationIDLabel";
            this.m_dabStationIDLabel.Size = new System.Drawing.Size(88, 16);
            this.m_dabStationIDLabel.TabIndex = 3;
            this.m_dabStationIDLabel.Text = "Station ID";
            // 
            // m_dabStationIDTextBox
            // 
            this.m_dabStationIDTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.m_dabStationIDTextBox.Font = new System.Drawing.Font("Arial", 9.75F);
            this.m_dabStationIDTextBox.Location = new System.Drawing.Point(104, 24);
            this.m_dabStationIDTextBox.MaxLength = 8;
            this.m_dabStationIDTextBox.Name = "m_dabStationIDTextBox";
            this.m_dabStationIDTextBox.Size = new System.Drawing.Size(80, 22);
            this.m_dabStationIDTextBox.TabIndex = 9;
            this.m_dabStationIDTextBox.Text = "";
            this.m_dabStationIDTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_dabStationIDTextBox_KeyPress);
            this.m_dabStationIDTextBox.TextChanged += new System.EventHandler(this.m_dabStationIDTextBox_TextChanged);
            // 
            // m_dabCheckBox
            // 
            this.m_dabCheckBox.Location = new System.Drawing.Point(16, 208);
            this.m_dabCheckBox.Name = "m_dabCheckBox";
            this.m_dabCheckBox.Size = new System.Drawing.Size(112, 16);
            this.m_dabCheckBox.TabIndex = 13;
            this.m_dabCheckBox.Text = "DAB Preset";
            this.m_dabCheckBox.CheckedChanged += new System.EventHandler(this.m_dabCheckBox_CheckedChanged);
            // 
            // TEditPresetForm
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(490, 295);
            this.ControlBox = false;
            this.Controls.Add(this.m_dabCheckBox);
            this.Controls.Add(this.m_dabGroupBox);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_cableGroupBox);
            this.Controls.Add(this.m_aerialGroupBox);
            this.Controls.Add(this.m_aerialCheckBox);
            this.Controls.Add(this.m_cableCheckBox);
            this.Controls.Add(this.m_nameLabel);
            this.Controls.Add(this.m_nameTextBox);
            this.Controls.Add(this.m_selectedPresetGroupBox);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TEditPresetForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Tuner Preset";
            this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
            this.m_aerialGroupBox.ResumeLayout(false);
            this.m_cableGroupBox.ResumeLayout(false);
            this.m_selectedPresetGroupBox.ResumeLayout(false);
            this.m_dabGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        #region Methods
        /// <summary>
        /// Works out the OK state from scratch each time, using only the current control values,
        /// and its one side effect is setting m_okButton.Enabled. Because of that, any handler can
        /// call it without raising further events.
        /// </summary>
        private void EnableOKButton() {
            bool enabled = true;
            // Becomes true once any of the DAB, aerial or cable groups is enabled. Without one of
            // them, there is nothing to save.
            bool frequencyFieldEnabled = false;

            // The name checks always run. Failing either one disables OK, whatever type is chosen.
            if (!NameIsValid(m_nameTextBox.Text)) {
                enabled = false;
            }

            if (!NameIsUnique(m_nameTextBox.Text, m_presetTable, m_preset)) {
                enabled = false;
            }

            // A DAB preset is judged only on its station ID. Aerial, cable and the radio selection
            // are ignored while the DAB group is enabled.
            if (m_dabGroupBox.Enabled) {
                frequencyFieldEnabled = true;
                if (!StationIDIsValid(m_dabStationIDTextBox.Text)) {
                    enabled = false;
                }
            }
            else {
                if (m_aerialGroupBox.Enabled) {
                    frequencyFieldEnabled = true;
                    // While the band lists are still empty, SelectedIndex is -1. The table lookup
                    // then throws inside FrequencyIsValid's try, and the field counts as Invalid.
                    if (FrequencyIsValid(m_aerialFrequencyTextBox.Text, (TPreset.PresetBand)m_aerialBandComboBox.SelectedIndex) != FrequencyValid.Valid) {
                        enabled = false;
                    }
                }
                // Cable is checked on its own, so with both types enabled, both frequencies must
                // be Valid.
                if (m_cableGroupBox.Enabled) {
                    frequencyFieldEnabled = true;
                    if (FrequencyIsValid(m_cableFrequencyTextBox.Text, (TPreset.PresetBand)m_cableBandComboBox.SelectedIndex) != FrequencyValid.Valid) {
                        enabled = false;
                    }
                }
                // A selected type is required only when the selection group is shown.
                if (m_showSelectedPresetType) {
                    if (!m_aerialRadioButton.Checked && !m_cableRadioButton.Checked) {
                        enabled = false;
                    }
                }
            }

            // OK stays disabled when none of DAB, aerial or cable is enabled.
            if (!frequencyFieldEnabled) {
                enabled = false;
            }

            m_okButton.Enabled = enabled;
        }

        /// <summary>
        /// The text must not be null, since Length is read at once. Example: "00A1FF3C" passes,
        /// "00a1ff3c" fails on the lowercase letters, and "00A1FF3" fails on length.
        /// </summary>
        public static bool StationIDIsValid(string text) {
            bool returnVal = false;
            // The ID must be exactly eight characters, each 0-9 or uppercase A-F, so empty text
            // fails. Lowercase keys get through the key filter and are turned to uppercase by the
            // box's CharacterCasing.
            if (text.Length == 8) {
                returnVal = true;
                foreach (char c in text.ToCharArray()) {
                    if ((c < 'A' || c > 'F') && (c < '0' || c > '9')) {
                        returnVal = false;
                        break;
                    }
                }
            }
            return returnVal;
        }


        /// <summary>
        /// Example: the table holds "RADIO1" and "Bbc", and "Bbc" is being edited. Typing "RADIO1"
        /// returns false, while "radio1" or "Bbc" returns true.
        /// </summary>
        public static bool NameIsUnique(string text, TPresetTable presetTable, TPreset ignore) {
            bool returnVal = true;

            if (presetTable != null) {
                foreach (TPreset preset in presetTable.Presets) {
                    // The edited preset itself is skipped, so it may keep its own name. The
                    // comparison is case-sensitive, and with no table every name counts as unique.
                    if (preset != ignore && preset.Name == text) {
                        returnVal = false;
                        break;
                    }
                }
            }
            return returnVal;
        }


        /// <summary>
        /// Example: "FM.1" passes, "FM 1" stops at the space, an empty name fails the length test,
        /// and "ABCDEFG" is one character too long.
        /// </summary>
        public static bool NameIsValid(string text) {
            bool returnVal = false;
            // The name must be one to six ASCII letters, digits or '.', the same set as the key
            // filter and the box's MaxLength. This check also covers text that never passed
            // through KeyPress, such as a paste.
            if (text.Length > 0 && text.Length <= 6) {
                returnVal = true;
                foreach (char c in text.ToCharArray()) {
                    if (
                        (c < 'A' || c > 'Z') && 
                        (c < 'a' || c > 'z') && 
                        (c < '0' || c > '9') && 
                        (c != '.')
                        ) {
                        returnVal = false;
                        break;
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// The text is parsed in the current culture, scaled by the band's multiplier, truncated to
        /// an int and then compared with the band's limits, both inclusive. Example, with min 500,
        /// max 1600 and multiplier 10: "87.5" gives 875, which is Valid. "49.9" gives 499, which is
        /// TooSmall. "50.09" gives 500.9, which truncates to 500 and is Valid.
        /// </summary>
        private FrequencyValid FrequencyIsValid(string text, TPreset.PresetBand band) {
            FrequencyValid returnVal = FrequencyValid.Valid;
            try {
                int frequency = (int)(Convert.ToDouble(text) * TPreset.FrequencyMultiplier[(int)band]);
                if (frequency < TPreset.FrequencyMin[(int)band]) {
                    returnVal = FrequencyValid.TooSmall;
                }
                else if (frequency > TPreset.FrequencyMax[(int)band]) {
                    returnVal = FrequencyValid.TooBig;
                }
            }
            catch (Exception) {
                // Empty text fails to parse here, and so does a band index outside the tables.
                // Both give Invalid instead of an exception.
                returnVal = FrequencyValid.Invalid;
            }
            return returnVal;
        }
        #endregion Methods

		#region Event Handlers
		/// <summary>
		/// The radio buttons can change the OK state only through the selected-type rule, which
		/// applies while the selection group is shown.
		/// </summary>
		private void m_aerialRadioButton_CheckedChanged(object sender, System.EventArgs e) {
            EnableOKButton();
		}

        private void m_cableRadioButton_CheckedChanged(object sender, System.EventArgs e) {
            EnableOKButton();
		}

        /// <summary>
        /// DAB excludes aerial and cable. Clearing their boxes here runs their handlers, which
        /// disable their groups and radio buttons.
        /// </summary>
        private void m_dabCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            m_dabGroupBox.Enabled = m_dabCheckBox.Checked;
            if (m_dabCheckBox.Checked) {
                // The radio buttons are cleared directly because a check box that is already
                // unchecked raises no CheckedChanged, so its handler would not clear them.
                m_aerialRadioButton.Checked = false;
                m_aerialCheckBox.Checked = false;
                m_cableRadioButton.Checked = false;
                m_cableCheckBox.Checked = false;
            }
            // When DAB is unchecked, aerial and cable stay unchecked, so OK is disabled until a
            // type is chosen again.
            EnableOKButton();
		}

        /// <summary>
        /// Aerial and cable may both be checked, but either one clears DAB. Clearing aerial also
        /// clears its radio button, so a type that is no longer valid can't stay selected.
        /// </summary>
        private void m_aerialCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            m_aerialGroupBox.Enabled = m_aerialCheckBox.Checked;
            if (!m_aerialCheckBox.Checked) {
                m_aerialRadioButton.Checked = false;
            }
            else {
                // The DAB group is disabled directly because a DAB box that is already unchecked
                // raises no event that would do it.
                m_dabGroupBox.Enabled = false;
                m_dabCheckBox.Checked = false;
            }
            m_aerialRadioButton.Enabled = m_aerialCheckBox.Checked;
            // When the dialog is limited to aerial, this may check the aerial radio button again
            // right after the box is checked.
            CheckSelectionButton();
            EnableOKButton();
		}

        /// <summary>
        /// Mirrors the aerial handler for cable: the group and radio button follow the box,
        /// clearing it clears the selection, and checking it clears DAB.
        /// </summary>
        private void m_cableCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            m_cableGroupBox.Enabled = m_cableCheckBox.Checked;
            if (!m_cableCheckBox.Checked) {
                m_cableRadioButton.Checked = false;
            }
            else {
                m_dabGroupBox.Enabled = false;
                m_dabCheckBox.Checked = false;
            }
            m_cableRadioButton.Enabled = m_cableCheckBox.Checked;
            CheckSelectionButton();
            EnableOKButton();
		}

        /// <summary>
        /// When the dialog is limited to one type and the selection is shown, that type's radio
        /// button is checked automatically so the OK rule on a selected type can be met.
        /// </summary>
        private void CheckSelectionButton() {
 
            // Only a dialog limited to Aerial or Cable selects a button automatically. With
            // CableAerial the user has to choose. Setting Checked raises the radio button's
            // CheckedChanged, and with it EnableOKButton.
            if (m_showSelectedPresetType) {
                if (m_presetType == TPreset.PresetType.Aerial && m_aerialCheckBox.Checked ) {
                    m_aerialRadioButton.Checked = true;
                }
                if (m_presetType == TPreset.PresetType.Cable && m_cableCheckBox.Checked) {
                    m_cableRadioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// This runs only when OK is enabled, so every enabled field has already passed validation.
        /// The writes to the preset are bracketed by BeginUpdate and EndUpdate on the shared
        /// library instance.
        /// </summary>
        private void m_okButton_Click(object sender, System.EventArgs e) {
            TPresetLibrary.Instance.BeginUpdate();
            m_preset.Name = m_nameTextBox.Text;
            // Saving as DAB leaves the stored aerial and cable frequencies and bands untouched.
            if (m_dabCheckBox.Checked) {
                m_preset.ValidType = TPreset.PresetType.Dab;
                m_preset.SelectedType = TPreset.PresetType.Dab;        // special case
                m_preset.DabStationID = m_dabStationIDTextBox.Text;
            }
            else {
                // ValidType is written in order: aerial, then cable, then BOTH when both are
                // checked. The texts are parsed again without a try; OK is only enabled when each
                // enabled field was Valid.
                if (m_aerialCheckBox.Checked) {
                    m_preset.ValidType = TPreset.PresetType.Aerial;
                    // SelectedIndex indexes the tables and gives the band value directly, since
                    // the list items follow band order. Example: "87.5" with multiplier 10 is
                    // stored as 875.
                    m_preset.AerialFrequency = (int)(Convert.ToDouble(m_aerialFrequencyTextBox.Text) * TPreset.FrequencyMultiplier[m_aerialBandComboBox.SelectedIndex]);
                    m_preset.AerialBand = (TPreset.PresetBand)(m_aerialBandComboBox.SelectedIndex);
                }
                if (m_cableCheckBox.Checked) {
                    m_preset.ValidType = TPreset.PresetType.Cable;
                    m_preset.CableFrequency = (int)(Convert.ToDouble(m_cableFrequencyTextBox.Text) * TPreset.FrequencyMultiplier[m_cableBandComboBox.SelectedIndex]);
                    m_preset.CableBand = (TPreset.PresetBand)(m_cableBandComboBox.SelectedIndex);
                }
                if (m_aerialCheckBox.Checked && m_cableCheckBox.Checked) {
                    m_preset.ValidType = TPreset.PresetType.CableAerial;
                }

                // Aerial takes precedence if both radio buttons are checked. With neither checked,
                // the selection is None.
                if (m_aerialRadioButton.Checked) {
                    m_preset.SelectedType = TPreset.PresetType.Aerial;
                }
                else if (m_cableRadioButton.Checked) {
                    m_preset.SelectedType = TPreset.PresetType.Cable;
                }
                else {
                    m_preset.SelectedType = TPreset.PresetType.None;
                }
            }
            TPresetLibrary.Instance.EndUpdate(false);
        }

        /// <summary>
        /// Each text box change re-runs the full check, so the OK state follows every keystroke and
        /// paste.
        /// </summary>
        private void m_nameTextBox_TextChanged(object sender, System.EventArgs e) {
            EnableOKButton();
        }

        private void m_dabStationIDTextBox_TextChanged(object sender, System.EventArgs e) {
            EnableOKButton();
        }

        private void m_aerialFrequencyTextBox_TextChanged(object sender, System.EventArgs e) {
            EnableOKButton();
        }

        private void m_cableFrequencyTextBox_TextChanged(object sender, System.EventArgs e) {
            EnableOKButton();
        }

        /// <summary>
        /// Characters below 32 pass so that Backspace and editing shortcuts keep working. Only the
        /// first character of the culture's decimal separator is recognised. It is refused for
        /// bands with multiplier 1, which take whole numbers, and when the text already holds one.
        /// </summary>
        private void ValidateFrequencyTextBoxKeypress(TPreset.PresetBand band, string text, KeyPressEventArgs e) {
            // Setting Handled to true drops the character. Leaving it false lets the text box
            // insert it.
            if (e.KeyChar < 32) { // control characters
                e.Handled = false;
            }
            else if (e.KeyChar >= '0' && e.KeyChar <= '9') {
                e.Handled = false;        
            }
            else if (e.KeyChar == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]) {
                if (TPreset.FrequencyMultiplier[(int)band] == 1) {
                    e.Handled = true;
                }
                else if (text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]) == -1) {    // no more than one decimal point
                    e.Handled = false;
                }
                else {
                    e.Handled = true;
                }
            }
            else {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lowercase a-f is accepted here because CharacterCasing makes it uppercase, which
        /// StationIDIsValid needs.
        /// </summary>
        private void m_dabStationIDTextBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar < 32) { // control characters
                e.Handled = false;
            }
            else if ((e.KeyChar >= '0' && e.KeyChar <= '9') || (e.KeyChar >= 'A' && e.KeyChar <= 'F') || (e.KeyChar >= 'a' && e.KeyChar <= 'f')) {
                e.Handled = false;        
            }
            else {
                e.Handled = true;
            }
        }

        private void m_aerialFrequencyTextBox_KeyPress(object sender, KeyPressEventArgs e) {
            // The current band decides whether a decimal separator may be typed, so switching band
            // changes which keys are accepted.
            ValidateFrequencyTextBoxKeypress((TPreset.PresetBand)m_aerialBandComboBox.SelectedIndex, m_aerialFrequencyTextBox.Text, e);
        }

        private void m_cableFrequencyTextBox_KeyPress(object sender, KeyPressEventArgs e) {
            ValidateFrequencyTextBoxKeypress((TPreset.PresetBand)m_cableBandComboBox.SelectedIndex, m_cableFrequencyTextBox.Text, e);
        }

        /// <summary>
        /// Changing band resets the frequency to the new band's minimum, which is always in range;
        /// for example, min 500 with multiplier 10 shows "50".
        /// </summary>
        private void m_aerialBandComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
            // Setting Text raises TextChanged, so the OK state is checked again for the new band.
            // The index is used directly on the tables, which relies on the list order set up in
            // the constructor.
            m_aerialFrequencyTextBox.Text = ((double)TPreset.FrequencyMin[m_aerialBandComboBox.SelectedIndex] / (double)TPreset.FrequencyMultiplier[m_aerialBandComboBox.SelectedIndex]).ToString();
            // The unit label follows the band, so the typed number is read in that band's unit.
            m_aerialRangeLabel.Text = TPreset.FrequencyRange[m_aerialBandComboBox.SelectedIndex];
        }

        /// <summary>
        /// Mirrors the aerial handler for the cable controls.
        /// </summary>
        private void m_cableBandComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
            m_cableFrequencyTextBox.Text = ((double)TPreset.FrequencyMin[m_cableBandComboBox.SelectedIndex] / (double)TPreset.FrequencyMultiplier[m_cableBandComboBox.SelectedIndex]).ToString();
            m_cableRangeLabel.Text = TPreset.FrequencyRange[m_cableBandComboBox.SelectedIndex];
        }

        /// <summary>
        /// Accepts the same set that NameIsValid checks: ASCII letters, digits and '.'. The
        /// six-character limit comes from the box's MaxLength, not from this filter.
        /// </summary>
        private void m_nameTextBox_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar < 32) { // control characters
                e.Handled = false;
            }
            else if (e.KeyChar == '.') {
                e.Handled = false;
            }
            else if ((e.KeyChar >= 'A' && e.KeyChar <= 'Z') || (e.KeyChar >= 'a' && e.KeyChar <= 'z') || (e.KeyChar >= '0' && e.KeyChar <= '9')) {
                e.Handled = false;        
            }
            else {
                e.Handled = true;
            }
        }
		#endregion Event Handlers	
    }
}
