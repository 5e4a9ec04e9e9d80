/*
 * Edits a controller's room box count, source box count and optional dedicated amplifier. The
 * constructor copies the current values into the controls and fills the amplifier list with the
 * dedicated amplifier products, selecting the one whose product name matches the current
 * amplifier. The check box and list handlers enable the list only while the box is ticked, and
 * mark the settings invalid when it is ticked with nothing chosen. CommitChanges runs the
 * box-count rules and then the amplifier rule. Only when these pass, or warn under a forced
 * commit, does it write the counts back and rebuild the port and room socket lists to match.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.Factories;

namespace Peldevio.Ixtavo.PropertiesControls
{
	/// <summary>
	/// Summary description for TIntersektControllerPropertiesControl.
	/// </summary>
	public class TIntersektControllerPropertiesControl : TControllerPropertiesControl
	{
		private System.Windows.Forms.NumericUpDown m_roomBoxesNumericUpDown;
		private System.Windows.Forms.NumericUpDown m_sourceBoxesNumericUpDown;
		private Peldevio.ApplicationBlocks.FormsAndControls.TImageComboBox m_dedicatedAmplifierComboBox;
		private System.Windows.Forms.Label m_roomBoxesLabel;
		private System.Windows.Forms.Label m_sourceBoxesLabel;
		private System.Windows.Forms.CheckBox m_dedicatedAmplifierCheckBox;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Shows the controller's box counts and its dedicated amplifier, chosen from the
		/// dedicated amplifier products.
		/// </summary>
		public TIntersektControllerPropertiesControl(TRoom room, TControllerDetails controllerDetails)
		{
			InitializeComponent();

			m_room = room;
			m_controllerDetails = controllerDetails;
			m_controlSize = this.Size;

			// NumericUpDown.Value throws if the stored counts fall outside the designer range of 1
			// to 255.
			m_roomBoxesNumericUpDown.Value = m_controllerDetails.RoomBoxes;
			m_sourceBoxesNumericUpDown.Value = m_controllerDetails.SourceBoxes;

			foreach (TProductDetails productDetails in TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.DedicatedAmp).Values)
			{
				TImageComboBoxItemWithProductDetails item = new TImageComboBoxItemWithProductDetails(productDetails);
				m_dedicatedAmplifierComboBox.Items.Add(item);
				// Products are matched by name, not by reference. If no product matches, the list
				// is left with no selection.
				if (m_controllerDetails.DedicatedAmplifier != null && m_controllerDetails.DedicatedAmplifier.ProductDetails.ProductName == productDetails.ProductName)
				{
					m_dedicatedAmplifierComboBox.SelectedItem = item;
				}
			}
			m_dedicatedAmplifierCheckBox.Checked = (m_controllerDetails.DedicatedAmplifier != null);
			// Sets the list's enabled state and the validity, also when the box stays unticked.
			m_dedicatedAmplifierCheckBox_CheckedChanged(this, EventArgs.Empty);
		}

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

		private void InitializeComponent()
		{
			this.m_roomBoxesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_sourceBoxesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_dedicatedAmplifierComboBox = new Peldevio.ApplicationBlocks.FormsAndControls.TImageComboBox();
			this.m_roomBoxesLabel = new System.Windows.Forms.Label();
			this.m_sourceBoxesLabel = new System.Windows.Forms.Label();
			this.m_dedicatedAmplifierCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.m_roomBoxesNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_sourceBoxesNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// m_roomBoxesNumericUpDown
			// 
			this.m_roomBoxesNumericUpDown.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_roomBoxesNumericUpDown.Location = new System.Drawing.Point(40, 24);
			this.m_roomBoxesNumericUpDown.Maximum = new System.Decimal(new int[] {
																					 255,
																					 0,
																					 0,
																					 0});
			this.m_roomBoxesNumericUpDown.Minimum = new System.Decimal(new int[] {
																					 1,
																					 0,
																					 0,
																					 0});
			this.m_roomBoxesNumericUpDown.Name = "m_roomBoxesNumericUpDown";
			this.m_roomBoxesNumericUpDown.Size = new System.Drawing.Size(72, 22);
			this.m_roomBoxesNumericUpDown.TabIndex = 0;
			this.m_roomBoxesNumericUpDown.Value = new System.Decimal(new int[] {
																				   1,
																				   0,
																				   0,
																				   0});
			// 
			// m_sourceBoxesNumericUpDown
			// 
			this.m_sourceBoxesNumericUpDown.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_sourceBoxesNumericUpDown.Location = new System.Drawing.Point(240, 24);
			this.m_sourceBoxesNumericUpDown.Maximum = new System.Decimal(new int[] {
																					   255,
																					   0,
																					   0,
																					   0});
			this.m_sourceBoxesNumericUpDown.Minimum = new System.Decimal(new int[] {
																					   1,
																					   0,
																					   0,
																					   0});
			this.m_sourceBoxesNumericUpDown.Name = "m_sourceBoxesNumericUpDown";
			this.m_sourceBoxesNumericUpDown.Size = new System.Drawing.Size(72, 22);
			this.m_sourceBoxesNumericUpDown.TabIndex = 1;
			this.m_sourceBoxesNumericUpDown.Value = new System.Decimal(new int[] {
																					 1,
																					 0,
																					 0,
																					 0});
			// 
			// m_dedicatedAmplifierComboBox
			// 
			this.m_dedicatedAmplifierComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.m_dedicatedAmplifierComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_dedicatedAmplifierComboBox.ItemHeight = 32;
			this.m_dedicatedAmplifierComboBox.Location = new System.Drawing.Point(8, 88);
			this.m_dedicatedAmplifierComboBox.Name = "m_dedicatedAmplifierComboBox";
			this.m_dedicatedAmplifierComboBox.Size = new System.Drawing.Size(312, 38);
			this.m_dedicatedAmplifierComboBox.TabIndex = 4;
			this.m_dedicatedAmplifierComboBox.SelectionChangeCommitted += new System.EventHandler(this.m_dedicatedAmplifierComboBox_SelectionChangeCommitted);
			// 
			// m_roomBoxesLabel
			// 
			this.m_roomBoxesLabel.Location = new System.Drawing.Point(8, 8);
			this.m_roomBoxesLabel.Name = "m_roomBoxesLabel";
			this.m_roomBoxesLabel.Size = new System.Drawing.Size(100, 16);
			this.m_roomBoxesLabel.TabIndex = 5;
			this.m_roomBoxesLabel.Text = "Room Boxes";
			// 
			// m_sourceBoxesLabel
			// 
			this.m_sourceBoxesLabel.Location = new System.Drawing.Point(168, 8);
			this.m_sourceBoxesLabel.Name = "m_sourceBoxesLabel";
			this.m_sourceBoxesLabel.Size = new System.Drawing.Size(152, 16);
			this.m_sourceBoxesLabel.TabIndex = 6;
			this.m_sourceBoxesLabel.Text = "Source Boxes";
			// 
			// m_dedicatedAmplifierCheckBox
			// 
			this.m_dedicatedAmplifierCheckBox.Location = new System.Drawing.Point(8, 72);
			this.m_dedicatedAmplifierCheckBox.Name = "m_dedicatedAmplifierCheckBox";
			this.m_dedicatedAmplifierCheckBox.Size = new System.Drawing.Size(168, 16);
			this.m_dedicatedAmplifierCheckBox.TabIndex = 7;
			this.m_dedicatedAmplifierCheckBox.Text = "Dedicated Amplifier";
			this.m_dedicatedAmplifierCheckBox.CheckedChanged += new System.EventHandler(this.m_dedicatedAmplifierCheckBox_CheckedChanged);
			// 
			// TIntersektControllerPropertiesControl
			// 
			this.Controls.Add(this.m_dedicatedAmplifierCheckBox);
			this.Controls.Add(this.m_sourceBoxesLabel);
			this.Controls.Add(this.m_roomBoxesLabel);
			this.Controls.Add(this.m_dedicatedAmplifierComboBox);
			this.Controls.Add(this.m_sourceBoxesNumericUpDown);
			this.Controls.Add(this.m_roomBoxesNumericUpDown);
			this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "TIntersektControllerPropertiesControl";
			this.Size = new System.Drawing.Size(328, 136);
			((System.ComponentModel.ISupportInitialize)(this.m_roomBoxesNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_sourceBoxesNumericUpDown)).EndInit();
			this.ResumeLayout(false);
		}

		[Peldevio.Ixtavo.PeldevioRule("IntersektControllerAdvancedProperties")]
		public override TRuleResult CommitChanges(bool forceCommit)
		{
			// The two box-count rule results are added before Pass and Warn are tested, so the
			// amplifier step and the write-back depend on them.
			TRuleResult overallResult = TRuleResult.GetPassRuleResult((System.Reflection.MethodInfo)System.Reflection.MethodBase.GetCurrentMethod());

			// The spinners are limited to 1 to 255, so the converted value always fits in a short.
			short newSourceBoxes = Convert.ToInt16(m_sourceBoxesNumericUpDown.Value);			
			overallResult.EmbeddedRules.Add(TControllerRulesController.Instance.ChangeSourceBoxes(m_controllerDetails, newSourceBoxes));

			short newRoomBoxes = Convert.ToInt16(m_roomBoxesNumericUpDown.Value);			
			overallResult.EmbeddedRules.Add(TControllerRulesController.Instance.ChangeRoomBoxes(m_controllerDetails, newRoomBoxes));
			
			if (overallResult.Pass || (overallResult.Warn && forceCommit))
			{
				if (m_dedicatedAmplifierCheckBox.Checked)
				{
					TProductDetails productDetails = ((TImageComboBoxItemWithProductDetails)m_dedicatedAmplifierComboBox.SelectedItem).ProductDetails;

					bool changingNecessary = false;

					// A new amplifier is built only when there is none yet or the chosen product
					// name differs. Choosing the same product keeps the existing amplifier.
					if (m_controllerDetails.DedicatedAmplifier == null)
					{
						changingNecessary = true;
					}
					else if (productDetails.ProductName != m_controllerDetails.DedicatedAmplifier.ProductDetails.ProductName)
					{
						changingNecessary = true;
					}

					if (changingNecessary)
					{
						TController dedicatedAmplifier = 
							TControllerFactory.Instance.CreateController(TControllerFactory.Instance.CreateControllerDetails(productDetails).Clone(),
							productDetails);
						overallResult.EmbeddedRules.Add(m_room.SetDedicatedAmplifier(dedicatedAmplifier, m_controllerDetails, forceCommit));						
					}
				}
				else if (m_controllerDetails.ContainsDedicatedAmplifier)
				{
					overallResult.EmbeddedRules.Add(m_room.SetDedicatedAmplifier(null, m_controllerDetails, forceCommit));
				}
				else
				{
					overallResult.EmbeddedRules.Add(m_room.SetDedicatedAmplifier(null, m_controllerDetails, forceCommit));
				}

				// This is tested again so that the amplifier rule result added above can also stop
				// the write-back.
				if (overallResult.Pass || (overallResult.Warn && forceCommit))
				{
					m_controllerDetails.SourceBoxes = newSourceBoxes;
					// For example, 3 source boxes with 8 sockets per box give 24 ports.
					m_controllerDetails.NumberOfControllerPorts = m_controllerDetails.SourceBoxes * m_controllerDetails.SocketsPerSourceBox;

					// have to ensure boxes created
					Peldevio.Ixtavo.IxtavoCollections.TControllerPortList newControllerPortList = new Peldevio.Ixtavo.IxtavoCollections.TControllerPortList();

					// Ports numbered up to the new count are kept, and port ends as the number of
					// the last port kept.
					int port = 0;
					foreach (Peldevio.Ixtavo.TControllerPort controllerPort in m_controllerDetails.ControllerPorts)
					{
						if (controllerPort.PortNumber <= m_controllerDetails.NumberOfControllerPorts)
						{
							newControllerPortList.Add(controllerPort);					
							port = controllerPort.PortNumber;
						}
					}
					port++;	//increment so can set current number of ports on room to the next port

					// New ports run from the one after the last kept port up to the new total. For
					// example, going from 16 to 24 ports keeps 1 to 16 and adds 17 to 24. Going
					// from 24 down to 8 keeps 1 to 8 and adds none.
					for (int i = port; i <= m_controllerDetails.NumberOfControllerPorts; i++)
					{
						Peldevio.Ixtavo.TControllerPort controllerPort = new Peldevio.Ixtavo.TControllerPort(null, i, "", true, new ArrayList());
						newControllerPortList.Add(controllerPort);					
					}
					m_controllerDetails.ControllerPorts = newControllerPortList;



					m_controllerDetails.RoomBoxes = newRoomBoxes;

					Peldevio.Ixtavo.IxtavoCollections.TControllerRoomSocketList newControllerRoomSocketList = new Peldevio.Ixtavo.IxtavoCollections.TControllerRoomSocketList();

					port = 0;
					// Existing room sockets on boxes up to the new count are carried over. Port
					// ends up holding the box number of the last socket kept.
					foreach (TControllerRoomSocket controllerRoomSocket in m_controllerDetails.RoomSocketsList)
					{
						if (controllerRoomSocket.RoomBoxNumber <= m_controllerDetails.RoomBoxes)
						{
							newControllerRoomSocketList.Add(controllerRoomSocket);
							port = controllerRoomSocket.RoomBoxNumber;
						}
					}

					port++;	//increment so can set current number of ports on room to the next port
					// Each added box gets sockets numbered 1 to SocketsPerRoomBox. For example,
					// going from 2 to 4 room boxes with 4 sockets per box leaves port at 3, adds
					// boxes 3 and 4, and creates 8 sockets.
					for (int i = port; i <= m_controllerDetails.RoomBoxes; i++)
					{
						for (int j = 1; j <= m_controllerDetails.SocketsPerRoomBox; j++)
						{
							Peldevio.Ixtavo.TControllerRoomSocket controllerRoomSocket = new Peldevio.Ixtavo.TControllerRoomSocket();
							controllerRoomSocket.RoomBoxNumber = i;
							controllerRoomSocket.RoomSocketNumber = j;
							controllerRoomSocket.Enabled = true;
							newControllerRoomSocketList.Add(controllerRoomSocket);
						}
					}
					m_controllerDetails.RoomSocketsList = newControllerRoomSocketList;
				}
			}

			return overallResult;						
		}

		/// <summary>
		/// A list entry that shows the product name with its cached image and keeps the product
		/// details, so CommitChanges can read the chosen product back.
		/// </summary>
		private class TImageComboBoxItemWithProductDetails : Peldevio.ApplicationBlocks.FormsAndControls.TImageComboBox.TImageComboBoxItem
		{
			public TProductDetails ProductDetails;

			public TImageComboBoxItemWithProductDetails(TProductDetails productDetails) : 
				base(productDetails.ProductName, TImageCache.Instance.GetImage(productDetails.ImageName))
			{
				ProductDetails = productDetails;
			}
		}

		/// <summary>
		/// Settings are invalid only when the amplifier box is ticked and no product is selected.
		/// Every other combination is valid.
		/// </summary>
		private void CheckValid()
		{
			bool valid = true;

			if(m_dedicatedAmplifierCheckBox.Checked &&
				(m_dedicatedAmplifierComboBox.SelectedItem == null)  )
			{
				valid = false;
			}
			SettingsValid = valid;
		}

		#region Event handlers

		/// <summary>
		/// The constructor also calls this, so the list's enabled state and the validity are set
		/// before the user changes anything.
		/// </summary>
		private void m_dedicatedAmplifierCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_dedicatedAmplifierComboBox.Enabled = m_dedicatedAmplifierCheckBox.Checked;
			CheckValid();
		}

		/// <summary>
		/// SelectionChangeCommitted fires on a user's choice, not when SelectedItem is set in code,
		/// so the constructor's preselection does not reach this handler.
		/// </summary>
		private void m_dedicatedAmplifierComboBox_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			CheckValid();
		}

		#endregion
	}
}
