/*
 * Pairs a bold, right-aligned label with a text box placed to its right, separated by Spacing
 * pixels. The text box is repositioned whenever the label moves or resizes, and the whole control
 * is resized to fit both when built or when Spacing changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Summary description for TTextBoxWithLabel.
	/// </summary>
	public sealed class TTextBoxWithLabel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label					m_label;
		private System.Windows.Forms.TextBox				m_textBox;

		public System.Windows.Forms.TextBox TextBox { get { return m_textBox; } }
		public System.Windows.Forms.Label Label { get { return m_label; } }

		public int Spacing
		{
			get { return m_spacing; }
			set
			{
				// Negative or unchanged values are ignored, so no relayout happens for them.
				if(value>=0 && value!=m_spacing)
				{
					m_spacing = value;
					SetControlDimensions();
				}
			}
		}

		private System.ComponentModel.Container components = null;
		private int	m_spacing		= 12;

		public TTextBoxWithLabel()
		{
			InitializeComponent();
			SetControlDimensions();
		}

		private void SetControlDimensions()
		{
			// With the designer sizes, the width is 192 + 12 + 136 = 340, and the height is the
			// taller of 20 and 23, so 23.
			int myWidth = m_label.Width + m_spacing + m_textBox.Width;
			int myHeight = m_textBox.Height;
			if(m_label.Height>myHeight) myHeight = m_label.Height;
			m_textBox.Location = new Point(m_label.Right+m_spacing,GetTextBoxYLoc());
			ClientSize = new Size(myWidth,myHeight);
		}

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

		private void InitializeComponent()
		{
			this.m_label = new System.Windows.Forms.Label();
			this.m_textBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// m_label
			// 
			this.m_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_label.Name = "m_label";
			this.m_label.Size = new System.Drawing.Size(192, 23);
			this.m_label.TabIndex = 0;
			this.m_label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.m_label.SizeChanged += new System.EventHandler(this.m_label_SizeChanged);
			this.m_label.LocationChanged += new System.EventHandler(this.m_label_LocationChanged);
			// 
			// m_textBox
			// 
			this.m_textBox.Location = new System.Drawing.Point(200, 0);
			this.m_textBox.Name = "m_textBox";
			this.m_textBox.Size = new System.Drawing.Size(136, 20);
			this.m_textBox.TabIndex = 1;
			this.m_textBox.Text = "";
			// 
			// TTextBoxWithLabel
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_textBox,
																		  this.m_label});
			this.Name = "TTextBoxWithLabel";
			this.Size = new System.Drawing.Size(384, 64);
			this.ResumeLayout(false);
		}


		#region controlEvents
		private void m_label_LocationChanged(object sender, System.EventArgs e)
		{
			m_textBox.Location = new Point(m_label.Right+m_spacing,GetTextBoxYLoc());
		}

		private void m_label_SizeChanged(object sender, System.EventArgs e)
		{
			m_textBox.Location = new Point(m_label.Right+m_spacing,GetTextBoxYLoc());
		}
		#endregion

		private int GetTextBoxYLoc()
		{
			// Centres the text box on the label vertically: (20 - 23) / 2 truncates to -1, so the
			// text box sits one pixel below the label's top.
			int diffHeight = (m_textBox.Height-m_label.Height)/2;
			return(m_label.Top-diffHeight);
		}
	}
}
