/*
 * A Windows Forms user control for editing an IPv4 address, with four three-character text boxes
 * separated by dot labels on a white, bordered panel. The IPAddress property rebuilds the address
 * from the boxes on every read, and splits an assigned address back into the boxes;
 * m_CurrentIPAddress holds the value between these steps. Key presses accept only digits and
 * control keys, and typing moves on to the next box once a part can take no more digits.
 * TextChanged and Leave undo any part that does not parse as 0 to 255, and each accepted edit
 * raises IPAddressChanged. Each box has its own copy of every handler; the last box's key handler
 * checks the value instead of moving focus.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// This is a IP Address text box, easy to be used in forms and controls.
	/// </summary>
	public class TIPAddressTextBox : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox m_IPAddressPart1;
		private System.Windows.Forms.Panel m_BackPanel;
		private System.Windows.Forms.TextBox m_IPAddressPart2;
		private System.Windows.Forms.TextBox m_IPAddressPart3;
		private System.Windows.Forms.TextBox m_IPAddressPart4;
		private System.Windows.Forms.Label m_Dot1;
		private System.Windows.Forms.Label m_Dot2;
		private System.Windows.Forms.Label m_Dot3;
		/// <summary>
		/// Written by the setter and by ConvertToIPAddress; the getter rebuilds it before
		/// returning, so it is read back only through the property.
		/// </summary>
		private System.Net.IPAddress m_CurrentIPAddress;

		/// <summary>
		/// Backing delegate for IPAddressChanged. It is null while no handler is attached; the
		/// TextChanged handlers invoke it directly, and their empty catch absorbs the resulting
		/// exception.
		/// </summary>
		private IPAddressChangedHandler m_IPAddressChangedHandler;

		/// <summary>
		/// This event is raised when the IP Address within this box changes.
		/// </summary>
		public event IPAddressChangedHandler IPAddressChanged
		{
			// Synchronized locks the instance so that concurrent add and remove calls cannot lose
			// a delegate during the read, combine and write.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{m_IPAddressChangedHandler = (IPAddressChangedHandler)System.Delegate.Combine(m_IPAddressChangedHandler, value);}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{m_IPAddressChangedHandler = (IPAddressChangedHandler)System.Delegate.Remove(m_IPAddressChangedHandler, value);}
		}

		/// <summary>
		/// The current IP address in this IP address box
		/// </summary>
		[System.ComponentModel.Category("Data"),
			 System.ComponentModel.Description("IP Address")]
		public System.Net.IPAddress IPAddress
		{
			get
			{
				// Rebuilding first makes a read reflect what the user typed. An empty or
				// non-numeric part makes this read throw.
				ConvertToIPAddress();
                return m_CurrentIPAddress;
			}
			set
			{
				m_CurrentIPAddress = value;
				// Each box assignment fires that box's TextChanged, which rebuilds the address
				// from a mix of new and old parts and raises IPAddressChanged. One set can
				// therefore raise the event up to four times, and only the last raise carries the
				// full new address. A null value throws inside ConvertToIPString.
				ConvertToIPString();
			}
		}


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TIPAddressTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Matches the "255" the designer puts in each box, so the cached value agrees with the
			// display before the first read.
			m_CurrentIPAddress = System.Net.IPAddress.Parse("255.255.255.255");
		}

		public TIPAddressTextBox(System.Net.IPAddress ipaddress)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Goes through the property so the boxes show the given address.
			IPAddress = ipaddress;
		}

		/// <summary>
		/// Convert the text in the four boxes into the IP Address.
		/// </summary>
		private void ConvertToIPAddress()
		{
			// Convert the IP Address
			string IPAddressStr = this.m_IPAddressPart1.Text + "." +
				this.m_IPAddressPart2.Text + "." +
				this.m_IPAddressPart3.Text + "." +
				this.m_IPAddressPart4.Text;

			// Each part is read as decimal, so a leading zero part ("010") gives 10; what the boxes
			// show may not match ToString of the result.
			m_CurrentIPAddress = new System.Net.IPAddress(new byte[] {
				System.Convert.ToByte(this.m_IPAddressPart1.Text, 10),
				System.Convert.ToByte(this.m_IPAddressPart2.Text, 10),
				System.Convert.ToByte(this.m_IPAddressPart3.Text, 10),
				System.Convert.ToByte(this.m_IPAddressPart4.Text, 10)});
		}

		/// <summary>
		/// Convert an IP address into strings.
		/// </summary>
		private void ConvertToIPString()
		{
			string IPstr;

			IPstr = m_CurrentIPAddress.ToString();
			int dotpos = IPstr.IndexOf(".");
			this.m_IPAddressPart1.Text = IPstr.Substring(0, dotpos);
			this.m_IPAddressPart2.Text = IPstr.Substring(dotpos + 1, IPstr.IndexOf(".",dotpos + 1) - dotpos - 1);
			dotpos = IPstr.IndexOf(".", dotpos + 1);
			this.m_IPAddressPart3.Text = IPstr.Substring(dotpos + 1, IPstr.IndexOf(".",dotpos + 1) - dotpos - 1);
			dotpos = IPstr.IndexOf(".", dotpos + 1);
			this.m_IPAddressPart4.Text = IPstr.Substring(dotpos + 1, IPstr.Length - dotpos - 1);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit dispose; the base class is
			// called in both cases.
			if (disposing)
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
			this.m_IPAddressPart1 = new System.Windows.Forms.TextBox();
			this.m_BackPanel = new System.Windows.Forms.Panel();
			this.m_IPAddressPart2 = new System.Windows.Forms.TextBox();
			this.m_IPAddressPart3 = new System.Windows.Forms.TextBox();
			this.m_IPAddressPart4 = new System.Windows.Forms.TextBox();
			this.m_Dot1 = new System.Windows.Forms.Label();
			this.m_Dot2 = new System.Windows.Forms.Label();
			this.m_Dot3 = new System.Windows.Forms.Label();
			this.m_BackPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_IPAddressPart1
			// 
			this.m_IPAddressPart1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_IPAddressPart1.Location = new System.Drawing.Point(8, 2);
			this.m_IPAddressPart1.MaxLength = 3;
			this.m_IPAddressPart1.Name = "m_IPAddressPart1";
			this.m_IPAddressPart1.Size = new System.Drawing.Size(24, 13);
			this.m_IPAddressPart1.TabIndex = 2;
			this.m_IPAddressPart1.Text = "255";
			this.m_IPAddressPart1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.m_IPAddressPart1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_IPAddressPart1_MouseDown);
			this.m_IPAddressPart1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_IPAddressPart1_KeyPress);
			this.m_IPAddressPart1.TextChanged += new System.EventHandler(this.m_IPAddressPart1_TextChanged);
			this.m_IPAddressPart1.Leave += new System.EventHandler(this.m_IPAddressPart1_Leave);
			// 
			// m_BackPanel
			// 
			this.m_BackPanel.BackColor = System.Drawing.Color.White;
			this.m_BackPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_BackPanel.Controls.Add(this.m_IPAddressPart1);
			this.m_BackPanel.Controls.Add(this.m_IPAddressPart2);
			this.m_BackPanel.Controls.Add(this.m_IPAddressPart3);
			this.m_BackPanel.Controls.Add(this.m_IPAddressPart4);
			this.m_BackPanel.Controls.Add(this.m_Dot1);
			this.m_BackPanel.Controls.Add(this.m_Dot2);
			this.m_BackPanel.Controls.Add(this.m_Dot3);
			this.m_BackPanel.Location = new System.Drawing.Point(0, 0);
			this.m_BackPanel.Name = "m_BackPanel";
			this.m_BackPanel.Size = new System.Drawing.Size(136, 20);
			this.m_BackPanel.TabIndex = 3;
			// 
			// m_IPAddressPart2
			// 
			this.m_IPAddressPart2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_IPAddressPart2.Location = new System.Drawing.Point(40, 2);
			this.m_IPAddressPart2.MaxLength = 3;
			this.m_IPAddressPart2.Name = "m_IPAddressPart2";
			this.m_IPAddressPart2.Size = new System.Drawing.Size(24, 13);
			this.m_IPAddressPart2.TabIndex = 4;
			this.m_IPAddressPart2.Text = "255";
			this.m_IPAddressPart2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.m_IPAddressPart2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_IPAddressPart2_MouseDown);
			this.m_IPAddressPart2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_IPAddressPart2_KeyPress);
			this.m_IPAddressPart2.TextChanged += new System.EventHandler(this.m_IPAddressPart2_TextChanged);
			this.m_IPAddressPart2.Leave += new System.EventHandler(this.m_IPAddressPart2_Leave);
			// 
			// m_IPAddressPart3
			// 
			this.m_IPAddressPart3.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_IPAddressPart3.Location = new System.Drawing.Point(72, 2);
			this.m_IPAddressPart3.MaxLength = 3;
			this.m_IPAddressPart3.Name = "m_IPAddressPart3";
			this.m_IPAddressPart3.Size = new System.Drawing.Size(24, 13);
			this.m_IPAddressPart3.TabIndex = 5;
			this.m_IPAddressPart3.Text = "255";
			this.m_IPAddressPart3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.m_IPAddressPart3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_IPAddressPart3_MouseDown);
			this.m_IPAddressPart3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_IPAddressPart3_KeyPress);
			this.m_IPAddressPart3.TextChanged += new System.EventHandler(this.m_IPAddressPart3_TextChanged);
			this.m_IPAddressPart3.Leave += new System.EventHandler(this.m_IPAddressPart3_Leave);
			// 
			// m_IPAddressPart4
			// 
			this.m_IPAddressPart4.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_IPAddressPart4.Location = new System.Drawing.Point(104, 2);
			this.m_IPAddressPart4.MaxLength = 3;
			this.m_IPAddressPart4.Name = "m_IPAddressPart4";
			this.m_IPAddressPart4.Size = new System.Drawing.Size(24, 13);
			this.m_IPAddressPart4.TabIndex = 6;
			this.m_IPAddressPart4.Text = "255";
			this.m_IPAddressPart4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.m_IPAddressPart4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_IPAddressPart4_MouseDown);
			this.m_IPAddressPart4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_IPAddressPart4_KeyPress);
			this.m_IPAddressPart4.TextChanged += new System.EventHandler(this.m_IPAddressPart4_TextChanged);
			this.m_IPAddressPart4.Leave += new System.EventHandler(this.m_IPAddressPart4_Leave);
			// 
			// m_Dot1
			// 
			this.m_Dot1.BackColor = System.Drawing.Color.White;
			this.m_Dot1.Location = new System.Drawing.Point(30, 2);
			this.m_Dot1.Name = "m_Dot1";
			this.m_Dot1.Size = new System.Drawing.Size(10, 13);
			this.m_Dot1.TabIndex = 4;
			this.m_Dot1.Text = ".";
			this.m_Dot1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// m_Dot2
			// 
			this.m_Dot2.BackColor = System.Drawing.Color.White;
			this.m_Dot2.Location = new System.Drawing.Point(62, 2);
			this.m_Dot2.Name = "m_Dot2";
			this.m_Dot2.Size = new System.Drawing.Size(10, 13);
			this.m_Dot2.TabIndex = 5;
			this.m_Dot2.Text = ".";
			this.m_Dot2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// m_Dot3
			// 
			this.m_Dot3.BackColor = System.Drawing.Color.White;
			this.m_Dot3.Location = new System.Drawing.Point(94, 2);
			this.m_Dot3.Name = "m_Dot3";
			this.m_Dot3.Size = new System.Drawing.Size(10, 13);
			this.m_Dot3.TabIndex = 6;
			this.m_Dot3.Text = ".";
			this.m_Dot3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// TIPAddressTextBox
			// 
			this.Controls.Add(this.m_BackPanel);
			this.Name = "TIPAddressTextBox";
			this.Size = new System.Drawing.Size(136, 20);
			this.m_BackPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_IPAddressPart1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Selecting the whole part on click means the next digit replaces it, and the KeyPress
			// length checks see a selection.
			m_IPAddressPart1.SelectAll();
		}

		private void m_IPAddressPart2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_IPAddressPart2.SelectAll();
		}

		private void m_IPAddressPart3_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_IPAddressPart3.SelectAll();
		}

		private void m_IPAddressPart4_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_IPAddressPart4.SelectAll();
		}

		private void m_IPAddressPart1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Control characters such as backspace pass through; any other non-digit is dropped.
			if(!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
			{
				e.Handled = true;
				return;
			}
			if(!char.IsControl(e.KeyChar))
			{
				// The part is treated as full at three digits, or at two digits not starting with
				// 0, 1 or 2, since any third digit would give 300 or more. For example, "31"
				// followed by typing "5" sends the "5" to the second box. Text starting with 2
				// still lets 256 to 299 through, and TextChanged then undoes that.
				if((m_IPAddressPart1.Text.Length == 3 && m_IPAddressPart1.SelectionLength == 0) || (m_IPAddressPart1.Text.Length == 2 && m_IPAddressPart1.SelectionLength == 0 &&
					!m_IPAddressPart1.Text.StartsWith("0") && !m_IPAddressPart1.Text.StartsWith("1") && !m_IPAddressPart1.Text.StartsWith("2")))
				{
					// Marking the key handled keeps the digit out of this box. It replaces the
					// next box's text, with the caret placed after it.
					e.Handled = true;
					m_IPAddressPart2.Text = "" + e.KeyChar;
					m_IPAddressPart2.SelectionStart = 1;
					m_IPAddressPart2.Focus();
				}
			}
		}

		private void m_IPAddressPart2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
			{
				e.Handled = true;
				return;
			}
			if(!char.IsControl(e.KeyChar))
			{
				// Same rule as the first box, moving on to the third box.
				if((m_IPAddressPart2.Text.Length == 3 && m_IPAddressPart2.SelectionLength == 0) || (m_IPAddressPart2.Text.Length == 2 && m_IPAddressPart2.SelectionLength == 0 &&
					!m_IPAddressPart2.Text.StartsWith("0") && !m_IPAddressPart2.Text.StartsWith("1") && !m_IPAddressPart2.Text.StartsWith("2")))
				{
					e.Handled = true;
					m_IPAddressPart3.Text = "" + e.KeyChar;
					m_IPAddressPart3.SelectionStart = 1;
					m_IPAddressPart3.Focus();
				}
			}
		}

		private void m_IPAddressPart3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
			{
				e.Handled = true;
				return;
			}
			if(!char.IsControl(e.KeyChar))
			{
				// Same rule as the first box, moving on to the fourth box.
				if((m_IPAddressPart3.Text.Length == 3 && m_IPAddressPart3.SelectionLength == 0) || (m_IPAddressPart3.Text.Length == 2 && m_IPAddressPart3.SelectionLength == 0 &&
					!m_IPAddressPart3.Text.StartsWith("0") && !m_IPAddressPart3.Text.StartsWith("1") && !m_IPAddressPart3.Text.StartsWith("2")))
				{
					e.Handled = true;
					m_IPAddressPart4.Text = "" + e.KeyChar;
					m_IPAddressPart4.SelectionStart = 1;
					m_IPAddressPart4.Focus();
				}
			}
		}

		private void m_IPAddressPart4_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
			{
				e.Handled = true;
				return;
			}

			if(!char.IsControl(e.KeyChar))
			{
				try
				{
					int PartIP = 0;
					// With no box to move to, the handler tests the value the key would produce.
					// If the whole text is selected the digit stands alone; otherwise it is
					// appended to the end whatever the caret position, so "25" plus "6" gives 256
					// and the key is rejected.
					if(m_IPAddressPart4.SelectionLength != m_IPAddressPart4.Text.Length)
					{
						PartIP = System.Convert.ToInt16(m_IPAddressPart4.Text + e.KeyChar, 10);
					}
					else
					{
						PartIP = System.Convert.ToInt16("" + e.KeyChar, 10);
					}
					if(PartIP < 0 || PartIP > 255)
					{
						e.Handled = true;
					}
				}
				catch
				{
					// Any parse failure also blocks the key.
					e.Handled = true;
				}
			}
		}

		private void m_IPAddressPart1_TextChanged(object sender, System.EventArgs e)
		{
			// An empty part is left alone so that a box can be cleared while typing.
			if(m_IPAddressPart1.Text.Length != 0)
			{
				try
				{
					// Pasted or non-numeric text fails to parse, and the catch below reverts the
					// last edit.
					int PartIP = System.Convert.ToInt16(m_IPAddressPart1.Text, 10);
					if(PartIP < 0 || PartIP > 255)
					{
						m_IPAddressPart1.Undo();
					}
					else
					{
						try
						{
							// While any other box is empty, the conversion throws and the empty
							// catch skips the event. IPAddressChanged therefore fires only when
							// all four parts hold values.
							ConvertToIPAddress();
							m_IPAddressChangedHandler(this, this.IPAddress);
						}
						catch
						{
						}
					}
				}
				catch
				{
					m_IPAddressPart1.Undo();
				}
			}
		}

		private void m_IPAddressPart2_TextChanged(object sender, System.EventArgs e)
		{
			if(m_IPAddressPart2.Text.Length != 0)
			{
				try
				{
					int PartIP = System.Convert.ToInt16(m_IPAddressPart2.Text, 10);
					if(PartIP < 0 || PartIP > 255)
					{
						m_IPAddressPart2.Undo();
					}
					else
					{
						try
						{
							ConvertToIPAddress();
							m_IPAddressChangedHandler(this, this.IPAddress);
						}
						catch
						{
						}
					}
				}
				catch
				{
					m_IPAddressPart2.Undo();
				}
			}
		}

		private void m_IPAddressPart3_TextChanged(object sender, System.EventArgs e)
		{
			if(m_IPAddressPart3.Text.Length != 0)
			{
				try
				{
					int PartIP = System.Convert.ToInt16(m_IPAddressPart3.Text, 10);
					if(PartIP < 0 || PartIP > 255)
					{
						m_IPAddressPart3.Undo();
					}
					else
					{
						try
						{
							ConvertToIPAddress();
							m_IPAddressChangedHandler(this, this.IPAddress);
						}
						catch
						{
						}
					}
				}
				catch
				{
					m_IPAddressPart3.Undo();
				}
			}
		}

		private void m_IPAddressPart4_TextChanged(object sender, System.EventArgs e)
		{
			if(m_IPAddressPart4.Text.Length != 0)
			{
				try
				{
					int PartIP = System.Convert.ToInt16(m_IPAddressPart4.Text, 10);
					if(PartIP < 0 || PartIP > 255)
					{
						m_IPAddressPart4.Undo();
					}
					else
					{
						try
						{
							ConvertToIPAddress();
							m_IPAddressChangedHandler(this, this.IPAddress);
						}
						catch
						{
						}
					}
				}
				catch
				{
					m_IPAddressPart4.Undo();
				}
			}
		}

		private void m_IPAddressPart1_Leave(object sender, System.EventArgs e)
		{
			try
			{
				// Unlike TextChanged, an empty part is parsed here as well; it fails, and the last
				// edit is reverted.
				int PartIP = System.Convert.ToInt16(m_IPAddressPart1.Text, 10);
				if(PartIP < 0 || PartIP > 255)
				{
					m_IPAddressPart1.Undo();
				}
			}
			catch
			{
				m_IPAddressPart1.Undo();
			}
			// The part is left fully selected, so that coming back to it by tab or click lets the
			// user overwrite it.
			m_IPAddressPart1.SelectAll();
		}

		private void m_IPAddressPart2_Leave(object sender, System.EventArgs e)
		{
			try
			{
				int PartIP = System.Convert.ToInt16(m_IPAddressPart2.Text, 10);
				if(PartIP < 0 || PartIP > 255)
				{
					m_IPAddressPart2.Undo();
				}
			}
			catch
			{
				m_IPAddressPart2.Undo();
			}
			m_IPAddressPart2.SelectAll();
		}

		private void m_IPAddressPart3_Leave(object sender, System.EventArgs e)
		{
			try
			{
				int PartIP = System.Convert.ToInt16(m_IPAddressPart3.Text, 10);
				if(PartIP < 0 || PartIP > 255)
				{
					m_IPAddressPart3.Undo();
				}
			}
			catch
			{
				m_IPAddressPart3.Undo();
			}
			m_IPAddressPart3.SelectAll();
		}

		private void m_IPAddressPart4_Leave(object sender, System.EventArgs e)
		{
			try
			{
				int PartIP = System.Convert.ToInt16(m_IPAddressPart4.Text, 10);
				if(PartIP < 0 || PartIP > 255)
				{
					m_IPAddressPart4.Undo();
				}
			}
			catch
			{
				m_IPAddressPart4.Undo();
			}
			m_IPAddressPart4.SelectAll();
		}
	}
}
