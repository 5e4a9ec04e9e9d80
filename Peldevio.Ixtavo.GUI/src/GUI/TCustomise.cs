/*
 * Shows a dialog with a checked list of three toolbars (Installation, Edit, Item) and keeps a
 * TEnabledToolBars object's flags in step with the ticks. The constructor stores the object first,
 * builds the controls, then ticks each row from its matching flag. Every later tick goes through
 * the ItemCheck handler, which writes the new state straight into the stored object, and the
 * caller reads it back through m_EnabledToolBars. Each member wraps its body in the same handler,
 * which shows the error in a message box and publishes it to the exception manager only on Windows
 * NT-family platforms.
 */
using System;
using Peldevio.ApplicationBlocks.FormsAndControls;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.Factories;
    
namespace Peldevio.Ixtavo.GUI
{
    public class TCustomise : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button m_OKButton;
        private System.Windows.Forms.Button m_CancelButton;
        private System.Windows.Forms.Label m_DescriptionLabel;
        private System.Windows.Forms.CheckedListBox m_ToolBarListBox;

        /// <summary>
        /// Wraps m_EnabledToolBarsInternal; the ItemCheck handler writes to the backing field
        /// directly, so a read here sees each change as soon as a row is toggled.
        /// </summary>
        public Peldevio.Ixtavo.GUI.TEnabledToolBars m_EnabledToolBars
        {
            get
            {
                try
                {
                    return m_EnabledToolBarsInternal;
                }
                catch(System.Exception e)
                {
                    MessageBox.Show(this, "Unexpected Error - " + e.Message, "Error from Ixtavo");
                    if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(e);
                    } 
                    // A failed read ends the application and returns null, whereas a failed write
                    // below only reports the error and carries on.
                    System.Windows.Forms.Application.Exit();
                    return null;
                }
            }
            set
            {
                try
                {                        
                    this.m_EnabledToolBarsInternal = value;
                }
                catch(System.Exception e)
                {
                    MessageBox.Show(this, "Unexpected Error - " + e.Message, "Error from Ixtavo");
                    if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(e);
                    }
                }               
            }
        }
        private System.ComponentModel.Container components = null;
        private Peldevio.Ixtavo.GUI.TEnabledToolBars m_EnabledToolBarsInternal;

        /// <summary>
        /// enabledToolbars supplies the starting tick for each row and then receives every change
        /// the user makes.
        /// </summary>
        public TCustomise(Peldevio.Ixtavo.GUI.TEnabledToolBars enabledToolbars)
        {
            try
            {
                // This must come before InitializeComponent and the SetItemChecked calls, because
                // the ItemCheck handler wired in InitializeComponent dereferences the backing
                // field whenever a row changes; a null field there would throw into the catch
                // below.
                m_EnabledToolBars = enabledToolbars;
                InitializeComponent();

                // Set the relevant checkboxes for the toolbars that are enabled
                // The toolbar order is initialised in this order Installation,Edit,Item so setup the
                // checkboxes in the same order
                m_ToolBarListBox.SetItemChecked(0, m_EnabledToolBars.m_InstallationToolBar);
                // Indexes 0 to 2 must match the order of the Items.AddRange list and the switch
                // cases in m_ToolBarListBox_ItemCheck; a call that changes a row's state raises
                // ItemCheck, which writes the same value back into the flag.
                m_ToolBarListBox.SetItemChecked(1, m_EnabledToolBars.m_EditToolBar);
                m_ToolBarListBox.SetItemChecked(2, m_EnabledToolBars.m_ItemToolBar);
            }
            catch(System.Exception e)
            {
                MessageBox.Show(this, "Unexpected Error - " + e.Message, "Error from Ixtavo");
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(e);
                }
            }
        }

        /// <summary>
        /// Also reached from m_OKButton_Click, which calls Dispose to close the dialog.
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
            catch(System.Exception e)
            {
                MessageBox.Show(this, "Unexpected Error - " + e.Message, "Error from Ixtavo");
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(e);
                }
            }
        }

		/// <summary>
		/// ControlBox is false, so the dialog closes only through OK (or Enter, via AcceptButton)
		/// or Cancel (or Escape, via CancelButton, whose DialogResult of Cancel ends a modal
		/// ShowDialog).
		/// </summary>
		private void InitializeComponent()
		{
            this.m_OKButton = new System.Windows.Forms.Button();
            this.m_CancelButton = new System.Windows.Forms.Button();
            this.m_DescriptionLabel = new System.Windows.Forms.Label();
            this.m_ToolBarListBox = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // m_OKButton
            // 
            this.m_OKButton.Location = new System.Drawing.Point(120, 232);
            this.m_OKButton.Name = "m_OKButton";
            this.m_OKButton.TabIndex = 0;
            this.m_OKButton.Text = "OK";
            this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
            // 
            // m_CancelButton
            // 
            this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CancelButton.Location = new System.Drawing.Point(200, 232);
            this.m_CancelButton.Name = "m_CancelButton";
            this.m_CancelButton.TabIndex = 1;
            this.m_CancelButton.Text = "Cancel";
            // 
            // m_DescriptionLabel
            // 
            this.m_DescriptionLabel.Location = new System.Drawing.Point(16, 8);
            this.m_DescriptionLabel.Name = "m_DescriptionLabel";
            this.m_DescriptionLabel.Size = new System.Drawing.Size(256, 23);
            this.m_DescriptionLabel.TabIndex = 3;
            this.m_DescriptionLabel.Text = "Select the toolbars you wish to enable/disable";
            // 
            // m_ToolBarListBox
            // 
            this.m_ToolBarListBox.CheckOnClick = true;
            this.m_ToolBarListBox.Items.AddRange(new object[] {
                                                                  "Installation",
                                                                  "Edit",
                                                                  "Item"});
            this.m_ToolBarListBox.Location = new System.Drawing.Point(16, 32);
            this.m_ToolBarListBox.Name = "m_ToolBarListBox";
            this.m_ToolBarListBox.Size = new System.Drawing.Size(256, 184);
            this.m_ToolBarListBox.TabIndex = 4;
            this.m_ToolBarListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_ToolBarListBox_ItemCheck);
            // 
            // TCustomise
            // 
            this.AcceptButton = this.m_OKButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_CancelButton;
            this.ClientSize = new System.Drawing.Size(288, 266);
            this.ControlBox = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_ToolBarListBox,
                                                                          this.m_DescriptionLabel,
                                                                          this.m_CancelButton,
                                                                          this.m_OKButton});
            this.Name = "TCustomise";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Customise";
            this.ResumeLayout(false);

        }
 
        /// <summary>
        /// ItemCheck is raised before the list updates its own state, so the handler reads
        /// e.NewValue rather than the list; an index outside 0 to 2 matches no case and changes
        /// nothing.
        /// </summary>
        private void m_ToolBarListBox_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            try
            {
                //The order of the toolbars is determined in TGeneralOptions.cs
                switch (e.Index)
                {
                    case 0 : //Installation
                        // Only Checked and Unchecked change the flag; Indeterminate leaves it as
                        // it was.
                        if (e.NewValue == CheckState.Checked)
                        {
                            this.m_EnabledToolBarsInternal.m_InstallationToolBar = true;
                        }
                        else if (e.NewValue == CheckState.Unchecked)
                        {
                            this.m_EnabledToolBarsInternal.m_InstallationToolBar = false;
                        }
                        break;

                    case 1 : //Edit
                        if (e.NewValue == CheckState.Checked)
                        {
                            this.m_EnabledToolBarsInternal.m_EditToolBar = true;
                        }
                        else if (e.NewValue == CheckState.Unchecked)
                        {
                            this.m_EnabledToolBarsInternal.m_EditToolBar = false;
                        }
                        break;

                    case 2 : //Item
                        if (e.NewValue == CheckState.Checked)
                        {
                            this.m_EnabledToolBarsInternal.m_ItemToolBar = true;
                        }
                        else if (e.NewValue == CheckState.Unchecked)
                        {
                            this.m_EnabledToolBarsInternal.m_ItemToolBar = false;
                        }
                        break;
                }
            }
            catch(System.Exception ex)
            {
                MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                }
            }
        }

        /// <summary>
        /// Setting DialogResult to OK gives the caller the result; Dispose then tears down the form
        /// and its controls through the override above.
        /// </summary>
        private void m_OKButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.OK;
                this.Dispose();
            }
            catch(System.Exception ex)
            {
                MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                }
            }
        }
    }
}
