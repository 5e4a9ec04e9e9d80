/*
 * Provides a Windows Forms panel for editing a room control unit's advanced properties, held as a
 * list of key/value strings, and for checking that the serial number is well formed and not
 * already in use. The constructor copies the known keys from the details list into the text box,
 * check boxes and drop-down lists. It then hooks the serial box's events and runs the text handler
 * once to set SettingsValid. Each change to the serial text builds a cloned details object from
 * the current controls, wraps it in a unit through TRcuFactory, and runs SerialNumberValid. That
 * rule checks length and digits, then scans every room's units in the current installation for the
 * same number. CommitChanges writes the control values back into the shared details object, and
 * ValidateRcu runs the serial rule on any unit passed to it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.Factories;

namespace Peldevio.Ixtavo.PropertiesControls
{
	public class TStandardRCUPropertiesControl : TRcuPropertiesControl
	{
        /// <summary>
        /// This is the maximum number of digits allowed in a serial number.
        /// </summary>
        const int MAXSERLENGTH = 6;
		private System.Windows.Forms.Label m_SerialNumberLabel;
		private System.Windows.Forms.TextBox m_SerialNumberTextBox;
		private System.Windows.Forms.CheckBox m_IREnableCheckBox;
		private System.Windows.Forms.CheckBox m_BacklightsEnableCheckBox;
		private System.Windows.Forms.CheckBox m_CommandTrappingEnableCheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ComboBox m_ScreenSaverComboBox;
		private System.Windows.Forms.Label m_ScreenSaverLabel;
		private System.Windows.Forms.Label m_ScreenSaverTimeLabel;
		private System.Windows.Forms.ComboBox m_ScreenSaverTimeComboBox;
		private System.Windows.Forms.Label m_PowerOffDisplayLabel;
		private System.Windows.Forms.ComboBox m_PowerOffDisplayComboBox;
		private System.Windows.Forms.CheckBox m_MacrosOnWhere;
		private System.Windows.Forms.CheckBox m_GlobalOffEnable;
		private System.Windows.Forms.CheckBox m_NewHandset;
		/// <summary>
		/// Holds the same reference the constructor also stores in m_rcuDetails, so CommitChanges
		/// writes into the very object that was passed to the constructor.
		/// </summary>
		private TRcuDetails m_Details;

		/// <summary>
		/// Shows the RCU's stored settings. The control edits these details; the settings are valid
		/// once the serial number passes SerialNumberValid.
		/// </summary>
		public TStandardRCUPropertiesControl(TRcuDetails rcuDetails, TInstallationDefinition installation)
		{
			InitializeComponent();

			m_rcuDetails = rcuDetails;
			m_Details = rcuDetails;
			m_CurrentInstallation = installation;
			// Reads the size set at the end of InitializeComponent, 264 by 348, so it has to come
			// after that call.
			m_controlSize = this.Size;

			foreach (TKeyValuePair item in m_Details.AdvancedPropertiesList)
			{
				// An exact, case-sensitive match against "True", the form bool.ToString writes
				// back, so "true" or a null value loads as unchecked.
				bool flag = (item.Value == Boolean.TrueString);
				switch (item.Key)
				{
					case "SerialNumber":
						m_SerialNumberTextBox.Text = item.Value;
						break;
					case "IREnable":
						m_IREnableCheckBox.Checked = flag;
						break;
					case "BackLightsEnable":
						m_BacklightsEnableCheckBox.Checked = flag;
						break;
					case "CommandTrappingEnable":
						m_CommandTrappingEnableCheckBox.Checked = flag;
						break;
					case "SaverType":
						// The combo boxes are drop-down lists, so a stored value is shown only if
						// it equals one of the designer's items exactly, for example "Clock" but
						// not "clock".
						m_ScreenSaverComboBox.SelectedItem = item.Value;
						break;
					case "SaverTime":
						m_ScreenSaverTimeComboBox.SelectedItem = item.Value;
						break;
					case "PowerOffDisplay":
						m_PowerOffDisplayComboBox.SelectedItem = item.Value;
						break;
					case "MacrosOnWhere":
						m_MacrosOnWhere.Checked = flag;
						break;
					case "GlobalOffEnable":
						m_GlobalOffEnable.Checked = flag;
						break;
					case "NewHandset":
						m_NewHandset.Checked = flag;
						break;
				}
			}

			// The handlers are attached only after loading, so setting the serial text above
			// neither fires validation nor runs against a half-filled form.
			m_SerialNumberTextBox.KeyPress += new KeyPressEventHandler(this.m_SerialNumberTextBox_KeyPress);
			m_SerialNumberTextBox.TextChanged += new EventHandler(this.m_SerialNumberTextBox_TextChanged);
			// Computes SettingsValid once for the loaded values; a list with no SerialNumber key
			// leaves the box empty and the settings invalid.
			m_SerialNumberTextBox_TextChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Disposes the designer's component container before disposing the base control.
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
			this.m_SerialNumberLabel = new System.Windows.Forms.Label();
			this.m_SerialNumberTextBox = new System.Windows.Forms.TextBox();
			this.m_IREnableCheckBox = new System.Windows.Forms.CheckBox();
			this.m_BacklightsEnableCheckBox = new System.Windows.Forms.CheckBox();
			this.m_CommandTrappingEnableCheckBox = new System.Windows.Forms.CheckBox();
			this.m_ScreenSaverComboBox = new System.Windows.Forms.ComboBox();
			this.m_ScreenSaverLabel = new System.Windows.Forms.Label();
			this.m_ScreenSaverTimeLabel = new System.Windows.Forms.Label();
			this.m_ScreenSaverTimeComboBox = new System.Windows.Forms.ComboBox();
			this.m_PowerOffDisplayLabel = new System.Windows.Forms.Label();
			this.m_PowerOffDisplayComboBox = new System.Windows.Forms.ComboBox();
			this.m_MacrosOnWhere = new System.Windows.Forms.CheckBox();
			this.m_GlobalOffEnable = new System.Windows.Forms.CheckBox();
			this.m_NewHandset = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_SerialNumberLabel
			// 
			this.m_SerialNumberLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SerialNumberLabel.Location = new System.Drawing.Point(5, 5);
			this.m_SerialNumberLabel.Name = "m_SerialNumberLabel";
			this.m_SerialNumberLabel.TabIndex = 0;
			this.m_SerialNumberLabel.Text = "Serial Number:";
			this.m_SerialNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_SerialNumberTextBox
			// 
			this.m_SerialNumberTextBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SerialNumberTextBox.Location = new System.Drawing.Point(112, 5);
			this.m_SerialNumberTextBox.Name = "m_SerialNumberTextBox";
			this.m_SerialNumberTextBox.Size = new System.Drawing.Size(136, 22);
			this.m_SerialNumberTextBox.TabIndex = 0;
			this.m_SerialNumberTextBox.Text = "";
			// 
			// m_IREnableCheckBox
			// 
			this.m_IREnableCheckBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_IREnableCheckBox.Location = new System.Drawing.Point(16, 160);
			this.m_IREnableCheckBox.Name = "m_IREnableCheckBox";
			this.m_IREnableCheckBox.Size = new System.Drawing.Size(152, 24);
			this.m_IREnableCheckBox.TabIndex = 4;
			this.m_IREnableCheckBox.Text = "Enable IR Receiver";
			// 
			// m_BacklightsEnableCheckBox
			// 
			this.m_BacklightsEnableCheckBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_BacklightsEnableCheckBox.Location = new System.Drawing.Point(16, 192);
			this.m_BacklightsEnableCheckBox.Name = "m_BacklightsEnableCheckBox";
			this.m_BacklightsEnableCheckBox.Size = new System.Drawing.Size(152, 24);
			this.m_BacklightsEnableCheckBox.TabIndex = 5;
			this.m_BacklightsEnableCheckBox.Text = "Enable Backlights";
			// 
			// m_CommandTrappingEnableCheckBox
			// 
			this.m_CommandTrappingEnableCheckBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CommandTrappingEnableCheckBox.Location = new System.Drawing.Point(16, 224);
			this.m_CommandTrappingEnableCheckBox.Name = "m_CommandTrappingEnableCheckBox";
			this.m_CommandTrappingEnableCheckBox.Size = new System.Drawing.Size(200, 24);
			this.m_CommandTrappingEnableCheckBox.TabIndex = 6;
			this.m_CommandTrappingEnableCheckBox.Text = "Enable Command Trapping";
			// 
			// m_ScreenSaverComboBox
			// 
			this.m_ScreenSaverComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ScreenSaverComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_ScreenSaverComboBox.Items.AddRange(new object[] {
																	   "Eyes",
																	   "Dashes",
																	   "None",
																	   "Clock"});
			this.m_ScreenSaverComboBox.Location = new System.Drawing.Point(136, 40);
			this.m_ScreenSaverComboBox.Name = "m_ScreenSaverComboBox";
			this.m_ScreenSaverComboBox.Size = new System.Drawing.Size(112, 24);
			this.m_ScreenSaverComboBox.TabIndex = 1;
			// 
			// m_ScreenSaverLabel
			// 
			this.m_ScreenSaverLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_ScreenSaverLabel.Location = new System.Drawing.Point(24, 40);
			this.m_ScreenSaverLabel.Name = "m_ScreenSaverLabel";
			this.m_ScreenSaverLabel.Size = new System.Drawing.Size(104, 23);
			this.m_ScreenSaverLabel.TabIndex = 6;
			this.m_ScreenSaverLabel.Text = "Screen Saver:";
			this.m_ScreenSaverLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_ScreenSaverTimeLabel
			// 
			this.m_ScreenSaverTimeLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_ScreenSaverTimeLabel.Location = new System.Drawing.Point(40, 80);
			this.m_ScreenSaverTimeLabel.Name = "m_ScreenSaverTimeLabel";
			this.m_ScreenSaverTimeLabel.Size = new System.Drawing.Size(88, 23);
			this.m_ScreenSaverTimeLabel.TabIndex = 8;
			this.m_ScreenSaverTimeLabel.Text = "Saver Time:";
			this.m_ScreenSaverTimeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_ScreenSaverTimeComboBox
			// 
			this.m_ScreenSaverTimeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ScreenSaverTimeComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_ScreenSaverTimeComboBox.Items.AddRange(new object[] {
																		   "10 sec",
																		   "20 sec",
																		   "30 sec",
																		   "45 sec",
																		   "1 min",
																		   "5 min"});
			this.m_ScreenSaverTimeComboBox.Location = new System.Drawing.Point(136, 80);
			this.m_ScreenSaverTimeComboBox.Name = "m_ScreenSaverTimeComboBox";
			this.m_ScreenSaverTimeComboBox.Size = new System.Drawing.Size(112, 24);
			this.m_ScreenSaverTimeComboBox.TabIndex = 2;
			// 
			// m_PowerOffDisplayLabel
			// 
			this.m_PowerOffDisplayLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_PowerOffDisplayLabel.Location = new System.Drawing.Point(8, 120);
			this.m_PowerOffDisplayLabel.Name = "m_PowerOffDisplayLabel";
			this.m_PowerOffDisplayLabel.Size = new System.Drawing.Size(120, 23);
			this.m_PowerOffDisplayLabel.TabIndex = 10;
			this.m_PowerOffDisplayLabel.Text = "Power off display:";
			this.m_PowerOffDisplayLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_PowerOffDisplayComboBox
			// 
			this.m_PowerOffDisplayComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_PowerOffDisplayComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_PowerOffDisplayComboBox.Items.AddRange(new object[] {
																		   "Hi-Fi",
																		   "Blank",
																		   "Clock",
																		   "Knekt"});
			this.m_PowerOffDisplayComboBox.Location = new System.Drawing.Point(136, 120);
			this.m_PowerOffDisplayComboBox.Name = "m_PowerOffDisplayComboBox";
			this.m_PowerOffDisplayComboBox.Size = new System.Drawing.Size(112, 24);
			this.m_PowerOffDisplayComboBox.TabIndex = 3;
			// 
			// m_MacrosOnWhere
			// 
			this.m_MacrosOnWhere.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_MacrosOnWhere.Location = new System.Drawing.Point(16, 256);
			this.m_MacrosOnWhere.Name = "m_MacrosOnWhere";
			this.m_MacrosOnWhere.Size = new System.Drawing.Size(240, 24);
			this.m_MacrosOnWhere.TabIndex = 7;
			this.m_MacrosOnWhere.Text = "Select Macros from Where button";
			// 
			// m_GlobalOffEnable
			// 
			this.m_GlobalOffEnable.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_GlobalOffEnable.Location = new System.Drawing.Point(16, 288);
			this.m_GlobalOffEnable.Name = "m_GlobalOffEnable";
			this.m_GlobalOffEnable.Size = new System.Drawing.Size(240, 24);
			this.m_GlobalOffEnable.TabIndex = 8;
			this.m_GlobalOffEnable.Text = "Enable Global off functionality";
			// 
			// m_NewHandset
			// 
			this.m_NewHandset.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_NewHandset.Location = new System.Drawing.Point(16, 320);
			this.m_NewHandset.Name = "m_NewHandset";
			this.m_NewHandset.Size = new System.Drawing.Size(240, 24);
			this.m_NewHandset.TabIndex = 8;
			this.m_NewHandset.Text = "All silver handset";
			// 
			// TStandardRCUPropertiesControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_GlobalOffEnable,
																		  this.m_MacrosOnWhere,
																		  this.m_PowerOffDisplayLabel,
																		  this.m_PowerOffDisplayComboBox,
																		  this.m_ScreenSaverTimeLabel,
																		  this.m_ScreenSaverTimeComboBox,
																		  this.m_ScreenSaverLabel,
																		  this.m_ScreenSaverComboBox,
																		  this.m_CommandTrappingEnableCheckBox,
																		  this.m_BacklightsEnableCheckBox,
																		  this.m_IREnableCheckBox,
																		  this.m_SerialNumberTextBox,
																		  this.m_SerialNumberLabel,
																		  this.m_NewHandset});
			this.Name = "TStandardRCUPropertiesControl";
			this.Size = new System.Drawing.Size(264, 348);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_SerialNumberTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Empty text marks the settings invalid without building a test unit.
			if(m_SerialNumberTextBox.Text.Length > 0)
			{
				// The check runs on a clone so that m_Details stays unchanged until CommitChanges.
				TRcuDetails testRcu = m_Details.Clone();
                
                // Only keys already present in the clone are overwritten; the cases mirror the
                // constructor and CommitChanges, so a new property needs a case in all three.
                foreach(TKeyValuePair item in testRcu.AdvancedPropertiesList)
				{
					switch(item.Key)
					{
						case "SerialNumber":
							// The text is copied as typed, so leading zeros are kept here even
							// though the duplicate check later compares numbers.
							item.Value = m_SerialNumberTextBox.Text;
							break;
						case "IREnable":
							item.Value = m_IREnableCheckBox.Checked.ToString();
							break;
						case "BackLightsEnable":
							item.Value = m_BacklightsEnableCheckBox.Checked.ToString();
							break;
						case "CommandTrappingEnable":
							item.Value = m_CommandTrappingEnableCheckBox.Checked.ToString();
							break;
						case "SaverType":
							// When no item is selected, SelectedItem is null and the stored value
							// becomes null.
							item.Value = (string)m_ScreenSaverComboBox.SelectedItem;
							break;
						case "SaverTime":
							item.Value = (string)m_ScreenSaverTimeComboBox.SelectedItem;
							break;
						case "PowerOffDisplay":
							item.Value = (string)m_PowerOffDisplayComboBox.SelectedItem;
							break;
						case "MacrosOnWhere":
							item.Value = m_MacrosOnWhere.Checked.ToString();
							break;
						case "GlobalOffEnable":
							item.Value = m_GlobalOffEnable.Checked.ToString();
							break;
						case "NewHandset":
							item.Value = m_NewHandset.Checked.ToString();
							break;
						default:
							break;
					}
				}
				// A full unit is built because SerialNumberValid reads the properties through
				// rcu.RcuDetails.
				TRoomControlUnit testRcuObj = TRcuFactory.Instance.CreateRcu(testRcu, new TProductDetails());

				// m_rcuDetails is passed as ignore so that an installation unit holding that
				// original details object is not counted as a duplicate.
				if( SerialNumberValid(testRcuObj, m_rcuDetails).Pass )
				{
					// SettingsValid is recomputed only from this handler, which fires on serial
					// text changes; check boxes and drop-downs do not call it, and
					// SerialNumberValid reads only the SerialNumber entry.
					SettingsValid = true;
				}
				else
					SettingsValid = false;
			}
			else
				SettingsValid = false;
		}

		[PeldevioRule("RcuAdvancedProperties")]
		public override TRuleResult CommitChanges(bool forceCommit)
		{
			// The current method is passed into the rule result to identify which rule produced
			// it.
			MethodInfo methodInfo = MethodInfo.GetCurrentMethod() as MethodInfo;

			// Keys not listed in the switch keep their current values. A key that is missing from
			// the list is not added.
			for(int i=0;i<m_Details.AdvancedPropertiesList.Count;i++)
			{
				// Only the Value of each entry is replaced, so the list's count and order never
				// change here.
				switch(m_Details.AdvancedPropertiesList[i].Key)
				{
					case "SerialNumber":
						m_Details.AdvancedPropertiesList[i].Value = m_SerialNumberTextBox.Text;
						break;
					case "IREnable":
						m_Details.AdvancedPropertiesList[i].Value = m_IREnableCheckBox.Checked.ToString();
						break;
					case "BackLightsEnable":
						m_Details.AdvancedPropertiesList[i].Value = m_BacklightsEnableCheckBox.Checked.ToString();
						break;
					case "CommandTrappingEnable":
						m_Details.AdvancedPropertiesList[i].Value = m_CommandTrappingEnableCheckBox.Checked.ToString();
						break;
					case "SaverType":
						m_Details.AdvancedPropertiesList[i].Value = (string)m_ScreenSaverComboBox.SelectedItem;
						break;
					case "SaverTime":
						m_Details.AdvancedPropertiesList[i].Value = (string)m_ScreenSaverTimeComboBox.SelectedItem;
						break;
					case "PowerOffDisplay":
						m_Details.AdvancedPropertiesList[i].Value = (string)m_PowerOffDisplayComboBox.SelectedItem;
						break;
					case "MacrosOnWhere":
						m_Details.AdvancedPropertiesList[i].Value = m_MacrosOnWhere.Checked.ToString();
						break;
					case "GlobalOffEnable":
						m_Details.AdvancedPropertiesList[i].Value = m_GlobalOffEnable.Checked.ToString();
						break;
					case "NewHandset":
						m_Details.AdvancedPropertiesList[i].Value = m_NewHandset.Checked.ToString();
						break;
					default:
						break;
				}
			}
			// The commit itself always passes. Validation happens in the TextChanged handler and
			// in ValidateRcu.
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		private void m_SerialNumberTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
            // Control characters are let through so that Backspace and similar editing keys keep
            // working.
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
			{
				// Marking the event handled drops the character, so a typed letter never reaches
				// the text and TextChanged does not run for it.
				e.Handled=true;
			}

		}
		
		/// <summary>
		/// Returns a list with one result, the serial number rule for the given unit.
		/// </summary>
		public override ArrayList ValidateRcu(TRoomControlUnit rcu)
		{
			ArrayList rules = new ArrayList();
			rules.Add(SerialNumberValid(rcu, null));

			return rules;
		}

		[PeldevioRule("SerialNumberValid")]
		public TRuleResult SerialNumberValid(TRoomControlUnit rcu, TRcuDetails ignore)
		{
			// The current method is passed into every result so the results name this rule.
			MethodInfo methodInfo = MethodInfo.GetCurrentMethod() as MethodInfo;

            // Only the SerialNumber entry is checked and every other key falls to the default
            // case; the first failing check returns at once.
            foreach (TKeyValuePair item in rcu.RcuDetails.AdvancedPropertiesList)
			{
                switch (item.Key)
                {
                    case "SerialNumber":
                        // The serial must be 1 to MAXSERLENGTH characters long, which gives a
                        // range of 0 to 999999.
                        if(item.Value.Length==0 || item.Value.Length>MAXSERLENGTH)
						{
							// For example "1234567" has seven characters and fails here before the
							// installation is scanned.
							return TRuleResult.GetFailRuleResult(methodInfo);
						}
						else
						{
                            string ss = item.Value;
							// For example "12a4" passes the length check but fails at index 2.
							for(int x=0;x<ss.Length;x++)
							{
								char c = ss[x];
								// The rule accepts the same characters as the KeyPress filter,
								// digits and control characters. Text that is pasted in is not
								// filtered by KeyPress, so it is checked here.
								if (!Char.IsDigit(c) && !Char.IsControl(c))
								{
									return TRuleResult.GetFailRuleResult(methodInfo);
								}
							}
						}
						// With no current installation, only the length and digit checks apply.
						if(m_CurrentInstallation!=null)
						{
							// Walks every room and each unit in it; the first unit with an equal
							// number ends the rule with a fail.
							foreach(TRoom room in m_CurrentInstallation.RoomList)
							{
                                foreach (TRoomControlUnit roomrcu in room.RcuList)
								{
									// Only units with AdvancedProperties set take part in the
									// duplicate check.
									if(roomrcu.RcuDetails.AdvancedProperties)
									{
                                        foreach (TKeyValuePair ournumber in roomrcu.RcuDetails.AdvancedPropertiesList)
										{
                                            if (ournumber.Key == "SerialNumber")
                                            {
                                                // If either value does not parse as a base-10 Int32,
                                                // that entry is skipped and does not fail the rule.
                                                // The tested value is at most six digits and passes
                                                // the digit check before this point, so it always
                                                // fits.
                                                try
                                                {
                                                    // A stored value such as "abc" throws
                                                    // FormatException and one above 2147483647 throws
                                                    // OverflowException; the empty catch below swallows
                                                    // both and moves on to the next entry.
                                                    int serialNumber = Convert.ToInt32(ournumber.Value, 10);
                                                    int testNumber = Convert.ToInt32(item.Value, 10);
                                                    // The comparison is numeric, so "007" and "7" count
                                                    // as the same serial. The ignore argument is
                                                    // compared by reference, so only that exact details
                                                    // object is excluded. ValidateRcu passes null, which
                                                    // excludes none.
                                                    if (serialNumber == testNumber && roomrcu.RcuDetails != ignore)
                                                    {
                                                        return TRuleResult.GetFailRuleResult(methodInfo);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
										}
									}
								}
							}
						}
                        break;
                    default:
                        break;
                }
			}
			// Reached when every check passes and also when the list has no SerialNumber key, so a
			// unit without a serial passes this rule.
			return TRuleResult.GetPassRuleResult(methodInfo);
		}
	}
}
