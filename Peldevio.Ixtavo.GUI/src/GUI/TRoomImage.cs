/*
 * Draws one room as a bordered panel: a title bar with the room name above a scrolling image panel
 * that holds a product image for the controller, any dedicated amplifier, the remote handsets and
 * the sources. The constructor creates every image and hooks its events, but nothing is placed
 * until the Size or Zoom setter runs; either one scales the stored unzoomed size by the zoom, then
 * repositions the title bar, the image panel and each product from its item type and hint index.
 * Drag events from any child are raised again as the room's own, and so are mouse-up and
 * double-click from the title, the image panel and the controllers, while handsets and sources
 * raise the Product events with the image as sender.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Peldevio.ApplicationBlocks.LookAndFeel;

namespace Peldevio.Ixtavo.GUI
{
	public class TRoomImage : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Layout constants in unzoomed pixels, and spacing multipliers, shared by every room image
		/// because they are public and static; each position method multiplies them by the zoom.
		/// TitleBarHeight is also the vertical unit for the controller, handset and source rows.
		/// </summary>
		public static int TitleBarHeight = 30;
		public static int ImageWidth = 120;
		public static int RcuImageWidth = 50;
		public static int RcuImageHeight = 55;
		/// <summary>
		/// The source spacers scale a lone source's column offset and the source row pitch; the
		/// handset spacers scale each handset slot's width and the handset row's distance from the
		/// top.
		/// </summary>
		public static double SourceXSpacer = 1.4;
		public static double SourceYSpacer = 2.5;
		public static double RcuXSpacer = 1.2;
		public static double RcuYSpacer = 3;

		private bool m_selected;
		private double m_zoom;
		private int m_fontSize;
		/// <summary>
		/// Unzoomed size last given to Size; the Size and Zoom setters set the real control size to
		/// this times m_zoom.
		/// </summary>
		private Size m_size;

		private Panel m_titleBar;
		private Label m_roomLabel;
		private Panel m_roomImagePanel;
		private TRoom m_room;

		/// <summary>
		/// During construction these counters give each new image its hint index; afterwards
		/// GetRcuPosition and GetSourcePosition read m_totalRcus and m_totalSources as totals.
		/// </summary>
		int m_totalControllers;
		int m_totalRcus;
		int m_totalSources;

		private int m_hintIndex;

		public event MouseEventHandler ProductMouseUp;
		public event MouseEventHandler ProductMouseDown;
		public event MouseEventHandler ProductMouseMove;
		public event EventHandler ProductDoubleClick;

		/// <summary>
		/// Builds the title bar with the room name and the image panel with a picture for the
		/// room's controller (and dedicated amplifier), its remote handsets (none under RS232
		/// control) and its sources. Sources that are to be unplugged are shown as ghost images.
		/// Positions are worked out once the caller sets Size and Zoom.
		/// </summary>
		/// <param name="room">Room to draw.</param>
		/// <param name="supportRoomBox">True when the main room controller has room boxes, so the
		/// name shows the box number as well.</param>
		/// <param name="hintIndex">Position of the room in the draw area.</param>
		public TRoomImage(TRoom room, bool supportRoomBox, int hintIndex)
		{
			m_room = room;
			m_hintIndex = hintIndex;
			// Zoom starts at 1, so a Size set before any Zoom is applied unscaled, and the font
			// set at the end of the constructor is multiplied by it.
			m_zoom = 1;

			this.BackColor = SystemColors.Window;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.AllowDrop = true;

			m_roomImagePanel = new Panel();
			m_roomImagePanel.Dock = DockStyle.Fill;
			m_roomImagePanel.AutoScroll = true;
			// Mono shows the scroll bars only from a layout made once the panel has its handle,
			// and the products are placed before the room joins the draw area.
			m_roomImagePanel.HandleCreated += new EventHandler(ImagePanel_HandleCreated);
			m_roomImagePanel.BackColor = SystemColors.Window;
			AttachChild(m_roomImagePanel);

			m_roomLabel = new Label();
			m_roomLabel.Location = new Point(0, 0);
			m_roomLabel.Size = new Size(ImageWidth, TitleBarHeight);
			m_roomLabel.TextAlign = ContentAlignment.MiddleCenter;
			m_roomLabel.Text = room.RoomName + GetRoomNameAppendix(room, supportRoomBox);
			m_roomLabel.ForeColor = SystemColors.WindowText;
			m_roomLabel.BackColor = SystemColors.Window;
			m_roomLabel.MouseUp += new MouseEventHandler(Child_MouseUp);
			m_roomLabel.DoubleClick += new EventHandler(Child_DoubleClick);

			m_titleBar = new Panel();
			m_titleBar.Dock = DockStyle.Top;
			m_titleBar.Height = TitleBarHeight;
			m_titleBar.BackColor = SystemColors.Window;
			m_titleBar.Controls.Add(m_roomLabel);
			AttachChild(m_titleBar);

			// The panel docked to fill is added first, so the title bar is docked before it.
			Controls.Add(m_roomImagePanel);
			Controls.Add(m_titleBar);
			m_roomImagePanel.MouseUp += new MouseEventHandler(Child_MouseUp);
			m_roomImagePanel.DoubleClick += new EventHandler(Child_DoubleClick);

			// Controller, then the dedicated amplifier beside it. Controllers and sources are 60
			// high, which keeps controllers above the handset row and leaves a gap between the
			// source rows.
			TProductImage productImage = new TProductImage(room.RoomController, room, false, m_totalControllers);
			productImage.Size = new Size(ImageWidth, 60);
			AttachChild(productImage);
			// Controllers go through AddController, so they raise the room's own MouseUp and
			// DoubleClick rather than the Product events, and their mouse-down and mouse-move are
			// not passed on.
			AddController(productImage);
			m_totalControllers++;

			TController amplifier = room.RoomController.ControllerDetails.DedicatedAmplifier;
			if(amplifier != null)
			{
				productImage = new TProductImage(amplifier, room, false, m_totalControllers);
				productImage.Size = new Size(ImageWidth, 60);
				AttachChild(productImage);
				AddController(productImage);
				m_totalControllers++;
			}

			// remote handsets
			if(!room.RS232Control)
			{
				foreach(TRoomControlUnit rcu in room.RcuList)
				{
					// Each handset's hint index is its place in RcuList, which picks its slot in
					// the handset row.
					productImage = new TProductImage(rcu, room, false, m_totalRcus);
					productImage.Size = new Size(RcuImageWidth, RcuImageHeight);
					AttachChild(productImage);
					AddProduct(productImage);
					m_totalRcus++;
				}
			}

			// Sources: those on the controller, those to be unplugged, then those only on the
			// dedicated amplifier. The caption shows the port as [controller] or, with an
			// amplifier, [controller:amplifier].
			IList unpluggedSources = room.UnpluggedSourceList;
			foreach(TSourceDevice source in room.AllSources)
			{
				// A source found in the unplugged list is drawn as a ghost image; the hint index
				// counts every source, ghosts included, so all of them share the two-column
				// layout.
				bool ghostImage = unpluggedSources.Contains(source);
				productImage = new TProductImage(source, room, ghostImage, m_totalSources);
				productImage.Size = new Size(ImageWidth, 60);
				if(amplifier != null)
				{
					// Example: a source on controller port 3 and amplifier port 5 gets " [3:5]"
					// after its name; a port lookup that finds nothing gives "-".
					productImage.Text = productImage.Name + " [" + GetPortNbr(source) + ":" + GetAmplifierPortNbr(source) + "]";
				}
				else
				{
					productImage.Text = productImage.Name + " [" + GetPortNbr(source) + "]";
				}
				AttachChild(productImage);
				AddProduct(productImage);
				m_totalSources++;
			}

			// Must come last because it needs m_roomLabel; the label gets 10-point Arial times the
			// current zoom.
			FontSize = 10;
		}

		/// <summary>
		/// A drag over any part of the room, including the pictures inside the product images, is
		/// passed on as a drag over the room itself.
		/// </summary>
		private void AttachChild(Control child)
		{
			child.AllowDrop = true;
			child.DragEnter += new DragEventHandler(Child_DragEnter);
			child.DragOver += new DragEventHandler(Child_DragOver);
			child.DragDrop += new DragEventHandler(Child_DragDrop);
			child.DragLeave += new EventHandler(Child_DragLeave);
			child.GiveFeedback += new GiveFeedbackEventHandler(Child_GiveFeedback);
			// Recurses through the controls the child holds at this moment.
			foreach(Control grandChild in child.Controls)
			{
				AttachChild(grandChild);
			}
		}

		private void ImagePanel_HandleCreated(object sender, EventArgs e)
		{
			m_roomImagePanel.PerformLayout();
		}

		public int HintIndex
		{
			get {return m_hintIndex;}
		}

		public bool Selected
		{
			get {return m_selected;}
			set
			{
				m_selected = value;
				// m_roomLabel is null after Dispose, so setting Selected then only stores the
				// flag.
				if(m_roomLabel != null)
				{
					if(m_selected)
					{
						m_roomLabel.BackColor = TPeldevioColors.PeldevioBlue;
						m_roomLabel.ForeColor = Color.White;
					}
					else
					{
						m_roomLabel.ForeColor = SystemColors.WindowText;
						m_roomLabel.BackColor = SystemColors.Window;
					}
				}
			}
		}

		/// <summary>
		/// Hides Control.Size with new, so only calls through a TRoomImage reference store the
		/// unzoomed size and rescale; the getter returns the zoomed size. Example: Size 200x300 at
		/// zoom 1.5 gives a 300x450 control. Setting the same value again does nothing, so children
		/// are not moved.
		/// </summary>
		public new Size Size
		{
			get {return base.Size;}
			set 
			{
				if(m_size != value)
				{
					m_size = value;
					base.Size = new Size((int)(m_size.Width * m_zoom),(int)(m_size.Height * m_zoom));
					ResizeChildren();
					ResizeProducts();
				}
			}
		}

		public double Zoom
		{
			get {return m_zoom;}
			set
			{
				// Rescales from the stored unzoomed size, so if Size has never been set the
				// control becomes 0x0; the font and every product position are rebuilt for the new
				// zoom.
				if(m_zoom != value)
				{
					m_zoom = value;
					m_roomLabel.Font = new Font("Arial",(float)(m_fontSize * m_zoom));
					m_roomLabel.Invalidate();
					base.Size = new Size((int)(m_size.Width * m_zoom),(int)(m_size.Height * m_zoom));
					ResizeChildren();
					ResizeProducts();
				}
			}
		}

		public int FontSize
		{
			get {return m_fontSize;}
			set
			{
				// Stores the unzoomed point size; the label gets it times the zoom, e.g. 10 at
				// zoom 1.5 gives 15-point Arial.
				m_fontSize = value;
				m_roomLabel.Font = new Font("Arial", (float)(m_fontSize * m_zoom));
				m_roomLabel.Invalidate();
			}
		}

		private void ResizeChildren()
		{
			// The title bar height scales with the zoom, 30 at zoom 1 and 45 at zoom 1.5; the
			// image panel gets the rest of the height.
			int height = (int) (m_zoom * TitleBarHeight);
			m_titleBar.Size = new Size(base.Size.Width, height);
			m_roomLabel.Size = new Size(base.Size.Width, height);
			m_roomImagePanel.Size = new Size(base.Size.Width,base.Size.Height - height);
		}

		public TRoom Room
		{
			get{ return m_room;}
		}

		private void ResizeProducts()
		{
			TProductImage productImage;

			foreach(Control childControl in m_roomImagePanel.Controls)
			{
				// Exact type test, so only TProductImage itself is laid out by item type; any
				// other control is put in the slot after the last source.
				if(childControl.GetType() == typeof (TProductImage))
				{
					productImage = (TProductImage)childControl;
					// Drivers, dedicated amplifiers and receivers go in the controller row,
					// handsets in the handset row, sources in the source rows; other item types
					// are neither moved nor zoomed.
					switch(productImage.ProductDetails.ItemType)
					{
						case TProductDetails.ItemTypes.Driver:
						case TProductDetails.ItemTypes.DedicatedAmp:
						case TProductDetails.ItemTypes.Receiver:
							productImage.Location = GetControllerPosition(productImage.HintIndex);
							productImage.Zoom  = m_zoom;
							break;
						case TProductDetails.ItemTypes.RCU:
							productImage.Location = GetRcuPosition(productImage.HintIndex);
							productImage.Zoom = m_zoom;
							break;
						case TProductDetails.ItemTypes.Source:
							productImage.Location = GetSourcePosition(productImage.HintIndex);
							productImage.Zoom = m_zoom;
							break;
						default:
							break;
					}
				}
                else
				{
					childControl.Location = GetSourcePosition(m_totalSources);
				}
			}
		}

		private Point GetControllerPosition(int index)
		{
			// AutoScrollPosition is negative once the panel is scrolled, so adding its Y places
			// the image in content coordinates rather than on the visible area.
			Point scrollOffset = new Point(m_roomImagePanel.AutoScrollPosition.X,m_roomImagePanel.AutoScrollPosition.Y);
			int xPos,yPos;

			if(m_room.IsMainRoom)
			{
				if(m_room.RoomController.ControllerDetails.DedicatedAmplifier != null)
				{
					// yPos first holds the equal gap left when two controller images share the
					// width in three spaces. Example: width 400 at zoom 1 gives (400-240)/3 = 53,
					// so the controller sits at x 53 and the amplifier at 120+106 = 226.
					yPos = (Size.Width - (int)(2 * Zoom * ImageWidth)) / 3;
					xPos = (int)(index * Zoom * ImageWidth) + (index + 1) * yPos;
				}
				else
				{
					// A single controller is centred: width 400 at zoom 1 gives (400-120)/2 = 140.
					xPos = (Size.Width - (int)(Zoom * ImageWidth)) / 2;
				}
			}
			else
			{
				xPos = (Size.Width - (int)(Zoom * ImageWidth)) / 2;
			}
			// The controller row sits a third of the title bar height down, 10 at zoom 1.
			yPos = (int)(Zoom * TitleBarHeight / 3) + scrollOffset.Y;
			return new Point(xPos,yPos);
		}

		private Point GetRcuPosition(int index)
		{
			int yPos = 0;
            int xPos = 0;

			// Gap used when the handset row is as wide as the room or wider.
			int xSpacer = 5;
			Point scrollOffset = new Point(m_roomImagePanel.AutoScrollPosition.X,m_roomImagePanel.AutoScrollPosition.Y);

			// Each handset slot is zoom x 50 x 1.2 wide; if all slots fit, the spare width is
			// split into m_totalRcus+1 equal gaps. Example: width 400, zoom 1, two handsets: slots
			// 120 wide in total, gap 280/3 = 93, so x is 93 and 60+186 = 246.
			if(Zoom * m_totalRcus * RcuImageWidth * RcuXSpacer < Size.Width)
			{
				xSpacer = (int)(Size.Width - (Zoom * m_totalRcus * RcuImageWidth * RcuXSpacer)) / (1 + m_totalRcus);
			}
			xPos = (int)(Zoom * index * RcuImageWidth * RcuXSpacer) + (index + 1) * xSpacer;
			// The handset row sits three title bar heights down, 90 at zoom 1, below the 60-high
			// controllers placed at 10.
			yPos = (int)(Zoom * TitleBarHeight * RcuYSpacer) + scrollOffset.Y;
			return new Point(xPos,yPos);
		}
		private Point GetSourcePosition(int index)
		{
			int xPos = 0;
			int yPos = 0;
			Point scrollOffset = new Point(m_roomImagePanel.AutoScrollPosition.X,m_roomImagePanel.AutoScrollPosition.Y);

			// A lone source is centred on the unzoomed width, then the whole offset is zoomed;
			// index 1, as given for a non-product control, moves it a further 168 unzoomed pixels
			// right.
			if(m_totalSources == 1)
			{
				xPos = (int) (Zoom * ((m_size.Width  - ImageWidth) / 2 + ImageWidth * index * SourceXSpacer));
            }
			else
			{
				// Otherwise even indices fill the left column and odd indices the right, at 12 and
				// 144 unzoomed pixels.
				if(index % 2 == 0)
				{
					xPos = (int) (Zoom * ImageWidth / 10); // start top left of room
                }
				else
				{
					xPos = (int) (Zoom * 1.2 * ImageWidth); // start top right of room
                }
			}
			// index/2 is integer division and gives the row; rows start at 30 x 2.5 x 2.5 = 187 at
			// zoom 1 and step 75 per row, so index 2 lands at 262.
			yPos =  (int) (Zoom * (TitleBarHeight * (2.5 + index/2)) * SourceYSpacer) + scrollOffset.Y;

			return new Point(xPos,yPos);
		}

		private void AddProduct(TProductImage product)
		{
			// Handsets and sources raise this room's Product events with the product image as
			// sender, so listeners can tell which product was used.
			product.MouseUp += new MouseEventHandler(Product_MouseUp);
			product.MouseDown += new MouseEventHandler(Product_MouseDown);
			product.MouseMove += new MouseEventHandler(Product_MouseMove);
			product.DoubleClick += new EventHandler(Product_DoubleClick);
			m_roomImagePanel.Controls.Add(product);
		}

		private void AddController(TProductImage product)
		{
			product.MouseUp += new MouseEventHandler(Child_MouseUp);
			product.DoubleClick += new EventHandler(Child_DoubleClick);
			m_roomImagePanel.Controls.Add(product);
		}

		private string GetPortNbr(TSourceDevice source)
		{
			// Returns the number of the first controller port whose Source is this source by ==,
			// or "-" when no port holds it.
			string s = "-";
			TController controller = m_room.RoomController;

			foreach (TControllerPort csPort in controller.ControllerDetails.ControllerPorts)
			{
				if(csPort.Source == source)
				{
					s = csPort.PortNumber.ToString();
					break;
				}
			}

			return s;
		}

		private string GetAmplifierPortNbr(TSourceDevice source)
		{
			string s = "-";
			// The constructor calls this only when the room has a dedicated amplifier; the lookup
			// is the same, over the amplifier's ports.
			TController amplifier = m_room.RoomController.ControllerDetails.DedicatedAmplifier;

			foreach (TControllerPort csPort in amplifier.ControllerDetails.ControllerPorts)
			{
				if(csPort.Source == source)
				{
					s = csPort.PortNumber.ToString();
					break;
				}
			}

			return s;
		}

		public void DeselectAll()
		{
			// Clears selection only on product images in the image panel; the room's own Selected
			// flag is untouched.
			foreach(Control childControl in m_roomImagePanel.Controls)
			{
				if(childControl.GetType() == typeof (TProductImage))
				{
					((TProductImage)childControl).Selected = false;
				}
			}
		}

		/// <summary>
		/// Marks the first product image whose details are the same object by == and returns true,
		/// leaving other images as they were; returns false when no image in this room matches.
		/// </summary>
		public bool SelectProduct(TProductDetails details)
		{
			foreach(Control childControl in m_roomImagePanel.Controls)
			{
				if(childControl.GetType() == typeof (TProductImage))
				{
					if (((TProductImage)childControl).ProductDetails == details)
					{
						((TProductImage)childControl).Selected = true;
						return true;
					}
				}
			}

			return false;
		}

		private void Child_GiveFeedback(object sender,GiveFeedbackEventArgs e)
		{
			// Each child handler raises the room's own event with the same argument object, so an
			// Effect set by a room listener is the one the child's drag sees.
			OnGiveFeedback(e);
		}

		private void Child_DragEnter(object sender,DragEventArgs e)
		{
			OnDragEnter(e);
		}

		private void Child_DragOver(object sender,DragEventArgs e)
		{
			OnDragOver(e);
		}

		private void Child_DragDrop(object sender,DragEventArgs e)
		{
			OnDragDrop(e);
		}

		private void Child_DragLeave(object sender,EventArgs e)
		{
			OnDragLeave(e);
		}

		private void Child_MouseUp(object sender,MouseEventArgs e)
		{
			// Mouse-up and double-click on the title, the image panel and the controllers reach
			// listeners as clicks on the room itself.
			OnMouseUp(e);
		}

		private void Child_DoubleClick(object sender, EventArgs e)
		{
			OnDoubleClick (e);
		}

		private void Product_MouseUp(object sender,MouseEventArgs e)
		{
			if(ProductMouseUp != null)
			{
				ProductMouseUp(sender,e);
			}
		}

		private void Product_MouseDown(object sender,MouseEventArgs e)
		{
			if(ProductMouseDown != null)
			{
				ProductMouseDown(sender,e);
			}
		}

		private void Product_MouseMove(object sender,MouseEventArgs e)
		{
			if(ProductMouseMove != null)
			{
				ProductMouseMove(sender,e);
			}
		}

		private void Product_DoubleClick(object sender, EventArgs e)
		{
			if(ProductDoubleClick != null)
			{
				ProductDoubleClick(sender,e);
			}
		}
	
		private string GetRoomNameAppendix(TRoom room,bool supportRoomBox)
		{
			// Example: a main room gives " [MAIN]"; otherwise box 2, room 3 gives " [Box 2, Room
			// 3]" with room boxes and " [Room 3]" without.
			string s = " [";

			if(room.IsMainRoom)
			{
				s = " [MAIN]";
			}
			else
			{
				if(supportRoomBox)
				{
					s += "Box " + room.MainRoomConnectionBoxNumber + ", ";
				}
				s += "Room " + room.MainRoomConnectionRoomNumber + "]";
			}
			return s;
		}

		private void DisposeChildren(Control parent)
		{
			// Children are copied out first because disposing a control removes it from its
			// parent's Controls, which would change the collection while it is enumerated.
			ArrayList disposeList = new ArrayList();
			foreach (Control child in parent.Controls)
			{
				disposeList.Add(child);
			}

			foreach (Control child in disposeList)
			{
				child.Dispose();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// m_roomLabel serves as the not-yet-disposed flag, so a second call only reaches
			// base.Dispose; the image panel stays in Controls and is left to base.Dispose.
			if(m_roomLabel != null)
			{
				DisposeChildren(m_roomImagePanel);
				m_roomLabel.Dispose();
				m_titleBar.Dispose();
				m_roomLabel = null;
				m_titleBar = null;
				m_roomImagePanel = null;
			}

			base.Dispose (disposing);
		}
	}
}
