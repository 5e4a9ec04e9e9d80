/*
 * A list box that caches its vertical and horizontal scroll positions and lets callers set them.
 * WndProc lets the base list box handle each message first, then turns WM_VSCROLL, WM_HSCROLL and
 * WM_KEYDOWN into the class's own events. The constructor subscribes the class's virtual handlers
 * to those events, and they refresh the cache from TopIndex or from the horizontal scroll info.
 * The setters send SB_THUMBTRACK scroll messages through user32 when running on Windows NT and
 * store the requested position.
 */
using System.Runtime.InteropServices;
using Peldevio.ApplicationBlocks.Interop;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	public class TListBoxEx : System.Windows.Forms.ListBox
	{
		public delegate void HorizontalScrollDelegate(object sender, TListBoxExScrollEventArgs e);
		public delegate void KeyDownDelegate(object sender, TKeyDownEventArgs e);
		public delegate void VerticalScrollDelegate(object sender, TListBoxExScrollEventArgs e);

		/// <summary>
		/// Holds TopIndex, an item index, as of the last vertical scroll, navigation key or set.
		/// </summary>
		protected int m_VerticalScrollBarPosition;

		public int VerticalScrollBarPosition 
		{
			get 
			{ 
				return m_VerticalScrollBarPosition;
			}
			set 
			{
				m_VerticalScrollBarPosition = SetVerticalScrollPosition(value); 
			}
		}

		protected int m_HorizontalScrollBarPosition;
		public int HorizontalScrollBarPosition 
		{
			get
			{
				// With no horizontal overflow the list cannot scroll sideways, so 0 is reported
				// whatever was cached.
				if( this.HorizontalExtent > this.ClientRectangle.Width )
				{
					return m_HorizontalScrollBarPosition;
				}
				else
				{
					return 0;
				}
			}
			set 
			{
				// Positions outside the bar's current nMin..nMax are ignored, and the cache keeps
				// its old value.
				if (InHorizontalScrollRange(value))
				{
					m_HorizontalScrollBarPosition = SetHorizontalScrollPosition(value);
				}
			}
		}

		public event VerticalScrollDelegate VerticalScrollHandler;
		public event HorizontalScrollDelegate HorizontalScrollHandler;
		public event KeyDownDelegate KeyDownHandler;

		public TListBoxEx()
		{
			// These subscriptions keep all three events non-null, which WndProc relies on when it
			// raises them without a check.
			this.VerticalScrollHandler += new VerticalScrollDelegate( this.OnVerticalScroll );
			this.HorizontalScrollHandler += new HorizontalScrollDelegate( this.OnHorizontalScroll );
			this.KeyDownHandler += new KeyDownDelegate( this.OnKeyDown );
		}

		protected virtual void OnVerticalScroll( object sender, TListBoxExScrollEventArgs e) 
		{
			m_VerticalScrollBarPosition = this.TopIndex;
		}

		public virtual void OnHorizontalScroll( object sender, TListBoxExScrollEventArgs e) 
		{
			m_HorizontalScrollBarPosition = GetHorizontalScrollPos();
		}

		public virtual void OnKeyDown (object sender, TKeyDownEventArgs e)
		{
			// Only navigation keys move the top item; because WndProc raises this after base
			// processing, TopIndex already reflects the move.
			if (e.VirtKeyCode == (int)WindowsMessages.VK_UP || e.VirtKeyCode == (int)WindowsMessages.VK_DOWN
				|| e.VirtKeyCode == (int)Keys.PageUp || e.VirtKeyCode == (int)Keys.PageDown
				|| e.VirtKeyCode == (int)Keys.Home || e.VirtKeyCode == (int)Keys.End)
			{
				m_VerticalScrollBarPosition = this.TopIndex;
			}
		}

		protected Peldevio.ApplicationBlocks.Interop.SCROLLINFO GetHorizontalScrollInfo()
		{
			Peldevio.ApplicationBlocks.Interop.SCROLLINFO si = new Peldevio.ApplicationBlocks.Interop.SCROLLINFO();
			si.fMask = (uint)((int)ScrollBarCommands.SIF_POS | (int)ScrollBarCommands.SIF_RANGE);
			si.cbSize = (uint)Marshal.SizeOf(si);

			// Bar type 0 selects the horizontal bar. On failure, or off Windows where user32 does
			// not exist, an all-zero SCROLLINFO is returned, so the range check accepts only 0.
			if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT && Win32API.GetScrollInfo(this.Handle, 0, ref si))
			{
				return si;
			}
			else
			{
				return new Peldevio.ApplicationBlocks.Interop.SCROLLINFO();
			}
		}

		protected int GetHorizontalScrollPos()
		{
			Peldevio.ApplicationBlocks.Interop.SCROLLINFO si = GetHorizontalScrollInfo();
			return si.nPos;
		}

		protected bool InHorizontalScrollRange( int PosValue)
		{
			Peldevio.ApplicationBlocks.Interop.SCROLLINFO si = GetHorizontalScrollInfo();
			if (si.nMin <= PosValue && PosValue <= si.nMax)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		protected int SetHorizontalScrollPosition( int Pos )
		{
			int wParam;
			// The low word carries the scroll command and the high word the position, so Pos must
			// fit in 16 bits; Pos 5 becomes 5 << 16 = 0x50000 plus the command.
			wParam = (int) ScrollBarCommands.SB_THUMBTRACK + (Pos << 16);
			// Off Windows there is no user32 to send the message to, and the list keeps its place.
			if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
				Win32API.SendMessage(this.Handle, (int)WindowsMessages.WM_HSCROLL, wParam, 0);
			// The requested value is returned, not one read back from the bar.
			return Pos;
		}

		protected int SetVerticalScrollPosition( int Pos )
		{
			int wParam;
			wParam = (int) ScrollBarCommands.SB_THUMBTRACK + (Pos << 16);
			// Off Windows the list scrolls through its top index instead of a user32 message.
			if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
				Win32API.SendMessage(this.Handle, (int)WindowsMessages.WM_VSCROLL, wParam, 0);
			else
				this.TopIndex = Pos;
			return Pos;	
		}

		#region Overriden WndProc whereby all messages are intercepted

		protected override void WndProc(ref System.Windows.Forms.Message Message)
		{
			base.WndProc(ref Message);

			int Msg;

			Msg = Message.Msg;

			switch (Msg)
			{
				case (int)WindowsMessages.WM_VSCROLL:
					// The high word of WParam is passed first and the low word second, the reverse
					// of the order in which the setters pack them.
					this.VerticalScrollHandler(this,new TListBoxExScrollEventArgs((int)Message.WParam >> 16, (int)Message.WParam & 0xffff));
					break;
				case (int)WindowsMessages.WM_HSCROLL:
					this.HorizontalScrollHandler(this,new TListBoxExScrollEventArgs((int)Message.WParam >> 16, (int)Message.WParam & 0xffff));
					break;
				case (int)WindowsMessages.WM_KEYDOWN:
					// WParam is the virtual key code and LParam the repeat count and flag bits, as
					// WM_KEYDOWN defines them.
					this.KeyDownHandler(this, new TKeyDownEventArgs((int)Message.WParam, (int)Message.LParam));
					break;
			}
		}
		#endregion

	}
}
