/*
 * Shows a fixed dialog that hosts a TUploadDataControl bound to caller-supplied
 * UploadControllerData, with OK enabled only while that control reports Valid. The constructor
 * must run InitializeComponent before binding, because the control and buttons are created there.
 * It then hands the data object to the control, copies the data's Text into the window caption and
 * sets the first OK state. Each later ValidChanged event re-runs the same check.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Editor
{
	public class TUploadControllerDataForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// Adds a Text field, which the form uses as its window caption.
		/// </summary>
		public class UploadControllerData : TUploadDataControl.UploadData
		{
			public string Text;

			public UploadControllerData() : base()
			{
			}
		}

		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_okButton;

		private TUploadDataControl m_uploadDataControl;

		private TUploadControllerDataForm.UploadControllerData m_uploadData;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Defines the constructor for this class.
		/// </summary>
		public TUploadControllerDataForm(TUploadControllerDataForm.UploadControllerData uploadData)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_uploadData = uploadData;
			m_uploadDataControl.UploadDataSettings = m_uploadData;
			Text = m_uploadData.Text;
			EnableOKButton();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing)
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
			this.m_uploadDataControl = new TUploadDataControl();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_uploadDataControl
			// 
			m_uploadDataControl.Location = new System.Drawing.Point(8, 8);
			m_uploadDataControl.Name = "m_uploadDataControl";
			m_uploadDataControl.Size = new System.Drawing.Size(344, 168);
			m_uploadDataControl.TabIndex = 0;
			m_uploadDataControl.UploadDataSettings = null;
			m_uploadDataControl.ValidChanged += new System.EventHandler(this.m_uploadDataControl_ValidChanged);
			// 
			// m_cancelButton
			// 
			m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			m_cancelButton.Location = new System.Drawing.Point(272, 184);
			m_cancelButton.Name = "m_cancelButton";
			m_cancelButton.TabIndex = 1;
			m_cancelButton.Text = "Cancel";
			// 
			// m_okButton
			// 
			m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			m_okButton.Location = new System.Drawing.Point(192, 184);
			m_okButton.Name = "m_okButton";
			m_okButton.TabIndex = 2;
			m_okButton.Text = "OK";
			// 
			// TUploadControllerDataForm
			// 
			AcceptButton = m_okButton;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			CancelButton = m_cancelButton;
			ClientSize = new System.Drawing.Size(354, 213);
			ControlBox = false;
			Controls.AddRange(new System.Windows.Forms.Control[] {
																		 m_okButton,
																		 m_cancelButton,
																		 m_uploadDataControl});
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "TUploadControllerDataForm";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "TUploadControllerDataForm";
			ClientSize = ClientSize; // again now that Text has added the title bar; Mono sized the window without it
			ResumeLayout(false);

		}
		#endregion

		private void EnableOKButton()
		{
			m_okButton.Enabled = m_uploadDataControl.Valid;
		}

		private void m_uploadDataControl_ValidChanged(object sender, System.EventArgs e)
		{
			EnableOKButton();
		}
	}
}
