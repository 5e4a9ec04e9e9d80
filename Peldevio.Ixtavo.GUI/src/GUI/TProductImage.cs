/*
 * Shows a controller, source or room control unit as a label with the product name as a caption
 * along the bottom and a stretched picture of the product above it, optionally a transparent ghost
 * version. Zoom scales the size, caption font and picture area together from the unscaled size and
 * font size kept in fields. Mouse and double-click events on the picture are re-raised as the
 * label's own, and Selected switches between highlight colours and normal window colours.
 */
#pragma warning disable 1591 // disable warning on no comments for public property/type

using System;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.ApplicationBlocks.LookAndFeel;
using System.Drawing;

namespace Peldevio.Ixtavo.GUI
{

	public class TProductImage : Label
	{
		private bool m_selected;
		private System.Windows.Forms.PictureBox m_pictureBox;

		private double m_zoom;
		private int m_fontSize;
		private Size m_size;

		private TProductDetails m_details;
		private int m_hintIndex;
		private TRoom m_room;
		private TSourceDevice m_source;
		private TController m_controller;
		private TRoomControlUnit m_rcu;

		/// <summary>
		/// Room is set by every constructor; of Source, Controller and RCU, only the one matching
		/// the constructor used is set, and the other two stay null.
		/// </summary>
		public TRoom Room																
		{
			get {return m_room;}
		}
		public TSourceDevice Source														
		{
			get {return m_source;}
		}
		public TController Controller																
		{
			get {return m_controller;}
		}
		public TRoomControlUnit RCU																
		{
			get {return m_rcu;}
		}
		public int HintIndex																
		{
			get {return m_hintIndex;}
		}

		public TProductDetails ProductDetails																
		{
			get {return m_details;}
		}

		public bool Selected																
		{
			get {return m_selected;}
			set {
				m_selected = value;
				if (m_selected)
				{
					BackColor = TPeldevioColors.PeldevioBlue;
					ForeColor = Color.White;
				}
				else
				{
					ForeColor = SystemColors.WindowText;
					BackColor = SystemColors.Window;
				}
			}
		}

		/// <summary>
		/// Stores the unscaled size and sets the real size to that size times Zoom. The picture box
		/// takes the full width and leaves a caption strip at the bottom, 25 times Zoom high for a
		/// room control unit and 15 times Zoom otherwise. For example, 100 x 80 at zoom 1.5 gives a
		/// 150 x 120 control with a 150 x 98 picture, since 15 * 1.5 = 22.5 is cut to 22.
		/// </summary>
		public new Size Size
		{
			get {return base.Size;}
			set {
				m_size = value;
				base.Size = new Size((int)(m_size.Width * m_zoom), (int)(m_size.Height * m_zoom));
				if (ProductDetails.ItemType == TProductDetails.ItemTypes.RCU)
				{
					TRcuFactory.Instance.CreateRcuDetails(ProductDetails);
					m_pictureBox.Size = new Size(base.Size.Width, base.Size.Height - (int)(25 * m_zoom));
				}
				else 
				{
					m_pictureBox.Size = new Size(base.Size.Width, base.Size.Height - (int)(15 * m_zoom));
				}
			}
		}

		/// <summary>
		/// Reapplies the font and size from the stored font size and unscaled size; m_zoom starts
		/// at 0, so the control stays zero-sized until Zoom is set to a positive value.
		/// </summary>
		public double Zoom
		{
			get {return m_zoom;}
			set {
				m_zoom = value;
				Font = new Font("Arial", (float)(m_fontSize * m_zoom));
				base.Size = new Size((int)(m_size.Width * m_zoom), (int)(m_size.Height * m_zoom));
				if (ProductDetails.ItemType == TProductDetails.ItemTypes.RCU)
				{
					TRcuFactory.Instance.CreateRcuDetails(ProductDetails);
					m_pictureBox.Size = new Size(base.Size.Width, base.Size.Height - (int)(25 * m_zoom));
				}
				else 
				{
					m_pictureBox.Size = new Size(base.Size.Width, base.Size.Height - (int)(15 * m_zoom));
				}
			}
		}

