/*
 * About dialog that shows the name, version and credits, plus a write-only line for a second
 * version string. The constructor, Dispose and the link handler each catch any exception the same
 * way: show a message, publish the exception through the exception manager on NT-family systems,
 * then exit the application. Close sets DialogResult OK and is the AcceptButton, so Enter also
 * closes the dialog when it is shown modally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.GUI
{

	public class TAboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox m_PeldevioImage;
		private System.Windows.Forms.LinkLabel m_PeldevioWebsite;
		private System.Windows.Forms.Panel m_BottomPanel;
		private System.Windows.Forms.Button m_CloseButton;
		private System.Windows.Forms.PictureBox m_PeldevioBadge;
		private System.Windows.Forms.Label m_NameVersionLabel;
		private System.Windows.Forms.Label m_CreditsLabel1;
		private System.Windows.Forms.Label m_CreditsLabel2;
		private System.Windows.Forms.Label m_CopyrightLabel;
		private System.Windows.Forms.Label m_RcuVersionLabel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TAboutForm()
		{
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");

				// Publishing is skipped on other platforms; only the message box is shown there.
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
				}

				// Ends the whole application, not just this dialog.
				Application.Exit();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose(disposing);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");

				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
				}

				Application.Exit();
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Peldevio.Ixtavo.GUI.TAboutForm));
			this.m_BottomPanel = new System.Windows.Forms.Panel();
			this.m_PeldevioImage = new System.Windows.Forms.PictureBox();
			this.m_PeldevioWebsite = new System.Windows.Forms.LinkLabel();
			this.m_CloseButton = new System.Windows.Forms.Button();
			this.m_PeldevioBadge = new System.Windows.Forms.PictureBox();
			this.m_NameVersionLabel = new System.Windows.Forms.Label();
			this.m_CreditsLabel1 = new System.Windows.Forms.Label();
			this.m_CreditsLabel2 = new System.Windows.Forms.Label();
			this.m_CopyrightLabel = new System.Windows.Forms.Label();
			this.m_RcuVersionLabel = new System.Windows.Forms.Label();
			this.m_BottomPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_BottomPanel
			// 
			this.m_BottomPanel.BackColor = System.Drawing.Color.Black;
			this.m_BottomPanel.Controls.Add(this.m_PeldevioImage);
			this.m_BottomPanel.Controls.Add(this.m_PeldevioWebsite);
			this.m_BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_BottomPanel.Location = new System.Drawing.Point(0, 184);
			this.m_BottomPanel.Name = "m_BottomPanel";
			this.m_BottomPanel.Size = new System.Drawing.Size(292, 32);
			this.m_BottomPanel.TabIndex = 1;
			// 
			// m_PeldevioImage
			// 
			this.m_PeldevioImage.Image = ((System.Drawing.Image)(resources.GetObject("m_PeldevioImage.Image")));
			this.m_PeldevioImage.Location = new System.Drawing.Point(8, 8);
			this.m_PeldevioImage.Name = "m_PeldevioImage";
			this.m_PeldevioImage.Size = new System.Drawing.Size(64, 20);
			this.m_PeldevioImage.TabIndex = 1;
			this.m_PeldevioImage.TabStop = false;
			// 
			// m_PeldevioWebsite
			// 
			this.m_PeldevioWebsite.ActiveLinkColor = System.Drawing.Color.White;
			this.m_PeldevioWebsite.DisabledLinkColor = System.Drawing.Color.White;
			this.m_PeldevioWebsite.Dock = System.Windows.Forms.DockStyle.Right;
			this.m_PeldevioWebsite.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_PeldevioWebsite.ForeColor = System.Drawing.Color.White;
			this.m_PeldevioWebsite.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.m_PeldevioWebsite.LinkColor = System.Drawing.Color.White;
			this.m_PeldevioWebsite.Location = new System.Drawing.Point(188, 0);
			this.m_PeldevioWebsite.Name = "m_PeldevioWebsite";
			this.m_PeldevioWebsite.Size = new System.Drawing.Size(104, 32);
			this.m_PeldevioWebsite.TabIndex = 2;
			this.m_PeldevioWebsite.TabStop = true;
			this.m_PeldevioWebsite.Text = "www.vendor.example";
			this.m_PeldevioWebsite.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.m_PeldevioWebsite.VisitedLinkColor = System.Drawing.Color.White;
			this.m_PeldevioWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_PeldevioWebsite_LinkClicked);
			// 
			// m_CloseButton
			// 
			this.m_CloseButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_CloseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_CloseButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CloseButton.Location = new System.Drawing.Point(224, 152);
			this.m_CloseButton.Name = "m_CloseButton";
			this.m_CloseButton.Size = new System.Drawing.Size(56, 23);
			this.m_CloseButton.TabIndex = 0;
			this.m_CloseButton.Text = "Close";
			// 
			// m_PeldevioBadge
			// 
			this.m_PeldevioBadge.Image = ((System.Drawing.Image)(resources.GetObject("m_PeldevioBadge.Image")));
			this.m_PeldevioBadge.Location = new System.Drawing.Point(24, 8);
			this.m_PeldevioBadge.Name = "m_PeldevioBadge";
			this.m_PeldevioBadge.Size = new System.Drawing.Size(38, 62);
			this.m_PeldevioBadge.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_PeldevioBadge.TabIndex = 2;
			this.m_PeldevioBadge.TabStop = false;
			// 
			// m_NameVersionLabel
			// 
			this.m_NameVersionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_NameVersionLabel.Location = new System.Drawing.Point(16, 8);
			this.m_NameVersionLabel.Name = "m_NameVersionLabel";
			this.m_NameVersionLabel.Size = new System.Drawing.Size(264, 48);
			this.m_NameVersionLabel.TabIndex = 3;
			this.m_NameVersionLabel.Text = "Ixtavo 2.16";
			this.m_NameVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_CreditsLabel1
			// 
			this.m_CreditsLabel1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CreditsLabel1.Location = new System.Drawing.Point(16, 88);
			this.m_CreditsLabel1.Name = "m_CreditsLabel1";
			this.m_CreditsLabel1.Size = new System.Drawing.Size(72, 16);
			this.m_CreditsLabel1.TabIndex = 4;
			this.m_CreditsLabel1.Text = "Created by:";
			// 
			// m_CreditsLabel2
			// 
			this.m_CreditsLabel2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CreditsLabel2.Location = new System.Drawing.Point(88, 88);
			this.m_CreditsLabel2.Name = "m_CreditsLabel2";
			this.m_CreditsLabel2.Size = new System.Drawing.Size(192, 32);
			this.m_CreditsLabel2.TabIndex = 5;
			this.m_CreditsLabel2.Text = "Alex Doe, Sam Roe, Kim Poe and Lee Moe";
			// 
			// m_CopyrightLabel
			// 
			this.m_CopyrightLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CopyrightLabel.Location = new System.Drawing.Point(16, 160);
			this.m_CopyrightLabel.Name = "m_CopyrightLabel";
			this.m_CopyrightLabel.Size = new System.Drawing.Size(200, 16);
			this.m_CopyrightLabel.TabIndex = 6;
			this.m_CopyrightLabel.Text = "© Example Company 2004";
			// 
			// m_RcuVersionLabel
			// 
			this.m_RcuVersionLabel.Location = new System.Drawing.Point(66, 128);
			this.m_RcuVersionLabel.Name = "m_RcuVersionLabel";
			this.m_RcuVersionLabel.Size = new System.Drawing.Size(160, 16);
			this.m_RcuVersionLabel.TabIndex = 7;
			this.m_RcuVersionLabel.Text = "";
			this.m_RcuVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// TAboutForm
			// 
			this.AcceptButton = this.m_CloseButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(292, 216);
			this.ControlBox = false;
			this.Controls.Add(this.m_RcuVersionLabel);
			this.Controls.Add(this.m_CopyrightLabel);
			this.Controls.Add(this.m_PeldevioBadge);
			this.Controls.Add(this.m_CreditsLabel2);
			this.Controls.Add(this.m_CreditsLabel1);
			this.Controls.Add(this.m_NameVersionLabel);
			this.Controls.Add(this.m_CloseButton);
			this.Controls.Add(this.m_BottomPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TAboutForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Ixtavo 2";
			this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
			this.m_BottomPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_PeldevioWebsite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process proc = new System.Diagnostics.Process();
				// Passing a web address as FileName relies on shell execution to open it with the
				// system's default handler.
				proc.StartInfo.FileName = "http://www.vendor.example";
				proc.Start();

			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");

				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
				}

				Application.Exit();
			}
		}

		public string Version
		{
			get
			{
				// Read from the label, so editing the label text in the designer changes what
				// callers get.
				return(m_NameVersionLabel.Text);
			}
		}

		public string RCUVersion
		{
			set
			{
				// The label shows the given value after a fixed prefix, e.g. "3" is shown as "RCU
				// Version: 3".
				m_RcuVersionLabel.Text = "RCU Version: " + value;
			}
		}
	}
}
