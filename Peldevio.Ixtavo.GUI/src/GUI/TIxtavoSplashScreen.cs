/*
 * Shows a borderless, centred splash window and closes it once TMainForm.Instance has been read.
 * The constructor starts a 10 ms timer. Its first tick stops the timer, runs pending messages so
 * the splash can paint, reads the instance and closes the form. The link opens its address through
 * a new process, and any failure there ends the application.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldevio.Ixtavo.GUI
{
	public class TIxtavoSplashScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel m_BottomPanel;
		private System.Windows.Forms.PictureBox m_PeldevioImage;
		private System.Windows.Forms.LinkLabel m_PeldevioWebsite;
		private System.Windows.Forms.PictureBox m_PeldevioLogoImage;
		private System.Windows.Forms.Label m_TitleLabel;
		private System.Windows.Forms.Label m_StatusLabel;
		private System.Windows.Forms.Panel m_Border;
		private System.Windows.Forms.Timer m_InitialisationTimer;
		private System.ComponentModel.IContainer components;

		public TIxtavoSplashScreen()
		{
			InitializeComponent();

			// Deferring the work to the timer lets the constructor return, so the caller can show
			// the form before the tick runs.
			m_InitialisationTimer.Start();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TIxtavoSplashScreen));
			this.m_BottomPanel = new System.Windows.Forms.Panel();
			this.m_PeldevioImage = new System.Windows.Forms.PictureBox();
			this.m_PeldevioWebsite = new System.Windows.Forms.LinkLabel();
			this.m_PeldevioLogoImage = new System.Windows.Forms.PictureBox();
			this.m_TitleLabel = new System.Windows.Forms.Label();
			this.m_StatusLabel = new System.Windows.Forms.Label();
			this.m_Border = new System.Windows.Forms.Panel();
			this.m_InitialisationTimer = new System.Windows.Forms.Timer(this.components);
			this.m_BottomPanel.SuspendLayout();
			this.m_Border.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_BottomPanel
			// 
			this.m_BottomPanel.BackColor = System.Drawing.Color.Black;
			this.m_BottomPanel.Controls.Add(this.m_PeldevioImage);
			this.m_BottomPanel.Controls.Add(this.m_PeldevioWebsite);
			this.m_BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_BottomPanel.Location = new System.Drawing.Point(0, 128);
			this.m_BottomPanel.Name = "m_BottomPanel";
			this.m_BottomPanel.Size = new System.Drawing.Size(384, 32);
			this.m_BottomPanel.TabIndex = 2;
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
			this.m_PeldevioWebsite.Location = new System.Drawing.Point(280, 0);
			this.m_PeldevioWebsite.Name = "m_PeldevioWebsite";
			this.m_PeldevioWebsite.Size = new System.Drawing.Size(104, 32);
			this.m_PeldevioWebsite.TabIndex = 2;
			this.m_PeldevioWebsite.TabStop = true;
			this.m_PeldevioWebsite.Text = "www.vendor.example";
			this.m_PeldevioWebsite.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.m_PeldevioWebsite.VisitedLinkColor = System.Drawing.Color.White;
			this.m_PeldevioWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_PeldevioWebsite_LinkClicked);
			// 
			// m_PeldevioLogoImage
			// 
			this.m_PeldevioLogoImage.Image = ((System.Drawing.Image)(resources.GetObject("m_PeldevioLogoImage.Image")));
			this.m_PeldevioLogoImage.Location = new System.Drawing.Point(72, 28);
			this.m_PeldevioLogoImage.Name = "m_PeldevioLogoImage";
			this.m_PeldevioLogoImage.Size = new System.Drawing.Size(48, 64);
			this.m_PeldevioLogoImage.TabIndex = 3;
			this.m_PeldevioLogoImage.TabStop = false;
			// 
			// m_TitleLabel
			// 
			this.m_TitleLabel.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_TitleLabel.Location = new System.Drawing.Point(0, 32);
			this.m_TitleLabel.Name = "m_TitleLabel";
			this.m_TitleLabel.Size = new System.Drawing.Size(384, 40);
			this.m_TitleLabel.TabIndex = 1;
			this.m_TitleLabel.Text = "Ixtavo 2.16";
			this.m_TitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_StatusLabel
			// 
			this.m_StatusLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_StatusLabel.Location = new System.Drawing.Point(184, 72);
			this.m_StatusLabel.Name = "m_StatusLabel";
			this.m_StatusLabel.TabIndex = 6;
			this.m_StatusLabel.Text = "Loading...";
			this.m_StatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_Border
			// 
			this.m_Border.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_Border.Controls.Add(this.m_PeldevioLogoImage);
			this.m_Border.Controls.Add(this.m_StatusLabel);
			this.m_Border.Controls.Add(this.m_TitleLabel);
			this.m_Border.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_Border.Location = new System.Drawing.Point(0, 0);
			this.m_Border.Name = "m_Border";
			this.m_Border.Size = new System.Drawing.Size(384, 128);
			this.m_Border.TabIndex = 7;
			// 
			// m_InitialisationTimer
			// 
			this.m_InitialisationTimer.Interval = 10;
			this.m_InitialisationTimer.Tick += new System.EventHandler(this.m_InitialisationTimer_Tick);
			// 
			// TIxtavoSplashScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(384, 160);
			this.Controls.Add(this.m_Border);
			this.Controls.Add(this.m_BottomPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TIxtavoSplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TIxtavoSplashScreen";
			this.m_BottomPanel.ResumeLayout(false);
			this.m_Border.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_PeldevioWebsite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process launchWebsite = new Process();
				launchWebsite.StartInfo.FileName = "http://www.vendor.example";
				launchWebsite.Start();
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this,"Unexpected Error - " + ex.Message,"Error from Ixtavo");
				
				// Publishing happens only on NT-family platforms; elsewhere the error is only
				// shown in the message box.
				if( Environment.OSVersion.Platform == PlatformID.Win32NT )
					ExceptionManager.Publish(ex);
				
				Application.Exit();
			}
		}

		private void m_InitialisationTimer_Tick(object sender, System.EventArgs e)
		{
			// Stopping first keeps the 10 ms timer from ticking again while the slow steps below
			// run, including during DoEvents.
			m_InitialisationTimer.Stop();
			// Mono may tick before it has drawn the splash
			Application.DoEvents();
			
			TMainForm MainForm = TMainForm.Instance;
			
			Close();
		}
	}
}
