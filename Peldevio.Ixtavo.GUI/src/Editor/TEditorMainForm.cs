/*
 * Shows the product catalogue as a tree beside an editor control and keeps the two in step. The
 * tree is built from the TProducts singleton, grouped by item type, with Source products nested
 * one level deeper under source-type nodes taken from TSourceFactory. Selecting a node loads its
 * product into the editor, after a prompt if edits are unapplied. A DocumentChanged event rebuilds
 * the tree and reselects the node matching the old selection. Every node's Tag holds a TagInfo
 * that handlers cast without checks, so any node added must carry one.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Peldevio.Ixtavo;
using System.ComponentModel;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.DocumentView;

namespace Peldevio.Ixtavo.Editor
{
	public class TEditorMainForm : System.Windows.Forms.Form
	{
		private TreeView m_productsTreeView;
        private Splitter m_splitter;
        /// <summary>
        /// The editor's ProductDetails is the product that delete, rename and copy act on; null
        /// means the editor is disabled.
        /// </summary>
        private TEditorControl m_editorControl;
        private Panel m_editorPanel;
        private ContextMenu m_treeContextMenu;
        private System.ComponentModel.Container components = null;

		public TEditorMainForm()
		{
			InitializeComponent();
			// The tree is filled before a node is selected, and the handler is subscribed last, so
			// the startup rebuild raises no change event through this form.
			PopulateProductsList();
			m_productsTreeView.ExpandAll();
			if(m_productsTreeView.Nodes.Count > 0)
				m_productsTreeView.SelectedNode = m_productsTreeView.Nodes[0];
			// Clears the editor whatever the selection above triggered; the first node is an
			// item-type node, which carries no product anyway.
			DisableEditorControl();
            TProducts.Instance.DocumentChanged += new TDocumentChangedEventHandler(ProductsListChanged);	
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// A new delegate with the same target and method compares equal, so this removes
				// the handler added in the constructor and stops the singleton from calling into a
				// disposed form.
				TProducts.Instance.DocumentChanged -= new TDocumentChangedEventHandler(ProductsListChanged);
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Decides whether a node in a rebuilt tree stands for the same thing as a saved selection,
        /// comparing keys rather than references, since the rebuild creates new TagInfo objects.
        /// Tag types must match first. A product node matches on item type plus product name, a
        /// source node on source model, and a source-type node, which has no payload, on its label.
        /// Item-type nodes compare ItemType. For example, a NonSourceProduct tag with a given item
        /// type and name matches only a tag with that same item type and name.
        /// </summary>
        private bool IsUpdatedNode(string testText, TagInfo testTag, string matchText, TagInfo matchTag)
        {
            bool match = false;

            if (testTag.Type == matchTag.Type)
            {
                switch (testTag.Type)
                {
                    case TagInfo.TagType.ItemType:
                        match = (testTag.ItemType == matchTag.ItemType);
                        break;
                    case TagInfo.TagType.NonSourceProduct:
                        if (testTag.ProductDetails.ItemType == matchTag.ProductDetails.ItemType)
                        {
                            match = (testTag.ProductDetails.ProductName == matchTag.ProductDetails.ProductName);
                        }
                        break;
                    case TagInfo.TagType.SourceProduct:
                        match = (testTag.SourceDetails.SourceModel == matchTag.SourceDetails.SourceModel);
                        break;
                    case TagInfo.TagType.SourceType:
                        match = (testText == matchText);
                        break;
                }
            }
            return match;
        }

        private void ProductsListChanged(object sender, TDocumentChangedEventArgs e)
		{
            // DocumentChanged may be raised off the UI thread; the call is re-run on the form's
            // thread and this invocation returns.
            if (InvokeRequired)
            {
                Invoke(new TDocumentChangedEventHandler(ProductsListChanged), new object[] { sender, e });
                return;
            }

            string oldSelection = null;
            TagInfo oldSelectionTag = null;

            Focus();

            // Text and tag are saved before PopulateProductsList, which clears the nodes and the
            // selection.
            if (m_productsTreeView.SelectedNode != null)
            {
                oldSelection = m_productsTreeView.SelectedNode.Text;
                oldSelectionTag = (TagInfo)m_productsTreeView.SelectedNode.Tag;
            }

			PopulateProductsList();

			m_productsTreeView.ExpandAll();

            // reselect the previously selected node
            if (oldSelection != null)
            {
                // Searches depth first: each top-level node is tested, then its subtree through
                // SelectNodeFromText, and the first match wins. If nothing matches, no node is
                // selected.
                foreach (TreeNode node in m_productsTreeView.Nodes)
                {
                    if (IsUpdatedNode(node.Text, (TagInfo)node.Tag, oldSelection, oldSelectionTag))
                    {
                        m_productsTreeView.SelectedNode = node;
                        break;
                    }
                    if (SelectNodeFromText(node, oldSelection, oldSelectionTag))
                    {
                        break;
                    }
                }
            }
            else if (m_productsTreeView.Nodes.Count > 0)
            {
                m_productsTreeView.SelectedNode = m_productsTreeView.Nodes[0];
            }
		}

        /// <summary>
        /// Recursive depth-first search under node; returns true as soon as it has set the
        /// selection, so each caller up the chain stops looking.
        /// </summary>
        private bool SelectNodeFromText(TreeNode node, string label, TagInfo oldTag)
        {
            foreach (TreeNode subNode in node.Nodes)
            {
                if (IsUpdatedNode(subNode.Text, (TagInfo)subNode.Tag, label, oldTag))
                {
                    m_productsTreeView.SelectedNode = subNode;
                    return true;
                }
                if (SelectNodeFromText(subNode, label, oldTag))
                {
                    return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Rebuilds the whole tree. Item types that TAdditionalInfoFactory does not support get no
		/// node. The Source branch has three levels (item type, source type, source model); every
		/// other type has two (item type, product name).
		/// </summary>
		private void PopulateProductsList()
		{
			TTreeViewSorter sorter = new TTreeViewSorter(m_productsTreeView);
			TProducts products = TProducts.Instance;

			// The selection is cleared before the nodes are removed, so no selection points at a
			// removed node.
			m_productsTreeView.SelectedNode = null;
			m_productsTreeView.Nodes.Clear();

			ArrayList itemTypes = products.GetTypesOfProduct();

			foreach(TProductDetails.ItemTypes itemType in itemTypes)
			{
                if (TAdditionalInfoFactory.Instance.SupportProductType(itemType))
                {
                    TreeNode typeNode = new TreeNode(itemType.ToString());
                    typeNode.Tag = new TagInfo(itemType);
                    m_productsTreeView.Nodes.Add(typeNode);

                    if(itemType == TProductDetails.ItemTypes.Source)
                    {
                        ArrayList sourceTypes = TSourceFactory.Instance.GetSourceTypes(true);
                        foreach(string sourceType in sourceTypes)
                        {
                            TreeNode sourceTypeNode = new TreeNode(sourceType);
                            sourceTypeNode.Tag = new TagInfo();
                            typeNode.Nodes.Add(sourceTypeNode);

                            
                            Hashtable sourcesList = TSourceFactory.Instance.GetSourcesOfType(sourceType);
                            foreach(TSourceDetails sourceDetails in sourcesList.Values)
                            {
						        // Only sources that also have an entry, keyed by source model, in
						        // the Source product table get a node; a source type with none
						        // still gets its own node, left empty.
						        if(products.GetProductsOfType(itemType)[sourceDetails.SourceModel] != null)
						        {
							        TreeNode sourceNode = new TreeNode(sourceDetails.SourceModel);
							        sourceNode.Tag = new TagInfo(sourceDetails);
							        sourceTypeNode.Nodes.Add(sourceNode);
						        }
                            }
                        }
                    }
                    else
                    {
                        Hashtable productList = products.GetProductsOfType(itemType);
                        foreach(TProductDetails productDetails in productList.Values)
                        {
                            TreeNode myNode = new TreeNode(productDetails.ProductName);
                            myNode.Tag = new TagInfo(productDetails);
                            typeNode.Nodes.Add(myNode);
                        }
                    }
                }
			}
            // Must run after the tree is built, because the editor's source-type list is read back
            // from the tree's nodes.
            SetEditorSourceTypes();
		}

        /// <summary>
        /// Collects the labels of the source-type nodes under the Source root, including types
        /// added through the context menu that exist only in the tree. If there is no Source root,
        /// the editor gets an empty list.
        /// </summary>
        private void SetEditorSourceTypes()
        {
            ArrayList sourceTypes = new ArrayList();

            TreeNode sourceNode = null;

            // find the source node
            foreach(TreeNode node in m_productsTreeView.Nodes)
            {
                // The Source root is found by comparing its label with the enum name, the same
                // text PopulateProductsList gives it.
                if (node.Text == TProductDetails.ItemTypes.Source.ToString())
                {
                    sourceNode = node;
                    break;
                }
            }
            if (sourceNode != null)
            {
                foreach (TreeNode node in sourceNode.Nodes)
                {
                    if (((TagInfo)node.Tag).Type == TagInfo.TagType.SourceType)
                    {
                        sourceTypes.Add(node.Text);      
                    }
                }
            }
            
            m_editorControl.SourceTypes = sourceTypes;
        }

		private void EnableEditorControl(TProductDetails productDetails, bool newProduct)
		{
            m_editorControl.NewProduct = newProduct;
			m_editorControl.ProductDetails = productDetails;
		}

        /// <summary>
        /// Maps a source to its product record by looking up its model in the Source product table.
        /// If no entry exists, null is passed, which leaves the editor disabled just as
        /// DisableEditorControl does.
        /// </summary>
        private void EnableEditorControl(TSourceDetails sourceDetails, bool newProduct)
        {
            Hashtable products = TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.Source);
            TProductDetails myProductDetails = (TProductDetails)products[sourceDetails.SourceModel];

            EnableEditorControl(myProductDetails, newProduct);
        }

		/// <summary>
		/// A null ProductDetails is the disabled state, and the context menu checks it to decide
		/// whether to offer product commands.
		/// </summary>
		private void DisableEditorControl()
		{
			m_editorControl.ProductDetails = null;
		}

		/// <summary>
		/// LabelEdit lets nodes be renamed in place, gated by the BeforeLabelEdit handler, and
		/// HideSelection false keeps the selection visible while the editor has focus.
		/// </summary>
		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TEditorMainForm));
            this.m_productsTreeView = new System.Windows.Forms.TreeView();
            this.m_treeContextMenu = new System.Windows.Forms.ContextMenu();
            this.m_splitter = new System.Windows.Forms.Splitter();
            this.m_editorControl = new Peldevio.Ixtavo.Editor.TEditorControl();
            this.m_editorPanel = new System.Windows.Forms.Panel();
            this.m_editorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_productsTreeView
            // 
            this.m_productsTreeView.ContextMenu = this.m_treeContextMenu;
            this.m_productsTreeView.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_productsTreeView.HideSelection = false;
            this.m_productsTreeView.ImageIndex = -1;
            this.m_productsTreeView.LabelEdit = true;
            this.m_productsTreeView.Name = "m_productsTreeView";
            this.m_productsTreeView.SelectedImageIndex = -1;
            this.m_productsTreeView.Size = new System.Drawing.Size(152, 573);
            this.m_productsTreeView.TabIndex = 0;
            this.m_productsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_productsTreeView_AfterSelect);
            this.m_productsTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_productsTreeView_BeforeSelect);
            this.m_productsTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.m_productsTreeView_AfterLabelEdit);
            this.m_productsTreeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.m_productsTreeView_BeforeLabelEdit);
            // 
            // m_treeContextMenu
            // 
            this.m_treeContextMenu.Popup += new System.EventHandler(this.m_treeContextMenu_Popup);
            // 
            // m_splitter
            // 
            this.m_splitter.Location = new System.Drawing.Point(152, 0);
            this.m_splitter.Name = "m_splitter";
            this.m_splitter.Size = new System.Drawing.Size(3, 573);
            this.m_splitter.TabIndex = 1;
            this.m_splitter.TabStop = false;
            // 
            // m_editorControl
            // 
            this.m_editorControl.BackColor = System.Drawing.SystemColors.Control;
            this.m_editorControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_editorControl.Name = "m_editorControl";
            this.m_editorControl.ProductDetails = null;
            this.m_editorControl.Size = new System.Drawing.Size(705, 569);
            this.m_editorControl.SourceTypes = null;
            this.m_editorControl.TabIndex = 2;
            // 
            // m_editorPanel
            // 
            this.m_editorPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_editorPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                        this.m_editorControl});
            this.m_editorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_editorPanel.Location = new System.Drawing.Point(155, 0);
            this.m_editorPanel.Name = "m_editorPanel";
            this.m_editorPanel.Size = new System.Drawing.Size(709, 573);
            this.m_editorPanel.TabIndex = 3;
            // 
            // TEditorMainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(864, 573);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_editorPanel,
                                                                          this.m_splitter,
                                                                          this.m_productsTreeView});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TEditorMainForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ixtavo Product Editor";
            this.m_editorPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#region Form Events

        /// <summary>
        /// Only product nodes load the editor; item-type nodes, source-type nodes and an empty
        /// selection all clear it.
        /// </summary>
        private void UpdateEditorFromTreeSelection()
        {
            if (m_productsTreeView.SelectedNode != null)
            {
                switch (((TagInfo)m_productsTreeView.SelectedNode.Tag).Type)
                {
                    case TagInfo.TagType.NonSourceProduct:
                        EnableEditorControl(((TagInfo)m_productsTreeView.SelectedNode.Tag).ProductDetails, false);
                        break;
                    case TagInfo.TagType.SourceProduct:
                        EnableEditorControl(((TagInfo)m_productsTreeView.SelectedNode.Tag).SourceDetails, false);
                        break;
                    default:
                        DisableEditorControl();
                        break;
                }
            }
            else
            {
                DisableEditorControl();
            }
        }

        private void m_productsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateEditorFromTreeSelection();
        }

        /// <summary>
        /// Yes applies the edits and lets the selection move, No lets it move and the new selection
        /// replaces the edits, and Cancel keeps the current node. The prompt names the product from
        /// the editor, not from the node being left.
        /// </summary>
        private void m_productsTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (m_editorControl.Modified)
            {
                DialogResult myResult = MessageBox.Show(this, "There are unapplied changes to " + m_editorControl.ProductDetails.ProductName + ".  Apply changes before continuing?", "Unapplied changes", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                if (myResult == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                if (myResult == DialogResult.Yes)
                {
                    m_editorControl.ApplyChanges();
                }
            }
        }

        /// <summary>
        /// Acts on the product loaded in the editor, which the context-menu popup has just
        /// selected. Controllers that use the product, found by its name, are listed in the
        /// confirmation.
        /// </summary>
        void m_treeContextMenuDelete_Click(object sender, EventArgs e)
        {
            ArrayList usedControllers;
            DialogResult result;
            string message;

            usedControllers = TControllerPortPair.FindControllersContainingSource(m_editorControl.ProductDetails.ProductName);
            if (usedControllers.Count == 0)
            {
                result = MessageBox.Show(this, "This will permanently delete the " + m_editorControl.ProductDetails.ProductName + " " + m_editorControl.ProductDetails.ItemType + " product.  Do you wish to continue?", "Delete product", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            }
            else
            {
                message = "This will permanently delete the " + m_editorControl.ProductDetails.ProductName + " " + m_editorControl.ProductDetails.ItemType + " product, which is attached to the following ports:" + Environment.NewLine;
                foreach (TControllerPortPair pair in usedControllers)
                {
                    message += "Controller " + pair.ControllerDetails.ProductName + " port " + pair.Port.PortNumber + Environment.NewLine;
                }
                message += "Do you want to continue?";
                result = MessageBox.Show(this, message, "Delete product", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            }

            if (result == DialogResult.OK)
            {
                // Every affected controller is removed from the factory first; then each port's
                // source is cleared and its controller added back, so the factory holds the
                // version with the port detached.
                foreach (TControllerPortPair pair in usedControllers)
                {
                    TControllerFactory.Instance.RemoveController(pair.ControllerDetails.ProductName);
                }

                foreach (TControllerPortPair pair in usedControllers)
                {
                    pair.Port.Source = null;
                    TControllerFactory.Instance.AddController(pair.ControllerDetails);
                }

                TProducts.Instance.Remove(m_editorControl.ProductDetails.ProductName, m_editorControl.ProductDetails.ItemType);
                // Marks the product document as holding new data, and the selection is cleared
                // because the removed product's node no longer applies.
                TProducts.Instance.State = TDocumentState.eNewData;
                m_productsTreeView.SelectedNode = null;
            }
        }

        /// <summary>
        /// Loads a blank product flagged as new; the tree gains no node here.
        /// </summary>
        void m_treeContextMenuAdd_Click(object sender, EventArgs e)
        {
            TProductDetails newProduct = new TProductDetails();
            EnableEditorControl(newProduct, true);
        }

        /// <summary>
        /// Adds a placeholder source-type node and opens it for renaming. The Source root is
        /// created if the catalogue has none, with an ItemType tag so it matches the structure
        /// PopulateProductsList builds. Nothing is registered with TSourceFactory here: the new
        /// type exists as a tree node and in the editor's source-type list.
        /// </summary>
        void m_treeContextMenuSource_Click(object sender, EventArgs e)
        {
            string sourceType = "New Source Type";

            TreeNode newNode;

            TreeNode sourceNode = null;

            // try to get the source type root node
            foreach(TreeNode node in m_productsTreeView.Nodes)
            {
                if (node.Text == TProductDetails.ItemTypes.Source.ToString())
                {
                    sourceNode = node;
                    break;
                }
            }

            // if sourceNode is null create one.
            if (sourceNode == null)
            {
                sourceNode = new TreeNode();
                sourceNode.Text = TProductDetails.ItemTypes.Source.ToString();
                sourceNode.Tag = new TagInfo(TProductDetails.ItemTypes.Source);
                m_productsTreeView.Nodes.Add(sourceNode);
            }

            sourceNode.Expand();

            newNode = new TreeNode();
            newNode.Text = sourceType;
            newNode.Tag = new TagInfo();

            sourceNode.Nodes.Add(newNode);

            SetEditorSourceTypes();

            // The rename is finished in AfterLabelEdit through the SourceType branch, which calls
            // RenameSourceType with the placeholder text as the old type.
            newNode.BeginEdit();
        }

        void m_treeContextMenuRename_Click(object sender, EventArgs e)
        {
            if (m_productsTreeView.SelectedNode != null)
                m_productsTreeView.SelectedNode.BeginEdit();
        }

        void m_treeContextMenuCopy_Click(object sender, EventArgs e)
        {
            // Copying is left entirely to the editor control, which acts on its currently loaded
            // product.
            m_editorControl.MakeUnique();
        }

        private void m_treeContextMenu_Popup(object sender, EventArgs e)
        {
            // Selects the node under the mouse first, so a right-click targets it; this goes
            // through BeforeSelect, so a Cancel there keeps the old node. Clicking empty space
            // gives a null node and clears the selection.
            m_productsTreeView.SelectedNode = m_productsTreeView.GetNodeAt(m_productsTreeView.PointToClient(Control.MousePosition));

            // The menu is rebuilt on every popup to fit the current node.
            m_treeContextMenu.MenuItems.Clear();

            if (m_productsTreeView.SelectedNode != null && ((TagInfo)m_productsTreeView.SelectedNode.Tag).Type == TagInfo.TagType.SourceType)
            {
                m_treeContextMenu.MenuItems.Add("&Rename source type", new EventHandler(this.m_treeContextMenuRename_Click));
                m_treeContextMenu.MenuItems.Add("-");
            }
            else
            {
                // Product commands depend on the editor holding a product, not on the clicked
                // node's type.
                if (m_editorControl.ProductDetails != null)
                {
                    m_treeContextMenu.MenuItems.Add("&Delete product", new EventHandler(this.m_treeContextMenuDelete_Click));
                    m_treeContextMenu.MenuItems.Add("&Rename product", new EventHandler(this.m_treeContextMenuRename_Click));
                    m_treeContextMenu.MenuItems.Add("Create &copy of product", new EventHandler(this.m_treeContextMenuCopy_Click));
                    m_treeContextMenu.MenuItems.Add("-");
                }
            }
            m_treeContextMenu.MenuItems.Add("&Add new product", new EventHandler(this.m_treeContextMenuAdd_Click));
            m_treeContextMenu.MenuItems.Add("Add &source type", new EventHandler(this.m_treeContextMenuSource_Click));
        }

        /// <summary>
        /// Moves every source of oldType to newType. Sources are collected into a separate list
        /// first, because the factory's table is changed during the loops below and a Hashtable
        /// enumerator fails once its table changes. All sources are removed before any is re-added
        /// under the updated type. Each re-added source is then pushed to the controllers using its
        /// model.
        /// </summary>
        void RenameSourceType(string oldType, string newType)
        {
            ArrayList sourcesToRename = new ArrayList();
            ArrayList affectedControllers;

            foreach (TSourceDetails source in TSourceFactory.Instance.GetSourcesOfType(oldType).Values)
            {
                source.SourceType = newType;
                sourcesToRename.Add(source);
            }

            foreach (TSourceDetails source in sourcesToRename)
            {
                TSourceFactory.Instance.RemoveSource(source.SourceModel);
            }

            ArrayList myArrayList;
            foreach (TSourceDetails source in sourcesToRename)
            {
                // Each source gets a fresh copy of its modes list to pass to
                // ApplySourceChangesToControllers.
                myArrayList = new ArrayList();
                TSourceFactory.Instance.AddSource(source);
                affectedControllers = TControllerPortPair.FindControllersContainingSource(source.SourceModel);
                foreach (string mode in source.ModesList)
                {
                    myArrayList.Add(mode);
                }
                TControllerPortPair.ApplySourceChangesToControllers(affectedControllers, source, myArrayList);
            }
            // Runs after the node text was changed in AfterLabelEdit, so the editor receives the
            // new name.
            SetEditorSourceTypes();
        }

        private void m_productsTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Label is null when the user leaves the text unchanged, so null and empty labels both
            // cancel the edit.
            if (e.CancelEdit == false)
            {
                if (e.Label != "" && e.Label != null)
                {
                    switch (((TagInfo)e.Node.Tag).Type)
                    {
                        case TagInfo.TagType.NonSourceProduct:
                        case TagInfo.TagType.SourceProduct:
                            // Product renames go through the editor, and the edit is cancelled so
                            // the tree keeps its old text here.
                            m_editorControl.ChangeName(e.Label);
                            e.CancelEdit = true;
                            break;
                        case TagInfo.TagType.SourceType:
                            string oldType = e.Node.Text;
                            // The node text is set before RenameSourceType because that method
                            // rebuilds the editor's list from node labels. For example, renaming
                            // the placeholder to a new name first relabels the node, then moves
                            // sources and refreshes the list.
                            e.Node.Text = e.Label;
                            RenameSourceType(oldType, e.Label);
                            break;
                        default:
                            e.CancelEdit = true;
                            break;
                    }
                    
                }
                else
                    e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Only product and source-type nodes can be renamed; item-type roots and any other tag
        /// types cancel the edit.
        /// </summary>
        private void m_productsTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            switch (((TagInfo)e.Node.Tag).Type)
            {
                case TagInfo.TagType.NonSourceProduct:
                case TagInfo.TagType.SourceProduct:
                case TagInfo.TagType.SourceType:
                    // allow any of these node types to be edited
                    break;
                default:
                    e.CancelEdit = true;
                    break;
            }
        }

		#endregion

        /// <summary>
        /// Payload carried by each tree node. Each constructor fills one field and sets Type, so
        /// only the field matching Type is meaningful; a source-type node carries no payload and is
        /// identified by its label.
        /// </summary>
        class TagInfo
        {
            public TSourceDetails SourceDetails;
            public TProductDetails ProductDetails;
            public TProductDetails.ItemTypes ItemType;
            public TagType Type;

            public TagInfo(TSourceDetails sourceDetails)
            {
                SourceDetails = sourceDetails;
                Type = TagType.SourceProduct;
            }

            public TagInfo(TProductDetails productDetails)
            {
                ProductDetails = productDetails;
                Type = TagType.NonSourceProduct;
            }

            public TagInfo(TProductDetails.ItemTypes itemType)
            {
                ItemType = itemType;
                Type = TagType.ItemType;
            }

            public TagInfo()
            {
                Type = TagType.SourceType;
            }

            public enum TagType
            {
                NonSourceProduct = 1,
                SourceProduct,
                SourceType,
                ItemType
            }
        }
	}
}
