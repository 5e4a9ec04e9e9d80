/*
 * Edits the upload settings held in the general options: the serial port, when RCU software is
 * uploaded, and whether rooms may be skipped. The constructor fills the port list from the
 * registry's serial device map, or with a fixed COM1 to COM4 list if that fails. UpdateDisplay
 * copies the stored options into the controls and CommitChanges writes the controls back, keeping
 * the port as a number and showing it as "COM" plus that number. The RCU software choice is
 * matched by exact combo box text, so those strings must stay identical in InitializeComponent and
 * both methods.
 */
namespace Peldevio.Ixtavo.GUI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.Win32;

    using Peldevio.ApplicationBlocks.OptionsForm;
    using Peldevio.ApplicationBlocks.FormsAndControls;
    using Peldevio.Ixtavo.UploadInterfaces;

    /// <summary>
    /// Section widget for the upload options category.
    /// </summary>
    public class TUploadOptionsCategory : TOptionsSection
    {
        /// <summary>
        /// Both combo boxes use the DropDownList style, so their selection is one of the listed
        /// strings or nothing.
        /// </summary>
        private System.Windows.Forms.Label m_SerialPortLabel;
        private System.Windows.Forms.ComboBox m_SerialPortComboBox;
        private System.Windows.Forms.Label m_RcuSoftwareLabel;
        private System.Windows.Forms.ComboBox m_RCUSoftwareComboBox;
        private System.Windows.Forms.CheckBox m_SkipRooms;
        private System.Windows.Forms.Label m_UploadDescriptionLabel;

        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public TUploadOptionsCategory()
            : base()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

            // Populate the serial port combo box.
            try
            {
                // If the key does not exist OpenSubKey returns null, so the next call throws and
                // the catch below supplies the fixed list.
                RegistryKey HardwareKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
                String[] regnames = HardwareKey.GetValueNames();
                m_SerialPortComboBox.Items.Clear();
                foreach (String s in regnames)
                {
                    Object value = HardwareKey.GetValue(s);
                    // Only string values that start with "COM" are kept; entries with other text
                    // or non-string data are ignored.
                    if (value is String && ((String)value).StartsWith("COM"))
                    { m_SerialPortComboBox.Items.Add((String)value); }
                }
                // A key with no usable ports gets the same fixed COM1 to COM4 list.
                if (m_SerialPortComboBox.Items.Count == 0)
                {
                    m_SerialPortComboBox.Items.AddRange(new object[] { "COM1", "COM2", "COM3", "COM4" });
                }
            }
            catch (Exception)
            {
                // Any failure while reading clears the list, even if some ports were already
                // added, and replaces it with COM1 to COM4.
                m_SerialPortComboBox.Items.Clear();
                m_SerialPortComboBox.Items.Add("COM1");
                m_SerialPortComboBox.Items.Add("COM2");
                m_SerialPortComboBox.Items.Add("COM3");
                m_SerialPortComboBox.Items.Add("COM4");
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_UploadDescriptionLabel = new System.Windows.Forms.Label();
            this.m_SerialPortLabel = new System.Windows.Forms.Label();
            this.m_SerialPortComboBox = new System.Windows.Forms.ComboBox();
            this.m_RcuSoftwareLabel = new System.Windows.Forms.Label();
            this.m_RCUSoftwareComboBox = new System.Windows.Forms.ComboBox();
            this.m_SkipRooms = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_UploadDescriptionLabel
            // 
            this.m_UploadDescriptionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_UploadDescriptionLabel.Location = new System.Drawing.Point(8, 8);
            this.m_UploadDescriptionLabel.Name = "m_UploadDescriptionLabel";
            this.m_UploadDescriptionLabel.Size = new System.Drawing.Size(376, 40);
            this.m_UploadDescriptionLabel.TabIndex = 0;
            this.m_UploadDescriptionLabel.Text = "These options are related to the uploading of settings and software to Knekt prod" +
                "ucts";
            // 
            // m_SerialPortLabel
            // 
            this.m_SerialPortLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_SerialPortLabel.Location = new System.Drawing.Point(32, 72);
            this.m_SerialPortLabel.Name = "m_SerialPortLabel";
            this.m_SerialPortLabel.TabIndex = 1;
            this.m_SerialPortLabel.Text = "Serial Port:";
            // 
            // m_SerialPortComboBox
            // 
            this.m_SerialPortComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_SerialPortComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_SerialPortComboBox.Items.AddRange(new object[] {
            "COM1",
            "COM2",
            "COM3",
            "COM4"});
            this.m_SerialPortComboBox.Location = new System.Drawing.Point(136, 72);
            this.m_SerialPortComboBox.Name = "m_SerialPortComboBox";
            this.m_SerialPortComboBox.Size = new System.Drawing.Size(121, 24);
            this.m_SerialPortComboBox.TabIndex = 2;
            // 
            // m_RcuSoftwareLabel
            // 
            this.m_RcuSoftwareLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_RcuSoftwareLabel.Location = new System.Drawing.Point(32, 112);
            this.m_RcuSoftwareLabel.Name = "m_RcuSoftwareLabel";
            this.m_RcuSoftwareLabel.TabIndex = 3;
            this.m_RcuSoftwareLabel.Text = "RCU Software:";
            // 
            // m_RCUSoftwareComboBox
            // 
            this.m_RCUSoftwareComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_RCUSoftwareComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_RCUSoftwareComboBox.Items.AddRange(new object[] {
            "Check Version",
            "Always Upload",
            "Never Upload"});
            this.m_RCUSoftwareComboBox.Location = new System.Drawing.Point(136, 112);
            this.m_RCUSoftwareComboBox.Name = "m_RCUSoftwareComboBox";
            this.m_RCUSoftwareComboBox.Size = new System.Drawing.Size(121, 24);
            this.m_RCUSoftwareComboBox.TabIndex = 4;
            // 
            // m_SkipRooms
            // 
            this.m_SkipRooms.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_SkipRooms.Location = new System.Drawing.Point(32, 160);
            this.m_SkipRooms.Name = "m_SkipRooms";
            this.m_SkipRooms.Size = new System.Drawing.Size(184, 24);
            this.m_SkipRooms.TabIndex = 6;
            this.m_SkipRooms.Text = "Allow Skipping of rooms";
            // 
            // TUploadOptionsCategory
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.m_SkipRooms,
            this.m_RCUSoftwareComboBox,
            this.m_RcuSoftwareLabel,
            this.m_SerialPortComboBox,
            this.m_SerialPortLabel,
            this.m_UploadDescriptionLabel});
            this.Name = "TUploadOptionsCategory";
            this.Size = new System.Drawing.Size(392, 334);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Moves the items from the gui to the actual uploade options item.
        /// </summary>
        /// <param name="currentOptions">The actual options item containing the upload information.</param>
        public override void CommitChanges(TOptions currentOptions)
        {
            // The options passed in must be a TGeneralOptions, or the cast throws.
            TUploadOptions target = ((TGeneralOptions)currentOptions).UploadOptions;

            // The port number is the text after "COM": for "COM12", IndexOf gives 0, Substring(3)
            // gives "12", and the port becomes 12.
            String testport = (String)m_SerialPortComboBox.SelectedItem;
            // The logic is currSel.Substring(3)
            testport = testport.Substring(testport.IndexOf("COM") + 3);
            // Text that does not convert to a short in base 10 falls back to port 1.
            try
            { target.ComPort = Convert.ToInt16(testport, 10); }
            catch (Exception)
            { target.ComPort = 1; }

            // An unrecognised selection, or none, leaves the stored mode as it was.
            switch ((String)m_RCUSoftwareComboBox.SelectedItem)
            {
                case "Always Upload":
                    target.UploadRcuSoftware = TUploadOptions.RcuSoftwareMode.Always;
                    break;
                case "Check Version":
                    target.UploadRcuSoftware = TUploadOptions.RcuSoftwareMode.Check;
                    break;
                case "Never Upload":
                    target.UploadRcuSoftware = TUploadOptions.RcuSoftwareMode.Never;
                    break;
                default:
                    break;
            }

            // The date and time flag is set to false on every commit, whatever it held before.
            target.SetRcuDateTime = false;

            target.AllowRoomSkip = m_SkipRooms.Checked;
        }


        /// <summary>
        /// Referenced by our <c>ShowCategory</c> methid to update display items.
        /// </summary>
        protected override void UpdateDisplay()
        {
            // The options held by the base class in m_CurrentOptions must also be a
            // TGeneralOptions.
            TUploadOptions uploadOpts = ((TGeneralOptions)(this.m_CurrentOptions)).UploadOptions;

            // A stored port missing from the list, such as 7 when only COM1 to COM4 are listed,
            // leaves the selection not equal to "COM7", which triggers the fallback below.
            m_SerialPortComboBox.SelectedItem = "COM" + uploadOpts.ComPort;
            if ((String)(m_SerialPortComboBox.SelectedItem) != "COM" + uploadOpts.ComPort)
            {
                // Falls back to the first listed port and writes its number back into the options,
                // so the stored value matches what is shown. The list always holds at least one port.
                m_SerialPortComboBox.SelectedIndex = 0;
                String testport = (String)m_SerialPortComboBox.SelectedItem;
                // The logic is currSel.Substring(3)
                testport = testport.Substring(testport.IndexOf("COM") + 3);
                try
                { uploadOpts.ComPort = Convert.ToInt16(testport, 10); }
                catch (Exception)
                { uploadOpts.ComPort = 1; }
            }

            // A mode other than these three leaves the combo box selection unchanged.
            switch (uploadOpts.UploadRcuSoftware)
            {
                case TUploadOptions.RcuSoftwareMode.Always:
                    m_RCUSoftwareComboBox.SelectedItem = "Always Upload";
                    break;
                case TUploadOptions.RcuSoftwareMode.Check:
                    m_RCUSoftwareComboBox.SelectedItem = "Check Version";
                    break;
                case TUploadOptions.RcuSoftwareMode.Never:
                    m_RCUSoftwareComboBox.SelectedItem = "Never Upload";
                    break;
                default:
                    break;
            }
            m_SkipRooms.Checked = uploadOpts.AllowRoomSkip;
        }

    }
}
