/*
 * Shows a given message centred in a fixed dialog. OK is both the accept and the cancel button, so
 * Enter, Escape and a click all close it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// Modal message from the upload window: shows the status message of the upload with an OK
	/// button that closes it.
	/// </summary>
	public class TUploadErrorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_messageLabel;
		private System.Windows.Forms.Button m_okButton;

		public TUploadErrorForm(string message)
		{
			InitializeComponent();
			m_messageLabel.Text = message;
		}

		private void InitializeComponent()
		{
			this.m_messageLabel = new System.Windows.Forms.Label();
			this.m_okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_messageLabel
			// 
			this.m_messageLabel.Location = new System.Drawing.Point(12, 12);
			this.m_messageLabel.Name = "m_messageLabel";
			this.m_messageLabel.Size = new System.Drawing.Size(320, 64);
			this.m_messageLabel.TabIndex = 0;
			this.m_messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_okButton
			// 
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Location = new System.Drawing.Point(134, 84);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.Size = new System.Drawing.Size(75, 23);
			this.m_okButton.TabIndex = 1;
			this.m_okButton.Text = "OK";
			// 
			// TUploadErrorForm
			// 
			this.AcceptButton = this.m_okButton;
			this.CancelButton = this.m_okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 119);
			this.Controls.Add(this.m_messageLabel);
			this.Controls.Add(this.m_okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TUploadErrorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Upload";
			this.ResumeLayout(false);
		}
	}
}
