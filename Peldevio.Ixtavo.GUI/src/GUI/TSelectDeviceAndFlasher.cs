/*
 * Asks the user for a device ID in a fixed dialog and exposes the typed text through DeviceID,
 * with OK enabled only while the text box is non-empty. The state is set once in the constructor
 * and again on every text change, so the dialog opens with OK disabled because the box starts
 * empty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// Summary description for TSelectDeviceAndFlasher.
	/// </summary>
	public class TSelectDeviceAndFlasher : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label m_deviceIdLabel;
		private System.Windows.Forms.TextBox m_deviceIdTextbox;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;

        public string DeviceID
        {
            // Reads the text box on each call, so the value is untrimmed and reflects the box at
            // that moment.
            get { return m_deviceIdTextbox.Text; }
        }

		public TSelectDeviceAndFlasher()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			ProcessOkButton();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.m_deviceIdLabel = new System.Windows.Forms.Label();
			this.m_deviceIdTextbox = new System.Windows.Forms.TextBox();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_deviceIdLabel
			// 
			this.m_deviceIdLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_deviceIdLabel.Location = new System.Drawing.Point(52, 32);
			this.m_deviceIdLabel.Name = "m_deviceIdLabel";
			this.m_deviceIdLabel.Size = new System.Drawing.Size(64, 23);
			this.m_deviceIdLabel.TabIndex = 0;
			this.m_deviceIdLabel.Text = "Device ID :";
			this.m_deviceIdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_deviceIdTextbox
			// 
			this.m_deviceIdTextbox.Location = new System.Drawing.Point(132, 32);
			this.m_deviceIdTextbox.Name = "m_deviceIdTextbox";
			this.m_deviceIdTextbox.Size = new System.Drawing.Size(152, 20);
			this.m_deviceIdTextbox.TabIndex = 1;
			this.m_deviceIdTextbox.Text = "";
			this.m_deviceIdTextbox.TextChanged += new System.EventHandler(this.m_deviceIdTextbox_TextChanged);
			// 
			// m_okButton
			// 
			this.m_okButton.Location = new System.Drawing.Point(83, 96);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.TabIndex = 2;
			this.m_okButton.Text = "OK";
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Location = new System.Drawing.Point(179, 96);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.TabIndex = 3;
			this.m_cancelButton.Text = "Cancel";
			// 
			// TSelectDeviceAndFlasher
			// 
			this.AcceptButton = this.m_okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(336, 133);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.m_cancelButton,
																		  this.m_okButton,
																		  this.m_deviceIdTextbox,
																		  this.m_deviceIdLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TSelectDeviceAndFlasher";
			this.Text = "Select Device ID";
			this.ResumeLayout(false);

		}
		#endregion

		private void m_deviceIdTextbox_TextChanged(object sender, System.EventArgs e)
		{
			ProcessOkButton();
		}

		private void ProcessOkButton()
		{
			if(m_deviceIdTextbox.Text.Length>0) m_okButton.Enabled = true;
			else m_okButton.Enabled = false;
		}
	}
}
