using System;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Summary description for TDynamicControlsForm.
	/// </summary>
	public abstract partial class TDynamicControlsForm : System.Windows.Forms.Form
	{
		#region Members
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Anchoring all four sides makes the panel stretch with its parent, which fires Resize and
		/// relays out the controls.
		/// </summary>
		private System.Windows.Forms.AnchorStyles						m_anchor = 
			(System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom |
			System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right |
			System.Windows.Forms.AnchorStyles.Top);
		private System.Windows.Forms.Control							m_attachControl = null;
		//the most recent control that was created
		protected System.Drawing.Point									m_lastControlLocation;
		//the most recent control that was created
		protected System.Drawing.Size									m_lastControlDimensions;
		private int														m_verticalControlSpacing = 3;
		//spaces to put between horizontal controls 
		private int														m_horizontalControlSpacing = 5;
		private int														m_originalClientDisplayHeight;
		private System.Windows.Forms.BorderStyle						m_drawAreaBorderStyle = System.Windows.Forms.BorderStyle.None;

		private System.Windows.Forms.Panel								m_displayAreaPanel;
		private LayoutType												m_controlLayout;
		private bool													m_hScrollBarShown = false;
		private bool													m_updatingLocations = false;
		//the control which is passed to client code for reference
		private System.Windows.Forms.Control							m_createdControl;
		private System.Collections.ArrayList							m_currentControls;

		/// <summary>
		/// Enumberated type, defines the layout specified by the user in the constructor
		/// </summary>
		public enum LayoutType
		{
			/// <summary>
			/// The WithScroll variants turn on AutoScroll when a control is added and skip the fit
			/// check in VerifyControlPlacement.
			/// </summary>
			SingleColumn,
			MultiColumn,
			SingleColumnWithScroll,
			MultiColumnWithScroll
		}
		#endregion

		#region Properties
		/// <summary>
		/// Anchor style of the display area.
		/// Reflects the anchor style onto the actual display area (a Panel)
		/// </summary>
		public System.Windows.Forms.AnchorStyles ControlDrawAreaAnchor
		{
			get { return m_anchor; }
			set
			{
				m_anchor = value;
				if (m_displayAreaPanel != null)
				{
					m_displayAreaPanel.Anchor = m_anchor;
				}
			}
		}

		/// <summary>
		/// User sets this property as the control to which to attach the created <seealso>m_controlDrawArea</seealso>
		/// </summary>
		public System.Windows.Forms.Control AttachControl
		{
			get { return m_attachControl; }
			set
			{
				//set the attaching control
				m_attachControl = value;

				//if we had already added the display area panel
				if (m_displayAreaPanel != null)
				{
					//if it had any parent remove from it, as this is the new parent desired
					if (m_displayAreaPanel.Parent != null)
					{
						// The panel is moved from its current parent. Once the panel exists, the
						// new value must be non-null for the Add below.
						m_displayAreaPanel.Parent.Controls.Remove(m_displayAreaPanel);
					}

					//add the drawing area as child
					m_attachControl.Controls.Add(m_displayAreaPanel);
				}
			}
		}

		/// <summary>
		/// Get or set the region within the owning client area (form or any other control) where the controls
		/// will be drawn
		/// </summary>
		public System.Drawing.Rectangle ControlDrawArea
		{
			get
			{
				return new System.Drawing.Rectangle(m_displayAreaPanel.Location, m_displayAreaPanel.Size);
			}
			set
			{
				// The area must lie wholly inside the form's client rectangle. Otherwise the panel
				// is left unchanged and an exception is thrown.
				if (this.ClientRectangle.Contains(value) == false)
					throw new System.Exception("Cannot size the panel greater than form client area");

				m_displayAreaPanel.Location = value.Location;
				m_displayAreaPanel.Size = value.Size;
				// The scrollbar flag is cleared before relayout because the new size may not need
				// the scrollbar.
				m_hScrollBarShown = false;

				UpdateControlLocations();
				// This recorded height is the baseline that Control_Added compares against.
				m_originalClientDisplayHeight = m_displayAreaPanel.ClientRectangle.Height;
			}
		}

		/// <summary>
		/// Reflects the layout type specified in constructor
		/// </summary>
		public LayoutType ControlLayout
		{
			get
			{
				return m_controlLayout;
			}
		}

		/// <summary>
		/// Number of spaces to leave between vertical controls
		/// </summary>
		public int VerticalControlSpacing
		{
			get
			{
				return m_verticalControlSpacing;
			}
			set
			{
				// Negative values are ignored without any error.
				if (value >= 0)
				{
					m_verticalControlSpacing = value;
					m_hScrollBarShown = false;
					UpdateControlLocations();
				}
			}
		}

		/// <summary>
		/// Number of spaces to leave between horizontal controls
		/// </summary>
		public int HorizontalControlSpacing
		{
			get
			{
				return m_horizontalControlSpacing;
			}
			set
			{
				if (value >= 0)
				{
					m_horizontalControlSpacing = value;
					m_hScrollBarShown = false;
					UpdateControlLocations();
				}
			}
		}

		/// <summary>
		/// Draw Area Border style, for the panel which the client specifies as drawing area for controls
		/// </summary>
		public System.Windows.Forms.BorderStyle DrawAreaBorderStyle
		{
			get
			{
				return m_drawAreaBorderStyle;
			}
			set
			{
				m_drawAreaBorderStyle = value;
				if (m_displayAreaPanel != null)
				{
					m_displayAreaPanel.BorderStyle = m_drawAreaBorderStyle;
				}
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Parameterised constructor
		/// </summary>
		/// <param name="type">Type of layout the control drawing area assumes</param>
		/// <param name="drawArea">
		/// The 'client area' within the form where the controls should be drawn (includes title bar and borders and
		/// 'client rectangle' for reference)
		/// </param>
		public TDynamicControlsForm(LayoutType type, System.Drawing.Rectangle drawArea)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//store the layout type
			m_controlLayout = type;

			//create the drawing area panel
			CreateDrawAreaPanel(drawArea);
		}

		/// <summary>
		/// Parameterised constructor
		/// </summary>
		/// <param name="type">Type of layout the control drawing area assumes</param>
		public TDynamicControlsForm(LayoutType type)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//store the layout type
			m_controlLayout = type;

			//create the drawing area panel
			CreateDrawAreaPanel(this.ClientRectangle);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Call this method to add a control to the control drawing area.
		/// </summary>
		/// <param name="theControl"></param>
		public virtual System.Windows.Forms.Control AddControl(System.Windows.Forms.Control theControl)
		{
			// AddControl hands the control over through a field rather than a parameter, because
			// every placement helper reads m_createdControl; it must be set before any of them
			// runs.
			m_createdControl = theControl;

			switch (this.ControlLayout)
			{
				case LayoutType.SingleColumn:
					VerifyAndPlaceControl();
					break;
				case LayoutType.MultiColumn:
					VerifyAndPlaceControl();
					break;
				case LayoutType.SingleColumnWithScroll:		
					m_displayAreaPanel.AutoScroll = true;
					VerifyAndPlaceControl();
					break;
				case LayoutType.MultiColumnWithScroll:
					m_displayAreaPanel.AutoScroll = true;
					VerifyAndPlaceControl();
					break;
			}

			//return the created control
			return m_createdControl;
		}

		/// <summary>
		/// Remove all controls from the panel
		/// </summary>
		public virtual void ClearControls()
		{
			//remove from panel controls
			m_displayAreaPanel.Controls.Clear();

			//dispose them off
			if (m_currentControls != null)
			{
				foreach (System.Windows.Forms.Control ctrl in m_currentControls)
				{
					// The panel is cleared before the controls are disposed.
					ctrl.Dispose();
				}

				//clear the list
				m_currentControls.Clear();
			}

			// The next control is placed as the first one of a new form is.
			m_lastControlLocation = System.Drawing.Point.Empty;
			m_lastControlDimensions = System.Drawing.Size.Empty;
			m_hScrollBarShown = false;
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Create the drawing area panel (initialise the drawing panel)
		/// </summary>
		protected void CreateDrawAreaPanel(System.Drawing.Rectangle rect)
		{
			//adjust the rectangle if closing borders are specified
			if (rect.Height > this.ClientRectangle.Height)
			{
				// An oversized rectangle is clamped to the form's client size and moved to 0 on
				// that axis. For example, a height of 400 on the 273 client height set in
				// InitializeComponent becomes 273 at Y 0.
				rect.Height = this.ClientRectangle.Height;
				rect.Location = new System.Drawing.Point(rect.Location.X, 0);
			}
			if (rect.Width > this.ClientRectangle.Width)
			{
				rect.Width = this.ClientRectangle.Width;
				rect.Location = new System.Drawing.Point(0, rect.Location.Y);
			}
			//create the drawing area panel
			m_displayAreaPanel = new System.Windows.Forms.Panel();
			// ControlAdded is hooked before anything is added. Resize is hooked only after Size is
			// set, so the initial sizing does not trigger a relayout.
			m_displayAreaPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(Control_Added);
			
			//set draw area location and size
			m_displayAreaPanel.Location = rect.Location;
			m_displayAreaPanel.Size = rect.Size;
			m_displayAreaPanel.BorderStyle = DrawAreaBorderStyle;

			//store the draw area client rectangle height
			m_originalClientDisplayHeight = m_displayAreaPanel.ClientRectangle.Height;

			//set anchoring
			m_displayAreaPanel.Anchor = m_anchor;

			m_displayAreaPanel.Resize += new EventHandler(m_displayAreaPanel_Resize);

			//if no attach control, add the drawing area to the form
			if (m_attachControl == null)
			{
				//add the drawing area
				this.Controls.Add(m_displayAreaPanel);
			}
			//else add it to the control the user has specified
			else
			{
				m_attachControl.Controls.Add(m_displayAreaPanel);
			}
		}

		/// <summary>
		/// Update control locations when the display area is resized
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void m_displayAreaPanel_Resize(object sender, EventArgs e)
		{
			UpdateControlLocations();
		}

		/// <summary>
		/// Verifies that the control fits and then adds it to the display area panel
		/// </summary>
		protected void VerifyAndPlaceControl()
		{
			// The fit check runs first, so a rejected control never reaches the list or the panel;
			// m_createdControl still refers to it after the exception.
			VerifyControlPlacement();
			AddToForm();
		}

		/// <summary>
		/// Adds the control to the form after determining the controls next location
		/// </summary>
		protected virtual void AddToForm()
		{
			//clear any scrolling
			m_displayAreaPanel.AutoScrollPosition = new System.Drawing.Point(0, 0);
			//set the location of the control to the next x and y (mind both could be zero for the 1st control)
			m_createdControl.Location = new System.Drawing.Point(this.GetNextXlocation(-1), this.GetNextYlocation());
			//check if the width is less than the display areas width
			ControlFitsWidth();

			//add the control to the list of currently added controls
			if (m_currentControls == null)
			{
				// The list is created lazily. Null and empty both mean no controls yet, which the
				// location helpers treat as the first-control case.
				m_currentControls = new System.Collections.ArrayList();
			}
			// The control joins the list before the panel's Controls.Add, so the ControlAdded
			// handler and any relayout it starts already see it.
			m_currentControls.Add(m_createdControl);

			//set events for the controls
			SetDefaultEvents();

			//add the control to the collection of child controls
			m_displayAreaPanel.Controls.Add(m_createdControl);

			//store the last control
			m_lastControlLocation = m_createdControl.Location;
			// The next control's fit and position are computed from these values. They are updated
			// only after ControlAdded has run.
			m_lastControlDimensions = m_createdControl.Size;
		}

		/// <summary>
		/// Anyone intersted in overriding must call this first, even if they do not call base.AddtoForm
		/// </summary>
		protected virtual void SetDefaultEvents()
		{
			// These handlers are added on every placement, so placing the same control twice
			// subscribes it twice.
			m_createdControl.MouseEnter += new System.EventHandler(Control_MouseEnter);
			m_createdControl.MouseLeave += new System.EventHandler(Control_MouseLeave);
			m_createdControl.Click += new System.EventHandler(Control_Click);
		}

		/// <summary>
		/// Get the X location of the next control to be added to the display area panel
		/// </summary>
		/// <param name="stopIndex">
		/// The index of the control upto which the controls must be considered in determining the x location.
		/// This is used when we have added the control to the end of the collection and need to consider all
		/// the controls except the last one.
		/// </param>
		/// <returns>The X location of the next control</returns>
		protected int GetNextXlocation(int stopIndex)
		{
			//for a single column layout return 0 as the location itself
			if (this.ControlLayout == LayoutType.SingleColumn ||
				this.ControlLayout == LayoutType.SingleColumnWithScroll)
			{
				return 0;
			}

			// When the control does not fit below the last one, a new column starts to the right
			// of the rightmost control at Y 0. For example, a column head at X 0, width 100, with
			// spacing 5 gives X 105.
			if (this.ControlFitsHeight() == false)
			{
				System.Windows.Forms.Control topRightControl =  GetTopRightControl(stopIndex);

				//if control did not fit in this column and it is the first control of the next coulmn, return
				//x as 0;
				if (topRightControl == null)
				{
					// This is null only when no controls are held yet.
					return 0;
				}

				//return the x location of the adjacent control width and a horizontal spacer appended
				return (topRightControl.Location.X + topRightControl.Width + HorizontalControlSpacing);
			}
			
			// The control fits, so it stays in the last control's column.
			return m_lastControlLocation.X;
		}

		/// <summary>
		/// Get the Y location for the next control to be added to the display area panel.
		/// </summary>
		/// <returns></returns>
		protected int GetNextYlocation()
		{
			// In a single column the next Y is the bottom of the last control plus spacing. For
			// example, Y 40, height 20, spacing 3 gives 63.
			if (this.ControlLayout == LayoutType.SingleColumn ||
				this.ControlLayout == LayoutType.SingleColumnWithScroll)
			{
				//if there are currently no controls added, return 0
				if (m_currentControls == null ||  m_currentControls.Count == 0)
				{
					return 0;
				}

				//return the bottom control location added to a vertical spacer
				return  m_lastControlLocation.Y + m_lastControlDimensions.Height + VerticalControlSpacing;
			}
			//if this is multicolumn
			else
			{
				//if the control does not fit in the current column and we need a new colum
				//return Y location as 0
				if (this.ControlFitsHeight() == false)
				{
					// A new column always starts at the top.
					return 0;
				}

				//if there are currently no controls added, return 0
				if (m_currentControls == null ||  m_currentControls.Count == 0)
				{
					// For the first control the last location and size are still zero, so the fit
					// check above compares spacing plus the control's height with the panel
					// height.
					return 0;
				}
			
				//return the bottom control location added to a vertical spacer
				return m_lastControlLocation.Y + m_lastControlDimensions.Height + VerticalControlSpacing;
			}
		}

		/// <summary>
		/// Verifies if the control fits in the existing layout structure. If not throws an exception
		/// </summary>
		protected void VerifyControlPlacement()
		{
			// Only the two layouts without scrolling are checked. The scroll layouts accept every
			// control and let the panel scroll. A single column throws once it is full; multiple
			// columns throw only when neither the current column nor a new one has room.
			if (this.ControlLayout == LayoutType.SingleColumn)
			{
				//if the control does not fit in the height of the display area, throw
				if (ControlFitsHeight() == false)
				{
					throw new System.Exception("Control cannot fit into draw area");
				}
			}
			else if (this.ControlLayout == LayoutType.MultiColumn)
			{
				//if the control does not fit in this column and cannot create new column as no space, throw
				if (ControlFitsHeight() == false && CanCreateNewColumn() == false)
				{
					throw new System.Exception("Control cannot fit into draw area");
				}
			}
		}

		/// <summary>
		/// Makes determination if the control can fit in the remaining space within the display area panel.
		/// Takes into account if a horizontal scrollbar must be considered or not
		/// </summary>
		/// <returns></returns>
		protected bool ControlFitsHeight()
		{
			int hScrollBarHeight = 0;
			// The horizontal scrollbar height is subtracted only in MultiColumnWithScroll, and
			// only after ControlFitsWidth has set the flag.
			if (this.ControlLayout == LayoutType.MultiColumnWithScroll)
			{
				if (m_hScrollBarShown == true)
				{
					hScrollBarHeight = System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight;
				}
			}

			//if the control would flow below the draw area, return false, else return true
			if (m_lastControlLocation.Y + m_lastControlDimensions.Height + VerticalControlSpacing + m_createdControl.Height >
				m_displayAreaPanel.ClientRectangle.Height - hScrollBarHeight)
			{
				// For example, last Y 40, height 20, spacing 3 and a new height of 25 give a
				// bottom of 88, which must not exceed the client height less any scrollbar.
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Makes determination if the control can fit within the width of the display area panel.
		/// Records that a horizontal scroll bar is shown if it does not fit.
		/// </summary>
		/// <returns></returns>
		protected bool ControlFitsWidth()
		{
			//if the control flows outside the display area panel, return false
			if (m_createdControl.Right + m_createdControl.Width > m_displayAreaPanel.Right)
			{
				// The flag stays set until ControlDrawArea or a spacing property resets it.
				// AddToForm uses this method only for the flag.
				m_hScrollBarShown = true;
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Checks if another column can be created
		/// </summary>
		/// <returns></returns>
		protected bool CanCreateNewColumn()
		{
			//get the control at the top right
			System.Windows.Forms.Control topRightControl = GetTopRightControl(-1);

			//return false if the control would flow outside
			if (topRightControl.Location.X + topRightControl.Width + HorizontalControlSpacing +
				m_createdControl.Width > 
				m_displayAreaPanel.ClientRectangle.Right)
			{
				// For example, a column head at X 105, width 100, with spacing 5 and a new width
				// of 80 reaches 290. A panel whose client right edge is below that cannot take
				// another column.
				return false;
			}

			return true;
		}

		/// <summary>
		/// Got the control which is at the tope right moist and is older (might equal the last control added only at
		/// times)
		/// </summary>
		/// <param name="stopIndex"></param>
		/// <returns></returns>
		private System.Windows.Forms.Control GetTopRightControl(int stopIndex)
		{
			//if no controls have been added, return null
			if (m_currentControls == null || m_currentControls.Count == 0)
			{
				return null;
			}

			int topRightControlIndex = -1;
			// Starting at -1 lets a control at X 0 win the first comparison.
			int topRightControlXLoc = -1;			
			//if in need of considering all the controls
			if (stopIndex == -1)
			{
				// With -1 every held control is considered. A positive stopIndex excludes the
				// controls from that index on.
				stopIndex = m_currentControls.Count;
			}

			//iterate through the controls to find the control on the top right
			for (int i=0; i<stopIndex; i++)
			{
				System.Windows.Forms.Control ctrl = (System.Windows.Forms.Control)m_currentControls[i];

				//if this control has a greater x loc, check if its at the top (y = 0)
				if (ctrl.Location.X > topRightControlXLoc)
				{
					//if this control is at the top
					if (ctrl.Location.Y == 0)
					{
						// Only controls at Y 0 are column heads. Because the comparison is strict,
						// the earliest control wins a tie on X.
						topRightControlXLoc = ctrl.Location.X;
						topRightControlIndex = i;
					}					
				}
			}

			//return the control as the top corner most control
			return (System.Windows.Forms.Control)m_currentControls[topRightControlIndex];
		}
		#endregion

		#region Event Methods
		protected virtual void Control_Click(object sender, System.EventArgs e)
		{
			
		}

		protected virtual void Control_MouseLeave(object sender, System.EventArgs e)
		{
		
		}

		protected virtual void Control_MouseEnter(object sender, System.EventArgs e)
		{
		
		}
		/// <summary>
		/// Control added, update vertical scroll bar if required
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void Control_Added(object sender, System.Windows.Forms.ControlEventArgs e)
		{
			if (this.ControlLayout == LayoutType.MultiColumnWithScroll)
			{
				// Relayout happens when the panel's current client height, less the scrollbar
				// allowance, has dropped below the height recorded when the area was last sized.
				int hScrollBarHeight = 0;
				if (m_hScrollBarShown == true)
				{
					hScrollBarHeight = System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight;
				}

				//if the control does not fit on in display area panel and will create extra new space to add controls
				//update the all control locations
				if (m_originalClientDisplayHeight > m_displayAreaPanel.ClientRectangle.Height - hScrollBarHeight)
				{
					//update the control locations
					UpdateControlLocations();
				}
			}
		}
		#endregion		

		#region Disposer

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
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// TDynamicControlsForm
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(292, 273);
			Name = "TDynamicControlsForm";
			Text = "TDynamicControlsForm";

		}
		#endregion

	}
}
