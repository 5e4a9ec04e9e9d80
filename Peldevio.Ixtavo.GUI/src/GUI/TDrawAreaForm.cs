/*
 * A form that hosts a single draw area filling its client area and keeps the window caption in
 * step with the draw area's installation document. The caption is the installation name, with a
 * trailing asterisk while the document is dirty. It is refreshed when a document is assigned
 * through m_Document and whenever the draw area raises ViewChanged. The constructor and Dispose
 * report any exception in a message box, publish it on NT platforms and exit the application.
 * Closing clears the draw area unless the close was cancelled.
 */
namespace Peldevio.Ixtavo.GUI
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

    using Peldevio.ApplicationBlocks.InformationExchange;
    using Peldevio.ApplicationBlocks.DocumentView;
    using Peldevio.ApplicationBlocks.Toolbars;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    public class TDrawAreaForm : System.Windows.Forms.Form
	{
        private TDrawArea m_DrawArea;
        public TDrawArea DrawAreaControl { get { return m_DrawArea; } }
        
        /// <summary>
        /// Forwards to the draw area's document. Assigning null leaves the caption as it was. A
        /// non-null document is cast to TInstallationDefinition, and the cast throws for any other
        /// type.
        /// </summary>
        public Peldevio.ApplicationBlocks.DocumentView.TDocumentBaseXml m_Document
        {
            get { return m_DrawArea.Document; }
            set
            {
                m_DrawArea.Document = value; 
                if (m_DrawArea.Document != null)
                {
                    // For example, a dirty document named Lobby gives the caption "Lobby*".
                    if (m_DrawArea.Document.IsDirty)
                        this.Text = ((TInstallationDefinition)m_DrawArea.Document).InstallationName + "*";
                    else
                        this.Text = ((TInstallationDefinition)m_DrawArea.Document).InstallationName;
                }
            }
        }

		private System.ComponentModel.Container components = null;

		public TDrawAreaForm()
		{
            try
            {
            InitializeComponent();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, "Unexpected Error - " + e.Message, "Error from Ixtavo");
                // Publishing happens only on Win32NT. On other platforms only the message box is
                // shown before exiting.
                if (Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                {
                    ExceptionManager.Publish(e);
                }
                Application.Exit();
            }
            
        }

		protected override void Dispose( bool disposing )
		{
            try
            {
                if( disposing )
                    if(components != null)
                        components.Dispose();

                base.Dispose( disposing );
            }
            catch (Exception e)
            {
                MessageBox.Show(this, "Unexpected Error - " + e.Message, "Error from Ixtavo");
                if (Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                {
                    ExceptionManager.Publish(e);
                }
                Application.Exit();
            }
        }

		#region Windows Form Designer generated code
		private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TDrawAreaForm));
            this.m_DrawArea = new Peldevio.Ixtavo.GUI.TDrawArea();
            this.SuspendLayout();
            // 
            // m_DrawArea
            // 
            this.m_DrawArea.BackColor = System.Drawing.SystemColors.Window;
            this.m_DrawArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_DrawArea.Document = null;
            this.m_DrawArea.Name = "m_DrawArea";
            this.m_DrawArea.Size = new System.Drawing.Size(416, 390);
            this.m_DrawArea.TabIndex = 0;
            this.m_DrawArea.Text = "tDrawArea1";
            this.m_DrawArea.ViewChanged += new System.EventHandler(this.m_DrawArea_ViewChanged);
            // 
            // TDrawAreaForm
            // 
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(416, 390);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_DrawArea});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TDrawAreaForm";
            this.Text = "Installation";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// Repeats the setter's caption logic, so changes reported by the draw area add or remove
        /// the asterisk.
        /// </summary>
        private void m_DrawArea_ViewChanged(object sender, System.EventArgs e)
        {
            if (m_DrawArea.Document != null)
            {
                if (m_DrawArea.Document.IsDirty)
                    this.Text = ((TInstallationDefinition)m_DrawArea.Document).InstallationName + "*";
                else
                    this.Text = ((TInstallationDefinition)m_DrawArea.Document).InstallationName;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call runs first so that Closing handlers can set Cancel. The draw area is
            // then cleared only when the close goes ahead.
            base.OnClosing(e);

            if (!e.Cancel)
            {
                DrawAreaControl.Clear();
            }
        }
	}
}
