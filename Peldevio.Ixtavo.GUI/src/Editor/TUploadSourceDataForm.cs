/*
 * Edits an UploadSourceData object that the caller passes in. The constructor fills the lookup
 * list from the compiler's table names, gives the object to the embedded upload control, and shows
 * the object's caption, type byte and lookup name. Every change in validity, selection or the Use
 * Lookup box calls EnableOKButton again. Clicking OK writes the type byte and the lookup name back
 * into that same object.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Contains functionality for uploading source data
	/// </summary>
	public class TUploadSourceDataForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_okButton;
		private TUploadDataControl m_uploadDataControl;
		private Peldevio.ApplicationBlocks.FormsAndControls.THexEdit m_typeHexEdit;
		private UploadSourceData m_uploadData;
		private System.Windows.Forms.Label m_driverDListLookupLabel;
		private System.Windows.Forms.ComboBox m_driverDListLookupComboBox;
		private System.Windows.Forms.CheckBox m_useLookupCheckBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Adds to the base upload settings the caption shown as the form title, the lookup table
		/// name (null when no lookup is used) and the one-byte type.
		/// </summary>
		public class UploadSourceData : TUploadDataControl.UploadData
		{ 
			public string Text; 
			public string DriverDListLookup;
			public byte TypeSetting;
		}

		public TUploadSourceDataForm( UploadSourceData uploadData )
		{
			//
			// Required for designer support
			//
			InitializeComponent();
			// The list must be filled before the stored lookup is selected below, otherwise the
			// selection cannot match an item and stays at -1.
			PopulateList();

			m_uploadData = uploadData;
			m_uploadDataControl.UploadDataSettings = m_uploadData;
			Text = m_uploadData.Text;
			// One byte fixes the edit to two hex digits, which is the width the padding below and
			// the parse on OK both expect.
			m_typeHexEdit.Length = 1;
			// Base-16 text of a byte drops the leading zero, so it is padded to the two digits the
			// one-byte edit holds, e.g. 0x0A gives "a", then "0a".
			string hexString = Convert.ToString( m_uploadData.TypeSetting, 16 );
			while( hexString.Length < 2 )
			{
				hexString = "0" + hexString;
			}
			m_typeHexEdit.Hex = hexString;
			// A stored name that the filtered list lacks cannot be selected, so the index stays -1
			// and OK waits for the user to pick an item.
			m_driverDListLookupComboBox.SelectedItem = m_uploadData.DriverDListLookup;
			// A null lookup name means no lookup is used.
			m_useLookupCheckBox.Checked = !( m_uploadData.DriverDListLookup == null );
			m_driverDListLookupComboBox.Enabled = m_useLookupCheckBox.Checked;
			// Sets the OK state for the values just loaded, before any control change has run the
			// handlers.
			EnableOKButton();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void EnableOKButton()
		{
			// OK needs both inputs valid and, when a lookup is used, an item chosen.
			if( m_uploadDataControl.Valid
				&& m_typeHexEdit.Valid
				&& (m_driverDListLookupComboBox.SelectedIndex != -1 || !m_useLookupCheckBox.Checked) )
			{
				m_okButton.Enabled = true;
			}
			else
			{
				m_okButton.Enabled = false;
			}
		}

		private void m_uploadDataControl_ValidChanged(object sender, System.EventArgs e)
		{
			EnableOKButton();
		}

		private void InitializeComponent()
		{
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_uploadDataControl = new TUploadDataControl();
			this.m_typeHexEdit = new Peldevio.ApplicationBlocks.FormsAndControls.THexEdit();
			this.m_driverDListLookupLabel = new System.Windows.Forms.Label();
			this.m_driverDListLookupComboBox = new System.Windows.Forms.ComboBox();
			this.m_useLookupCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_okButton
			//
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Location = new System.Drawing.Point(192, 248);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.TabIndex = 5;
			this.m_okButton.Text = "OK";
			this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(272, 248);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.TabIndex = 4;
			this.m_cancelButton.Text = "Cancel";
			// 
			// m_uploadDataControl
			// 
			this.m_uploadDataControl.Location = new System.Drawing.Point(8, 8);
			this.m_uploadDataControl.Name = "m_uploadDataControl";
			this.m_uploadDataControl.Size = new System.Drawing.Size(344, 168);
			this.m_uploadDataControl.TabIndex = 3;
			this.m_uploadDataControl.UploadDataSettings = null;
			this.m_uploadDataControl.ValidChanged += new System.EventHandler(this.m_uploadDataControl_ValidChanged);
			// 
			// m_typeHexEdit
			// 
			this.m_typeHexEdit.CanChangeLength = false;
			this.m_typeHexEdit.Hex = "00";
			this.m_typeHexEdit.Label = "Type";
			this.m_typeHexEdit.Length = 1;
			this.m_typeHexEdit.Location = new System.Drawing.Point(8, 200);
			this.m_typeHexEdit.MaxLength = 256;
			this.m_typeHexEdit.MinLength = 1;
			this.m_typeHexEdit.Name = "m_typeHexEdit";
			this.m_typeHexEdit.Size = new System.Drawing.Size(344, 32);
			this.m_typeHexEdit.TabIndex = 6;
			this.m_typeHexEdit.ValidChanged += new System.EventHandler(this.m_typeHexEdit_ValidChanged);
			// 
			// m_driverDListLookupLabel
			// 
			this.m_driverDListLookupLabel.Location = new System.Drawing.Point(8, 176);
			this.m_driverDListLookupLabel.Name = "m_driverDListLookupLabel";
			this.m_driverDListLookupLabel.Size = new System.Drawing.Size(88, 23);
			this.m_driverDListLookupLabel.TabIndex = 7;
			this.m_driverDListLookupLabel.Text = "DList Lookup";
			this.m_driverDListLookupLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_driverDListLookupComboBox
			// 
			this.m_driverDListLookupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_driverDListLookupComboBox.Location = new System.Drawing.Point(104, 176);
			this.m_driverDListLookupComboBox.Name = "m_driverDListLookupComboBox";
			this.m_driverDListLookupComboBox.Size = new System.Drawing.Size(144, 21);
			this.m_driverDListLookupComboBox.TabIndex = 8;
			this.m_driverDListLookupComboBox.SelectedIndexChanged += new System.EventHandler(this.m_driverDListLookupComboBox_SelectedIndexChanged);
			// 
			// m_useLookupCheckBox
			// 
			this.m_useLookupCheckBox.Location = new System.Drawing.Point(256, 176);
			this.m_useLookupCheckBox.Name = "m_useLookupCheckBox";
			this.m_useLookupCheckBox.TabIndex = 9;
			this.m_useLookupCheckBox.Text = "Use Lookup";
			this.m_useLookupCheckBox.CheckedChanged += new System.EventHandler(this.m_useLookupCheckBox_CheckedChanged);
			// 
			// TUploadSourceDataForm
			// 
			this.AcceptButton = this.m_cancelButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(360, 279);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_useLookupCheckBox,
																		  this.m_driverDListLookupComboBox,
																		  this.m_driverDListLookupLabel,
																		  this.m_typeHexEdit,
																		  this.m_okButton,
																		  this.m_cancelButton,
																		  this.m_uploadDataControl});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TUploadSourceDataForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TUploadSourceDataForm";
			this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
			this.ResumeLayout(false);
		}

		private void m_typeHexEdit_ValidChanged(object sender, System.EventArgs e)
		{
			EnableOKButton();
		}

		private void m_driverDListLookupComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableOKButton();
		}

		private void PopulateList()
		{
			// If the table names cannot be read, the list stays empty, so OK stays disabled while
			// Use Lookup is checked.
			try
			{
                ArrayList tableNames = Compiler.TCompiler.Instance.GetTableNames();
                foreach( string name in tableNames )
                {
                    // Only table names containing "_set" are offered.
                    if( name.IndexOf( "_set" ) != -1 )
                    {
                        m_driverDListLookupComboBox.Items.Add( name );
                    }
                }
			}
			catch {}
		}

		private void m_useLookupCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Disabling the list keeps its selection, so checking the box again restores the
			// earlier choice.
			this.m_driverDListLookupComboBox.Enabled = m_useLookupCheckBox.Checked;
			EnableOKButton();
		}

		private void m_okButton_Click(object sender, System.EventArgs e)
		{
			// The first two hex digits form the type byte, e.g. "0a" gives 10.
			m_uploadData.TypeSetting = Convert.ToByte( this.m_typeHexEdit.Hex.Substring( 0, 2 ), 16 );
			if( m_useLookupCheckBox.Checked )
			{
				// The cast holds because the list only ever holds the table-name strings added by
				// PopulateList.
				m_uploadData.DriverDListLookup = (string)m_driverDListLookupComboBox.SelectedItem;
			}
			else
			{
				// Null is stored even if an item is still selected, which is the same null the
				// constructor reads as no lookup.
				m_uploadData.DriverDListLookup = null;
			}
		}
	}
}
