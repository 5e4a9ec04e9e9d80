/*
 * A dialog for placing a room control unit in a room: it creates a new unit from product details,
 * or edits one that already exists or was dropped from a library. It lets the user choose whether
 * the unit sits in a subzone and, for products with advanced properties, hosts their properties
 * control. Both constructors lay out the subzone checkbox, the optional properties control and the
 * OK/Cancel buttons by hand, then lock the checkbox according to the room's rules. OK commits
 * edits into the details, and only in create mode builds the unit and adds it to the room.
 * CreateRcusRemotely does the same creation without showing the form, using key/value pairs held
 * by the room definition parser.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.Ixtavo;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.Ixtavo.PropertiesControls;


namespace Peldevio.Ixtavo.GUI
{
    public class TRcuConfigurationForm : Peldevio.ApplicationBlocks.FormsAndControls.TDynamicControlsForm
    {
		private System.Windows.Forms.Button m_OKButton;
        private System.Windows.Forms.Button m_CancelButton;
        private System.Windows.Forms.CheckBox m_InSubzone;
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Room that receives the unit; its controller and its rules decide whether the subzone
        /// checkbox is enabled and checked.
        /// </summary>
        private TRoom m_Room;
        /// <summary>
        /// The create constructor stores the object returned by Clone, so the caller's rcuDetails
        /// argument is not the one edited here. The edit constructor stores the unit's own details,
        /// so OK writes straight into the existing unit.
        /// </summary>
        private TRcuDetails m_Details;
        private TProductDetails m_ProductDetails;
        private TInstallationDefinition m_Installation;
        /// <summary>
        /// Set only by the second constructor, one or the other. Either flag makes OK commit edits
        /// without creating and adding a new unit.
        /// </summary>
        private bool m_editing = false;
        private bool m_dropping = false;
        private bool m_SubzoneOnly = false;
        private bool m_ZoneOnly = false;

        // When the form is being opened with InSubzone set, don't allow the
        // user to select Zone
        public bool SubzoneOnly
        {
            // Runs after the constructor, so it overrides whatever the room rules set on the
            // checkbox. Passing true locks the box checked.
            set 
            {
                this.m_InSubzone.Checked = value;
                this.m_InSubzone.Enabled = !value;
                this.m_SubzoneOnly = value;
            }
        }

        /// <summary>
        /// Also overrides the constructor's rule-based state. Passing true locks the box unchecked;
        /// passing false leaves it checked and enabled.
        /// </summary>
        public bool ZoneOnly
        {
            set 
            {
                this.m_InSubzone.Checked = !value;
                this.m_InSubzone.Enabled = !value;
                this.m_ZoneOnly = value;
            }
        }

		/// <summary>
		/// Create mode: the dialog is titled with the product name and centred on its parent. The
		/// product details are kept for TRcuFactory.CreateRcu when OK is pressed.
		/// </summary>
		public TRcuConfigurationForm(TRoom room, // The room this RCU is going to be added to
            TRcuDetails rcuDetails,
            TProductDetails productDetails,
            TInstallationDefinition installation // Installation
			) : base (TDynamicControlsForm.LayoutType.SingleColumn)
		{
			InitializeComponent();

            this.m_Room = room;
            // Working on the clone means Cancel leaves the caller's details as they were.
            this.m_Details = rcuDetails.Clone();
            this.m_ProductDetails = productDetails;
            this.m_Installation = installation;

            StartPosition = FormStartPosition.CenterParent;

			this.Text = "Create " + m_Details.ProductName;
            if (m_Details.AdvancedProperties)
            {
                // AdvancedPropertiesList and AdvancedPropertiesControl are read only after this
                // call. When the first entry is SerialNumber, its value is blanked and the call is
                // repeated, so the properties are built again from the cleared value and a new
                // unit never starts with a serial number.
                TRcuFactory.Instance.CreateRcuProperties(m_Details, installation);
                TKeyValuePair tem = (TKeyValuePair)this.m_Details.AdvancedPropertiesList[0];
                if (tem.Key == "SerialNumber")
                {
                    tem.Value = "";
                    TRcuFactory.Instance.CreateRcuProperties(m_Details, installation);
                }
                this.m_InSubzone.Location = new Point(5,5);
                Size newClientSize = this.ClientSize;
                // The height stacks the checkbox, the control, the buttons and margins. With the
                // designer sizes (checkbox 24, OK 23) and a control 200 high, the result is 20 +
                // 24 + 23 + 200 = 267. The width grows only if the control plus 5 px on each side
                // does not fit.
                newClientSize.Height = 20 + this.m_InSubzone.Height 
                    + m_OKButton.Height + this.m_Details.AdvancedPropertiesControl.ControlSize.Height;
                if (newClientSize.Width < this.m_Details.AdvancedPropertiesControl.ControlSize.Width + 10)
                {
                    newClientSize.Width = this.m_Details.AdvancedPropertiesControl.ControlSize.Width + 10;
                }
                this.ClientSize = newClientSize;
                this.m_Details.AdvancedPropertiesControl.Location = new Point(5, this.m_InSubzone.Height + 10);
                // The base form's draw area starts where the control was placed and adds
                // VerticalControlSpacing below it.
                Rectangle controlDrawArea = new Rectangle(5, this.m_InSubzone.Height + 10,
                    this.m_Details.AdvancedPropertiesControl.ControlSize.Width,
                    this.m_Details.AdvancedPropertiesControl.ControlSize.Height + this.VerticalControlSpacing);
                this.ControlDrawArea = controlDrawArea;
                // Buttons are right-aligned under the control. With a client width of 280 and
                // 64-wide buttons, Cancel goes at x = 280 - 64 - 5 = 211 and OK at 280 - 64 - 64 -
                // 10 = 142, which leaves a 5 px gap between them.
                this.m_CancelButton.Location = new Point(this.ClientSize.Width - this.m_CancelButton.Width - 5,
                    this.m_Details.AdvancedPropertiesControl.Location.Y + this.m_Details.AdvancedPropertiesControl.Height + 5);
                this.m_OKButton.Location = new Point(this.ClientSize.Width - this.m_CancelButton.Width
                    - this.m_OKButton.Width - 10,
                    this.m_Details.AdvancedPropertiesControl.Location.Y + this.m_Details.AdvancedPropertiesControl.Height + 5);
                this.AddControl(this.m_Details.AdvancedPropertiesControl);
                // The event only reports changes, so the next line sets OK's initial state from
                // the current validity.
                this.m_Details.AdvancedPropertiesControl.SettingsValidChanged += new TPropertiesControl.SettingsEventHandler(OnSettingsValidChanged);
                this.m_OKButton.Enabled = this.m_Details.AdvancedPropertiesControl.SettingsValid;
            }
            else
            {
                // Without advanced properties the draw area is empty and the buttons sit 5 px
                // below the checkbox. With the designer sizes that is y = 5 + 24 + 5 = 34, and the
                // client height is 15 + 24 + 23 = 62.
                Rectangle controlDrawArea = new Rectangle(0,0,0,0);
                this.ControlDrawArea = controlDrawArea;

    			this.m_InSubzone.Location = new Point(5,5);

                this.m_CancelButton.Location = new Point(this.ClientSize.Width - this.m_CancelButton.Width - 5,
                    this.m_InSubzone.Location.Y + this.m_InSubzone.Height + 5);
                this.m_OKButton.Location = new Point(this.ClientSize.Width - this.m_CancelButton.Width
                    - this.m_OKButton.Width - 10,
                    this.m_InSubzone.Location.Y + this.m_InSubzone.Height + 5);
                Size newClientSize = this.ClientSize;
                newClientSize.Height = 15 + this.m_InSubzone.Height 
                    + m_OKButton.Height;
                this.ClientSize = newClientSize;
            }

            // The controller's subzone support sets the starting enabled state, then the room
            // rules can override it. If only zone placement is valid, the box is locked unchecked.
            // If only subzone placement is valid, it is locked checked. If both are valid, the
            // stored InSubzone value stays editable. If both fail, nothing more is changed here.
            this.m_InSubzone.Enabled = m_Room.RoomController.ControllerDetails.SupportsSubzone;
            this.m_InSubzone.Checked = m_Details.InSubzone;
            if (TRoomRulesController.Instance.RcuValidForSubzone(m_Room).Fail)
            {
                if (!TRoomRulesController.Instance.RcuValidForZone(m_Room).Fail)
                {
                    this.m_InSubzone.Enabled = false;
                    this.m_InSubzone.Checked = false;
                }
            }
            else
            {
                if (TRoomRulesController.Instance.RcuValidForZone(m_Room).Fail)
                {
                    this.m_InSubzone.Enabled = false;
                    this.m_InSubzone.Checked = true;
                }
            }
		}

        /// <summary>
        /// Edit mode: fromLibrary selects dropping rather than editing. The dialog uses the unit's
        /// own details and product details and is centred on the screen.
        /// </summary>
        public TRcuConfigurationForm(TRoom room, // Room
            TRoomControlUnit rcu,
            bool fromLibrary,
            TInstallationDefinition installation // Installation
            ) : base (TDynamicControlsForm.LayoutType.SingleColumn)
        {
            InitializeComponent();

            if (fromLibrary)
            {
                this.m_dropping = true;
            }
            else
            {
                this.m_editing = true;
            }
            this.m_Room = room;
            this.m_Details = rcu.RcuDetails;
            this.m_ProductDetails = rcu.ProductDetails;
            this.m_Installation = installation;

            StartPosition = FormStartPosition.CenterScreen;

            this.Text = "Editing " + m_Details.ProductName;
            if (this.m_Details.AdvancedProperties)
            {
                TRcuFactory.Instance.CreateRcuProperties(m_Details, installation);
                // Only a unit dropped from a library has its serial number cleared and its
                // properties rebuilt. An edited unit keeps its serial number.
                if (this.m_dropping)
                {
                    TKeyValuePair tem = (TKeyValuePair)this.m_Details.AdvancedPropertiesList[0];
                    if (tem.Key == "SerialNumber")
                    {
                        tem.Value = "";
                        TRcuFactory.Instance.CreateRcuProperties(m_Details, installation);
                    }
                }
                this.m_InSubzone.Location = new Point(5,5);
                Size newClientSize = this.ClientSize;
                newClientSize.Height = 20 + this.m_InSubzone.Height 
                    + m_OKButton.Height + this.m_Details.AdvancedPropertiesControl.ControlSize.Height;
                if (newClientSize.Width < this.m_Details.AdvancedPropertiesControl.ControlSize.Width + 10)
                {
                    newClientSize.Width = this.m_Details.AdvancedPropertiesControl.ControlSize.Width + 10;
                }
                this.ClientSize = newClientSize;
                this.m_Details.AdvancedPropertiesControl.Location = new Point(5, this.m_InSubzone.Height + 10);
                Rectangle controlDrawArea = new Rectangle(5, this.m_InSubzone.Height + 10,
                    this.m_Details.AdvancedPropertiesControl.ControlSize.Width,
                    this.m_Details.AdvancedPropertiesControl.ControlSize.Height + this.VerticalControlSpacing);
                this.ControlDrawArea = controlDrawArea;
                this.m_CancelButton.Location = new Point(this.ClientSize.Width - this.m_CancelButton.Width - 5,
                    this.m_Details.AdvancedPropertiesControl.Location.Y + this.m_Details.AdvancedPropertiesControl.Height + 5);
                this.m_OKButton.Location = new Point(this.ClientSize.Width - this.m_CancelButton.Width
                    - this.m_OKButton.Width - 10,
                    this.m_Details.AdvancedPropertiesControl.Location.Y + this.m_Details.AdvancedPropertiesControl.Height + 5);
                this.AddControl(this.m_Details.AdvancedPropertiesControl);
                this.m_Details.AdvancedPropertiesControl.SettingsValidChanged += new TPropertiesControl.SettingsEventHandler(OnSettingsValidChanged);
                this.m_OKButton.Enabled = this.m_Details.AdvancedPropertiesControl.SettingsValid;
            }
            else
            {
                Rectangle controlDrawArea = new Rectangle(0,0,0,0);
                this.ControlDrawArea = controlDrawArea;

                this.m_InSubzone.Location = new Point(5,5);

                this.m_CancelButton.Location = new Point(this.ClientSize.Width - this.m_CancelButton.Width - 5,
                    this.m_InSubzone.Location.Y + this.m_InSubzone.Height + 5);
                this.m_OKButton.Location = new Point(this.ClientSize.Width - this.m_CancelButton.Width
                    - this.m_OKButton.Width - 10,
                    this.m_InSubzone.Location.Y + this.m_InSubzone.Height + 5);
                Size newClientSize = this.ClientSize;
                newClientSize.Height = 15 + this.m_InSubzone.Height 
                    + m_OKButton.Height;
                this.ClientSize = newClientSize;
            }
            // Same rule handling as the create constructor, except for the case where both
            // placements fail.
            this.m_InSubzone.Enabled = m_Room.RoomController.ControllerDetails.SupportsSubzone;
            this.m_InSubzone.Checked = m_Details.InSubzone;
            if (TRoomRulesController.Instance.RcuValidForSubzone(m_Room).Fail)
            {
                if (TRoomRulesController.Instance.RcuValidForZone(m_Room).Fail)
                {
                    // When neither placement is valid, the form closes itself with Cancel as soon
                    // as it loads. The close waits for the Load event, once the form is being
                    // shown.
                    this.Load += new EventHandler(CloseOnLoad);
                }
                else
                {
                    this.m_InSubzone.Enabled = false;
                    this.m_InSubzone.Checked = false;
                }
            }
            else
            {
                if (TRoomRulesController.Instance.RcuValidForZone(m_Room).Fail)
                {
                    this.m_InSubzone.Enabled = false;
                    this.m_InSubzone.Checked = true;
                }
            }
        }

        /// <summary>
        /// Keeps OK enabled only while the hosted properties control reports valid settings. It is
        /// subscribed only when the product has advanced properties.
        /// </summary>
        private void OnSettingsValidChanged(object sender, TPropertiesControl.SettingsEventArgs e)
        {
            this.m_OKButton.Enabled = this.m_Details.AdvancedPropertiesControl.SettingsValid;
        }

        /// <summary>
        /// Attached only by the edit constructor, when both room rules fail.
        /// </summary>
        private void CloseOnLoad(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed resources are released when disposing is true. The base form is
			// disposed in either case.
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TRcuConfigurationForm));
            this.m_InSubzone = new System.Windows.Forms.CheckBox();
            this.m_OKButton = new System.Windows.Forms.Button();
            this.m_CancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_InSubzone
            // 
            this.m_InSubzone.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_InSubzone.Location = new System.Drawing.Point(8, 8);
            this.m_InSubzone.Name = "m_InSubzone";
            this.m_InSubzone.Size = new System.Drawing.Size(152, 24);
            this.m_InSubzone.TabIndex = 0;
            this.m_InSubzone.Text = "Subzone Controller";
            // 
            // m_OKButton
            // 
            this.m_OKButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_OKButton.Location = new System.Drawing.Point(100, 150);
            this.m_OKButton.Name = "m_OKButton";
            this.m_OKButton.Size = new System.Drawing.Size(64, 23);
            this.m_OKButton.TabIndex = 1;
            this.m_OKButton.Text = "OK";
            this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
            // 
            // m_CancelButton
            // 
            this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CancelButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_CancelButton.Location = new System.Drawing.Point(208, 78);
            this.m_CancelButton.Name = "m_CancelButton";
            this.m_CancelButton.Size = new System.Drawing.Size(64, 23);
            this.m_CancelButton.TabIndex = 2;
            this.m_CancelButton.Text = "Cancel";
            this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
            // 
            // TRcuConfigurationForm
            // 
            this.AcceptButton = this.m_OKButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_CancelButton;
            this.ClientSize = new System.Drawing.Size(280, 94);
            this.ControlBox = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                           this.m_CancelButton,
                                                                           this.m_OKButton,
                                                                           this.m_InSubzone});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TRcuConfigurationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Create a Room Control Unit";
            this.ResumeLayout(false);
        }
		#endregion
        /// <summary>
        /// In both modes, property edits are committed and the checkbox state is copied into the
        /// details. Only create mode then builds a unit from those details and adds it to the room,
        /// showing any rule results from AddRcu. The dialog returns OK whatever AddRcu reports.
        /// </summary>
        private void m_OKButton_Click(object sender, System.EventArgs e)
        {
            if (this.m_editing || this.m_dropping)
            {
                if (this.m_Details.AdvancedProperties)
                {
                    m_Details.AdvancedPropertiesControl.CommitChanges(false);
                }
                m_Details.InSubzone = m_InSubzone.Checked;
            }
            else
            {
                if (this.m_Details.AdvancedProperties)
                {
                    m_Details.AdvancedPropertiesControl.CommitChanges(false);
                }
                m_Details.InSubzone = m_InSubzone.Checked;

                TRoomControlUnit rcu = TRcuFactory.Instance.CreateRcu(m_Details, m_ProductDetails);
                TRuleResultForm.Display("Error from Ixtavo", m_Room.AddRcu(rcu));
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes the dialog with Cancel. In create mode the caller's details stay unchanged
        /// because only the clone was touched.
        /// </summary>
        private void m_CancelButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Read from the product details, not from the RCU details, whose name is used for the
        /// window title.
        /// </summary>
        public string ProductName
        {
            get
            {
                return(m_ProductDetails.ProductName);
            }
        }

        /// <summary>
        /// Reads the live checkbox, so after OK or Cancel it reports what was shown, whether or not
        /// it was committed.
        /// </summary>
        public bool InSubzone
        {
            get
            {
                return (this.m_InSubzone.Checked);
            }
        }

        /// <summary>
        /// Fills the advanced properties from the parser's pairs, then creates and adds the unit
        /// without the dialog. Entries are looked up by fixed position and then confirmed by key,
        /// so AdvancedPropertiesList must hold at least nine entries, or ten when there are more
        /// than five pairs. With no pairs at all, nothing happens.
        /// </summary>
        public void CreateRcusRemotely()
        {
            ArrayList keyvaluepairs = TRoomDefFileParser.Instance.KeyValuePairs;

            if (keyvaluepairs.Count > 0)
            {
                TKeyValuePair tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[0];
                if (tmpKeyValuePair.Key == "SerialNumber")
                {
                    for (int kvpIndex = 0; kvpIndex < keyvaluepairs.Count; kvpIndex++)
                    {
                        string key = ((TKeyValuePair)keyvaluepairs[kvpIndex]).Key;

                        // A pair matches when its first six characters equal the first six of
                        // "SerialNumber". Every key checked before the match must therefore be at
                        // least six characters long, or Substring throws.
                        if (key.Substring(0, 6) == tmpKeyValuePair.Key.Substring(0, 6))
                        {
                            TKeyValuePair kvp = (TKeyValuePair)keyvaluepairs[kvpIndex];
                            tmpKeyValuePair.Value = kvp.Value;
                            break;
                        }
                    }
                }
                // Each of these lookups takes the first pair whose key matches exactly. If none
                // matches, the existing value stays.
                tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[4]; // SaverType
                if (tmpKeyValuePair.Key == "SaverType")
                {
                    for (int kvpIndex = 0; kvpIndex < keyvaluepairs.Count; kvpIndex++)
                    {
                        if (((TKeyValuePair)keyvaluepairs[kvpIndex]).Key == tmpKeyValuePair.Key)
                        {
                            TKeyValuePair kvp = (TKeyValuePair)keyvaluepairs[kvpIndex];
                            tmpKeyValuePair.Value = kvp.Value;
                            break;
                        }
                    }
                }
                tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[5]; // SaverTime
                if (tmpKeyValuePair.Key == "SaverTime")
                {
                    for (int kvpIndex = 0; kvpIndex < keyvaluepairs.Count; kvpIndex++)
                    {
                        if (((TKeyValuePair)keyvaluepairs[kvpIndex]).Key == tmpKeyValuePair.Key)
                        {
                            TKeyValuePair kvp = (TKeyValuePair)keyvaluepairs[kvpIndex];
                            // Timeout values are converted by ConvertTime; an unrecognised value
                            // becomes null.
                            tmpKeyValuePair.Value = ConvertTime(kvp.Value);
                            break;
                        }
                    }
                }
                tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[6]; // PowerOffDisplay
                if (tmpKeyValuePair.Key == "PowerOffDisplay")
                {
                    for (int kvpIndex = 0; kvpIndex < keyvaluepairs.Count; kvpIndex++)
                    {
                        if (((TKeyValuePair)keyvaluepairs[kvpIndex]).Key == tmpKeyValuePair.Key)
                        {
                            TKeyValuePair kvp = (TKeyValuePair)keyvaluepairs[kvpIndex];
                            tmpKeyValuePair.Value = kvp.Value;
                            break;
                        }
                    }
                }
                tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[8]; // GlobalOffEnable
                if (tmpKeyValuePair.Key == "GlobalOffEnable")
                {
                    for (int kvpIndex = 0; kvpIndex < keyvaluepairs.Count; kvpIndex++)
                    {
                        if (((TKeyValuePair)keyvaluepairs[kvpIndex]).Key == tmpKeyValuePair.Key)
                        {
                            TKeyValuePair kvp = (TKeyValuePair)keyvaluepairs[kvpIndex];
                            tmpKeyValuePair.Value = kvp.Value;
                            break;
                        }
                    }
                }

                // The sixth pair's value is split on '+', and each flag is set to "True" when its
                // token is present. For example, "IR+TRAP" enables IR and command trapping but
                // leaves the backlight value untouched. Absent tokens never set a flag to false.
                if (keyvaluepairs.Count > 5)
                {
                    string[] tmpArray = ((TKeyValuePair)keyvaluepairs[5]).Value.Split(new Char[] {'+'});

                    tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[1]; // IREnable
                    if (tmpKeyValuePair.Key == "IREnable")
                    {
                        for (int i = 0; i < tmpArray.Length; i++)
                        {
                            if (tmpArray[i] == "IR")
                            {
                                tmpKeyValuePair.Value = "True";
                                break;
                            }
                        }
                    }
                    tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[2]; // BacklightsEnable
                    if (tmpKeyValuePair.Key == "BackLightsEnable")
                    {
                        for (int i = 0; i < tmpArray.Length; i++)
                        {
                            if (tmpArray[i] == "BACKLIGHT")
                            {
                                tmpKeyValuePair.Value = "True";
                                break;
                            }
                        }
                    }
                    tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[3]; // CommandTrappingEnable
                    if (tmpKeyValuePair.Key == "CommandTrappingEnable")
                    {
                        for (int i = 0; i < tmpArray.Length; i++)
                        {
                            if (tmpArray[i] == "TRAP")
                            {
                                tmpKeyValuePair.Value = "True";
                                break;
                            }
                        }
                    }
                    tmpKeyValuePair = (TKeyValuePair)m_Details.AdvancedPropertiesList[9]; // NewHandset
                    if (tmpKeyValuePair.Key == "NewHandset")
                    {
                        for (int kvpIndex = 0; kvpIndex < keyvaluepairs.Count; kvpIndex++)
                        {
                            if (((TKeyValuePair)keyvaluepairs[kvpIndex]).Key == tmpKeyValuePair.Key)
                            {
                                TKeyValuePair kvp = (TKeyValuePair)keyvaluepairs[kvpIndex];
                                tmpKeyValuePair.Value = kvp.Value;
                                break;
                            }
                        }
                    }
                }

                // The properties are rebuilt from the edited list before the unit is created,
                // added to the room, and any rule results are shown.
                TRcuFactory.Instance.CreateRcuProperties(this.m_Details, this.m_Installation);
                TRoomControlUnit rcu = TRcuFactory.Instance.CreateRcu(m_Details, this.m_ProductDetails);
                TRuleResultForm.Display("Error from Ixtavo", m_Room.AddRcu(rcu));
                // Finds the first pair whose key, minus its last character, is "SerialNumber" (for
                // example "SerialNumber1"). An empty key would make Substring throw.
                int removeIndex = -1;
                for (int kvpIndex = 0; kvpIndex < TRoomDefFileParser.Instance.KeyValuePairs.Count; kvpIndex++)
                {
                    TKeyValuePair kvp = (TKeyValuePair)TRoomDefFileParser.Instance.KeyValuePairs[kvpIndex];
                    if (kvp.Key.Substring(0, kvp.Key.Length - 1) == "SerialNumber")
                    {
                        removeIndex = kvpIndex;
                        break;
                    }
                }
                if (removeIndex > -1)
                {
                    // Removing at the same index twice deletes the serial pair and the pair that
                    // followed it, because the second one shifts down into the freed slot. A pair
                    // must follow the serial pair.
                    TRoomDefFileParser.Instance.KeyValuePairs.RemoveAt(removeIndex); // Remove serial number
                    TRoomDefFileParser.Instance.KeyValuePairs.RemoveAt(removeIndex);
                }
            }
        }

        /// <summary>
        /// Maps the six short timeout forms, such as "45s" to "45 sec" and "5m" to "5 min". Any
        /// other input, including null, returns null.
        /// </summary>
        private string ConvertTime(string oldFormat)
        {
            string result = null;

            switch (oldFormat)
            {
                case "10s":
                    result = "10 sec";
                    break;
                case "20s":
                    result = "20 sec";
                    break;
                case "30s":
                    result = "30 sec";
                    break;
                case "45s":
                    result = "45 sec";
                    break;
                case "1m":
                    result = "1 min";
                    break;
                case "5m":
                    result = "5 min";
                    break;
            }
            
            return result;
        }
    }
}
