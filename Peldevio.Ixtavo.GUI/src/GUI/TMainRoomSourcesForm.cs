/*
 * Lets the user choose which of a room's main-room sources are selected, shown as a checked list,
 * and edit any one of them. The caller sets SourceList after construction. The setter matches each
 * incoming source against the room's selected and unselected lists, and fills the checkbox list
 * and m_MRDevices in step. Edit Selected swaps a device in place at the same index. OK rebuilds
 * the room's two lists from the check states by pairing each device with the main room controller
 * source it names, then marks the installation definition modified.
 */
namespace Peldevio.Ixtavo.GUI {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Collections;
    using Peldevio.ApplicationBlocks.DocumentView;

    public class TMainRoomSourcesForm : System.Windows.Forms.Form {
        private System.Windows.Forms.Button m_OKButton;
        private System.Windows.Forms.Button m_CancelButton;
        private System.Windows.Forms.Button m_EditButton;
        private System.Windows.Forms.CheckedListBox m_MainRoomSourceList;
        private System.ComponentModel.Container components = null;
        private TRoom m_Room;
        private TInstallationDefinition m_Def = new TInstallationDefinition();
        /// <summary>
        /// Kept in step with the checkbox list: the SourceList setter adds an item and a device
        /// together, and Edit replaces both at the same index, so index i here is the device for
        /// item i.
        /// </summary>
        private ArrayList m_MRDevices = new ArrayList();
        private bool m_Ixtavo1;

