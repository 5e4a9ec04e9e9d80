/*
 * Dialog for choosing which groups a room controls, drawing the group list from the main room's
 * controller details. The constructor splits group names between two list boxes, depending on
 * whether the room's ControlledGroupNames already holds them. Add/Remove clicks and double-clicks
 * move the selected names between the boxes, and selection changes switch those buttons on or off.
 * Only the OK handler writes back: it replaces the room's ControlledGroupNames with the controlled
 * box's contents and marks the installation definition dirty, so Cancel leaves the room as it was.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.GUI
{
	public class TGroupControlForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_removeButton;
		private System.Windows.Forms.Button m_addButton;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Label m_groupsControlledLabel;
		private System.Windows.Forms.Label m_groupsNotControlledLabel;
		/// <summary>
		/// Room whose ControlledGroupNames list is edited, and only from the OK handler.
		/// </summary>
		private TRoom m_room;
		private TInstallationDefinition m_installationDefinition;
	
		private System.Windows.Forms.ListBox m_groupsControlledListBox;
		private System.Windows.Forms.ListBox m_groupsNotControlledListBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TGroupControlForm(TRoom room, TInstallationDefinition installationDefinition)
		{
			InitializeComponent();
			m_room = room;
			m_installationDefinition = installationDefinition;
			// Replaces the designer's generic "Group Control" title with one naming the room.
			this.Text = "Group control for " + m_room.RoomName;

			//Ensure buttons are disabled initially
			m_addButton.Enabled = false;
			// Nothing is selected yet, so both move buttons start disabled until a
			// SelectedIndexChanged handler turns them on.
			m_removeButton.Enabled = false;

			//Populate Listboxes accoringly
			foreach (TGroup group in m_installationDefinition.GetMainRoom().RoomController.ControllerDetails.Groups)
			{
				// Matching is by group name. A name in ControlledGroupNames that matches none of
				// the controller's groups appears in neither box, so OK drops it.
				if (m_room.ControlledGroupNames.Contains(group.Name))
				{
					m_groupsControlledListBox.Items.Add(group.Name);
				}
				else
				{
					m_groupsNotControlledListBox.Items.Add(group.Name);
				}
			}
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
			this.m_removeButton = new System.Windows.Forms.Button();
			this.m_addButton = new System.Windows.Forms.Button();
			this.m_groupsControlledListBox = new System.Windows.Forms.ListBox();
			this.m_groupsControlledLabel = new System.Windows.Forms.Label();
			this.m_groupsNotControlledLabel = new System.Windows.Forms.Label();
			this.m_groupsNotControlledListBox = new System.Windows.Forms.ListBox();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_removeButton
			// 
			this.m_removeButton.Location = new System.Drawing.Point(151, 79);
			this.m_removeButton.Name = "m_removeButton";
			this.m_removeButton.Size = new System.Drawing.Size(80, 23);
			this.m_removeButton.TabIndex = 15;
			this.m_removeButton.Text = "< Remove";
			this.m_removeButton.Click += new System.EventHandler(this.m_removeButton_Click);
			// 
			// m_addButton
			// 
			this.m_addButton.Location = new System.Drawing.Point(151, 47);
			this.m_addButton.Name = "m_addButton";
			this.m_addButton.Size = new System.Drawing.Size(80, 23);
			this.m_addButton.TabIndex = 14;
			this.m_addButton.Text = "Add >";
			this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
			// 
			// m_groupsControlledListBox
			// 
			this.m_groupsControlledListBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_groupsControlledListBox.ItemHeight = 16;
			this.m_groupsControlledListBox.Location = new System.Drawing.Point(240, 40);
			this.m_groupsControlledListBox.Name = "m_groupsControlledListBox";
			this.m_groupsControlledListBox.ScrollAlwaysVisible = true;
			this.m_groupsControlledListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.m_groupsControlledListBox.Size = new System.Drawing.Size(136, 196);
			this.m_groupsControlledListBox.TabIndex = 13;
			this.m_groupsControlledListBox.DoubleClick += new System.EventHandler(this.m_groupsControlledListBox_DoubleClick);
			this.m_groupsControlledListBox.SelectedIndexChanged += new System.EventHandler(this.m_groupsControlledListBox_SelectedIndexChanged);
			// 
			// m_groupsControlledLabel
			// 
			this.m_groupsControlledLabel.Location = new System.Drawing.Point(239, 7);
			this.m_groupsControlledLabel.Name = "m_groupsControlledLabel";
			this.m_groupsControlledLabel.Size = new System.Drawing.Size(129, 33);
			this.m_groupsControlledLabel.TabIndex = 12;
			this.m_groupsControlledLabel.Text = "Groups controlled by room:";
			// 
			// m_groupsNotControlledLabel
			// 
			this.m_groupsNotControlledLabel.Location = new System.Drawing.Point(7, 7);
			this.m_groupsNotControlledLabel.Name = "m_groupsNotControlledLabel";
			this.m_groupsNotControlledLabel.Size = new System.Drawing.Size(136, 33);
			this.m_groupsNotControlledLabel.TabIndex = 11;
			this.m_groupsNotControlledLabel.Text = "Groups not controlled by room:";
			// 
			// m_groupsNotControlledListBox
			// 
			this.m_groupsNotControlledListBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_groupsNotControlledListBox.ItemHeight = 16;
			this.m_groupsNotControlledListBox.Location = new System.Drawing.Point(8, 40);
			this.m_groupsNotControlledListBox.Name = "m_groupsNotControlledListBox";
			this.m_groupsNotControlledListBox.ScrollAlwaysVisible = true;
			this.m_groupsNotControlledListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.m_groupsNotControlledListBox.Size = new System.Drawing.Size(136, 196);
			this.m_groupsNotControlledListBox.TabIndex = 10;
			this.m_groupsNotControlledListBox.DoubleClick += new System.EventHandler(this.m_groupsNotControlledListBox_DoubleClick);
			this.m_groupsNotControlledListBox.SelectedIndexChanged += new System.EventHandler(this.m_groupsNotControlledListBox_SelectedIndexChanged);
			// 
			// m_okButton
			// 
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Location = new System.Drawing.Point(224, 248);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.TabIndex = 9;
			this.m_okButton.Text = "&OK";
			this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(304, 248);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.TabIndex = 8;
			this.m_cancelButton.Text = "&Cancel";
			this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
			// 
			// TGroupControlForm
			// 
			this.AcceptButton = this.m_okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 277);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_removeButton,
																		  this.m_addButton,
																		  this.m_groupsControlledListBox,
																		  this.m_groupsControlledLabel,
																		  this.m_groupsNotControlledLabel,
																		  this.m_groupsNotControlledListBox,
																		  this.m_okButton,
																		  this.m_cancelButton});
			this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "TGroupControlForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Group Control";
			this.ControlBox = false;
			this.ResumeLayout(false);

		}
		#endregion

		private void m_addButton_Click(object sender, System.EventArgs e)
		{
			// Selected items are copied first because removing items from the list box while
			// enumerating SelectedItems would alter the collection being enumerated.
			ArrayList arraylist = new ArrayList();
			foreach (string groupName in m_groupsNotControlledListBox.SelectedItems)
			{
				arraylist.Add(groupName);
			}
			foreach (string groupName in arraylist)
			{
				// Moved names are appended at the end of the target box, so that box's order is no
				// longer the controller's group order.
				m_groupsControlledListBox.Items.Add(groupName);
				m_groupsNotControlledListBox.Items.Remove(groupName);
			}
		}

		private void m_removeButton_Click(object sender, System.EventArgs e)
		{
			ArrayList arraylist = new ArrayList();
			foreach (string groupName in m_groupsControlledListBox.SelectedItems)
			{
				arraylist.Add(groupName);
			}
			foreach (string groupName in arraylist)
			{
				m_groupsNotControlledListBox.Items.Add(groupName);
				m_groupsControlledListBox.Items.Remove(groupName);
			}
		}

		/// <summary>
		/// Remove is enabled exactly when at least one controlled group is selected.
		/// </summary>
		private void m_groupsControlledListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_groupsControlledListBox.SelectedIndices.Count != 0)
			{
				m_removeButton.Enabled = true;
			}
			else
			{
				m_removeButton.Enabled =false;
			}
		}

		private void m_groupsNotControlledListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_groupsNotControlledListBox.SelectedIndices.Count != 0)
			{
				m_addButton.Enabled = true;
			}
			else
			{
				m_addButton.Enabled =false;
			}
		}

		private void m_groupsNotControlledListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click with nothing selected (for example on empty space in the box) does
			// nothing.
			if (m_groupsNotControlledListBox.SelectedIndices.Count != 0)
			{
				m_addButton_Click(sender,e);
			}
		}

		private void m_groupsControlledListBox_DoubleClick(object sender, System.EventArgs e)
		{
			if (m_groupsControlledListBox.SelectedIndices.Count != 0)
			{
				m_removeButton_Click(sender,e);
			}
		}

		private void m_okButton_Click(object sender, System.EventArgs e)
		{
			// The list is cleared and refilled so it matches the controlled box exactly, in the
			// box's current order.
			m_room.ControlledGroupNames.Clear();
			foreach (string groupName in m_groupsControlledListBox.Items)
			{
				m_room.ControlledGroupNames.Add(groupName);
			}
			//Mark the installationDefinition file as dirty
			m_installationDefinition.State = Peldevio.ApplicationBlocks.DocumentView.TDocumentState.Dirty;
		}

		/// <summary>
		/// The button's DialogResult of Cancel closes the dialog, so this handler needs no code.
		/// </summary>
		private void m_cancelButton_Click(object sender, System.EventArgs e)
		{

		}
		
	}
}