		/// <summary>
		/// Also sets the caption text and the picture box name, so one value labels the product and
		/// names both controls.
		/// </summary>
		public new string Name
		{
			get {return base.Name;}
			set {
				Text = value;
				base.Name = value;
				m_pictureBox.Name = value;
			}
		}

		public int FontSize 
		{
			get {return m_fontSize;}
			set {
				m_fontSize = value;
				Font = new Font("Arial", (float)(m_fontSize * m_zoom));
			}
		}

		/// <summary>
		/// Image of a room's controller, receiver or dedicated amplifier.
		/// </summary>
		public TProductImage(TController controller, TRoom room, bool ghostImage, int hintIndex)
		{
			m_controller = controller;
			InitialiseProductImage(controller.ProductDetails.ProductName, room, controller.ProductDetails, ghostImage, hintIndex);
		}

		/// <summary>
		/// Image of a source in the room; a ghost image shows a source that is to be unplugged.
		/// </summary>
		public TProductImage(TSourceDevice source, TRoom room, bool ghostImage, int hintIndex)
		{
			m_source = source;
			InitialiseProductImage(source.ProductDetails.ProductName, room, source.ProductDetails, ghostImage, hintIndex);
		}

		/// <summary>
		/// Image of a room control unit (remote handset) in the room.
		/// </summary>
		public TProductImage(TRoomControlUnit rcu, TRoom room, bool ghostImage, int hintIndex)
		{
			m_rcu = rcu;
			InitialiseProductImage(rcu.ProductDetails.ProductName, room, rcu.ProductDetails, ghostImage, hintIndex);
		}

		private void InitialiseProductImage(string productName, TRoom room, TProductDetails details, bool ghostImage, int hintIndex)
		{
			m_room = room;
			m_details = details;
			m_hintIndex = hintIndex;
			// Caption size at zoom 1. The Zoom and FontSize setters each build the font from the
			// other value, so one of them must be non-zero before either is used.
			m_fontSize = 8;

			m_pictureBox = new PictureBox();
			// The picture box must exist before this line, because the Name setter also renames
			// it.
			Name = productName;
			if (ghostImage)
			{
				m_pictureBox.Image = TImageCache.Instance.GetTransparentImage(details.ImageName, 50);
			}
			else
			{
				m_pictureBox.Image = TImageCache.Instance.GetImage(details.ImageName);
			}

			m_pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			m_pictureBox.Location = new Point(0, 0);
			m_pictureBox.MouseDown += new MouseEventHandler(m_pictureBox_MouseDown);
			m_pictureBox.MouseMove += new MouseEventHandler(m_pictureBox_MouseMove);
			m_pictureBox.MouseUp += new MouseEventHandler(m_pictureBox_MouseUp);
			m_pictureBox.DoubleClick += new System.EventHandler(m_pictureBox_DoubleClick);
			Controls.Add(m_pictureBox);
			TextAlign = ContentAlignment.BottomCenter;
			ForeColor = SystemColors.WindowText;
			BackColor = SystemColors.Window;
		}

		/// <summary>
		/// Re-raises picture box mouse events as the label's own, since the picture covers most of
		/// the label and would otherwise take the clicks itself.
		/// </summary>
		private void m_pictureBox_MouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void m_pictureBox_MouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		private void m_pictureBox_MouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		private void m_pictureBox_DoubleClick(object sender, System.EventArgs e)
		{
			OnDoubleClick(e);
		}

		/// <summary>
		/// The picture box is disposed and then cleared, so the null check keeps a second Dispose
		/// call from touching it again.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( m_pictureBox != null ) 
			{
				m_pictureBox.Dispose();
				m_pictureBox = null;
			}
			base.Dispose( disposing );
		}
	}
}

#pragma warning restore 1591 // restore warning on no comments for public property/type
