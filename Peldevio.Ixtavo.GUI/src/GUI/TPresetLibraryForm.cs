/*
 * Shows a preset library document as a tree with a "Library" root, one child per preset table and
 * one grandchild per preset, and lets the user add, rename, edit and delete tables and presets
 * through a context menu, label editing, double click and the Delete key. Edits go to the
 * document's tables and presets, and some handlers also add the matching tree node themselves.
 * When the document raises DocumentChanged, the tree is rebuilt by FillPresetTree and the previous
 * selection is restored by object reference. Handlers that change the tree themselves detach that
 * handler around the change, so that a change event cannot rebuild the tree under a node they are
 * still using. The node subclasses carry the table or preset they show, and the IsTable flag
 * decides which subclass a node is cast to.
 */
#pragma warning disable 1591 // disable warning on no comments for public property/type

using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.GUI
{
	public class TPresetLibraryForm : UserControl
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The library being shown; its DocumentChanged event is subscribed in the constructor and
		/// is what triggers a rebuild of the tree.
		/// </summary>
		TPresetLibrary m_document;
		ToolTip m_toolTip;
		Label m_presetLibraryLabel;
		/// <summary>
		/// Set by BeforeLabelEdit; AfterLabelEdit only commits a new name when the event is for
		/// this same node.
		/// </summary>
		private System.Windows.Forms.TreeNode m_nodeUndergoingLabelEdit = null;
		/// <summary>
		/// Node the tooltip text was last built for, so MouseMove rebuilds the text only when the
		/// pointer reaches a different node; null over empty space or after an error.
		/// </summary>
		private System.Windows.Forms.TreeNode m_tipNode = null;
		private System.Windows.Forms.TreeView m_presetsTreeView;
		private System.Windows.Forms.ContextMenu m_contextMenu;

		/// <summary>
		/// Base of every node except the root. IsTable true means the node is a
		/// TPresetTableTreeNode and false means a TPresetTreeNode, and the handlers cast on that
		/// basis.
		/// </summary>
		private class TPresetLibraryTreeNode : System.Windows.Forms.TreeNode
		{
			public bool IsTable;

			public TPresetLibraryTreeNode(string text, bool isTable) : base(text)
			{
				IsTable = isTable;
			}
		}

		private class TPresetTableTreeNode : TPresetLibraryTreeNode
		{
			public TPresetTable PresetTable;

			/// <summary>
			/// Holds the table it was built from; reselection after a rebuild compares this
			/// reference, not the label.
			/// </summary>
			public TPresetTableTreeNode(TPresetTable table) : base(table.Name, true)
			{
				PresetTable = table;
			}
		}

		private class TPresetTreeNode : TPresetLibraryTreeNode
		{
			public TPreset Preset;

			public TPresetTreeNode(TPreset preset) : base (preset.Name, false)
			{
				Preset = preset;
			}
		}

		/// <summary>
		/// Private, so the control can only be built with a document to show.
		/// </summary>
		private TPresetLibraryForm()
		{
		}

		/// <summary>
		/// The document is dereferenced at once, so it must be non-null; subscribing before the
		/// first fill means every later document change rebuilds the tree.
		/// </summary>
		public TPresetLibraryForm(TPresetLibrary document)
		{
			InitializeComponent();

			m_document = document;
			m_document.DocumentChanged += new Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventHandler(m_document_DocumentChanged);
			FillPresetTree();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_presetsTreeView = new System.Windows.Forms.TreeView();
			this.m_contextMenu = new System.Windows.Forms.ContextMenu();
			this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.m_presetLibraryLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_presetsTreeView
			// 
			this.m_presetsTreeView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.m_presetsTreeView.ContextMenu = this.m_contextMenu;
			this.m_presetsTreeView.FullRowSelect = true;
			this.m_presetsTreeView.ImageIndex = -1;
			this.m_presetsTreeView.LabelEdit = true;
			this.m_presetsTreeView.Location = new System.Drawing.Point(0, 16);
			this.m_presetsTreeView.Name = "m_presetsTreeView";
			this.m_presetsTreeView.SelectedImageIndex = -1;
			this.m_presetsTreeView.Size = new System.Drawing.Size(292, 256);
			this.m_presetsTreeView.TabIndex = 0;
			this.m_presetsTreeView.DoubleClick += new System.EventHandler(this.m_presetsTreeView_DoubleClick);
			this.m_presetsTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.m_presetsTreeView_AfterLabelEdit);
			this.m_presetsTreeView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.m_presetsTreeView_MouseMove);
			this.m_presetsTreeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.m_presetsTreeView_BeforeLabelEdit);
			this.m_presetsTreeView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_presetsTreeView_KeyUp);
			// 
			// m_contextMenu
			// 
			this.m_contextMenu.Popup += new System.EventHandler(this.m_contextMenu_Popup);
			// 
			// m_presetLibraryLabel
			// 
			this.m_presetLibraryLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_presetLibraryLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_presetLibraryLabel.Name = "m_presetLibraryLabel";
			this.m_presetLibraryLabel.Size = new System.Drawing.Size(292, 16);
			this.m_presetLibraryLabel.TabIndex = 1;
			this.m_presetLibraryLabel.Text = "Tuner Presets Library";
			// 
			// TPresetLibraryForm
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
														  this.m_presetLibraryLabel,
														  this.m_presetsTreeView});
			this.Name = "TPresetLibraryForm";
			this.Size = new System.Drawing.Size(292, 273);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Rebuilds the tree after a document change and then reselects what was selected before,
		/// matching by reference. A table node is expanded and selected; for a preset, its table is
		/// expanded and the preset node is selected.
		/// </summary>
		private void m_document_DocumentChanged(object sender, Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventArgs e)
		{
			TPresetLibraryTreeNode node;

			// store off old selected node
			try 
			{
				// The root "Library" node is a plain TreeNode, so this cast throws for it and the
				// catch treats it like no selection; a null SelectedNode casts to null without
				// throwing.
				node = (TPresetLibraryTreeNode)m_presetsTreeView.SelectedNode;
			}
			catch (Exception)
			{
				node = null;
			}

			TPreset selectedPreset = null;
			TPresetTable selectedTable = null;

			if (node != null) 
			{
				if (node.IsTable == false) 
				{
					selectedPreset = ((TPresetTreeNode)node).Preset;
				}
				else
				{
					selectedTable = ((TPresetTableTreeNode)node).PresetTable;
				}
			}

			// redraw tree
			FillPresetTree();

			// reselect old node
			foreach (TPresetTableTreeNode tableNode in m_presetsTreeView.Nodes[0].Nodes)
			{
				// When the old selection was a preset, selectedTable is null, so this test fails
				// for every table with a non-null PresetTable and the search moves on to that
				// table's presets.
				if (selectedTable == tableNode.PresetTable)
				{
					tableNode.Expand();
					m_presetsTreeView.SelectedNode = tableNode;
					break;
				}
				else 
				{
					if (selectedPreset != null)
					{
						foreach (TPresetTreeNode presetNode in tableNode.Nodes)
						{
							if (selectedPreset == presetNode.Preset)
							{
								tableNode.Expand();
								presetNode.Expand();
								m_presetsTreeView.SelectedNode = presetNode;
								// Leaves only the inner loop; the outer loop goes on checking the
								// remaining tables.
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the tree and rebuilds all of it from the document in collection order; every new
		/// node starts collapsed, which is why the change handler re-expands the path to the old
		/// selection.
		/// </summary>
		private void FillPresetTree()
		{
			m_presetsTreeView.Nodes.Clear();

			TreeNode rootNode = new TreeNode("Library");

			m_presetsTreeView.Nodes.Add(rootNode);

			TPresetTableTreeNode tableNode;
			foreach (TPresetTable table in m_document.PresetTables)
			{
				tableNode = new TPresetTableTreeNode(table);
				rootNode.Nodes.Add(tableNode);

				foreach (TPreset preset in table.Presets)
				{
					tableNode.Nodes.Add(new TPresetTreeNode(preset));
				}
			}
		}



		
		/// <summary>
		/// Opens the modal preset editor on an existing preset, with the preset type fixed to
		/// CableAerial and the type selector hidden.
		/// </summary>
		private void EditPreset(TPreset preset, TPresetTable parent)
		{
			TEditPresetForm editPresetForm = new TEditPresetForm(preset, parent, TPreset.PresetType.CableAerial);
			editPresetForm.ShowSelectedPresetType = false;
			editPresetForm.ShowDialog(this);
		}

		private void m_presetsTreeView_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// store off the node we are changing, so we know which one to change if the user decides to get funny
			m_nodeUndergoingLabelEdit = e.Node;
		}

		/// <summary>
		/// Commits a renamed label to its table or preset only when the user typed a label (Label
		/// is null when the edit was cancelled or left unchanged), the name passes
		/// TEditPresetForm.NameIsValid and no sibling has that name. On any rejection it shows a
		/// warning, cancels the edit so the old label comes back, and calls BeginEdit so the user
		/// can try again at once.
		/// </summary>
		private void m_presetsTreeView_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			if ( (e.Label != null) && (e.CancelEdit == false) && (e.Node == m_nodeUndergoingLabelEdit) && (e.Node is TPresetLibraryTreeNode))
			{
				if (TEditPresetForm.NameIsValid(e.Label) == true)
				{
					if (((TPresetLibraryTreeNode)e.Node).IsTable == true)
					{
						TPresetTableTreeNode tableNode = (TPresetTableTreeNode)e.Node;

						// ensure the changed name is unique
						if (TableNameIsUnique(e.Label, tableNode.PresetTable) == true)
						{
							// update name in xml doc
							m_document.DocumentChanged -= new Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventHandler(m_document_DocumentChanged);
							// The rename runs with the DocumentChanged handler detached, so a
							// change event from it cannot rebuild the tree while the node is still
							// in label edit. Delegates compare by target and method, so the new
							// delegate instance removes the one added in the constructor.
							tableNode.PresetTable.Name = e.Label;
							m_document.DocumentChanged += new Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventHandler(m_document_DocumentChanged);

							e.Node.EndEdit(false);
						}
						else 
						{
							MessageBox.Show(this, "There is already a preset table with this name.", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							e.CancelEdit = true;
							e.Node.BeginEdit();
						}
					}
					else 
					{
						TPresetTreeNode presetNode = (TPresetTreeNode)e.Node;
						// A preset node's parent is a table node wherever the tree is built, so
						// this cast holds; uniqueness is checked only within that table.
						TPresetTableTreeNode tableNode = (TPresetTableTreeNode)e.Node.Parent;

						// ensure the changed name is unique
						if (TEditPresetForm.NameIsUnique(e.Label, tableNode.PresetTable, presetNode.Preset) == true)
						{
							// update name in xml doc
							m_document.DocumentChanged -= new Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventHandler(m_document_DocumentChanged);
							presetNode.Preset.Name = e.Label;
							m_document.DocumentChanged += new Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventHandler(m_document_DocumentChanged);
			
							e.Node.EndEdit(false);
						}		
						else 
						{
							MessageBox.Show(this, "There is already a preset with this name in this preset table.", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							e.CancelEdit = true;
							e.Node.BeginEdit();
						}
					}
				}
				else
				{
					MessageBox.Show(this, "Presets and preset tables are limited to 6 alphanumeric characters.", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					e.CancelEdit = true;
					e.Node.BeginEdit();
				}

			}
		}

		/// <summary>
		/// Double click opens the editor only for preset nodes; a table does nothing, and on the
		/// root the cast throws and is caught.
		/// </summary>
		private void m_presetsTreeView_DoubleClick(object sender, System.EventArgs e)
		{
			TPresetLibraryTreeNode node;
			try 
			{
				node = (TPresetLibraryTreeNode)m_presetsTreeView.SelectedNode;
			}
			catch (Exception)
			{
				node = null;
			}
			
			// start editing
			if ( (node != null) && (node.IsTable == false))
			{
				EditPreset(((TPresetTreeNode)node).Preset, ((TPresetTableTreeNode)node.Parent).PresetTable);
			}
		}
		/// <summary>
		/// Puts the selected node into label edit; the typed name is checked and committed by
		/// AfterLabelEdit.
		/// </summary>
		private void m_contextMenuRename_Click(object sender, System.EventArgs e)
		{
			TPresetLibraryTreeNode node = (TPresetLibraryTreeNode)m_presetsTreeView.SelectedNode;
			if (node != null) 
			{
				node.BeginEdit();
			}
		}

		private void m_contextMenuEdit_Click(object sender, System.EventArgs e)
		{
			TPresetLibraryTreeNode node = (TPresetLibraryTreeNode)m_presetsTreeView.SelectedNode;
			if ((node != null) && (node.IsTable == false)) 
			{
				EditPreset(((TPresetTreeNode)node).Preset, ((TPresetTableTreeNode)node.Parent).PresetTable);
			}
		}

		/// <summary>
		/// Compares against the tables of TPresetLibrary.Instance and skips ignore, so a table may
		/// keep its own name. With tables TABLE1 and TABLE2 and ignore set to TABLE1, "TABLE2"
		/// gives false and "TABLE1" gives true.
		/// </summary>
		private bool TableNameIsUnique(string text, TPresetTable ignore)
		{
			bool nameIsUnique = true;

			foreach (TPresetTable table in TPresetLibrary.Instance.PresetTables)
			{
				if (table != ignore)
				{
					if (table.Name == text)
					{
						nameIsUnique = false;
						break;
					}
				}
			}

			return nameIsUnique;
		}

		/// <summary>
		/// Builds a six-character name by putting the number after enough leading letters of
		/// "TABLE": 1 gives "TABLE1", 10 gives "TABL10" and 100 gives "TAB100". It counts up from 1
		/// until no child of the root node has that text; isUnique is set true when a clash is
		/// found, and that is what repeats the loop. A number longer than five digits ends the
		/// search and returns plain "TABLE".
		/// </summary>
		private string GenerateUniqueTableName()
		{
			int number = 1;

			string baseName = "TABLE";
			bool isUnique = false;
			string name;

			do
			{
				isUnique = false;
				name = number.ToString();
				
				if (name.Length > baseName.Length)
				{
					name = baseName;
					break;
				}

				// pad with 0s
				name = baseName.Substring(0, baseName.Length + 1 - name.Length) + name;
				
				foreach (TreeNode node in m_presetsTreeView.Nodes[0].Nodes)
				{
					if (node.Text == name)
					{
						isUnique = true;
						break;
					}
				}

				number++;
				
			} while (isUnique);

			return name;
		}

		/// <summary>
		/// Adds a table with a generated name to the document and the tree directly, selects it and
		/// opens its label for renaming. All of this runs with the DocumentChanged handler
		/// detached, so a change event cannot replace the new node while it is being edited.
		/// </summary>
		private void m_contextMenuAddTable_Click(object sender, System.EventArgs e)
		{
			m_document.DocumentChanged -= new Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventHandler(m_document_DocumentChanged);
			TPresetTable newTable = new TPresetTable(GenerateUniqueTableName());
			TPresetTableTreeNode newTableTreeNode = new TPresetTableTreeNode(newTable);
			
			m_document.PresetTables.Add(newTable);
			m_presetsTreeView.Nodes[0].Nodes.Add(newTableTreeNode);

			m_presetsTreeView.SelectedNode = newTableTreeNode;
			newTableTreeNode.BeginEdit();

			m_document.DocumentChanged += new Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventHandler(m_document_DocumentChanged);
		}

		/// <summary>
		/// After confirmation, moves the selection to the previous table, else the next, else
		/// clears it, and then removes the table from the document; the tree node itself is not
		/// removed here.
		/// </summary>
		private void m_contextMenuDeleteTable_Click(object sender, System.EventArgs e)
		{
			TPresetLibraryTreeNode node = (TPresetLibraryTreeNode)m_presetsTreeView.SelectedNode;

			if ((node != null) && (node.IsTable == true) &&
				(MessageBox.Show(this, "This will delete the preset table from the Preset Library.  Do you wish to continue?", "Delete Preset Table",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
			{
				if (node.PrevNode != null)
				{
					m_presetsTreeView.SelectedNode = node.PrevNode;
				}
				else if (node.NextNode != null)
				{
					m_presetsTreeView.SelectedNode = node.NextNode;
				}
				else 
				{
					m_presetsTreeView.SelectedNode = null;
				}
			
				m_document.PresetTables.Remove(((TPresetTableTreeNode)node).PresetTable);
			}
		}

		/// <summary>
		/// The editor works on a new preset with an empty name, which is added to the table and the
		/// tree only when the dialog returns OK, so nothing is added when the dialog is cancelled.
		/// </summary>
		private void m_contextMenuAddPreset_Click(object sender, System.EventArgs e)
		{
			TPresetLibraryTreeNode node = (TPresetLibraryTreeNode)m_presetsTreeView.SelectedNode;

			if ((node != null) && (node.IsTable == true))
			{
				TPresetTableTreeNode tableNode = (TPresetTableTreeNode)node;
				TPreset newPreset = new TPreset("");
				TEditPresetForm presetForm = new TEditPresetForm(newPreset, tableNode.PresetTable, TPreset.PresetType.CableAerial);
				presetForm.ShowSelectedPresetType = false;

				if (presetForm.ShowDialog(this) == DialogResult.OK)
				{
					TPresetTreeNode newPresetNode = new TPresetTreeNode(newPreset);
	
					tableNode.PresetTable.Presets.Add(newPreset);
					tableNode.Nodes.Add(newPresetNode);

					m_presetsTreeView.SelectedNode = newPresetNode;
				}
			}
		}

		private void m_contextMenuDeletePreset_Click(object sender, System.EventArgs e)
		{
			DeleteSelected();
		}

		/// <summary>
		/// Toggles the selected node; the popup selects the clicked node first, so this acts on
		/// that node.
		/// </summary>
		private void m_contextMenuExpandCollapse_Click(object sender, System.EventArgs e)
		{
			TreeNode node = m_presetsTreeView.SelectedNode;

			if (node.IsExpanded) 
			{
				node.Collapse();
			}
			else
			{
				node.Expand();
			}
		}

		/// <summary>
		/// Rebuilds the menu each time it opens, for the node under the mouse rather than the
		/// current selection, and selects that node because the item handlers read SelectedNode.
		/// Tables get add preset, delete, rename and expand/collapse, presets get edit, delete and
		/// rename, and "Add table" always comes last. Over the root or empty space, only "Add
		/// table" is shown.
		/// </summary>
		private void m_contextMenu_Popup(object sender, System.EventArgs e)
		{
			TPresetLibraryTreeNode node;
			try
			{
				node = (TPresetLibraryTreeNode)m_presetsTreeView.GetNodeAt(m_presetsTreeView.PointToClient(Control.MousePosition));
			}
			catch (Exception)
			{
				node = null;
			}

			m_contextMenu.MenuItems.Clear();

			if (node != null)
			{
				m_presetsTreeView.SelectedNode = node;

				if (node.IsTable == true) 
				{
					MenuItem mi = new MenuItem("&Add preset", new System.EventHandler(m_contextMenuAddPreset_Click)); 
					// A table with 50 or more presets still shows the item, but disabled.
					if (((TPresetTableTreeNode)node).PresetTable.Presets.Count >= 50)
					{
						mi.Enabled = false;
					}
					m_contextMenu.MenuItems.Add(mi);
					m_contextMenu.MenuItems.Add("&Delete", new System.EventHandler(m_contextMenuDeleteTable_Click));
					m_contextMenu.MenuItems.Add("&Rename", new System.EventHandler(m_contextMenuRename_Click));

					MenuItem expand = new MenuItem();
					if (node.IsExpanded)
					{
						expand.Text = "&Collapse";
					}
					else 
					{
						expand.Text = "&Expand";
					}
					expand.Click += new EventHandler(m_contextMenuExpandCollapse_Click);
					expand.DefaultItem = true;
					m_contextMenu.MenuItems.Add(expand);
				}
				else 
				{
					MenuItem edit = new MenuItem("&Edit", new System.EventHandler(m_contextMenuEdit_Click));
					edit.DefaultItem = true;
					m_contextMenu.MenuItems.Add(edit);
					m_contextMenu.MenuItems.Add("&Delete", new System.EventHandler(m_contextMenuDeletePreset_Click));
					m_contextMenu.MenuItems.Add("&Rename", new System.EventHandler(m_contextMenuRename_Click));
				}

				// A "-" caption makes a separator line.
				m_contextMenu.MenuItems.Add(new MenuItem("-"));
			}

			m_contextMenu.MenuItems.Add("Add &table", new System.EventHandler(m_contextMenuAddTable_Click));
		}

		/// <summary>
		/// Sets the tree's single tooltip to describe the preset under the pointer, rebuilding the
		/// text only when the hovered node differs from m_tipNode; tables, the root and empty space
		/// clear it. The text has the form "Name (Aerial ..., Cable ...)", each part present only
		/// for the matching ValidType and joined by ", " only for CableAerial.
		/// </summary>
		private void m_presetsTreeView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try 
			{
				TPresetLibraryTreeNode node = m_presetsTreeView.GetNodeAt(e.X, e.Y) as TPresetLibraryTreeNode;
				if (node == null) 				   
				{
					m_toolTip.SetToolTip(m_presetsTreeView, "");
					m_toolTip.ShowAlways = false;
				}
				else 
				{
					if (m_tipNode != node)
					{
						if (node.IsTable == false) 
						{
							string toolTipText;

							TPreset preset = ((TPresetTreeNode)node).Preset;
							toolTipText = preset.Name + " (";

							if (preset.ValidType == TPreset.PresetType.Aerial || preset.ValidType == TPreset.PresetType.CableAerial)
							{
								// The frequency is divided by its band's FrequencyMultiplier
								// entry, then followed by that band's FrequencyRange entry and its
								// FrequencyBand entry in parentheses; the band enum value indexes
								// all three arrays.
								toolTipText += "Aerial " + ((double)preset.AerialFrequency / (double)TPreset.FrequencyMultiplier[(int)preset.AerialBand]).ToString() + TPreset.FrequencyRange[(int)preset.AerialBand] + " (" + TPreset.FrequencyBand[(int)preset.AerialBand] + ")";
							}

							if (preset.ValidType == TPreset.PresetType.CableAerial) 
							{
								toolTipText += ", ";
							}

							if (preset.ValidType == TPreset.PresetType.Cable || preset.ValidType == TPreset.PresetType.CableAerial)
							{
								toolTipText += "Cable " + ((double)preset.CableFrequency / (double)TPreset.FrequencyMultiplier[(int)preset.CableBand]).ToString() + TPreset.FrequencyRange[(int)preset.CableBand] + " (" + TPreset.FrequencyBand[(int)preset.CableBand] + ")";
							}

							toolTipText += ")";

							m_toolTip.SetToolTip(m_presetsTreeView, toolTipText);
							m_toolTip.ShowAlways = true;
						}
						else
						{
							m_toolTip.SetToolTip(m_presetsTreeView, "");
							m_toolTip.ShowAlways = false;
						}
					}
				}
				m_tipNode = node;
			}
			catch (Exception)
			{
				// After any error the last node is forgotten, so the next mouse move builds the
				// tooltip again.
				m_tipNode = null;
			}
		}

		/// <summary>
		/// Deletes the selected preset after confirmation, first moving the selection to the
		/// previous sibling, else the next, else the parent table, so that a node stays selected;
		/// only the document's preset list is changed here.
		/// </summary>
		private void DeleteSelected()
		{
			string message = "This will delete the preset from the preset table.  Do you wish to continue?";
				
			TPresetLibraryTreeNode node = (TPresetLibraryTreeNode)m_presetsTreeView.SelectedNode;

			if ((node != null) && (node.IsTable == false))
			{
				TPresetTableTreeNode tableNode = (TPresetTableTreeNode)node.Parent;

				if (MessageBox.Show(this, message, "Delete Preset", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					if (node.PrevNode != null)
					{
						// select the previous node
						m_presetsTreeView.SelectedNode = node.PrevNode;
					}
					else if (node.NextNode != null)
					{
						// select the next node
						m_presetsTreeView.SelectedNode = node.NextNode;
					}
					else 
					{
						// select the parent
						m_presetsTreeView.SelectedNode = node.Parent;
					}
							
					tableNode.PresetTable.Presets.Remove(((TPresetTreeNode)node).Preset);
				}
			}
		}

		private void m_presetsTreeView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyValue == (int)Keys.Delete) 
			{
				e.Handled = true;
				// Parent != null excludes the root; tables pass this check but DeleteSelected
				// ignores them, so the Delete key only removes presets.
				if (m_presetsTreeView.SelectedNode != null && m_presetsTreeView.SelectedNode.Parent != null)
				{
					DeleteSelected();
				}
			}
		}
	}
}

#pragma warning restore 1591 // restore warning on no comments for public property/type
