using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.IO;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// TPeldevioWizardHeader displays the Peldevio logo and a label containing content for a wizard page
	/// </summary>
	public class TPeldevioWizardHeader : System.Windows.Forms.UserControl
	{
		// Components
		private System.Windows.Forms.Label m_captionLabel;
		private System.Windows.Forms.PictureBox m_peldevioLogoImage;

		// Control data
		private System.Drawing.Bitmap m_logo;

		/// <summary>
		/// Gets or sets the caption text
		/// </summary>
		public string Caption
		{
			// Caption reads straight from the label, so it only works once SetDefaults has created
			// m_captionLabel.
			get { return m_captionLabel.Text; }
			// The label's preferred size depends on its text, so every text change re-runs the
			// caption layout.
			set
			{

				// Set label text
				m_captionLabel.Text = value;

				// Relocate caption
				RelocateCaption();

			}
		}

		/// <summary>
		/// Gets or sets the caption font
		/// </summary>
		public System.Drawing.Font CaptionFont
		{
			get { return m_captionLabel.Font; }
			// A font change alters the preferred size as well, so the caption is repositioned here
			// too.
			set
			{

				// Set font
				m_captionLabel.Font = value;

				// Relocate caption
				RelocateCaption();

			}
		}

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Wizard header construction

            /// <summary>
            /// Default constructor - sets Peldevio logo, default font and sizing
            /// </summary>
            public TPeldevioWizardHeader()
            {

                // Initialise components to open in designer
                InitializeComponent();

                // Set defaults
                SetDefaults();

            }

            /// <summary>
            /// Constructor with no caption
            /// </summary>
            /// <param name="logo">Image to display as logo</param>
            public TPeldevioWizardHeader(System.Drawing.Bitmap logo)
            {

                // Initialise components to open in designer
                InitializeComponent();

                // Set logo and defaults
                m_logo = logo;
                // SetDefaults shows the supplied bitmap in the picture box; a null bitmap falls
                // back to the resource logo.
                SetDefaults();

            }

            /// <summary>
            /// Constructor with no caption and no default logo
            /// </summary>
            /// <param name="logoFile">File name of image</param>
            public TPeldevioWizardHeader(string logoFile)
            {

                // Initialise components to open in designer
                InitializeComponent();

                // Set logo and defaults
                try
                {
                    // If loading throws, m_logo stays null and SetDefaults falls back to the
                    // resource logo. The load exception still propagates out of the constructor.
                    LoadLogoFromFile(logoFile);
                }
                finally
                {
                    SetDefaults();
                }

            }

            /// <summary>
            /// Sets logo, dock style and fonts
            /// </summary>
            private void SetDefaults()
            {

                // Select header logo
                if (m_logo == null)
                {

                    // Take default logo
                    m_logo = (Bitmap)m_peldevioLogoImage.Image;

                }
                else
                {

                    // Assign supplied default logo
                    m_peldevioLogoImage.Image = m_logo;

                }

                // Size image to fit
                m_peldevioLogoImage.ClientSize = m_logo.Size;

                // Set transparent background to logo
                System.Drawing.Color backColor = m_logo.GetPixel(0, 0);
                // The top-left pixel is taken as the background colour, and every pixel of that
                // colour becomes transparent. MakeTransparent changes the bitmap in place, and
                // with no logo supplied that bitmap is the one the picture box shows.
                m_logo.MakeTransparent(backColor);

                // Create caption label
                m_captionLabel = new Label();
                // The caption setter calls RelocateCaption, which returns early on empty text, so
                // no layout happens yet.
                this.Caption = String.Empty;
                m_captionLabel.AutoSize = true;
                m_captionLabel.TextAlign = ContentAlignment.MiddleCenter;
                // The label is only created here, after InitializeComponent has wired Resize.
                // Resize events raised before this point skip caption layout through the null
                // check in RelocateCaption.
                this.Controls.Add(m_captionLabel);

                // Set dock style and defaults
                this.Dock = DockStyle.Top;
                // Dock Top makes the header span its parent's width, so parent resizes raise
                // Resize and reposition both children.
                this.BackColor = SystemColors.Window;

            }
        #endregion

        #region Wizard header dispose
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

            #region Component Designer generated code
            /// <summary>
            /// Required method for Designer support - do not modify
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeComponent()
            {
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TPeldevioWizardHeader));
                this.m_peldevioLogoImage = new System.Windows.Forms.PictureBox();
                this.SuspendLayout();
                // 
                // m_peldevioLogoImage
                // 
                this.m_peldevioLogoImage.Image = ((System.Drawing.Bitmap)(resources.GetObject("m_peldevioLogoImage.Image")));
                this.m_peldevioLogoImage.Name = "m_peldevioLogoImage";
                this.m_peldevioLogoImage.Size = new System.Drawing.Size(80, 80);
                this.m_peldevioLogoImage.TabIndex = 4;
                this.m_peldevioLogoImage.TabStop = false;
                // 
                // TPeldevioWizardHeader
                // 
                this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                              this.m_peldevioLogoImage});
                this.Name = "TPeldevioWizardHeader";
                this.Size = new System.Drawing.Size(400, 80);
                this.Resize += new System.EventHandler(this.TPeldevioWizardHeader_Resize);
                this.ResumeLayout(false);

            }
        #endregion

            #region Event handling
                /// <summary>
                /// Controls must be so positioned so as never to overlap
                /// </summary>
                private void TPeldevioWizardHeader_Resize(object sender, System.EventArgs e)
                {

                    // Relocate caption
                    RelocateCaption();

                    // Relocate logo
                    RelocateLogo();

                }
            #endregion

            #region Control relocation
                /// <summary>
                /// Resizes the caption label intelligently
                /// </summary>
                private void RelocateCaption()
                {
                    // This guard covers the window before the label exists and also empty
                    // captions, which keep their last location.
                    if ((m_captionLabel == null) || (this.Caption.Length == 0))
                        return;

                    // Get our width and height to fit
                    int maxWidth = m_captionLabel.PreferredWidth;
                    int maxHeight = m_captionLabel.PreferredHeight;

                    // Determine available space for text
                    int availWidth = m_captionLabel.PreferredWidth;
                    // This holds the horizontal space to the right of the logo, less a 10 pixel
                    // margin.
                    int availHeight = this.ClientRectangle.Right - m_peldevioLogoImage.Right - 10;
                    if (availHeight <= 0)
                        return;

                    // Reset label width and height if required
                    m_captionLabel.AutoSize = true;
                    // Text wider than the space is wrapped by fixing the width and multiplying the
                    // height by the width ratio rounded up. For example, a preferred 450x13 label
                    // with 200 available becomes 200x39 (450/200 rounds up to 3). At 300 wide the
                    // ratio rounds up to 2, so it becomes 200x26.
                    if (availWidth > availHeight)
                    {
                        maxWidth = availHeight;
                        maxHeight = (maxHeight * ((availWidth + availHeight - 1) / availHeight));
                        m_captionLabel.AutoSize = false;
                        m_captionLabel.Width = maxWidth;
                        m_captionLabel.Height = maxHeight;
                    }

                    // Calculate caption position
                    int xpos = m_peldevioLogoImage.Right + (availHeight - maxWidth) / 2;
                    // Centres the label vertically; the offset goes negative when the label is
                    // taller than the header.
                    int ypos = (this.ClientRectangle.Height - maxHeight) / 2;
                    m_captionLabel.Location = new Point(xpos, ypos);

                }

                /// <summary>
                /// Logo must be centered vertically and positioned at horizontal origin
                /// </summary>
                private void RelocateLogo()
                {
                    if (m_peldevioLogoImage == null)
                        return;

                    int ypos = this.ClientRectangle.Top + (this.ClientRectangle.Height - m_peldevioLogoImage.Height) / 2;
                    // The logo keeps a fixed 5 pixel left margin.
                    m_peldevioLogoImage.Location = new Point(5, ypos);

                }
            #endregion

            #region Bitmap loading
                /// <summary>
                /// Loads image from file
                /// </summary>
                /// <param name="logoFileName">File containing image</param>
				private void LoadLogoFromFile(string logoFileName)

				{

					// Load logo
					m_logo = (Bitmap)System.Drawing.Image.FromFile(logoFileName);

				}
            #endregion
            #endregion
    }
}
