using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.Toolbars
{
	/// <summary>
	/// Toolbar Manager that includes the Managed Toolbars and Unmanaged Toolbars.
	/// Unmanaged Toolbars are freely movable and can be floated, docked and hidden.
	/// </summary>
	public class TToolBarManager
	{
		#region Variables
		/// <summary>
		/// All Created Toolbars.
		/// </summary>
		ArrayList m_managedToolbars;

		/// <summary>
		/// Hosting form.
		/// </summary>
		Control m_parentForm;

		/// <summary>
		/// Number of Unmanaged toolbars
		/// </summary>
		int m_unmanagedToolbarCount;

		/// <summary>
		/// Toolbar used to store any invisible Unmanaged toolbars
		/// </summary>
		TManagedToolBar m_invisibleToolbar;

		/// <summary>
		/// ImageList to be used on Unmanaged toolbars
		/// </summary>
		ImageList m_imageList;

		/// <summary>
		/// Appearance style for the Toolbar and buttons.
		/// </summary>
		ToolBarAppearance m_appearance;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Form Handling the Toolbar Manager.</param>
		public TToolBarManager(Control parent)
		{
			InitializeComponent();
			
			//Set Variables
			m_parentForm = parent;
			// Only the value is stored here; nothing in this class applies the appearance to the
			// toolbars.
			m_appearance = ToolBarAppearance.Normal;
			m_unmanagedToolbarCount = 0;
			
			//Create Managed Toolbar For storage of invisible Toolbars
			m_invisibleToolbar = new TManagedToolBar(this);
			//Create Managed Toolbar List
			m_managedToolbars = new ArrayList();
			//Add Invisible toolbar
			m_managedToolbars.Add(m_invisibleToolbar);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Add Toolbar to ToolStripManager.
		/// </summary>
		/// <param name="value">Toolbar to add.</param>
		public void Add(TUnmanagedToolBar value)
		{
			// Unlike AddRange, a single add does not rebuild the context menus.
			TUnmanagedToolBar[] tbs = new TUnmanagedToolBar[1];
			tbs[0] = value;
			AddToolbars(tbs);
		}

		/// <summary>
		/// Add array of Toolbars to ToolStripManager.
		/// </summary>
		/// <param name="values">Array of Toolbars to add.</param>
		public void AddRange(TUnmanagedToolBar[] values)
		{
			AddToolbars(values);
			InitialiseContextMenu();
		}

		/// <summary>
		/// Clear all Toolbars
		/// </summary>
		public void Clear()
		{
			//Remove From Each ManagedToolbar
			foreach(TManagedToolBar mtb in m_managedToolbars)
			{
				//Remove Toolbar events
				foreach(TUnmanagedToolBar utb in mtb)
				{
					((Control)utb).DockChanged-= new EventHandler(Toolbar_DockChanged);
					((Control)utb).VisibleChanged-=new EventHandler(Toolbar_VisibleChanged);
				}
				// Context menus are rebuilt before the list is emptied, so every group, including
				// those about to be dropped, is refreshed while still reachable.
				mtb.Clear();
				//Take emptied groups off the form
				if(mtb!=m_invisibleToolbar)
				{
					mtb.UnfloatToolbar();
					m_parentForm.Controls.Remove(mtb);
				}
			}

			//Redo Context menu
			InitialiseContextMenu();
			//Clears Array
			m_managedToolbars.Clear();
			//Keep the invisible toolbar available and reset the count
			m_managedToolbars.Add(m_invisibleToolbar);
			// The invisible group is always kept as the first entry so hidden toolbars always have
			// somewhere to go.
			m_unmanagedToolbarCount = 0;
		}

		/// <summary>
		/// Removes Unmanaged toolbar from Manager.
		/// </summary>
		/// <param name="value">Toolbar to remove.</param>
		public void Remove(TUnmanagedToolBar value)
		{
			// The context menus are rebuilt afterwards because removing a toolbar may also remove
			// its whole group.
			RemoveToolbar(value);
			InitialiseContextMenu();
		}
		
		/// <summary>
		/// Initialises context menus for each Managed Toolbar.
		/// </summary>
		private void InitialiseContextMenu()
		{
			//Perform for each toolbar
			foreach(TManagedToolBar mtb in m_managedToolbars)
			{
				mtb.InitialiseContextMenu();
			}
		}
		
		/// <summary>
		/// Removes a unmanaged toolbar.
		/// </summary>
		/// <param name="toolbar">Unmanaged toolbar to remove.</param>
		private void RemoveToolbar(TUnmanagedToolBar toolbar)
		{
			//Loop through each managed toolbar
			foreach(TManagedToolBar mtb in m_managedToolbars)
			{
				//Managed toolbar contains unmanaged toolbar
				if(mtb.HasLogical(toolbar))
				{
					//Remove Toolbar events
					((Control)toolbar).DockChanged-= new EventHandler(Toolbar_DockChanged);
					((Control)toolbar).VisibleChanged-=new EventHandler(Toolbar_VisibleChanged);
					//remove toolbar from managed toolbar
					mtb.Remove(toolbar);
					//Revove Managed toolbar from collection if no other unmanaged
					//toolbars are present.
					if(mtb.Count==0 && mtb!=m_invisibleToolbar)
					{
						//Unfloat managed toolbar this starts events for removing
						//it from the form.
						mtb.UnfloatToolbar();
						//Remove Managed toolbar from collection
						m_managedToolbars.Remove(mtb);
						//Remove from form, it has now been explicitly removed
						m_parentForm.Controls.Remove(mtb);
					}
					//Decrement count of toolbars
					m_unmanagedToolbarCount--;
					//Leave loop, search is complete.
					break;
				}
			}
		}

		/// <summary>
		/// Adds a toolbar to form
		/// </summary>
		/// <param name="toolbars">Toolbar to add to form.</param>
		private void AddToolbars(Control[] toolbars)
		{
			TUnmanagedToolBar tb;
			TManagedToolBar mtb;
			TManagedToolBar mtb_current;

			//For Each toolbar
			foreach(Control c in toolbars)
			{
				// Every control passed here must be a TUnmanagedToolBar, or this cast throws.
				tb = (TUnmanagedToolBar)c;
				//Toolbar is not visible ie: Active Form needs a different toolbar
				if(!tb.Visible)
				{
					//Add to invisible toolbar until the user brings it back into view.
					m_invisibleToolbar.Add(tb);
					//Register visibleChanged event, when toolbar is made visible it will be added
					//back to this class again under its own managed toolbar
					tb.VisibleChanged+=new EventHandler(Toolbar_VisibleChanged);
				}
					//Toolbar is not docked, display toolbar in its own floating CapBar
				else if(tb.Dock == DockStyle.None)
				{
					//Create own CapBar
					mtb = new TManagedToolBar(this);
					//Set its ImageList
					mtb.ImageList = m_imageList;
					//Add to list of managed toolbars
					m_managedToolbars.Add(mtb);
					//Float CapBar at toolbar location
					mtb.FloatToolbar(tb.Left, tb.Top, m_parentForm);
					//Register event handlers
					tb.DockChanged+=new EventHandler(Toolbar_DockChanged);
					// Handlers are attached after FloatToolbar so that positioning the new
					// floating group does not re-enter the dock handler for this toolbar.
					tb.VisibleChanged+=new EventHandler(Toolbar_VisibleChanged);
					//Add toolbar to CapBar
					mtb.Add(tb);
				}
					//Standard Docked Toobar, add to current CapBar if already exists
				else
				{
					//Set current CapBar to null to see if it exists
					mtb_current = null;
					//Search for CapBar for toolbar
					foreach(TManagedToolBar tmtb in m_managedToolbars)
					{
						//Managed Toolbar is not invisible and matches dock criteria
						if(tmtb.Dock == tb.Dock && tmtb!=m_invisibleToolbar &&
							!tmtb.IsFloating())
						{
							//Set to current, we have a match
							mtb_current = tmtb;
							//Leave loop, found managed toolbar
							break;
						}
					}
					//No Managed Toolbar exists, create one with specified dock style.
					if(mtb_current == null)
					{
						//Create Managed Toolbar
						mtb_current = new TManagedToolBar(this);
						//Set its image list
						mtb_current.ImageList = m_imageList;
						//Add to managed toolbar collection
						m_managedToolbars.Add(mtb_current);
						//Set to same Dock Position
						mtb_current.Dock = tb.Dock;
						//Add the Managed Toolbar to the main form
						m_parentForm.Controls.Add(mtb_current);
					}
					//Register Dock And Visible Events
					tb.DockChanged+=new EventHandler(Toolbar_DockChanged);
					// Each add attaches handlers once and RemoveToolbar detaches them, so a
					// toolbar moving between groups does not collect duplicate subscriptions.
					tb.VisibleChanged+=new EventHandler(Toolbar_VisibleChanged);
					//Add toolbar back to current managed toolbar
					mtb_current.Add(tb);
				}
				//Increment Count of Toolbars
				m_unmanagedToolbarCount++;
			}
		}

		/// <summary>
		/// Handler that locates an unmanaged tool bar and removes it from the
		/// managed toolbar collection.  A new managed toolbar is added to the
		/// collection at the location of the unmanaged toolbar.
		/// </summary>
		/// <param name="sender">TUnmanagedToolBar which is connot be managed by the
		/// current managed toolbar it is found in.</param>
		/// <param name="e">Eventarg parameter.</param>
		private void Toolbar_DockChanged(object sender, EventArgs e)
		{
			//Convert Sender to TUmanagedToolBar
			TUnmanagedToolBar sToolBar = (TUnmanagedToolBar)sender;
			//Remove Toolbar
			RemoveToolbar(sToolBar);
			//add as sole member of array to add re-allocate to managed toolbar
			TUnmanagedToolBar[] toolbars= new TUnmanagedToolBar[1];
			// Dock changes are handled by a full remove and re-add, which puts the toolbar into
			// the group for its new dock, a new floating group, or the invisible group.
			toolbars[0] = sToolBar;
			AddToolbars(toolbars);
			//Re init the context menu.
			InitialiseContextMenu();
		}

		/// <summary>
		/// Handler that locates an unmanaged tool bar and removes it from the
		/// managed toolbar collection.  A new managed toolbar is added to the
		/// collection at the location of the unmanaged toolbar.
		/// </summary>
		/// <param name="sender">TUnmanagedToolBar which is connot be managed by the
		/// current managed toolbar it is found in.</param>
		/// <param name="e">Eventarg parameter.</param>
		private void Toolbar_VisibleChanged(object sender, EventArgs e)
		{
			//Convert Sender to TUmanagedToolBar
			TUnmanagedToolBar sToolBar = (TUnmanagedToolBar)sender;
			//Remove Toolbar
			RemoveToolbar(sToolBar);
			//add as sole member of array to add re-allocate to managed toolbar
			TUnmanagedToolBar[] toolbars= new TUnmanagedToolBar[1];
			// Hiding moves the toolbar into the invisible group and showing it again moves it back
			// out, using the same remove-and-add path as a dock change.
			toolbars[0] = sToolBar;
			AddToolbars(toolbars);
			//Re init the context menu.
			InitialiseContextMenu();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Number of Unmanaged toolbars within the ToolStripManager.
		/// </summary>
		public int Count
		{
			get{return m_unmanagedToolbarCount;}
		}

		/// <summary>
		/// Get Unmanaged toolbar at index.
		/// </summary>
		public TUnmanagedToolBar this[int index]
		{
			get
			{
				TUnmanagedToolBar utb = null;
				
				// The flat index walks the managed toolbars in list order, subtracting each
				// group's size until it lands inside one; for groups of 2 and 3, index 4 becomes
				// 4-2=2, the third toolbar of the second group. Out-of-range indexes return null
				// rather than throwing.
				if(index>=0 && index < m_unmanagedToolbarCount)
				{
					//Find Appropriate managed toolbar
					foreach(TManagedToolBar mtb in m_managedToolbars)
					{
						//Managed Toolbar contains required toolbar
						if(index < mtb.Count)
						{
							//Set required Unmanaged Toolbar.
							utb = mtb[index];
							//Leave loop, we have the unmanaged toolbar
							break;
						}
						//Move to next managed toolbar, update index.
						index-= mtb.Count;
					}
				}
				//Return toolbar
				return utb;
			}
		}

		/// <summary>
		/// Enumerates all Unmanaged toolbars within the ToolStripManager
		/// </summary>
		/// <returns>IEnumerator based on TToolBarManagerEnumerator class.</returns>
		public IEnumerator GetEnumerator()
		{
			return new TToolBarManagerEnumerator(this);
		}

		/// <summary>
		/// Gets an unmanaged toolbar based on its text.
		/// </summary>
		public TUnmanagedToolBar this[string text]
		{
			get
			{
				//Define Unmanaged Toolbar
				TUnmanagedToolBar utb = null;
				
				//Find Appropriate managed toolbar
				foreach(TManagedToolBar mtb in m_managedToolbars)
				{
					//Managed Toolbar contains toolbar specified
					if((utb=mtb[text])!=null)
					{
						//Leav Loop
						break;
					}
				}
				//return toolbar found
				return utb;
			}
		}
			
		/// <summary>
		/// Locates the dock the specified position is within.
		/// </summary>
		/// <param name="position">Point to test.</param>
		public DockStyle LocateDock(Point position)
		{
			// A point counts as near an edge only inside a band: top and bottom accept 6 to 39
			// pixels from the client edge, left and right accept 6 to 24. Values at or under the
			// 5-pixel border are excluded, so a point right on the edge does not dock.
			int pixelsHorizontal = 25;
			int pixelsHorizontalBorder = 5;
			int pixelsVertical = 40;
			int pixelsVerticalBorder = 5;
			DockStyle targetDock = DockStyle.None;

			//Test Managed Toolbars
			foreach(TManagedToolBar mtb in m_managedToolbars)
			{
				//Skip invisible managed toolbar
				if(mtb.Visible && !mtb.IsFloating() && mtb!=m_invisibleToolbar)
				{
					//Get Rectangle for the toolbar
					Rectangle rtb = m_parentForm.RectangleToScreen(
						new Rectangle(new Point(mtb.Left,mtb.Top),mtb.Size));
                    
					//If Inside set and leave loop
					if(rtb.Contains(position))
					{
						//Set destination dock to current dock style of toolbar.
						targetDock = mtb.Dock;
						// An existing docked group under the point takes priority, so a toolbar
						// dropped on one joins that group's edge without the band tests.
						break;
					}
				}
			}

			//Check for existance of docking style
			if(targetDock==DockStyle.None)
			{
				//Obtain Form rectangle
				Rectangle rform = m_parentForm.RectangleToScreen(m_parentForm.ClientRectangle);
				//Is the point within horizontal at least?
				int left,right,top,bottom;
				// Each distance is measured inward from one client edge in screen coordinates; a
				// negative value means the point lies outside that side of the form.
				left = position.X-rform.Left;
				right = rform.Right-position.X;
				top = position.Y-rform.Top;
				bottom = rform.Bottom-position.Y;
				
				//Point is within Horizontal Vicinity of the form
				if(left>=0 && right >=0)
				{
					//Point may be top of form
					if(top>pixelsVerticalBorder &&
						top<pixelsVertical)
					{
						//Set to top Dock
						targetDock = DockStyle.Top;
					}
						//Point may be bottom of form
					else if(bottom>pixelsVerticalBorder &&
						bottom<pixelsVertical)
					{
						//Set to bottom Dock
						targetDock = DockStyle.Bottom;
					}
				}

				//Has no dock been set
				if(top>=0 && bottom>=0 && targetDock==DockStyle.None)
				{
					//Point within Left Side Of cient Area
					if(left>pixelsHorizontalBorder &&
						left<pixelsHorizontal)
					{
						//Set to Left
						targetDock = DockStyle.Left;
					}
						//Point within Right Side Of cient Area
					else if(right>pixelsHorizontalBorder &&
						right<pixelsHorizontal)
					{
						//Set to Right
						targetDock = DockStyle.Right;
					}
				}
			}
			//return target dock
			return targetDock;
		}

		/// <summary>
		/// Image list used on all toolbars.
		/// </summary>
		public ImageList ImageList
		{
			get{return m_imageList;}
			// Assigning only rebuilds this copy; groups created earlier keep the list they were
			// given, and later groups get the new one.
			set
			{
				//Create Copy of image list by tranfering all properties and image
				//Create New list
				m_imageList = new ImageList();
				//Colour Depth
				m_imageList.ColorDepth = value.ColorDepth;
				//Image Size
				m_imageList.ImageSize = value.ImageSize;

				//Loop thru each image and get image
				foreach(Image i in value.Images)
				{
					//Coonvert into bmp and turn top left into mask colour.
					Bitmap b = (Bitmap)i;
					// The top-left pixel of each image is taken as its background colour and made
					// transparent. This changes the caller's bitmap in place, and a non-Bitmap
					// image fails this cast.
					Color c = b.GetPixel(0,0);
					b.MakeTransparent(c);
					//Add image to image collection.
					m_imageList.Images.Add(b);
				}
			}
		}

		/// <summary>
		/// Shows Selector Dialog
		/// </summary>
		/// <param name="ownerFloating">Creates the toolbardialog in the center if its ownder
		/// is floating.</param>
		public void ShowSelectorDialog(bool ownerFloating)
		{
			//Create Dialog
			TManagedToolBarSelector dialog = new TManagedToolBarSelector(this);
			//If the toolbars owner is floating create it in the center of the owner.
			if(ownerFloating)
			{
				// Without an owner passed to ShowDialog, the parent used for centring is the
				// active window.
				dialog.StartPosition = FormStartPosition.CenterParent;
			}
			//Show Dialog
			dialog.ShowDialog();
		}

		/// <summary>
		/// Appearance style for the toolbar
		/// </summary>
		public ToolBarAppearance Appearance
		{
			get{return m_appearance;}
			set{m_appearance = value;}
		}

		/// <summary>
		/// Restores all toolbars in the list to the hosting form.
		/// </summary>
		/// <param name="toolbarList">List of toolbars to restore</param>
		public void RestoreToolbars(TEnabledToolBarList toolbarList)
		{
			//Path for toolbars Not Empty
			if(toolbarList!=null)
			{
				//Loop Through Each State
				foreach(TToolBarState state in toolbarList.ToolBarList)
				{
					//Find Toolbar State matching Text
					TUnmanagedToolBar utb = this[state.Text];
					// Saved states whose text matches no current toolbar are skipped. Setting
					// Visible and Dock here raises the change handlers, which move the toolbar
					// into the matching group.
					if(utb!=null)
					{
						// Position is set before Visible and Dock so that a floating toolbar picks
						// up the saved location when its group is recreated.
						utb.Top = state.Y;
						utb.Left = state.X;
						utb.Text = state.Text;
						utb.Visible = state.Visible;
						utb.Dock = state.Dock;
					}
				}
			}
		}

		/// <summary>
		/// Stores information regarding current toolbars
		/// </summary>
		public TEnabledToolBarList StoreToolbars()
		{
			//Create temporary toolbar list
			TEnabledToolBarList toolbars = new TEnabledToolBarList();

			//Loop thru All toolbars
			foreach(TManagedToolBar mb in m_managedToolbars)
			{
				//Loop thru each unmanaged toolbar in the group
				foreach(TUnmanagedToolBar utb in mb)
				{
					//Store Dock Position, Text, Visible, X, Y
					TToolBarState state = new TToolBarState();
					// Toolbars are matched by Text on restore, so two toolbars with the same text
					// restore onto the first one found.
					state.Dock = utb.Dock;
					state.Text = utb.Text;
					state.Visible = utb.Visible;
					state.X = utb.Left;
					state.Y = utb.Top;
					//Add to List
					toolbars.ToolBarList.Add(state);
				}
			}

			//Return temp toolbars
			return toolbars;
		}
		#endregion
	}
}
