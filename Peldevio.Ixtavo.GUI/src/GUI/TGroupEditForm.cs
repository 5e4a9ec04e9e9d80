/*
 * Dialog for editing which rooms belong to a group, capped at the main room controller's
 * MaxRoomsPerGroup. The constructor splits the installation's rooms into "in group" and "not in
 * group" boxes by checking the group's room names. Add/Remove and double-clicks move the selected
 * TRoom objects between the boxes. EnableAddButton re-checks the cap after each move and each
 * selection change in the not-in-group box. OK replaces the group's room names with those in the
 * in-group box and marks the installation definition dirty.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.DocumentView;

namespace Peldevio.Ixtavo.GUI
{
	public class TGroupEditForm : System.Windows.Forms.Form
	{
		#region Members

		private System.Windows.Forms.Button m_cancelButton;

		private System.Windows.Forms.Button m_okButton;

		private TInstallationDefinition m_installationDefinition;

		private TGroup m_group;
		private System.Windows.Forms.ListBox m_roomsNotInGroupListBox;
		private System.Windows.Forms.Label m_roomsNotInGroupLabel;
		private System.Windows.Forms.Label m_roomsInGroupLabel;
		private System.Windows.Forms.ListBox m_roomsInGroupListBox;
		private System.Windows.Forms.Button m_addButton;
		private System.Windows.Forms.Button m_removeButton;
		/// <summary>
		/// Cap read once in the constructor, so later changes to the controller's limit are not
		/// seen by an open dialog.
		/// </summary>
		private int m_maxRooms;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion


		#region Construction/Destruction
		public TGroupEditForm(TInstallationDefinition installationDefinition, TGroup group)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_installationDefinition = installationDefinition;
			m_group = group;

			//Ensure buttons are disabled initially
			m_addButton.Enabled = false;
			m_removeButton.Enabled = false;

			m_maxRooms = m_installationDefinition.GetMainRoom().RoomController.ControllerDetails.MaxRoomsPerGroup;

			this.Text = "Edit the " + m_group.Name + " group";

			//Populate Listboxes accoringly
			
			foreach (TRoom room in installationDefinition.RoomList)
			{
				// The boxes hold TRoom objects rather than names, so each item's displayed text
				// comes from TRoom's ToString. The group only stores names, so membership is
				// tested by RoomName.
				if (m_group.Rooms.Contains(room.RoomName))
				{
					m_roomsInGroupListBox.Items.Add(room); 
				}
				else
				{
					m_roomsNotInGroupListBox.Items.Add(room);
				}
			}
		}
		#endregion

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TGroupEditForm));
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_roomsNotInGroupListBox = new System.Windows.Forms.ListBox();
			this.m_roomsNotInGroupLabel = new System.Windows.Forms.Label();
			this.m_roomsInGroupLabel = new System.Windows.Forms.Label();
			this.m_roomsInGroupListBox = new System.Windows.Forms.ListBox();
			this.m_addButton = new System.Windows.Forms.Button();
			this.m_removeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(304, 240);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.TabIndex = 0;
			this.m_cancelButton.Text = "&Cancel";
			this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
			// 
			// m_okButton
			// 
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Location = new System.Drawing.Point(224, 240);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.TabIndex = 1;
			this.m_okButton.Text = "&OK";
			this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
			// 
			// m_roomsNotInGroupListBox
			// 
			this.m_roomsNotInGroupListBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_roomsNotInGroupListBox.ItemHeight = 16;
			this.m_roomsNotInGroupListBox.Location = new System.Drawing.Point(8, 32);
			this.m_roomsNotInGroupListBox.Name = "m_roomsNotInGroupListBox";
			this.m_roomsNotInGroupListBox.ScrollAlwaysVisible = true;
			this.m_roomsNotInGroupListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.m_roomsNotInGroupListBox.Size = new System.Drawing.Size(136, 196);
			this.m_roomsNotInGroupListBox.TabIndex = 2;
			this.m_roomsNotInGroupListBox.DoubleClick += new System.EventHandler(this.m_roomsNotInGroupListBox_DoubleClick);
			this.m_roomsNotInGroupListBox.SelectedIndexChanged += new System.EventHandler(this.m_roomsNotInGroupListBox_SelectedIndexChanged);
			// 
			// m_roomsNotInGroupLabel
			// 
			this.m_roomsNotInGroupLabel.Location = new System.Drawing.Point(8, 8);
			this.m_roomsNotInGroupLabel.Name = "m_roomsNotInGroupLabel";
			this.m_roomsNotInGroupLabel.Size = new System.Drawing.Size(136, 23);
			this.m_roomsNotInGroupLabel.TabIndex = 3;
			this.m_roomsNotInGroupLabel.Text = "Rooms not in group:";
			// 
			// m_roomsInGroupLabel
			// 
			this.m_roomsInGroupLabel.Location = new System.Drawing.Point(240, 8);
			this.m_roomsInGroupLabel.Name = "m_roomsInGroupLabel";
			this.m_roomsInGroupLabel.Size = new System.Drawing.Size(120, 23);
			this.m_roomsInGroupLabel.TabIndex = 4;
			this.m_roomsInGroupLabel.Text = "Rooms in group:";
			// 
			// m_roomsInGroupListBox
			// 
			this.m_roomsInGroupListBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_roomsInGroupListBox.ItemHeight = 16;
			this.m_roomsInGroupListBox.Location = new System.Drawing.Point(240, 32);
			this.m_roomsInGroupListBox.Name = "m_roomsInGroupListBox";
			this.m_roomsInGroupListBox.ScrollAlwaysVisible = true;
			this.m_roomsInGroupListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.m_roomsInGroupListBox.Size = new System.Drawing.Size(136, 196);
			this.m_roomsInGroupListBox.TabIndex = 5;
			this.m_roomsInGroupListBox.DoubleClick += new System.EventHandler(this.m_roomsInGroupListBox_DoubleClick);
			this.m_roomsInGroupListBox.SelectedIndexChanged += new System.EventHandler(this.m_roomsInGroupListBox_SelectedIndexChanged);
			// 
			// m_addButton
			// 
			this.m_addButton.Location = new System.Drawing.Point(152, 48);
			this.m_addButton.Name = "m_addButton";
			this.m_addButton.Size = new System.Drawing.Size(80, 23);
			this.m_addButton.TabIndex = 6;
			this.m_addButton.Text = "Add >";
			this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
			// 
			// m_removeButton
			// 
			this.m_removeButton.Location = new System.Drawing.Point(152, 80);
			this.m_removeButton.Name = "m_removeButton";
			this.m_removeButton.Size = new System.Drawing.Size(80, 23);
			this.m_removeButton.TabIndex = 7;
			this.m_removeButton.Text = "< Remove";
			this.m_removeButton.Click += new System.EventHandler(this.m_removeButton_Click);
			// 
			// TGroupEditForm
			// 
			this.AcceptButton = this.m_okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(386, 273);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_removeButton,
																		  this.m_addButton,
																		  this.m_roomsInGroupListBox,
																		  this.m_roomsInGroupLabel,
																		  this.m_roomsNotInGroupLabel,
																		  this.m_roomsNotInGroupListBox,
																		  this.m_okButton,
																		  this.m_cancelButton});
			this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TGroupEditForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Group";
			this.ControlBox = false;
			this.ResumeLayout(false);

		}
		#endregion


		#region Events

		/// <summary>
		/// Checks which items are selected in the NotInGroup ListBox and adds those
		/// items to the InGroup ListBox
		/// </summary>
		private void m_addButton_Click(object sender, EventArgs e)
		{
			// The selection is copied before any item is moved, because removing items changes
			// SelectedItems while it is being enumerated.
			ArrayList arraylist = new ArrayList();
			foreach (TRoom room in m_roomsNotInGroupListBox.SelectedItems)
			{
				arraylist.Add(room);
			}
			foreach (TRoom room in arraylist)
			{
				m_roomsInGroupListBox.Items.Add(room);
				m_roomsNotInGroupListBox.Items.Remove(room);
			}
			// The in-group count has grown, so the cap must be re-checked for whatever is still
			// selected.
			EnableAddButton();
		}


		private void m_removeButton_Click(object sender, EventArgs e)
		{
			ArrayList arraylist = new ArrayList();
			foreach (TRoom room in m_roomsInGroupListBox.SelectedItems)
			{
				arraylist.Add(room);
			}
			foreach (TRoom room in arraylist)
			{
				m_roomsNotInGroupListBox.Items.Add(room);
				m_roomsInGroupListBox.Items.Remove(room);
			}
			// Removing rooms frees capacity, which may let Add become enabled again.
			EnableAddButton();
		}

		private void m_okButton_Click(object sender, EventArgs e)
		{
			// The group stores names, so each TRoom is turned back into its RoomName when written.
			m_group.Rooms.Clear();
			foreach (TRoom room in m_roomsInGroupListBox.Items)
			{
				m_group.Rooms.Add(room.RoomName);
			}
			//Mark the installationDefinition file as dirty
			m_installationDefinition.State = TDocumentState.Dirty;
		}


		/// <summary>
		/// Closing comes from the button's DialogResult of Cancel, and the group is left unchanged.
		/// </summary>
		private void m_cancelButton_Click(object sender, EventArgs e)
		{
	
		}

		#endregion Events

		/// <summary>
		/// Enables Add only when rooms are selected and adding all of them stays within the cap.
		/// For example, with a cap of 4 and 2 rooms already in the group, selecting 2 gives 4 &lt;=
		/// 4 and Add is enabled, while selecting 3 gives 5 and Add is disabled.
		/// </summary>
		private void EnableAddButton()
		{
			//Check adding the items would not go over the maximum number of rooms in a group
			bool enabled = false;
			if (m_roomsNotInGroupListBox.SelectedIndices.Count != 0 && m_maxRooms >= (m_roomsInGroupListBox.Items.Count + m_roomsNotInGroupListBox.SelectedIndices.Count))
			{
				enabled = true;
			}
			m_addButton.Enabled = enabled;
		}

		private void m_roomsNotInGroupListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableAddButton();
		}

		private void m_roomsInGroupListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Removal has no limit, so only a non-empty selection is required.
			if (m_roomsInGroupListBox.SelectedIndices.Count != 0)
			{
				m_removeButton.Enabled = true;
			}
			else
			{
				m_removeButton.Enabled =false;
			}
		}

		private void m_roomsNotInGroupListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// Only the cap is checked here. With nothing selected, the forwarded click moves
			// nothing and simply re-evaluates Add.
			if (m_maxRooms >= (m_roomsInGroupListBox.Items.Count + m_roomsNotInGroupListBox.SelectedIndices.Count)) 
			{
				m_addButton_Click(sender,e);
			}
		}

		private void m_roomsInGroupListBox_DoubleClick(object sender, System.EventArgs e)
		{
			if (m_roomsInGroupListBox.SelectedIndices.Count != 0)
			{
				m_removeButton_Click(sender,e);
			}
		}

	}
}
