/*
 * Edits a caller-owned list of key/value pairs in place. The constructor builds one property
 * control per pair and subscribes to each control's change and delete events. Each of those events
 * re-checks whether OK may be enabled. Only the OK click writes back: it rebuilds the caller's
 * list from the controls in list-box order, so Cancel leaves the list as it was.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Editor
{
	public class TEditAdvancedPropertiesListForm : System.Windows.Forms.Form
	{
		private Peldevio.ApplicationBlocks.FormsAndControls.TControlListBox m_propertyListBox;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_addButton;

        private System.Collections.ArrayList m_propertyList;
       

		private System.ComponentModel.Container components = null;

		public TEditAdvancedPropertiesListForm(System.Collections.ArrayList propertyList)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The field holds the caller's own ArrayList, which the OK handler rewrites.
			m_propertyList = propertyList;
			TAdvancedPropertyControl propCtl;

			foreach (TKeyValuePair kv in propertyList)
			{
				propCtl = new TAdvancedPropertyControl(kv.Key, kv.Value);
				m_propertyListBox.Add(propCtl);
				propCtl.PropertyChanged += new EventHandler(PropertyChangedHandler);
				propCtl.PropertyDeleted += new EventHandler(PropertyDeletedHandler);
			}
			EnableOKButton();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_propertyListBox = new Peldevio.ApplicationBlocks.FormsAndControls.TControlListBox();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_addButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_propertyListBox
            // 
            this.m_propertyListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_propertyListBox.ItemHeight = 24;
            this.m_propertyListBox.Location = new System.Drawing.Point(8, 8);
            this.m_propertyListBox.Name = "m_propertyListBox";
            this.m_propertyListBox.ScrollAlwaysVisible = true;
            this.m_propertyListBox.Size = new System.Drawing.Size(400, 220);
            this.m_propertyListBox.TabIndex = 1;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Location = new System.Drawing.Point(336, 240);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.TabIndex = 2;
            this.m_cancelButton.Text = "&Cancel";
            // 
            // m_okButton
            // 
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Location = new System.Drawing.Point(256, 240);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.TabIndex = 3;
            this.m_okButton.Text = "&OK";
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_addButton
            // 
            this.m_addButton.Location = new System.Drawing.Point(8, 240);
            this.m_addButton.Name = "m_addButton";
            this.m_addButton.TabIndex = 4;
            this.m_addButton.Text = "Add";
            this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
            // 
            // TEditAdvancedPropertiesListForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(418, 273);
            this.ControlBox = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_addButton,
                                                                          this.m_okButton,
                                                                          this.m_cancelButton,
                                                                          this.m_propertyListBox});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "TEditAdvancedPropertiesListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Advanced Properties";
            this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
            this.ResumeLayout(false);
        }
		#endregion

        private void PropertyChangedHandler(object sender, EventArgs e)
        {
            EnableOKButton();
        }

        private void PropertyDeletedHandler(object sender, EventArgs e)
        {
            Focus();
            m_propertyListBox.Remove((System.Windows.Forms.Control)sender);
            EnableOKButton();
        }

        private void EnableOKButton()
        {
            bool enable = true;

            // OK is disabled if any row has an empty name. With no rows the loop never runs, so OK
            // stays enabled and an empty list can be saved.
            foreach (TAdvancedPropertyControl control in m_propertyListBox.Items)
            {
                if (control.PropertyName == "")
                {
                    enable = false;
                }
            }
            m_okButton.Enabled = enable;
        }

		private void m_okButton_Click(object sender, EventArgs e)
		{
			// Clearing first means that rows deleted in the dialog drop out of the caller's list
			// rather than surviving beside the edited ones.
			m_propertyList.Clear();
			TKeyValuePair kvPair;
			foreach (TAdvancedPropertyControl control in m_propertyListBox.Items)
			{
				kvPair = new TKeyValuePair();
				kvPair.Key = control.PropertyName;
				kvPair.Value = control.PropertyValue;
				m_propertyList.Add(kvPair);
			}
		}

		private void m_addButton_Click(object sender, EventArgs e)
		{
			// A new row starts with an empty name, so the check below disables OK until a name is
			// entered and PropertyChanged fires.
			TAdvancedPropertyControl propCtl = new TAdvancedPropertyControl("", "");
			m_propertyListBox.Add(propCtl);
			propCtl.PropertyChanged += new EventHandler(PropertyChangedHandler);
			propCtl.PropertyDeleted += new EventHandler(PropertyDeletedHandler);
			propCtl.BeginEdit();
			EnableOKButton();
		}

	}
}
