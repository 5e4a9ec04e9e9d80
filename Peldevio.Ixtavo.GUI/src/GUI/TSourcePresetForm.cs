/*
 * Lets the user choose the preset list for a room and then add, edit or delete individual presets.
 * The list can be copied from a named table in TPresetLibrary or, for a non-main room, from the
 * installation's main room. All edits go into m_presetTable, the table returned by Clone in the
 * constructor. The room's Presets is replaced and the installation marked EDITED only when OK is
 * clicked. Each change to the working table is followed by RefreshCurrentPresets, which keeps list
 * rows in table order, and by EnableOKButton, which blocks OK while any preset has no selected
 * type.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// Summary description for TSourcePresetForm.
	/// </summary>
	public class TSourcePresetForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.ListBox m_tableListBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button m_selectPresetButton;
		private TRoom m_room;
		private TPresetTable m_presetTable;
		private TInstallationDefinition m_currentInstallation;
		private System.Windows.Forms.ListBox m_presetsListBox;
		private System.Windows.Forms.Label m_presetLabel;
		private System.Windows.Forms.ToolTip m_presetToolTip;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Row whose tooltip is currently set, so MouseMove rebuilds the text only when the pointer
		/// enters a new row; -1 means none.
		/// </summary>
		private int m_presetToolTipIndex = -1;
		private System.Windows.Forms.Button m_deleteButton;
		private System.Windows.Forms.Button m_addButton;
		private System.Windows.Forms.Button m_editButton;

		public TSourcePresetForm(TRoom room, TInstallationDefinition currentInstallation)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_room = room;
			m_currentInstallation = currentInstallation;
			// Edits go to the returned table; the room's Presets property is only reassigned in
			// the OK handler.
			m_presetTable = m_room.Presets.Clone();
			RefreshPresetTables();
			RefreshCurrentPresets();
			m_deleteButton.Enabled = false;
			m_editButton.Enabled = false;
			EnableOKButton();
		}

		/// <summary>
		/// Being private and skipping InitializeComponent, this constructor creates no controls and
		/// cannot be called from outside the class.
		/// </summary>
		private TSourcePresetForm()
		{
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_tableListBox = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_selectPresetButton = new System.Windows.Forms.Button();
			this.m_presetsListBox = new System.Windows.Forms.ListBox();
			this.m_presetLabel = new System.Windows.Forms.Label();
			this.m_presetToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.m_deleteButton = new System.Windows.Forms.Button();
			this.m_addButton = new System.Windows.Forms.Button();
			this.m_editButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(240, 192);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Size = new System.Drawing.Size(72, 23);
			this.m_cancelButton.TabIndex = 0;
			this.m_cancelButton.Text = "Cancel";
			// 
			// m_okButton
			// 
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Location = new System.Drawing.Point(160, 192);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.TabIndex = 1;
			this.m_okButton.Text = "OK";
			this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
			// 
			// m_tableListBox
			// 
			this.m_tableListBox.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_tableListBox.ItemHeight = 16;
			this.m_tableListBox.Location = new System.Drawing.Point(8, 32);
			this.m_tableListBox.Name = "m_tableListBox";
			this.m_tableListBox.Size = new System.Drawing.Size(96, 132);
			this.m_tableListBox.TabIndex = 3;
			this.m_tableListBox.DoubleClick += new System.EventHandler(this.m_tableListBox_DoubleClick);
			this.m_tableListBox.SelectedIndexChanged += new System.EventHandler(this.m_tableListBox_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Preset Library";
			// 
			// m_selectPresetButton
			// 
			this.m_selectPresetButton.Location = new System.Drawing.Point(112, 56);
			this.m_selectPresetButton.Name = "m_selectPresetButton";
			this.m_selectPresetButton.Size = new System.Drawing.Size(72, 23);
			this.m_selectPresetButton.TabIndex = 5;
			this.m_selectPresetButton.Text = "Set >>";
			this.m_selectPresetButton.Click += new System.EventHandler(this.m_selectPresetButton_Click);
			// 
			// m_presetsListBox
			// 
			this.m_presetsListBox.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_presetsListBox.ItemHeight = 16;
			this.m_presetsListBox.Location = new System.Drawing.Point(192, 32);
			this.m_presetsListBox.Name = "m_presetsListBox";
			this.m_presetsListBox.Size = new System.Drawing.Size(120, 132);
			this.m_presetsListBox.TabIndex = 7;
			this.m_presetsListBox.DoubleClick += new System.EventHandler(this.m_presetsListBox_DoubleClick);
			this.m_presetsListBox.SelectedIndexChanged += new System.EventHandler(this.m_presetsListBox_SelectedIndexChanged);
			this.m_presetsListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.m_presetsListBox_MouseMove);
			// 
			// m_presetLabel
			// 
			this.m_presetLabel.Location = new System.Drawing.Point(192, 8);
			this.m_presetLabel.Name = "m_presetLabel";
			this.m_presetLabel.Size = new System.Drawing.Size(100, 16);
			this.m_presetLabel.TabIndex = 8;
			this.m_presetLabel.Text = "Current Presets";
			// 
			// m_deleteButton
			// 
			this.m_deleteButton.Font = new System.Drawing.Font("Arial", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_deleteButton.Location = new System.Drawing.Point(272, 168);
			this.m_deleteButton.Name = "m_deleteButton";
			this.m_deleteButton.Size = new System.Drawing.Size(40, 16);
			this.m_deleteButton.TabIndex = 9;
			this.m_deleteButton.Text = "Del";
			this.m_deleteButton.Click += new System.EventHandler(this.m_deleteButton_Click);
			// 
			// m_addButton
			// 
			this.m_addButton.Font = new System.Drawing.Font("Arial", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_addButton.Location = new System.Drawing.Point(192, 168);
			this.m_addButton.Name = "m_addButton";
			this.m_addButton.Size = new System.Drawing.Size(40, 16);
			this.m_addButton.TabIndex = 10;
			this.m_addButton.Text = "Add";
			this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
			// 
			// m_editButton
			// 
			this.m_editButton.Font = new System.Drawing.Font("Arial", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editButton.Location = new System.Drawing.Point(232, 168);
			this.m_editButton.Name = "m_editButton";
			this.m_editButton.Size = new System.Drawing.Size(40, 16);
			this.m_editButton.TabIndex = 11;
			this.m_editButton.Text = "Edit";
			this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
			// 
			// TSourcePresetForm
			// 
			this.AcceptButton = this.m_okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(322, 223);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_editButton,
																		  this.m_addButton,
																		  this.m_deleteButton,
																		  this.m_presetLabel,
																		  this.m_presetsListBox,
																		  this.m_selectPresetButton,
																		  this.label1,
																		  this.m_tableListBox,
																		  this.m_okButton,
																		  this.m_cancelButton});
			this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TSourcePresetForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Source Presets";
			this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
			this.ResumeLayout(false);

		}
		#endregion

		private void EnableOKButton()
		{
			// An empty table passes, since the loop then finds no preset with SelectedType None.
			bool valid = true;
			foreach(TPreset preset in m_presetTable.Presets)
			{
				if(preset.SelectedType==TPreset.PresetType.None)
				{
					valid = false;
					break;
				}
			}
			m_okButton.Enabled = valid;
		}

		private void RefreshPresetTables()
		{
			// populate preset library list box
			m_tableListBox.ClearSelected();
			m_tableListBox.Items.Clear();
			foreach(TPresetTable table in TPresetLibrary.Instance.PresetTables)
			{
				m_tableListBox.Items.Add(table.Name);
			}

			// add room presets
			if (!m_room.IsMainRoom)
			{
				m_tableListBox.Items.Add(m_currentInstallation.GetMainRoom().RoomName + " (main)");
			}

			// Items were just cleared, so nothing is selected and Set starts disabled until a row
			// is picked.
			m_selectPresetButton.Enabled = false;
		}

		private void RefreshCurrentPresets()
		{
			// populate current presets list box
			m_presetsListBox.ClearSelected();
			m_presetsListBox.Items.Clear();
			foreach(TPreset preset in m_presetTable.Presets)
			{
				m_presetsListBox.Items.Add(preset.Name);
			}
		}

		private void m_tableListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_selectPresetButton.Enabled = (m_tableListBox.SelectedIndex != -1);
		}

		private void m_selectPresetButton_Click(object sender, System.EventArgs e)
		{
			// Clearing first makes Set replace the working list rather than merge into it; if the
			// selected row matches neither a library table nor the main-room entry, the list is
			// left empty.
			m_presetTable.Presets.Clear();
			foreach(TPresetTable table in TPresetLibrary.Instance.PresetTables)
			{
				// Only the first table whose name equals the selected row is copied, because of
				// the break below.
				if (table.Name == (string)m_tableListBox.SelectedItem)
				{
					// select preset types
					foreach(TPreset preset in table.Presets)
					{
						TPreset tempPreset = preset.Clone();
						// A preset valid as CableAerial can be either type, so it defaults to Aerial.
						// Any other preset gets its only valid type.
						if (tempPreset.ValidType != TPreset.PresetType.CableAerial)
						{
							tempPreset.SelectedType = tempPreset.ValidType;
						}
						else
						{
							tempPreset.SelectedType = TPreset.PresetType.Aerial;
						}
						m_presetTable.Presets.Add(tempPreset);
					}
					break;
				}
			}

			// room presets
			if (m_currentInstallation.GetMainRoom() != null  && (string)m_tableListBox.SelectedItem == m_currentInstallation.GetMainRoom().RoomName + " (main)")
			{
				foreach(TPreset preset in m_currentInstallation.GetMainRoom().Presets.Presets)
				{
					TPreset tempPreset = preset.Clone();
					if (tempPreset.ValidType != TPreset.PresetType.CableAerial)
					{
						tempPreset.SelectedType = tempPreset.ValidType;
					}
					else
					{
						tempPreset.SelectedType = TPreset.PresetType.Aerial;
					}
					m_presetTable.Presets.Add(tempPreset);
				}
			}

			RefreshCurrentPresets();
			EnableOKButton();
		}

		private void m_okButton_Click(object sender, System.EventArgs e)
		{
			// Runs before the dialog closes through the button's DialogResult of OK, handing the
			// working table to the room and flagging the installation as edited.
			m_room.Presets = m_presetTable;
			m_currentInstallation.State = Peldevio.ApplicationBlocks.DocumentView.TDocumentState.EDITED;
		}

		private void m_presetsListBox_DoubleClick(object sender, System.EventArgs e)
		{
			foreach(TPreset preset in m_presetTable.Presets)
			{
				// Finds the preset by name, so with duplicate names the first match is edited;
				// with no selection nothing matches and only the OK state is recomputed.
				if (preset.Name == (string)m_presetsListBox.SelectedItem)
				{
					TEditPresetForm form = new TEditPresetForm(preset, m_presetTable, TPreset.PresetType.CableAerial);
					form.ShowSelectedPresetType = true;
					form.ShowDialog(this);
					RefreshCurrentPresets();
					break;
				}
			}
			EnableOKButton();
		}

		private void m_tableListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking a library row acts as pressing Set.
			m_selectPresetButton_Click(sender, e);
		}

		private void m_presetsListBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// tooltips are only shown on Windows NT platforms
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					// IndexFromPoint returns -1 when the pointer is over no item, which clears the
					// tip.
					int tempPresetToolTipIndex = m_presetsListBox.IndexFromPoint(e.X, e.Y);
					if (tempPresetToolTipIndex == -1)
					{
						m_presetToolTip.SetToolTip(m_presetsListBox, "");
						m_presetToolTip.ShowAlways = false;
						m_presetToolTipIndex = -1;
					}
					else
					{
						if(m_presetToolTipIndex!=tempPresetToolTipIndex)
						{
							string toolTipString;
							// The row index is used directly as a table index, relying on
							// RefreshCurrentPresets adding rows in table order.
							TPreset preset = m_presetTable.Presets[tempPresetToolTipIndex];
							toolTipString = preset.Name + " (";

							if (preset.ValidType==TPreset.PresetType.Aerial || preset.ValidType==TPreset.PresetType.CableAerial)
							{
								// Each frequency is divided by its band's multiplier and followed
								// by that band's range and band name, so a CableAerial preset
								// reads like "Name (Aerial f1 range (band), Cable f2 range (band)
								// Selected)", with Selected after whichever type is chosen.
								toolTipString += "Aerial " + ((double)preset.AerialFrequency/(double)TPreset.FrequencyMultiplier[(int)preset.AerialBand]).ToString() + TPreset.FrequencyRange[(int)preset.AerialBand] + " (" + TPreset.FrequencyBand[(int)preset.AerialBand] + ")";
								if (preset.SelectedType==TPreset.PresetType.Aerial)
								{
									toolTipString += " Selected";
								}
							}
							if (preset.ValidType==TPreset.PresetType.CableAerial)
							{
								toolTipString += ", ";
							}
							if (preset.ValidType==TPreset.PresetType.Cable || preset.ValidType==TPreset.PresetType.CableAerial)
							{
								toolTipString += "Cable " + ((double)preset.CableFrequency/(double)TPreset.FrequencyMultiplier[(int)preset.CableBand]).ToString() + TPreset.FrequencyRange[(int)preset.CableBand] + " (" + TPreset.FrequencyBand[(int)preset.CableBand] + ")";
								if (preset.SelectedType==TPreset.PresetType.Cable)
								{
									toolTipString += " Selected";
								}
							}
							toolTipString += ")";
							m_presetToolTip.SetToolTip(m_presetsListBox, toolTipString);
							m_presetToolTip.ShowAlways = true;
							m_presetToolTipIndex = tempPresetToolTipIndex;
						}
					}
				}
			}
			catch
			{
				// Any exception resets the cache so the next mouse move rebuilds the tip.
				m_presetToolTipIndex = -1;
			}
		}

		private void m_addButton_Click(object sender, System.EventArgs e)
		{
			// The new preset, with an empty name, joins the table only if the edit dialog returns
			// OK.
			TPreset preset = new TPreset("");
			TEditPresetForm form = new TEditPresetForm(preset,m_presetTable,TPreset.PresetType.CableAerial);
			form.ShowSelectedPresetType = true;
			if (form.ShowDialog(this)==DialogResult.OK)
			{
				m_presetTable.Presets.Add(preset);
				RefreshCurrentPresets();
				EnableOKButton();
			}
		}

		private void m_deleteButton_Click(object sender, System.EventArgs e)
		{
			// Del is enabled only while a row is selected, and the row's position is used as the
			// matching position in the table.
			int index = m_presetsListBox.SelectedIndex;
			if(MessageBox.Show(this,"This will delete the preset " + m_presetTable.Presets[index].Name + " from the current presets.","Delete Preset",MessageBoxButtons.OKCancel,MessageBoxIcon.Warning)==DialogResult.OK)
			{
				m_presetTable.Presets.RemoveAt(index);
				RefreshCurrentPresets();
				EnableOKButton();
			}
		}

		private void m_presetsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_deleteButton.Enabled = (m_presetsListBox.SelectedIndex != -1);
			m_editButton.Enabled = (m_presetsListBox.SelectedIndex != -1);
		}

		private void m_editButton_Click(object sender, System.EventArgs e)
		{
			// Edit reuses the double-click path on the selected row.
			m_presetsListBox_DoubleClick(sender, e);
		}

	}
}
