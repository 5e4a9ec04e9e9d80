/*
 * Edits a controller's advanced properties: a product ID and three mute triggers, each with Zone,
 * SubZone and Headphones options, stored as key/value strings in the controller details. The
 * constructor copies matching keys into the controls. The event handlers keep which options are
 * enabled in step with the product ID and with each Zone box. CommitChanges writes the control
 * states back into the same entries. The product ID can be typed in or fetched from hardware
 * through the controller's uploader, and any change to its text enables or disables the trigger
 * groups.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using Peldevio.Ixtavo.UploadInterfaces;

namespace Peldevio.Ixtavo.PropertiesControls
{
	/// <summary>
	/// Summary description for TSektorControllerPropertiesControl.
	/// </summary>
	public class TSektorControllerPropertiesControl : Peldevio.Ixtavo.PropertiesControls.TControllerPropertiesControl
	{
		/// <summary>
		/// One group box per mute trigger; in triggers 1 and 2 the Headphones box is only enabled
		/// while that trigger's Zone box is checked.
		/// </summary>
		private System.Windows.Forms.GroupBox m_MuteTrigger1;
		private System.Windows.Forms.CheckBox m_OneZoneCheckBox;
		private System.Windows.Forms.CheckBox m_OneSubZoneCheckBox;
		private System.Windows.Forms.CheckBox m_OneHeadphonesCheckBox;
		private System.Windows.Forms.GroupBox m_MuteTrigger2;
		private System.Windows.Forms.CheckBox m_TwoHeadphonesCheckBox;
		private System.Windows.Forms.CheckBox m_TwoSubZoneCheckBox;
		private System.Windows.Forms.CheckBox m_TwoZoneCheckBox;
		private System.Windows.Forms.GroupBox m_MuteTrigger3;
		private System.Windows.Forms.CheckBox m_ThreeHeadphonesCheckBox;
		private System.Windows.Forms.CheckBox m_ThreeSubZoneCheckBox;
		private System.Windows.Forms.CheckBox m_ThreeZoneCheckBox;
		private System.Windows.Forms.Label m_ProductIDLabel;
		private System.Windows.Forms.TextBox m_ProductIDTextBox;
		private System.Windows.Forms.Label m_GetIDLabel;
		private System.Windows.Forms.LinkLabel m_GetIDLinkLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TSektorControllerPropertiesControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Shows the controller's stored product ID and mute triggers. The settings are always
		/// valid; CommitChanges writes them back.
		/// </summary>
		public TSektorControllerPropertiesControl(TRoom room, TControllerDetails controllerDetails)
		{
			InitializeComponent();

			m_room = room;
			m_controllerDetails = controllerDetails;
			// Recorded after InitializeComponent, so it holds the designed size of 312 by 416.
			m_controlSize = this.Size;

			foreach (TKeyValuePair item in m_controllerDetails.AdvancedPropertiesList)
			{
				// The comparison is exact and case-sensitive, so only "True" checks a box; "true",
				// "1" or an empty value leaves it unchecked.
				bool flag = (item.Value == Boolean.TrueString);
				switch (item.Key)
				{
					case "ProductID":
						m_ProductIDTextBox.Text = item.Value;
						break;
					// Checking a Zone box here raises its CheckedChanged handler, which enables
					// the matching Headphones box.
					case "MuteTriggerOneZone":
						m_OneZoneCheckBox.Checked = flag;
						break;
					case "MuteTriggerOneSubZone":
						m_OneSubZoneCheckBox.Checked = flag;
						break;
					case "MuteTriggerOneHeadphones":
						m_OneHeadphonesCheckBox.Checked = flag;
						break;
					case "MuteTriggerTwoZone":
						m_TwoZoneCheckBox.Checked = flag;
						break;
					case "MuteTriggerTwoSubZone":
						m_TwoSubZoneCheckBox.Checked = flag;
						break;
					case "MuteTriggerTwoHeadphones":
						m_TwoHeadphonesCheckBox.Checked = flag;
						break;
					case "MuteTriggerThreeZone":
						m_ThreeZoneCheckBox.Checked = flag;
						break;
					case "MuteTriggerThreeSubZone":
						m_ThreeSubZoneCheckBox.Checked = flag;
						break;
					case "MuteTriggerThreeHeadphones":
						m_ThreeHeadphonesCheckBox.Checked = flag;
						break;
				}
			}
			// Setting an empty ID raises no TextChanged, so the trigger options are set here.
			m_ProductIDTextBox_TextChanged(this, EventArgs.Empty);
			SettingsValid = true;
		}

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_MuteTrigger1 = new System.Windows.Forms.GroupBox();
			this.m_OneHeadphonesCheckBox = new System.Windows.Forms.CheckBox();
			this.m_OneSubZoneCheckBox = new System.Windows.Forms.CheckBox();
			this.m_OneZoneCheckBox = new System.Windows.Forms.CheckBox();
			this.m_MuteTrigger2 = new System.Windows.Forms.GroupBox();
			this.m_TwoHeadphonesCheckBox = new System.Windows.Forms.CheckBox();
			this.m_TwoSubZoneCheckBox = new System.Windows.Forms.CheckBox();
			this.m_TwoZoneCheckBox = new System.Windows.Forms.CheckBox();
			this.m_MuteTrigger3 = new System.Windows.Forms.GroupBox();
			this.m_ThreeHeadphonesCheckBox = new System.Windows.Forms.CheckBox();
			this.m_ThreeSubZoneCheckBox = new System.Windows.Forms.CheckBox();
			this.m_ThreeZoneCheckBox = new System.Windows.Forms.CheckBox();
			this.m_ProductIDLabel = new System.Windows.Forms.Label();
			this.m_ProductIDTextBox = new System.Windows.Forms.TextBox();
			this.m_GetIDLabel = new System.Windows.Forms.Label();
			this.m_GetIDLinkLabel = new System.Windows.Forms.LinkLabel();
			this.m_MuteTrigger1.SuspendLayout();
			this.m_MuteTrigger2.SuspendLayout();
			this.m_MuteTrigger3.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_MuteTrigger1
			// 
			this.m_MuteTrigger1.Controls.Add(this.m_OneHeadphonesCheckBox);
			this.m_MuteTrigger1.Controls.Add(this.m_OneSubZoneCheckBox);
			this.m_MuteTrigger1.Controls.Add(this.m_OneZoneCheckBox);
			this.m_MuteTrigger1.Location = new System.Drawing.Point(16, 112);
			this.m_MuteTrigger1.Name = "m_MuteTrigger1";
			this.m_MuteTrigger1.Size = new System.Drawing.Size(280, 80);
			this.m_MuteTrigger1.TabIndex = 0;
			this.m_MuteTrigger1.TabStop = false;
			this.m_MuteTrigger1.Text = "Mute Trigger 1";
			// 
			// m_OneHeadphonesCheckBox
			// 
			this.m_OneHeadphonesCheckBox.Enabled = false;
			this.m_OneHeadphonesCheckBox.Location = new System.Drawing.Point(168, 40);
			this.m_OneHeadphonesCheckBox.Name = "m_OneHeadphonesCheckBox";
			this.m_OneHeadphonesCheckBox.TabIndex = 2;
			this.m_OneHeadphonesCheckBox.Text = "Headphones";
			// 
			// m_OneSubZoneCheckBox
			// 
			this.m_OneSubZoneCheckBox.Location = new System.Drawing.Point(80, 40);
			this.m_OneSubZoneCheckBox.Name = "m_OneSubZoneCheckBox";
			this.m_OneSubZoneCheckBox.Size = new System.Drawing.Size(88, 24);
			this.m_OneSubZoneCheckBox.TabIndex = 1;
			this.m_OneSubZoneCheckBox.Text = "SubZone";
			// 
			// m_OneZoneCheckBox
			// 
			this.m_OneZoneCheckBox.Location = new System.Drawing.Point(16, 40);
			this.m_OneZoneCheckBox.Name = "m_OneZoneCheckBox";
			this.m_OneZoneCheckBox.Size = new System.Drawing.Size(64, 24);
			this.m_OneZoneCheckBox.TabIndex = 0;
			this.m_OneZoneCheckBox.Text = "Zone";
			this.m_OneZoneCheckBox.CheckedChanged += new System.EventHandler(this.m_OneZoneCheckBox_CheckedChanged);
			// 
			// m_MuteTrigger2
			// 
			this.m_MuteTrigger2.Controls.Add(this.m_TwoHeadphonesCheckBox);
			this.m_MuteTrigger2.Controls.Add(this.m_TwoSubZoneCheckBox);
			this.m_MuteTrigger2.Controls.Add(this.m_TwoZoneCheckBox);
			this.m_MuteTrigger2.Location = new System.Drawing.Point(16, 216);
			this.m_MuteTrigger2.Name = "m_MuteTrigger2";
			this.m_MuteTrigger2.Size = new System.Drawing.Size(280, 80);
			this.m_MuteTrigger2.TabIndex = 1;
			this.m_MuteTrigger2.TabStop = false;
			this.m_MuteTrigger2.Text = "Mute Trigger 2";
			// 
			// m_TwoHeadphonesCheckBox
			// 
			this.m_TwoHeadphonesCheckBox.Enabled = false;
			this.m_TwoHeadphonesCheckBox.Location = new System.Drawing.Point(168, 40);
			this.m_TwoHeadphonesCheckBox.Name = "m_TwoHeadphonesCheckBox";
			this.m_TwoHeadphonesCheckBox.TabIndex = 2;
			this.m_TwoHeadphonesCheckBox.Text = "Headphones";
			// 
			// m_TwoSubZoneCheckBox
			// 
			this.m_TwoSubZoneCheckBox.Location = new System.Drawing.Point(80, 40);
			this.m_TwoSubZoneCheckBox.Name = "m_TwoSubZoneCheckBox";
			this.m_TwoSubZoneCheckBox.Size = new System.Drawing.Size(88, 24);
			this.m_TwoSubZoneCheckBox.TabIndex = 1;
			this.m_TwoSubZoneCheckBox.Text = "SubZone";
			// 
			// m_TwoZoneCheckBox
			// 
			this.m_TwoZoneCheckBox.Location = new System.Drawing.Point(16, 40);
			this.m_TwoZoneCheckBox.Name = "m_TwoZoneCheckBox";
			this.m_TwoZoneCheckBox.Size = new System.Drawing.Size(64, 24);
			this.m_TwoZoneCheckBox.TabIndex = 0;
			this.m_TwoZoneCheckBox.Text = "Zone";
			this.m_TwoZoneCheckBox.CheckedChanged += new System.EventHandler(this.m_TwoZoneCheckBox_CheckedChanged);
			// 
			// m_MuteTrigger3
			// 
			this.m_MuteTrigger3.Controls.Add(this.m_ThreeHeadphonesCheckBox);
			this.m_MuteTrigger3.Controls.Add(this.m_ThreeSubZoneCheckBox);
			this.m_MuteTrigger3.Controls.Add(this.m_ThreeZoneCheckBox);
			this.m_MuteTrigger3.Location = new System.Drawing.Point(16, 312);
			this.m_MuteTrigger3.Name = "m_MuteTrigger3";
			this.m_MuteTrigger3.Size = new System.Drawing.Size(280, 80);
			this.m_MuteTrigger3.TabIndex = 2;
			this.m_MuteTrigger3.TabStop = false;
			this.m_MuteTrigger3.Text = "Mute Trigger 3 (Headphones)";
			// 
			// m_ThreeHeadphonesCheckBox
			// 
			this.m_ThreeHeadphonesCheckBox.Location = new System.Drawing.Point(168, 40);
			this.m_ThreeHeadphonesCheckBox.Name = "m_ThreeHeadphonesCheckBox";
			this.m_ThreeHeadphonesCheckBox.TabIndex = 2;
			this.m_ThreeHeadphonesCheckBox.Text = "Headphones";
			// 
			// m_ThreeSubZoneCheckBox
			// 
			this.m_ThreeSubZoneCheckBox.Location = new System.Drawing.Point(80, 40);
			this.m_ThreeSubZoneCheckBox.Name = "m_ThreeSubZoneCheckBox";
			this.m_ThreeSubZoneCheckBox.Size = new System.Drawing.Size(88, 24);
			this.m_ThreeSubZoneCheckBox.TabIndex = 1;
			this.m_ThreeSubZoneCheckBox.Text = "SubZone";
			// 
			// m_ThreeZoneCheckBox
			// 
			this.m_ThreeZoneCheckBox.Location = new System.Drawing.Point(16, 40);
			this.m_ThreeZoneCheckBox.Name = "m_ThreeZoneCheckBox";
			this.m_ThreeZoneCheckBox.Size = new System.Drawing.Size(64, 24);
			this.m_ThreeZoneCheckBox.TabIndex = 0;
			this.m_ThreeZoneCheckBox.Text = "Zone";
			// 
			// m_ProductIDLabel
			// 
			this.m_ProductIDLabel.Location = new System.Drawing.Point(16, 24);
			this.m_ProductIDLabel.Name = "m_ProductIDLabel";
			this.m_ProductIDLabel.Size = new System.Drawing.Size(80, 23);
			this.m_ProductIDLabel.TabIndex = 3;
			this.m_ProductIDLabel.Text = "Product ID:";
			// 
			// m_ProductIDTextBox
			// 
			this.m_ProductIDTextBox.Location = new System.Drawing.Point(96, 24);
			this.m_ProductIDTextBox.Name = "m_ProductIDTextBox";
			this.m_ProductIDTextBox.Size = new System.Drawing.Size(200, 22);
			this.m_ProductIDTextBox.TabIndex = 4;
			this.m_ProductIDTextBox.Text = "";
			this.m_ProductIDTextBox.TextChanged += new System.EventHandler(this.m_ProductIDTextBox_TextChanged);
			// 
			// m_GetIDLabel
			// 
			this.m_GetIDLabel.Location = new System.Drawing.Point(16, 56);
			this.m_GetIDLabel.Name = "m_GetIDLabel";
			this.m_GetIDLabel.Size = new System.Drawing.Size(280, 40);
			this.m_GetIDLabel.TabIndex = 5;
			this.m_GetIDLabel.Text = "If you would like to retrieve the product id electronically please ";
			// 
			// m_GetIDLinkLabel
			// 
			this.m_GetIDLinkLabel.Location = new System.Drawing.Point(152, 72);
			this.m_GetIDLinkLabel.Name = "m_GetIDLinkLabel";
			this.m_GetIDLinkLabel.TabIndex = 6;
			this.m_GetIDLinkLabel.TabStop = true;
			this.m_GetIDLinkLabel.Text = "click here";
			this.m_GetIDLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_GetIDLinkLabel_LinkClicked);
			// 
			// TSektorControllerPropertiesControl
			// 
			this.Controls.Add(this.m_GetIDLinkLabel);
			this.Controls.Add(this.m_GetIDLabel);
			this.Controls.Add(this.m_ProductIDTextBox);
			this.Controls.Add(this.m_ProductIDLabel);
			this.Controls.Add(this.m_MuteTrigger3);
			this.Controls.Add(this.m_MuteTrigger2);
			this.Controls.Add(this.m_MuteTrigger1);
			this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "TSektorControllerPropertiesControl";
			this.Size = new System.Drawing.Size(312, 416);
			this.m_MuteTrigger1.ResumeLayout(false);
			this.m_MuteTrigger2.ResumeLayout(false);
			this.m_MuteTrigger3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Overridden Functions

		[PeldevioRule("SektorAdvancedProperties")]
		public override TRuleResult CommitChanges(bool forceCommit)
		{
			// Assign all locators to local variables (for code readibility)
			TKeyValuePairList arrAdvancedPropertiesList = m_controllerDetails.AdvancedPropertiesList;

			// Now configure the data
			foreach(TKeyValuePair item in arrAdvancedPropertiesList)
			{
				// Determine the data
				string strKey = item.Key;
				// Only entries already in the list are updated; a missing key is not added, and
				// keys not handled here keep their stored values.
				switch(strKey)
				{
					case "ProductID":
						// Stored upper-cased, so an ID typed as "ab12" is saved as "AB12".
						item.Value = m_ProductIDTextBox.Text.ToUpper();
						break;
					case "MuteTriggerOneZone":
						// bool.ToString yields "True" or "False", the same form the constructor
						// compares against when reading back.
						item.Value = m_OneZoneCheckBox.Checked.ToString();
						break;
					case "MuteTriggerOneSubZone":
						item.Value = m_OneSubZoneCheckBox.Checked.ToString();
						break;
					case "MuteTriggerOneHeadphones":
						item.Value = m_OneHeadphonesCheckBox.Checked.ToString();
						break;
					case "MuteTriggerTwoZone":
						item.Value = m_TwoZoneCheckBox.Checked.ToString();
						break;
					case "MuteTriggerTwoSubZone":
						item.Value = m_TwoSubZoneCheckBox.Checked.ToString();
						break;
					case "MuteTriggerTwoHeadphones":
						item.Value = m_TwoHeadphonesCheckBox.Checked.ToString();
						break;
					case "MuteTriggerThreeZone":
						item.Value = m_ThreeZoneCheckBox.Checked.ToString();
						break;
					case "MuteTriggerThreeSubZone":
						item.Value = m_ThreeSubZoneCheckBox.Checked.ToString();
						break;
					case "MuteTriggerThreeHeadphones":
						item.Value = m_ThreeHeadphonesCheckBox.Checked.ToString();
						break;
					default:
						break;
				}
			}
			
			// Returns a pass result in every case, built from this method's own MethodInfo.
			return TRuleResult.GetPassRuleResult((System.Reflection.MethodInfo)System.Reflection.MethodInfo.GetCurrentMethod());
		}
		#endregion

		#region Event code
		/// <summary>
		/// Unchecking Zone disables and clears Headphones, so through the UI Headphones can only
		/// stay set while Zone is set.
		/// </summary>
		private void m_OneZoneCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_OneHeadphonesCheckBox.Enabled = m_OneZoneCheckBox.Checked;

			// Check to see if ok
			if (m_OneHeadphonesCheckBox.Enabled == false)
			{
				m_OneHeadphonesCheckBox.Checked = false;
			}
		}
		/// <summary>
		/// Same coupling as trigger 1; trigger 3 has no such handler, so its Headphones box does
		/// not depend on its Zone box.
		/// </summary>
		private void m_TwoZoneCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_TwoHeadphonesCheckBox.Enabled = m_TwoZoneCheckBox.Checked;

			// Check to see if ok
			if (m_TwoHeadphonesCheckBox.Enabled == false)
			{
				m_TwoHeadphonesCheckBox.Checked = false;
			}
		}
		private void m_ProductIDTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Any non-empty text, even a single space, enables the triggers. The Headphones boxes
			// of triggers 1 and 2 are left to their Zone handlers. Disabling a group box also
			// disables the controls inside it.
			if (m_ProductIDTextBox.Text.Length > 0)
			{
				m_MuteTrigger1.Enabled = true;
				m_MuteTrigger2.Enabled = true;
				m_MuteTrigger3.Enabled = true;
				m_OneSubZoneCheckBox.Enabled = true;
				m_OneZoneCheckBox.Enabled = true;
				m_ThreeSubZoneCheckBox.Enabled = true;
				m_ThreeZoneCheckBox.Enabled = true;
				m_TwoSubZoneCheckBox.Enabled = true;
				m_TwoZoneCheckBox.Enabled = true;
			}
			else
			{
				m_MuteTrigger1.Enabled = false;
				m_MuteTrigger2.Enabled = false;
				m_MuteTrigger3.Enabled = false;
				m_OneSubZoneCheckBox.Enabled = false;
				m_OneZoneCheckBox.Enabled = false;
				m_ThreeSubZoneCheckBox.Enabled = false;
				m_ThreeZoneCheckBox.Enabled = false;
				m_TwoSubZoneCheckBox.Enabled = false;
				m_TwoZoneCheckBox.Enabled = false;
			}
		}

		private void m_GetIDLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Only OK starts retrieval; Cancel leaves the current ID unchanged.
			if (MessageBox.Show(this, "Please ensure that the Room Amp 2 or Line Receiver 2 is connected to the PC.\r\n  If connecting from the main room unplug the connection to the room from\r\n the Intersekt/Driver and connect it via a doufer to the PC.", "Retrieve Product Identification", MessageBoxButtons.OKCancel) == DialogResult.OK)
			{
				Cursor = Cursors.WaitCursor;
				// An uploader is only requested from the factory when none is set yet.
				if (m_controllerDetails.ControllerUploader == null)
				{
					// Create the controller uploader
					TControllerFactory.Instance.CreateControllerUploader(m_controllerDetails);
				}

				// If the uploader is null, is of another type, or GetID fails, an exception is
				// thrown here and reported in a message box instead of propagating.
				try
				{
					// Cast to the expected uploader
					TSektorUploader theSektorUploader = (TSektorUploader)m_controllerDetails.ControllerUploader;
					
					// Get the productID
					m_ProductIDTextBox.Text = theSektorUploader.GetID();
				}
				catch(Exception err)
				{
					MessageBox.Show(this, err.Message, "Error from Ixtavo 2");
				}

				// Reached after either a successful fetch or a caught error, so the wait cursor is
				// reset in both cases.
				Cursor = Cursors.Default;
			}
		}




		#endregion

	}

}
