/*
 * A properties panel for one room control unit. The constructor fills the product ID box and the
 * three address boxes from the unit's advanced key/value pairs, and CommitChanges writes the boxes
 * back into the same pairs. Each edit of the IP address or the product ID runs through
 * m_IPAddressTextBox_IPAddressChanged. That handler builds a temporary unit from a clone of the
 * details, checks it with SerialNumberValid, and sets SettingsValid from the result.
 * SerialNumberValid scans every room of the current installation for another unit with the same
 * product ID or IP address. The link label asks an uploader for the ID of the connected device and
 * puts it into the product ID box.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Reflection;

using Peldevio.ApplicationBlocks.FormsAndControls;

using Peldevio.Ixtavo.UploadInterfaces;

namespace Peldevio.Ixtavo.PropertiesControls
{
	public class TVektoRCUPropertiesControl : Peldevio.Ixtavo.PropertiesControls.TRcuPropertiesControl
	{
		private System.Windows.Forms.Label m_IPAddressLabel;
		private Peldevio.ApplicationBlocks.FormsAndControls.TIPAddressTextBox m_IPAddressTextBox;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label m_SubnetMaskLabel;
		private Peldevio.ApplicationBlocks.FormsAndControls.TIPAddressTextBox m_SubnetMaskTextBox;
		private System.Windows.Forms.Label m_GatewayLabel;
		private Peldevio.ApplicationBlocks.FormsAndControls.TIPAddressTextBox m_GatewayIPAddressTextBox;
		private System.Windows.Forms.Label label1;
		private Peldevio.ApplicationBlocks.FormsAndControls.TSerialNumberTextBox m_SerialNumberTextBox;
		private System.Windows.Forms.Label m_RetrieveProductIDLabel;
		private System.Windows.Forms.LinkLabel m_RetriveIDLinkLabel;

		/// <summary>
		/// Holds the same object as the inherited m_rcuDetails, because the constructor sets both
		/// from one argument; CommitChanges edits its pairs in place.
		/// </summary>
		private TRcuDetails m_Details;

		/// <summary>
		/// Shows the RCU's stored product ID and network settings; unset ones keep the defaults
		/// from the resources. The control edits these details; the settings are valid once the
		/// product ID is complete and SerialNumberValid passes.
		/// </summary>
		public TVektoRCUPropertiesControl(TRcuDetails rcuDetails, TInstallationDefinition installation)
		{
			InitializeComponent();

			m_rcuDetails = rcuDetails;
			m_Details = rcuDetails;
			m_CurrentInstallation = installation;
			m_controlSize = this.Size;

			// A key overrides the designer default only when it is present in the list and has a
			// non-empty value, and keys other than these four are ignored. IPAddress.Parse throws
			// FormatException on a malformed stored address, and that exception ends construction.
			foreach (TKeyValuePair p in m_Details.AdvancedPropertiesList)
			{
				if (p.Value != null && p.Value.Length > 0)
				{
					switch (p.Key)
					{
						case "SerialNumber":
							m_SerialNumberTextBox.SerialNumber = p.Value;
							break;
						case "IPAddress":
							m_IPAddressTextBox.IPAddress = IPAddress.Parse(p.Value);
							break;
						case "SubnetMask":
							m_SubnetMaskTextBox.IPAddress = IPAddress.Parse(p.Value);
							break;
						case "Gateway":
							m_GatewayIPAddressTextBox.IPAddress = IPAddress.Parse(p.Value);
							break;
					}
				}
			}

			// The boxes must be hooked in code (see TSerialNumberTextBox).
			m_IPAddressTextBox.IPAddressChanged += new IPAddressChangedHandler(this.m_IPAddressTextBox_IPAddressChanged);
			m_SerialNumberTextBox.SerialNumberChanged += new SerialNumberChangedHandler(this.m_SerialNumberTextBox_SerialNumberChanged);
			// Runs validation once at start, so SettingsValid reflects the loaded values before
			// any edit is made.
			m_IPAddressTextBox_IPAddressChanged(this, m_IPAddressTextBox.IPAddress);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TVektoRCUPropertiesControl));
			this.m_IPAddressLabel = new System.Windows.Forms.Label();
			this.m_IPAddressTextBox = new Peldevio.ApplicationBlocks.FormsAndControls.TIPAddressTextBox();
			this.m_SubnetMaskLabel = new System.Windows.Forms.Label();
			this.m_SubnetMaskTextBox = new Peldevio.ApplicationBlocks.FormsAndControls.TIPAddressTextBox();
			this.m_GatewayLabel = new System.Windows.Forms.Label();
			this.m_GatewayIPAddressTextBox = new Peldevio.ApplicationBlocks.FormsAndControls.TIPAddressTextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_SerialNumberTextBox = new Peldevio.ApplicationBlocks.FormsAndControls.TSerialNumberTextBox();
			this.m_RetrieveProductIDLabel = new System.Windows.Forms.Label();
			this.m_RetriveIDLinkLabel = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// m_IPAddressLabel
			// 
			this.m_IPAddressLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_IPAddressLabel.Location = new System.Drawing.Point(16, 104);
			this.m_IPAddressLabel.Name = "m_IPAddressLabel";
			this.m_IPAddressLabel.Size = new System.Drawing.Size(80, 23);
			this.m_IPAddressLabel.TabIndex = 0;
			this.m_IPAddressLabel.Text = "IP Address:";
			// 
			// m_IPAddressTextBox
			// 
			this.m_IPAddressTextBox.IPAddress = ((System.Net.IPAddress)(resources.GetObject("m_IPAddressTextBox.IPAddress")));
			this.m_IPAddressTextBox.Location = new System.Drawing.Point(120, 104);
			this.m_IPAddressTextBox.Name = "m_IPAddressTextBox";
			this.m_IPAddressTextBox.Size = new System.Drawing.Size(136, 20);
			this.m_IPAddressTextBox.TabIndex = 2;
			// 
			// m_SubnetMaskLabel
			// 
			this.m_SubnetMaskLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SubnetMaskLabel.Location = new System.Drawing.Point(16, 136);
			this.m_SubnetMaskLabel.Name = "m_SubnetMaskLabel";
			this.m_SubnetMaskLabel.Size = new System.Drawing.Size(96, 23);
			this.m_SubnetMaskLabel.TabIndex = 2;
			this.m_SubnetMaskLabel.Text = "Subnet Mask:";
			// 
			// m_SubnetMaskTextBox
			// 
			this.m_SubnetMaskTextBox.IPAddress = ((System.Net.IPAddress)(resources.GetObject("m_SubnetMaskTextBox.IPAddress")));
			this.m_SubnetMaskTextBox.Location = new System.Drawing.Point(120, 136);
			this.m_SubnetMaskTextBox.Name = "m_SubnetMaskTextBox";
			this.m_SubnetMaskTextBox.Size = new System.Drawing.Size(136, 20);
			this.m_SubnetMaskTextBox.TabIndex = 3;
			// 
			// m_GatewayLabel
			// 
			this.m_GatewayLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_GatewayLabel.Location = new System.Drawing.Point(16, 176);
			this.m_GatewayLabel.Name = "m_GatewayLabel";
			this.m_GatewayLabel.Size = new System.Drawing.Size(96, 23);
			this.m_GatewayLabel.TabIndex = 4;
			this.m_GatewayLabel.Text = "Gateway:";
			// 
			// m_GatewayIPAddressTextBox
			// 
			this.m_GatewayIPAddressTextBox.IPAddress = ((System.Net.IPAddress)(resources.GetObject("m_GatewayIPAddressTextBox.IPAddress")));
			this.m_GatewayIPAddressTextBox.Location = new System.Drawing.Point(120, 176);
			this.m_GatewayIPAddressTextBox.Name = "m_GatewayIPAddressTextBox";
			this.m_GatewayIPAddressTextBox.Size = new System.Drawing.Size(136, 20);
			this.m_GatewayIPAddressTextBox.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 6;
			this.label1.Text = "Product ID:";
			// 
			// m_SerialNumberTextBox
			// 
			this.m_SerialNumberTextBox.Location = new System.Drawing.Point(120, 24);
			this.m_SerialNumberTextBox.Name = "m_SerialNumberTextBox";
			this.m_SerialNumberTextBox.SerialNumber = "0000-0000-0000-0000";
			this.m_SerialNumberTextBox.Size = new System.Drawing.Size(176, 20);
			this.m_SerialNumberTextBox.TabIndex = 1;
			// 
			// m_RetrieveProductIDLabel
			// 
			this.m_RetrieveProductIDLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_RetrieveProductIDLabel.Location = new System.Drawing.Point(16, 64);
			this.m_RetrieveProductIDLabel.Name = "m_RetrieveProductIDLabel";
			this.m_RetrieveProductIDLabel.Size = new System.Drawing.Size(288, 23);
			this.m_RetrieveProductIDLabel.TabIndex = 7;
			this.m_RetrieveProductIDLabel.Text = "To Retrieve the product ID electronically ";
			// 
			// m_RetriveIDLinkLabel
			// 
			this.m_RetriveIDLinkLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_RetriveIDLinkLabel.Location = new System.Drawing.Point(240, 64);
			this.m_RetriveIDLinkLabel.Name = "m_RetriveIDLinkLabel";
			this.m_RetriveIDLinkLabel.Size = new System.Drawing.Size(64, 23);
			this.m_RetriveIDLinkLabel.TabIndex = 8;
			this.m_RetriveIDLinkLabel.TabStop = true;
			this.m_RetriveIDLinkLabel.Text = "Click Here";
			this.m_RetriveIDLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_RetriveIDLinkLabel_LinkClicked);
			// 
			// TVektoRCUPropertiesControl
			// 
			this.Controls.Add(this.m_RetriveIDLinkLabel);
			this.Controls.Add(this.m_RetrieveProductIDLabel);
			this.Controls.Add(this.m_SerialNumberTextBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_GatewayIPAddressTextBox);
			this.Controls.Add(this.m_GatewayLabel);
			this.Controls.Add(this.m_SubnetMaskTextBox);
			this.Controls.Add(this.m_SubnetMaskLabel);
			this.Controls.Add(this.m_IPAddressTextBox);
			this.Controls.Add(this.m_IPAddressLabel);
			this.Name = "TVektoRCUPropertiesControl";
			this.Size = new System.Drawing.Size(320, 216);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Copies each box into the pair of m_Details with the matching key and leaves all other
		/// keys untouched. It returns a pass result without checking the values, and forceCommit is
		/// not read.
		/// </summary>
		[PeldevioRule("RcuAdvancedProperties")]
		public override TRuleResult CommitChanges(bool forceCommit)
		{
			foreach (TKeyValuePair p in this.m_Details.AdvancedPropertiesList)
			{
				switch (p.Key)
				{
					case "SerialNumber":
					{
						p.Value = this.m_SerialNumberTextBox.SerialNumber.ToString();
						break;
					}
					case "IPAddress":
					{
						p.Value = this.m_IPAddressTextBox.IPAddress.ToString();
						break;
					}
					case "SubnetMask":
					{
						p.Value = this.m_SubnetMaskTextBox.IPAddress.ToString();
						break;
					}
					case "Gateway":
					{
						p.Value = this.m_GatewayIPAddressTextBox.IPAddress.ToString();
						break;
					}
				}
			}
			return TRuleResult.GetPassRuleResult((MethodInfo)MethodInfo.GetCurrentMethod());
		}

		/// <summary>
		/// Returns a list with one item. Because ignore is null, no unit is excluded from the
		/// duplicate search.
		/// </summary>
		public override ArrayList ValidateRcu(TRoomControlUnit rcu)
		{
			ArrayList validationResults = new ArrayList();
			validationResults.Add(this.SerialNumberValid(rcu, null));
			return validationResults;
		}

		[PeldevioRule("SerialNumberValid")]
		public TRuleResult SerialNumberValid(TRoomControlUnit rcu, TRcuDetails ignore)
		{
			string SerialNumber;
			string IPAddress;
			foreach (TKeyValuePair p in rcu.RcuDetails.AdvancedPropertiesList)
			{
				switch(p.Key)
				{

					case "SerialNumber":
					{
						SerialNumber = p.Value;
						if (m_CurrentInstallation != null)
					
						{
							foreach (TRoom r in this.m_CurrentInstallation.RoomList)
							{
								foreach (TRoomControlUnit test in r.RcuList)
								{	
									if (test.RcuDetails.AdvancedProperties) 
									{
										foreach (TKeyValuePair id in test.RcuDetails.AdvancedPropertiesList)
										{
											// The comparison with ignore is by reference, so only
											// that exact details object is excluded; a clone with
											// equal values still counts as a match.
											if (id.Key=="SerialNumber" && SerialNumber == id.Value && test.RcuDetails != ignore)
											{
												return TRuleResult.GetFailRuleResult((System.Reflection.MethodInfo)System.Reflection.MethodInfo.GetCurrentMethod());
											}
										}
									}
								}
							}
						}
						break;
					}
					case "IPAddress":
					{
						IPAddress = p.Value;
						try
						{
							System.Net.IPAddress.Parse(IPAddress);
						}
						catch
						{
							return TRuleResult.GetFailRuleResult((System.Reflection.MethodInfo)System.Reflection.MethodInfo.GetCurrentMethod());
						}
						if (m_CurrentInstallation != null)
						{
							foreach (TRoom r in this.m_CurrentInstallation.RoomList)
							{
								foreach (TRoomControlUnit test in r.RcuList)
								{	
									if (test.RcuDetails.AdvancedProperties) 
									{
										foreach (TKeyValuePair id in test.RcuDetails.AdvancedPropertiesList)
										{
											if (id.Key=="IPAddress")
											{
												
												try
												{
													// Both sides are parsed and then printed again, so
													// different spellings of one address compare equal.
													// A stored value that fails to parse lands in the
													// catch and is skipped.
													System.Net.IPAddress ipOne = System.Net.IPAddress.Parse(id.Value);
													System.Net.IPAddress ipTwo = System.Net.IPAddress.Parse(IPAddress);
													if (ipOne.ToString() == ipTwo.ToString() && test.RcuDetails != ignore)
													{
														return TRuleResult.GetFailRuleResult((System.Reflection.MethodInfo)System.Reflection.MethodInfo.GetCurrentMethod());
													}
												}
												catch 
												{
													// IP address hasn't been set yet for one, so just ignore
												}
											}
										}
									}
								}
							}
						}
						break;
					}
				}
			}
			return TRuleResult.GetPassRuleResult((System.Reflection.MethodInfo)System.Reflection.MethodInfo.GetCurrentMethod());
		}

		private void m_IPAddressTextBox_IPAddressChanged(object sender, IPAddress newIPAddress)
		{
			// Works on a clone, so edits never reach m_Details before CommitChanges runs. The
			// product ID is copied into the clone only when it is complete; otherwise the clone
			// keeps the stored ID.
			TRcuDetails details = this.m_Details.Clone();
			foreach (TKeyValuePair p in details.AdvancedPropertiesList)
			{
				switch (p.Key)
				{
					case "IPAddress":
					{
						p.Value = newIPAddress.ToString();
						break;
					}
					case "SerialNumber":
					{
						if (this.m_SerialNumberTextBox.IsValid())
						{
							p.Value = this.m_SerialNumberTextBox.SerialNumber;
						}
						break;
					}
				}
			}

			
			// Passing m_rcuDetails as ignore keeps the unit's original details object out of the
			// search. Any match sets SettingsValid to false and returns.
			if (this.SerialNumberValid(TRcuFactory.Instance.CreateRcu(details,new TProductDetails()), this.m_rcuDetails).Fail == true)
			{
				this.SettingsValid = false;
				return;
			}
			
			// When no match is found, validity depends only on whether the product ID is complete.
			if (this.m_SerialNumberTextBox.IsValid())
			{
				this.SettingsValid = true;
			}
			else
			{
				this.SettingsValid = false;
			}
		}

		private void m_SerialNumberTextBox_SerialNumberChanged(object sender, string serialNumber)
		{
			// An edit of the product ID revalidates with the current IP address, so both edits
			// share one path.
			this.m_IPAddressTextBox_IPAddressChanged(this, this.m_IPAddressTextBox.IPAddress);
		}

		private void m_RetriveIDLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				if (MessageBox.Show(this, "Please ensure that the Vekto is connected to the PC.\r\n  If connecting from the main room unplug the connection to the room from\r\n the Intersekt/Driver and connect it via a doufer to the PC.", "Retrieve Product Identification", MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					this.Cursor = Cursors.WaitCursor;
					// The factory result is cast to TVektoUploader. A failed cast, or an error
					// from GetID, reaches the catch and is shown to the user.
					this.m_SerialNumberTextBox.SerialNumber = ((TVektoUploader)(TRcuFactory.Instance.CreateRcuUploader(this.m_Details))).GetID();
				}
			}
			catch (Exception err)
			{
				MessageBox.Show(this, err.Message, "Error from Ixtavo");
				return;
			}
			finally
			{
				// Restores the cursor on every path, including cancel and error.
				this.Cursor = Cursors.Default;
			}
			
		}


	}
}
