/*
 * Shows a 16-character serial number as four four-character boxes separated by dash labels, all on
 * one bordered white panel. The SerialNumber property joins the boxes with dashes on read and
 * splits a dashed string back into them on write. The first three boxes accept only hex digits and
 * control keys, and a fifth character typed into a full box moves into the next box. Any text
 * change in any box raises SerialNumberChanged with the whole joined number. IsValid reports
 * whether all four boxes are full.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	// delegate for the serial number changed event
    /// <summary>
    /// Handles the SerialNumberChanged event.
    /// </summary>
    /// <param name="sender">The objet that sent the event</param>
    /// <param name="newSerial">The new serial number</param>
    /// <remarks>
    /// Due to what may appear to be a defect in Visual Studio, this event cannot be handled by
    /// invoking the designer added event handler.  It must be hooked via code.
    /// </remarks>
    public delegate void SerialNumberChangedHandler(object sender, string newSerial);

	/// <summary>
	/// A specialized TextBox object that allows the user to enter a serial number using 16 digits
	/// organised into 4 groups of 4 digits per group.
	/// </summary>
	public class TSerialNumberTextBox : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Dash labels placed between the boxes; they are only drawn and are never read back.
		/// </summary>
		private System.Windows.Forms.Label m_Dash2;
		private System.Windows.Forms.Label m_Dash1;
		/// <summary>
		/// Each part box has MaxLength 4, upper-case casing and starts as "0000"; Part1 to Part4
		/// sit left to right at x = 8, 48, 88, 128.
		/// </summary>
		private System.Windows.Forms.TextBox m_SerialNumberPart4;
		/// <summary>
		/// Panel that holds all seven child controls and gives the group one shared border and
		/// background.
		/// </summary>
		private System.Windows.Forms.Panel m_BackPanel;
		private System.Windows.Forms.TextBox m_SerialNumberPart1;
		private System.Windows.Forms.TextBox m_SerialNumberPart2;
		private System.Windows.Forms.TextBox m_SerialNumberPart3;
		private System.Windows.Forms.Label m_Dash3;
		/// <summary>
		/// Backing delegate for SerialNumberChanged; it stays null until a handler is added, so
		/// each raise checks it first.
		/// </summary>
		private SerialNumberChangedHandler m_serialNumberChangedHandler;

        /// <summary>
        /// Called automatically when the value of the serial number changes
        /// </summary>
        public event SerialNumberChangedHandler SerialNumberChanged
        {
            // Handlers are combined by hand here, as the delegate remarks above say a handler must
            // be attached in code.
            add{m_serialNumberChangedHandler += value;}
            remove{m_serialNumberChangedHandler -= value;}
        }

        /// <summary>
        /// Gets or sets the value of the serial number
        /// </summary>
        public string SerialNumber
        {
            // Empty boxes still give their dashes, so all-empty boxes read "---".
            get 
            {
                // Build and return the serial number
                return this.m_SerialNumberPart1.Text + '-' +
                    this.m_SerialNumberPart2.Text + '-' +
                    this.m_SerialNumberPart3.Text + '-' +
                    this.m_SerialNumberPart4.Text;
            }
			// Checks only the length of each part, never its characters; "1234-ABCD-00FF-9" fills
			// the boxes with 1234, ABCD, 00FF and 9.
			set 
			{
				// Get the index of the first dash
				int dashIndex = value.IndexOf("-");
				// A value with no dash at all fails here before anything is split.
				if (dashIndex == -1)
					throw new ArgumentException("Invalid SerialNumber: " + value, "SerialNumber");

				// Get the first part of the number
				string part1 = value.Substring(0, dashIndex);
				if (part1.Length > 4)
					throw new ArgumentException("Invalid SerialNumber: " + value, "SerialNumber");
				
				// Get the index of the second dash
				int nextDashIndex = value.IndexOf("-", dashIndex + 1);

				// Get the second part of the number
				string part2 = value.Substring(dashIndex + 1, nextDashIndex - dashIndex - 1);
				// If the second dash is missing, nextDashIndex is -1, the Substring length is
				// negative, and Substring throws before this check is reached.
				if (part2.Length > 4)
					throw new ArgumentException("Invalid SerialNumber: " + value, "SerialNumber");

				// Use the results from above to determine the next position to check for a dash
				dashIndex = nextDashIndex;

				// Get the index of the third dash
				nextDashIndex = value.IndexOf("-", dashIndex + 1);

				// Get the third part of the number
				string part3 = value.Substring(dashIndex + 1, nextDashIndex - dashIndex - 1);
				if (part3.Length > 4)
					throw new ArgumentException("Invalid SerialNumber: " + value, "SerialNumber");

				// Use the results from above to determine the last position in the string to check
				dashIndex = nextDashIndex;

				// Get the last part of the number
				string part4 = value.Substring(dashIndex + 1);
				// Part4 is everything after the third dash, so any extra dash lands here and
				// counts toward its length limit.
				if (part4.Length > 4)
					throw new ArgumentException("Invalid SerialNumber: " + value, "SerialNumber");

				// Set the four parts of the serial number
				this.m_SerialNumberPart1.Text = part1;
				// Each assignment that changes a box also runs that box's TextChanged handler, so
				// listeners can get several events for one set, plus the one raised below.
				this.m_SerialNumberPart2.Text = part2;
				this.m_SerialNumberPart3.Text = part3;
				this.m_SerialNumberPart4.Text = part4;

				// Fire off the event
                if (m_serialNumberChangedHandler != null)
                    m_serialNumberChangedHandler(this, this.SerialNumber);
			}
        }
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Default constructor
		/// </summary>
		public TSerialNumberTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases the designer container; the base call runs in both
			// cases.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.m_Dash2 = new System.Windows.Forms.Label();
			this.m_Dash1 = new System.Windows.Forms.Label();
			this.m_SerialNumberPart4 = new System.Windows.Forms.TextBox();
			this.m_BackPanel = new System.Windows.Forms.Panel();
			this.m_SerialNumberPart1 = new System.Windows.Forms.TextBox();
			this.m_SerialNumberPart2 = new System.Windows.Forms.TextBox();
			this.m_SerialNumberPart3 = new System.Windows.Forms.TextBox();
			this.m_Dash3 = new System.Windows.Forms.Label();
			this.m_BackPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_Dash2
			// 
			this.m_Dash2.BackColor = System.Drawing.Color.White;
			this.m_Dash2.Location = new System.Drawing.Point(80, 2);
			this.m_Dash2.Name = "m_Dash2";
			this.m_Dash2.Size = new System.Drawing.Size(10, 13);
			this.m_Dash2.TabIndex = 5;
			this.m_Dash2.Text = "-";
			this.m_Dash2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_Dash1
			// 
			this.m_Dash1.BackColor = System.Drawing.Color.White;
			this.m_Dash1.Location = new System.Drawing.Point(40, 2);
			this.m_Dash1.Name = "m_Dash1";
			this.m_Dash1.Size = new System.Drawing.Size(10, 13);
			this.m_Dash1.TabIndex = 4;
			this.m_Dash1.Text = "-";
			this.m_Dash1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_SerialNumberPart4
			// 
			this.m_SerialNumberPart4.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_SerialNumberPart4.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.m_SerialNumberPart4.Location = new System.Drawing.Point(128, 2);
			this.m_SerialNumberPart4.MaxLength = 4;
			this.m_SerialNumberPart4.Name = "m_SerialNumberPart4";
			this.m_SerialNumberPart4.Size = new System.Drawing.Size(32, 13);
			this.m_SerialNumberPart4.TabIndex = 6;
			this.m_SerialNumberPart4.Text = "0000";
			this.m_SerialNumberPart4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_SerialNumberPart4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_SerialNumberPart4_MouseDown);
			this.m_SerialNumberPart4.TextChanged += new System.EventHandler(this.m_SerialNumberPart4_TextChanged);
			this.m_SerialNumberPart4.Leave += new System.EventHandler(this.m_SerialNumberPart4_Leave);
			// 
			// m_BackPanel
			// 
			this.m_BackPanel.BackColor = System.Drawing.Color.White;
			this.m_BackPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_BackPanel.Controls.Add(this.m_SerialNumberPart1);
			this.m_BackPanel.Controls.Add(this.m_SerialNumberPart2);
			this.m_BackPanel.Controls.Add(this.m_SerialNumberPart3);
			this.m_BackPanel.Controls.Add(this.m_SerialNumberPart4);
			this.m_BackPanel.Controls.Add(this.m_Dash1);
			this.m_BackPanel.Controls.Add(this.m_Dash2);
			this.m_BackPanel.Controls.Add(this.m_Dash3);
			this.m_BackPanel.Location = new System.Drawing.Point(0, 0);
			this.m_BackPanel.Name = "m_BackPanel";
			this.m_BackPanel.Size = new System.Drawing.Size(176, 20);
			this.m_BackPanel.TabIndex = 4;
			// 
			// m_SerialNumberPart1
			// 
			this.m_SerialNumberPart1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_SerialNumberPart1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.m_SerialNumberPart1.Location = new System.Drawing.Point(8, 2);
			this.m_SerialNumberPart1.MaxLength = 4;
			this.m_SerialNumberPart1.Name = "m_SerialNumberPart1";
			this.m_SerialNumberPart1.Size = new System.Drawing.Size(32, 13);
			this.m_SerialNumberPart1.TabIndex = 2;
			this.m_SerialNumberPart1.Text = "0000";
			this.m_SerialNumberPart1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_SerialNumberPart1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_SerialNumberPart1_MouseDown);
			this.m_SerialNumberPart1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_SerialNumberPart1_KeyPress);
			this.m_SerialNumberPart1.TextChanged += new System.EventHandler(this.m_SerialNumberPart1_TextChanged);
			this.m_SerialNumberPart1.Leave += new System.EventHandler(this.m_SerialNumberPart1_Leave);
			// 
			// m_SerialNumberPart2
			// 
			this.m_SerialNumberPart2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_SerialNumberPart2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.m_SerialNumberPart2.Location = new System.Drawing.Point(48, 2);
			this.m_SerialNumberPart2.MaxLength = 4;
			this.m_SerialNumberPart2.Name = "m_SerialNumberPart2";
			this.m_SerialNumberPart2.Size = new System.Drawing.Size(32, 13);
			this.m_SerialNumberPart2.TabIndex = 4;
			this.m_SerialNumberPart2.Text = "0000";
			this.m_SerialNumberPart2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_SerialNumberPart2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_SerialNumberPart2_MouseDown);
			this.m_SerialNumberPart2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_SerialNumberPart2_KeyPress);
			this.m_SerialNumberPart2.TextChanged += new System.EventHandler(this.m_SerialNumberPart2_TextChanged);
			this.m_SerialNumberPart2.Leave += new System.EventHandler(this.m_SerialNumberPart2_Leave);
			// 
			// m_SerialNumberPart3
			// 
			this.m_SerialNumberPart3.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_SerialNumberPart3.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.m_SerialNumberPart3.Location = new System.Drawing.Point(88, 2);
			this.m_SerialNumberPart3.MaxLength = 4;
			this.m_SerialNumberPart3.Name = "m_SerialNumberPart3";
			this.m_SerialNumberPart3.Size = new System.Drawing.Size(32, 13);
			this.m_SerialNumberPart3.TabIndex = 5;
			this.m_SerialNumberPart3.Text = "0000";
			this.m_SerialNumberPart3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m_SerialNumberPart3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_SerialNumberPart3_MouseDown);
			this.m_SerialNumberPart3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_SerialNumberPart3_KeyPress);
			this.m_SerialNumberPart3.TextChanged += new System.EventHandler(this.m_SerialNumberPart3_TextChanged);
			this.m_SerialNumberPart3.Leave += new System.EventHandler(this.m_SerialNumberPart3_Leave);
			// 
			// m_Dash3
			// 
			this.m_Dash3.BackColor = System.Drawing.Color.White;
			this.m_Dash3.Location = new System.Drawing.Point(120, 2);
			this.m_Dash3.Name = "m_Dash3";
			this.m_Dash3.Size = new System.Drawing.Size(10, 13);
			this.m_Dash3.TabIndex = 6;
			this.m_Dash3.Text = "-";
			this.m_Dash3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// TSerialNumberTextBox
			// 
			this.Controls.Add(this.m_BackPanel);
			this.Name = "TSerialNumberTextBox";
			this.Size = new System.Drawing.Size(176, 20);
			this.m_BackPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs before the key reaches Part1; marking e.Handled stops the TextBox from inserting
		/// the character.
		/// </summary>
		private void m_SerialNumberPart1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Lets through control keys such as Backspace, decimal digits and the letters A to F
			// in either case; anything else is swallowed.
			if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && e.KeyChar != 'A'
				&& e.KeyChar != 'a' && e.KeyChar != 'B' && e.KeyChar != 'b' && e.KeyChar != 'C'
				&& e.KeyChar != 'c' && e.KeyChar != 'D' && e.KeyChar != 'd' && e.KeyChar != 'E'
				&& e.KeyChar != 'e' && e.KeyChar != 'F' && e.KeyChar != 'f')
				e.Handled = true;
			else if (!Char.IsControl(e.KeyChar))
			{
				// The box is full and no text is selected, so the key cannot replace anything
				// here. For example, with "12AB" typing 'C' starts Part2 as "C" and leaves the
				// caret after it.
				if (m_SerialNumberPart1.Text.Length == 4 && m_SerialNumberPart1.SelectionLength == 0)
				{
					e.Handled = true;
					m_SerialNumberPart2.Text = "" + e.KeyChar;
					m_SerialNumberPart2.SelectionStart = 1;
					m_SerialNumberPart2.Focus();
				}
			}
		}

		/// <summary>
		/// Same filter and overflow as Part1, passing the extra key on to Part3.
		/// </summary>
		private void m_SerialNumberPart2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && e.KeyChar != 'A'
				&& e.KeyChar != 'a' && e.KeyChar != 'B' && e.KeyChar != 'b' && e.KeyChar != 'C'
				&& e.KeyChar != 'c' && e.KeyChar != 'D' && e.KeyChar != 'd' && e.KeyChar != 'E'
				&& e.KeyChar != 'e' && e.KeyChar != 'F' && e.KeyChar != 'f')
				e.Handled = true;
			else if (!Char.IsControl(e.KeyChar))
			{
				if (m_SerialNumberPart2.Text.Length == 4 && m_SerialNumberPart2.SelectionLength == 0)
				{
					e.Handled = true;
					m_SerialNumberPart3.Text = "" + e.KeyChar;
					m_SerialNumberPart3.SelectionStart = 1;
					m_SerialNumberPart3.Focus();
				}
			}
		}

		/// <summary>
		/// Same filter and overflow, passing on to Part4, the last box this chain reaches.
		/// </summary>
		private void m_SerialNumberPart3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && e.KeyChar != 'A'
				&& e.KeyChar != 'a' && e.KeyChar != 'B' && e.KeyChar != 'b' && e.KeyChar != 'C'
				&& e.KeyChar != 'c' && e.KeyChar != 'D' && e.KeyChar != 'd' && e.KeyChar != 'E'
				&& e.KeyChar != 'e' && e.KeyChar != 'F' && e.KeyChar != 'f')
				e.Handled = true;
			else if (!Char.IsControl(e.KeyChar))
			{
				if (m_SerialNumberPart3.Text.Length == 4 && m_SerialNumberPart3.SelectionLength == 0)
				{
					e.Handled = true;
					m_SerialNumberPart4.Text = "" + e.KeyChar;
					m_SerialNumberPart4.SelectionStart = 1;
					m_SerialNumberPart4.Focus();
				}
			}
		}

		/// <summary>
		/// Selecting the whole group on click means the next key replaces all of it, since
		/// SelectionLength is then not zero and the overflow branch is skipped.
		/// </summary>
		private void m_SerialNumberPart1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_SerialNumberPart1.SelectAll();
		}

		private void m_SerialNumberPart2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_SerialNumberPart2.SelectAll();	
		}

		private void m_SerialNumberPart3_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_SerialNumberPart3.SelectAll();	
		}

		private void m_SerialNumberPart4_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_SerialNumberPart4.SelectAll();	
		}

		/// <summary>
		/// Selects the text again as focus leaves, so the group is already selected when focus
		/// comes back.
		/// </summary>
		private void m_SerialNumberPart1_Leave(object sender, System.EventArgs e)
		{
			this.m_SerialNumberPart1.SelectAll();		
		}

		private void m_SerialNumberPart2_Leave(object sender, System.EventArgs e)
		{
			this.m_SerialNumberPart2.SelectAll();		
		}

		private void m_SerialNumberPart3_Leave(object sender, System.EventArgs e)
		{
			this.m_SerialNumberPart3.SelectAll();		
		}

		private void m_SerialNumberPart4_Leave(object sender, System.EventArgs e)
		{
			this.m_SerialNumberPart4.SelectAll();		
		}

		/// <summary>
		/// Raises the change event with the full joined number, not just this box's text.
		/// </summary>
		private void m_SerialNumberPart1_TextChanged(object sender, System.EventArgs e)
		{
            if (this.m_serialNumberChangedHandler != null)
                this.m_serialNumberChangedHandler(this, this.SerialNumber);
		}

		private void m_SerialNumberPart2_TextChanged(object sender, System.EventArgs e)
		{
            if (this.m_serialNumberChangedHandler != null)
                this.m_serialNumberChangedHandler(this, this.SerialNumber);
		}

		private void m_SerialNumberPart3_TextChanged(object sender, System.EventArgs e)
		{
            if (this.m_serialNumberChangedHandler != null)
                this.m_serialNumberChangedHandler(this, this.SerialNumber);
		}

		private void m_SerialNumberPart4_TextChanged(object sender, System.EventArgs e)
		{
            if (this.m_serialNumberChangedHandler != null)
                this.m_serialNumberChangedHandler(this, this.SerialNumber);
		}

		/// <summary>
		/// Checks if the serial number is in a completed valid state.
		/// </summary>
		/// <returns>true if there are 16 valid hex digits in the serial number, otherwise false</returns>
		public bool IsValid()
		{
			// Only the lengths are compared. Because MaxLength is 4, this means every box is full,
			// but characters placed through the SerialNumber setter are not checked.
			bool rc = true;
			if (m_SerialNumberPart1.Text.Length < 4 ||
				m_SerialNumberPart2.Text.Length < 4 ||
				m_SerialNumberPart3.Text.Length < 4 ||
				m_SerialNumberPart4.Text.Length < 4)
				rc = false;
			
			return rc;
		}
	}
}
