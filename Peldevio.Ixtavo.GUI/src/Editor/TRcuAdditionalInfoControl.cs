/*
 * Edits the RCU-specific part of a product's details in a WinForms panel. The constructor fetches
 * the product's existing RCU details from the factory or starts from a blank set, then copies
 * their values into the check boxes and read-only text boxes. Each event handler writes the user's
 * choice back into that working object and sets Modified. ApplyChanges then swaps the working
 * object into the product registry. The preview dialog shares m_control and m_editOKButton with
 * its own event handlers, and both fields are set only while that dialog is open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;

namespace Peldevio.Ixtavo.Editor
{
	public class TRcuAdditionalInfoControl : TAdditionalInfoControl
	{

		/// <summary>
		/// Set only while ShowPropertiesControl's dialog is open, so
		/// PropertiesControl_SettingsValidChanged can enable or disable the dialog's OK button;
		/// null otherwise.
		/// </summary>
		private Button m_editOKButton = null;
		private System.Windows.Forms.Button m_advancedPropertiesControlButton;
		private System.Windows.Forms.TextBox m_advancedPropertiesControlTextBox;
		private System.Windows.Forms.CheckBox m_advancedPropertiesCheckBox;
		private System.Windows.Forms.GroupBox m_advancedPropertiesGroupBox;
		private System.Windows.Forms.Button m_editButton;
		private System.Windows.Forms.Button m_previewButton;
		private System.Windows.Forms.Label m_uploaderLabel;
		private System.Windows.Forms.Button m_uploaderButton;
		private System.Windows.Forms.TextBox m_uploaderTextBox;
		private System.Windows.Forms.CheckBox m_uploadCheckBox;

		/// <summary>
		/// The control shown by the open preview dialog, used by PropertiesControl_Closing to
		/// commit changes; cleared when the dialog returns.
		/// </summary>
		private PropertiesControls.TPropertiesControl m_control = null;
		/// <summary>
		/// Working RCU details that every handler edits and ApplyChanges registers.
		/// </summary>
		TRcuDetails m_rcuDetails;

		#region Constructor

		public TRcuAdditionalInfoControl(TProductDetails productDetails): base(productDetails)
		{
			InitializeComponent();

			m_rcuDetails = null;
			// The factory is asked only when a product name exists; otherwise a blank TRcuDetails
			// is used.
			if(m_productDetails != null && m_productDetails.ProductName != null)
				m_rcuDetails = TRcuFactory.Instance.CreateRcuDetails(m_productDetails);
			if(m_rcuDetails != null)
			{
				// The registered name is remembered before the panel switches to working on the
				// result of Clone instead of the factory's object.
				m_existingProductName = m_rcuDetails.ProductName;
				m_rcuDetails = m_rcuDetails.Clone();
			}
			else
				m_rcuDetails = new TRcuDetails();

			m_showAdditionalProperties = true;
			m_uploadCheckBox.Checked = m_rcuDetails.NeedsUpload;
			m_advancedPropertiesCheckBox.Checked = m_rcuDetails.AdvancedProperties;
			m_advancedPropertiesGroupBox.Enabled = m_rcuDetails.AdvancedProperties;
			m_advancedPropertiesControlTextBox.Text = m_rcuDetails.AdvancedPropertiesControlReflectionName;
			m_uploaderTextBox.Text = m_rcuDetails.RcuUploaderReflectionName;
			if(m_rcuDetails.AdvancedPropertiesControlReflectionName != "")
				m_editButton.Enabled = true;
			else 
				m_editButton.Enabled = false;

			// Runs once after the controls are loaded so m_valid matches the initial state.
			CheckValidity();
		}

		/// <summary>
		/// Valid unless Advanced Properties is ticked with no control chosen; for example, ticked
		/// with an empty text box gives m_valid false.
		/// </summary>
		protected override void CheckValidity()
		{
			m_valid = true;
			if(m_advancedPropertiesCheckBox.Checked && m_advancedPropertiesControlTextBox.Text == "")
				m_valid = false;
		}
		#endregion

		#region Designer

		public TRcuAdditionalInfoControl()
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion
		#region Overriden functions

		/// <summary>
		/// Clearing the name detaches the working details from any registered product name.
		/// </summary>
		public override void MakeUnique()
		{
			m_rcuDetails.ProductName = null;
		}

		public override void ApplyChanges(TProductDetails productDetails, string originalProductName)
		{			
			// The old registry entry is removed before the new one is added, and only when an
			// original name is given.
			if(originalProductName != null)
				TProducts.Instance.Remove(originalProductName, 0);	

			// The name is taken from the base class's m_productDetails, not from the
			// productDetails parameter.
			m_rcuDetails.ProductName = m_productDetails.ProductName;
			TProducts.Instance.Add(productDetails, m_rcuDetails);
			Modified = false;
		}

		#endregion

		#region Disposal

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
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_advancedPropertiesControlButton = new System.Windows.Forms.Button();
			this.m_advancedPropertiesControlTextBox = new System.Windows.Forms.TextBox();
			this.m_advancedPropertiesCheckBox = new System.Windows.Forms.CheckBox();
			this.m_advancedPropertiesGroupBox = new System.Windows.Forms.GroupBox();
			this.m_previewButton = new System.Windows.Forms.Button();
			this.m_editButton = new System.Windows.Forms.Button();
			this.m_uploaderLabel = new System.Windows.Forms.Label();
			this.m_uploaderButton = new System.Windows.Forms.Button();
			this.m_uploaderTextBox = new System.Windows.Forms.TextBox();
			this.m_uploadCheckBox = new System.Windows.Forms.CheckBox();
			this.m_advancedPropertiesGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_advancedPropertiesControlButton
			// 
			this.m_advancedPropertiesControlButton.Location = new System.Drawing.Point(488, 24);
			this.m_advancedPropertiesControlButton.Name = "m_advancedPropertiesControlButton";
			this.m_advancedPropertiesControlButton.Size = new System.Drawing.Size(24, 23);
			this.m_advancedPropertiesControlButton.TabIndex = 11;
			this.m_advancedPropertiesControlButton.Text = "...";
			this.m_advancedPropertiesControlButton.Click += new System.EventHandler(this.m_advancedPropertiesControlButton_Click);
			// 
			// m_advancedPropertiesControlTextBox
			// 
			this.m_advancedPropertiesControlTextBox.Location = new System.Drawing.Point(8, 24);
			this.m_advancedPropertiesControlTextBox.Name = "m_advancedPropertiesControlTextBox";
			this.m_advancedPropertiesControlTextBox.ReadOnly = true;
			this.m_advancedPropertiesControlTextBox.Size = new System.Drawing.Size(472, 20);
			this.m_advancedPropertiesControlTextBox.TabIndex = 10;
			this.m_advancedPropertiesControlTextBox.Text = "";
			// 
			// m_advancedPropertiesCheckBox
			// 
			this.m_advancedPropertiesCheckBox.Location = new System.Drawing.Point(8, 8);
			this.m_advancedPropertiesCheckBox.Name = "m_advancedPropertiesCheckBox";
			this.m_advancedPropertiesCheckBox.Size = new System.Drawing.Size(144, 24);
			this.m_advancedPropertiesCheckBox.TabIndex = 13;
			this.m_advancedPropertiesCheckBox.Text = "&Advanced Properties";
			this.m_advancedPropertiesCheckBox.CheckedChanged += new System.EventHandler(this.m_advancedPropertiesCheckBox_CheckedChanged);
			// 
			// m_advancedPropertiesGroupBox
			// 
			this.m_advancedPropertiesGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																									   this.m_previewButton,
																									   this.m_editButton,
																									   this.m_advancedPropertiesControlButton,
																									   this.m_advancedPropertiesControlTextBox});
			this.m_advancedPropertiesGroupBox.Location = new System.Drawing.Point(8, 32);
			this.m_advancedPropertiesGroupBox.Name = "m_advancedPropertiesGroupBox";
			this.m_advancedPropertiesGroupBox.Size = new System.Drawing.Size(656, 64);
			this.m_advancedPropertiesGroupBox.TabIndex = 14;
			this.m_advancedPropertiesGroupBox.TabStop = false;
			this.m_advancedPropertiesGroupBox.Text = "Advanced Properties Control";
			// 
			// m_previewButton
			// 
			this.m_previewButton.Location = new System.Drawing.Point(576, 24);
			this.m_previewButton.Name = "m_previewButton";
			this.m_previewButton.Size = new System.Drawing.Size(72, 23);
			this.m_previewButton.TabIndex = 13;
			this.m_previewButton.Text = "Preview ...";
			this.m_previewButton.Click += new System.EventHandler(this.m_previewButton_Click);
			// 
			// m_editButton
			// 
			this.m_editButton.Location = new System.Drawing.Point(520, 24);
			this.m_editButton.Name = "m_editButton";
			this.m_editButton.Size = new System.Drawing.Size(48, 23);
			this.m_editButton.TabIndex = 12;
			this.m_editButton.Text = "&Edit ...";
			this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
			// 
			// m_uploaderLabel
			// 
			this.m_uploaderLabel.Location = new System.Drawing.Point(16, 104);
			this.m_uploaderLabel.Name = "m_uploaderLabel";
			this.m_uploaderLabel.Size = new System.Drawing.Size(100, 16);
			this.m_uploaderLabel.TabIndex = 17;
			this.m_uploaderLabel.Text = "Uploader";
			this.m_uploaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_uploaderButton
			// 
			this.m_uploaderButton.Location = new System.Drawing.Point(600, 104);
			this.m_uploaderButton.Name = "m_uploaderButton";
			this.m_uploaderButton.Size = new System.Drawing.Size(24, 23);
			this.m_uploaderButton.TabIndex = 16;
			this.m_uploaderButton.Text = "...";
			this.m_uploaderButton.Click += new System.EventHandler(this.m_uploaderButton_Click);
			// 
			// m_uploaderTextBox
			// 
			this.m_uploaderTextBox.Location = new System.Drawing.Point(120, 104);
			this.m_uploaderTextBox.Name = "m_uploaderTextBox";
			this.m_uploaderTextBox.ReadOnly = true;
			this.m_uploaderTextBox.Size = new System.Drawing.Size(472, 20);
			this.m_uploaderTextBox.TabIndex = 15;
			this.m_uploaderTextBox.Text = "";
			// 
			// m_uploadCheckBox
			// 
			this.m_uploadCheckBox.Location = new System.Drawing.Point(184, 8);
			this.m_uploadCheckBox.Name = "m_uploadCheckBox";
			this.m_uploadCheckBox.TabIndex = 18;
			this.m_uploadCheckBox.Text = "Needs &Upload";
			this.m_uploadCheckBox.CheckedChanged += new System.EventHandler(this.m_uploadCheckBox_CheckedChanged);
			// 
			// TRcuAdditionalInfoControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_uploadCheckBox,
																		  this.m_uploaderLabel,
																		  this.m_uploaderButton,
																		  this.m_uploaderTextBox,
																		  this.m_advancedPropertiesCheckBox,
																		  this.m_advancedPropertiesGroupBox});
			this.Name = "TRcuAdditionalInfoControl";
			this.Size = new System.Drawing.Size(672, 136);
			this.m_advancedPropertiesGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_advancedPropertiesControlButton_Click(object sender, System.EventArgs e)
		{
			// An empty result leaves the details, text box and Edit button unchanged.
			string reflectionName = TReflectionNameForm.GetReflectionName(this, "Peldevio.Ixtavo.PropertiesControls.TRcuPropertiesControl", "Advanced Properties Control for RCU", m_rcuDetails.ProductName, false);
			if(reflectionName != "")
			{
				m_rcuDetails.AdvancedPropertiesControlReflectionName = reflectionName;
				m_advancedPropertiesControlTextBox.Text = reflectionName;
				m_editButton.Enabled = true;
				try
				{
					// Instantiation is attempted and any exception is ignored, so the list editor
					// below still opens when the control cannot be created.
					TRcuFactory.Instance.CreateRcuProperties(m_rcuDetails, null);
				}
				catch(Exception)
				{
				}
				TEditAdvancedPropertiesListForm form = new TEditAdvancedPropertiesListForm(m_rcuDetails.AdvancedPropertiesList);
				form.ShowDialog(this);
								
				// Marked modified whatever the list dialog returned.
				Modified = true;
			}
		}

		private void m_advancedPropertiesCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_rcuDetails.AdvancedProperties = m_advancedPropertiesCheckBox.Checked;
			m_advancedPropertiesGroupBox.Enabled = m_advancedPropertiesCheckBox.Checked;
			Modified = true;
		}

		private void m_editButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// As in the chooser handler, a failure to create the control is ignored before the
				// list editor opens.
				TRcuFactory.Instance.CreateRcuProperties(m_rcuDetails, null);
			}
			catch(Exception)
			{
			}
			TEditAdvancedPropertiesListForm form = new TEditAdvancedPropertiesListForm(m_rcuDetails.AdvancedPropertiesList);
			form.ShowDialog(this);

			Modified = true;
		}

		private void m_previewButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A failure either while creating the control or while showing it ends in the
				// error message below.
				PropertiesControls.TPropertiesControl control = TRcuFactory.Instance.CreateRcuProperties(m_rcuDetails, null);
				ShowPropertiesControl(control);
			}
			catch(Exception)
			{
				MessageBox.Show(this, "The Advanced Properties control failed to instantiate.  Some settings may be invalid.", "Preview Advanced Properties", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void m_uploaderButton_Click(object sender, System.EventArgs e)
		{
			// An empty result means nothing was chosen and nothing changes.
			string reflectionName = TReflectionNameForm.GetReflectionName(this, "Peldevio.Ixtavo.UploadInterfaces.TRcuUploader", "Uploader for RCU", m_rcuDetails.ProductName, false);
			if(reflectionName != "")
			{
				m_rcuDetails.RcuUploaderReflectionName = reflectionName;
				m_uploaderTextBox.Text = reflectionName;
				Modified = true;
			}
		}

		private void m_uploadCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_rcuDetails.NeedsUpload = m_uploadCheckBox.Checked;
			Modified = true;
		}

		/// <summary>
		/// Wraps a properties control in a modal OK/Cancel dialog sized around it and blocks until
		/// the dialog closes.
		/// </summary>
		public void ShowPropertiesControl(PropertiesControls.TPropertiesControl control)
		{
			Size controlSize = control.ControlSize;

			Form form = new Form();
			Button okButton = new Button();
			m_editOKButton = okButton;
			Button cancelButton = new Button();

			okButton.Text = "&OK"; 
			cancelButton.Text = "&Cancel";

			form.AcceptButton = okButton;
			form.CancelButton = cancelButton;

			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;

			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;

			okButton.Font = new Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			cancelButton.Font = new Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

			// OK starts disabled when the control's settings are invalid and is later toggled by
			// SettingsValidChanged.
			okButton.Enabled = control.SettingsValid;

			// Width is the larger of the two buttons plus 15 and the control plus a 10 pixel
			// margin; with 75-pixel default buttons, a 400-wide control gives 410 and a 100-wide
			// control gives 165.
			if(okButton.Width + cancelButton.Width + 15 > controlSize.Width + 10)
				controlSize.Width = okButton.Width + cancelButton.Width + 15;
			else
				controlSize.Width = controlSize.Width + 10;
			
			// Room for one button row plus 6 pixels, so a 200-high control gives a client height
			// of 229 with 23-pixel buttons.
			controlSize.Height = controlSize.Height + okButton.Height + 6;

			form.ClientSize = controlSize;
			// Size is a struct, so controlSize was a local copy and the control keeps its own
			// ControlSize rather than the padded form size.
			control.Size = control.ControlSize;
			cancelButton.Top = 4 + control.ControlSize.Height;
			cancelButton.Left = controlSize.Width - 5 - cancelButton.Width;
			okButton.Top = 4 + control.ControlSize.Height;
			// Cancel sits 5 pixels from the right edge and OK 5 pixels to its left, both 4 pixels
			// below the control.
			okButton.Left = cancelButton.Left - 5 - okButton.Width;
			control.Top = 2;
			control.Left = 5;
			m_control = control;

			form.Controls.Add(okButton);
			form.Controls.Add(cancelButton);
			form.Controls.Add(control);
			
			control.SettingsValidChanged += new PropertiesControls.TPropertiesControl.SettingsEventHandler(this.PropertiesControl_SettingsValidChanged);

			form.Text = "Preview Advanced Properties";
			form.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			form.ControlBox = false;
			form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			form.ShowInTaskbar = false;
			form.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

			form.Font = new Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

			form.Closing += new CancelEventHandler(this.PropertiesControl_Closing);
	
			form.ShowDialog(this);
			// ShowDialog has returned, so the shared fields are cleared before any later preview
			// sets them again.
			m_control = null;
			m_editOKButton = null;
		}

		private void PropertiesControl_SettingsValidChanged(object sender, PropertiesControls.TPropertiesControl.SettingsEventArgs e)
		{
			m_editOKButton.Enabled = e.SettingsValid;
		}

		/// <summary>
		/// Runs only for the preview dialog; a close other than OK commits nothing.
		/// </summary>
		private void PropertiesControl_Closing(object sender, CancelEventArgs e)
		{
			Form inputForm = (Form) sender;
			if(inputForm.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				// The first commit is made with false; if its rule result fails, the result is
				// shown to the user.
				TRuleResult ruleResult = m_control.CommitChanges(false);
				if(ruleResult.Pass == false)
				{
					if(TRuleResultForm.Display("Problem with Advanced Properties", ruleResult) == false)
					{
						// When Display returns false the close is cancelled and the dialog stays
						// open for correction.
						e.Cancel = true;
						return;
					}
					else
						m_control.CommitChanges(true);
				}
			}
		}

	}
}
