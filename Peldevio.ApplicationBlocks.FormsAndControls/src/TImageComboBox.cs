/*
 * A combo box that draws its own items, each a label with an optional image. HandleDrawItem,
 * attached in the constructor, draws a scaled image in a left column followed by the label, or the
 * label alone when there is no image. DrawItem is raised only when DrawMode is an owner-draw
 * setting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	public class TImageComboBox : System.Windows.Forms.ComboBox
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TImageComboBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.DrawItem += new DrawItemEventHandler(HandleDrawItem);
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
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// An immutable label and image pair; every entry in Items must be one, since
		/// HandleDrawItem casts each item to this type.
		/// </summary>
		public class TImageComboBoxItem
		{
			private string m_label;
			public string Label
			{
				get { return m_label; }
			}
			private System.Drawing.Image m_image;
			public System.Drawing.Image Image
			{
				get { return m_image; }
			}

			public TImageComboBoxItem(string label, System.Drawing.Image image)
			{
				m_label = label;
				m_image = image;
			}
		}

		private void HandleDrawItem(object sender, DrawItemEventArgs e)
		{
			// Index -1 has no item behind it, so only the focus rectangle is drawn.
			if (e.Index != -1)
			{
				TImageComboBoxItem item = (TImageComboBoxItem)this.Items[e.Index];
				System.Drawing.Image image = item.Image;
				
				if (this.Enabled)
				{
					e.Graphics.FillRectangle(new SolidBrush(e.BackColor), e.Bounds);
				}
			
				if (image == null) 
				{
					e.Graphics.DrawString(item.Label, e.Font, new SolidBrush(e.ForeColor), new Point(e.Bounds.X + 2, (int)(e.Bounds.Y + ((e.Bounds.Height / 2) - (e.Font.GetHeight(e.Graphics) / 2)))));
				}
				else 
				{
					// The image column takes a third of the width left after 6 pixels of padding.
					// The image is first scaled to that width; if it is then taller than the
					// bounds less 4, it is fitted to that height instead and centered in the
					// column. For bounds 126 by 20 and a 32 by 32 image: the column is 40 wide,
					// the scaled height 40 exceeds 16, so the image becomes 16 by 16 at x 12, and
					// the label starts 44 pixels in.
					int width = (e.Bounds.Width - 6) / 3;
					int x = 0;
					int widthImage = width;
					int heightImage = (image.Height * widthImage) / image.Width;
					if (heightImage > (e.Bounds.Height - 4))
					{
						heightImage = e.Bounds.Height - 4;
						widthImage = (image.Width * heightImage) / image.Height;
						x = ((width - widthImage) / 2);
					}
					e.Graphics.DrawImage(image, new Rectangle(e.Bounds.X + 2 + x, e.Bounds.Y + ((e.Bounds.Height - heightImage) / 2), widthImage, heightImage));
					e.Graphics.DrawString(item.Label, e.Font, new SolidBrush(e.ForeColor), new Point(e.Bounds.X + width + 4, (int)(e.Bounds.Y + ((e.Bounds.Height / 2) - (e.Font.GetHeight(e.Graphics) / 2)))));
				}
			}
			e.DrawFocusRectangle();
		}
	}
}
