using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.Ixtavo.Uploader;

namespace Peldevio.Ixtavo.GUI
{
	public class TDrawArea : Peldevio.ApplicationBlocks.DocumentView.TDefaultView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		private ContextMenu m_drawContextMenu;
		private MenuItem mnuEdit;
		private MenuItem mnuDelete;
		private MenuItem mnuCut;
		private MenuItem mnuCopy;
		private MenuItem mnuPaste;
		private MenuItem mnuAddToLib;
		private MenuItem mnuSeperator;
		private MenuItem mnuSeperator2;
		private MenuItem mnuLockToMagnifier;
		private MenuItem mnuSeperator3;
		private MenuItem mnuUploadRoom;
		private MenuItem mnuUploadRCU;
		private MenuItem mnuUploadDriverReceiver;
		private MenuItem mnuUploadNonPeldevio;
		private MenuItem mnuUploadAll;
		/// <summary>
		/// Pairs a source that UpdateRoomController unplugs with the port number it occupied, so
		/// the source can be added back on the same port once the room has its new controller.
		/// </summary>
		private struct MainRoomSources
		{
			public TSourceDevice Source;
			public int Port;
		}
		private TInstallationDefinition m_InstallationDefinition;
		/// <summary>
		/// At most one of these three is non-null: each selection setter clears the other two
		/// whenever it is given a non-null value.
		/// </summary>
		private TRoom m_SelectedRoom;
		private TSourceDevice m_SelectedSource;
		private TRoomControlUnit m_SelectedRcu;
		/// <summary>
		/// Layout sizes in unzoomed pixels. GetRoomPosition and GetSpacerPosition multiply them by
		/// the zoom. The main room is m_MainRoomWidth by m_MainRoomHeight plus any extra source
		/// rows, and each local room is m_LocalRoomWidth by m_LocalRoomHeight.
		/// </summary>
		private	int m_MainRoomWidth = 650;
		private int m_MainRoomHeight = 450;
		private int m_MainRoomHeader = 100;
		private int m_MainRoomLeftMargin = 10;
		private int m_LocalRoomWidth = 225;
		private int m_LocalRoomHeight = 150;
		private int m_LocalRoomHeader = 10;
		private int m_LocalRoomLeftMargin = 10;
		private double m_Zoom = 1;
		private Pen m_LinePen = new Pen(Color.Red);
		/// <summary>
		/// Set when a Copy drag from outside enters the canvas or a room. TDrawArea_DragOver keeps
		/// the Copy effect only while it is set, and both DragDrop handlers clear it.
		/// </summary>
		private bool m_ExternalDrag;
		/// <summary>
		/// The room that holds the current selection. The upload items and RefreshContextMenu read
		/// it, and moves of a source or RCU treat it as the room the item leaves.
		/// </summary>
		private TRoom m_HostRoom;
		private Point m_MousePos;
		/// <summary>
		/// Started on a product mouse-down and stopped on mouse-up or move. Only its Interval is
		/// read, to gate clicks and drags, and no Tick handler is attached in this class.
		/// </summary>
		private Timer m_Timer = new Timer();
		/// <summary>
		/// True once ProductSelect_MouseMove has started DoDragDrop on a product. It stops
		/// mouse-ups from counting as clicks and makes the room drag handlers offer Move; the
		/// DragDrop handlers reset it.
		/// </summary>
		private bool m_InternalDrag;
		/// <summary>
		/// Set by ProductSelect_MouseDown and cleared on mouse-up or drop. A drag can start from
		/// ProductSelect_MouseMove only while it is true.
		/// </summary>
		private bool m_MouseDown;
		/// <summary>
		/// When true, PerformResize picks the zoom that fits the local-room grid to the client
		/// width on every resize.
		/// </summary>
		private bool m_SizeToWidth;
		/// <summary>
		/// Exposed as Mode and passed to every configuration form. It also decides which
		/// third-party sources are accepted, depending on whether their ThirdPartyProductDefinition
		/// is null.
		/// </summary>
		private bool m_Ixtavo1Mode;
		/// <summary>
		/// Set while PerformResize assigns Zoom, so a nested PerformResize call during that
		/// assignment does nothing.
		/// </summary>
		private bool m_resizing = false;
		private int m_oldWidth;
		/// <summary>
		/// One-pixel panels in the background colour, placed below the main room and past the
		/// bottom-right of the local grid, so that AutoScroll stretches the scrollable area over
		/// every room.
		/// </summary>
		private Panel m_spacerMainBottom;
		private Panel m_spacerLocal;

		/// <summary>
		/// Room named by the last document change. When it is set, Clear keeps the existing
		/// controls and DrawRooms replaces only this room's image.
		/// </summary>
		private TRoom m_modifiedRoom;

		/// <summary>
		/// Product names compared with RCU ProductName values in the placement rules. m_Standard is
		/// also the default that GetLastRcuType returns when an area has no RCU.
		/// </summary>
		private string m_Standard = "RCU";
		private string m_Basik3IR = "BASIK 3 IR";
		private string m_Basik3 = "BASIK 3";
		private string m_Vekto = "VEKTO";

		public event OnSelectedRoomChangedEvent SelRoomChangedEvent;
		public event OnSelectedRcuChangedEvent SelRcuChangedEvent;
		public event OnSelectedSourceChangedEvent SelSourceChangedEvent;
		public event OnRightBtnRoomClickEvent RoomRightClickEvent;
		public event MouseOverRoomEvent MouseOverRoomEvent;

		/// <summary>
		/// Returns whichever selection is set, checking source, then RCU, then room. The setters
		/// keep at most one non-null, so the order only matters if that rule were broken.
		/// </summary>
		private object SelectedObject
		{
			get{
				if(SelectedSource != null)return SelectedSource;
				else if(SelectedRcu != null)return SelectedRcu;
				else if(SelectedRoom != null)return SelectedRoom;
				else return null;
			}
		}
		
		//Public Get Properties
        
		public MenuItem CutMenuItem
		{
			get{return mnuCut;}
		}
		public MenuItem CopyMenuItem
		{
			get{return mnuCopy;}
		}
		public MenuItem PasteMenuItem
		{
			get{return mnuPaste;}
		}

		/// <summary>
		/// Raised by EnableMenuItem with the item's Text and new state, and only when Enabled
		/// actually changes, so a listener can mirror the state on its own menus.
		/// </summary>
		public delegate void MenuItemEnabledChangeDelegate(object sender, string menuName, bool enabled);

		public event MenuItemEnabledChangeDelegate MenuItemEnableChanged;

		#region public TDrawArea()
		/// <summary>
		/// Sets up the drop target and the context menu. The installation to draw is given
		/// through Document; OnViewChanged picks it up.
		/// </summary>
		public TDrawArea()
		{
			InitializeComponent();
			InitializeContextMenu();
			// The spacer panels placed by DrawRooms only widen the scroll area when AutoScroll
			// is on.
			this.AutoScroll = true;
		}
		#endregion

