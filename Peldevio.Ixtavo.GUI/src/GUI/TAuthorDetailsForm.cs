/*
 * A read-only dialog that shows one installer's contact details. The caller creates the form,
 * assigns a TInstallerDetails to InstallersDetails, whose setter copies nine fields into the value
 * labels, and then shows it. The web site and email links hand their text to the shell, which
 * opens a browser or a mail client. The Close button carries DialogResult.OK and is the
 * AcceptButton, so pressing Enter also closes the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// Summary description for AuthorDetailsForm.
	/// </summary>
	public class TAuthorDetailsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The m_Installers*Label controls hold fixed captions. The bordered labels and link labels
		/// beside them, in the same rows, are filled by the InstallersDetails setter.
		/// </summary>
		private System.Windows.Forms.Label m_InstallersWebSiteLabel;
		private System.Windows.Forms.Label m_InstallersEmailLabel;
		private System.Windows.Forms.Label m_InstallersTelephoneLabel;
		private System.Windows.Forms.Label m_InstallersPostCodeLabel;
		private System.Windows.Forms.Label m_InstallersRegionCountryLabel;
		private System.Windows.Forms.Label m_InstallersCityLabel;
		private System.Windows.Forms.Label m_InstallersStreetLabel;
		private System.Windows.Forms.Label m_InstallersCompanyLabel;
		private System.Windows.Forms.Label m_InstallersNameLabel;
		/// <summary>
		/// Because its DialogResult is OK, clicking it closes a form shown with ShowDialog and
		/// returns OK without needing a Click handler.
		/// </summary>
		private System.Windows.Forms.Button m_CloseButton;
		private System.Windows.Forms.Label m_Telephone;
		private System.Windows.Forms.Label m_PostCode;
		private System.Windows.Forms.Label m_Region;
		private System.Windows.Forms.Label m_City;
		private System.Windows.Forms.Label m_Street;
		private System.Windows.Forms.Label m_CompanyName;
		private System.Windows.Forms.Label m_Name;
		/// <summary>
		/// Every link colour on this control and on m_Email is black, so the links match the
		/// bordered value labels except for the underline on hover.
		/// </summary>
		private System.Windows.Forms.LinkLabel m_WebSite;
		private System.Windows.Forms.LinkLabel m_Email;

		/// <summary>
		/// Only the controls are built here. All value labels stay empty until InstallersDetails is
		/// assigned, so assign it before showing the form.
		/// </summary>
		public TAuthorDetailsForm()
		{
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

			}
			catch(Exception Ex)
			{
				// Every handler in this form reports errors the same way: a message box,
				// publishing only on NT-family Windows, then Application.Exit.
				MessageBox.Show(this, "Unexpected Error - " + Ex.Message, 
					"Error from Ixtavo");
				if(Environment.OSVersion.Platform == PlatformID.Win32NT)
					ExceptionManager.Publish(Ex);
				// The constructor still returns an instance after Application.Exit, so the caller
				// receives a form object even on this path.
				Application.Exit();
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				// This runs whether disposing is true or false, so the base form always releases
				// its window handle.
				base.Dispose( disposing );
			}
			catch(Exception Ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + Ex.Message, 
					"Error from Ixtavo");
				if(Environment.OSVersion.Platform == PlatformID.Win32NT)
					ExceptionManager.Publish(Ex);
				Application.Exit();
			}
		}

		/// <summary>
		/// InitializeComponent never adds anything to this container, so it stays null and Dispose
		/// skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TAuthorDetailsForm));
			this.m_InstallersWebSiteLabel = new System.Windows.Forms.Label();
			this.m_InstallersEmailLabel = new System.Windows.Forms.Label();
			this.m_InstallersTelephoneLabel = new System.Windows.Forms.Label();
			this.m_InstallersPostCodeLabel = new System.Windows.Forms.Label();
			this.m_InstallersRegionCountryLabel = new System.Windows.Forms.Label();
			this.m_InstallersCityLabel = new System.Windows.Forms.Label();
			this.m_InstallersStreetLabel = new System.Windows.Forms.Label();
			this.m_InstallersCompanyLabel = new System.Windows.Forms.Label();
			this.m_InstallersNameLabel = new System.Windows.Forms.Label();
			this.m_Telephone = new System.Windows.Forms.Label();
			this.m_PostCode = new System.Windows.Forms.Label();
			this.m_Region = new System.Windows.Forms.Label();
			this.m_City = new System.Windows.Forms.Label();
			this.m_Street = new System.Windows.Forms.Label();
			this.m_CompanyName = new System.Windows.Forms.Label();
			this.m_Name = new System.Windows.Forms.Label();
			this.m_CloseButton = new System.Windows.Forms.Button();
			this.m_WebSite = new System.Windows.Forms.LinkLabel();
			this.m_Email = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// m_InstallersWebSiteLabel
			// 
			this.m_InstallersWebSiteLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersWebSiteLabel.Location = new System.Drawing.Point(16, 80);
			this.m_InstallersWebSiteLabel.Name = "m_InstallersWebSiteLabel";
			this.m_InstallersWebSiteLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersWebSiteLabel.TabIndex = 18;
			this.m_InstallersWebSiteLabel.Text = "Web Site:";
			// 
			// m_InstallersEmailLabel
			// 
			this.m_InstallersEmailLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersEmailLabel.Location = new System.Drawing.Point(16, 272);
			this.m_InstallersEmailLabel.Name = "m_InstallersEmailLabel";
			this.m_InstallersEmailLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersEmailLabel.TabIndex = 17;
			this.m_InstallersEmailLabel.Text = "Email:";
			// 
			// m_InstallersTelephoneLabel
			// 
			this.m_InstallersTelephoneLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersTelephoneLabel.Location = new System.Drawing.Point(16, 240);
			this.m_InstallersTelephoneLabel.Name = "m_InstallersTelephoneLabel";
			this.m_InstallersTelephoneLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersTelephoneLabel.TabIndex = 16;
			this.m_InstallersTelephoneLabel.Text = "Telephone:";
			// 
			// m_InstallersPostCodeLabel
			// 
			this.m_InstallersPostCodeLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersPostCodeLabel.Location = new System.Drawing.Point(16, 208);
			this.m_InstallersPostCodeLabel.Name = "m_InstallersPostCodeLabel";
			this.m_InstallersPostCodeLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersPostCodeLabel.TabIndex = 15;
			this.m_InstallersPostCodeLabel.Text = "Post Code:";
			// 
			// m_InstallersRegionCountryLabel
			// 
			this.m_InstallersRegionCountryLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersRegionCountryLabel.Location = new System.Drawing.Point(16, 176);
			this.m_InstallersRegionCountryLabel.Name = "m_InstallersRegionCountryLabel";
			this.m_InstallersRegionCountryLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersRegionCountryLabel.TabIndex = 14;
			this.m_InstallersRegionCountryLabel.Text = "Region/Country:";
			// 
			// m_InstallersCityLabel
			// 
			this.m_InstallersCityLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersCityLabel.Location = new System.Drawing.Point(16, 144);
			this.m_InstallersCityLabel.Name = "m_InstallersCityLabel";
			this.m_InstallersCityLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersCityLabel.TabIndex = 13;
			this.m_InstallersCityLabel.Text = "City:";
			// 
			// m_InstallersStreetLabel
			// 
			this.m_InstallersStreetLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersStreetLabel.Location = new System.Drawing.Point(16, 112);
			this.m_InstallersStreetLabel.Name = "m_InstallersStreetLabel";
			this.m_InstallersStreetLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersStreetLabel.TabIndex = 12;
			this.m_InstallersStreetLabel.Text = "Street:";
			// 
			// m_InstallersCompanyLabel
			// 
			this.m_InstallersCompanyLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersCompanyLabel.Location = new System.Drawing.Point(16, 48);
			this.m_InstallersCompanyLabel.Name = "m_InstallersCompanyLabel";
			this.m_InstallersCompanyLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersCompanyLabel.TabIndex = 11;
			this.m_InstallersCompanyLabel.Text = "Company Name:";
			// 
			// m_InstallersNameLabel
			// 
			this.m_InstallersNameLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_InstallersNameLabel.Location = new System.Drawing.Point(16, 16);
			this.m_InstallersNameLabel.Name = "m_InstallersNameLabel";
			this.m_InstallersNameLabel.Size = new System.Drawing.Size(112, 23);
			this.m_InstallersNameLabel.TabIndex = 10;
			this.m_InstallersNameLabel.Text = "Name:";
			// 
			// m_Telephone
			// 
			this.m_Telephone.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_Telephone.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_Telephone.Location = new System.Drawing.Point(128, 240);
			this.m_Telephone.Name = "m_Telephone";
			this.m_Telephone.Size = new System.Drawing.Size(216, 23);
			this.m_Telephone.TabIndex = 25;
			// 
			// m_PostCode
			// 
			this.m_PostCode.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_PostCode.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_PostCode.Location = new System.Drawing.Point(128, 208);
			this.m_PostCode.Name = "m_PostCode";
			this.m_PostCode.Size = new System.Drawing.Size(216, 23);
			this.m_PostCode.TabIndex = 24;
			// 
			// m_Region
			// 
			this.m_Region.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_Region.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_Region.Location = new System.Drawing.Point(128, 176);
			this.m_Region.Name = "m_Region";
			this.m_Region.Size = new System.Drawing.Size(216, 23);
			this.m_Region.TabIndex = 23;
			// 
			// m_City
			// 
			this.m_City.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_City.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_City.Location = new System.Drawing.Point(128, 144);
			this.m_City.Name = "m_City";
			this.m_City.Size = new System.Drawing.Size(216, 23);
			this.m_City.TabIndex = 22;
			// 
			// m_Street
			// 
			this.m_Street.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_Street.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_Street.Location = new System.Drawing.Point(128, 112);
			this.m_Street.Name = "m_Street";
			this.m_Street.Size = new System.Drawing.Size(216, 23);
			this.m_Street.TabIndex = 21;
			// 
			// m_CompanyName
			// 
			this.m_CompanyName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_CompanyName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CompanyName.Location = new System.Drawing.Point(128, 48);
			this.m_CompanyName.Name = "m_CompanyName";
			this.m_CompanyName.Size = new System.Drawing.Size(216, 23);
			this.m_CompanyName.TabIndex = 20;
			// 
			// m_Name
			// 
			this.m_Name.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_Name.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_Name.Location = new System.Drawing.Point(128, 16);
			this.m_Name.Name = "m_Name";
			this.m_Name.Size = new System.Drawing.Size(216, 23);
			this.m_Name.TabIndex = 19;
			// 
			// m_CloseButton
			// 
			this.m_CloseButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_CloseButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CloseButton.Location = new System.Drawing.Point(264, 312);
			this.m_CloseButton.Name = "m_CloseButton";
			this.m_CloseButton.TabIndex = 28;
			this.m_CloseButton.Text = "Close";
			// 
			// m_WebSite
			// 
			this.m_WebSite.ActiveLinkColor = System.Drawing.Color.Black;
			this.m_WebSite.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_WebSite.DisabledLinkColor = System.Drawing.Color.Black;
			this.m_WebSite.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_WebSite.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.m_WebSite.LinkColor = System.Drawing.Color.Black;
			this.m_WebSite.Location = new System.Drawing.Point(128, 80);
			this.m_WebSite.Name = "m_WebSite";
			this.m_WebSite.Size = new System.Drawing.Size(216, 23);
			this.m_WebSite.TabIndex = 29;
			this.m_WebSite.VisitedLinkColor = System.Drawing.Color.Black;
			this.m_WebSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_WebSite_LinkClicked);
			// 
			// m_Email
			// 
			this.m_Email.ActiveLinkColor = System.Drawing.Color.Black;
			this.m_Email.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_Email.DisabledLinkColor = System.Drawing.Color.Black;
			this.m_Email.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_Email.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.m_Email.LinkColor = System.Drawing.Color.Black;
			this.m_Email.Location = new System.Drawing.Point(128, 272);
			this.m_Email.Name = "m_Email";
			this.m_Email.Size = new System.Drawing.Size(216, 23);
			this.m_Email.TabIndex = 30;
			this.m_Email.VisitedLinkColor = System.Drawing.Color.Black;
			this.m_Email.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_Email_LinkClicked);
			// 
			// TAuthorDetailsForm
			// 
			this.AcceptButton = this.m_CloseButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(354, 344);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.m_Email,
																																	this.m_WebSite,
																																	this.m_CloseButton,
																																	this.m_Telephone,
																																	this.m_PostCode,
																																	this.m_Region,
																																	this.m_City,
																																	this.m_Street,
																																	this.m_CompanyName,
																																	this.m_Name,
																																	this.m_InstallersWebSiteLabel,
																																	this.m_InstallersEmailLabel,
																																	this.m_InstallersTelephoneLabel,
																																	this.m_InstallersPostCodeLabel,
																																	this.m_InstallersRegionCountryLabel,
																																	this.m_InstallersCityLabel,
																																	this.m_InstallersStreetLabel,
																																	this.m_InstallersCompanyLabel,
																																	this.m_InstallersNameLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TAuthorDetailsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Author Details";
			this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
			this.ResumeLayout(false);

		}
		#endregion

		private void m_WebSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Uri WebSiteUri;
				if(!Uri.TryCreate(m_WebSite.Text, UriKind.Absolute, out WebSiteUri))
					Uri.TryCreate("http://" + m_WebSite.Text, UriKind.Absolute, out WebSiteUri);
				// Only http and https addresses are opened, so text that parses as another scheme,
				// such as file or mailto, is ignored and the click does nothing.
				if(WebSiteUri == null || 
					(WebSiteUri.Scheme != Uri.UriSchemeHttp && WebSiteUri.Scheme != Uri.UriSchemeHttps))
					return;

				Process LaunchWebSite = new Process();
				// With a URL as FileName, Process.Start on .NET Framework hands it to the shell,
				// which opens the default browser.
				LaunchWebSite.StartInfo.FileName = WebSiteUri.AbsoluteUri;
				// Start returns once the shell has taken the URI. The handler does not wait for
				// the browser.
				LaunchWebSite.Start();
			}
			catch(Exception Ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + Ex.Message, 
					"Error from Ixtavo");
				if(Environment.OSVersion.Platform == PlatformID.Win32NT)
					ExceptionManager.Publish(Ex);
				Application.Exit();
			}
		}

		private void m_Email_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// If the shell cannot open the mailto address, for example because no mail client
				// is registered, Start throws and the catch below ends the application.
				Process LaunchWebSite = new Process();
				// The shell passes the mailto address to the default mail client, which opens a
				// new message to this address. The text is sent as typed, so empty text still
				// starts the client.
				LaunchWebSite.StartInfo.FileName = "mailto:" + m_Email.Text;
				LaunchWebSite.Start();
			}
			catch(Exception Ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + Ex.Message, 
					"Error from Ixtavo");
				if(Environment.OSVersion.Platform == PlatformID.Win32NT)
					ExceptionManager.Publish(Ex);
				Application.Exit();
			}
		}
		private TInstallerDetails m_InstallersDetails;
		/// <summary>
		/// The getter returns the same reference the setter stored, so changes to that object after
		/// assignment do not reach the labels until it is assigned again.
		/// </summary>
		public TInstallerDetails InstallersDetails
		{
			get
			{
				try
				{
					return m_InstallersDetails;
				}
				catch(Exception Ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + Ex.Message, 
						"Error from Ixtavo");
					if(Environment.OSVersion.Platform == PlatformID.Win32NT)
						ExceptionManager.Publish(Ex);
					Application.Exit();
					return null;
				}
			}
			set
			{
				try
				{
					m_InstallersDetails = value;

					// Assigning null throws a NullReferenceException here. The catch then ends the
					// whole application, although m_InstallersDetails has already been set to
					// null.
					m_Name.Text = m_InstallersDetails.m_Name;
					m_CompanyName.Text = m_InstallersDetails.m_CompanyName;
					// The click handlers read the link labels' Text back, so what is shown here is
					// exactly what a click opens.
					m_WebSite.Text = m_InstallersDetails.m_WebSite;
					m_Street.Text = m_InstallersDetails.m_Street;
					m_City.Text = m_InstallersDetails.m_City;
					m_Region.Text = m_InstallersDetails.m_Region;
					m_PostCode.Text = m_InstallersDetails.m_PostCode;
					m_Telephone.Text = m_InstallersDetails.m_Telephone;
					m_Email.Text = m_InstallersDetails.m_Email;
				}
				catch(Exception Ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + Ex.Message, 
						"Error from Ixtavo");
					if(Environment.OSVersion.Platform == PlatformID.Win32NT)
						ExceptionManager.Publish(Ex);
					Application.Exit();
				}
			}
		}
	}
}
