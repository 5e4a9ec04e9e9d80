/*
 * A user control for entering a fixed number of bytes as hexadecimal text, with a spinner that can
 * change how many bytes are expected. Text reaches m_hex either through Hex or through the text
 * box's TextChanged handler. Length changes arrive through Length, MinLength, MaxLength or the
 * spinner, and each ends in ChangeLength, which in turn calls CheckValid. CheckValid recomputes
 * Valid and raises ValidChanged only when the flag flips, so listeners see transitions rather than
 * every edit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	public class THexEdit : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox m_hexTextBox;
		private System.Windows.Forms.Label m_nameLabel;
		private System.Windows.Forms.NumericUpDown m_lengthNumericUpDown;
		private System.Windows.Forms.Label m_bytesLabel;

		public event System.EventHandler ValidChanged;

		private int m_length = 1;
		public int Length
		{
			get { return m_length; }
			set
			{
				// Values outside MinLength..MaxLength are ignored silently, leaving the length and
				// the controls unchanged.
				if (value >= m_minLength && value <= m_maxLength)
				{
					m_length = value;
					ChangeLength();
				}
			}
		}
		private bool m_canChangeLength = false;
		public bool CanChangeLength
		{
			get { return m_canChangeLength; }
			set
			{
				m_canChangeLength = value;
				ChangeLength();
			}
		}
		private string m_hex = "00";
		public string Hex
		{
			get { return m_hex; }
			set
			{
				m_hex = value;
				m_hexTextBox.Text = m_hex;
				// Writing the text box raises TextChanged only when the text differs, so this
				// explicit check covers a text box that already held the same text.
				CheckValid();
			}
		}
		public string Label
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				m_nameLabel.Text = base.Text;
			}
		}
		/// <summary>
		/// Raising the minimum above the current length pulls the length up to it; the spinner's
		/// own Minimum follows.
		/// </summary>
		private int m_minLength = 1;
		public int MinLength
		{
			get { return m_minLength; }
			set
			{
				m_minLength = value;
				m_lengthNumericUpDown.Minimum = m_minLength;
				if (m_minLength > m_length)
				{
					m_length = m_minLength;
					ChangeLength();
				}
			}
		}
		private int m_maxLength = 256;
		public int MaxLength
		{
			get { return m_maxLength; }
			set
			{
				m_maxLength = value;
				m_lengthNumericUpDown.Maximum = m_maxLength;
				// Mirrors MinLength: lowering the maximum below the current length pulls the
				// length down to it and refreshes the controls.
				if (m_maxLength < m_length)
				{
					m_length = m_maxLength;
					ChangeLength();
				}
			}
		}
		private bool m_valid = false;
		public bool Valid
		{
			get { return m_valid; }
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public THexEdit()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The designer leaves the text box empty, so the default "00" is pushed in here, and
			// ChangeLength brings the spinner, the byte label and Valid in line with the default
			// length of 1.
			m_hexTextBox.Text = m_hex;
			ChangeLength();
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
			this.m_hexTextBox = new System.Windows.Forms.TextBox();
			this.m_nameLabel = new System.Windows.Forms.Label();
			this.m_lengthNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_bytesLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_lengthNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// m_hexTextBox
			// 
			this.m_hexTextBox.Location = new System.Drawing.Point(96, 8);
			this.m_hexTextBox.Name = "m_hexTextBox";
			this.m_hexTextBox.Size = new System.Drawing.Size(144, 20);
			this.m_hexTextBox.TabIndex = 0;
			this.m_hexTextBox.Text = "";
			this.m_hexTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_hexTextBox_KeyPress);
			this.m_hexTextBox.TextChanged += new System.EventHandler(this.m_hexTextBox_TextChanged);
			// 
			// m_nameLabel
			// 
			this.m_nameLabel.Location = new System.Drawing.Point(8, 8);
			this.m_nameLabel.Name = "m_nameLabel";
			this.m_nameLabel.Size = new System.Drawing.Size(80, 23);
			this.m_nameLabel.TabIndex = 1;
			this.m_nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_lengthNumericUpDown
			// 
			this.m_lengthNumericUpDown.Location = new System.Drawing.Point(248, 8);
			this.m_lengthNumericUpDown.Maximum = new System.Decimal(new int[] {
																				  256,
																				  0,
																				  0,
																				  0});
			this.m_lengthNumericUpDown.Minimum = new System.Decimal(new int[] {
																				  1,
																				  0,
																				  0,
																				  0});
			this.m_lengthNumericUpDown.Name = "m_lengthNumericUpDown";
			this.m_lengthNumericUpDown.Size = new System.Drawing.Size(56, 20);
			this.m_lengthNumericUpDown.TabIndex = 2;
			this.m_lengthNumericUpDown.Value = new System.Decimal(new int[] {
																				1,
																				0,
																				0,
																				0});
			this.m_lengthNumericUpDown.TextChanged += new System.EventHandler(this.m_lengthNumericUpDown_TextChanged);
			this.m_lengthNumericUpDown.ValueChanged += new System.EventHandler(this.m_lengthNumericUpDown_ValueChanged);
			// 
			// m_bytesLabel
			// 
			this.m_bytesLabel.Location = new System.Drawing.Point(304, 8);
			this.m_bytesLabel.Name = "m_bytesLabel";
			this.m_bytesLabel.Size = new System.Drawing.Size(40, 24);
			this.m_bytesLabel.TabIndex = 3;
			this.m_bytesLabel.Text = "bytes";
			this.m_bytesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// THexEdit
			// 
			this.Controls.Add(this.m_bytesLabel);
			this.Controls.Add(this.m_lengthNumericUpDown);
			this.Controls.Add(this.m_nameLabel);
			this.Controls.Add(this.m_hexTextBox);
			this.Name = "THexEdit";
			this.Size = new System.Drawing.Size(352, 32);
			((System.ComponentModel.ISupportInitialize)(this.m_lengthNumericUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void CheckValid()
		{
			bool valid = false;
			// Valid needs exactly two characters per byte, each pair parsing as base 16; for
			// length 2, "0A1F" passes, "0A1" fails on length and "0A1G" fails when "1G" throws.
			if (m_hex.Length == 2 * m_length)
			{
				valid = true;
				for (int i = 0; i < m_hex.Length; i += 2)
				{
					string b = m_hex.Substring(i, 2);
					try
					{
						System.Convert.ToInt16(b, 16);
					}
					catch
					{
						valid = false;
						break;
					}
				}
			}
			if (valid != m_valid)
			{
				m_valid = valid;
				if (ValidChanged != null)
				{
					ValidChanged(this, new System.EventArgs());
				}
			}
		}

		private void ChangeLength()
		{
			// The text box limit follows the byte count, so 3 bytes allow 6 characters.
			m_hexTextBox.MaxLength = 2 * m_length;
			if (m_length == 1)
			{
				m_bytesLabel.Text = "byte";
			}
			else
			{
				m_bytesLabel.Text = "bytes";
			}
			m_lengthNumericUpDown.Enabled = m_canChangeLength;
			// Setting Value raises ValueChanged, which calls back into this method; the comparison
			// stops that second pass from setting it again.
			if (System.Convert.ToInt16(m_lengthNumericUpDown.Value) != m_length)
			{
				m_lengthNumericUpDown.Value = m_length;
			}
			CheckValid();
		}

		private void m_hexTextBox_TextChanged(object sender, System.EventArgs e)
		{
			m_hex = m_hexTextBox.Text;
			CheckValid();
		}

		private void m_lengthNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			m_length = System.Convert.ToInt16(m_lengthNumericUpDown.Value);
			ChangeLength();
		}

		private void m_lengthNumericUpDown_TextChanged(object sender, System.EventArgs e)
		{
			int length;
			// The spinner's text is parsed while the user types, before the value is committed;
			// unparsable, overflowing or out-of-range text is ignored until it becomes valid.
			try
			{
				length = System.Convert.ToInt16(m_lengthNumericUpDown.Text);
			}
			catch (System.FormatException)
			{
				return;
			}
			catch (System.OverflowException)
			{
				return;
			}
			if (length < m_lengthNumericUpDown.Minimum || length > m_lengthNumericUpDown.Maximum)
			{
				return;
			}
			Length = length;
		}

		private void m_hexTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Hex digits of either case pass, as do control characters such as backspace (below
			// 0x20) and anything from 0x7f up; every other key is swallowed by setting Handled.
			if ((e.KeyChar >= '0' && e.KeyChar <= '9') || (e.KeyChar >= 'A' && e.KeyChar <= 'F') || (e.KeyChar >= 'a' && e.KeyChar <= 'f') || (e.KeyChar < 0x20 || e.KeyChar >= 0x7f))
			{
				return;
			}
			e.Handled = true;
		}
	}
}
