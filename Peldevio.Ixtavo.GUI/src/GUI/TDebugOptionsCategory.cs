/*
 * Supplies the debug page of an options form: UpdateDisplay fills a read-only version box and a
 * debug-tables checkbox from the current options, and CommitChanges writes only the checkbox back.
 */
using System;
using Peldevio.ApplicationBlocks.OptionsForm;
using Peldevio.Ixtavo.UploadInterfaces;

namespace Peldevio.Ixtavo.GUI
{
	public class TDebugOptionsCategory : Peldevio.ApplicationBlocks.OptionsForm.TOptionsSection
	{
        private System.Windows.Forms.Label m_RCUSoftwareVersionLabel;
        private System.Windows.Forms.CheckBox m_DebugTablesCheckBox;
        private System.Windows.Forms.Label m_DebugDescription;
		private System.Windows.Forms.TextBox m_RCUSoftwareVersion;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TDebugOptionsCategory()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_RCUSoftwareVersionLabel = new System.Windows.Forms.Label();
            this.m_DebugTablesCheckBox = new System.Windows.Forms.CheckBox();
            this.m_DebugDescription = new System.Windows.Forms.Label();
            this.m_RCUSoftwareVersion = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_RCUSoftwareVersionLabel
            // 
            this.m_RCUSoftwareVersionLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_RCUSoftwareVersionLabel.Location = new System.Drawing.Point(48, 96);
            this.m_RCUSoftwareVersionLabel.Name = "m_RCUSoftwareVersionLabel";
            this.m_RCUSoftwareVersionLabel.Size = new System.Drawing.Size(152, 23);
            this.m_RCUSoftwareVersionLabel.TabIndex = 0;
            this.m_RCUSoftwareVersionLabel.Text = "RCU Software Version:";
            // 
            // m_DebugTablesCheckBox
            // 
            this.m_DebugTablesCheckBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_DebugTablesCheckBox.Location = new System.Drawing.Point(48, 128);
            this.m_DebugTablesCheckBox.Name = "m_DebugTablesCheckBox";
            this.m_DebugTablesCheckBox.Size = new System.Drawing.Size(288, 24);
            this.m_DebugTablesCheckBox.TabIndex = 2;
            this.m_DebugTablesCheckBox.Text = "Create Debug tables when uploading";
            // 
            // m_DebugDescription
            // 
            this.m_DebugDescription.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_DebugDescription.Location = new System.Drawing.Point(24, 24);
            this.m_DebugDescription.Name = "m_DebugDescription";
            this.m_DebugDescription.Size = new System.Drawing.Size(344, 48);
            this.m_DebugDescription.TabIndex = 20;
            this.m_DebugDescription.Text = "The following details are for debug purposes only";
            // 
            // m_RCUSoftwareVersion
            // 
            this.m_RCUSoftwareVersion.BackColor = System.Drawing.SystemColors.Control;
            this.m_RCUSoftwareVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_RCUSoftwareVersion.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_RCUSoftwareVersion.Location = new System.Drawing.Point(208, 96);
            this.m_RCUSoftwareVersion.Name = "m_RCUSoftwareVersion";
            this.m_RCUSoftwareVersion.ReadOnly = true;
            this.m_RCUSoftwareVersion.Size = new System.Drawing.Size(120, 15);
            this.m_RCUSoftwareVersion.TabIndex = 21;
            this.m_RCUSoftwareVersion.Text = "VERSION";
            // 
            // TDebugOptionsCategory
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_RCUSoftwareVersion,
                                                                          this.m_DebugDescription,
                                                                          this.m_DebugTablesCheckBox,
                                                                          this.m_RCUSoftwareVersionLabel});
            this.Name = "TDebugOptionsCategory";
            this.Size = new System.Drawing.Size(392, 334);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Casts to TGeneralOptions, so any other TOptions type throws InvalidCastException; the
		/// version text is display-only and is never copied back.
		/// </summary>
		public override void CommitChanges(TOptions mainOptions)
		{
            ((TGeneralOptions)mainOptions).UploadOptions.OutputDebugTables = m_DebugTablesCheckBox.Checked;
		}

		protected override void UpdateDisplay()
		{
			// m_CurrentOptions comes from the TOptionsSection base and follows the same cast rule
			// as CommitChanges; this replaces the version box's design-time text.
			TUploadOptions options = ((TGeneralOptions)m_CurrentOptions).UploadOptions;

			this.m_RCUSoftwareVersion.Text = options.RCUSoftwareVersion;
			this.m_DebugTablesCheckBox.Checked = options.OutputDebugTables;
		}
    }
}
