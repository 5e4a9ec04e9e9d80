/*
 * A Windows Forms control that edits one upload record: three byte arrays through hex editors and
 * two table names through drop-down lists, which are filled from the compiler's table names.
 * Assigning UploadDataSettings loads a record into the editors. After that, every change in a
 * child control is routed to CheckValid. CheckValid copies all five values back into the same
 * record only when all three hex editors are valid and both lists have a selection. It raises
 * ValidChanged only when that combined validity flips.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;


using Peldevio;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.Ixtavo.Compiler;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Summary description for TUploadDataControl.
	/// </summary>
	public class TUploadDataControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The record that UploadDataSettings shows and CheckValid fills in place, so the caller's
		/// own instance receives the edits.
		/// </summary>
		public class UploadData
		{
			public byte[] DriverData;			// from HexEdit
			public byte[] ProductInfo;		// from HexEdit
			public byte[] DriverDlist;		// from HexEdit
			public string DriverAddr;		// from ComboBox
			public string DriverRam;		// from ComboBox
		}

		private System.EventHandler m_onEventHandler;
		/// <summary>
		/// This is the same object the caller assigned, not a copy; CheckValid writes edited values
		/// into it.
		/// </summary>
		private UploadData m_uploadData = null;
		/// <summary>
		/// Last reported validity; CheckValid compares against it so ValidChanged fires only on a
		/// real change.
		/// </summary>
		private bool m_valid = false;
		private System.ComponentModel.Container components = null;
		private THexEdit m_driverDListHexEdit;
		private Label m_driverAddrLabel;
		private Label m_driverRamLabel;
		private THexEdit m_driverDataHexEdit;
		private THexEdit m_productInfoHexEdit;
		private ComboBox m_driverAddrComboBox;
		private ComboBox m_driverRamComboBox;

		/// <summary>
		/// Raised only from CheckValid, when the combined validity changes.
		/// </summary>
		public event EventHandler ValidChanged
		{
			add
			{
				m_onEventHandler = new EventHandler( (EventHandler) System.Delegate.Combine( m_onEventHandler, value ) );
			}
			remove
			{
				m_onEventHandler = new EventHandler( (EventHandler) System.Delegate.Remove( m_onEventHandler, value ) );
			}
		}

		public bool Valid
		{
			get
			{
				return m_valid;
			}
		}

		public UploadData UploadDataSettings
		{
			get
			{
				return m_uploadData;
			}
			set
			{
				m_uploadData = value;
				if ( m_uploadData != null )
				{
					SetHexData( m_driverDListHexEdit, m_uploadData.DriverDlist );
					SetHexData( m_driverDataHexEdit, m_uploadData.DriverData );
					SetHexData( m_productInfoHexEdit, m_uploadData.ProductInfo );
					m_driverAddrComboBox.SelectedItem = m_uploadData.DriverAddr;
					m_driverRamComboBox.SelectedItem = m_uploadData.DriverRam;
					// The address list listens only to SelectionChangeCommitted, which a
					// programmatic selection does not raise, so this call is needed to check the
					// loaded values.
					CheckValid();
				}
			}
		}
		public TUploadDataControl()
		{
			InitializeComponent();
			PopulateLists();
			// An edit from one valid value to another raises no ValidChanged, so the hex edits'
			// text boxes are followed as well.
			foreach ( THexEdit edit in new THexEdit[] { m_driverDataHexEdit, m_productInfoHexEdit, m_driverDListHexEdit } )
				foreach ( Control inner in edit.Controls )
					if ( inner is TextBox )
						inner.TextChanged += new System.EventHandler( this.m_hexEdit_TextChanged );
			// No list item is selected yet here, so this reports invalid and the still-null record
			// is not touched.
			CheckValid();
		}

		private void PopulateLists()
		{
            try
            {
                // Both lists receive the same names, skipping any that contain "_set". If this
                // throws, the lists keep whatever was added, and with nothing selectable the
                // control can never become valid.
                ArrayList aTables = TCompiler.Instance.GetTableNames();

                foreach (string aTable in aTables)
                {
                    if (aTable.IndexOf("_set") == -1)
                    {
                        m_driverAddrComboBox.Items.Add(aTable);
                        m_driverRamComboBox.Items.Add(aTable);
                    }
                }
            }
            catch
            {
                
            }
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_driverDataHexEdit = new Peldevio.ApplicationBlocks.FormsAndControls.THexEdit();
			this.m_productInfoHexEdit = new Peldevio.ApplicationBlocks.FormsAndControls.THexEdit();
			this.m_driverDListHexEdit = new Peldevio.ApplicationBlocks.FormsAndControls.THexEdit();
			this.m_driverAddrLabel = new System.Windows.Forms.Label();
			this.m_driverRamLabel = new System.Windows.Forms.Label();
			this.m_driverAddrComboBox = new System.Windows.Forms.ComboBox();
			this.m_driverRamComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// m_driverDataHexEdit
			// 
			this.m_driverDataHexEdit.CanChangeLength = true;
			this.m_driverDataHexEdit.Hex = "00";
			this.m_driverDataHexEdit.Label = "Driver Data";
			this.m_driverDataHexEdit.Length = 1;
			this.m_driverDataHexEdit.MaxLength = 256;
			this.m_driverDataHexEdit.MinLength = 1;
			this.m_driverDataHexEdit.Name = "m_driverDataHexEdit";
			this.m_driverDataHexEdit.Size = new System.Drawing.Size(344, 32);
			this.m_driverDataHexEdit.TabIndex = 0;
			this.m_driverDataHexEdit.ValidChanged += new System.EventHandler(this.m_driverDataHexEdit_ValidChanged);
			// 
			// m_productInfoHexEdit
			// 
			this.m_productInfoHexEdit.CanChangeLength = true;
			this.m_productInfoHexEdit.Hex = "00";
			this.m_productInfoHexEdit.Label = "Product Info";
			this.m_productInfoHexEdit.Length = 1;
			this.m_productInfoHexEdit.Location = new System.Drawing.Point(0, 32);
			this.m_productInfoHexEdit.MaxLength = 256;
			this.m_productInfoHexEdit.MinLength = 1;
			this.m_productInfoHexEdit.Name = "m_productInfoHexEdit";
			this.m_productInfoHexEdit.Size = new System.Drawing.Size(344, 32);
			this.m_productInfoHexEdit.TabIndex = 1;
			this.m_productInfoHexEdit.ValidChanged += new System.EventHandler(this.m_productInfoHexEdit_ValidChanged);
			// 
			// m_driverDListHexEdit
			// 
			this.m_driverDListHexEdit.CanChangeLength = true;
			this.m_driverDListHexEdit.Hex = "00";
			this.m_driverDListHexEdit.Label = "Driver Dlist";
			this.m_driverDListHexEdit.Length = 1;
			this.m_driverDListHexEdit.Location = new System.Drawing.Point(0, 64);
			this.m_driverDListHexEdit.MaxLength = 256;
			this.m_driverDListHexEdit.MinLength = 1;
			this.m_driverDListHexEdit.Name = "m_driverDListHexEdit";
			this.m_driverDListHexEdit.Size = new System.Drawing.Size(344, 32);
			this.m_driverDListHexEdit.TabIndex = 2;
			this.m_driverDListHexEdit.ValidChanged += new System.EventHandler(this.m_driverDListHexEdit_ValidChanged);
			// 
			// m_driverAddrLabel
			// 
			this.m_driverAddrLabel.Location = new System.Drawing.Point(0, 104);
			this.m_driverAddrLabel.Name = "m_driverAddrLabel";
			this.m_driverAddrLabel.Size = new System.Drawing.Size(88, 23);
			this.m_driverAddrLabel.TabIndex = 5;
			this.m_driverAddrLabel.Text = "Driver Addr";
			this.m_driverAddrLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_driverRamLabel
			// 
			this.m_driverRamLabel.Location = new System.Drawing.Point(0, 136);
			this.m_driverRamLabel.Name = "m_driverRamLabel";
			this.m_driverRamLabel.Size = new System.Drawing.Size(88, 23);
			this.m_driverRamLabel.TabIndex = 6;
			this.m_driverRamLabel.Text = "Driver Ram";
			this.m_driverRamLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_driverAddrComboBox
			// 
			this.m_driverAddrComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_driverAddrComboBox.Location = new System.Drawing.Point(96, 104);
			this.m_driverAddrComboBox.Name = "m_driverAddrComboBox";
			this.m_driverAddrComboBox.Size = new System.Drawing.Size(144, 21);
			this.m_driverAddrComboBox.TabIndex = 7;
			this.m_driverAddrComboBox.SelectionChangeCommitted += new System.EventHandler(this.m_driverAddrComboBox_SelectionChangeCommitted);
			// 
			// m_driverRamComboBox
			// 
			this.m_driverRamComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_driverRamComboBox.Location = new System.Drawing.Point(96, 136);
			this.m_driverRamComboBox.Name = "m_driverRamComboBox";
			this.m_driverRamComboBox.Size = new System.Drawing.Size(144, 21);
			this.m_driverRamComboBox.TabIndex = 8;
			this.m_driverRamComboBox.SelectedIndexChanged += new System.EventHandler(this.m_driverRamComboBox_SelectedIndexChanged);
			// 
			// TUploadDataControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_driverRamComboBox,
																		  this.m_driverAddrComboBox,
																		  this.m_driverRamLabel,
																		  this.m_driverAddrLabel,
																		  this.m_driverDListHexEdit,
																		  this.m_productInfoHexEdit,
																		  this.m_driverDataHexEdit});
			this.Name = "TUploadDataControl";
			this.Size = new System.Drawing.Size(344, 160);
			this.ResumeLayout(false);

		}
		#endregion

		private void SetHexData( THexEdit edit, Byte[] data )
		{
			string hexString = "";

			if ( data != null)
			{
				// Length is set first so the editor is sized to the byte count. For example, bytes
				// {0x0A, 0xFF} give "0a" and "ff", so Hex is "0aff" with Length 2.
				edit.Length = data.GetLength(0);
				foreach( Byte b in data )
				{
					string hex = Convert.ToString( b, 16 );
					while( hex.Length < 2 )
					{
						hex = "0" + hex;
					}
					hexString += hex;
				}
				edit.Hex = hexString;
			}
			else
			{
				// A null array clears the text and leaves Length unchanged.
				edit.Hex = "";
			}			
		}

		private Byte[] GetHexData( THexEdit edit )
		{
			// Reads two hex characters per byte. For example, "0aff" with Length 2 gives i=0 →
			// "0a" = 10 and i=2 → "ff" = 255.
			Byte[] tData = new byte[edit.Length];

			for ( int i = 0; i < edit.Length * 2; i+=2 )
			{
				tData[i/2] = Convert.ToByte( edit.Hex.Substring( i, 2 ), 16 );
			}

			return tData;
		}

		private void CheckValid()
		{
			bool tValid;

			tValid = m_driverDataHexEdit.Valid && m_driverDListHexEdit.Valid && m_productInfoHexEdit.Valid;

			if ( m_driverRamComboBox.SelectedItem == null || m_driverAddrComboBox.SelectedItem == null )
			{
				tValid = false;
			}

			// Values are copied back only while everything is valid, so an invalid edit leaves the
			// record's previous values in place.
			if ( tValid )
			{
				m_uploadData.DriverDlist = GetHexData( m_driverDListHexEdit );
				m_uploadData.DriverData = GetHexData( m_driverDataHexEdit );
				m_uploadData.ProductInfo = GetHexData( m_productInfoHexEdit );
				m_uploadData.DriverAddr = (string) m_driverAddrComboBox.SelectedItem;
				m_uploadData.DriverRam = (string) m_driverRamComboBox.SelectedItem;
			}

			if ( m_valid != tValid )
			{
				m_valid = tValid;
				if (m_onEventHandler != null)
				{
					m_onEventHandler( this, new EventArgs() );
				}
			}
		}

		private void m_hexEdit_TextChanged(object sender, System.EventArgs e)
		{
			CheckValid();
		}

		private void m_driverDataHexEdit_ValidChanged(object sender, System.EventArgs e)
		{
			CheckValid();
		}

		private void m_productInfoHexEdit_ValidChanged(object sender, System.EventArgs e)
		{
			CheckValid();
		}

		private void m_driverDListHexEdit_ValidChanged(object sender, System.EventArgs e)
		{
			CheckValid();
		}

		private void m_driverAddrComboBox_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			CheckValid();
		}

		/// <summary>
		/// Unlike the address list, this event also fires on programmatic selection, including from
		/// UploadDataSettings.
		/// </summary>
		private void m_driverRamComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CheckValid();
		}
	}
}
