/*
 * Wizard page that collects a product type, an optional sub-type and a model name, and hands them
 * on as its result. Initialise loads the type list from an XML file and fills the type combo; the
 * change handlers copy each control's value into fields as the user edits. ProcessData checks
 * those fields and, if they pass, unlocks the page and stores the three values. In edit mode, the
 * values passed to the constructor are shown with both combos disabled, so only the model name can
 * change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.InformationExchange;



namespace Peldevio.Ixtavo.Extensions
{
	public sealed class TModelSelectionPage : TPeldevioWizardPageBase
	{
		private System.Windows.Forms.Label m_productTypeLabel;
		private System.Windows.Forms.Label m_productModelLabel;
		private System.Windows.Forms.ComboBox m_productTypeCombo;
		private System.Windows.Forms.TextBox m_productModelTextBox;
		private TSourceTypes m_srcTypes;
		/// <summary>
		/// True only when built through the four-argument constructor; DisplayProductInfo then
		/// preselects the given values.
		/// </summary>
		private bool m_editMode;
		private string m_productPath;
		private string m_productModel;
		private string m_productType;
		private System.Windows.Forms.Label m_productSubTypeLabel;
		private System.Windows.Forms.ComboBox m_productSubTypeCombo;
		private string m_productSubType;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//----------------------------------------------------------------------------------------------
		public TModelSelectionPage(IPeldevioWizardForm parentForm)
			: base(parentForm)
		{
			m_editMode = false;
			PreInitialise(null, null, null);
		} 

		//----------------------------------------------------------------------------------------------
		public TModelSelectionPage(IPeldevioWizardForm parentForm, string productType, 
			string productSubType, string productModel)
			: base(parentForm)
		{
			m_editMode = true;
			PreInitialise(productType, productSubType, productModel);
		} 
  
		//----------------------------------------------------------------------------------------------
		private void PreInitialise(string productType, string productSubType, string productModel)
		{
			InitializeComponent();

			// The type list is read from SourceTypes.xml in the folder stored under the registry
			// key "wizardcodebase".
			m_productPath = (string) TPeldevioInfoRegistry.Instance.GetItem("wizardcodebase") + "\\SourceTypes.xml";
			m_productType = productType;
			m_productSubType = productSubType;
			m_productModel = productModel;

			// The page stays locked until ProcessData succeeds, and missing data is not allowed to
			// pass.
			m_pageLocked = true;
			m_pageName = "Product Type and Model";
			m_purpose = "Select a type and enter a model name";
			m_processOnNext = true;
			m_allowContinueOnMissingData = false;
		}

		//----------------------------------------------------------------------------------------------
		public override void SetInitialFocus()		
		{
			m_productModelTextBox.Focus();
		}
		
		//----------------------------------------------------------------------------------------------
		public override void Initialise()
		{
			try
			{
				LoadProductTypes();
				// The combo is cleared before DisplayProductInfo refills it, so calling Initialise
				// more than once does not duplicate the types.
				m_productTypeCombo.Items.Clear();	
				DisplayProductInfo();
				m_initialised = true;
			}
			catch (Exception ex)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(ex, PageName);
			}
		}
		
		//----------------------------------------------------------------------------------------------
		public override string GetHelpString()
		{
			return "No help available yet";
		}

		//----------------------------------------------------------------------------------------------
		public override bool ProcessData()
		{
			// Checks run in the order type, sub-type, model, and stop at the first failure with a
			// warning box.
			if (m_productType == null || m_productType.Length == 0) 
			{ 
				MessageBox.Show(this, "A product type needs to be selected", "Product Type Name", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// A sub-type is only required for "Amplifier/Misc. Audio", compared
			// case-insensitively.
			if (string.Compare(m_productType, "Amplifier/Misc. Audio", true) == 0)
			{
				if (m_productSubType == null || m_productSubType.Length == 0) 
				{ 
					MessageBox.Show(this, "A product sub-type needs to be entered", "Product Sub-Type", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			if (m_productModel == null || m_productModel.Length == 0) 
			{ 
				MessageBox.Show(this, "A product model needs to be entered", "Product Model Name", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			m_pageLocked = false;
			// The sub-type in this array may be null or empty when the type needs none.
			m_completionObject = new string [] {m_productType, m_productSubType, m_productModel};
			return true;
		} 

		//----------------------------------------------------------------------------------------------
		private void LoadProductTypes()
		{
			try
			{
				m_srcTypes = (TSourceTypes) TDocumentBaseXmlManager.Load(m_productPath, typeof(TSourceTypes));
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Loading Product Types", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				// After showing the message, the exception is thrown again so Initialise reports
				// it as a fatal page error.
				throw ex;
			}
		}

		//----------------------------------------------------------------------------------------------
		private void DisplayProductInfo()
		{
			foreach (string productType in m_srcTypes.TypeList)
			{
				m_productTypeCombo.Items.Add(productType);
			}
			
			if (m_editMode)
			{
				if (m_productTypeCombo.Items.Contains(m_productType))
				{
					// Setting SelectedItem raises the type combo's SelectedIndexChanged handler.
					// For a type other than "Amplifier/Misc. Audio", that handler sets
					// m_productSubType to null, so the sub-type check below is skipped.
					m_productTypeCombo.SelectedItem = m_productType;
				}

				if (m_productSubType != null)
				{
					// The sub-type is only selected if it is one of the designer's fixed items:
					// DAT, Tape or MiniDisc.
					if (m_productSubTypeCombo.Items.Contains(m_productSubType))
					{
						m_productSubTypeCombo.SelectedItem = m_productSubType;
					}
				}

				m_productModelTextBox.Text = m_productModel;
				// Both combos are disabled after the handlers have run, so edit mode always ends
				// with them locked.
				m_productTypeCombo.Enabled = false;
				m_productSubTypeCombo.Enabled = false;
			}
		}


		//----------------------------------------------------------------------------------------------
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		//----------------------------------------------------------------------------------------------
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_productTypeLabel = new System.Windows.Forms.Label();
			this.m_productModelLabel = new System.Windows.Forms.Label();
			this.m_productTypeCombo = new System.Windows.Forms.ComboBox();
			this.m_productModelTextBox = new System.Windows.Forms.TextBox();
			this.m_productSubTypeLabel = new System.Windows.Forms.Label();
			this.m_productSubTypeCombo = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// m_productTypeLabel
			// 
			this.m_productTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_productTypeLabel.Location = new System.Drawing.Point(8, 56);
			this.m_productTypeLabel.Name = "m_productTypeLabel";
			this.m_productTypeLabel.Size = new System.Drawing.Size(216, 23);
			this.m_productTypeLabel.TabIndex = 0;
			this.m_productTypeLabel.Text = "Select Product Type :";
			this.m_productTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_productModelLabel
			// 
			this.m_productModelLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_productModelLabel.Location = new System.Drawing.Point(8, 137);
			this.m_productModelLabel.Name = "m_productModelLabel";
			this.m_productModelLabel.Size = new System.Drawing.Size(216, 23);
			this.m_productModelLabel.TabIndex = 1;
			this.m_productModelLabel.Text = "Enter Product Model Name :";
			this.m_productModelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_productTypeCombo
			// 
			this.m_productTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_productTypeCombo.Location = new System.Drawing.Point(240, 56);
			this.m_productTypeCombo.Name = "m_productTypeCombo";
			this.m_productTypeCombo.Size = new System.Drawing.Size(152, 21);
			this.m_productTypeCombo.TabIndex = 1;
			this.m_productTypeCombo.SelectedIndexChanged += new System.EventHandler(this.m_productTypeCombo_SelectedIndexChanged);
			// 
			// m_productModelTextBox
			// 
			this.m_productModelTextBox.Location = new System.Drawing.Point(240, 137);
			this.m_productModelTextBox.Name = "m_productModelTextBox";
			this.m_productModelTextBox.Size = new System.Drawing.Size(152, 20);
			this.m_productModelTextBox.TabIndex = 3;
			this.m_productModelTextBox.Text = "";
			this.m_productModelTextBox.TextChanged += new System.EventHandler(this.m_productModelTextBox_TextChanged);
			// 
			// m_productSubTypeLabel
			// 
			this.m_productSubTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_productSubTypeLabel.Location = new System.Drawing.Point(8, 88);
			this.m_productSubTypeLabel.Name = "m_productSubTypeLabel";
			this.m_productSubTypeLabel.Size = new System.Drawing.Size(216, 23);
			this.m_productSubTypeLabel.TabIndex = 4;
			this.m_productSubTypeLabel.Text = "Select Product Sub-type :";
			this.m_productSubTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_productSubTypeCombo
			// 
			this.m_productSubTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_productSubTypeCombo.Enabled = false;
			this.m_productSubTypeCombo.Items.AddRange(new object[] {
																	   "DAT",
																	   "Tape",
																	   "MiniDisc"});
			this.m_productSubTypeCombo.Location = new System.Drawing.Point(240, 89);
			this.m_productSubTypeCombo.Name = "m_productSubTypeCombo";
			this.m_productSubTypeCombo.Size = new System.Drawing.Size(152, 21);
			this.m_productSubTypeCombo.TabIndex = 2;
			this.m_productSubTypeCombo.SelectedIndexChanged += new System.EventHandler(this.m_productSubTypeCombo_SelectedIndexChanged);
			// 
			// TModelSelectionPage
			// 
			this.Controls.Add(this.m_productSubTypeCombo);
			this.Controls.Add(this.m_productSubTypeLabel);
			this.Controls.Add(this.m_productModelTextBox);
			this.Controls.Add(this.m_productTypeCombo);
			this.Controls.Add(this.m_productModelLabel);
			this.Controls.Add(this.m_productTypeLabel);
			this.Name = "TModelSelectionPage";
			this.Size = new System.Drawing.Size(432, 232);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_productTypeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_productType = (string) m_productTypeCombo.SelectedItem;
			// Choosing the amplifier type enables the sub-type combo. Any other type disables it
			// and clears both its selection and the stored sub-type.
			if (string.Compare (m_productType, "Amplifier/Misc. Audio", true) == 0)
			{
				m_productSubTypeCombo.Enabled = true;
				m_productSubTypeCombo.Focus();
			}
			else
			{
				m_productSubTypeCombo.Enabled = false;
				m_productSubType = null;
				m_productSubTypeCombo.SelectedIndex = -1;
				m_productModelTextBox.Focus();
			}
		}

		private void m_productModelTextBox_TextChanged(object sender, System.EventArgs e)
		{
			m_productModel = m_productModelTextBox.Text;
		}

		private void m_productSubTypeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Uses the combo's Text, so when the selection is cleared to index -1 the stored
			// sub-type becomes the combo's empty text.
			m_productSubType = m_productSubTypeCombo.Text;
		}
	}
}
