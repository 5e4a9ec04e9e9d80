/*
 * An options-page section that edits the installer's contact details through nine text boxes, each
 * beside a label. UpdateDisplay copies every field of the static
 * TInstallerDetails.m_DefaultInstallerDetails into the boxes. CommitChanges builds a new
 * TInstallerDetails from the boxes' text and stores it back in that static field. That static
 * field is the state these two methods, and any other reader, share. The constructor,
 * UpdateDisplay and CommitChanges each catch any exception, show it in a message box and publish
 * it through ExceptionManager.
 */
namespace Peldevio.Ixtavo.GUI
{
	#region Using Directives
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Peldevio.ApplicationBlocks.OptionsForm;
    using Microsoft.ApplicationBlocks.ExceptionManagement;
	#endregion
	public class TInstallerOptionsCategory : Peldevio.ApplicationBlocks.OptionsForm.TOptionsSection
	{
		/// <summary>
		/// One box per TInstallerDetails field. Each box sits at x 152 on the same row as its label
		/// at x 40. Rows are 24 pixels apart, starting at y 92 for Name and ending at y 284 for
		/// Email.
		/// </summary>
		private System.Windows.Forms.TextBox m_InstallersEmailBox;
		private System.Windows.Forms.TextBox m_InstallersTelephoneBox;
		private System.Windows.Forms.TextBox m_InstallersPostCodeBox;
		private System.Windows.Forms.TextBox m_InstallersRegionCountryBox;
		private System.Windows.Forms.TextBox m_InstallersCityBox;
		private System.Windows.Forms.TextBox m_InstallersStreetBox;
		private System.Windows.Forms.TextBox m_InstallersWebSiteBox;
		private System.Windows.Forms.TextBox m_InstallersCompanyNameBox;
		private System.Windows.Forms.TextBox m_InstallersNameBox;
		private System.Windows.Forms.Label m_InstallersWebSite;
		private System.Windows.Forms.Label m_InstallersEmail;
		private System.Windows.Forms.Label m_InstallersTelephone;
		private System.Windows.Forms.Label m_InstallersPostCode;
		private System.Windows.Forms.Label m_InstallersRegionCountry;
		private System.Windows.Forms.Label m_InstallersCity;
		private System.Windows.Forms.Label m_InstallersStreet;
		private System.Windows.Forms.Label m_InstallersCompany;
		private System.Windows.Forms.Label m_InstallersName;
		/// <summary>
		/// The explanatory text shown above the rows, at y 28.
		/// </summary>
		private System.Windows.Forms.Label m_InstallerDescription;
		public TInstallerOptionsCategory()
		{
			//
			// Required for Windows Form Designer support
			//
            try
            {
                // Creates, positions and adds every label and box. If this throws, the error is
                // reported and construction still completes.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
                // Publishing happens only when the platform is Win32NT. On any other platform the
                // message box is the only report.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    ExceptionManager.Publish(ex);
                }
            }
		}



