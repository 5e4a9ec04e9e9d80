/*
 * Shows a vertical stack of category buttons, one per source type plus RCU and Room when products
 * of those kinds exist, and opens a scrollable panel of product tiles under whichever button is
 * clicked. OnViewChanged rebuilds the buttons through InitializeItemsArea and reopens the button
 * that was open before. btn_Click moves the panel holder to the clicked button's slot, and
 * RepositionTabs restacks every button, pushes later ones below the panel and fills it through
 * ShowProductImages. Each tile is a Label holding a PictureBox or a miniature room panel. The tile
 * mouse handlers share m_Timer, m_Drag and m_nameLabel to tell a drag, which starts DoDragDrop
 * with the product, from a click, which selects the product, raises SelChangedEvent and may show
 * the Edit/Delete menu.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.LookAndFeel;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.Factories;

using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// A document view that reads products through the TProducts, TSourceFactory and TRoomLibrary
	/// singletons and reports tile selection through SelChangedEvent.
	/// </summary>
	public class TItemsArea : Peldevio.ApplicationBlocks.DocumentView.TDefaultView
	{
		/// <summary>
		/// Owns m_Timer, so Dispose releases the timer together with the container.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.MenuItem mnuEdit;
		private System.Windows.Forms.MenuItem mnuDelete;
		/// <summary>
		/// One menu shared by all tiles; Item_MouseUp sets which items are enabled for the clicked
		/// product just before showing it.
		/// </summary>
		private System.Windows.Forms.ContextMenu m_contextMenu;
		/// <summary>
		/// Layout metrics in pixels; m_nBtnWidth is recomputed from the current control width
		/// whenever the buttons are rebuilt.
		/// </summary>
		private int m_nBtnWidth;
		private int m_nBtnHeight;
		/// <summary>
		/// Top margin above the first button, and above the first tile row inside the image panel.
		/// </summary>
		private int m_nHeader;
        private int m_nButtonGap;
        private int m_nImageHeight;
        private int m_nMinImageWidth;
        /// <summary>
        /// Starting tile image height; ShowProductImages raises it to m_nImageHeight when that is
        /// larger, so with the defaults images get 80 pixels plus the 20-pixel name strip.
        /// </summary>
        private int m_nRcuImageHeight;
        private int m_nNameHeight;
        private int m_nImageSpace;
        private int m_nLeftMargin;
		/// <summary>
		/// Number of buttons built by the last InitializeItemsArea, equal to m_alTabs.Count.
		/// </summary>
		private int m_nTabs;
		/// <summary>
		/// The framed holder is placed at the open button's slot, with the button brought in front
		/// over its top strip; the inner m_ImagePanel scrolls and holds the tiles.
		/// </summary>
		private System.Windows.Forms.Panel m_ImagePanelHolder;
		private System.Windows.Forms.Panel m_ImagePanel;
		/// <summary>
		/// Raised by Item_MouseUp after a left or right click on a tile, whether or not the
		/// selection actually changed.
		/// </summary>
		public event OnSelectedItemChangedEvent SelChangedEvent;
		
		/// <summary>
		/// Width given to the holder when it is first created.
		/// </summary>
		private int m_nImagePanelWidth;
		/// <summary>
		/// Tab keys: the source type names from TSourceFactory followed by the RCU and Room enum
		/// values; each button's Name and Text come from ToString of its entry.
		/// </summary>
		private ArrayList m_alTabs;
		/// <summary>
		/// ItemData for every tile currently shown; cleared and refilled by ShowProductImages and
		/// searched by the mouse handlers to map a tile back to its product.
		/// </summary>
		private ArrayList m_alProducts;
		/// <summary>
		/// Source names of the clicked button's type.
		/// </summary>
		private System.Array m_aSourceTypes;
		/// <summary>
		/// True when the last btn_Click hit the button that was already open; RepositionTabs then
		/// collapses the holder, and OnViewChanged then does not reopen any button.
		/// </summary>
		private bool m_bCloseImagePanel;
		/// <summary>
		/// Pairs a product with its source's PeldevioSource flag while tiles are being built; the
		/// flag is false for non-source types.
		/// </summary>
		private struct ProductData
		{
			public TProductDetails prodDtls;
			public bool bPeldevioProd;
		}
		private System.Drawing.Font m_Font;
		private string m_Source;
		/// <summary>
		/// One shown tile: the Label that forms it, the PictureBox placed in it for non-room
		/// products, and the product it stands for.
		/// </summary>
		private struct ItemData
		{
			public PictureBox itemPic;
			public TProductDetails itemProduct;
			public Label itemLabel;
		};
		private System.Drawing.Point m_MousePos;
		private System.Windows.Forms.Timer m_Timer;
		/// <summary>
		/// Set when Item_MouseMove starts a drag, so the Item_MouseUp that follows skips its click
		/// handling.
		/// </summary>
		private bool m_Drag;
		/// <summary>
		/// Compared by reference in ShowProductImages and Item_MouseUp, so it has to be the same
		/// TProductDetails instance the product store hands out.
		/// </summary>
		private TProductDetails m_SelectedItem;
		/// <summary>
		/// True only while OnViewChanged or Redraw call btn_Click themselves, and after a deletion;
		/// while set, clicking the already open button keeps the panel open instead of collapsing
		/// it.
		/// </summary>
		private bool m_OpenImagePanel;
		private System.Drawing.Pen m_BluePen;
		/// <summary>
		/// The single highlight strip, moved from tile to tile; it is created lazily on the first
		/// selection and set back to null on deselection.
		/// </summary>
		private System.Windows.Forms.Label m_nameLabel;
		private System.Windows.Forms.ToolTip m_toolTip;
		/// <summary>
		/// When true, the context menu disables Edit and Delete for every source.
		/// </summary>
		private bool m_Ixtavo1Mode;

		/// <summary>
		/// Sets the layout of the tab buttons and product images. Rows are m_nImageSpace apart,
		/// which leaves room for the tallest image plus its name strip. The timer interval lies
		/// between the 100 ms that Item_MouseMove needs for a drag and the 200 ms below which
		/// Item_MouseUp counts a click. The tabs themselves are built once a document is shown
		/// (OnViewChanged).
		/// </summary>
		public TItemsArea()
		{
			this.components = new System.ComponentModel.Container();
			InitializeComponent();
			InitializeContextMenu();

			m_nBtnHeight = 24;
			m_nHeader = 10;
			m_nButtonGap = 2;
			m_nImageHeight = 80;
			m_nMinImageWidth = 120;
			m_nRcuImageHeight = 60;
			m_nNameHeight = 20;
			m_nImageSpace = 120;
			m_nLeftMargin = 10;
			// InitializeComponent has already set the size to 216 x 424, so this gives 196.
			m_nImagePanelWidth = this.Width - 20;

			m_Font = new System.Drawing.Font("Arial", 9F);
			// Key passed to GetItemType so that every source-type tab loads all Source products
			// and then filters them by SourceType.
			m_Source = "Source";
			m_alProducts = new ArrayList();
			m_MousePos = new System.Drawing.Point(0, 0);

			// Created inside components so that Dispose releases it; the mouse handlers only start
			// and stop it and read its Interval.
			m_Timer = new System.Windows.Forms.Timer(this.components);
			m_Timer.Interval = 150;
		}

		/// <summary>
		/// Disposes the container, and with it the timer, before the base view is disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		protected override void OnResize (EventArgs e)
		{
			base.OnResize (e);
		}

		/// <summary>
		/// The GiveFeedback handler turns off default drag cursors for drags started from this
		/// control.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// TItemsArea
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Name = "TItemsArea";
			this.Size = new System.Drawing.Size(216, 424);
			this.GiveFeedback +=new GiveFeedbackEventHandler(TItemsArea_GiveFeedback);
		}

		/// <summary>
		/// Creates the holder and inner panel on the first call and only clears the tiles on later
		/// calls. It then removes every other child, which is every old button, and adds one flat
		/// button per tab at y = m_nHeader + i*(m_nButtonGap + m_nBtnHeight); with the defaults
		/// button 2 lands at 10 + 2*26 = 62.
		/// </summary>
		private void InitializeItemsArea()
		{
			// focus but keep keyboard focus
			this.Parent.Focus();

			if (m_ImagePanelHolder == null)
			{
				// create item area component
				m_ImagePanelHolder = new Panel();
				m_ImagePanelHolder.Width = m_nImagePanelWidth;
				m_ImagePanelHolder.BackColor = SystemColors.Window;
				m_ImagePanelHolder.BorderStyle = BorderStyle.FixedSingle;
				m_ImagePanelHolder.Anchor = AnchorStyles.None;
				// Zero size keeps the holder invisible until a button opens it.
				m_ImagePanelHolder.Size = new Size(0, 0);
				this.Controls.Add(m_ImagePanelHolder);

				m_ImagePanel = new Panel();
				m_ImagePanel.AutoScroll = true;
				m_ImagePanel.BackColor = SystemColors.Window;
				m_ImagePanel.BorderStyle = BorderStyle.None;
				m_ImagePanel.Size = new Size(0, 0);
				m_ImagePanel.Anchor = AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right|AnchorStyles.Top;
				m_ImagePanel.MouseHover +=new EventHandler(ItemsArea_MouseHover);
				m_ImagePanelHolder.Controls.Add(m_ImagePanel);
			}
			else
			{
				m_ImagePanel.Controls.Clear();
			}

			// clear special area for image display
			ArrayList arr = new ArrayList();
			foreach(Control c in this.Controls)
			{
				if (c != m_ImagePanelHolder)
				{
					arr.Add(c);
				}
			}

			// remove focus to ensure controls are released
			m_ImagePanelHolder.Select();
			
			foreach(Control cnt in arr)
			{
				this.Controls.Remove(cnt);
			}

			m_ImagePanelHolder.Height = 0;

			// clear button area
			m_nTabs = 0;
			m_nBtnWidth = this.Width-20;

			// RCU and Room are appended only when at least one product of that kind exists, so the
			// tab order is the source types, then RCU, then Room.
			m_alTabs = TSourceFactory.Instance.GetSourceTypes(false);
			if (TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.RCU).Count > 0)
				m_alTabs.Add(TProductDetails.ItemTypes.RCU);
			if (TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.Room).Count > 0)
				m_alTabs.Add(TProductDetails.ItemTypes.Room);
			m_nTabs = m_alTabs.Count;

			// create buttons			
			for (int i=0; i<m_nTabs; i++)
			{
				Button btn = new Button();
				btn.Name = m_alTabs[i].ToString();
				btn.Size = new Size(m_nBtnWidth, m_nBtnHeight);
				btn.Anchor = AnchorStyles.Left|AnchorStyles.Top|AnchorStyles.Right;
				btn.Text = btn.Name;
				btn.Location = new Point(m_nLeftMargin, m_nHeader+(i*(m_nButtonGap+m_nBtnHeight)));
				btn.FlatStyle = FlatStyle.Flat;
				btn.Click += new EventHandler(btn_Click);				
				this.Controls.Add(btn);
			}
		}

		/// <summary>
		/// Edit sits at index 0 and Delete at index 1; their Enabled states are set per product
		/// before each display.
		/// </summary>
		private void InitializeContextMenu() 
		{
			// create context menu
			m_contextMenu = new ContextMenu();
			this.mnuEdit = new MenuItem();
			this.mnuDelete = new MenuItem();			
			
			m_contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {  mnuEdit, mnuDelete});
			this.mnuEdit.Index = 0;
			this.mnuEdit.Text = "Edit";
			this.mnuEdit.Click += new EventHandler(this.mnuEdit_Click);

			this.mnuDelete.Index = 1;
			this.mnuDelete.Text = "Delete";
			this.mnuDelete.Click += new EventHandler(this.mnuDelete_Click);
		}

		/// <summary>
		/// Remembers the open button's text, rebuilds every button, and then clicks the matching
		/// new button with m_OpenImagePanel set so that it reopens instead of toggling closed.
		/// Nothing is reopened when the panel was last collapsed or has never been created, and the
		/// whole step is skipped while the view has no parent.
		/// </summary>
		protected override void OnViewChanged(Peldevio.ApplicationBlocks.DocumentView.TDocumentChangedEventArgs e)
		{
			// initialise components - buttons etc
			base.OnViewChanged (e);
			if (this.Parent != null)
			{
				this.Parent.Focus();
				// are any buttons open - save their source
				string openBtn = null;
				if (!m_bCloseImagePanel)
				{
					if (m_ImagePanelHolder != null)
					{
						// After RepositionTabs the open button sits one pixel inside the holder
						// and in front of it, so a hit test two pixels in from the holder's corner
						// lands on that button.
						Control btn = this.GetChildAtPoint(new Point(m_ImagePanelHolder.Location.X+2, m_ImagePanelHolder.Location.Y+2));
						if ((btn != null) && (btn.GetType() == typeof(Button)))
						{
							openBtn = ((Button)btn).Text;
						}
					}
				}
				
				// (re)create the buttons and image panel
				InitializeItemsArea();

				// expand open panel if it exists
				foreach (Control c in this.Controls)
				{
					if (c.GetType() == typeof(Button))
					{
						if (((Button)c).Text == openBtn)
						{							
							// opened buttons are stored on panel holder
							m_OpenImagePanel = true;
							btn_Click(c, null);
							m_OpenImagePanel = false;
							break;
						}
					}
				}
			}            
		}

		/// <summary>
		/// Maps the five known button names to item types. Any other string, which includes every
		/// source type name from TSourceFactory, falls back to Source.
		/// </summary>
		public TProductDetails.ItemTypes GetItemType(string type)
		{
			switch (type)
			{
				case "RCU":
					return TProductDetails.ItemTypes.RCU;
				case "Driver":
					return TProductDetails.ItemTypes.Driver;
				case "Receiver":
					return TProductDetails.ItemTypes.Receiver;
				case "Source":
					return TProductDetails.ItemTypes.Source;
				case "Room":
					return TProductDetails.ItemTypes.Room;
			}
			return TProductDetails.ItemTypes.Source;
		}

		/// <summary>
		/// Inverse of GetItemType for the five listed types; any other enum value, such as
		/// DedicatedAmp, gives null.
		/// </summary>
		private string GetItemTypeString(TProductDetails.ItemTypes item)
		{
			string str = null;
			switch(item)
			{
				case TProductDetails.ItemTypes.RCU:
					str = "RCU";
					break;
				case TProductDetails.ItemTypes.Driver:
					str = "Driver";
					break;
				case TProductDetails.ItemTypes.Receiver:
					str = "Receiver";
					break;
				case TProductDetails.ItemTypes.Source:
					str = "Source";
					break;
				case TProductDetails.ItemTypes.Room:
					str = "Room";
					break;
			}
			return str;
		}

		/// <summary>
		/// Moves the holder to the clicked button's slot and works out the height left for the open
		/// panel: the control height minus the header and the other buttons. For example, 424 high
		/// with 4 tabs gives 424 - (10 + 3*26) = 336. The holder's Y is compared before and after
		/// the move, so a second click on the open button collapses it.
		/// </summary>
		private void btn_Click(object sender, EventArgs e)
		{
			int nCnt = 0;
			int nBtnHeight = 0;
			int nPanelY = 0;

			string btnName = ((Button)sender).Name;

			// house keeping - remove image controls
			m_ImagePanel.Controls.Clear();

			// capture panel start Y
			nPanelY = m_ImagePanelHolder.Location.Y;

			// get all source items
			m_aSourceTypes = TSourceFactory.Instance.GetSourceNamesOfType(btnName);
						
			// get product item count
			nCnt = m_aSourceTypes.Length;

			// no sources found, check id RCU
			if (nCnt == 0)
			{
				TProductDetails.ItemTypes type = GetItemType(btnName);
				Hashtable hashTable = TProducts.Instance.GetProductsOfType(type);
				nCnt = hashTable.Count;
			}
			
			// size the panel
			// height left for the open panel
			nBtnHeight = this.Height - (m_nHeader + ((m_alTabs.Count-1)*(m_nBtnHeight+m_nButtonGap)));
						
			// get button clicked index
			int nIndex = GetButtonIndex(sender);
			m_ImagePanelHolder.Location = new Point(m_nLeftMargin, m_nHeader+(nIndex*(m_nBtnHeight+m_nButtonGap)));

			// reposition main area
			m_ImagePanel.Location = new Point(1, m_nBtnHeight+1);

			// panel open or clicking another button?
			if (nPanelY == m_ImagePanelHolder.Location.Y && !m_OpenImagePanel)
				m_bCloseImagePanel = true;
			else
				m_bCloseImagePanel = false;

			// tabs should be button aligned
			RepositionTabs(((Button)sender).Name, nBtnHeight);
		}

		/// <summary>
		/// Walks the buttons in tab order from the first one and restacks them 26 pixels apart,
		/// resetting every control's colours. If the selected button is open, it sizes the holder
		/// to that button's width by panelHeight, highlights the button, fills the tiles and shifts
		/// each later button down by panelHeight - m_nBtnHeight; if it is closing, the holder
		/// collapses instead.
		/// </summary>
		private void RepositionTabs(string btnName, int panelHeight)
		{
			Point pt = new Point(m_nLeftMargin+1, m_nHeader+1);
			int nPos = 0;
			Control btnSelected = null;
			bool bUpdateImages = false;

			// any class but setting min panel height to 150
			if (panelHeight<150 && !m_bCloseImagePanel)
			{
				bUpdateImages = true;
				panelHeight = 150;
			}

			Control c = null;
			
			// reset image panel
			m_ImagePanelHolder.Height = 0;

			// get first child control
			c = (Button)GetChildAtPoint(pt);
			if (c == null)
			{
				foreach (Control child in this.Controls)
				{
					if (child is Button)
					{
						c = child;
						break;
					}
				}
			}

			while(c != null)
			{				
				if (c.GetType() == typeof(Button))
				{
					if (c.Name == btnName)
						btnSelected = (Button)c;
					c.Location = new Point(m_nLeftMargin, m_nHeader + (nPos*(m_nButtonGap+m_nBtnHeight))); 
					c.Size = new Size(this.ClientRectangle.Width-20, m_nBtnHeight);
					c.Anchor = AnchorStyles.Left|AnchorStyles.Top|AnchorStyles.Right;
					nPos++;
				}
				c.BackColor = SystemColors.Window;
				c.ForeColor = SystemColors.WindowText;
				// GetNextControl follows tab order, so non-button children such as the holder also
				// get their colours reset without taking a slot.
				c = GetNextControl(c, true);
			}
			
			// show panel if opened button is clicked
			if (btnSelected != null)
			{
				// Collapsing moves the holder to the top at zero size with no anchors, so it
				// neither shows nor follows resizing.
				if (m_bCloseImagePanel)
				{
					m_ImagePanelHolder.Location = new Point(m_ImagePanelHolder.Location.X, 0);
					m_ImagePanelHolder.Size = new Size(0,0);
					m_ImagePanelHolder.Anchor = AnchorStyles.None;					
				}
				else
				{
					// budge down button to make space for image panel
					m_ImagePanelHolder.Size = new Size(((Button)btnSelected).Width, panelHeight);					
					//if bUpdateImages == true, i.e. panel height set to 150, then
					//we need to fix it to the images that are on it
					if (!bUpdateImages)
						m_ImagePanelHolder.Anchor = AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right|AnchorStyles.Top;
					else
						m_ImagePanelHolder.Anchor = AnchorStyles.Left|AnchorStyles.Top|AnchorStyles.Right;

					// The inner panel is 4 narrower and button height + 2 shorter than the holder:
					// for a 196-wide button and a panelHeight of 336 it is 192 x 310. The button
					// is then shrunk by 2 and moved by one pixel so that it sits inside the
					// holder's border.
					m_ImagePanel.Size = new Size(((Button)btnSelected).Width-4, panelHeight-((Button)btnSelected).Height-2);
					((Button)btnSelected).BackColor = TPeldevioColors.PeldevioBlue;
					((Button)btnSelected).ForeColor = this.BackColor;
					((Button)btnSelected).Size = new Size(((Button)btnSelected).Width-2, m_nBtnHeight);
					((Button)btnSelected).Location = new Point(((Button)btnSelected).Location.X + 1, ((Button)btnSelected).Location.Y + 1);

					// add images of products - reload every time, may be driver                        
					m_ImagePanel.Controls.Clear();

					// populate panel with images for panel RH side
					ShowProductImages(btnSelected.Name);
				}
				// Only buttons after the selected one in tab order are moved down below the open
				// panel.
				c = GetNextControl(btnSelected, true);

				while(c != null)
				{
					if (c.GetType() == typeof(Button))
					{							
						// move previous buttons below larger rect
						if (!m_bCloseImagePanel)
							c.Location = new Point(c.Location.X, c.Location.Y + panelHeight - m_nBtnHeight);
						else
							c.Location = new Point(c.Location.X, c.Location.Y);
					
						// move close buttons
						if (m_bCloseImagePanel || bUpdateImages)
							c.Anchor = AnchorStyles.Left|AnchorStyles.Top|AnchorStyles.Right;
						else
							c.Anchor = AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;

						nPos++;
						c = GetNextControl(c, true);
					}
				}
				// Brings the button in front of the holder, whose top strip it covers.
				btnSelected.BringToFront();
			}
		}

		/// <summary>
		/// Returns the zero-based position of the button whose Name equals the sender's, counting
		/// buttons in tab order from the first; returns -1 if none matches.
		/// </summary>
		private int GetButtonIndex(object sender)
		{
			Point pt = new Point(m_nLeftMargin, m_nHeader);
			int nPos = 0;
			int nIndex = -1;

			Control c = GetChildAtPoint(pt);
			if (c == null)
			{
				foreach (Control child in this.Controls)
				{
					if (child is Button)
					{
						c = child;
						break;
					}
				}
			}
			

			while(c != null)
			{				
				if (c.GetType() == typeof(Button))
				{
					if (((Button)sender).Name == c.Name)
						nIndex = nPos;
					nPos++;
				}
				c = GetNextControl(c, true);
			}
			return nIndex;
		}

		/// <summary>
		/// Builds one tile per product of the given tab and lays them out in rows nImageSpace
		/// apart. For a source-type tab it keeps the non-embedded Source products with that
		/// SourceType, and nRow starts at the number of PeldevioSource ones so that other sources
		/// fill the rows after them. For example, 3 such sources in fixed rows plus 2 others put
		/// the others at rows 3 and 4.
		/// </summary>
		private void ShowProductImages(string type)
		{
			// guard against shutdown, arrives here when disposing
			if (this.Disposing)
				return;

			TRoom library = null;
			Hashtable hashTable;

			// set image panel size according to type
			int nItems;
			int nRow = 0;
			int nLeft = 0;
			int nImageSpace = m_nImageSpace;
			int nImageWidth = m_nMinImageWidth;
			int nImageHeight = m_nRcuImageHeight;
			bool bMoveBtnsLeft = false;
			ArrayList products = new ArrayList();
			
			// get items
			products.Clear();
			m_alProducts.Clear();
			if ((GetItemType(type) != TProductDetails.ItemTypes.RCU) && (GetItemType(type) != TProductDetails.ItemTypes.Driver) &&
				(GetItemType(type) != TProductDetails.ItemTypes.Receiver) && (GetItemType(type) != TProductDetails.ItemTypes.DedicatedAmp) && 
				(GetItemType(type) != TProductDetails.ItemTypes.Room))
			{
				// embedded sources are filtered out here, Peldevio sources are counted
				hashTable = TProducts.Instance.GetProductsOfType(GetItemType(m_Source));
				ICollection keys = hashTable.Values;
				foreach (TProductDetails p in keys)
				{
					TSourceDetails source = TSourceFactory.Instance.GetSourceDetails(p);
					if ((source.SourceType == type) && !source.IsEmbedded)
					{
						ProductData pd = new ProductData();
						pd.prodDtls = p;
						pd.bPeldevioProd = source.PeldevioSource;
						products.Add(pd);
						if (source.PeldevioSource)
							nRow++;
					}
				}
			}
			else
			{
				hashTable = TProducts.Instance.GetProductsOfType(GetItemType(type));
				foreach (TProductDetails p in hashTable.Values)
				{
					ProductData pd = new ProductData();
					pd.prodDtls = p;
					pd.bPeldevioProd = false;
					products.Add(pd);
				}
			}

			// get products count
			nItems = products.Count;
			string fullpath = TDataStore.Instance.FullPath;
			
			// reposition everything depending on panel size and number of products
			if (m_ImagePanel.Height >= nItems*nImageSpace)
			{
				if (m_ImagePanel.Width > m_nMinImageWidth)
				{
					nLeft = (m_ImagePanel.Width - m_nMinImageWidth)/2;
					bMoveBtnsLeft = false;
				}
				else
				{
					nLeft = m_ImagePanel.Width/10;
					bMoveBtnsLeft = true;
				}
			}
			else
			{
				// need to move list to fit the scrollbar
				if (m_ImagePanel.Width > m_nMinImageWidth+20)
				{
					nLeft = (m_ImagePanel.Width - m_nMinImageWidth-20)/2;
				}
				else
				{
					nLeft = m_ImagePanel.Width/10;
				}
				bMoveBtnsLeft = true;
			}

			// size images
			if (m_nImageHeight > nImageHeight)
				nImageHeight = m_nImageHeight;

			// Room tiles are larger: rows 150 apart, 100 (+20) high and 80% of the panel width, so
			// a 192-wide panel gives width 153 and left 19.
			if (GetItemType(type) == TProductDetails.ItemTypes.Room)
			{
				nImageSpace = 150;
				nImageHeight = 100;
				nImageWidth = (int)(0.8 * m_ImagePanel.Width);
				nLeft = m_ImagePanel.Width/10;
			}

			// add name label size for pass through sources
			nImageHeight += m_nNameHeight;
			
			foreach(ProductData p in products)
			{
				PictureBox picBox = new PictureBox();
				ItemData item = new ItemData();
				item.itemPic = picBox;
				item.itemProduct = p.prodDtls;
				item.itemLabel = new Label();
				item.itemLabel.MouseDown += new MouseEventHandler(this.Item_MouseDown);
				item.itemLabel.MouseUp += new MouseEventHandler(this.Item_MouseUp);
				item.itemLabel.MouseMove += new MouseEventHandler(this.Item_MouseMove);
				
				// trim _x from peldevio source names
				string strName = GetName(p.prodDtls.ProductName);
				item.itemLabel.Text = strName;
				item.itemLabel.Name = p.prodDtls.ProductName;
				item.itemLabel.Font = m_Font;

				if (bMoveBtnsLeft)
			        item.itemLabel.Size = new Size(nImageWidth+nLeft, nImageHeight);
				else
					item.itemLabel.Size = new Size(nImageWidth, nImageHeight);
                    
				// known products have fixed rows, all others follow them
				switch (item.itemLabel.Text)
				{
					case "SONDEK CD12":
					case "AKURATE TUNER":
					case "PHONO":
					case "SONDEK LP12":
					case "UNIDISK":
						item.itemLabel.Location = new Point(nLeft, m_nHeader);
						nRow--;
						break;
					case "AKURATE CD":
					case "PEKIN":
					case "UNSUPPORTED":
						item.itemLabel.Location = new Point(nLeft, m_nHeader + nImageSpace);
						nRow--;
						break;
					case "IKEMI":
					case "KREMLIN":
					case "RC5 UNSUPPORTED":
						item.itemLabel.Location = new Point(nLeft, m_nHeader + (2*nImageSpace));
						nRow--;
						break;
					case "MAJIK CD":
					case "KUDOS":
						item.itemLabel.Location = new Point(nLeft, m_nHeader + (3*nImageSpace));
						nRow--;
						break;
					case "GENKI":
					case "LOEWE":
						item.itemLabel.Location = new Point(nLeft, m_nHeader + (4*nImageSpace));
						nRow--;
						break;
					case "KARIK":
						item.itemLabel.Location = new Point(nLeft, m_nHeader + (5*nImageSpace));
						nRow--;
						break;
					case "MIMIK":
						item.itemLabel.Location = new Point(nLeft, m_nHeader + (6*nImageSpace));
						nRow--;
						break;
					case "KIVOR":
						item.itemLabel.Location = new Point(nLeft, m_nHeader + (7*nImageSpace));
						nRow--;
						break;
					case "LOEWE CD":
						item.itemLabel.Location = new Point(nLeft, m_nHeader + (8*nImageSpace));
						nRow--;
						break;
					// Every fixed-row case above decrements nRow to cancel the increment at the
					// end of the loop, so only products in this default branch advance the row
					// counter.
					default:
						item.itemLabel.Location = new Point(nLeft, m_nHeader + (nRow*nImageSpace));
						break;
				}

				item.itemLabel.TextAlign = ContentAlignment.BottomCenter;

				// add image to bottom, add name to top if rcu
				if (GetItemType(type) == TProductDetails.ItemTypes.Room)
				{					
					// A room with no library entry gets a tile showing only its name.
					library = TRoomLibrary.Instance.GetRoom(p.prodDtls);
					if (library != null)
					{
						Panel smallRoom = new Panel();
						item.itemLabel.Controls.Add(smallRoom);

						item.itemLabel.Anchor = AnchorStyles.Left|AnchorStyles.Right|AnchorStyles.Top;
						
						// The miniature room fills the tile above the name strip; its clicks and
						// drags go to the same handlers as the tile.
						smallRoom.Size = new Size(item.itemLabel.Size.Width, item.itemLabel.Size.Height-m_nNameHeight);
						smallRoom.AutoScroll = true;
						smallRoom.BorderStyle = BorderStyle.FixedSingle;
						DrawLibRoom(smallRoom, library);
						smallRoom.Location = new Point(0,0);
						smallRoom.Dock = DockStyle.Top;
						smallRoom.MouseDown += new MouseEventHandler(this.Item_MouseDown);
						smallRoom.MouseUp += new MouseEventHandler(this.Item_MouseUp);
						smallRoom.MouseMove += new MouseEventHandler(this.Item_MouseMove);
						smallRoom.Parent = item.itemLabel;
						if (library.IsMainRoom)
							item.itemLabel.Text += " [Main]";
					}
				}
				else
				{
					// The picture fills the tile above the 20-pixel name strip, centred without
					// scaling.
					item.itemLabel.Controls.Add(picBox);
					picBox.Image = TImageCache.Instance.GetImage(p.prodDtls.ImageName);						
					picBox.Name = p.prodDtls.ProductName;
					picBox.Size = new Size(nImageWidth, nImageHeight-m_nNameHeight);
					picBox.SizeMode = PictureBoxSizeMode.CenterImage;
					picBox.Location = new Point(0, 0);
					picBox.MouseDown += new MouseEventHandler(this.Item_MouseDown);
					picBox.MouseUp += new MouseEventHandler(this.Item_MouseUp);
					picBox.MouseMove += new MouseEventHandler(this.Item_MouseMove);
					picBox.Parent = item.itemLabel;
					ToolTip toolTip = new ToolTip();
					toolTip.AutoPopDelay = 5000;
					toolTip.InitialDelay = 1000;
					toolTip.ReshowDelay = 500;
					toolTip.ShowAlways = true;
					toolTip.SetToolTip(item.itemLabel, item.itemLabel.Text);
					toolTip.SetToolTip(item.itemPic, item.itemLabel.Text);
				}

				// add to panel
				m_ImagePanel.Controls.Add(item.itemLabel);	
				m_alProducts.Add(item);

				// if item selected, highlight
				if (m_SelectedItem == item.itemProduct)
				{
					m_nameLabel.Parent = item.itemLabel;
					item.itemLabel.Controls.Add(m_nameLabel);
				}
				item.itemLabel.BackColor = SystemColors.Window;
				item.itemLabel.ForeColor = SystemColors.WindowText;

				nRow++;
			}

			// add margin bottom
			Panel endPanel = new Panel();
			endPanel.Size = new Size(nImageWidth, m_nHeader);
			endPanel.Location = new Point(nLeft, m_nHeader+(nRow*m_nImageSpace));
			endPanel.ForeColor = SystemColors.Window;
			m_ImagePanel.Controls.Add(endPanel);
		}

		/// <summary>
		/// Scans rightwards along y = m_nHeader + 1 until a child is hit, stopping at the control's
		/// width. It then walks the children in tab order, sets each button to Width - 20 (or half
		/// the width if that is not positive), and reopens the highlighted button through btn_Click
		/// with m_OpenImagePanel set.
		/// </summary>
		private void Redraw()
		{
			Button btnSelected = null;
			Control c = null;
			int nWidth = 0;
			int nOffset = 1;
			Point pt = new Point(nOffset,m_nHeader+1);

			while (this.GetChildAtPoint(pt) == null)
			{
				if (nOffset >= this.Width)
					break;
				nOffset++;
				pt = new Point(nOffset,m_nHeader+1);
				c = (Button)GetChildAtPoint(pt) ;
			};
			
			while(c != null)
			{				
				if (c.GetType() == typeof(Button))
				{
					nWidth = this.Width - 20;
					if (nWidth > 0)
						c.Width = nWidth;
					else
						c.Width = this.Width/2;
					if (((Button)c).BackColor == TPeldevioColors.PeldevioBlue)
						btnSelected = (Button)c;
				}
				c = GetNextControl(c, true);
			}
			if (btnSelected != null)
			{
				// clear images
				m_ImagePanel.Controls.Clear();	
				
				m_OpenImagePanel = true;
				btn_Click(btnSelected, null);				
				m_OpenImagePanel = false;
			}
		}

		/// <summary>
		/// Starts the click-or-drag sequence; Item_MouseMove and Item_MouseUp both stop the timer.
		/// </summary>
		private void Item_MouseDown(object sender, MouseEventArgs e)
		{
			// timer allows us to seperate drag from click
			this.m_Timer.Start();
			
			// cache start pos
			m_MousePos.X = e.X;
			m_MousePos.Y = e.Y;
			m_Drag = false;
		}

		/// <summary>
		/// Resolves the sender to its tile Label: a PictureBox goes to its parent, a 20-high Label
		/// (the highlight strip) to its tile, and a Panel inside a Label to that Label. This covers
		/// images in the miniature room too (PictureBox to Panel to Label).
		/// </summary>
		private void Item_MouseUp(object sender, MouseEventArgs e)
		{
			int DELTA = 0;
			// stop timer, mouse has been released
			this.m_Timer.Stop();			
			TProductDetails product = null;
			
			Control ctrl = (Control)sender;
			if (ctrl is PictureBox)
			{
				ctrl = ctrl.Parent;
			}
			if ((ctrl is Label) && (ctrl.Height == m_nNameHeight))
				ctrl = ctrl.Parent;
			if ((ctrl is Panel) && (ctrl.Parent is Label))
				ctrl = ctrl.Parent;

			// find selected product information
			if ((m_Timer.Interval < 200) && (m_Drag == false))
			{
                Point pt = new Point(e.X, e.Y);
				for (int x=0; x<m_alProducts.Count; x++)
				{
					ItemData item = (ItemData)m_alProducts[x];
					if (((Label)ctrl) == item.itemLabel)
					{
						product = item.itemProduct;
						break;
					}
				}

				// left button - select current product				
				// right button - show properties
				if ((e.Button == MouseButtons.Left) || (e.Button == MouseButtons.Right))
				{
					// A second left click on the selected product deselects it: the strip is found
					// by a hit test at the bottom centre of the sender's parent and removed, and
					// m_nameLabel is dropped.
					if ((m_SelectedItem == product) && (e.Button == MouseButtons.Left))
					{
						Control selected = ((Control)((Control)sender).Parent).GetChildAtPoint(new Point(((Control)sender).Parent.Width/2, ((Control)sender).Parent.Height-1));
						if (selected == null)
							selected = ((Control)((Control)sender).Parent).GetChildAtPoint(new Point(((Control)sender).Parent.Width/2, ((Control)sender).Parent.Height-DELTA-1));
						if ((selected != null) && (selected.Height == m_nNameHeight))
							((Control)sender).Parent.Controls.Remove(selected);
						// clicking on selected item again - deselect
						m_SelectedItem = null;
						m_nameLabel = null;
					}
					else
					{
						// need to search parent control to capture
						// source name and type etc
						m_SelectedItem = product;
						for (int x=0; x<m_alProducts.Count; x++)
						{
							ItemData item = (ItemData)m_alProducts[x];
							// Products are matched by ProductName here, so each matching tile gets
							// the strip.
							if (m_SelectedItem.ProductName == item.itemProduct.ProductName)
							{
								if (m_nameLabel == null)
								{
									m_nameLabel = new Label();
									m_nameLabel.MouseDown += new MouseEventHandler(this.Item_MouseDown);
									m_nameLabel.MouseUp += new MouseEventHandler(this.Item_MouseUp);
									m_nameLabel.MouseMove += new MouseEventHandler(this.Item_MouseMove);
									m_toolTip = new ToolTip();
									m_toolTip.AutoPopDelay = 5000;
									m_toolTip.InitialDelay = 1000;
									m_toolTip.ReshowDelay = 500;
									m_toolTip.ShowAlways = true;
								}
								m_nameLabel.Parent = item.itemLabel;
								m_nameLabel.Text = item.itemLabel.Text;
								m_nameLabel.TextAlign = ContentAlignment.MiddleCenter;
								m_nameLabel.BackColor = Peldevio.ApplicationBlocks.LookAndFeel.TPeldevioColors.PeldevioBlue;
                                m_nameLabel.ForeColor = Color.White;

								// size name label according to item type
								int labelWidth;
								// Strip width is an estimate from the character count: for sources
								// and rooms it is (font size truncated + 1) per character, so size
								// 8.25 and 10 characters give 90; other types use 12 per character
								// (120). The strip is centred at the tile's bottom.
								if ((item.itemProduct.ItemType.ToString() == "Source") || (item.itemProduct.ItemType.ToString() == "Room"))
								{
									int fontSize = (int)m_nameLabel.Font.Size;
									labelWidth = ((fontSize + 1) * m_nameLabel.Text.Length);
								}
								else
									labelWidth = (12 * m_nameLabel.Text.Length);

								// set tooltip
								m_toolTip.SetToolTip(m_nameLabel, item.itemLabel.Text);

								m_nameLabel.Size = new Size(labelWidth, m_nNameHeight);
								m_nameLabel.Location = new Point((item.itemLabel.Width - labelWidth)/2, item.itemLabel.Height-m_nNameHeight);
								item.itemLabel.Controls.Add(m_nameLabel);
							}
						}
					}
					
					// notify anyone who wants to know
					TItemsAreaEventArgs iea = new TItemsAreaEventArgs(this.SelectedItem);
					if (this.SelChangedEvent != null)
						this.SelChangedEvent(this, iea);
				}

				// context menu
				if ((e.Button == MouseButtons.Right) && (product != null))
				{
					switch (product.ItemType)
					{
						case TProductDetails.ItemTypes.RCU:
							mnuEdit.Enabled = false;
							mnuDelete.Enabled = false;
							break;
						case TProductDetails.ItemTypes.Room:
							mnuEdit.Enabled = false;
							mnuDelete.Enabled = true;
							break;
						case TProductDetails.ItemTypes.Source:
							if (TSourceFactory.Instance.GetSourceDetails(product).PeldevioSource || m_Ixtavo1Mode)
							{
								mnuEdit.Enabled = false;
								mnuDelete.Enabled = false;
							} 
							else 
							{
								mnuEdit.Enabled = true;
								mnuDelete.Enabled = true;
							}
							break;
						default:
							mnuEdit.Enabled = false;
							mnuDelete.Enabled = false;
							break;
					}
					m_contextMenu.Show(ctrl, new Point(pt.X, pt.Y));
				}
			}
		}

		/// <summary>
		/// Any move with the left button down stops the timer. The sender is resolved to its tile
		/// Label (Panel to parent, PictureBox to parent and then Panel to parent, by exact type),
		/// and a Copy drag of the matching product starts. m_Drag stops the following MouseUp from
		/// acting as a click.
		/// </summary>
		private void Item_MouseMove(object sender, MouseEventArgs e)
		{
			Control ctrl = (Control)sender;
			// button is down and timer has elapsed, this must be a drag
			if (e.Button == MouseButtons.Left)
			{
				this.m_Timer.Stop();
				if (ctrl.GetType() == typeof(Panel))
				{
					ctrl = ctrl.Parent;
				}
				if (ctrl.GetType() == typeof(PictureBox))
				{
					ctrl = ctrl.Parent;
					if (ctrl.GetType() == typeof(Panel))
					{
						ctrl = ctrl.Parent;
					}
				}
				if (this.m_Timer.Interval >= 100)
				{
					// find selected product information
					for (int x=0; x<m_alProducts.Count; x++)
					{
						ItemData item = (ItemData)m_alProducts[x];
						if ((((Label)ctrl).Name == item.itemProduct.ProductName))
						{
							m_Drag = true;
							// DoDragDrop does not return until the drag operation finishes.
							this.DoDragDrop(item.itemProduct, DragDropEffects.Copy);
						}
					}
				}
			}
		}
		/// <summary>
		/// Turns off the default drag cursors for drags from this control.
		/// </summary>
		public void TItemsArea_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			e.UseDefaultCursors = false;
		}
		/// <summary>
		/// Only reachable when Edit was enabled, which happens just for non-PeldevioSource sources
		/// with Ixtavo1 mode off.
		/// </summary>
		private void mnuEdit_Click(object sender, System.EventArgs e) 
		{
			// edit source
			TSourceDetails td = TSourceFactory.Instance.GetSourceDetails(m_SelectedItem);
			TMainForm.Instance.EditThirdPartySource(td);
		}
		/// <summary>
		/// Deletes a source or room after a Yes in the confirmation box and marks the product store
		/// dirty; other item types do nothing. m_OpenImagePanel stays set afterwards, so the next
		/// btn_Click on this button reopens instead of collapsing, unless no products of the type
		/// remain.
		/// </summary>
		private void mnuDelete_Click(object sender, System.EventArgs e) 
		{
			// delete item, rcu or source
			TProductDetails product = this.SelectedItem;
			Hashtable hashTable = new Hashtable();

			switch (product.ItemType)
			{
				case TProductDetails.ItemTypes.Source:
					if (MessageBox.Show(this, "This will delete the " + product.ProductName + " source.  Do you wish to continue?", "Delete Source", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
						== DialogResult.Yes)
					{
						// source deletion
						// close current fields so reload is seen by user
						m_OpenImagePanel = true;
						TProducts.Instance.Remove(product.ProductName, product.ItemType);
						TProducts.Instance.State = TDocumentState.Dirty;
					}
					break;
				case TProductDetails.ItemTypes.Room:
					if (MessageBox.Show(this, "This will delete the " + product.ProductName + " room.  Do you wish to continue?", "Delete Room", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
						== DialogResult.Yes)
					{
						// close current fields so reload is seen by user
						m_OpenImagePanel = true;
						TProducts.Instance.Remove(product.ProductName, product.ItemType);
						TProducts.Instance.State = TDocumentState.Dirty;
					}
					break;
			}
			hashTable = TProducts.Instance.GetProductsOfType(product.ItemType);
			if (hashTable.Count == 0)
				m_OpenImagePanel = false;
		}

		/// <summary>
		/// Setting this moves neither the highlight strip nor raises SelChangedEvent.
		/// </summary>
		public TProductDetails SelectedItem
		{
			get { return m_SelectedItem; }
			set { m_SelectedItem = value; }
		}

		// make sure no item is currently selected
		public void DeselectItem()
		{
			// Clears the selection and repaints every Label in the control tree in window colours;
			// m_nameLabel itself is left in place.
			m_SelectedItem = null;
			DeselectControl(this);
		}

		/// <summary>
		/// Recurses depth-first into every child before recolouring it, so Labels nested in panels
		/// and tiles are reached as well.
		/// </summary>
		private void DeselectControl(Control control)
		{
			foreach(Control c in control.Controls)
			{
				DeselectControl(c);
				if (c.GetType() == typeof(Label))
				{
					((Label)c).BackColor = SystemColors.Window;
					((Label)c).ForeColor = SystemColors.WindowText;
				}
			}
		}

		/// <summary>
		/// Cuts the name at its first underscore: "AB_2" becomes "AB", and a name without one is
		/// returned unchanged.
		/// </summary>
		private string GetName(string name)
		{
			int pos;
			string strName = name;
			pos = name.IndexOf("_");
			if (pos > -1)
			{
				strName = name.Substring(0, pos);
			}	
			return strName;
		}
	
		private void ItemsArea_MouseHover(object sender, EventArgs e)
		{
			// focus allows keyboard to work without selecting area
			this.Focus();
		}

		/// <summary>
		/// Draws a miniature room diagram: the controller 50x20 at top centre, a dedicated
		/// amplifier to its right, RCUs as 15x15 icons 20 apart at y = 30 unless the room uses
		/// RS232 control, and a row of 50x20 source boxes 55 apart at y = 55. That row holds the
		/// controller's sources, then the amplifier's sources that have no room port, then the
		/// unplugged sources.
		/// </summary>
		public void DrawLibRoom(Panel smallRoom, TRoom room)
		{
			const int BOX_HEIGHT = 20;				// Box height including space below
			const int RCU_SIZE = 15;
			int numberOfSources = 0;						

			// add room controller
			PictureBox rc = new PictureBox();
			string image = room.RoomController.ProductDetails.ImageName;
			Image m_Img = TImageCache.Instance.GetImage(image);
			// The cast throws if the cached image is not a Bitmap.
			Bitmap m_oSmallImage = (Bitmap)m_Img;
			rc.Image = m_oSmallImage;

			rc.SizeMode = PictureBoxSizeMode.StretchImage;
			rc.Size = new Size(50, BOX_HEIGHT);
			rc.Location = new Point(smallRoom.Width/2-25, 2);
			rc.MouseDown += new MouseEventHandler(this.Item_MouseDown);
			rc.MouseMove += new MouseEventHandler(this.Item_MouseMove);
			rc.MouseUp += new MouseEventHandler(this.Item_MouseUp);
            ToolTip toolTip1 = new ToolTip();

			toolTip1.AutoPopDelay = 1000;
			toolTip1.InitialDelay = 500;
			toolTip1.ReshowDelay = 500;
			toolTip1.ShowAlways = true;
			toolTip1.SetToolTip(rc, room.RoomController.ProductDetails.ProductName);

			smallRoom.Controls.Add(rc);

			// add dedicated amplifier if used
			TController amp = room.RoomController.ControllerDetails.DedicatedAmplifier;
			if (amp != null)
			{
				numberOfSources = amp.SourceList.Count;
				PictureBox amplifier = new PictureBox();
				image = amp.ProductDetails.ImageName;
				m_Img = TImageCache.Instance.GetImage(image);
				m_oSmallImage = (Bitmap)m_Img;
				amplifier.Image = m_oSmallImage;
				amplifier.SizeMode = PictureBoxSizeMode.StretchImage;
				amplifier.Size = new Size(50, BOX_HEIGHT);
				amplifier.Location = new Point(smallRoom.Width/2+30, 2);
				amplifier.MouseDown += new MouseEventHandler(this.Item_MouseDown);
				amplifier.MouseMove += new MouseEventHandler(this.Item_MouseMove);
				amplifier.MouseUp += new MouseEventHandler(this.Item_MouseUp);
				ToolTip toolTip2 = new ToolTip();
				toolTip2.AutoPopDelay = 1000;
				toolTip2.InitialDelay = 500;
				toolTip2.ReshowDelay = 500;
				toolTip2.ShowAlways = true;
				toolTip2.SetToolTip(amplifier, amp.ProductDetails.ProductName);

				smallRoom.Controls.Add(amplifier);
			}

			// add RCUs
			if (room.RS232Control == false)
			{
				int nRcuCount = room.RcuList.Count;
				for (int n = 0; n < nRcuCount; n++)
				{
					PictureBox rcu = new PictureBox();			
					rcu.SizeMode = PictureBoxSizeMode.StretchImage;

					image = room.RcuList[n].ProductDetails.ImageName;
					m_Img = TImageCache.Instance.GetImage(image);
					m_oSmallImage = (Bitmap)m_Img;
					rcu.Image = m_oSmallImage;

					rcu.Size = new Size(RCU_SIZE, RCU_SIZE);
					rcu.Location = new Point(smallRoom.Width/2-12+(n*20), 30);
					rcu.MouseDown += new MouseEventHandler(this.Item_MouseDown);
					rcu.MouseMove += new MouseEventHandler(this.Item_MouseMove);
					rcu.MouseUp += new MouseEventHandler(this.Item_MouseUp);
                    ToolTip toolTip3 = new ToolTip();

					toolTip3.AutoPopDelay = 1000;
					toolTip3.InitialDelay = 500;
					toolTip3.ReshowDelay = 500;
					toolTip3.ShowAlways = true;
					toolTip3.SetToolTip(rcu, room.RcuList[n].ProductDetails.ProductName);
					
					smallRoom.Controls.Add(rcu);
				}
			}
			int nroomControllerSourceCnt = room.RoomController.SourceList.Count;
			int nsourcesToBeDetached = room.UnpluggedSourceList.Count;

			// Draw a small box representing each source connected to the room controller
			int leftPos = smallRoom.Width/2 - 25;
			for (int i = 0; i < nroomControllerSourceCnt; i++)
			{
				PictureBox source = new PictureBox();
				TSourceDevice sourceDevice = (TSourceDevice)room.RoomController.SourceList[i];

				image = sourceDevice.ProductDetails.ImageName;
				m_Img = TImageCache.Instance.GetImage(image);
				m_oSmallImage = (Bitmap)m_Img;
				source.Image = m_oSmallImage;

				source.Size = new Size(50, BOX_HEIGHT);
				source.Location = new Point(leftPos + (i*55), 55);
				source.SizeMode = PictureBoxSizeMode.StretchImage;
				source.MouseDown += new MouseEventHandler(this.Item_MouseDown);
				source.MouseMove += new MouseEventHandler(this.Item_MouseMove);
				source.MouseUp += new MouseEventHandler(this.Item_MouseUp);

				ToolTip toolTip3 = new ToolTip();

				toolTip3.AutoPopDelay = 1000;
				toolTip3.InitialDelay = 500;
				toolTip3.ReshowDelay = 500;
				toolTip3.ShowAlways = true;
				toolTip3.SetToolTip(source, sourceDevice.ProductDetails.ProductName);
                
				smallRoom.Controls.Add(source);
			}

			int numberOfBoxes = nroomControllerSourceCnt;

			// Draw a small box representing each source connected to the dedicated amplifier (if used)
			for (int i = 0; i < numberOfSources; i++)
			{
				TSourceDevice sourceDevice = (TSourceDevice)amp.SourceList[i];
				// "-" means the room reports no port for this source, so only amplifier sources
				// outside the controller's port list get a box.
				if (this.GetPortNbr(sourceDevice, room) == "-")
				{
					PictureBox source = new PictureBox();

					image = sourceDevice.ProductDetails.ImageName;
					m_Img = TImageCache.Instance.GetImage(image);
					m_oSmallImage = (Bitmap)m_Img;
					source.Image = m_oSmallImage;

					source.Size = new Size(50, BOX_HEIGHT);
					source.Location = new Point(leftPos + ((numberOfBoxes)*55), 55);
					source.SizeMode = PictureBoxSizeMode.StretchImage;
					source.MouseDown += new MouseEventHandler(this.Item_MouseDown);
					source.MouseMove += new MouseEventHandler(this.Item_MouseMove);
					source.MouseUp += new MouseEventHandler(this.Item_MouseUp);

                    ToolTip toolTip4 = new ToolTip();
					toolTip4.AutoPopDelay = 1000;
					toolTip4.InitialDelay = 500;
					toolTip4.ReshowDelay = 500;
					toolTip4.ShowAlways = true;
					toolTip4.SetToolTip(source, sourceDevice.ProductDetails.ProductName);
                    
					smallRoom.Controls.Add(source);
					numberOfBoxes++;
				}
			}

			// Draw a small box representing each source to be removed from the room
			for (int i = 0; i < nsourcesToBeDetached; i++)
			{
				PictureBox source = new PictureBox();
				TSourceDevice sourceDevice = room.UnpluggedSourceList[i];

				image = sourceDevice.ProductDetails.ImageName;
				m_Img = TImageCache.Instance.GetImage(image);
				m_oSmallImage = (Bitmap)m_Img;
				source.Image = m_oSmallImage;

				source.Size = new Size(50, BOX_HEIGHT);
				// Unplugged sources continue the row after all boxes drawn so far.
				source.Location = new Point(leftPos + ((i + numberOfBoxes)*55), 55);
				source.SizeMode = PictureBoxSizeMode.StretchImage;
				source.MouseDown += new MouseEventHandler(this.Item_MouseDown);
				source.MouseMove += new MouseEventHandler(this.Item_MouseMove);
				source.MouseUp += new MouseEventHandler(this.Item_MouseUp);

                ToolTip toolTip5 = new ToolTip();
				toolTip5.AutoPopDelay = 1000;
				toolTip5.InitialDelay = 500;
				toolTip5.ReshowDelay = 500;
				toolTip5.ShowAlways = true;
				toolTip5.SetToolTip(source, sourceDevice.ProductDetails.ProductName);
                
				smallRoom.Controls.Add(source);
			}
		}

		/// <summary>
		/// Returns the room's port number as decimal text, or "-" when GetPortNumber returns a
		/// negative value.
		/// </summary>
		private string GetPortNbr(TSourceDevice source, TRoom room)
		{
			string portNumber = "-";

			int nPort = room.GetPortNumber(source);

			if (nPort >= 0)
				portNumber = Convert.ToString(nPort);

			return portNumber;
		}

		/// <summary>
		/// Ixtavo1 mode flag read by the context menu logic.
		/// </summary>
		public bool Mode
		{
			set
			{
				m_Ixtavo1Mode = value;
			}
			get
			{
				return(m_Ixtavo1Mode);
			}
		}

		/// <summary>
		/// Returns the SourceModel of the first Source whose model shares the name's first three
		/// characters and equals the upper-cased name, either directly or after spacing fixes, or
		/// null when none does. For example "ab/cd" against "AB CD" turns "/" into a space, and
		/// "abcd" gets a space inserted at position 2; both then match.
		/// </summary>
		public string ValidateSourceName(string name)
		{
			// HACK - Missing embedded source images can have several charcters
			// misplaced. This is intolerable and so we need to find correct
			// questionable source name rather than relying on image lookup.

			int pos;
			string valName = null;
			string testName = name;

			// get a list of all the valid sources
			Hashtable hashTable = TProducts.Instance.GetProductsOfType(TProductDetails.ItemTypes.Source);
			ICollection keys = hashTable.Values;
			foreach (TProductDetails p in keys)
			{
				TSourceDetails source = TSourceFactory.Instance.GetSourceDetails(p);
				// Up to the first three characters are compared; a model or name shorter than
				// three characters is compared whole.
				if (string.CompareOrdinal(source.SourceModel, 0, testName.ToUpper(), 0, 3) == 0)
				{
					if (source.SourceModel == name.ToUpper())
					{
						valName = source.SourceModel;
						break;
					}
					else
					{
						// find string with shortest length
						if (source.SourceModel.Length < testName.Length)
							pos = source.SourceModel.Length;
						else
							pos = testName.Length;
						// remove any spaces from valid product model
						// + signs etc...
						for (int x = 0; x < pos; x++)
						{
							// first we need to deal with / and space character
							if ((source.SourceModel.Substring(x, 1) == " ") && (testName.Substring(x, 1) == "/"))
							{
								// transpose this is a space
								testName = testName.Replace("/", " ");
							}
							// An inserted space shifts the rest of the name right, so later
							// positions line up with the model's characters again; the loop bound
							// stays the shorter of the original lengths.
							if ((source.SourceModel.Substring(x, 1) == " ") && (!(testName.Substring(x, 1) == " ")))
							{
								// insert a space at the correct location
								testName = testName.Insert(x, " ");
							}
						}

						// If the fixed name still does not match, testName is reset so the next
						// model starts from the caller's name.
						if (source.SourceModel == testName.ToUpper())
						{
							valName = source.SourceModel;
							break;
						}
						else 
						{
							// return to name - reset testName
							testName = name;
						}
					}
				}
			}
			return valName;
		}
	}
}
