/*
 * Shows the buttons of several logical toolbars (TUnmanagedToolBar) side by side in one Windows
 * Forms toolbar, with a separator between each group, and sends clicks back to the logical toolbar
 * that owns the pressed button. FloatToolbar moves the control into a floating window, and
 * UpdateToolbars then sizes that window to the buttons. A left press starts a 500 ms timer:
 * releasing before it fires is a click, while holding starts a drag. The drag can redock the
 * pressed logical toolbar through the manager's LocateDock, float it, or reorder it among its
 * neighbours. The drag fields are static, so every instance shares one drag state.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.Toolbars
{
	public class TManagedToolBar : ToolBar
	{
		private IContainer components = null;
		private TFloatingToolBar m_floatingToolbar = null;
		private TUnmanagedToolBar m_slideToolbar = null;
		private System.Timers.Timer m_dragTimer = null;

		private enum DragState
		{
			DragNone=0,
			DragTimed,
			DragBegin,
			DragMoving,
			DragUpdate
		}
		/// <summary>
		/// Static and shared by all instances; OnButtonClick and OnButtonDropDown forward a press
		/// only while this is DragTimed.
		/// </summary>
		private static DragState m_dragState = DragState.DragNone;
		private static TUnmanagedToolBar m_dragToolbar;
		private static DockStyle m_dragDocked;

		private enum DragFloatState
		{
			DragFloatNone=0,
			DragFloatFloated,
			DragFloatUndock
		}
		/// <summary>
		/// Floated means the press began on a floating toolbar or the dragged toolbar was set
		/// floating; Undock is set when a floating toolbar is moved over no dock area.
		/// </summary>
		private static DragFloatState m_dragFloat;

		/// <summary>
		/// The order of this list sets the order of the buttons in Buttons, and
		/// IdentifyLogicalToolbar depends on that order to map a button index back to its toolbar.
		/// </summary>
		private ArrayList m_logicalToolbars;
		private TToolBarManager m_manager;

		public TManagedToolBar(TToolBarManager parent)
		{
			InitializeComponent();
			this.AutoSize = true;
			m_manager = parent;
			this.Appearance = m_manager.Appearance;
			m_logicalToolbars = new System.Collections.ArrayList();

			ContextMenu cs = new System.Windows.Forms.ContextMenu();
			this.ContextMenu=cs;

		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Builds one checkable item per manager toolbar, sorted by name, then a Customise item.
		/// Visibility rides along as a trailing "!" or " " so that the string sort keeps it with
		/// its name; for example "Edit!" becomes a checked item named "Edit".
		/// </summary>
		public void InitialiseContextMenu()
		{
			MenuItem m=null;
			System.Collections.ArrayList l = new ArrayList();
			foreach (TUnmanagedToolBar d in m_manager)
			{
				string e = d.Text;
				if (d.Visible)
					e+="!";
				else
					e+=" ";
				l.Add(e);
			}
			l.Sort();
			this.ContextMenu.MenuItems.Clear();
			foreach (string f in l)
			{
				m = new MenuItem();
				// Splits off the visibility marker added above; everything before it is the name.
				string v = f.Substring(f.Length-1,1);
				m.Text = f.Substring(0,f.Length-1);
				if (v=="!")
					m.Checked=true;
				this.ContextMenu.MenuItems.Add(m);
				m.Click+=new EventHandler(ContextMenu_Click);
			}
			m = new MenuItem();
			m.Text = "Customise ...";
			this.ContextMenu.MenuItems.Add(m);
			m.Click+=new EventHandler(this.ContextMenuCustomise_Click);
		}

		/// <summary>
		/// Matches by text, so when names repeat only the first toolbar with that name has its
		/// Visible changed.
		/// </summary>
		private void ContextMenu_Click(object sender, System.EventArgs e)
		{
			MenuItem m = (MenuItem) sender;
			m.Checked = !m.Checked;
			foreach (TUnmanagedToolBar d in m_manager)
				if (m.Text==d.Text)
				{
					d.Visible = m.Checked;
					break;
				}
		}

		private void ContextMenuCustomise_Click(object sender, System.EventArgs e)
		{
			m_manager.ShowSelectorDialog(true);
		}

		public void Add(TUnmanagedToolBar value)
		{
			m_logicalToolbars.Add(value);
			UpdateToolbars();
		}
		public void AddRange(TUnmanagedToolBar[] controls)
		{
			m_logicalToolbars.AddRange(controls);
			UpdateToolbars();
		}
		public void Clear()
		{
			m_logicalToolbars.Clear();
			UpdateToolbars();
		}
 		public void Remove(TUnmanagedToolBar value)
		{
			m_logicalToolbars.Remove(value);
			UpdateToolbars();
		}
 		public void RemoveAt(int index)
		{
			m_logicalToolbars.RemoveAt(index);
			UpdateToolbars();
		}
		/// <summary>
		/// Rebuilds Buttons from scratch: each logical toolbar's buttons are followed by one
		/// separator, and the trailing separator is then dropped. Toolbars with 3 and 2 buttons
		/// give 3+1+2 = 6 buttons. Width is the sum of the button rectangles and height the
		/// tallest, and both are applied only when floating.
		/// </summary>
		private void UpdateToolbars()
		{
			int w = 0;
			int h = 0;
			this.SuspendLayout();
			if (m_floatingToolbar!=null)
			{
				m_floatingToolbar.SuspendLayout();
				// The floating window's title is rebuilt as the names of all logical toolbars,
				// each followed by a space.
				m_floatingToolbar.Text = "";
			}
			this.Buttons.Clear();
			foreach (TUnmanagedToolBar tb in m_logicalToolbars)
			{
				if (m_floatingToolbar!=null)
					m_floatingToolbar.Text+=tb.Text+" ";
				foreach (ToolBarButton b in tb.LogicalButtons)
				{
					this.Buttons.Add(b);
					if (b.Rectangle.Height>h)
						h = b.Rectangle.Height;
					w+=b.Rectangle.Width;
				}
				ToolBarButton bseparator = new ToolBarButton();
				bseparator.Style = ToolBarButtonStyle.Separator;
				this.Buttons.Add(bseparator);
				if (bseparator.Rectangle.Height>h)
					h = bseparator.Rectangle.Height;
				w+=bseparator.Rectangle.Width;
			}
			if (m_logicalToolbars.Count>0)
			{
				// Removes the separator after the last toolbar and takes its width back off the
				// total.
				w-=this.Buttons[this.Buttons.Count-1].Rectangle.Width;
				this.Buttons.RemoveAt(this.Buttons.Count-1);
			}
			if (m_floatingToolbar!=null)
			{
				this.Width = w+1;
				this.Height = h+1;
				m_floatingToolbar.ClientSize = new Size(this.Width, this.Height);
				m_floatingToolbar.ResumeLayout();
			}
			this.ResumeLayout();
		}
		/// <summary>
		/// Docks this control at the top of a new floating window. With ClientSize zeroed, the size
		/// recorded as DefaultSize holds no client area, and the window is placed that height above
		/// y.
		/// </summary>
		public void FloatToolbar(int x, int y, Control masterWindow)
		{
			this.AutoSize = false;
			this.Dock = DockStyle.Top;
			this.Top = 0;
			this.Left = 0;
			m_floatingToolbar = new TFloatingToolBar();
			m_floatingToolbar.BackColor = masterWindow.BackColor;
			m_floatingToolbar.Controls.Add(this);
			m_floatingToolbar.ClientSize = new Size(0,0);
			m_floatingToolbar.DefaultSize =  m_floatingToolbar.Size;
			m_floatingToolbar.Top = y-m_floatingToolbar.DefaultSize.Height;
			m_floatingToolbar.Left = x;
			m_floatingToolbar.Show();
			m_floatingToolbar.Move+=new System.EventHandler(m_floatingToolbar_Move);
		}

		public void UnfloatToolbar()
		{
			this.AutoSize = true;
			if (m_floatingToolbar!=null)
			{
				m_floatingToolbar.Move-=new System.EventHandler(m_floatingToolbar_Move);
				m_floatingToolbar.Hide();
				m_floatingToolbar=null;
			}
		}

		public int Count
		{
			get
			{
				return m_logicalToolbars.Count;
			}
		}

		public bool HasLogical(TUnmanagedToolBar toolbar)
		{
			return m_logicalToolbars.Contains(toolbar);
		}

		/// <summary>
		/// Forwards the click to the first logical toolbar owning the button, and only when that
		/// button is Enabled. The cast needs logical buttons to be TManagedToolBarButton; the
		/// separators added by UpdateToolbars are not in any LogicalButtons, so they never reach
		/// it.
		/// </summary>
		protected override void OnButtonClick(ToolBarButtonClickEventArgs e)
		{
			if (m_dragState==DragState.DragTimed)
				foreach (TUnmanagedToolBar tb in m_logicalToolbars)
				{
					if (tb.LogicalButtons.Contains(e.Button))
					{
						if (((TManagedToolBarButton)e.Button).Enabled)
							tb.OnButtonClick(e);
						break;
					}
				}
		}
		protected override void OnButtonDropDown(ToolBarButtonClickEventArgs e)
		{
			if (m_dragState==DragState.DragTimed)
				foreach (TUnmanagedToolBar tb in m_logicalToolbars)
				{
					if (tb.LogicalButtons.Contains(e.Button))
					{
						tb.OnButtonDropDown(e);
						break;
					}
				}
		}

		public TUnmanagedToolBar this[int index]
		{
			get
			{
				return (TUnmanagedToolBar)m_logicalToolbars[index];
			}
		}

		public bool IsFloating()
		{
			return m_floatingToolbar!=null;
		}

		/// <summary>
		/// Keeps each logical toolbar's position following the floating window, offset down by the
		/// height stored in DefaultSize.
		/// </summary>
		private void m_floatingToolbar_Move(object sender, System.EventArgs e)
		{
			foreach (TUnmanagedToolBar tb in m_logicalToolbars)
			{
				tb.Top=m_floatingToolbar.Top+m_floatingToolbar.DefaultSize.Height;
				tb.Left=m_floatingToolbar.Left;
			}
		}

		/// <summary>
		/// Returns the first logical toolbar whose Text matches, or null.
		/// </summary>
		public TUnmanagedToolBar this[string text]
		{
			get
			{
				TUnmanagedToolBar result = null;
				foreach (TUnmanagedToolBar tb in m_logicalToolbars)
					if (tb.Text==text)
					{
						result = tb;
						break;
					}
				return result;
			}
		}

		private void m_dragTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Runs on the UI thread through the timer's SynchronizingObject; holding the button for 500 ms turns the
			// press into a drag.
			m_dragState = DragState.DragBegin;
			this.Cursor=Cursors.SizeAll;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (m_floatingToolbar!=null)
				{
					m_dragDocked = DockStyle.None;
					m_dragFloat = DragFloatState.DragFloatFloated;
				}
				else
				{
					m_dragDocked = this.Dock;
					m_dragFloat = DragFloatState.DragFloatNone;
				}
				// A new one-shot timer is made for each press; if it fires before release, the
				// press becomes a drag rather than a click.
				m_dragTimer = new System.Timers.Timer(500.0);
				m_dragTimer.AutoReset=false;
				m_dragTimer.SynchronizingObject=this;
				m_dragTimer.Enabled=true;
				m_dragTimer.Elapsed+=new System.Timers.ElapsedEventHandler(this.m_dragTimer_Elapsed);
				m_dragState=DragState.DragTimed;
				m_slideToolbar = null;
			}
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Mono raises ButtonClick from the base handler, so it runs while the press still
			// counts as a click.
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
			{
				// Any state except DragNone and DragUpdate is reset. Disabling the timer on a
				// quick release stops it from later switching the state to DragBegin.
				if (m_dragState==DragState.DragMoving || m_dragState==DragState.DragBegin || m_dragState==DragState.DragTimed)
				{
					if (m_dragTimer!=null)
					{
						m_dragTimer.Enabled = false;
						m_dragTimer = null;
					}
					m_dragState = DragState.DragNone;
					m_dragFloat = DragFloatState.DragFloatNone;
					m_dragDocked = DockStyle.None;
					m_dragToolbar = null;
					m_slideToolbar = null;
					this.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Finds the index of the button under the point, then subtracts each toolbar's button
		/// count plus one for its separator until the index fits. With toolbars A(3) and B(2),
		/// index 3, the separator, maps to A, and index 4 gives 4-4=0, which maps to B. With no hit
		/// the index is 6, and with extendLastToolbar that maps to B, the last toolbar; without the
		/// flag it returns null.
		/// </summary>
		private TUnmanagedToolBar IdentifyLogicalToolbar(int x, int y, bool extendLastToolbar)
		{
			int i = 0;
			TUnmanagedToolBar tb = null;

			foreach (ToolBarButton b in this.Buttons)
			{
				if (b.Rectangle.Contains(new Point(x,y)))
				{
					break;
				}
				i++;

			}
			if (!extendLastToolbar)
				if (i>=this.Buttons.Count)
					return null;
			foreach (TUnmanagedToolBar tbloop in m_logicalToolbars)
			{
				if (tbloop.LogicalButtons.Count>=i)
				{
					tb = tbloop;
					break;
				}
				i-=(tbloop.LogicalButtons.Count+1);
			}
			return tb;
		}

		/// <summary>
		/// Moving without the left button ends any drag through OnMouseUp. In DragBegin the toolbar
		/// under the pointer is picked once. In DragMoving the located dock chooses one of three
		/// cases: float or move, redock, or reorder.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button!=MouseButtons.Left)
			{
				if (m_dragState!=DragState.DragNone)
					this.OnMouseUp(e);
			}
			else
			{
				if (m_dragState==DragState.DragBegin)
				{
					m_dragToolbar = IdentifyLogicalToolbar(e.X,e.Y,true);
					m_dragState = DragState.DragMoving;
				}
				else if (m_dragState==DragState.DragMoving)
				{
					this.Capture = true;
					this.Cursor = Cursors.SizeAll;
					Point screenPos = this.PointToScreen(new Point(e.X,e.Y));
					DockStyle newPos = m_manager.LocateDock(screenPos);
					if ((newPos==DockStyle.None) || (m_dragFloat==DragFloatState.DragFloatFloated))
					{
						if (m_floatingToolbar==null)
						{
							this.Cursor=Cursors.Default;
							m_dragDocked = newPos;
							m_dragToolbar.Top = screenPos.Y;
							m_dragToolbar.Left = screenPos.X;
							m_slideToolbar = null;
							m_dragToolbar.Dock = newPos;
							m_dragFloat = DragFloatState.DragFloatFloated;
						}
						else
						{
							// DragUpdate brackets these moves so that FloatingDrag, which skips
							// that state, does not redock while OnMouseMove itself positions the
							// window.
							m_dragState=DragState.DragUpdate;
							m_floatingToolbar.Top = screenPos.Y-m_floatingToolbar.DefaultSize.Height;
							m_floatingToolbar.Left = screenPos.X-m_floatingToolbar.DefaultSize.Width;
							m_dragState=DragState.DragMoving;
							if (newPos==DockStyle.None)
								m_dragFloat = DragFloatState.DragFloatUndock;
						}

					}
					else if (newPos!=m_dragDocked)
					{
						this.Cursor=Cursors.Default;
						m_dragDocked = newPos;
						m_dragFloat = DragFloatState.DragFloatNone;
						m_slideToolbar = null;
						m_dragToolbar.Dock = newPos;
					}
					else if (m_logicalToolbars.Contains(m_dragToolbar))
					{
						// Reorders by inserting the dragged toolbar at the index of the toolbar
						// under the pointer. With [A,B,C], dragging A over C gives index 2 and so
						// [B,C,A]. m_slideToolbar stops the same swap from repeating while the
						// pointer stays over that toolbar.
						TUnmanagedToolBar newToolbar = IdentifyLogicalToolbar(e.X,e.Y,false);
						if (newToolbar != m_dragToolbar && newToolbar != m_slideToolbar && newToolbar != null)
						{
							m_slideToolbar = newToolbar;
							int insertIndex = m_logicalToolbars.IndexOf(newToolbar);
							m_logicalToolbars.Remove(m_dragToolbar);
							m_logicalToolbars.Insert(insertIndex, m_dragToolbar);
							UpdateToolbars();
						}
					}
				}
				base.OnMouseMove(e);
			}
		}
		/// <summary>
		/// Docks the first logical toolbar wherever the floating window's top-left corner lands on
		/// a dock area. It does nothing when the list is empty or the move came from OnMouseMove.
		/// </summary>
		public void FloatingDrag(System.EventArgs e)
		{
			if (m_dragState!=DragState.DragUpdate)
				if (m_logicalToolbars.Count>0)
				{
					Point screenPos = new Point(m_floatingToolbar.Left,m_floatingToolbar.Top);
					DockStyle newPos = m_manager.LocateDock(screenPos);
					if (newPos != DockStyle.None)
						((TUnmanagedToolBar)m_logicalToolbars[0]).Dock=newPos;
				}
		}


		public IEnumerator GetEnumerator()
		{
			return m_logicalToolbars.GetEnumerator();
		}
	}
}
