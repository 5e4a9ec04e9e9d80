/*
 * Edits an installation's name, description, customer details and installer details in a modal
 * dialog. Callers fill it through the four properties; the getters return the current name and
 * description box text or the stored objects. Each description and customer box's TextChanged
 * handler compares the new text with a stored value, so m_DataChanged records only real edits, and
 * loading values through the setters does not count as one. Only the name box governs OK, which
 * starts disabled and needs non-empty text. The properties, constructor, Dispose and two handlers
 * wrap their work in one pattern: show a message box and, on NT-family platforms, publish the
 * exception.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// Dialog for editing an installation's name, description and customer details. It raises
	/// instPropertiesChangedEvent on OK only when a description or customer field was edited.
	/// </summary>
	public class TInstallationDetailsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_DescriptionLabel;
		private System.Windows.Forms.TextBox m_DescriptionTextBox;
		private System.Windows.Forms.GroupBox m_CustomerDetailsGroupBox;
		private System.Windows.Forms.TextBox m_CustomerNameTextBox;
		private System.Windows.Forms.Label m_CustomerNameLabel;
		private System.Windows.Forms.TextBox m_CustomerStreetTextBox;
		private System.Windows.Forms.Label m_CustomerStreetLabel;
		private System.Windows.Forms.TextBox m_CustomerCityTextBox;
		private System.Windows.Forms.Label m_CustomerCityLabel;
		private System.Windows.Forms.TextBox m_CustomerRegionTextBox;
		private System.Windows.Forms.Label m_CustomerRegionLabel;
		private System.Windows.Forms.TextBox m_NameTextBox;
		private System.Windows.Forms.Label m_NameLabel;
		private System.Windows.Forms.TextBox m_CustomerPostCodeTextBox;
		private System.Windows.Forms.Label m_CustomerPostCodeLabel;
		private System.Windows.Forms.TextBox m_CustomerTelephoneTextBox;
		private System.Windows.Forms.Label m_CustomerTelephoneLabel;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.Button m_AuthorDetailsButton;

		// Create an event to allow installation properties to talk to main form
		public event OnInstallationPropertiesChangedEvent instPropertiesChangedEvent;
		/// <summary>
		/// The name lives only in m_NameTextBox. Setting it fires m_NameTextBox_TextChanged, so any
		/// non-empty value enables OK, but m_DataChanged is left alone.
		/// </summary>
		public string InstallationName
		{			
			get
			{
				try
				{	
					return m_NameTextBox.Text;
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
					// Exceptions are published only on NT-family platforms; elsewhere the message
					// box is the only report.
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(ex);
					}
					// A getter failure ends the application, and null is returned only to satisfy
					// the compiler. Setter failures are reported and the dialog carries on.
					Application.Exit();
					return null;
				}
			}
			set
			{
				try
				{	
					m_NameTextBox.Text = value;
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(ex);
					}
				}
			}
		}

		/// <summary>
		/// The getter returns the box text, not m_Description. The two match because the
		/// description handler copies each new text into m_Description.
		/// </summary>
		public string Description
		{			
			get
			{
				try
				{	
					return m_DescriptionTextBox.Text;
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(ex);
					}
					Application.Exit();
					return null;
				}
			}
			set
			{
				try
				{	
					// Store the value before setting the box, because setting the box fires
					// TextChanged. The handler then sees equal text and does not set
					// m_DataChanged. A null value is kept here as "".
					m_Description = (value != null) ? value : "";
					m_DescriptionTextBox.Text = value;
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(ex);
					}
				}
			}
		}

		/// <summary>
		/// The getter returns the same object the customer handlers write into, so it already holds
		/// any edits made in the boxes.
		/// </summary>
		public TCustomerDetails CustomerDetails
		{			
			get
			{
				try
				{	
					return m_CustomerDetails;
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(ex);
					}
					Application.Exit();
					return null;
				}
			}
			set
			{
				try
				{	
					// The boxes below are filled from the same object their TextChanged handlers
					// compare against, so loading them never sets m_DataChanged. A null value
					// throws here and is reported by the catch.
					m_CustomerDetails = value;
					m_CustomerNameTextBox.Text = m_CustomerDetails.m_Name;
					m_CustomerStreetTextBox.Text = m_CustomerDetails.m_Street;
					m_CustomerCityTextBox.Text = m_CustomerDetails.m_City;
					m_CustomerRegionTextBox.Text = m_CustomerDetails.m_Region;
					m_CustomerPostCodeTextBox.Text = m_CustomerDetails.m_PostCode;
					m_CustomerTelephoneTextBox.Text = m_CustomerDetails.m_Telephone;
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(ex);
					}
				}
			}
		}

		/// <summary>
		/// The installer details are stored only so they can be handed to the Author Details
		/// dialog. Nothing in this form edits them.
		/// </summary>
		public TInstallerDetails InstallerDetails
		{			
			get
			{
				try
				{	
					return m_InstallerDetails;
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(ex);
					}
					Application.Exit();
					return null;
				}
			}
			set
			{
				try
				{	
					m_InstallerDetails = value;
					// Author Details is usable only while installer details are present; its click
					// handler checks for null again.
					if (m_InstallerDetails != null)
					{
						m_AuthorDetailsButton.Enabled = true;
					}
					else
					{
						m_AuthorDetailsButton.Enabled = false;
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(ex);
					}
				}
			}
		}

		/// <summary>
		/// This container is never filled here, so Dispose finds it null unless something adds to
		/// it.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private TCustomerDetails m_CustomerDetails;
		private TInstallerDetails m_InstallerDetails;
		/// <summary>
		/// Set by the description and customer handlers and never cleared, so an edit that is later
		/// undone still counts.
		/// </summary>
		private bool m_DataChanged = false;
		/// <summary>
		/// Starts as "", matching the description box's empty designer text, so the first real edit
		/// is compared against empty.
		/// </summary>
		private string m_Description = "";

		/// <summary>
		/// After construction, OK and Author Details are both disabled by the designer settings.
		/// They become usable once a non-empty name and non-null installer details are set.
		/// </summary>
		public TInstallationDetailsForm()
		{
			try
			{	

				InitializeComponent();
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(ex);
				}
			}
		}
		/// <summary>
		/// A failure while disposing is reported through the usual pattern but not rethrown, so the
		/// caller sees no exception.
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
				base.Dispose( disposing );
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(ex);
				}
			}
		}

		/// <summary>
		/// OK is the AcceptButton and Cancel the CancelButton, so Enter and Escape act like them.
		/// With ControlBox false, the window shows no close box.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TInstallationDetailsForm));
			this.m_DescriptionLabel = new System.Windows.Forms.Label();
			this.m_DescriptionTextBox = new System.Windows.Forms.TextBox();
			this.m_CustomerDetailsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_CustomerNameTextBox = new System.Windows.Forms.TextBox();
			this.m_CustomerNameLabel = new System.Windows.Forms.Label();
			this.m_CustomerStreetTextBox = new System.Windows.Forms.TextBox();
			this.m_CustomerStreetLabel = new System.Windows.Forms.Label();
			this.m_CustomerCityTextBox = new System.Windows.Forms.TextBox();
			this.m_CustomerCityLabel = new System.Windows.Forms.Label();
			this.m_CustomerRegionTextBox = new System.Windows.Forms.TextBox();
			this.m_CustomerRegionLabel = new System.Windows.Forms.Label();
			this.m_NameTextBox = new System.Windows.Forms.TextBox();
			this.m_NameLabel = new System.Windows.Forms.Label();
			this.m_CustomerPostCodeTextBox = new System.Windows.Forms.TextBox();
			this.m_CustomerPostCodeLabel = new System.Windows.Forms.Label();
			this.m_CustomerTelephoneTextBox = new System.Windows.Forms.TextBox();
			this.m_CustomerTelephoneLabel = new System.Windows.Forms.Label();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_AuthorDetailsButton = new System.Windows.Forms.Button();
			this.m_CustomerDetailsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_DescriptionLabel
			// 
			this.m_DescriptionLabel.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_DescriptionLabel.Location = new System.Drawing.Point(16, 48);
			this.m_DescriptionLabel.Name = "m_DescriptionLabel";
			this.m_DescriptionLabel.Size = new System.Drawing.Size(88, 23);
			this.m_DescriptionLabel.TabIndex = 21;
			this.m_DescriptionLabel.Text = "Description:";
			this.m_DescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_DescriptionTextBox
			// 
			this.m_DescriptionTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_DescriptionTextBox.Location = new System.Drawing.Point(104, 48);
			this.m_DescriptionTextBox.Name = "m_DescriptionTextBox";
			this.m_DescriptionTextBox.Size = new System.Drawing.Size(152, 22);
			this.m_DescriptionTextBox.TabIndex = 2;
			this.m_DescriptionTextBox.Text = "";
			this.m_DescriptionTextBox.TextChanged += new System.EventHandler(this.m_DescriptionTextBox_TextChanged);
			// 
			// m_CustomerDetailsGroupBox
			// 
			this.m_CustomerDetailsGroupBox.BackColor = System.Drawing.SystemColors.Control;
			this.m_CustomerDetailsGroupBox.Controls.Add(this.m_CustomerNameTextBox);
			this.m_CustomerDetailsGroupBox.Controls.Add(this.m_CustomerNameLabel);
			this.m_CustomerDetailsGroupBox.Location = new System.Drawing.Point(16, 88);
			this.m_CustomerDetailsGroupBox.Name = "m_CustomerDetailsGroupBox";
			this.m_CustomerDetailsGroupBox.Size = new System.Drawing.Size(336, 232);
			this.m_CustomerDetailsGroupBox.TabIndex = 3;
			this.m_CustomerDetailsGroupBox.TabStop = false;
			this.m_CustomerDetailsGroupBox.Text = "Customer Details";
			// 
			// m_CustomerNameTextBox
			// 
			this.m_CustomerNameTextBox.Location = new System.Drawing.Point(144, 32);
			this.m_CustomerNameTextBox.Name = "m_CustomerNameTextBox";
			this.m_CustomerNameTextBox.Size = new System.Drawing.Size(176, 22);
			this.m_CustomerNameTextBox.TabIndex = 4;
			this.m_CustomerNameTextBox.Text = "";
			this.m_CustomerNameTextBox.TextChanged += new System.EventHandler(this.m_CustomerNameTextBox_TextChanged);
			// 
			// m_CustomerNameLabel
			// 
			this.m_CustomerNameLabel.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CustomerNameLabel.Location = new System.Drawing.Point(16, 32);
			this.m_CustomerNameLabel.Name = "m_CustomerNameLabel";
			this.m_CustomerNameLabel.Size = new System.Drawing.Size(112, 23);
			this.m_CustomerNameLabel.TabIndex = 14;
			this.m_CustomerNameLabel.Text = "Name:";
			this.m_CustomerNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_CustomerStreetTextBox
			// 
			this.m_CustomerStreetTextBox.Location = new System.Drawing.Point(160, 152);
			this.m_CustomerStreetTextBox.Name = "m_CustomerStreetTextBox";
			this.m_CustomerStreetTextBox.Size = new System.Drawing.Size(176, 22);
			this.m_CustomerStreetTextBox.TabIndex = 5;
			this.m_CustomerStreetTextBox.Text = "";
			this.m_CustomerStreetTextBox.TextChanged += new System.EventHandler(this.m_CustomerStreetTextBox_TextChanged);
			// 
			// m_CustomerStreetLabel
			// 
			this.m_CustomerStreetLabel.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CustomerStreetLabel.Location = new System.Drawing.Point(32, 152);
			this.m_CustomerStreetLabel.Name = "m_CustomerStreetLabel";
			this.m_CustomerStreetLabel.Size = new System.Drawing.Size(112, 23);
			this.m_CustomerStreetLabel.TabIndex = 15;
			this.m_CustomerStreetLabel.Text = "Street:";
			this.m_CustomerStreetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_CustomerCityTextBox
			// 
			this.m_CustomerCityTextBox.Location = new System.Drawing.Point(160, 184);
			this.m_CustomerCityTextBox.Name = "m_CustomerCityTextBox";
			this.m_CustomerCityTextBox.Size = new System.Drawing.Size(176, 22);
			this.m_CustomerCityTextBox.TabIndex = 6;
			this.m_CustomerCityTextBox.Text = "";
			this.m_CustomerCityTextBox.TextChanged += new System.EventHandler(this.m_CustomerCityTextBox_TextChanged);
			// 
			// m_CustomerCityLabel
			// 
			this.m_CustomerCityLabel.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CustomerCityLabel.Location = new System.Drawing.Point(31, 184);
			this.m_CustomerCityLabel.Name = "m_CustomerCityLabel";
			this.m_CustomerCityLabel.Size = new System.Drawing.Size(113, 23);
			this.m_CustomerCityLabel.TabIndex = 16;
			this.m_CustomerCityLabel.Text = "City:";
			this.m_CustomerCityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_CustomerRegionTextBox
			// 
			this.m_CustomerRegionTextBox.Location = new System.Drawing.Point(160, 216);
			this.m_CustomerRegionTextBox.Name = "m_CustomerRegionTextBox";
			this.m_CustomerRegionTextBox.Size = new System.Drawing.Size(176, 22);
			this.m_CustomerRegionTextBox.TabIndex = 7;
			this.m_CustomerRegionTextBox.Text = "";
			this.m_CustomerRegionTextBox.TextChanged += new System.EventHandler(this.m_CustomerRegionTextBox_TextChanged);
			// 
			// m_CustomerRegionLabel
			// 
			this.m_CustomerRegionLabel.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CustomerRegionLabel.Location = new System.Drawing.Point(31, 216);
			this.m_CustomerRegionLabel.Name = "m_CustomerRegionLabel";
			this.m_CustomerRegionLabel.Size = new System.Drawing.Size(113, 23);
			this.m_CustomerRegionLabel.TabIndex = 17;
			this.m_CustomerRegionLabel.Text = "Region/Country:";
			this.m_CustomerRegionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_NameTextBox
			// 
			this.m_NameTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_NameTextBox.Location = new System.Drawing.Point(104, 16);
			this.m_NameTextBox.Name = "m_NameTextBox";
			this.m_NameTextBox.Size = new System.Drawing.Size(152, 22);
			this.m_NameTextBox.TabIndex = 1;
			this.m_NameTextBox.Text = "";
			this.m_NameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_NameTextBox_KeyPress);
			this.m_NameTextBox.TextChanged += new System.EventHandler(this.m_NameTextBox_TextChanged);
			// 
			// m_NameLabel
			// 
			this.m_NameLabel.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_NameLabel.Location = new System.Drawing.Point(16, 16);
			this.m_NameLabel.Name = "m_NameLabel";
			this.m_NameLabel.Size = new System.Drawing.Size(88, 23);
			this.m_NameLabel.TabIndex = 20;
			this.m_NameLabel.Text = "Name:";
			this.m_NameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_CustomerPostCodeTextBox
			// 
			this.m_CustomerPostCodeTextBox.Location = new System.Drawing.Point(161, 248);
			this.m_CustomerPostCodeTextBox.Name = "m_CustomerPostCodeTextBox";
			this.m_CustomerPostCodeTextBox.Size = new System.Drawing.Size(176, 22);
			this.m_CustomerPostCodeTextBox.TabIndex = 8;
			this.m_CustomerPostCodeTextBox.Text = "";
			this.m_CustomerPostCodeTextBox.TextChanged += new System.EventHandler(this.m_CustomerPostCodeTextBox_TextChanged);
			// 
			// m_CustomerPostCodeLabel
			// 
			this.m_CustomerPostCodeLabel.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CustomerPostCodeLabel.Location = new System.Drawing.Point(32, 248);
			this.m_CustomerPostCodeLabel.Name = "m_CustomerPostCodeLabel";
			this.m_CustomerPostCodeLabel.Size = new System.Drawing.Size(113, 23);
			this.m_CustomerPostCodeLabel.TabIndex = 18;
			this.m_CustomerPostCodeLabel.Text = "Post Code:";
			this.m_CustomerPostCodeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_CustomerTelephoneTextBox
			// 
			this.m_CustomerTelephoneTextBox.Location = new System.Drawing.Point(161, 280);
			this.m_CustomerTelephoneTextBox.Name = "m_CustomerTelephoneTextBox";
			this.m_CustomerTelephoneTextBox.Size = new System.Drawing.Size(176, 22);
			this.m_CustomerTelephoneTextBox.TabIndex = 9;
			this.m_CustomerTelephoneTextBox.Text = "";
			this.m_CustomerTelephoneTextBox.TextChanged += new System.EventHandler(this.m_CustomerTelephoneTextBox_TextChanged);
			// 
			// m_CustomerTelephoneLabel
			// 
			this.m_CustomerTelephoneLabel.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CustomerTelephoneLabel.Location = new System.Drawing.Point(32, 280);
			this.m_CustomerTelephoneLabel.Name = "m_CustomerTelephoneLabel";
			this.m_CustomerTelephoneLabel.Size = new System.Drawing.Size(113, 23);
			this.m_CustomerTelephoneLabel.TabIndex = 19;
			this.m_CustomerTelephoneLabel.Text = "Telephone:";
			this.m_CustomerTelephoneLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_OKButton
			// 
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OKButton.Enabled = false;
			this.m_OKButton.Location = new System.Drawing.Point(184, 336);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.TabIndex = 10;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(272, 336);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.TabIndex = 11;
			this.m_CancelButton.Text = "Cancel";
			// 
			// m_AuthorDetailsButton
			// 
			this.m_AuthorDetailsButton.Enabled = false;
			this.m_AuthorDetailsButton.Location = new System.Drawing.Point(24, 336);
			this.m_AuthorDetailsButton.Name = "m_AuthorDetailsButton";
			this.m_AuthorDetailsButton.Size = new System.Drawing.Size(112, 23);
			this.m_AuthorDetailsButton.TabIndex = 12;
			this.m_AuthorDetailsButton.Text = "Author Details";
			this.m_AuthorDetailsButton.Click += new System.EventHandler(this.m_AuthorDetailsButton_Click);
			// 
			// TInstallationDetailsForm
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(368, 374);
			this.ControlBox = false;
			this.Controls.Add(this.m_AuthorDetailsButton);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_CustomerTelephoneTextBox);
			this.Controls.Add(this.m_CustomerTelephoneLabel);
			this.Controls.Add(this.m_CustomerPostCodeTextBox);
			this.Controls.Add(this.m_CustomerPostCodeLabel);
			this.Controls.Add(this.m_NameTextBox);
			this.Controls.Add(this.m_NameLabel);
			this.Controls.Add(this.m_CustomerRegionTextBox);
			this.Controls.Add(this.m_CustomerRegionLabel);
			this.Controls.Add(this.m_CustomerCityTextBox);
			this.Controls.Add(this.m_CustomerCityLabel);
			this.Controls.Add(this.m_CustomerStreetTextBox);
			this.Controls.Add(this.m_CustomerStreetLabel);
			this.Controls.Add(this.m_CustomerDetailsGroupBox);
			this.Controls.Add(this.m_DescriptionTextBox);
			this.Controls.Add(this.m_DescriptionLabel);
			this.Font = new System.Drawing.Font("Arial", 9.75F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TInstallationDetailsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Installation Properties";
			this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
			this.m_CustomerDetailsGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#region Private Functions
		/// <summary>
		/// OK stays disabled while the name is empty. Name edits only toggle OK and never set
		/// m_DataChanged, so changing just the name does not raise instPropertiesChangedEvent.
		/// </summary>
		private void m_NameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{	
				// For example, deleting the last character of "A" makes TextLength 0 and disables
				// OK. Typing again re-enables it.
				if(m_NameTextBox.TextLength == 0)
				{
					m_OKButton.Enabled = false;
				}
				else
				{
					m_OKButton.Enabled = true;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(ex);
				}
			}
		}

		private void m_AuthorDetailsButton_Click(object sender, System.EventArgs e)
		{
			try
			{	
				// This repeats the check made in the InstallerDetails setter, in case the button
				// is clicked some other way while no details are set.
				if (m_InstallerDetails != null)
				{
					TAuthorDetailsForm AuthorDetailsDialog = new TAuthorDetailsForm();
					AuthorDetailsDialog.InstallersDetails = m_InstallerDetails;
					// Shown modally with this form as owner, so the details dialog stays in front
					// of it.
					AuthorDetailsDialog.ShowDialog(this);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(ex);
				}
				// Unlike the setters, a failure in the author dialog ends the application after it
				// is reported.
				Application.Exit();
			}
		}

		private void m_CustomerNameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Edits go straight into the object passed to CustomerDetails, so a caller that may
			// cancel passes a copy. CustomerDetails must be set before any customer box changes,
			// because these handlers have no try and dereference m_CustomerDetails.
			if(m_CustomerDetails.m_Name != m_CustomerNameTextBox.Text)
			{
				m_DataChanged = true;
			}
			m_CustomerDetails.m_Name = m_CustomerNameTextBox.Text;
		}

		private void m_CustomerStreetTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// The street, city, region, post code and telephone handlers follow the name handler:
			// set the flag only on a real difference, then write the text into the shared object.
			if(m_CustomerDetails.m_Street != m_CustomerStreetTextBox.Text)
			{
				m_DataChanged = true;
			}
			m_CustomerDetails.m_Street = m_CustomerStreetTextBox.Text;
		}

		private void m_CustomerCityTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if(m_CustomerDetails.m_City != m_CustomerCityTextBox.Text)
			{
				m_DataChanged = true;
			}
			m_CustomerDetails.m_City = m_CustomerCityTextBox.Text;
		}

		private void m_CustomerRegionTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if(m_CustomerDetails.m_Region != m_CustomerRegionTextBox.Text)
			{
				m_DataChanged = true;
			}
			m_CustomerDetails.m_Region = this.m_CustomerRegionTextBox.Text;
		}

		private void m_CustomerPostCodeTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if(m_CustomerDetails.m_PostCode != m_CustomerPostCodeTextBox.Text)
			{
				m_DataChanged = true;
			}
			m_CustomerDetails.m_PostCode = m_CustomerPostCodeTextBox.Text;
		}

		private void m_CustomerTelephoneTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if(m_CustomerDetails.m_Telephone != m_CustomerTelephoneTextBox.Text)
			{
				m_DataChanged = true;
			}
			m_CustomerDetails.m_Telephone = this.m_CustomerTelephoneTextBox.Text;
		}

		private void m_DescriptionTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// For example, with m_Description "Hall", typing "Hall2" sets the flag. Typing back to
			// "Hall" leaves it set.
			if(m_Description != m_DescriptionTextBox.Text)
			{
				m_DataChanged = true;
			}
			m_Description = m_DescriptionTextBox.Text;
		}
		#endregion

		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			// The event is raised only for flagged edits. The button's DialogResult.OK closes the
			// dialog either way.
			if(m_DataChanged == true)
			{
				// Copy the delegate to a local so a handler removed between the null check and the
				// call cannot leave a null delegate.
				OnInstallationPropertiesChangedEvent InstPropsCallback = instPropertiesChangedEvent;
				TInstallationPropertiesEventArgs args = new TInstallationPropertiesEventArgs();
				if ((InstPropsCallback != null) && (args != null))
				{
					// Handlers receive this form as sender, so they can read the edited values
					// through its properties.
					InstPropsCallback(this,args);
				}
			}
		}

		private void m_NameTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Typed slashes and backslashes are dropped from the name. KeyPress does not see
			// pasted text, so a pasted name can still contain them.
			if(e.KeyChar == (char)('\\') || e.KeyChar == (char)('/'))
			{
				// Marking the key handled stops the character from reaching the text box.
				e.Handled = true;
			}
		}
	}
}
