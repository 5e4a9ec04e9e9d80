/*
 * Lets the user attach, replace or remove the source on a controller port. The constructor clones
 * the port's current source, so every edit goes to a working copy in m_source. The tree lists
 * source models filtered by the controller's main and local permissions, and selecting a new model
 * builds a fresh working source. Name, default and mode edits are written into that copy, and only
 * the OK click assigns it to the port, or null when no source is attached. The enable helpers
 * recompute which panels and the OK button are usable after each change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.FormsAndControls;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Form that enables a <see cref="TSourceDevice"/> to be created and attached to the supplied <see cref="TControllerPort"/>.
	/// Extends <see cref="TDynamicControlsForm"/>.
	/// </summary>
	public sealed class TControllerPortSourceForm : Peldevio.ApplicationBlocks.FormsAndControls.TDynamicControlsForm
	{
		#region Controls and Fields
		private TControllerPort m_port;
		private TSourceDevice   m_source;
		private bool            m_allowedInMain;
		private bool            m_allowedInLocal;
		private System.Windows.Forms.CheckBox m_sourceAttachedCheckBox;
		private System.Windows.Forms.TreeView m_sourceTreeView;
		private System.Windows.Forms.GroupBox m_sourceGroupBox;
		private System.Windows.Forms.Button m_cancelBtn;
		private System.Windows.Forms.Button m_OkBtn;
		private System.Windows.Forms.TextBox m_sourceNameTextBox;
		private System.Windows.Forms.GroupBox m_defaultControlsGroup;
		private System.Windows.Forms.RadioButton m_lastUsedRadioBtn;
		private System.Windows.Forms.RadioButton m_mostUsedRadioBtn;
		private System.Windows.Forms.GroupBox m_controlsGroup;
		private System.Windows.Forms.Label m_sourceNameLabel;
		private System.Windows.Forms.GroupBox m_configurationGroupBox;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new instance of <see cref="TControllerPortSourceForm"/> that will configure the <see cref="TSourceDevice"/>
		/// attached to the supplied <see cref="TControllerPort"/>.
		/// </summary>
		/// <param name="port">The <see cref="TControllerPort"/> whose attached source is to be configured.</param>
		/// <param name="allowedInMain">True if <see cref="TSourceDevice"/> is allowed to be used in main room.</param>
		/// <param name="allowedInLocal">True is <see cref="TSourceDevice"/> is allowed to be used in local room.</param>
		public TControllerPortSourceForm(TControllerPort port, bool allowedInMain, bool allowedInLocal) :
			base(TDynamicControlsForm.LayoutType.MultiColumn)
		{
			InitializeComponent();

			// The Controls group box's display rectangle and anchor go into the base form's layout
			// settings here, before PopulateConfiguration adds any mode check boxes through
			// AddControl.
			Rectangle drawingArea = new Rectangle(m_controlsGroup.DisplayRectangle.Left,m_controlsGroup.DisplayRectangle.Top, m_controlsGroup.DisplayRectangle.Width,m_controlsGroup.DisplayRectangle.Height);
			AttachControl = m_controlsGroup;
			ControlDrawArea = drawingArea;
			ControlDrawAreaAnchor = m_controlsGroup.Anchor;

			m_port = port;
			m_allowedInLocal = allowedInLocal;
			m_allowedInMain  = allowedInMain;

			if (port.Source != null)
			{ 
				// The details are cloned, so Cancel leaves the port's own source untouched.
				m_source = TSourceFactory.Instance.CreateSource(port.Source.SourceDetails.Clone(), port.Source.ProductDetails);
			}
			else
			{
				m_source = null;
			}

			PopulateSourceList();
			PopulateConfiguration();
			
			if (m_source == null)
			{
				m_sourceAttachedCheckBox.Checked = false;
			}
			else
			{
				// Changing Checked from its default false raises
				// m_sourceAttachedCheckBox_CheckedChanged, which repopulates the configuration
				// from the existing working source.
				m_sourceAttachedCheckBox.Checked = true;
			}
			
			EnableSourceList();
			EnableConfiguration();
			EnableOKButton();
		}
		#endregion
		
		#region Disposer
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
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_sourceAttachedCheckBox = new System.Windows.Forms.CheckBox();
			this.m_sourceTreeView = new System.Windows.Forms.TreeView();
			this.m_sourceGroupBox = new System.Windows.Forms.GroupBox();
			this.m_cancelBtn = new System.Windows.Forms.Button();
			this.m_OkBtn = new System.Windows.Forms.Button();
			this.m_sourceNameTextBox = new System.Windows.Forms.TextBox();
			this.m_defaultControlsGroup = new System.Windows.Forms.GroupBox();
			this.m_lastUsedRadioBtn = new System.Windows.Forms.RadioButton();
			this.m_mostUsedRadioBtn = new System.Windows.Forms.RadioButton();
			this.m_controlsGroup = new System.Windows.Forms.GroupBox();
			this.m_sourceNameLabel = new System.Windows.Forms.Label();
			this.m_configurationGroupBox = new System.Windows.Forms.GroupBox();
			this.m_sourceGroupBox.SuspendLayout();
			this.m_defaultControlsGroup.SuspendLayout();
			this.m_configurationGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_sourceAttachedCheckBox
			// 
			this.m_sourceAttachedCheckBox.Location = new System.Drawing.Point(8, 8);
			this.m_sourceAttachedCheckBox.Name = "m_sourceAttachedCheckBox";
			this.m_sourceAttachedCheckBox.Size = new System.Drawing.Size(200, 24);
			this.m_sourceAttachedCheckBox.TabIndex = 0;
			this.m_sourceAttachedCheckBox.Text = "Source attached to port by default";
			this.m_sourceAttachedCheckBox.CheckedChanged += new System.EventHandler(this.m_sourceAttachedCheckBox_CheckedChanged);
			// 
			// m_sourceTreeView
			// 
			this.m_sourceTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_sourceTreeView.HideSelection = false;
			this.m_sourceTreeView.ImageIndex = -1;
			this.m_sourceTreeView.Location = new System.Drawing.Point(16, 24);
			this.m_sourceTreeView.Name = "m_sourceTreeView";
			this.m_sourceTreeView.SelectedImageIndex = -1;
			this.m_sourceTreeView.Size = new System.Drawing.Size(168, 360);
			this.m_sourceTreeView.TabIndex = 1;
			this.m_sourceTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_sourceTreeView_AfterSelect);
			// 
			// m_sourceGroupBox
			// 
			this.m_sourceGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_sourceGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
			                                                                           	this.m_sourceTreeView});
			this.m_sourceGroupBox.Location = new System.Drawing.Point(16, 48);
			this.m_sourceGroupBox.Name = "m_sourceGroupBox";
			this.m_sourceGroupBox.Size = new System.Drawing.Size(200, 400);
			this.m_sourceGroupBox.TabIndex = 3;
			this.m_sourceGroupBox.TabStop = false;
			this.m_sourceGroupBox.Text = "Source Type";
			// 
			// m_cancelBtn
			// 
			this.m_cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelBtn.Location = new System.Drawing.Point(448, 464);
			this.m_cancelBtn.Name = "m_cancelBtn";
			this.m_cancelBtn.Size = new System.Drawing.Size(64, 23);
			this.m_cancelBtn.TabIndex = 15;
			this.m_cancelBtn.Text = "Cancel";
			// 
			// m_OkBtn
			// 
			this.m_OkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OkBtn.Location = new System.Drawing.Point(376, 464);
			this.m_OkBtn.Name = "m_OkBtn";
			this.m_OkBtn.Size = new System.Drawing.Size(64, 23);
			this.m_OkBtn.TabIndex = 14;
			this.m_OkBtn.Text = "OK";
			this.m_OkBtn.Click += new System.EventHandler(this.m_OkBtn_Click);
			// 
			// m_sourceNameTextBox
			// 
			this.m_sourceNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sourceNameTextBox.Location = new System.Drawing.Point(96, 16);
			this.m_sourceNameTextBox.Name = "m_sourceNameTextBox";
			this.m_sourceNameTextBox.Size = new System.Drawing.Size(176, 20);
			this.m_sourceNameTextBox.TabIndex = 13;
			this.m_sourceNameTextBox.Text = "";
			this.m_sourceNameTextBox.TextChanged += new System.EventHandler(this.m_sourceNameTextBox_TextChanged);
			// 
			// m_defaultControlsGroup
			// 
			this.m_defaultControlsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_defaultControlsGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
			                                                                                 	this.m_lastUsedRadioBtn,
			                                                                                 	this.m_mostUsedRadioBtn});
			this.m_defaultControlsGroup.Location = new System.Drawing.Point(16, 312);
			this.m_defaultControlsGroup.Name = "m_defaultControlsGroup";
			this.m_defaultControlsGroup.Size = new System.Drawing.Size(256, 72);
			this.m_defaultControlsGroup.TabIndex = 11;
			this.m_defaultControlsGroup.TabStop = false;
			this.m_defaultControlsGroup.Text = "Default Controls";
			// 
			// m_lastUsedRadioBtn
			// 
			this.m_lastUsedRadioBtn.Location = new System.Drawing.Point(108, 24);
			this.m_lastUsedRadioBtn.Name = "m_lastUsedRadioBtn";
			this.m_lastUsedRadioBtn.Size = new System.Drawing.Size(80, 24);
			this.m_lastUsedRadioBtn.TabIndex = 1;
			this.m_lastUsedRadioBtn.Text = "Last Used";
			this.m_lastUsedRadioBtn.CheckedChanged += new System.EventHandler(this.m_lastUsedRadioBtn_CheckedChanged);
			// 
			// m_mostUsedRadioBtn
			// 
			this.m_mostUsedRadioBtn.Location = new System.Drawing.Point(12, 24);
			this.m_mostUsedRadioBtn.Name = "m_mostUsedRadioBtn";
			this.m_mostUsedRadioBtn.Size = new System.Drawing.Size(80, 24);
			this.m_mostUsedRadioBtn.TabIndex = 0;
			this.m_mostUsedRadioBtn.Text = "Most Used";
			this.m_mostUsedRadioBtn.CheckedChanged += new System.EventHandler(this.m_mostUsedRadioBtn_CheckedChanged);
			// 
			// m_controlsGroup
			// 
			this.m_controlsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_controlsGroup.Location = new System.Drawing.Point(16, 48);
			this.m_controlsGroup.Name = "m_controlsGroup";
			this.m_controlsGroup.Size = new System.Drawing.Size(256, 248);
			this.m_controlsGroup.TabIndex = 10;
			this.m_controlsGroup.TabStop = false;
			this.m_controlsGroup.Text = "Controls";
			// 
			// m_sourceNameLabel
			// 
			this.m_sourceNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_sourceNameLabel.Location = new System.Drawing.Point(16, 16);
			this.m_sourceNameLabel.Name = "m_sourceNameLabel";
			this.m_sourceNameLabel.Size = new System.Drawing.Size(80, 23);
			this.m_sourceNameLabel.TabIndex = 9;
			this.m_sourceNameLabel.Text = "Source Name:";
			this.m_sourceNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_configurationGroupBox
			// 
			this.m_configurationGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_configurationGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
			                                                                                  	this.m_sourceNameTextBox,
			                                                                                  	this.m_defaultControlsGroup,
			                                                                                  	this.m_controlsGroup,
			                                                                                  	this.m_sourceNameLabel});
			this.m_configurationGroupBox.Location = new System.Drawing.Point(224, 48);
			this.m_configurationGroupBox.Name = "m_configurationGroupBox";
			this.m_configurationGroupBox.Size = new System.Drawing.Size(288, 400);
			this.m_configurationGroupBox.TabIndex = 16;
			this.m_configurationGroupBox.TabStop = false;
			this.m_configurationGroupBox.Text = "Configuration";
			// 
			// TControllerPortSourceForm
			// 
			this.AcceptButton = this.m_OkBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_cancelBtn;
			this.ClientSize = new System.Drawing.Size(528, 501);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
			                                                          	this.m_cancelBtn,
			                                                          	this.m_OkBtn,
			                                                          	this.m_sourceAttachedCheckBox,
			                                                          	this.m_sourceGroupBox,
			                                                          	this.m_configurationGroupBox});
			this.Name = "TControllerPortSourceForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configure Attached Source";
			this.m_sourceGroupBox.ResumeLayout(false);
			this.m_defaultControlsGroup.ResumeLayout(false);
			this.m_configurationGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Private Methods
		private void CreateSourceModeControls()
		{
			// Old mode check boxes are cleared first, so with no source the Controls panel ends up
			// empty.
			ClearControls();
			if (m_source != null)
			{
				TSourceFactory factory      = TSourceFactory.Instance;
				
				for (int count = 0; count < m_source.SourceDetails.ModesList.Count; count++)
				{
					CheckBox modeCheckBox = new CheckBox();
					modeCheckBox.Text = m_source.SourceDetails.ModesList[count];
					// Each check box's text is the mode name, which Control_Click later passes
					// back to SetModeOn or SetModeOff.
					modeCheckBox.Checked = m_source.SourceDetails.GetModeSetting(modeCheckBox.Text);
					modeCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
					modeCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
					modeCheckBox.Height += 2;
               
					AddControl(modeCheckBox);
				}
			}
		}
	
		protected override void Control_Click(object sender, EventArgs e)
		{
			// The sender's text is the mode name; its new Checked state switches that mode on or
			// off in the working copy only.
			CheckBox checkBox = (CheckBox)sender;
			if (checkBox.Checked)
			{
				m_source.SourceDetails.SetModeOn(checkBox.Text);
			}
			else
			{
				m_source.SourceDetails.SetModeOff(checkBox.Text);
			}
		}
		
		private void PopulateConfiguration()
		{
			if (m_source != null)
			{
				m_sourceNameTextBox.Text = m_source.SourceDetails.SourceName;
				m_mostUsedRadioBtn.Checked = m_source.SourceDetails.IsMostUsedDefault;
				m_lastUsedRadioBtn.Checked = m_source.SourceDetails.IsLastUsedDefault;
				CreateSourceModeControls();
			}
			else
			{
				// With no working source the fields are blanked; clearing both radio buttons keeps
				// OK disabled while the attach box is checked.
				m_sourceNameTextBox.Text = "";
				m_mostUsedRadioBtn.Checked = false;
				m_lastUsedRadioBtn.Checked = false;
				CreateSourceModeControls();
			}
		}

		private void PopulateSourceList()
		{
			m_sourceTreeView.SelectedNode = null;
			m_sourceTreeView.Nodes.Clear();
			ArrayList types = TSourceFactory.Instance.GetSourceTypes(true);
			
			foreach (string type in types)
			{
				TreeNode typeNode = new TreeNode(type);
				// Type nodes carry a null Tag, which EnableConfiguration and the AfterSelect
				// handler use to tell a type heading from a model.
				typeNode.Tag = null;

				// Add node for each possible source
				m_sourceTreeView.Nodes.Add(typeNode);
				Hashtable sourcesOfType = TSourceFactory.Instance.GetSourcesOfType(type);

				foreach (TSourceDetails details in sourcesOfType.Values)
				{
					bool show = true;

					// A model is hidden when the controller allows a room the source does not. For
					// example, with allowedInMain true and a source whose IsAllowedInMain is
					// false, it is skipped even if local use matches.
					if (m_allowedInLocal && !details.IsAllowedInLocal)
					{
						show = false;
					}

					if (m_allowedInMain && !details.IsAllowedInMain)
					{
						show = false;
					}

					if (show)
					{
						TreeNode modelNode = new TreeNode(details.SourceModel);
						modelNode.Tag = (object)details;
						typeNode.Nodes.Add(modelNode);
				    	// If this model's the same as the existing one, select it
						if ((m_source != null) && (m_source.SourceDetails.SourceModel == details.SourceModel))
						{
							m_sourceTreeView.SelectedNode = modelNode;
						}
					}
				}
			}

			m_sourceTreeView.ExpandAll();
		}

		private void EnableSourceList()
		{
			m_sourceGroupBox.Enabled = m_sourceAttachedCheckBox.Checked;
		}

		private void EnableConfiguration()
		{
			// Only enable Configuration panel if Tree View is enabled AND some type is chosen
			bool enabled = m_sourceAttachedCheckBox.Checked;
			// Example: the attach box is checked but the selected node is a type heading with a
			// null Tag, so the panel stays disabled until a model is picked.
			if (enabled)
			{
				enabled = false;
				if ((m_sourceTreeView.SelectedNode != null) && (m_sourceTreeView.SelectedNode.Tag != null))
				{
					enabled = true;
				}
			}
			m_configurationGroupBox.Enabled = enabled;
		}
		#endregion

		#region Events
		private void m_OkBtn_Click(object sender, System.EventArgs e)
		{
			if (m_source != null)
			{
				m_source.SourceDetails.IsEmbedded = true;
			}
			// When the attach box is unchecked, m_source is null here, so OK detaches any source
			// from the port; the button's DialogResult then closes the form with OK.
			m_port.Source = m_source;
		}

		private void m_sourceAttachedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableSourceList();

			if (! m_sourceAttachedCheckBox.Checked)
			{
				// Unchecking discards the working source and its edits; checking again starts
				// over from the model selected in the tree.
				m_source = null;
			}
			else if ((m_source == null) && (m_sourceTreeView.SelectedNode != null))
			{
				// Re-running the select handler rebuilds a working source from the still-selected
				// model; it reads only SelectedNode, so the null event args are not used.
				m_sourceTreeView_AfterSelect(m_sourceTreeView, null);
			}
			
			// The configuration is repopulated before the enable checks so they see the new name
			// and default settings.
			PopulateConfiguration();
			EnableConfiguration();
			EnableOKButton();
		}

		private void m_mostUsedRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_source != null)
			{
				// Changes go into the working copy only; with no source attached, the radio state
				// is shown but not stored.
				m_source.SourceDetails.IsMostUsedDefault = m_mostUsedRadioBtn.Checked;
			}
			EnableOKButton();
		}

		private void m_lastUsedRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_source != null)
			{
				m_source.SourceDetails.IsLastUsedDefault = m_lastUsedRadioBtn.Checked;
			}
			EnableOKButton();
		}

		private void m_sourceNameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if (m_source != null)
			{
				m_source.SourceDetails.SourceName = m_sourceNameTextBox.Text;
			}
			EnableOKButton();
		}

		private void m_sourceTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			TSourceDetails details = (TSourceDetails)m_sourceTreeView.SelectedNode.Tag;
			if (details != null)
			{
				if (m_source != null)
				{
					// Choosing the model already being edited keeps the current working source and
					// its edits; a different model starts over from a clone of the catalog
					// details.
					if (m_source.SourceDetails.SourceModel != details.SourceModel)
					{
						ArrayList matchingProducts = TProducts.Instance.GetProductsNamed(details.SourceModel);
						TProductDetails productDetails = null;
						// Takes the first product named like the model whose ItemType is Source;
						// if none matches, productDetails stays null and is passed to CreateSource
						// as is.
						foreach (TProductDetails pDetails in matchingProducts)
						{
							if (pDetails.ItemType == TProductDetails.ItemTypes.Source)
							{
								productDetails = pDetails;
								break;
							}
						}
						m_source = TSourceFactory.Instance.CreateSource(details.Clone(), productDetails);
						PopulateConfiguration();
					}
				}
				else
				{
					ArrayList matchingProducts = TProducts.Instance.GetProductsNamed(details.SourceModel);
					TProductDetails productDetails = null;
					foreach (TProductDetails pDetails in matchingProducts)
					{
						if (pDetails.ItemType == TProductDetails.ItemTypes.Source)
						{
							productDetails = pDetails;
							break;
						}
					}
					m_source = TSourceFactory.Instance.CreateSource(details.Clone(), productDetails);
					PopulateConfiguration();
				}
				EnableConfiguration();
				EnableOKButton();
			}
		}
		#endregion
	
		#region Private Methods
		private void EnableOKButton()
		{
			// OK is always enabled when no source is attached, since that choice only detaches.
			// Example: attached, with name "Tuner" but neither default radio checked, gives
			// disabled; checking Most Used enables it.
			bool enabled = true;

			if (m_sourceAttachedCheckBox.Checked)
			{
				if (m_sourceNameTextBox.Text == "")
				{
					enabled = false;
				}

				if (!m_mostUsedRadioBtn.Checked && !m_lastUsedRadioBtn.Checked)
				{
					enabled = false;
				}
			}

			m_OkBtn.Enabled = enabled;
		}
		#endregion
	}
}