        public TMainRoomSourcesForm(TRoom room, TInstallationDefinition inst, bool mode) {
            InitializeComponent();

            m_MainRoomSourceList.Items.Clear();
            m_Def = inst;
            m_Room = room;
            m_Ixtavo1 = mode;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            this.m_OKButton = new System.Windows.Forms.Button();
            this.m_CancelButton = new System.Windows.Forms.Button();
            this.m_EditButton = new System.Windows.Forms.Button();
            this.m_MainRoomSourceList = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // m_OKButton
            // 
            this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_OKButton.Location = new System.Drawing.Point(8, 224);
            this.m_OKButton.Name = "m_OKButton";
            this.m_OKButton.Size = new System.Drawing.Size(56, 23);
            this.m_OKButton.TabIndex = 0;
            this.m_OKButton.Text = "OK";
            this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
            // 
            // m_CancelButton
            // 
            this.m_CancelButton.Location = new System.Drawing.Point(72, 224);
            this.m_CancelButton.Name = "m_CancelButton";
            this.m_CancelButton.Size = new System.Drawing.Size(56, 23);
            this.m_CancelButton.TabIndex = 1;
            this.m_CancelButton.Text = "Cancel";
            this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
            // 
            // m_EditButton
            // 
            this.m_EditButton.Location = new System.Drawing.Point(8, 192);
            this.m_EditButton.Name = "m_EditButton";
            this.m_EditButton.Size = new System.Drawing.Size(120, 23);
            this.m_EditButton.TabIndex = 2;
            this.m_EditButton.Text = "Edit Selected";
            this.m_EditButton.Click += new System.EventHandler(this.m_EditButton_Click);
            // 
            // m_MainRoomSourceList
            // 
            this.m_MainRoomSourceList.Location = new System.Drawing.Point(0, 0);
            this.m_MainRoomSourceList.Name = "m_MainRoomSourceList";
            this.m_MainRoomSourceList.Size = new System.Drawing.Size(136, 184);
            this.m_MainRoomSourceList.TabIndex = 3;
            // 
            // TMainRoomSourcesForm
            // 
            this.AcceptButton = this.m_OKButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(136, 253);
            this.ControlBox = false;
            this.Controls.Add(this.m_MainRoomSourceList);
            this.Controls.Add(this.m_EditButton);
            this.Controls.Add(this.m_CancelButton);
            this.Controls.Add(this.m_OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TMainRoomSourcesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sources";
            this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Opens TSourceConfigurationForm for the highlighted device and, on OK, stores the
        /// returned MainRoomSource at the same index.
        /// </summary>
        private void m_EditButton_Click(object sender, System.EventArgs e) {
            int x = -1;
            if (m_MainRoomSourceList.SelectedItem != null) {
                string selectedSource = m_MainRoomSourceList.SelectedItem.ToString();
                x = m_MainRoomSourceList.SelectedIndex;

                if (m_MRDevices[x].GetType() == typeof(TThirdPartySourceDevice)) {
                    TThirdPartySourceDevice IrProfile = (TThirdPartySourceDevice)m_MRDevices[x];

                    TSourceDevice sourceDevice = IrProfile;

                    TSourceConfigurationForm s1 = new TSourceConfigurationForm(m_Room, sourceDevice, m_Def, true, m_Ixtavo1);
                    if (s1.ShowDialog() == DialogResult.OK) {
                        m_MRDevices[x] = s1.MainRoomSource;

                        // Removing and reinserting the item drops its check state, so the state is
                        // read first and restored afterwards, keeping the renamed item's
                        // selection.
                        CheckState state = m_MainRoomSourceList.GetItemCheckState(x);
                        m_MainRoomSourceList.Items.RemoveAt(x);
                        m_MainRoomSourceList.Items.Insert(x, s1.MainRoomSource.SourceDetails.SourceName);
                        m_MainRoomSourceList.SetItemCheckState(x, state);
                    }
                }
                else {
                    TSourceDevice sourceDevice = (TSourceDevice)m_MRDevices[x];
                    TSourceConfigurationForm s1 = new TSourceConfigurationForm(m_Room, sourceDevice, m_Def, true, m_Ixtavo1);
                    if (s1.ShowDialog() == DialogResult.OK) {
                        m_MRDevices[x] = s1.MainRoomSource;

                        CheckState state = m_MainRoomSourceList.GetItemCheckState(x);
                        m_MainRoomSourceList.Items.RemoveAt(x);
                        m_MainRoomSourceList.Items.Insert(x, s1.MainRoomSource.SourceDetails.SourceName);
                        m_MainRoomSourceList.SetItemCheckState(x, state);
                    }
                }
            }
        }

        private void m_CancelButton_Click(object sender, System.EventArgs e) {
            this.Close();
        }

        private void m_OKButton_Click(object sender, System.EventArgs e) {
            // Both room lists are rebuilt from scratch, so any device whose name finds no match
            // below drops out of the room entirely.
            m_Room.MainRoomSourceList.Clear();
            m_Room.UnselectedMainRoomSourceList.Clear();

            for (int i = 0; i < m_MainRoomSourceList.CheckedItems.Count; i++) {
                string source = m_MainRoomSourceList.CheckedItems[i].ToString();

                for (int j = 0; j < m_MRDevices.Count; j++) {
                    TSourceDevice device = (TSourceDevice)m_MRDevices[j];

                    if (source == device.SourceDetails.SourceName) {
                        // The copy is built from the edited SourceDetails plus the ProductDetails
                        // of the main room controller source whose SourceName equals the device's
                        // MainRoomSourceName; only the first match is used.
                        foreach (TSourceDevice x in m_Def.GetMainRoom().RoomController.SourceList) {
                            if (x.SourceDetails.SourceName == device.SourceDetails.MainRoomSourceName) {
                                TSourceDevice y;
                                y = TSourceFactory.Instance.CreateSource(device.SourceDetails, x.ProductDetails);
                                m_Room.MainRoomSourceList.Add(y);
                                break;
                            }
                        }
                    }
                }
            }

            // The index nets to zero each pass, so this always removes the first checked item
            // until none remain; with A, B, C where A and C are checked, A goes, then C, leaving
            // only B.
            for (int i = 0; i < m_MainRoomSourceList.CheckedItems.Count; i--, i++) {
                m_MainRoomSourceList.Items.Remove(m_MainRoomSourceList.CheckedItems[i].ToString());
            }

            // Every item left is unchecked, so these devices go to the unselected list by the same
            // matching.
            for (int i = 0; i < m_MainRoomSourceList.Items.Count; i++) {
                string source = m_MainRoomSourceList.Items[i].ToString();

                for (int j = 0; j < m_MRDevices.Count; j++) {
                    TSourceDevice device = (TSourceDevice)m_MRDevices[j];

                    if (source == device.SourceDetails.SourceName) {
                        foreach (TSourceDevice x in m_Def.GetMainRoom().RoomController.SourceList) {
                            if (x.SourceDetails.SourceName == device.SourceDetails.MainRoomSourceName) {
                                TSourceDevice y;
                                y = TSourceFactory.Instance.CreateSource(device.SourceDetails, x.ProductDetails) as TSourceDevice;
                                m_Room.UnselectedMainRoomSourceList.Add(y);
                                break;
                            }
                        }
                    }
                }
            }

            // Marked modified only on OK; Cancel closes without touching the room or the
            // definition.
            m_Def.State = TDocumentState.Modified;
            this.Close();
        }

        public ArrayList SourceList {
            get {
                return m_MRDevices;
            }
            // Appends without clearing, so it is meant to be set once per form. Each source is
            // looked up in the room's selected devices first, then in its unselected ones, and a
            // source found in neither is added checked as new.
            set {
                bool found = false;

                foreach (TSourceDevice source in value) {
                    foreach (TSourceDevice x in m_Room.MainRoomSourceList) {
                        if (x.SourceDetails.MainRoomSourceName == source.SourceDetails.SourceName) {
                            m_MainRoomSourceList.Items.Add(x.SourceDetails.SourceName, true);

                            // A matched third-party device takes IrTranslatorId and FlasherIds
                            // from the incoming source, so those values come from the passed list
                            // rather than from the room.
                            if (x.GetType() == typeof(TThirdPartySourceDevice)) {
                                ((TThirdPartySourceDevice)x).IrTranslatorId = ((TThirdPartySourceDevice)source).IrTranslatorId;
                                ((TThirdPartySourceDevice)x).FlasherIds = ((TThirdPartySourceDevice)source).FlasherIds;
                            }

                            m_MRDevices.Add(x);
                            found = true;
                            break;
                        }
                    }
                    if (found == false) {
                        foreach (TSourceDevice y in m_Room.UnselectedMainRoomSourceList) {
                            if (y.SourceDetails.MainRoomSourceName == source.SourceDetails.SourceName) {
                                m_MainRoomSourceList.Items.Add(y.SourceDetails.SourceName, false);

                                if (y.GetType() == typeof(TThirdPartySourceDevice)) {
                                    ((TThirdPartySourceDevice)y).IrTranslatorId = ((TThirdPartySourceDevice)source).IrTranslatorId;
                                    ((TThirdPartySourceDevice)y).FlasherIds = ((TThirdPartySourceDevice)source).FlasherIds;
                                }

                                m_MRDevices.Add(y);
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found == false) {
                        m_MainRoomSourceList.Items.Add(source.SourceDetails.SourceName, true);
                        m_MRDevices.Add(source);
                    }
                    // Reset so the next source's search starts unmatched.
                    found = false;
                }

                // Highlights the last item so Edit Selected has a selection straight away.
                if (m_MainRoomSourceList.Items.Count > 0)
                    m_MainRoomSourceList.SetSelected(m_MainRoomSourceList.Items.Count - 1, true);
            }
        }
    }
}