		#region  Dispose( bool disposing )

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Exceptions thrown while disposing are caught, shown in a message box, and on NT
			// platforms also published to the exception manager, so they do not leave this method.
			try
			{
				if (disposing)
				{
					this.Visible = false;
					if (components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose(disposing);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Error from Ixtavo");
				if(Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
				}
			}
		}
		#endregion

		#region protected override void OnPaint(PaintEventArgs e)
		protected override void OnPaint(PaintEventArgs e)
		{
			//Alwys draw the lines first		
			if (this.m_InstallationDefinition.RoomList.Count > 0)
			{
                DrawLines(e.Graphics);
			}
			base.OnPaint(e);
		}
		#endregion

		#region  InitializeComponent()
		/// <summary>
		/// Wires the handlers for the canvas itself. Room images get their own handlers in
		/// DrawRoom, because mouse and drag events on child controls are not raised on the parent,
		/// so these handlers fire for the background between rooms.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// DrawArea
			// 
			this.AllowDrop = true;
			this.Click += new System.EventHandler(this.DeselectAll_Click);
			this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.TDrawArea_GiveFeedback);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.TDrawArea_DragEnter);
			this.DragLeave += new System.EventHandler(this.TDrawArea_DragLeave);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.TDrawArea_DragDrop);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TDrawArea_MouseUp);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.TDrawArea_DragOver);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DrawArea_KeyUp);
			this.MouseHover += new System.EventHandler(this.DrawArea_MouseHover);

		}
		#endregion

		#region public TRoom SelectedRoom
		public TRoom SelectedRoom
		{
			get{return this.m_SelectedRoom;}
			set{
				this.m_SelectedRoom = value;
				// Clearing the other two calls their setters with null, so the nesting stops after
				// one level. Each nested setter also refreshes the menus and raises its own
				// changed event with null before this setter raises its event.
				if(m_SelectedRoom != null)
				{
					SelectedSource = null;
					SelectedRcu = null;
				}
                // Runs after the field has been assigned so that the menu states reflect the new
                // selection.
                ProcessCutCopyPasteMenuItems();

				if(SelRoomChangedEvent != null)
				{
					TDrawAreaRoomEventArgs e = new TDrawAreaRoomEventArgs(this.m_SelectedRoom);
					SelRoomChangedEvent(this, e);
				}
			}
		}
		#endregion


		#region public TRoomControlUnit SelectedRcu
		public TRoomControlUnit SelectedRcu
		{
			get{return this.m_SelectedRcu;}
			set
			{
				this.m_SelectedRcu = value;
				if(m_SelectedRcu != null)
				{
					SelectedRoom = null;
					SelectedSource = null;
				}
                ProcessCutCopyPasteMenuItems();

				if(SelRcuChangedEvent != null)
				{
					TDrawAreaRcuEventArgs e = new TDrawAreaRcuEventArgs(this.m_SelectedRcu);
					SelRcuChangedEvent(this, e);
				}
			}
		}
		#endregion

		#region public TSourceDevice SelectedSource
		public TSourceDevice SelectedSource
		{
			get{return this.m_SelectedSource;}
			set{
				this.m_SelectedSource = value;
				if(m_SelectedSource != null)
				{
					SelectedRcu = null;
					SelectedRoom = null;
				}
                ProcessCutCopyPasteMenuItems();

				if(SelSourceChangedEvent != null)
				{
					TDrawAreaSourceEventArgs e = new TDrawAreaSourceEventArgs(this.m_SelectedSource);
					SelSourceChangedEvent(this, e);
				}
			}
		}
		#endregion

		public TRoom HostRoom
		{
			get{return this.m_HostRoom;}
		}
		#region public double Zoom
		/// <summary>
		/// Setting the same value does nothing. Any change moves every room image and both spacers
		/// through PerformRezoom.
		/// </summary>
		public double Zoom
		{
			get{return this.m_Zoom;}
			set
			{
				if (this.m_Zoom != value)
				{
					this.m_Zoom = value;
					PerformRezoom();
				}
			}
		}
		#endregion

		#region public bool Mode
		public bool Mode
		{
			get{return this.m_Ixtavo1Mode;}
			set{this.m_Ixtavo1Mode = value;}
		}
		#endregion

		#region OnResize(EventArgs e)
		protected override void OnResize(EventArgs e)
		{
			PerformResize();
			base.OnResize(e);
		}
		#endregion

		#region private void PerformResize()
		/// <summary>
		/// Only acts while fit-to-width is on. The right-hand spacer position, computed at zoom 1,
		/// measures the unzoomed grid width.
		/// </summary>
		private void PerformResize()
		{
			if(this.m_SizeToWidth && !this.m_resizing)
			{
				Point spacerPosition = GetSpacerPosition(1);
				// Subtracting AutoScrollPosition.X removes the scroll offset that
				// GetSpacerPosition added. Example: the spacer at x 940 with no scrolling and a
				// client width of 470 gives a zoom of 0.5.
				double newZoom = (double)ClientRectangle.Width / (double)(spacerPosition.X - this.AutoScrollPosition.X);
				if(newZoom != this.Zoom)
				{
					// Setting Zoom moves controls and scroll position, so the flag blocks a nested
					// PerformResize until the new zoom is in place.
					m_resizing = true;
					this.Zoom = newZoom;
					m_resizing = false;
					this.m_oldWidth = this.Width;
				}
			}
		}
		#endregion

		#region private void PerformRezoom()
		private void PerformRezoom()
		{
			// The scroll offset is read once so that every room is placed against the same origin.
			// AutoScrollPosition is negative while scrolled, and GetRoomPosition adds it to get
			// client coordinates.
			Point oldScrollOffset = new Point(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);
			Point newOffset = new Point(0,0);
			foreach (Control readList in this.Controls)
			{
				// An exact type test: the spacer panels, and any control that is not exactly a
				// TRoomImage, are left where they are here.
				if(readList.GetType() == typeof(TRoomImage))
				{
					TRoomImage tempImage = (TRoomImage)readList;
					// HintIndex serves as the layout slot, which is 0 for the main room and 1
					// upward for local rooms in GetRoomPosition.
					newOffset = this.GetRoomPosition(tempImage.HintIndex,oldScrollOffset);
					tempImage.Location = new Point(newOffset.X, newOffset.Y);
					tempImage.Zoom = this.m_Zoom;
				}
			}
			Point temp;
			if(m_spacerMainBottom != null)
			{
				temp = this.GetRoomPosition(0,oldScrollOffset);
				// The bottom spacer goes under the main room's top-left corner, lowered by the
				// main room's height plus header scaled by the zoom.
				this.m_spacerMainBottom.Location = new Point(temp.X, temp.Y + (int)(this.Zoom * (this.m_MainRoomHeight  + this.m_MainRoomHeader)));     			
			}
			if(m_spacerLocal != null)
			{
				// The right-hand spacer is recomputed with the current zoom.
				m_spacerLocal.Location = GetSpacerPosition(this.Zoom);
			}
			// Scrolls the selected room, or failing that the host room, back into view after the
			// layout change.
			LocateSelectedRoom();
			Invalidate();
		}
		#endregion

		#region public bool SizeToWidth
		public bool SizeToWidth
		{
			get{return this.m_SizeToWidth;}
			set
			{
				if(value != this.m_SizeToWidth)
				{
					this.m_SizeToWidth = value;
					// Turning fit-to-width on computes a new zoom from the client width. Turning
					// it off keeps the current zoom and only lays the rooms out again.
					if(this.m_SizeToWidth)
					{
						PerformResize();
					}
					else
					{
						PerformRezoom();
					}
				}
			}
		}
		#endregion

		#region OnViewChanged(TDocumentChangedEventArgs e)
		protected override void OnViewChanged(TDocumentChangedEventArgs e)
		{
			// Document is set through TDefaultView, which always calls this method afterwards.
			this.m_InstallationDefinition = (TInstallationDefinition)Document;
			base.OnViewChanged(e);
			// Without a Parent the document is only stored and no room images are built. With an
			// empty room list nothing is cleared or drawn, and only Invalidate runs.
			if(Parent != null)
			{
				Graphics  device = this.CreateGraphics();				
				//Clear the existing room list
				if(this.m_InstallationDefinition.RoomList.Count > 0)
				{
					// A TRoom as the modified object limits the rebuild to that room. Any other
					// value, including null, causes a full rebuild.
					if(e.ModifiedObject is TRoom)
					{
						this.m_modifiedRoom = e.ModifiedObject as TRoom;
					}
					else
					{
						this.m_modifiedRoom = null;
					}
                    
					// Clear disposes children only when m_modifiedRoom is null, so m_modifiedRoom
					// must be assigned before this call.
					Clear();
					//draw the rooms
					this.DrawRooms(device);						
				}
				//draw the lines
				Invalidate();
			}
		}
		#endregion

		#region private void InitializeContextMenu()
		private void InitializeContextMenu()
		{
			//set up your own context menu
			this.m_drawContextMenu = new ContextMenu();
			this.mnuEdit = new MenuItem();
			this.mnuDelete = new MenuItem();
			this.mnuSeperator = new MenuItem();
			this.mnuSeperator2 = new MenuItem();
			this.mnuAddToLib = new MenuItem();
			this.mnuLockToMagnifier = new MenuItem();
			this.mnuCut = new MenuItem();
			this.mnuCopy = new MenuItem();
			this.mnuPaste = new MenuItem();
			this.mnuSeperator3 = new MenuItem();
			this.mnuUploadRoom = new MenuItem();
			this.mnuUploadRCU = new MenuItem();
			this.mnuUploadDriverReceiver = new MenuItem();
			this.mnuUploadNonPeldevio = new MenuItem();
			this.mnuUploadAll = new MenuItem();

			// Items are added in this order, but each Index assigned below moves its item, so the
			// final order is Edit, Delete, separator, Cut, Copy, Paste, separator, Add To Library,
			// Lock, separator, then the five upload items. A Text of "-" makes an item a
			// separator.
			this.m_drawContextMenu.MenuItems.AddRange(new MenuItem[]{mnuEdit,
									   mnuDelete,
									   this.mnuCut,
									   this.mnuCopy,
									   this.mnuPaste,
									   this.mnuSeperator,
									   this.mnuSeperator2,
									   this.mnuAddToLib,
									   this.mnuLockToMagnifier,
									   this.mnuSeperator3,
									   this.mnuUploadRoom,
									   this.mnuUploadRCU,
									   this.mnuUploadDriverReceiver,
									   this.mnuUploadNonPeldevio,
									   this.mnuUploadAll});

			//
            //mnuEdit
            //
            this.mnuEdit.Index = 0;
			this.mnuEdit.Text = "Edit";
			this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
		
            //	
            //this.mnuDelete
            //
            this.mnuDelete.Index = 1;
			this.mnuDelete.Text = "Delete";			
			this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
		

			// mnuSeperator2
			this.mnuSeperator2.Index = 2;
			this.mnuSeperator2.Text = "-";
			
            //mnuCut
			this.mnuCut.Index = 3;
			this.mnuCut.Text = "Cut";			
			this.mnuCut.Click += new System.EventHandler(this.mnuCut_Click);
		

			// mnuCopy			
			this.mnuCopy.Index = 4;
			this.mnuCopy.Text = "Copy";		
			this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
		

			// mnuPaste
            this.mnuPaste.Index = 5;
			this.mnuPaste.Text = "Paste";			
			this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);
		

			// mnuSeperator			
			this.mnuSeperator.Index = 6;
			this.mnuSeperator.Text = "-";
					
			// mnuAddToLib			
			this.mnuAddToLib.Index = 7;
			this.mnuAddToLib.Text = "Add Room To Room Library";			
			this.mnuAddToLib.Click += new EventHandler(this.mnuAddToLib_Click);

			//mnuLockToMagnifier
            this.mnuLockToMagnifier.Index = 8;
			this.mnuLockToMagnifier.Text = "Lock Room to Magnifier";		
			this.mnuLockToMagnifier.Click += new System.EventHandler(this.mnuLockToMagnifier_Click);
		
			// mnuSeperator3			
			this.mnuSeperator3.Index = 9;
			this.mnuSeperator3.Text = "-";
					
			// mnuUploadRoom			
			this.mnuUploadRoom.Index = 10;
			this.mnuUploadRoom.Text = "Upload Room";			
			this.mnuUploadRoom.Click += new System.EventHandler(this.mnuUploadRoom_Click);
		
			// mnuUploadRCU			
			this.mnuUploadRCU.Index = 11;
			this.mnuUploadRCU.Text = "Upload RCU";			
			this.mnuUploadRCU.Click += new System.EventHandler(this.mnuUploadRCU_Click);
		
			// mnuUploadDriverReceiver			
			this.mnuUploadDriverReceiver.Index = 12;
			this.mnuUploadDriverReceiver.Text = "Upload Driver/Reciever";
			this.mnuUploadDriverReceiver.Click += new System.EventHandler(this.mnuUploadDriverReceiver_Click);
		
			// mnuUploadNonPeldevio			
			this.mnuUploadNonPeldevio.Index = 13;
			this.mnuUploadNonPeldevio.Text = "Upload Non-Peldevio";			
			this.mnuUploadNonPeldevio.Click += new EventHandler(this.mnuUploadNonPeldevio_Click);
		
			// mnuUploadAll
			this.mnuUploadAll.Index = 14;
			this.mnuUploadAll.Text = "Upload All";			
			this.mnuUploadAll.Click += new System.EventHandler(this.mnuUploadAll_Click);
		}
		#endregion

		#region private void mnuUploadRoom_Click(object sender, EventArgs e)
		/// <summary>
		/// Each upload item opens a modal TUploadForm for the whole installation and narrows it
		/// with a SelectType overload: host room with false here, selected RCU, host room with
		/// true, host room with the selected source, or no argument for everything.
		/// </summary>
		private void mnuUploadRoom_Click(object sender, EventArgs e)
		{
			TUploadForm uploadForm = new TUploadForm(m_InstallationDefinition);
			uploadForm.SelectType(m_HostRoom,false);
			uploadForm.ShowDialog(this);
		}
		#endregion

		#region private void mnuUploadRCU_Click(object sender, EventArgs e)
		/// <summary>
		/// RefreshContextMenu enables this item only when an RCU is selected and its details are
		/// flagged NeedsUpload.
		/// </summary>
		private void mnuUploadRCU_Click(object sender, EventArgs e)
		{
			TUploadForm uploadForm = new TUploadForm(m_InstallationDefinition);
			uploadForm.SelectType(m_SelectedRcu);
			uploadForm.ShowDialog(this);
		}
		#endregion

		#region private void mnuUploadDriverReceiver_Click(object sender, EventArgs e)
		private void mnuUploadDriverReceiver_Click(object sender, EventArgs e)
		{
			TUploadForm uploadForm = new TUploadForm(m_InstallationDefinition);
			uploadForm.SelectType(m_HostRoom, true);
			uploadForm.ShowDialog(this);
		}
		#endregion

		#region private void mnuUploadNonPeldevio_Click(object sender, EventArgs e)
		private void mnuUploadNonPeldevio_Click(object sender, EventArgs e)
		{
			TUploadForm uploadForm = new TUploadForm(m_InstallationDefinition);
			uploadForm.SelectType(m_HostRoom,m_SelectedSource);
			uploadForm.ShowDialog(this);
		}
		#endregion

		#region private void mnuUploadAll_Click(object sender, EventArgs e)
		/// <summary>
		/// Neither RefreshContextMenu nor ProcessCutCopyPasteMenuItems changes this item's Enabled
		/// state.
		/// </summary>
		private void mnuUploadAll_Click(object sender, EventArgs e)
		{
			TUploadForm uploadForm = new TUploadForm(m_InstallationDefinition);
			uploadForm.SelectType();
			uploadForm.ShowDialog(this);
		}
		#endregion

		#region private Point GetRoomPosition(int index, Point scrollOffset)
		/// <summary>
		/// Slot 0 is the main room, placed at the scaled left margin and header. Other slots are
		/// local rooms in a grid anchored at the top-left, which starts above the main room's top
		/// edge.
		/// </summary>
		private Point GetRoomPosition(int index, Point scrollOffset)
		{
			int loopCounter = 1;
			int xPos;
			int yPos;
			if(index == 0)
			{
				xPos = (int)(this.Zoom * this.m_MainRoomLeftMargin) + scrollOffset.X;
				yPos = (int)(this.Zoom * this.m_MainRoomHeader) + scrollOffset.Y;
			}
			else
			{
				// The grid width is the smallest loop value from 1 to 12 whose square is at least
				// the number of local rooms (room count minus one). If none qualifies it stays 1.
				// Example: 6 rooms give 5 local rooms and 3 columns, because 9 is at least 5.
				int indexes = this.m_InstallationDefinition.RoomList.Count - 1;
				for(int loop = 1; loop < 13; loop++) {
					if(loop * loop >= indexes) 
					{
						loopCounter = loop;
						break;
					}
				}
				// Slots are 1-based. The row is 1 + (index - 1) / columns, and the column is index
				// mod columns, with 0 mapped to the last column. With 3 columns, index 4 gives row
				// 2 column 1, and index 6 gives row 2 column 3.
				int lineCounter = 1 + ((index - 1) / loopCounter);
				int currentPos = index % loopCounter;
				if ((index % loopCounter) == 0)	
				{
					currentPos = loopCounter;
				}
				// Each scaled term is cast to int separately before the scroll offset is added. At
				// zoom 1 with no scrolling, row 2 column 2 gives x = 10 + 235 = 245 and y = 10 +
				// 160 = 170.
				xPos = (int)(this.Zoom * (this.m_LocalRoomLeftMargin + ((this.m_MainRoomLeftMargin + this.m_LocalRoomWidth) * (currentPos - 1)))) + scrollOffset.X;
				yPos = (int)(this.Zoom * this.m_LocalRoomHeader) + ((lineCounter - 1) * (int)(this.Zoom * (this.m_LocalRoomHeight + this.m_LocalRoomHeader))) + scrollOffset.Y;
			}
			return new Point(xPos, yPos);
		}
		#endregion

		#region private Point GetSpacerPosition(double zoom)
		/// <summary>
		/// Returns the point just inside the bottom-right corner of the local grid, where the
		/// right-hand spacer is placed. It uses the zoom passed in rather than m_Zoom.
		/// </summary>
		private Point GetSpacerPosition(double zoom)
		{
			Point scrollOffset = new Point(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);
			int indexes = this.m_InstallationDefinition.RoomList.Count - 1;
			int loopCounter = 1;
			for(int loop = 1; loop < 13; loop++) 
			{
				if(loop * loop >= indexes) 
				{
					loopCounter = loop;
					break;
				}
			}
			// indexNum is columns squared, which always falls in the last column, so lineCounter
			// and currentPos both equal loopCounter.
			int indexNum = loopCounter * loopCounter;
			int lineCounter = 1 + ((indexNum - 1) / loopCounter);
			int currentPos = indexNum % loopCounter;
			if((indexNum % loopCounter) == 0)	
			{
				currentPos = loopCounter;
			}			
			// With 3 columns at zoom 1 and no scrolling, x = 10 + 235 * 3 - 3 = 712 and y = 10 + 3
			// * 160 - 3 = 487. The 3-pixel pull-in keeps the panel just inside the grid's extent.
			int xPos = (int)(zoom * (this.m_LocalRoomLeftMargin + ((this.m_MainRoomLeftMargin + this.m_LocalRoomWidth) * lineCounter)) - 3) + scrollOffset.X;
			int yPos = (int)(zoom * (this.m_LocalRoomHeader + (currentPos * (this.m_LocalRoomHeight + this.m_LocalRoomHeader))) - 3) + scrollOffset.Y;
			return new Point(xPos, yPos);
		}
		#endregion

		#region private void DrawRooms(Graphics device)
		private void DrawRooms(Graphics device)
		{
			// create and draw the rooms
			int localRoomCounter = 0;
			bool needsRedraw = false; 

			// When the main room is the modified room it is redrawn in its current slot. With no
			// modified room it takes slot 0, and the counter moves on to 1 for the local rooms.
			if(this.m_InstallationDefinition.GetMainRoom().Equals(this.m_modifiedRoom))
			{
				needsRedraw = DrawRoom(this.m_modifiedRoom, GetRoomImageIndex(this.m_modifiedRoom));	
			}
			else if(m_modifiedRoom == null)
			{
				needsRedraw = DrawRoom(this.m_InstallationDefinition.GetMainRoom(), localRoomCounter++);
			}
			
			//we need this spacer here to allow us to scroll all the way to the right
			//   even if the last room controller cannot provide room sockets for 5 local rooms.
			if(m_modifiedRoom == null)
			{
				this.m_spacerMainBottom = null;
				this.m_spacerLocal = null;
				this.m_spacerLocal = new System.Windows.Forms.Panel();
				this.m_spacerLocal.Size = new System.Drawing.Size(1,1);
				this.m_spacerLocal.Location = new System.Drawing.Point(1,1);
				this.m_spacerLocal.BackColor = this.BackColor;
				this.m_spacerLocal.BorderStyle = System.Windows.Forms.BorderStyle.None;
				Controls.Add(this.m_spacerLocal);

				// Local rooms are drawn in the order of the main controller's room sockets and
				// matched to rooms by RoomName. A socket with no matching room is skipped without
				// using a slot, so the slots stay consecutive.
				foreach(TControllerRoomSocket roomSocket in (m_InstallationDefinition.GetMainRoom().RoomController.ControllerDetails.RoomSocketsList))
				{
					TRoom room = null;
					foreach(TRoom drawRoom in (m_InstallationDefinition.RoomList))
					{
						// The first room in RoomList with that name wins.
						if(drawRoom.RoomName == roomSocket.RoomName)
						{
							room = drawRoom;
							break;
						}
					}

					if(room != null)
					{
						bool redrawTemp = DrawRoom(room, localRoomCounter);
						needsRedraw = needsRedraw || redrawTemp;
						localRoomCounter++;
					}
				}
			}
			else
			{
				// A modified local room reuses the slot of its current image. If it has no image
				// (index -1), or the index is 0, it is not drawn and does not count as holding the
				// selection.
				if(!m_modifiedRoom.IsMainRoom)
				{
					bool redrawTemp;
					int roomImageIndex = this.GetRoomImageIndex(this.m_modifiedRoom);
					if(roomImageIndex > 0)
					{
						redrawTemp = DrawRoom(this.m_modifiedRoom, roomImageIndex);	
					}
					else
					{
						redrawTemp = false;
					}
					needsRedraw = needsRedraw || redrawTemp;
				}
			}
			// If no drawn room holds the current selection, all three selections are cleared,
			// which refreshes the menus and raises each changed event. In a partial redraw only
			// the modified room is checked, so a selection in any other room is cleared as well.
			if (!needsRedraw) 
			{
				this.SelectedRcu = null;
				this.SelectedRoom = null;
				this.SelectedSource = null;
			}
			else
			{
				LocateSelectedRoom();
			}
		}
		#endregion

		#region private void LocateSelectedRoom()
		/// <summary>
		/// Falls back to HostRoom so that a selected RCU or source keeps its room in view.
		/// </summary>
		private void LocateSelectedRoom()
		{
			TRoom LocateRoom = this.SelectedRoom;
			if(LocateRoom == null)
			{
				LocateRoom = HostRoom;
			}
			if (LocateRoom != null) 
			{
				TRoomImage ri = null;
				foreach (Control c in Controls) 
				{
					if (c.GetType() == typeof(TRoomImage) && ((TRoomImage)c).Room == LocateRoom) 
					{
						ri = (TRoomImage)c;
						break;
					}
				}
				if (ri != null) 
				{
					// AutoScrollPosition reads back as negative offsets but is set with positive
					// ones, so subtracting the current value turns the image's client location
					// into an absolute scroll target. Example: an image at y 50 while scrolled by
					// 200 (Y reads -200) scrolls to 250.
					AutoScrollPosition = new Point(ri.Location.X - AutoScrollPosition.X, ri.Location.Y - AutoScrollPosition.Y);
				}
			}
		}
		#endregion

		#region  private bool DrawRoom(TRoom drawRoom, int localRoomCounter)
		/// <summary>
		/// Builds, positions and wires one TRoomImage and adds it to Controls. It returns true when
		/// this room holds the current selection, and then sets m_HostRoom.
		/// </summary>
		private bool DrawRoom(TRoom drawRoom, int localRoomCounter)
		{

			bool bReturn = false;
			int intHeight = 0;
			int numSources = 0;

			// When a modified room is redrawn, its old image is removed and disposed first so that
			// the room is not shown twice.
			if(drawRoom.Equals(this.m_modifiedRoom))
			{
				TRoomImage roomImage = this.GetRoomImage(drawRoom);
				if(roomImage != null)
				{
					this.Controls.Remove(roomImage);
					roomImage.Dispose();
				}
			}
			
			// A room whose controller name passes DriverIsIntersekt may have its controller and
			// amplifier rebuilt by UpdateRoomController before the image is created.
			if(DriverIsIntersekt(drawRoom)) UpdateRoomController(drawRoom);
			
			// This room creates all the product images before it can calculate the
			//  bottom number of controllers to provides enough scroll space.  
			TRoomImage roomImg = new TRoomImage(drawRoom, m_InstallationDefinition.GetMainRoom().RoomController.ControllerDetails.SupportRoomBox, localRoomCounter);

			Point scrollOffset = new Point(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);
			if (drawRoom.IsMainRoom) 
			{
				roomImg.Location	=  GetRoomPosition(localRoomCounter, scrollOffset);
				roomImg.Zoom = this.Zoom;

				numSources = this.CountSources(drawRoom);
				// Beyond the first two sources, each further pair adds a row of 80 to the room's height.
				if (numSources > 1)
				{
					// Example: 5 sources leave 3 after the first two, giving (3 / 2 + 3 % 2) * 80
					// = (1 + 1) * 80 = 160 and a height of 450 + 160 = 610.
					numSources -= 2;
					intHeight = ((numSources/2) + (numSources%2)) * 80;
				}
				roomImg.Size = new Size(this.m_MainRoomWidth, this.m_MainRoomHeight + intHeight);
				// This spacer marks the area below the main room for AutoScroll, and PerformRezoom
				// moves it on zoom changes. Its position is computed with the local header rather
				// than the main header used there.
				this.m_spacerMainBottom = new System.Windows.Forms.Panel();
				this.m_spacerMainBottom.Size = new System.Drawing.Size(1,1);
				this.m_spacerMainBottom.Location = new System.Drawing.Point(roomImg.Location.X + scrollOffset.X, roomImg.Location.Y + (int)(this.Zoom * (this.m_MainRoomHeight  + this.m_LocalRoomHeader)) + scrollOffset.Y);
				this.m_spacerMainBottom.BackColor = this.BackColor;
				this.m_spacerMainBottom.BorderStyle = System.Windows.Forms.BorderStyle.None;
				Controls.Add(this.m_spacerMainBottom);
			}
			else
			{
				roomImg.Location	=  GetRoomPosition(localRoomCounter, scrollOffset);
				roomImg.Size		=  new Size(this.m_LocalRoomWidth, this.m_LocalRoomHeight);
				roomImg.Zoom = this.Zoom;
			}

			roomImg.FontSize = 10;
			// Handlers are attached to each image because its mouse, drag and product events are
			// not raised on the canvas.
			roomImg.MouseUp					+= new System.Windows.Forms.MouseEventHandler(this.RoomSelect_MouseUp);
			roomImg.DoubleClick				+= new EventHandler(this.RoomEdit_DoubleClick);
			roomImg.DragEnter				+= new System.Windows.Forms.DragEventHandler(this.TRoom_DragEnter);
			roomImg.DragOver				+= new System.Windows.Forms.DragEventHandler(this.TRoom_DragOver);
			roomImg.DragLeave				+= new System.EventHandler(this.TRoom_DragLeave);
			roomImg.DragDrop				+= new System.Windows.Forms.DragEventHandler(this.TRoom_DragDrop);
			roomImg.GiveFeedback			+= new GiveFeedbackEventHandler(this.TRoom_GiveFeedback);
			roomImg.ProductMouseUp			+= new MouseEventHandler(this.ProductSelect_MouseUp);
			roomImg.ProductMouseDown		+= new MouseEventHandler(this.ProductSelect_MouseDown);
			roomImg.ProductMouseMove		+= new MouseEventHandler(this.ProductSelect_MouseMove);
			roomImg.ProductDoubleClick		+= new EventHandler(this.ProductEdit_DoubleClick);

			Controls.Add(roomImg);
			// The local room grid starts above the main room's top edge; local rooms stay in front
			// so their products can be seen and picked.
			if (!drawRoom.IsMainRoom)
				roomImg.BringToFront();
			// The room counts as holding the selection when it is the selected room, or when
			// SelectProduct returns true for the selected RCU's or source's ProductDetails.
			if (drawRoom == SelectedRoom) 
			{
				bReturn = true;
				m_HostRoom = drawRoom;
				roomImg.Selected = true;
			}
			if (SelectedRcu != null) 
			{
				if (roomImg.SelectProduct(SelectedRcu.ProductDetails)) 
				{
					bReturn = true;
					m_HostRoom = drawRoom;
				}
			}
			if(SelectedSource != null)
			{
				if(roomImg.SelectProduct(SelectedSource.ProductDetails))
				{
					bReturn = true;			
					m_HostRoom = drawRoom;
				}
			}
			return bReturn;
		}
		#endregion

		#region private int CountSources(TRoom drawRoom)
		private int CountSources(TRoom drawRoom)
		{
			ArrayList allSources = new ArrayList();
			allSources.AddRange(drawRoom.RoomController.SourceList);
			allSources.AddRange(drawRoom.UnpluggedSourceList);
			// Without a dedicated amplifier the count is plugged plus unplugged sources. With one,
			// the amplifier's sources are added and entries sharing a SourceName are removed, so a
			// controller with A and B and an amplifier with B and C count 3.
			if(drawRoom.RoomController.ControllerDetails.DedicatedAmplifier != null)
			{
				allSources.AddRange(drawRoom.RoomController.ControllerDetails.DedicatedAmplifier.SourceList);
				//remove duplicates
				for (int i = 0; i < allSources.Count; i ++)
				{
					TSourceDevice source = (TSourceDevice) allSources[i];
					string sourceName = source.SourceDetails.SourceName;
					for (int j = 0; j < allSources.Count; j++)
					{
						if (i != j)
						{
							TSourceDevice comparisonSource = (TSourceDevice) allSources[j];
							string comparisonSourceName = comparisonSource.SourceDetails.SourceName;
							if (sourceName == comparisonSourceName)
							{
								allSources.Remove(comparisonSource);
								break;
							}
						}
					}
				}
			}
			return allSources.Count;
		}
		#endregion

		#region private void UpdateRoomController(TRoom room)
		/// <summary>
		/// Rebuilds a room's controller when its product name matches no current Driver product.
		/// The name is split into a controller part and an amplifier part, new controller and
		/// dedicated amplifier are looked up and set, and the sources that were plugged in are
		/// added back on their old ports.
		/// </summary>
		private void UpdateRoomController(TRoom room)
		{
			bool isOldController = false;
			string tempString = room.RoomController.ProductDetails.ProductName; 
			Hashtable tempHash = TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.Driver);
			room.CurrentInstallation = this.m_InstallationDefinition;
			// Any exact match among the Driver products means the controller is current, and
			// nothing below runs.
			foreach(TProductDetails productDetail in tempHash.Values)
			{
				if(productDetail.ProductName == tempString)
				{
					isOldController = true;
				}
			}
			
			if(!isOldController)
			{
				// The first word becomes the controller name, and the trimmed remainder becomes
				// the amplifier name.
				string newDesc1 = tempString.Substring(0,tempString.IndexOf(" "));
				string newDesc2 = tempString.Substring(newDesc1.Length);
				newDesc2 = newDesc2.Trim();

				if(newDesc1 == "INTERSEKT8" || newDesc1 == "INTERSEKT16" || newDesc1 == "INTERSEKT4")
				{
					// For the three listed first words a space is inserted after the ninth
					// character, between the letters and the digits.
					newDesc1 = newDesc1.Insert(9," ");
				}
			
				// A remainder of 8 or 16 is appended to the controller name instead of naming an
				// amplifier. Two listed spellings are mapped to fixed amplifier names, and
				// anything else is upper-cased, before the DedicatedAmp lookup.
				switch (newDesc2){
					case "8":
					case "16":
					{
						newDesc1 = newDesc1 + " " + newDesc2;
						break;
					}
					case "Kairn Phono":
					{
						newDesc2 = "KAIRN Phono";
						break;
					}
					case "KairnLineLevel":
					{
						newDesc2 = "KAIRN Line Level";
						break;
					}
					default:
					{
						newDesc2 = newDesc2.ToUpper();
						break;
					}
				}

				// The blank details act as the "not found" marker. If no Driver product has the
				// built name, ProductName stays as the blank object's value, and a null there
				// leaves the room untouched.
				TProductDetails productDetails = new TProductDetails();
				foreach(TProductDetails productDetail in tempHash.Values)
				{
					if(productDetail.ProductName == newDesc1)
					{
						productDetails = productDetail;
						break;
					}
				}
				if(productDetails.ProductName != null)
				{
					//get sources and remove
					ArrayList sources = new ArrayList();
					// Every plugged source is recorded with its port and unplugged before the
					// controller is replaced.
					foreach(TControllerPort port in room.RoomController.ControllerDetails.ControllerPorts)
					{
						if(port.Source != null)
						{
							MainRoomSources src;
							src.Source = port.Source;
							src.Port = port.PortNumber;
							sources.Add(src);
							room.RoomController.UnplugSource(port.Source);
						}
					}
					//old sources unplugged
					TControllerDetails details = TControllerFactory.Instance.CreateControllerDetails(productDetails);
					TController controller = TControllerFactory.Instance.CreateController(details, productDetails);
					room.SetRoomController(this.m_InstallationDefinition, controller,true);
					room.RoomController.ProductDetails.ProductName = controller.ProductDetails.ProductName;
					tempHash = TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.DedicatedAmp);
					foreach(TProductDetails productDetail in tempHash.Values)
					{
						if(productDetail.ProductName == newDesc2)
						{
							productDetails = productDetail;
							break;
						}
					}

					TRuleResult result = TRuleResult.GetPassRuleResult("IntersektControllerAdvancedProperties");
					//Dedicated Amp added
					details = TControllerFactory.Instance.CreateControllerDetails(productDetails);
					TController amplifier = TControllerFactory.Instance.CreateController(details, productDetails);
					// The amplifier is stored and the sources re-added only when
					// SetDedicatedAmplifier passes. If it fails, the sources recorded above are
					// left unplugged by this method.
					result = room.SetDedicatedAmplifier(amplifier, controller.ControllerDetails, true);
					if(result.Pass)
					{
						room.RoomController.ControllerDetails.DedicatedAmplifier = amplifier;

						//add sources
						foreach(MainRoomSources readList in sources)
						{					
							string flasherIds = string.Empty;
							string irTranslatorIds = string.Empty;
							//if third party and part of a line of equipment (quite possibly an unimportant check)
							if((readList.Source is TThirdPartySourceDevice) && (((TThirdPartySourceDevice)readList.Source).ThirdPartyProductDef != null))
							{
								// Flasher and IR translator ids are read from the third-party
								// source and passed to AddSource. Third-party sources with a
								// product definition go through
								// ValidateProspectiveThirdPartySource, and all others through
								// ValidateProspectiveSource.
								TThirdPartySourceDevice tempSource = (TThirdPartySourceDevice)readList.Source;
								tempSource.FlasherIds = ((TThirdPartySourceDevice)readList.Source).FlasherIds;
								flasherIds = ((TThirdPartySourceDevice)readList.Source).FlasherIds;
								tempSource.IrTranslatorId = ((TThirdPartySourceDevice)readList.Source).IrTranslatorId;
								irTranslatorIds = ((TThirdPartySourceDevice)readList.Source).IrTranslatorId;
								result = TRoomRulesController.Instance.ValidateProspectiveThirdPartySource(room, tempSource, false);
							}
							else
							{
								result = TRoomRulesController.Instance.ValidateProspectiveSource(room, readList.Source);
							}
							if(result.Pass)
							{
								// If adding on the old port throws, the source is unplugged and
								// added with port 0. A message then tells the user the source has
								// been unplugged.
								try
								{
									result = room.AddSource(readList.Source, readList.Source.SourceDetails, readList.Source.ProductDetails, readList.Port, readList.Port, flasherIds, irTranslatorIds);
								}
								catch (Exception)
								{
									room.RoomController.UnplugSource(readList.Source);
									result = room.AddSource(readList.Source, readList.Source.SourceDetails, readList.Source.ProductDetails, 0, 0, flasherIds, irTranslatorIds);
									System.Windows.Forms.MessageBox.Show(room.RoomName + " source " + readList.Source.SourceDetails.SourceName + " has been unplugged by Ixtavo", "Ixtavo Warning");
								}
							}
							// Shows validation and add failures. A failure does not stop the loop,
							// so the remaining sources are still tried.
							if(result.Fail)
							{
								TRuleResultForm.Display(this, "Cannot Modify Source in Room", result);
							}
						}//end of added sources
					}
					//end of redoing controller
				}
			}
		}
		#endregion

		#region private bool DriverIsIntersekt(TRoom room)
		/// <summary>
		/// Case-insensitive test of the first nine characters. The length must exceed nine, so a
		/// name that is only the prefix does not count.
		/// </summary>
		private bool DriverIsIntersekt(TRoom room)
		{
			bool bReturn = false;
			string tempString = room.RoomController.ProductDetails.ProductName;
			if (tempString.Length > 9 && tempString.Substring(0,9).ToUpper() == "INTERSEKT")
			{
				bReturn = true;
			}
			return bReturn;
		}
		#endregion

		#region  private void DrawLines(Graphics device)
		private void  DrawLines(Graphics device)
		{
		}
		#endregion

		#region private void RoomSelect_MouseUp(object sender, MouseEventArgs e)
		/// <summary>
		/// Handles a click on a room image, or on a product inside it, that was not the end of a
		/// drag. It selects the room and shows the context menu on a right click.
		/// </summary>
		private void RoomSelect_MouseUp(object sender, MouseEventArgs e)
		{
			TRoom room = null;
			Control senderControl = (Control)sender;
			Point eventPoint = new Point(e.X, e.Y);
			
			m_Timer.Stop();

			// No line in this class sets m_Timer.Interval, so it holds the Windows Forms default
			// of 100 ms. This test therefore depends only on m_InternalDrag.
			if ((m_Timer.Interval < 200) && (!m_InternalDrag))
			{
				// A mouse-up from a product image is mapped to its room image two parents up.
				if(senderControl.GetType() == typeof(TProductImage))
				{
					senderControl = (Control)senderControl.Parent.Parent;
				}
				room = ((TRoomImage)senderControl).Room;
				// Focusing the canvas lets DrawArea_KeyUp receive the Delete key.
				Select();
				DeselectAllObjects();
				((TRoomImage)senderControl).Selected = true;
				// DeselectAllObjects has just cleared m_HostRoom, so the host room is set again
				// after the selection.
				SelectedRoom = room;
				m_HostRoom = SelectedRoom;
				if(e.Button == MouseButtons.Right)
				{
					RefreshContextMenu();
					m_drawContextMenu.Show((Control)sender, eventPoint);
				}
			}
		}
		#endregion

		#region private void DeselectAllObjects()
		/// <summary>
		/// Clears the visual selection on every room image and its products, and clears m_HostRoom.
		/// The selection properties are left for the caller to change.
		/// </summary>
		private void DeselectAllObjects()
		{
			foreach(Control control in Controls)
			{
				if(control.GetType() == typeof(TRoomImage))
				{
					TRoomImage tempRoom = (TRoomImage)control;
					tempRoom.Selected = false;
					tempRoom.DeselectAll();
				}
			}
			m_HostRoom = null;
		}
		#endregion

		#region private void RefreshContextMenu()
		/// <summary>
		/// Enables the upload items from the host room's flags. With no host room all four stay
		/// disabled.
		/// </summary>
		private void RefreshContextMenu()
		{
			// Driver/Receiver and Room are enabled when the room controller needs an upload. Room
			// is also enabled when any RCU needs one, RCU when the selected RCU needs one, and the
			// third-party item together with Room when the room has a third-party source.
			EnableMenuItem(mnuUploadDriverReceiver, (false));
			EnableMenuItem(mnuUploadRCU, (false));
			EnableMenuItem(mnuUploadRoom, (false));
			EnableMenuItem(mnuUploadNonPeldevio, (false));

			if (m_HostRoom == null)
			{
				// The label follows the host room's type: main rooms upload a driver, and local
				// rooms a receiver.
				this.mnuUploadDriverReceiver.Text = "Upload Driver/Receiver";
			}
			else
			{
				if(m_HostRoom.IsMainRoom)
				{
					this.mnuUploadDriverReceiver.Text = "Upload Driver";
				}
				else
				{
					this.mnuUploadDriverReceiver.Text = "Upload Receiver";
				}
				if(m_HostRoom.RoomController.NeedsUpload)
				{
					EnableMenuItem(mnuUploadDriverReceiver, (true));
					EnableMenuItem(mnuUploadRoom, (true));
				}
			
				if (((ICollection)m_HostRoom.RcuList).Count != 0)
				{
					foreach(TRoomControlUnit rcu in m_HostRoom.RcuList)
					{
						if(rcu.RcuDetails.NeedsUpload)
						{
							EnableMenuItem(mnuUploadRoom, (true));
							break;
						}
					}
				}
				
				if (m_SelectedRcu != null)
				{
					if(m_SelectedRcu.RcuDetails.NeedsUpload)
					{
						EnableMenuItem(mnuUploadRCU, (true));
					}
				}	
				if (m_HostRoom.HasThirdPartySource)
				{
					EnableMenuItem(mnuUploadNonPeldevio, (true));
					EnableMenuItem(mnuUploadRoom, (true));
				}
			}
		}
		#endregion

		#region public void TDrawArea_DragDrop(object sender, DragEventArgs e)
		/// <summary>
		/// Drops from outside are accepted only with the Copy effect, only for Room products, and
		/// only while there is no main room yet or the main controller has a free room socket.
		/// </summary>
		public void TDrawArea_DragDrop(object sender, DragEventArgs e)
		{
			//accepts a TProductDetails object from the main form
			//	if this TProductDetails is a Room and the main room has a free room socket
			//	the room is added after validation

			this.m_MouseDown = false;	
			// Drag state is reset before anything else, so any form opened by the drop starts with
			// no drag in progress.
			this.m_ExternalDrag = false;
			this.m_InternalDrag = false;
			// Processes queued window messages before the cursor is reset and any modal form
			// opens.
			Application.DoEvents();
			this.Cursor = Cursors.Default;

			if (e.Effect == DragDropEffects.Copy) 
			{
				TProductDetails productDefinition = 
					(TProductDetails)e.Data.GetData(typeof(TProductDetails));

				if (productDefinition != null)
				{
					if(productDefinition.ItemType == TProductDetails.ItemTypes.Room && (this.m_InstallationDefinition.GetMainRoom() == null ||
						this.m_InstallationDefinition.GetMainRoom().RoomController.ControllerDetails.AvailableRoomSockets.Count > 0))
						this.AddRoomWithValidation(TRoomLibrary.Instance.GetRoom(productDefinition));						
				}
			}
		}
		#endregion

		#region TDrawArea_GiveFeedback
		public void TDrawArea_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			// Default drag cursors are switched off so that the cursor chosen in the DragEnter
			// handlers stays during the drag.
			e.UseDefaultCursors = false;
		}
		#endregion

		#region private void AddRoomWithValidation(TRoom room)
		/// <summary>
		/// Takes a new or pasted room through configuration dialogs: each plugged source, each
		/// unplugged third-party source, each RCU, then TRoomCreationForm. A Cancel or a failed
		/// check stops the remaining plugged-source and RCU dialogs and the final form.
		/// </summary>
		private void AddRoomWithValidation(TRoom room)
		{
			bool bValid = true;
			bool bCont = true;
			bool mainRoomValid = true;

			// An installation has only one main room, and local rooms can be added only once a
			// main room exists. Breaking either rule shows an error and skips all the dialogs.
			if (room.IsMainRoom && this.m_InstallationDefinition.GetMainRoom() != null)
			{
				MessageBox.Show(this, "A main room already exists in this installation.", "Main Room Exists", MessageBoxButtons.OK, MessageBoxIcon.Error);
				mainRoomValid = false;
			}
			else if (!room.IsMainRoom && this.m_InstallationDefinition.GetMainRoom() == null)
			{
				MessageBox.Show(this, "A main room must exist in the installation first.", "No Main Room Exists", MessageBoxButtons.OK, MessageBoxIcon.Error);
				mainRoomValid = false;
			}
			
			if (mainRoomValid)
			{
				// each OK takes its source out and plugs it in again at the end of the list
				ArrayList sources = new ArrayList((ICollection)room.RoomController.SourceList);
				for (int sourcesIndex = 0; sourcesIndex < sources.Count; sourcesIndex++) 
				{
					if (bValid) 
					{
						TSourceDevice sourceDevice = ((TSourceDevice)sources[sourcesIndex]);
						// A first-party source always gets the configuration dialog.
						if (sourceDevice.SourceDetails.PeldevioSource)
						{
							TSourceConfigurationForm sourceForm = new TSourceConfigurationForm(room, sourceDevice, this.m_InstallationDefinition, false, this.Mode);
					
							if (sourceForm.ShowDialog() == DialogResult.OK)
							{
								m_InstallationDefinition.ModifiedSubObject = room;
								m_InstallationDefinition.State = TDocumentState.Changed;
								bCont = true;
							}
							else
							{
								bCont = false;
							}
						}
						else //if 3rdpartysource
						{
							// A third-party source can be configured when its
							// ThirdPartyProductDefinition is null while Mode is true, or non-null
							// while Mode is false. Otherwise the user can delete it and continue,
							// or cancel the whole add.
							if (((sourceDevice.SourceDetails.ThirdPartyProductDefinition == null) && (this.Mode == true)) || ((sourceDevice.SourceDetails.ThirdPartyProductDefinition != null) && (this.Mode == false)))
							{
								TSourceConfigurationForm sourceForm = new TSourceConfigurationForm(room, sourceDevice, this.m_InstallationDefinition, false, this.Mode);
						
								if (sourceForm.ShowDialog() == DialogResult.OK)
								{
									m_InstallationDefinition.ModifiedSubObject = room;
									m_InstallationDefinition.State = TDocumentState.Changed;
									bCont = true;
								}
								else
								{
									bCont = false;
								}
							}
							else
							{
								if (MessageBox.Show(this, "An invalid source has been detected in the room.  Click OK to delete the source and continue or Cancel to abort the paste operation", "Error", MessageBoxButtons.OKCancel) == DialogResult.OK)
								{
									// The source is deleted from the room, but the copied list is
									// unchanged, so the index keeps walking the original entries.
									room.DeleteSource(sourceDevice);
									bCont = true;
								}
								else
								{
									bCont = false;
								}
							}
						}
						bValid = bValid && bCont;
					}
				}

				//iterate through unplugged sources
				for (int sourcesIndex = 0; sourcesIndex < ((ICollection)room.UnpluggedSourceList).Count; sourcesIndex++) 
				{
					// Count is read again on each pass, and only third-party entries get a dialog.
					TThirdPartySourceDevice possSource = room.UnpluggedSourceList[sourcesIndex] as TThirdPartySourceDevice;
					if (possSource != null)
					{
						TSourceConfigurationForm sourceForm = new TSourceConfigurationForm(room,possSource, this.m_InstallationDefinition, false, this.Mode);
					
						if (sourceForm.ShowDialog() == DialogResult.OK)
						{
							m_InstallationDefinition.ModifiedSubObject = room;
							m_InstallationDefinition.State = TDocumentState.Changed;
							bCont = true;
						}
						else
						{
							bCont = false;
						}
					
						bValid = bValid && bCont;
					}
				}

				// The RCU count is taken once at the start of the loop.
				for (int rcuIndex = 0, rcuListCount = ((ICollection)room.RcuList).Count; rcuIndex < rcuListCount; rcuIndex++) 
				{
					if (bValid) 
					{
						TRoomControlUnit rcu = room.RcuList[rcuIndex];
						// An RCU dialog opens only if the room can still take an RCU in the zone
						// or the subzone. Otherwise the add stops.
						if (TRoomRulesController.Instance.RcuValidForZone(room).Fail == false ||
							TRoomRulesController.Instance.RcuValidForSubzone(room).Fail == false) 
						{
							TRcuConfigurationForm form  = 
								new TRcuConfigurationForm(room, rcu, true, m_InstallationDefinition);
							if (form.ShowDialog() == DialogResult.OK) 
							{
								m_InstallationDefinition.ModifiedSubObject = room;
								m_InstallationDefinition.State = TDocumentState.Changed;
								bCont = true;
							}
							else 
							{
								bCont = false;
							}
						}
						else 
						{
							bCont = false;
						}
						bValid = bValid && bCont;
					}
				}
				
				if (bValid) 
				{
					// The true argument is passed to TRoomCreationForm only here. Only OK marks
					// the document changed.
					TRoomCreationForm roomForm = new TRoomCreationForm(this.m_InstallationDefinition, room, true, this.Mode);
				
					if (roomForm.ShowDialog() == DialogResult.OK)
					{
						m_InstallationDefinition.State = TDocumentState.Changed;
					}
				}
			}
		}
		#endregion

		#region TDrawArea_DragEnter
		/// <summary>
		/// Accepts a Room product from outside when the main controller has at least as many room
		/// sockets as there are rooms, or when there are no rooms and the product is a main room.
		/// Example: 4 sockets and 3 rooms accept, while 4 sockets and 5 rooms refuse.
		/// </summary>
		public void TDrawArea_DragEnter(object sender, DragEventArgs e)
		{
			//only drag room
			int roomCount = 0;
			bool isMainRoom = false;

			TProductDetails productDef = (TProductDetails)e.Data.GetData(typeof(TProductDetails));
			if (this.m_InstallationDefinition.RoomList.Count > 0)
			{
				roomCount = this.m_InstallationDefinition.GetMainRoom().RoomController.ControllerDetails.RoomSocketsList.Count;
			}
			else if(productDef.ItemType == TProductDetails.ItemTypes.Room)
			{
				isMainRoom = TRoomLibrary.Instance.GetRoom(productDef).IsMainRoom;
			}
			
			// Passing this check only sets the cursor and effect. The drop itself also requires a
			// free socket in AvailableRoomSockets.
			if(roomCount >= this.m_InstallationDefinition.RoomList.Count || isMainRoom)
			{
				if(e.AllowedEffect == DragDropEffects.Copy && productDef.ItemType == TProductDetails.ItemTypes.Room)
				{
					if(Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						// On NT platforms the cursor is loaded from an embedded DragCursor.cur
						// resource in this type's namespace; elsewhere the hand cursor is used.
						System.IO.Stream cursorStream = this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".DragCursor.cur");
						this.Cursor = new Cursor(cursorStream);
					}
					else
					{
						this.Cursor = Cursors.Hand;
					}
					e.Effect = DragDropEffects.Copy;
					
					m_ExternalDrag = true;
				}
				else
				{
					this.Cursor = Cursors.No;
					e.Effect = DragDropEffects.None; 
				}
			}
			else
			{
				this.Cursor = Cursors.No;
				e.Effect = DragDropEffects.None;
			}
		}
		#endregion

		#region TDrawArea_DragOver
		public void TDrawArea_DragOver(object sender, DragEventArgs e)
		{
			// Keeps Copy only while DragEnter has set m_ExternalDrag and the product is a Room.
			TProductDetails productDef = (TProductDetails)e.Data.GetData(typeof(TProductDetails));
			//only drag room
			if(m_ExternalDrag && productDef.ItemType == TProductDetails.ItemTypes.Room)
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}
		#endregion

		#region TDrawArea_DragLeave
		public void TDrawArea_DragLeave(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}
		#endregion

		#region private void DeselectAll_Click(object sender, EventArgs e)
		/// <summary>
		/// A click on the background clears both the visual selection and the selection properties,
		/// and each setter raises its changed event with null.
		/// </summary>
		private void DeselectAll_Click(object sender, EventArgs e)
		{
			this.DeselectAllObjects();
			this.SelectedRoom = null;
			this.SelectedRcu = null;
			this.SelectedSource = null;
		}
		#endregion

		#region public void ProductSelect_MouseDown(object sender, MouseEventArgs e)
		/// <summary>
		/// Every mouse-down clears all selections and then selects the product under the cursor; like a
		/// click on the background, it leaves the keyboard in the draw area for Del.
		/// m_MouseDown and m_InternalDrag are reset here for ProductSelect_MouseMove to use.
		/// </summary>
		public void ProductSelect_MouseDown(object sender, MouseEventArgs e)
		{
			// Only the left and right buttons select or start the timer.
			if(e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
			{
				m_Timer.Start();
				m_InternalDrag = false;
				m_MouseDown = true;
				Select();

				DeselectAllObjects();
				if(sender.GetType() == typeof(TProductImage))
				{
					TProductImage productImage = (TProductImage)sender;
					// RCUs and sources are selected through their setters, which clear the other
					// selections. The host room is set afterwards because DeselectAllObjects
					// cleared it. Any other product type clears every selection.
					switch(productImage.ProductDetails.ItemType)
					{
						case TProductDetails.ItemTypes.RCU:
							productImage.Selected = true;

							SelectedRcu = productImage.RCU;
							m_HostRoom = productImage.Room;
							break;
						case TProductDetails.ItemTypes.Source:
							this.SelectedSource = productImage.Source;							
							m_HostRoom = productImage.Room;
							productImage.Selected = true;
							break;
						default:
							this.SelectedRoom = null;
							SelectedRcu = null;
							SelectedSource = null;
							break;
					}
				}
				else
				{
					SelectedRoom = null;
					SelectedRcu = null;
					SelectedSource = null;
				}
			}
		}
		#endregion

		#region public void ProductSelect_MouseUp(object sender, MouseEventArgs e)
		/// <summary>
		/// Shows the menu for a right click that did not end a drag, and only when an RCU or source
		/// is selected. Right clicks on a room body go through RoomSelect_MouseUp instead.
		/// </summary>
		public void ProductSelect_MouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
			{
				this.m_MouseDown = false;
				this.m_Timer.Stop();
				if ((m_Timer.Interval < 200) && (!m_InternalDrag))
				{
					if(e.Button == MouseButtons.Right)
					{
						if(SelectedRcu != null || SelectedSource != null)
						{
							if (!m_InternalDrag) 
							{
									RefreshContextMenu();
								m_drawContextMenu.Show((Control)sender,new Point(e.X, e.Y));
							}
						}
					}
				}
			}
		}
		#endregion

		#region private void EnableMenuItem(MenuItem menu, bool enabled)
		/// <summary>
		/// Changes Enabled and raises MenuItemEnableChanged only when the value differs, so
		/// repeated calls with the same state raise nothing.
		/// </summary>
		private void EnableMenuItem(MenuItem menu, bool enabled)
		{
			if (menu.Enabled != enabled)
			{
				menu.Enabled = enabled;
				if(MenuItemEnableChanged != null)
				{
					this.MenuItemEnableChanged(this, menu.Text, enabled);
				}
			}
		}
		#endregion

		#region private void ProcessCutCopyPasteMenuItems()
		/// <summary>
		/// Sets the edit and clipboard items from the selection and the clipboard contents. A
		/// selected room can take a pasted RCU or source; with nothing selected a room can be
		/// pasted when the main controller has a free socket; a selected RCU or source never allows
		/// paste.
		/// </summary>
		private void ProcessCutCopyPasteMenuItems()
		{
			object clipboard;

			if(SelectedObject is TRoom)
			{
				EnableMenuItem(mnuCopy, true);
				EnableMenuItem(mnuEdit, true);
				EnableMenuItem(mnuAddToLib, true);
				EnableMenuItem(mnuLockToMagnifier, true);
				
				// The main room cannot be deleted, cut or copied, so the Copy item enabled above
				// is turned off again here.
				if(SelectedRoom == m_InstallationDefinition.GetMainRoom())
				{
					//Can't copy or Delete the main Room
					EnableMenuItem(mnuDelete, false);
					EnableMenuItem(mnuCut, false);
					EnableMenuItem(mnuCopy, false);
				}
				else
				{
					//Can copy and Delete the Local Room
					EnableMenuItem(mnuDelete, true);
					EnableMenuItem(mnuCut, true);
				}

				// The clipboard is read each time the selection changes, accepting only RCUs and
				// the two source types.
				clipboard = TDocumentBaseXmlManager.DeserializeFromClipboard(new Type[]{typeof(TRoomControlUnit), typeof(TPeldevioSourceDevice), typeof(TThirdPartySourceDevice)});

				if(clipboard != null) 
				{
					EnableMenuItem(mnuPaste, true);
                    
					if(clipboard is TRoomControlUnit)
					{
						mnuPaste.Text = "Paste RCU";
					}
					else if(clipboard is TPeldevioSourceDevice)
					{
						mnuPaste.Text = "Paste Source:- " + ((TSourceDevice)clipboard).SourceDetails.SourceName + " [" + ((TSourceDevice)clipboard).SourceDetails.SourceModel + "]";
					}
					else if(clipboard is TThirdPartySourceDevice)
					{
						// Uses the same Mode rule for third-party sources as
						// AddRoomWithValidation, so a source that this mode cannot configure is
						// not offered for paste.
						if (((((TSourceDevice)clipboard).SourceDetails.ThirdPartyProductDefinition == null) && (this.Mode == true)) || ((((TSourceDevice)clipboard).SourceDetails.ThirdPartyProductDefinition != null) && (this.Mode == false)))
						{
							mnuPaste.Text = "Paste Source:- " + ((TSourceDevice)clipboard).SourceDetails.SourceName + " [" + ((TSourceDevice)clipboard).SourceDetails.SourceModel + "]";
							EnableMenuItem(mnuPaste, true);
						}
						else
						{
							EnableMenuItem(mnuPaste, false);
						}
					}
				}
				else
				{
					mnuPaste.Text = "Paste";
					EnableMenuItem(mnuPaste, false);
				}
			}
			else if(SelectedObject is TSourceDevice || SelectedObject is TRoomControlUnit)
			{
				EnableMenuItem(mnuCut, true);
				EnableMenuItem(mnuCopy, true);
				EnableMenuItem(mnuPaste, false);
				EnableMenuItem(mnuEdit, true);
				EnableMenuItem(mnuAddToLib, false);
				EnableMenuItem(mnuLockToMagnifier, true);
				if(SelectedSource != null)
				{
					// Embedded sources cannot be deleted, copied or cut, while an RCU can always
					// be deleted.
					EnableMenuItem(mnuDelete, !(SelectedSource.SourceDetails.IsEmbedded));
					EnableMenuItem(mnuCopy, !(SelectedSource.SourceDetails.IsEmbedded));
					EnableMenuItem(mnuCut, !(SelectedSource.SourceDetails.IsEmbedded));
				}
				else
				{
					EnableMenuItem(mnuDelete, true);
				}						
			}
			else if(SelectedObject == null)
			{
				EnableMenuItem(mnuCut, false);
				EnableMenuItem(mnuCopy, false);
				EnableMenuItem(mnuPaste, false);
				EnableMenuItem(mnuEdit, false);
				EnableMenuItem(mnuAddToLib, false);
				EnableMenuItem(mnuLockToMagnifier, false);
				EnableMenuItem(mnuDelete, false);

				// With nothing selected, only a room on the clipboard counts. Its name goes into
				// the Paste label even when no socket is free.
				clipboard = TDocumentBaseXmlManager.DeserializeFromClipboard(new Type[]{typeof(TRoom)});
                if(clipboard != null) 
				{
					mnuPaste.Text = "Paste Room:- " + ((TRoom)clipboard).RoomName;
					if(this.m_InstallationDefinition.GetMainRoom().RoomController.ControllerDetails.AvailableRoomSockets.Count > 0)
					{
						EnableMenuItem(mnuPaste, true);
					}
					else
					{
						EnableMenuItem(mnuPaste, false);
					}
				}
				else
				{
					mnuPaste.Text = "Paste";
					EnableMenuItem(mnuPaste, false);
				}
			}
		}
		#endregion

		#region private void RoomEdit_DoubleClick(object sender, EventArgs e)
		private void RoomEdit_DoubleClick(object sender, EventArgs e)
		{
			Control senderControl = (Control)sender;
			if(senderControl.GetType() == typeof(TProductImage))
			{
				senderControl = (Control)senderControl.Parent.Parent;
			}
			TRoom drawRoom = ((TRoomImage)senderControl).Room;
			
			TRoomCreationForm roomCreationForm = new TRoomCreationForm(this.m_InstallationDefinition, drawRoom, false, this.Mode);
			
			if(roomCreationForm.ShowDialog() == DialogResult.OK)
			{
				// For the main room the modified sub-object is set to null rather than the room. A
				// change reported without a TRoom makes OnViewChanged rebuild every room.
				if(drawRoom.IsMainRoom)
				{
					drawRoom = null;
				}
				m_InstallationDefinition.ModifiedSubObject = drawRoom;
				m_InstallationDefinition.State = TDocumentState.Changed;
			}
		}
		#endregion

		#region  private void ProductEdit_DoubleClick(object sender, EventArgs e)
		/// <summary>
		/// A double click on a product behaves exactly like the Edit menu item.
		/// </summary>
		private void ProductEdit_DoubleClick(object sender, EventArgs e)
		{
			mnuEdit_Click(sender, e);
		}
		#endregion

		#region private void mnuEdit_Click(object sender, EventArgs e)
		/// <summary>
		/// Edit, Delete, Add To Library and Lock are not carried out in this class. Each builds a
		/// TDrawAreaRightBtnRoomEventArgs with the selection and an action string for
		/// RoomRightClickEvent, and nothing happens when no listener is attached.
		/// </summary>
		private void mnuEdit_Click(object sender, EventArgs e)
		{
			TDrawAreaRightBtnRoomEventArgs args = new TDrawAreaRightBtnRoomEventArgs(SelectedSource, SelectedRcu, SelectedRoom, "Edit");

			if(this.RoomRightClickEvent != null)
			{
				this.RoomRightClickEvent(this, args);
			}
		}
		#endregion

		#region private void mnuCut_Click(object sender, EventArgs e)
		/// <summary>
		/// Cut copies the selection to the clipboard and then sends the same Delete request as the
		/// menu item, so the delete depends on a RoomRightClickEvent listener.
		/// </summary>
		private void mnuCut_Click(object sender, EventArgs e)
		{
			if(SelectedObject != null)
			{
				TDocumentBaseXmlManager.SerializeToClipboard(SelectedObject);
				DeleteSelected();
			}
		}
		#endregion

		#region private void mnuCopy_Click(object sender, EventArgs e)
		private void mnuCopy_Click(object sender, EventArgs e)
		{
			if(SelectedObject != null)
			{
				TDocumentBaseXmlManager.SerializeToClipboard(SelectedObject);
			}
		}
		#endregion

		#region private void mnuPaste_Click(object sender, EventArgs e)
		private void mnuPaste_Click(object sender, EventArgs e)
		{
			object cutItem = 
				TDocumentBaseXmlManager.DeserializeFromClipboard(
					new Type[]{
								typeof(TRoom), 
								typeof(TRoomControlUnit), 
								typeof(TPeldevioSourceDevice),
								typeof(TThirdPartySourceDevice)
					});
            // All four clipboard types are accepted here; the branches below decide which one
            // applies.
            if(cutItem == null) return;
            
			if(SelectedObject is TRoom)
			{
				if(cutItem is TSourceDevice)
				{
					TSourceDevice sourceDevice = (TSourceDevice)cutItem;
					TSourceConfigurationForm cutForm = new TSourceConfigurationForm(SelectedRoom, sourceDevice, this.m_InstallationDefinition, false, this.Mode);
					
					if(cutForm.ShowDialog() == DialogResult.OK)
					{
						m_InstallationDefinition.ModifiedSubObject = SelectedRoom;
						m_InstallationDefinition.State = TDocumentState.Changed;
					}
				}
				else if(cutItem is TRoomControlUnit)
				{
					TRoomControlUnit cutRcu = (TRoomControlUnit)cutItem;
					TRcuConfigurationForm cutForm = new TRcuConfigurationForm(SelectedRoom, cutRcu.RcuDetails,cutRcu.ProductDetails, this.m_InstallationDefinition);
					if(cutForm.ShowDialog() == DialogResult.OK)
					{
						m_InstallationDefinition.ModifiedSubObject = SelectedRoom;
						m_InstallationDefinition.State = TDocumentState.Changed;						
					}
				}
			}
			else
			{
				if(SelectedObject == null && cutItem is TRoom)
				{
					TRoom cutRoom = (TRoom)cutItem;
					// A pasted room has its name cleared before the validation dialogs run. With
					// an RCU or source selected, nothing is pasted.
					cutRoom.RoomName = string.Empty;
					AddRoomWithValidation(cutRoom);
				}
			}
		}
		#endregion

		#region private void mnuDelete_Click(object sender, EventArgs e)
		private void mnuDelete_Click(object sender, EventArgs e)
		{
			DeleteSelected();
		}
		#endregion

		#region private void mnuAddToLib_Click(object sender, EventArgs e)
		private void mnuAddToLib_Click(object sender, EventArgs e)
		{
			TDrawAreaRightBtnRoomEventArgs args = new TDrawAreaRightBtnRoomEventArgs(null, null, SelectedRoom, "AddToLib");
			
			if(this.RoomRightClickEvent != null)
			{
				this.RoomRightClickEvent(this, args);
			}
		}
		#endregion

		#region private void mnuLockToMagnifier_Click(object sender, EventArgs e)
		private void mnuLockToMagnifier_Click(object sender, EventArgs e)
		{
			TDrawAreaRightBtnRoomEventArgs args = new TDrawAreaRightBtnRoomEventArgs(null, null, SelectedRoom, "Lock to Magnifier");
			
			if(this.RoomRightClickEvent != null)
			{
				this.RoomRightClickEvent(this, args);
			}
		}
		#endregion

        #region public void ProductSelect_MouseMove(object sender, MouseEventArgs e)
		/// <summary>
		/// Starts an internal drag when the left button is held after a product mouse-down. An RCU
		/// drags its RcuDetails and a non-embedded source its ProductDetails, both with Move.
		/// </summary>
		public void ProductSelect_MouseMove(object sender, MouseEventArgs e)
		{
			m_Timer.Stop();
			// Interval keeps the 100 ms default, so the first two tests depend only on
			// m_InternalDrag.
			if ((m_Timer.Interval >= 100) && (!m_InternalDrag) && (e.Button == MouseButtons.Left) && (m_MouseDown))
			{	
				TProductImage productImage = (TProductImage)sender;
				switch(productImage.ProductDetails.ItemType)
				{
					case TProductDetails.ItemTypes.RCU:
						SelectedRcu = productImage.RCU;
						if(SelectedRcu == null) break;
						m_InternalDrag = true;
						// DoDragDrop blocks until the drop or cancel, and m_InternalDrag stays
						// true until a DragDrop handler resets it.
						DoDragDrop(SelectedRcu.RcuDetails,DragDropEffects.Move); 
						break;
					case TProductDetails.ItemTypes.Source:
						this.SelectedSource = productImage.Source;
						if(SelectedSource == null) break;
						if(!this.SelectedSource.SourceDetails.IsEmbedded)
						{
							m_InternalDrag = true;
							DoDragDrop(this.SelectedSource.ProductDetails,DragDropEffects.Move);
						}
						else
						{
							MessageBox.Show("You cannot Drag this source - it is part of the room controller","Error");
						}
						break;
					default:
						this.SelectedRoom = null;
						SelectedRcu = null;
						SelectedSource = null;
						break;
				}
			}
		}
		#endregion

		#region private void DrawArea_KeyUp(object sender, KeyEventArgs e)
		/// <summary>
		/// Delete on key release sends the same request as the Delete menu item.
		/// </summary>
		private void DrawArea_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyValue == (int)Keys.Delete)
			{
				e.Handled = true;
				DeleteSelected();
			}	
		}
		#endregion

		#region private void DrawArea_MouseHover(object sender, EventArgs e)
		/// <summary>
		/// Hovering over the background takes focus so that the Delete key works without a click
		/// first.
		/// </summary>
		private void DrawArea_MouseHover(object sender, EventArgs e)
		{
			this.Focus();
		}
		#endregion

		#region private void DeleteSelected()
		/// <summary>
		/// Nothing is raised when SelectedRoom equals the main room, including when both are null.
		/// A selected RCU or source leaves SelectedRoom null, so it goes through.
		/// </summary>
		private void DeleteSelected()
		{
			if(m_InstallationDefinition.GetMainRoom() != SelectedRoom)
			{
				TDrawAreaRightBtnRoomEventArgs args = new TDrawAreaRightBtnRoomEventArgs(SelectedSource, SelectedRcu, SelectedRoom, "Delete");

				if(this.RoomRightClickEvent != null)
				{
					this.RoomRightClickEvent(this, args);
				}
			}
		}
		#endregion

		#region public void TRoom_DragEnter(object sender, DragEventArgs e)
		/// <summary>
		/// A drag whose only allowed effect is Copy counts as coming from outside: any product gets
		/// Copy, a Source gets the drag cursor, and an RCU is checked with DragRcu. Other drags
		/// offer Move while m_InternalDrag is set, and a dragged TRcuDetails gets the same DragRcu
		/// check.
		/// </summary>
		public void TRoom_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			this.Cursor = Cursors.No;
			if (e.AllowedEffect == DragDropEffects.Copy) 
			{
				TProductDetails productDef = (TProductDetails)e.Data.GetData(typeof(TProductDetails));						
				if (productDef != null) 
				{
					e.Effect = DragDropEffects.Copy;
					m_ExternalDrag = true;
					if (productDef.ItemType == TProductDetails.ItemTypes.Source)
					{
						SetDragCursor();
					}
					if(productDef.ItemType == TProductDetails.ItemTypes.RCU)
					{
						TRoom dropRoom = ((TRoomImage)sender).Room;
						// New details are built from the product so that DragRcu can compare its
						// ProductName.
						TRcuDetails rcuDetails = TRcuFactory.Instance.CreateRcuDetails(productDef);
						if(!this.DragRcu(rcuDetails,dropRoom))
						{
							e.Effect = DragDropEffects.None;
							this.Cursor = Cursors.No;
						}

					}
				}			
			}
			else
			{
				if (m_InternalDrag)
				{
					SetDragCursor();
					e.Effect = DragDropEffects.Move;
				}

				//get product type
				TProductDetails productDef = (TProductDetails)e.Data.GetData(typeof(TProductDetails));
				
				//drag rcu
				if (productDef == null)
				{
					TRcuDetails rcuDetails = ((TRcuDetails)e.Data.GetData(typeof(TRcuDetails)));
					if (rcuDetails != null)
					{
						TRoom dropRoom = ((TRoomImage)sender).Room;
						if(!this.DragRcu(rcuDetails,dropRoom))
						{
							e.Effect = DragDropEffects.None;
							this.Cursor = Cursors.No;
						}
					}
				}
			}
		}
		#endregion

		#region private bool DragRcu(TRcuDetails details, TRoom dropRoom)
		/// <summary>
		/// Returns whether an RCU of this kind may be dropped into the room, and sets the drag
		/// cursor when it may. Nothing is allowed when the controller supports a dedicated
		/// amplifier but has none.
		/// </summary>
		private bool DragRcu(TRcuDetails details, TRoom dropRoom)
		{
			bool bContinue = false;

			//item room controllers
			TControllerDetails controllerDetails = dropRoom.RoomController.ControllerDetails;
			TController controller = controllerDetails.DedicatedAmplifier;

			TRcuDetails lastZoneRcu = this.GetLastRcuInZone(dropRoom);
			TRcuDetails lastSubzoneRcu = this.GetLastRcuInSubzone(dropRoom);

			// The repeated test below allows the drop when the target area has no RCU, when its
			// last RCU is m_Standard or m_Vekto, or when the new RCU is not m_Standard.
			if (!controllerDetails.SupportsDedicatedAmplifier || controller != null) 
			{
				// if this is a rcu we dragged into the room which contains at least one rcu, check to see that display type is supported
				if (dropRoom.RoomController.ControllerDetails.SupportsSubzone) 
				{
					if (details.ProductName == this.m_Vekto) 
					{
						//false if Vekto exists in zone and subzone
						bContinue = VektoIsValid(dropRoom);
					}
					else if (Basik3IRInZone(dropRoom) || Basik3IRInSubzone(dropRoom))
					{
						// When only one area holds an m_Basik3IR RCU, the drop is judged against
						// the other area's last RCU. If both areas hold one, nothing is allowed.
						if(Basik3IRInZone(dropRoom) && !Basik3IRInSubzone(dropRoom))
						{
							if(lastSubzoneRcu == null)
								bContinue = true;
							else if(lastSubzoneRcu.ProductName == this.m_Standard || lastSubzoneRcu.ProductName == this.m_Vekto)
								bContinue = true;
							else if(details.ProductName != this.m_Standard)
								bContinue = true;
						}
						else if(!Basik3IRInZone(dropRoom) && Basik3IRInSubzone(dropRoom))
						{
							// When the m_Basik3IR RCU is in the subzone, a room with RS232Control
							// refuses the drop into the zone.
							if (dropRoom.RS232Control)
								bContinue = false;
							else if(lastZoneRcu == null)
								bContinue = true;
							else if(lastZoneRcu.ProductName == this.m_Standard || lastZoneRcu.ProductName == this.m_Vekto)
								bContinue = true;
							else if(details.ProductName != this.m_Standard)
								bContinue = true;
						}
					} 
					else if (TRoomRulesController.Instance.RcuValidForZone(dropRoom).Fail == false) 
					{
						if(lastZoneRcu == null)
							bContinue = true;
						else if(lastZoneRcu.ProductName == this.m_Standard || lastZoneRcu.ProductName == this.m_Vekto)
							bContinue = true;
						else if(details.ProductName != this.m_Standard)
							bContinue = true;
					} 
					else if (TRoomRulesController.Instance.RcuValidForSubzone(dropRoom).Fail == false) 
					{
						if(lastSubzoneRcu == null)
							bContinue = true;
						else if(lastSubzoneRcu.ProductName == this.m_Standard || lastSubzoneRcu.ProductName == this.m_Vekto)
							bContinue = true;
						else if(details.ProductName != this.m_Standard)
							bContinue = true;
					}
				}
				else 
				{
					// Without subzone support, an m_Vekto RCU goes only into a room with no RCUs.
					// Any other RCU needs no m_Basik3IR RCU in the room and a passing zone or
					// subzone rule.
					if (details.ProductName == this.m_Vekto)
					{
						if (((ICollection)dropRoom.RcuList).Count == 0)
						{
							bContinue = true;
						}
					}
					else if (Basik3IRInRoom(dropRoom) == false &&
						(TRoomRulesController.Instance.RcuValidForZone(dropRoom).Fail == false ||
						TRoomRulesController.Instance.RcuValidForSubzone(dropRoom).Fail == false)) 
					{
						bContinue = true;
					}
				}
			}
			if(bContinue)
			{
				SetDragCursor();
			}

			return bContinue;
		}
		#endregion

		#region private bool VektoIsValid(TRoom room)
		/// <summary>
		/// True for a room with no RCUs, or whose RCUs are all in the zone or all in the subzone. A
		/// mix of both gives false.
		/// </summary>
		private bool VektoIsValid(TRoom room)
		{
			bool bContinue = false;
			bool zoneRcu = false;
			bool subzoneRcu = false;
			if (((ICollection)room.RcuList).Count == 0)
			{
				bContinue =true;
			}
			else 
			{
				for (int i = 0; i < ((ICollection)room.RcuList).Count; i++)
				{
					TRoomControlUnit rcu = room.RcuList[i];

					if(rcu.RcuDetails.InSubzone)
					{
						subzoneRcu = true;
					}
					else
					{
						zoneRcu = true;
					}
				}
				if((subzoneRcu && !zoneRcu) || (!subzoneRcu && zoneRcu != false))
				{
					bContinue = true;
				}
			}
			return bContinue;
		}
		#endregion

		#region SetDragCursor
		private void SetDragCursor()
		{
			if(Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				System.IO.Stream cursorStream = this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".DragCursor.cur");
				this.Cursor = new Cursor(cursorStream);
			}
			else						
			{
				this.Cursor = Cursors.Hand;
			}
		}
		#endregion

		#region public void TRoom_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		public void TRoom_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			e.UseDefaultCursors = false;
		}
		#endregion

		#region public void TRoom_DragOver(object sender, DragEventArgs e)
		/// <summary>
		/// Updates the effect while a drag moves over a room, and refuses an m_Standard RCU that
		/// the room's rules reject.
		/// </summary>
		public void TRoom_DragOver(object sender, DragEventArgs e)
		{
			bool isStandard = false;

			TProductDetails productDef = (TProductDetails)e.Data.GetData(typeof(TProductDetails));
			TRcuDetails rcuDetails = (TRcuDetails) e.Data.GetData(typeof(TRcuDetails));					
					
			if(productDef != null)
			{
				// && binds tighter than ||, so an RCU product always gets Copy and sets
				// m_ExternalDrag, even during an internal drag. A Source gets Copy only while
				// m_ExternalDrag is already set.
				if(m_ExternalDrag && productDef.ItemType == TProductDetails.ItemTypes.Source || productDef.ItemType == TProductDetails.ItemTypes.RCU)
				{
					e.Effect = DragDropEffects.Copy;
					m_ExternalDrag = true;
				}
				else if (m_InternalDrag)
				{
					e.Effect = DragDropEffects.Move;
				}
				else 
				{
					e.Effect = DragDropEffects.None;
				}

				if(productDef.ProductName == this.m_Standard)
				{
					isStandard = true;
				}
			}
			else if (m_InternalDrag && rcuDetails != null)
			{
				if(rcuDetails.ProductName == this.m_Standard)
				{
					isStandard = true;
				}
			}
			// An m_Standard RCU is checked against the subzone rule when the controller supports a
			// subzone, and against the zone rule otherwise, and is refused if that rule fails.
			if(isStandard)
			{
				TRuleResult rule;
				if(((TRoomImage)sender).Room.RoomController.ControllerDetails.SupportsSubzone)
				{
					rule =TRoomRulesController.Instance.RcuValidForSubzone(((TRoomImage)sender).Room);
				}
				else
				{
					rule = TRoomRulesController.Instance.RcuValidForZone(((TRoomImage)sender).Room);
				}
				if(!rule.Pass)
				{
					e.Effect = DragDropEffects.None;
					this.Cursor = Cursors.No;
				}
			}
			else
			{
				TRoomRulesController.Instance.RcuValidForSubzone(((TRoomImage)sender).Room);
			}
		}
		#endregion

		#region TRoom_DragLeave
		public void TRoom_DragLeave(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}
		#endregion

		#region TRoom_DragDrop
		/// <summary>
		/// Copy drops add a new RCU or source through configuration forms. Move drops take the
		/// selected source or RCU from m_HostRoom into this room. Dropping onto the room that
		/// already holds the item does nothing.
		/// </summary>
		public void TRoom_DragDrop(object sender, DragEventArgs e)
		{
			this.m_MouseDown = false;	
			this.m_ExternalDrag = false;
			this.m_InternalDrag = false;
			Application.DoEvents();
			this.Cursor = Cursors.Default;

			TRoom dropRoom = ((TRoomImage)sender).Room;

			if (e.Effect == DragDropEffects.Copy) 
			{
				TProductDetails productDef = 
					(TProductDetails)e.Data.GetData(typeof(TProductDetails));

				if (productDef != null)
				{
					switch(productDef.ItemType)
					{
						// default comes first in the switch but only handles item types other than
						// RCU and Source.
						default:
							MessageBox.Show("Invalid Operation Attempted","Error");
							break;
						case TProductDetails.ItemTypes.RCU:
							TControllerDetails controllerDetails = dropRoom.RoomController.ControllerDetails;
							TController controller = controllerDetails.DedicatedAmplifier;

							// Rooms whose controller supports a dedicated amplifier but has none
							// take no RCU, and the drop falls through to the break.
							if (!controllerDetails.SupportsDedicatedAmplifier || controller != null) 
							{	
								TRcuDetails details = TRcuFactory.Instance.CreateRcuDetails(productDef);
								TRcuConfigurationForm rcuForm = 
									new TRcuConfigurationForm(dropRoom, details, productDef.Clone(), this.m_InstallationDefinition);
				
								
								if (ConfigureRcuForm(dropRoom, details, rcuForm, true)) 
								{
									if (rcuForm.ShowDialog() == DialogResult.OK) 
									{
										// Adding a non-m_Standard RCU enables command trapping on
										// the last m_Standard RCU in the area that the form chose.
										if(details.ProductName != this.m_Standard)
										{
											SetCommandTrapping(dropRoom, true, rcuForm.InSubzone);
										}
										m_InstallationDefinition.ModifiedSubObject = dropRoom;
										m_InstallationDefinition.State = TDocumentState.Changed;
									}								
									rcuForm.Dispose();
								}
								return;
							}
							break;
						case TProductDetails.ItemTypes.Source:
							TSourceConfigurationForm sourceForm = 
								new TSourceConfigurationForm(dropRoom, productDef.Clone(), 
								this.m_InstallationDefinition, this.Mode);
							if (sourceForm.ShowDialog() == DialogResult.OK) 
							{
								m_InstallationDefinition.ModifiedSubObject = dropRoom;
								m_InstallationDefinition.State = TDocumentState.Changed;
							}
							sourceForm.Dispose();
							return;
					}
				}
			}
			else if (e.Effect == DragDropEffects.Move) 
			{
				TProductDetails productDef = 
					(TProductDetails)e.Data.GetData(typeof(TProductDetails));
				if (productDef != null) 
				{
					// Applies only when the dragged ProductDetails is the selected source's own
					// object and the target differs from the source's current room.
					if(productDef.ItemType == TProductDetails.ItemTypes.Source && SelectedSource.ProductDetails == productDef && (dropRoom != m_HostRoom))
					{
						// The old room is captured before the form runs.
						TRoom hostRoom = m_HostRoom;
						TSourceConfigurationForm sourceForm = 
							new TSourceConfigurationForm(dropRoom, SelectedSource, this.m_InstallationDefinition, false, this.Mode);
						sourceForm.MoveOperation = true;
						if(sourceForm.ShowDialog() == DialogResult.OK)
						{
							// The source is deleted from the old room only after the form accepts
							// it for the new one. Both rooms are then reported modified in turn.
							hostRoom.DeleteSource(SelectedSource);
							this.SelectedSource = null;

							m_InstallationDefinition.ModifiedSubObject = dropRoom;
							m_InstallationDefinition.State = TDocumentState.Changed;
							m_InstallationDefinition.ModifiedSubObject = hostRoom;
							m_InstallationDefinition.State = TDocumentState.Changed;
						}
						sourceForm.Dispose();
					}
				}
				else
				{
					TRcuDetails movingRcu = 
						(TRcuDetails)e.Data.GetData(typeof(TRcuDetails));

					TControllerDetails controllerDetails = dropRoom.RoomController.ControllerDetails;
					TController controller = controllerDetails.DedicatedAmplifier;
					if (movingRcu != null && dropRoom != m_HostRoom) 
					{
						if (!controllerDetails.SupportsDedicatedAmplifier || controller != null) 
						{	
							TRcuConfigurationForm rcuForm = new TRcuConfigurationForm(dropRoom, SelectedRcu, false, this.m_InstallationDefinition);
							if (ConfigureRcuForm(dropRoom, movingRcu, rcuForm, true)) 
							{
								// The old room's last RCU type and area for the moving RCU's area
								// are read before the form can change anything. They decide below
								// whether command trapping is reset in the old room.
								string hostRoomType = GetLastRcuType(m_HostRoom, SelectedRcu);
								bool hostRoomZone = GetLastRcuZone(m_HostRoom, SelectedRcu);

								if (rcuForm.ShowDialog() == DialogResult.OK) 
								{
									
									if(GetLastRcuType(dropRoom, SelectedRcu) != this.m_Standard)
									{
										SetCommandTrapping(dropRoom, true, rcuForm.InSubzone);
									}
									if(hostRoomType != this.m_Standard)
									{
										SetCommandTrapping(m_HostRoom, true, hostRoomZone);
									}
									// The RCU is removed from the old room before it is added to
									// the new one, and the selection is cleared afterwards.
									m_HostRoom.RemoveRcu(SelectedRcu);
									dropRoom.AddRcu(SelectedRcu);
									SelectedRcu = null;
									m_InstallationDefinition.ModifiedSubObject = dropRoom;
									m_InstallationDefinition.State = TDocumentState.Changed;
									m_InstallationDefinition.ModifiedSubObject = m_HostRoom; 
									m_InstallationDefinition.State = TDocumentState.Changed;
								}				
								rcuForm.Dispose();
								return;
							}
							else 
							{
								MessageBox.Show("Invalid combination of RCUs attempted", "Error");
							}						
						}
					}
				}
			}
		}
		#endregion

		#region public bool ConfigureRcuForm(TRoom dropRoom, TRcuDetails details, TRcuConfigurationForm rcuForm, bool bAdd)
		/// <summary>
		/// Decides whether the RCU form may open, and limits it to the zone or the subzone through
		/// ZoneOnly and SubzoneOnly. bAdd true means a new RCU; false means an existing RCU being
		/// reconfigured, and those branches read SelectedRcu.
		/// </summary>
		public bool ConfigureRcuForm(TRoom dropRoom, TRcuDetails details, TRcuConfigurationForm rcuForm, bool bAdd)
		{
			bool bContinue = false;

			TRcuDetails lastZoneRcu = this.GetLastRcuInZone(dropRoom);
			TRcuDetails lastSubzoneRcu = this.GetLastRcuInSubzone(dropRoom);
			if (dropRoom.RoomController.ControllerDetails.SupportsSubzone) 
			{
				// An m_Vekto RCU goes to whichever area is empty: with only a subzone RCU it is
				// zone only, with only a zone RCU it is subzone only, and with neither there is no
				// limit. With both areas filled it is refused on add and kept in its own area on
				// reconfigure.
				if (details.ProductName == this.m_Vekto)
				{
					if (lastSubzoneRcu != null &&
						lastZoneRcu == null)
					{
						// No limit is set when the last subzone RCU is these same details.
						if (lastSubzoneRcu != details)
							rcuForm.ZoneOnly = true;
						bContinue = true;
					}
					else if (lastZoneRcu != null &&
						lastSubzoneRcu == null)						 
					{
						if (lastZoneRcu != details)
							rcuForm.SubzoneOnly = true;
						bContinue = true;
					}
					else if (lastSubzoneRcu == null &&
						lastZoneRcu == null)
					{
						bContinue = true;
					}
					else if (details.InSubzone)
					{
						// Vekto will always be added to last RCU spot
						// Omit validation on modified room
						if(!bAdd)
						{
							rcuForm.SubzoneOnly = true;
							bContinue = true;
						}
					}
					else
					{
						if(!bAdd)
						{
							rcuForm.ZoneOnly = true;
							bContinue = true;
						}
					}

				}
				else if (Basik3IRInZone(dropRoom) || Basik3IRInSubzone(dropRoom)) 
				{
					//if an RCU is being added, check that it is valid
					//if an RCU is being configured, check the next and previous RCUs for validity
					// the main idea is not to mix Basik 3 IR and Basik4 IR
					if (bAdd) 
					{	
						// On add, with m_Basik3IR in only one area the new RCU is limited to the
						// other area, and RS232Control refuses the zone. With it in both areas the
						// add is refused.
						if(Basik3IRInZone(dropRoom) && !Basik3IRInSubzone(dropRoom))
						{		
							rcuForm.SubzoneOnly = true;
							bContinue = true;
						}
						else if(!Basik3IRInZone(dropRoom) && Basik3IRInSubzone(dropRoom))
						{
							if (dropRoom.RS232Control)
								bContinue = false;
							else 
							{
								rcuForm.ZoneOnly = true;
								bContinue = true;
							}
						}
						// ValidateRcuType can still refuse or narrow the add, but it runs only
						// when the subzone rule passes and the add was allowed above.
						if (TRoomRulesController.Instance.RcuValidForSubzone(dropRoom).Fail == false) 
						{
							if (bContinue) 
							{
								bContinue = bContinue && ValidateRcuType(dropRoom, rcuForm);
							}
						}
					}
					else //not an add - drag and drop in existing room
					{
						// When reconfiguring, the RCU is kept away from an area whose last RCU is
						// m_Basik3IR, or is m_Basik3 while the RCU is m_Standard or m_Basik3. The
						// form always opens.
						if (SelectedRcu.RcuDetails.InSubzone && lastZoneRcu != null)
						{
							if ((lastZoneRcu.ProductName == m_Basik3 && 
								(SelectedRcu.RcuDetails.ProductName == m_Standard ||
								SelectedRcu.RcuDetails.ProductName == m_Basik3)) ||
								lastZoneRcu.ProductName == m_Basik3IR)
							{
								rcuForm.SubzoneOnly = true;
							}
						}
						else if (lastSubzoneRcu != null)
						{
							if ((lastSubzoneRcu.ProductName == m_Basik3 	&& 
								(SelectedRcu.RcuDetails.ProductName == m_Standard ||
								SelectedRcu.RcuDetails.ProductName == m_Basik3)) ||
								lastSubzoneRcu.ProductName == m_Basik3IR)
							{
								rcuForm.ZoneOnly = true;
							}
						}
						bContinue = true;
					}
				}
				else //no Basik3IR
				{
					if (bAdd) 
					{
						// On add, a passing zone rule leaves both areas open; otherwise a passing
						// subzone rule limits the form to the subzone. Either way ValidateRcuType
						// has the last word. If neither rule passes the add is refused.
						if (TRoomRulesController.Instance.RcuValidForZone(dropRoom).Fail == false) 
						{
							bContinue = true;
							bContinue = bContinue && ValidateRcuType(dropRoom, rcuForm);
						}
						else if (TRoomRulesController.Instance.RcuValidForSubzone(dropRoom).Fail == false) 
						{
							rcuForm.SubzoneOnly = true;
							bContinue = true;
							bContinue = bContinue && ValidateRcuType(dropRoom, rcuForm);
						}
					}
					else //not an add - drag and drop in existing room
					{			
						// When reconfiguring, an m_Standard RCU in the subzone stays there if the
						// zone ends in m_Basik3, and a zone RCU stays in the zone if the subzone
						// ends in m_Basik3 and it is not m_Basik3 itself.
						if (SelectedRcu.RcuDetails.InSubzone)
						{
							if(lastZoneRcu != null)
							{
								if (lastZoneRcu.ProductName == this.m_Basik3 && SelectedRcu.RcuDetails.ProductName == this.m_Standard)
								{
									rcuForm.SubzoneOnly = true;
								}
							}
						}
						else if (lastSubzoneRcu != null)
						{
							if (lastSubzoneRcu.ProductName == this.m_Basik3 && SelectedRcu.RcuDetails.ProductName != this.m_Basik3)
							{
								rcuForm.ZoneOnly = true;
							}
						}
						bContinue = true;
						
					}
				}
			}
			else 
			{
				// Without subzone support, a new m_Vekto RCU needs an empty room and a passing
				// zone or subzone rule. Other adds need no m_Basik3IR RCU in the room, and every
				// reconfigure is allowed.
				if (details.ProductName == this.m_Vekto)
				{
					if (bAdd)
					{
						if (((ICollection)dropRoom.RcuList).Count == 0)
						{
							if (TRoomRulesController.Instance.RcuValidForZone(dropRoom).Fail == false ||
								TRoomRulesController.Instance.RcuValidForSubzone(dropRoom).Fail == false) 
							{
								bContinue = true;
							}
						}
					}
					else 
					{
						bContinue = true;
					}
				}
				else if (bAdd)
				{
					if (Basik3IRInRoom(dropRoom) == false &&
						(TRoomRulesController.Instance.RcuValidForZone(dropRoom).Fail == false ||
						TRoomRulesController.Instance.RcuValidForSubzone(dropRoom).Fail == false)) 
					{
						bContinue = true;
						bContinue = bContinue && ValidateRcuType(dropRoom, rcuForm);
					}
				}
				else 
				{
					bContinue = true;
				}
			}
			return bContinue;
		}
		#endregion

		#region public bool ValidateRcuType(TRoom dropRoom, TRcuConfigurationForm rcuForm)
		/// <summary>
		/// Only an m_Standard RCU in the form can be refused or narrowed here. Any other product
		/// name returns true with no change.
		/// </summary>
		public bool ValidateRcuType(TRoom dropRoom, TRcuConfigurationForm rcuForm)
		{
			bool bContinue = true;

			TRcuDetails lastZoneRcu = this.GetLastRcuInZone(dropRoom);
			TRcuDetails lastSubzoneRcu = this.GetLastRcuInSubzone(dropRoom);

			if (((ICollection)dropRoom.RcuList).Count > 0)
			{
				//if zone and subzone rcus exist
				if (lastSubzoneRcu != null)
				{
					//and zone rcu exists
					if (lastZoneRcu != null)
					{
						//if basik3 in zone and subzone
						if ( (lastZoneRcu.ProductName == m_Basik3 || lastZoneRcu.ProductName == m_Basik3IR) &&
							(lastSubzoneRcu.ProductName == m_Basik3 || lastSubzoneRcu.ProductName == m_Basik3IR)	&&
							rcuForm.ProductName == this.m_Standard)
						{	
							// Both areas ending in an m_Basik3 or m_Basik3IR RCU refuse it. Only
							// the zone ending so limits it to the subzone, and only the subzone
							// ending so limits it to the zone, unless RS232Control refuses.
							bContinue = false;
						}
						else if ( (lastZoneRcu.ProductName == m_Basik3 || lastZoneRcu.ProductName == m_Basik3IR) &&
							rcuForm.ProductName == this.m_Standard)
						{
							rcuForm.SubzoneOnly = true;
						}
						else if ( (lastSubzoneRcu.ProductName == m_Basik3 || lastSubzoneRcu.ProductName == m_Basik3IR) &&
							rcuForm.ProductName == this.m_Standard)
						{
							if (dropRoom.RS232Control)
								bContinue = false;
							else 
								rcuForm.ZoneOnly = true;
						}
					}
					else if ( (lastSubzoneRcu.ProductName == m_Basik3 || lastSubzoneRcu.ProductName == m_Basik3IR) &&
						rcuForm.ProductName == this.m_Standard)
					{
						if (dropRoom.RS232Control)
							bContinue = false;
						else 
							rcuForm.ZoneOnly = true;
					}
				}
				else if (dropRoom.RoomController.ControllerDetails.SupportsSubzone)
				{
					// Here no RCU is in the subzone and the list is not empty, so every RCU is a
					// zone RCU and lastZoneRcu is set.
					if (lastZoneRcu.ProductName == this.m_Basik3 &&
						rcuForm.ProductName == this.m_Standard)
					{
						rcuForm.SubzoneOnly = true;
					}
				}
				else 
				{
					// Without subzone support, an m_Standard RCU after a last zone RCU of m_Basik3
					// is refused.
					if (lastZoneRcu.ProductName == this.m_Basik3 &&
						rcuForm.ProductName == this.m_Standard)
					{
						bContinue = false;
					}
				}
			}
			return bContinue;
		}
		#endregion

		#region private TRcuDetails GetLastRcuInZone(TRoom room)
		/// <summary>
		/// Scans RcuList from the end, so the highest-index RCU with InSubzone false is returned,
		/// or null when there is none. GetLastRcuInSubzone does the same for InSubzone true.
		/// </summary>
		private TRcuDetails GetLastRcuInZone(TRoom room)
		{
			TRcuDetails rcuDetails = null;
			for (int i = ((ICollection)room.RcuList).Count - 1;  i >= 0; i--)
			{
				if (room.RcuList[i].RcuDetails.InSubzone == false)
				{
					rcuDetails = room.RcuList[i].RcuDetails;	
					break;
				}
			}
			return rcuDetails;
		}
		#endregion

		#region private TRcuDetails GetLastRcuInSubzone(TRoom room)
		private TRcuDetails GetLastRcuInSubzone(TRoom room)
		{
			TRcuDetails rcuDetails = null;
			for (int i = ((ICollection)room.RcuList).Count - 1;  i >= 0; i--)
			{
				if (room.RcuList[i].RcuDetails.InSubzone == true)
				{
					rcuDetails = room.RcuList[i].RcuDetails;	
					break;
				}
			}
			return rcuDetails; 
		}
		#endregion

		#region public void SetCommandTrapping(TRoom room, bool bValue, bool bSubzone)
		/// <summary>
		/// Walks RcuList backwards over m_Standard RCUs in the chosen area and sets each
		/// CommandTrappingEnable value. The first one met gets bValue and bValue then becomes
		/// false; with bValue true and three such RCUs, the last in the list gets True and the
		/// other two False.
		/// </summary>
		public void SetCommandTrapping(TRoom room, bool bValue, bool bSubzone)
		{
			bool bFirst = bSubzone;
			for (int i = ((ICollection)room.RcuList).Count - 1;  i >= 0; i--)
			{
				if (room.RcuList[i].RcuDetails.ProductName == m_Standard &&
					room.RcuList[i].RcuDetails.InSubzone == bFirst)
				{
					foreach (TKeyValuePair pair in room.RcuList[i].RcuDetails.AdvancedPropertiesList)
					{
						if (pair.Key == "CommandTrappingEnable")
						{
							pair.Value = bValue.ToString();
							bValue = false;
						}			
					}
				}
			}
		}
		#endregion

		#region public string GetLastRcuType(TRoom room, TRoomControlUnit rcu)
		/// <summary>
		/// Returns the name of the last RCU in the same area as rcu, or m_Standard when the room
		/// has none there. rcu itself can be that last RCU.
		/// </summary>
		public string GetLastRcuType(TRoom room, TRoomControlUnit rcu)
		{
			string productName = this.m_Standard;
			if (((ICollection)room.RcuList).Count > 0)
			{
				for (int i = ((ICollection)room.RcuList).Count - 1;  i >= 0; i--)
				{
					TRcuDetails rcuDetails = 
						room.RcuList[i].RcuDetails;

					if (rcu.RcuDetails.InSubzone == rcuDetails.InSubzone)
					{
						productName = rcuDetails.ProductName;
						break;
					}
				}
			}
			return productName;
		}
		#endregion

		#region private bool GetLastRcuZone(TRoom room, TRoomControlUnit rcu)
		/// <summary>
		/// true if the last rcu is an zone rcu
		/// </summary>
		private bool GetLastRcuZone(TRoom room, TRoomControlUnit rcu)
		{
			// Returns InSubzone of the last RCU in rcu's area, which can only equal rcu's own
			// InSubzone, so true means subzone. It returns false when the room has no RCU in that
			// area.
			bool bResult = false;
			if (((ICollection)room.RcuList).Count > 0)
			{
				for (int i = ((ICollection)room.RcuList).Count - 1;  i >= 0; i--)
				{
					TRcuDetails rcuDetails = 
						room.RcuList[i].RcuDetails;

					if (rcu.RcuDetails.InSubzone == rcuDetails.InSubzone)
					{
						bResult = rcuDetails.InSubzone;
						break;
					}
				}
			}
			return bResult;
		}
		#endregion

		#region private bool Basik3IRInRoom(TRoom room)
		/// <summary>
		/// Compares ProductDetails.ProductName, not RcuDetails, with m_Basik3IR. The zone and
		/// subzone variants below add the InSubzone test.
		/// </summary>
		private bool Basik3IRInRoom(TRoom room)
		{
			bool bContinue = false;
			foreach (TRoomControlUnit rcu in room.RcuList)
			{
				if (rcu.ProductDetails.ProductName == m_Basik3IR)
				{
					bContinue = true;
				}
			}
			return bContinue;
		}
		#endregion

		#region  public bool Basik3IRInZone(TRoom room)
		public bool Basik3IRInZone(TRoom room)
		{
			bool bContinue = false;
			foreach (TRoomControlUnit rcu in room.RcuList)
			{
				if ((rcu.ProductDetails.ProductName == m_Basik3IR) && (!rcu.RcuDetails.InSubzone))
				{
					bContinue = true;
				}
			}
			return bContinue;
		}		
		#endregion

		#region public bool Basik3IRInSubzone(TRoom room)
		public bool Basik3IRInSubzone(TRoom room)
		{
			bool bContinue = false;
			foreach (TRoomControlUnit rcu in room.RcuList)
			{
				if ((rcu.ProductDetails.ProductName == m_Basik3IR) && rcu.RcuDetails.InSubzone)
				{
					bContinue = true;
				}
			}
			return bContinue;
		}		
		#endregion

		#region public void Clear()
		public void Clear()
		{
			if(m_modifiedRoom == null)
			{
				// Only a full rebuild clears anything; with m_modifiedRoom set every child is
				// kept. Children are copied to a list first because disposing a child control
				// removes it from Controls, which would change the collection being enumerated.
				ArrayList roomImageList = new ArrayList();

				foreach (Control readList in Controls) 
				{
					roomImageList.Add(readList);
				}

				foreach(Control removeRoomImages in roomImageList)
				{
					removeRoomImages.Dispose();
				}
				Controls.Clear();
			}
		}
		#endregion

		#region private int GetRoomImageIndex(TRoom room)
		/// <summary>
		/// Returns -1 when no image shows the room. DrawRooms then skips redrawing a modified local
		/// room.
		/// </summary>
		private int GetRoomImageIndex(TRoom room)
		{
			int intReturn = -1;
			foreach(Control readList in this.Controls)
			{
				if(readList is TRoomImage)
				{
					TRoomImage tempImage = (TRoomImage)readList;
					if(tempImage.Room.Equals(room))
					{
						intReturn = tempImage.HintIndex;
						break;
					}
				}
			}
			return intReturn;
		}
		#endregion

		#region GetRoomImage(TRoom room)
		private TRoomImage GetRoomImage(TRoom room)
		{
			TRoomImage intReturn = null;
			foreach(Control readList in this.Controls)
			{
				if(readList is TRoomImage)
				{
					TRoomImage tempImage = (TRoomImage)readList;
					if(tempImage.Room.Equals(room))
					{
						intReturn = tempImage;
						break;
					}
				}
			}
			return intReturn;
		}
		#endregion

		#region private void TDrawArea_MouseUp(object sender, MouseEventArgs e)
		/// <summary>
		/// A right click on the background refreshes only the upload items before the menu opens.
		/// The other items keep the state set at the last selection change.
		/// </summary>
		private void TDrawArea_MouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				RefreshContextMenu();
				m_drawContextMenu.Show((Control)sender, new Point(e.X, e.Y));
			}
		}
		#endregion
	}
}