		/// <summary>
		/// Always builds a fresh TInstallerDetails rather than editing the current one, so an
		/// earlier default object keeps its old values. An empty box stores an empty string.
		/// </summary>
		public override void CommitChanges(TOptions currentOptions)
		{
            try
            {
                TInstallerDetails m_InstallerDetails = new TInstallerDetails();
                m_InstallerDetails.m_Name = m_InstallersNameBox.Text;
                m_InstallerDetails.m_CompanyName = m_InstallersCompanyNameBox.Text;
                m_InstallerDetails.m_Street = m_InstallersStreetBox.Text;
                m_InstallerDetails.m_City = m_InstallersCityBox.Text;
                m_InstallerDetails.m_Region = m_InstallersRegionCountryBox.Text;
                m_InstallerDetails.m_PostCode = m_InstallersPostCodeBox.Text;
                m_InstallerDetails.m_WebSite = m_InstallersWebSiteBox.Text;
                m_InstallerDetails.m_Telephone = m_InstallersTelephoneBox.Text;
                m_InstallerDetails.m_Email = m_InstallersEmailBox.Text;

                // Replacing the static default is what lets UpdateDisplay, and any other reader of
                // the field, see the committed details.
                TInstallerDetails.m_DefaultInstallerDetails = m_InstallerDetails;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    ExceptionManager.Publish(ex);
                }
            }
		}



		/// <summary>
		/// Required method for Designer support -
		/// do not modify the contents of this method with the
		/// code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_InstallersEmailBox = new System.Windows.Forms.TextBox();
            this.m_InstallersTelephoneBox = new System.Windows.Forms.TextBox();
            this.m_InstallersPostCodeBox = new System.Windows.Forms.TextBox();
            this.m_InstallersRegionCountryBox = new System.Windows.Forms.TextBox();
            this.m_InstallersCityBox = new System.Windows.Forms.TextBox();
            this.m_InstallersStreetBox = new System.Windows.Forms.TextBox();
            this.m_InstallersWebSiteBox = new System.Windows.Forms.TextBox();
            this.m_InstallersCompanyNameBox = new System.Windows.Forms.TextBox();
            this.m_InstallersNameBox = new System.Windows.Forms.TextBox();
            this.m_InstallersWebSite = new System.Windows.Forms.Label();
            this.m_InstallersEmail = new System.Windows.Forms.Label();
            this.m_InstallersTelephone = new System.Windows.Forms.Label();
            this.m_InstallersPostCode = new System.Windows.Forms.Label();
            this.m_InstallersRegionCountry = new System.Windows.Forms.Label();
            this.m_InstallersCity = new System.Windows.Forms.Label();
            this.m_InstallersStreet = new System.Windows.Forms.Label();
            this.m_InstallersCompany = new System.Windows.Forms.Label();
            this.m_InstallersName = new System.Windows.Forms.Label();
            this.m_InstallerDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_InstallersEmailBox
            // 
            this.m_InstallersEmailBox.Location = new System.Drawing.Point(152, 284);
            this.m_InstallersEmailBox.Name = "m_InstallersEmailBox";
            this.m_InstallersEmailBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersEmailBox.TabIndex = 37;
            this.m_InstallersEmailBox.Text = "";
            // 
            // m_InstallersTelephoneBox
            // 
            this.m_InstallersTelephoneBox.Location = new System.Drawing.Point(152, 260);
            this.m_InstallersTelephoneBox.Name = "m_InstallersTelephoneBox";
            this.m_InstallersTelephoneBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersTelephoneBox.TabIndex = 36;
            this.m_InstallersTelephoneBox.Text = "";
            // 
            // m_InstallersPostCodeBox
            // 
            this.m_InstallersPostCodeBox.Location = new System.Drawing.Point(152, 236);
            this.m_InstallersPostCodeBox.Name = "m_InstallersPostCodeBox";
            this.m_InstallersPostCodeBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersPostCodeBox.TabIndex = 35;
            this.m_InstallersPostCodeBox.Text = "";
            // 
            // m_InstallersRegionCountryBox
            // 
            this.m_InstallersRegionCountryBox.Location = new System.Drawing.Point(152, 212);
            this.m_InstallersRegionCountryBox.Name = "m_InstallersRegionCountryBox";
            this.m_InstallersRegionCountryBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersRegionCountryBox.TabIndex = 34;
            this.m_InstallersRegionCountryBox.Text = "";
            // 
            // m_InstallersCityBox
            // 
            this.m_InstallersCityBox.Location = new System.Drawing.Point(152, 188);
            this.m_InstallersCityBox.Name = "m_InstallersCityBox";
            this.m_InstallersCityBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersCityBox.TabIndex = 33;
            this.m_InstallersCityBox.Text = "";
            // 
            // m_InstallersStreetBox
            // 
            this.m_InstallersStreetBox.Location = new System.Drawing.Point(152, 164);
            this.m_InstallersStreetBox.Name = "m_InstallersStreetBox";
            this.m_InstallersStreetBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersStreetBox.TabIndex = 32;
            this.m_InstallersStreetBox.Text = "";
            // 
            // m_InstallersWebSiteBox
            // 
            this.m_InstallersWebSiteBox.Location = new System.Drawing.Point(152, 140);
            this.m_InstallersWebSiteBox.Name = "m_InstallersWebSiteBox";
            this.m_InstallersWebSiteBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersWebSiteBox.TabIndex = 31;
            this.m_InstallersWebSiteBox.Text = "";
            // 
            // m_InstallersCompanyNameBox
            // 
            this.m_InstallersCompanyNameBox.Location = new System.Drawing.Point(152, 116);
            this.m_InstallersCompanyNameBox.Name = "m_InstallersCompanyNameBox";
            this.m_InstallersCompanyNameBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersCompanyNameBox.TabIndex = 30;
            this.m_InstallersCompanyNameBox.Text = "";
            // 
            // m_InstallersNameBox
            // 
            this.m_InstallersNameBox.Location = new System.Drawing.Point(152, 92);
            this.m_InstallersNameBox.Name = "m_InstallersNameBox";
            this.m_InstallersNameBox.Size = new System.Drawing.Size(192, 22);
            this.m_InstallersNameBox.TabIndex = 29;
            this.m_InstallersNameBox.Text = "";
            // 
            // m_InstallersWebSite
            // 
            this.m_InstallersWebSite.Location = new System.Drawing.Point(40, 140);
            this.m_InstallersWebSite.Name = "m_InstallersWebSite";
            this.m_InstallersWebSite.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersWebSite.TabIndex = 28;
            this.m_InstallersWebSite.Text = "Web Site:";
            // 
            // m_InstallersEmail
            // 
            this.m_InstallersEmail.Location = new System.Drawing.Point(40, 284);
            this.m_InstallersEmail.Name = "m_InstallersEmail";
            this.m_InstallersEmail.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersEmail.TabIndex = 27;
            this.m_InstallersEmail.Text = "Email:";
            // 
            // m_InstallersTelephone
            // 
            this.m_InstallersTelephone.Location = new System.Drawing.Point(40, 260);
            this.m_InstallersTelephone.Name = "m_InstallersTelephone";
            this.m_InstallersTelephone.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersTelephone.TabIndex = 26;
            this.m_InstallersTelephone.Text = "Telephone:";
            // 
            // m_InstallersPostCode
            // 
            this.m_InstallersPostCode.Location = new System.Drawing.Point(40, 236);
            this.m_InstallersPostCode.Name = "m_InstallersPostCode";
            this.m_InstallersPostCode.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersPostCode.TabIndex = 25;
            this.m_InstallersPostCode.Text = "Post Code:";
            // 
            // m_InstallersRegionCountry
            // 
            this.m_InstallersRegionCountry.Location = new System.Drawing.Point(40, 212);
            this.m_InstallersRegionCountry.Name = "m_InstallersRegionCountry";
            this.m_InstallersRegionCountry.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersRegionCountry.TabIndex = 24;
            this.m_InstallersRegionCountry.Text = "Region/Country:";
            // 
            // m_InstallersCity
            // 
            this.m_InstallersCity.Location = new System.Drawing.Point(40, 188);
            this.m_InstallersCity.Name = "m_InstallersCity";
            this.m_InstallersCity.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersCity.TabIndex = 23;
            this.m_InstallersCity.Text = "City:";
            // 
            // m_InstallersStreet
            // 
            this.m_InstallersStreet.Location = new System.Drawing.Point(40, 164);
            this.m_InstallersStreet.Name = "m_InstallersStreet";
            this.m_InstallersStreet.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersStreet.TabIndex = 22;
            this.m_InstallersStreet.Text = "Street:";
            // 
            // m_InstallersCompany
            // 
            this.m_InstallersCompany.Location = new System.Drawing.Point(40, 116);
            this.m_InstallersCompany.Name = "m_InstallersCompany";
            this.m_InstallersCompany.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersCompany.TabIndex = 21;
            this.m_InstallersCompany.Text = "Company Name:";
            // 
            // m_InstallersName
            // 
            this.m_InstallersName.Location = new System.Drawing.Point(40, 92);
            this.m_InstallersName.Name = "m_InstallersName";
            this.m_InstallersName.Size = new System.Drawing.Size(120, 23);
            this.m_InstallersName.TabIndex = 20;
            this.m_InstallersName.Text = "Name:";
            // 
            // m_InstallerDescription
            // 
            this.m_InstallerDescription.Location = new System.Drawing.Point(40, 28);
            this.m_InstallerDescription.Name = "m_InstallerDescription";
            this.m_InstallerDescription.Size = new System.Drawing.Size(312, 40);
            this.m_InstallerDescription.TabIndex = 19;
            this.m_InstallerDescription.Text = "These details are stamped on each installation file along with the customers detail" +
                "s.";
            // 
            // TInstallerOptionsCategory
            // 
            this.Controls.Add(this.m_InstallersEmailBox);
            this.Controls.Add(this.m_InstallersTelephoneBox);
            this.Controls.Add(this.m_InstallersPostCodeBox);
            this.Controls.Add(this.m_InstallersRegionCountryBox);
            this.Controls.Add(this.m_InstallersCityBox);
            this.Controls.Add(this.m_InstallersStreetBox);
            this.Controls.Add(this.m_InstallersWebSiteBox);
            this.Controls.Add(this.m_InstallersCompanyNameBox);
            this.Controls.Add(this.m_InstallersNameBox);
            this.Controls.Add(this.m_InstallersWebSite);
            this.Controls.Add(this.m_InstallersEmail);
            this.Controls.Add(this.m_InstallersTelephone);
            this.Controls.Add(this.m_InstallersPostCode);
            this.Controls.Add(this.m_InstallersRegionCountry);
            this.Controls.Add(this.m_InstallersCity);
            this.Controls.Add(this.m_InstallersStreet);
            this.Controls.Add(this.m_InstallersCompany);
            this.Controls.Add(this.m_InstallersName);
            this.Controls.Add(this.m_InstallerDescription);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "TInstallerOptionsCategory";
            this.Size = new System.Drawing.Size(392, 334);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Fills each box in field order. If m_DefaultInstallerDetails is null, the first line
        /// throws; the handler below reports it and every box keeps its previous text.
        /// </summary>
        protected override void UpdateDisplay()
        {
            try
            {
                m_InstallersNameBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_Name;
                m_InstallersCompanyNameBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_CompanyName;
                m_InstallersStreetBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_Street;
                m_InstallersCityBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_City;
                m_InstallersRegionCountryBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_Region;
                m_InstallersPostCodeBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_PostCode;
                m_InstallersWebSiteBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_WebSite;
                m_InstallersTelephoneBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_Telephone;
                m_InstallersEmailBox.Text = TInstallerDetails.m_DefaultInstallerDetails.m_Email;
            }
            catch (Exception ex)
            {
                // Reported with this section as the owner window, then published on Win32NT, as in
                // the other handlers.
                MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    ExceptionManager.Publish(ex);
                }
            }
        }
	}

}
