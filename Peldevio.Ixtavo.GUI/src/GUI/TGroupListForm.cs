/*
 * A user control that lists the groups of an installation's main room controller and lets the user
 * add, rename, edit and delete them through a context menu, double click, the Delete key and
 * in-place label editing. Setting Installation calls RefreshGroups, which rebuilds the list and
 * caches the main room controller and its details; the new and delete handlers work on those
 * cached details. Each list item's Tag holds its TGroup, so handlers reach the model object
 * directly. Every change marks the installation Unsaved, and renames and deletes are carried into
 * each room's ControlledGroupNames.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Peldevio;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.Uploader;
using System.Collections.Generic;
namespace Peldevio.Ixtavo.GUI {
    public class TGroupListForm : System.Windows.Forms.UserControl {
        ListView m_groupListView;
        ColumnHeader m_columnHeader;
        TInstallationDefinition m_installationDefinition;
        ContextMenu m_contextMenu;
        TController m_mainRoomController;
        /// <summary>
        /// Set by RefreshGroups and set to null when there is no installation or no main room; the
        /// context menu enables New group only when this is not null.
        /// </summary>
        TControllerDetails m_mainRoomControllerDetails;
        Label m_groupsLabel;

        /// <summary>
        /// Setting the installation rebuilds the list at once; null is accepted and shows the "no
        /// installation" label.
        /// </summary>
        public TInstallationDefinition Installation
        {
            get
            {
                return m_installationDefinition;
            }
            set
            {
                m_installationDefinition = value;
                RefreshGroups();
            }
        }

        private System.ComponentModel.Container components = null;


        public TGroupListForm() {
            
            InitializeComponent();
            m_installationDefinition = null;
            RefreshGroups();

            // Sizes the single headerless column to the client width minus 2 so it fills the view;
            // the Resize handler keeps it that way.
            m_columnHeader.Width = m_groupListView.ClientRectangle.Width - 2;
        }

        /// <summary>
        /// Clears the list first, so calling it again never duplicates items. The label shows one
        /// of four states: groups listed, not supported, no main room, or no installation.
        /// </summary>
        private void RefreshGroups() {
            
            m_groupListView.Items.Clear();

            if( m_installationDefinition != null ) {
                if( m_installationDefinition.GetMainRoom() != null ) {
                    m_mainRoomController = m_installationDefinition.GetMainRoom().RoomController;
                    m_mainRoomControllerDetails = m_mainRoomController.ControllerDetails;

                    if( m_mainRoomControllerDetails.SupportsGroups ) {
                        foreach( TGroup group in m_mainRoomControllerDetails.Groups ) {
                            ListViewItem groupItem = m_groupListView.Items.Add( group.Name );
                            groupItem.Tag = group;
                        }
                        m_groupsLabel.Text = m_installationDefinition.Name + " Groups";
                    }
                    else {
                        m_groupsLabel.Text = m_installationDefinition.Name + " Groups [not supported]";
                    }
                } 
                else {
                    m_mainRoomController = null;
                    m_mainRoomControllerDetails = null;
                    m_groupsLabel.Text = m_installationDefinition.Name + " Groups [no main room]";
                }
            }
            else {
                m_mainRoomController = null;
                m_mainRoomControllerDetails = null;
                m_groupsLabel.Text = "Groups [no installation]";
            }
        }


        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.m_groupListView = new System.Windows.Forms.ListView();
            this.m_columnHeader = new System.Windows.Forms.ColumnHeader();
            this.m_contextMenu = new System.Windows.Forms.ContextMenu();
            this.m_groupsLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_groupListView
            // 
            this.m_groupListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_groupListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                               this.m_columnHeader});
            this.m_groupListView.ContextMenu = this.m_contextMenu;
            this.m_groupListView.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_groupListView.FullRowSelect = true;
            this.m_groupListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_groupListView.HideSelection = false;
            this.m_groupListView.LabelEdit = true;
            this.m_groupListView.LabelWrap = false;
            this.m_groupListView.Location = new System.Drawing.Point(0, 16);
            this.m_groupListView.MultiSelect = false;
            this.m_groupListView.Name = "m_groupListView";
            this.m_groupListView.Size = new System.Drawing.Size(344, 280);
            this.m_groupListView.TabIndex = 5;
            this.m_groupListView.View = System.Windows.Forms.View.Details;
            this.m_groupListView.Resize += new System.EventHandler(this.m_groupListView_Resize);
            this.m_groupListView.DoubleClick += new System.EventHandler(this.m_groupListView_DoubleClick);
            this.m_groupListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.m_groupListView_AfterLabelEdit);
            this.m_groupListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_groupListView_KeyUp);
            // 
            // m_columnHeader
            // 
            this.m_columnHeader.Text = "";
            this.m_columnHeader.Width = 6;
            // 
            // m_contextMenu
            // 
            this.m_contextMenu.Popup += new System.EventHandler(this.m_contextMenu_Popup);
            // 
            // m_groupsLabel
            // 
            this.m_groupsLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_groupsLabel.Name = "m_groupsLabel";
            this.m_groupsLabel.Size = new System.Drawing.Size(344, 16);
            this.m_groupsLabel.TabIndex = 6;
            this.m_groupsLabel.Text = "Groups";
            // 
            // TGroupListForm
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.m_groupsLabel,
                    this.m_groupListView});
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "TGroupListForm";
            this.Size = new System.Drawing.Size(344, 296);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Numbers candidates from 1 upward and returns the first one no list item already uses.
        /// Once the number needs more than five digits, the loop stops and returns the bare prefix
        /// without checking it.
        /// </summary>
        private string GenerateUniqueGroupName() {
            bool conflict;
            int name = 1;
            string prefix = "GROUP";
            string newGroupName;
            
            name = 1;
            do {
                conflict = false;
                newGroupName = name.ToString();
                if( newGroupName.Length > prefix.Length ) {
                    newGroupName = prefix;
                    break;
                }
                // The prefix is cut so the result is always six characters, which is the most
                // GroupNameIsValid accepts: 1 gives "GROUP1", 10 gives "GROU10", 100 gives
                // "GRO100".
                newGroupName = prefix.Substring( 0, (prefix.Length + 1) - newGroupName.Length ) + newGroupName;
                foreach( ListViewItem item in m_groupListView.Items ) {
                    if( item.Text == newGroupName ) {
                        conflict = true;
                        break;
                    }
                }
                name++;
            } while( conflict );
            return newGroupName;
        }

        /// <summary>
        /// Adds the group to the controller and then opens in-place editing so the user can rename
        /// it at once; the edit ends in m_groupListView_AfterLabelEdit.
        /// </summary>
        private void m_newButton_Click( object sender, System.EventArgs e ) {
            TGroup newGroup = new TGroup();
            newGroup.Name = GenerateUniqueGroupName();

            m_installationDefinition.State = TDocumentState.Unsaved;
            m_mainRoomControllerDetails.Groups.Add( newGroup );

            ListViewItem newItem = m_groupListView.Items.Add( newGroup.Name );
            newItem.Tag = newGroup;
            newItem.Selected = true;
            newItem.BeginEdit();
        }

        /// <summary>
        /// Opens the edit dialog modally for the selected group; the menu offers this entry only
        /// when something is selected.
        /// </summary>
        private void m_editButton_Click( object sender, System.EventArgs e ) {
            TGroupEditForm editSocket = new TGroupEditForm( m_installationDefinition, (TGroup)m_groupListView.SelectedItems[0].Tag );
            editSocket.ShowDialog( this );
        }

        private void m_deleteButton_Click( object sender, System.EventArgs e ) {
            DeleteSelected();
        }

        private void m_renameContextMenuItem_Click( object sender, System.EventArgs e ) {
            m_groupListView.SelectedItems[0].BeginEdit();
        }

        /// <summary>
        /// Accepts 1 to 6 characters, each an ASCII letter or digit: "GROUP1" and "ab3" pass, while
        /// "", "G-1" and "GROUP12" fail.
        /// </summary>
        private bool GroupNameIsValid( string name ) {
            bool result = false;
            if( name.Length > 0 && name.Length <= 6 ) {
                result = true;
                foreach( char element in name.ToCharArray() ) {
                    if( !( element >= 'A' && element <= 'Z' ) ) {
                        if( !( element >= 'a' && element <= 'z' ) ) {
                            if( !( element >= '0' && element <= '9') ) {
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Handles the end of an in-place edit, whether it came from New group, Rename or direct
        /// label editing.
        /// </summary>
        private void m_groupListView_AfterLabelEdit( object sender, System.Windows.Forms.LabelEditEventArgs e ) {
            ListViewItem item = m_groupListView.Items[e.Item];
            TGroup group = (TGroup)item.Tag;
            // A null label means the user cancelled the edit, so the old name stays.
            if( e.Label == null ) {
                e.CancelEdit = true;
            }
            else {
                if( GroupNameIsValid( e.Label ) ) {
                    // Rooms are matched on the old name, so this has to run before group.Name is
                    // changed.
                    foreach( TRoom room in m_installationDefinition.RoomList ) {
                        if( room.ControlledGroupNames.Contains( group.Name ) ) {
                            room.ControlledGroupNames.Remove( group.Name );
                            room.ControlledGroupNames.Add( e.Label );
                        }
                    }
                    group.Name = e.Label;
                    m_installationDefinition.State = TDocumentState.Unsaved;
                }
                else {
                    // Rejects the text and reopens the editor, so the user stays in editing until
                    // they enter a valid name or cancel.
                    e.CancelEdit = true;
                    item.BeginEdit();
                }
            }
        }

        private void m_groupListView_Resize( object sender, System.EventArgs e ) {
            m_columnHeader.Width = this.m_groupListView.ClientRectangle.Width - 2;
        }

        /// <summary>
        /// Rebuilds the menu each time it opens. New group is always listed but enabled only when
        /// the controller supports groups and the ControllerGroupsListFull rule passes.
        /// </summary>
        private void m_contextMenu_Popup( object sender, System.EventArgs e ) {

            MenuItem newItem;

            m_contextMenu.MenuItems.Clear();

            newItem = new MenuItem( "&New group", new EventHandler( m_newButton_Click ) );
            m_contextMenu.MenuItems.Add( newItem );
            newItem.Enabled = false;

            if( m_installationDefinition != null && m_mainRoomControllerDetails != null ) {
                if( m_mainRoomControllerDetails.SupportsGroups ) {
                    TRuleResult result = TControllerRulesController.Instance.ControllerGroupsListFull( m_mainRoomController );
                    if( result.Pass ) {
                        newItem.Enabled = true;
                    }
                }
                // The selection-dependent entries appear only when an installation and controller
                // details are present, so their handlers can use the cached fields.
                if( m_groupListView.SelectedItems.Count != 0 ) {
                    m_contextMenu.MenuItems.Add( "&Edit group", new EventHandler( m_editButton_Click ) );
                    m_contextMenu.MenuItems.Add( "&Delete group", new EventHandler( m_deleteButton_Click ) );
                    m_contextMenu.MenuItems.Add( "&Rename group", new EventHandler( m_renameContextMenuItem_Click ) );
                }
            }
        }

        /// <summary>
        /// Does the same as the Edit menu entry, but only when an item is selected.
        /// </summary>
        private void m_groupListView_DoubleClick( object sender, System.EventArgs e ) {
            if (m_groupListView.SelectedItems.Count != 0) {
                TGroupEditForm editSocket = new TGroupEditForm( m_installationDefinition, (TGroup)m_groupListView.SelectedItems[0].Tag );
                editSocket.ShowDialog( this );
            }
        }

        private void m_groupListView_KeyUp( object sender, System.Windows.Forms.KeyEventArgs e ) {
            // Marking the key as handled keeps the list view from handling Delete as well.
            if( e.KeyValue == (int)Keys.Delete ) {
                e.Handled = true;
                DeleteSelected();
            }
        }

        /// <summary>
        /// Does nothing without a selection. After the user confirms, it removes the group from the
        /// controller and from every room, removes the list item, and then selects the item in the
        /// same position.
        /// </summary>
        private void DeleteSelected() {
            if( m_groupListView.SelectedItems.Count == 0 )
                return;
            string mess = "This will delete the selected group.  Do you wish to continue?";
            if( MessageBox.Show( this, mess, "Delete Group", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes ) {
                ListViewItem item = m_groupListView.SelectedItems[0];
                int index = item.Index;
                m_mainRoomControllerDetails.Groups.Remove( (TGroup)item.Tag );
                foreach( TRoom room in m_installationDefinition.RoomList )
                    room.ControlledGroupNames.Remove( ((TGroup)item.Tag).Name );
                item.Remove();
                // When the last item is removed, selection moves back one: deleting index 2 of
                // three items leaves two items, so index becomes 1. If the list becomes empty,
                // index reaches -1 and nothing is selected.
                if( index >= m_groupListView.Items.Count)
                    index--;
                if( index != -1 )
                    m_groupListView.Items[index].Selected = true;
                m_installationDefinition.State = TDocumentState.Unsaved;
            }
        }
    }
}
