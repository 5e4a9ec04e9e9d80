/*
 * Draws one image, or a row of images, per entry of an owner-drawn, variable-height list box and
 * reports which image the mouse is over. Each listbox row holds only its collection index; the
 * images live in a TBaseImageList whose events, wired in Initialise, keep the rows, a per-row
 * height cache and the resize flag in step. OnMeasureItem sizes and caches each row, OnDrawItem
 * places images from those cached heights, and OnMouseMove hit-tests the same horizontal layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Summary description for TImageListBox.
	/// </summary>
	public class TImageListBox : TListBoxEx
	{
		// Spacing used when drawing images in a list box
		protected int m_VerticalSpacing;
		protected int m_HorizontalSpacing;

		// Holds image lists
		protected TBaseImageList m_Items;
		// Condition for allowing multiple images per index
		protected bool m_MultipleImagesPerIndex;

		// Condition for resizing up
		protected bool m_ResizeUp;
		/// <summary>
		/// Set once the client size has been adjusted; cleared by any add, insert or remove and by
		/// setting ResizeUp, so a later draw may adjust again.
		/// </summary>
		protected bool m_Resized;
		
		// Client size restored when the items are cleared
		protected Size m_OriginalClientSize;

		// Highlighing support
		protected int m_HighlightIndex;

		// Holds heights for each item in the listbox
		protected ArrayList m_itemHeightList;

		///////////// Properties /////////////
		public int VerticalSpacing { get { return m_VerticalSpacing; } set { if (value < 0) { m_VerticalSpacing = 0; return; } m_VerticalSpacing = value; } }
		public int HorizontalSpacing { get { return m_HorizontalSpacing; } set { if (value < 0) { m_HorizontalSpacing = 0; return; } m_HorizontalSpacing = value; } }
		public TBaseImageList Items { get { return m_Items; } }
		/// <summary>
		/// Switching mode clears the old list, which empties the rows through the clear event, then
		/// builds the other list type and reruns Initialise, which also resets spacing to 2, the
		/// height cache, the highlight and the saved client size.
		/// </summary>
		public bool MultipleImagesPerIndex { get { return m_MultipleImagesPerIndex; } set { m_MultipleImagesPerIndex = value; if ((m_Items is TMultiImageList) && (!m_MultipleImagesPerIndex)) { m_Items.Clear(); m_Items = new TSingleImageList(); Initialise(); } else if ((m_Items is TSingleImageList) && (m_MultipleImagesPerIndex)) { m_Items.Clear(); m_Items = new TMultiImageList(); Initialise(); } } }
		public int HorizontalScrollbarHeight { get { if (HorizontalExtent > this.ClientRectangle.Width) return SystemInformation.HorizontalScrollBarHeight; else return 0; } }
		public bool ResizeUp { get { return m_ResizeUp; } set { m_ResizeUp = value; m_Resized = false; } }

		///////////// Event Delegates and Pointers /////////////
		public delegate void ImageDrawDelegate(object sender, TImageListBoxDrawArgs e);
		public event ImageDrawDelegate ImageDrawHandler = null;

		public delegate void MouseOverImageDelegate(object sender, TMouseOverImageArgs e);
		public event MouseOverImageDelegate MouseOverImageHandler = null;

		public delegate void MouseOverSpaceDelegate(object sender, TMouseOverImageArgs e);
		public event MouseOverSpaceDelegate MouseOverSpaceHandler = null;

		public TImageListBox()
		{
			m_Items = new TSingleImageList();
			m_MultipleImagesPerIndex = false;
			Initialise();
		}

		public TImageListBox(ArrayList ImageList) 
		{
			m_Items = new TSingleImageList();
			m_MultipleImagesPerIndex = false;
			Initialise();

			try 
			{
				BeginUpdate();
				Items.Add(ImageList);
				EndUpdate();
			}
			catch (Exception e)
			{
				throw new TUnableToAddImages("TImageListBox( ArrayList ImageList ) - (see nested exception)", e);
			}
		}

		/// <summary>
		/// Looks up keys 0 through Count - 1 in order, so the map must be keyed by those integers
		/// with an ArrayList of images as each value; any failure is wrapped in TUnableToAddImages.
		/// </summary>
		public TImageListBox(Hashtable ImageMap) 
		{
			m_Items = new TMultiImageList();
			m_MultipleImagesPerIndex = true;
			Initialise();
			
			try 
			{
				BeginUpdate();	
				for (int i=0; i<ImageMap.Count; i++) 
				{
					Items.Add((ArrayList)ImageMap[i]);
				}
				EndUpdate();
			}
			catch (Exception e)
			{	
				throw new TUnableToAddImages("TImageListBox( Hashtable ImageMap ) - (see nested exception)", e);
			}
		}

		public void ResetClientSize() 
		{
			this.ClientSize = m_OriginalClientSize;
		}

		protected void Initialise() 
		{
			m_itemHeightList = new ArrayList();
			m_OriginalClientSize = this.ClientSize;
			m_HighlightIndex = -1;
			this.IntegralHeight = false;
			m_Resized = false;
			m_VerticalSpacing = 2;
			m_HorizontalSpacing = 2;
			this.DrawMode = DrawMode.OwnerDrawVariable;

			if (m_Items != null) 
			{
				m_Items.AddItemHandler += new TBaseImageList.AddItemDelegate(this.OnAddItem);
				m_Items.InsertItemHandler += new TBaseImageList.InsertItemDelegate(this.OnInsertItem);
				m_Items.RemoveItemHandler += new TBaseImageList.RemoveItemDelegate(this.OnRemoveItem);
				m_Items.ClearItemsHandler += new TBaseImageList.ClearItemsDelegate(this.OnClearItems);
			}

			// Removing before adding keeps repeated Initialise calls from subscribing the same
			// handlers twice, and it leaves the three events non-null for OnDrawItem and
			// OnMouseMove, which invoke them without a check.
			ImageDrawHandler -= new ImageDrawDelegate(this.OnImageDraw);
			MouseOverImageHandler -= new MouseOverImageDelegate(this.OnMouseOverImage);
			MouseOverSpaceHandler -= new MouseOverSpaceDelegate(this.OnMouseOverSpace);
			ImageDrawHandler += new ImageDrawDelegate(this.OnImageDraw);
			MouseOverImageHandler += new MouseOverImageDelegate(this.OnMouseOverImage);
			MouseOverSpaceHandler += new MouseOverSpaceDelegate(this.OnMouseOverSpace);
		}

		public void HighlightItem(int Index)
		{
			if ((Index>=0) && (Index<Items.Count)) {
				m_HighlightIndex = Index;
			} else {
				throw new ArgumentOutOfRangeException("Index", Index, "Out of valid range");
			}
		}

		public void UnhighlightItem()
		{
			m_HighlightIndex = -1;
		}

		protected virtual void OnAddItem(object sender, TBaseImageListItemEventArgs e)
		{
			// The row stores only the collection index; the image is fetched from m_Items whenever
			// the row is measured or drawn.
			base.Items.Add(e.ItemIndex);
			m_Resized = false;
		}

		protected virtual void OnInsertItem(object sender, TBaseImageListItemEventArgs e)
		{
			// A zero placeholder shifts the later cached heights along with their rows; an index
			// past the cache is left for OnMeasureItem to append.
			if (e.ItemIndex < m_itemHeightList.Count)
			{
				m_itemHeightList.Insert(e.ItemIndex, 0);
			}
			base.Items.Insert(e.ItemIndex, e.ItemIndex);
			m_Resized = false;
		}

		protected virtual void OnRemoveItem(object sender, TBaseImageListItemEventArgs e)
		{
			base.Items.RemoveAt(e.ItemIndex);
			if (e.ItemIndex < m_itemHeightList.Count)
			{
				m_itemHeightList.RemoveAt(e.ItemIndex);
			}
			m_Resized = false;
		}

		protected virtual void OnClearItems(object sender, TBaseImageListItemEventArgs e)
		{
			if (m_Resized == true) 
			{
				ResetClientSize();
				m_Resized = false;
			}

			HorizontalExtent = 0;

			base.Items.Clear();
		}

		protected virtual void OnMouseOverImage(object sender, TMouseOverImageArgs e)
		{
		}

		protected virtual void OnMouseOverSpace(object sender, TMouseOverImageArgs e)
		{
		}
		
		protected virtual void OnImageDraw(object sender, TImageListBoxDrawArgs e)
		{
		}

		////// Protected Methods /////
		
		// This event handler overrides the one used by TListBoxEx.
		// It measures items which are then drawn later by OnDrawItem().
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			// Width sums the image widths with HorizontalSpacing before each image and once at the
			// end, and height is the tallest image plus VerticalSpacing above and below. For 16x16
			// and 32x24 images with both spacings 2, that is 16+2+32+2+2 = 54 by 24+4 = 28.
			e.ItemWidth = 0;
			e.ItemHeight = 0;
			int index = e.Index;
            
			if (m_MultipleImagesPerIndex)
			{
				// Need to run through each set of images passed to work out the maximum height per index
				ArrayList TempItemList = (ArrayList)Items.Item(index);

				foreach(Image temp in TempItemList)
				{
					if (e.ItemHeight < temp.Height)
					{
						e.ItemHeight = temp.Height;
					}

					e.ItemWidth += temp.Width;
					e.ItemWidth += m_HorizontalSpacing;
				}
				e.ItemWidth += m_HorizontalSpacing;
				e.ItemHeight += m_VerticalSpacing * 2;
			}
			else
			{
				Image TempItem = ((Image)Items.Item(index));
				e.ItemWidth = TempItem.Width;
				e.ItemHeight = TempItem.Height + (m_VerticalSpacing * 2);
			}

			// Add or update the height stored for this item
			if (index >= m_itemHeightList.Count)
			{
				m_itemHeightList.Add(e.ItemHeight);
			}
			else
			{
				m_itemHeightList[index] = e.ItemHeight;
			}

			if (HorizontalExtent < e.ItemWidth)
			{
				HorizontalExtent = e.ItemWidth;
			}
			
		}
		
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Out-of-range indexes, such as the -1 an empty list box can send, draw nothing.
			if ((e.Index<0) || (e.Index>=Items.Count)) 
			{
				return;
			}

			int index = e.Index;

			e.DrawBackground();

			int PrevPosX = 0;
			int PrevWidth = 0;

			if (m_MultipleImagesPerIndex)
			{
				ArrayList TempItemList = (ArrayList)Items.Item(index);
				PrevPosX = e.Bounds.Left;

				for (int i=0; i<TempItemList.Count; i++)
				{
					Image temp = (Image)TempItemList[i];

					// The first image starts HorizontalSpacing right of e.Bounds.Left and each
					// later one HorizontalSpacing after the previous image's right edge, matching
					// the width from OnMeasureItem.
					int CurPosX = PrevPosX + PrevWidth + m_HorizontalSpacing;
					// Y is the sum of the cached heights from TopIndex up to this row, not
					// e.Bounds.Top; with TopIndex 3, rows 3 and 4 cached at 28 and 20 and
					// VerticalSpacing 2, row 5 starts at 48 + 2 = 50.
					int CurPosY = NextItemYPos(index, TopIndex) + m_VerticalSpacing;

					Rectangle r = new Rectangle(CurPosX, CurPosY, temp.Width, temp.Height);

					e.Graphics.DrawImage(temp, r);
					ImageDrawHandler(this, new TImageListBoxDrawArgs(index, i, r, e.Bounds));

					PrevPosX = CurPosX;
					PrevWidth = temp.Width;
				}
			}
			else
			{
				Image TempImage = (Image)Items.Item(index);

				// Both branches start at e.Bounds.Left, which carries the horizontal scroll offset.
				int CurPosX = e.Bounds.Left + PrevPosX + PrevWidth + m_HorizontalSpacing;
				int CurPosY = NextItemYPos(index, TopIndex) + m_VerticalSpacing;

				Rectangle r = new Rectangle(CurPosX, CurPosY, TempImage.Width, TempImage.Height);
				e.Graphics.DrawImage(TempImage, r);
				ImageDrawHandler(this, new TImageListBoxDrawArgs(index, 0, r, e.Bounds));
			}
            
			ResizeForIntegralItems(e.Bounds);

			// Finally apply highlighting
			if (index == m_HighlightIndex)
			{
				e.Graphics.DrawRectangle(new Pen(Color.Red, 2), e.Bounds);
			} 
			else 
			{
				e.Graphics.DrawRectangle(new Pen(this.BackColor, 2), e.Bounds);
			}

		}

		protected int NextItemYPos(int index, int topIndex)
		{
			int YPos = 0;

			for (int i=topIndex; i<index; i++)
			{
				YPos += (int)m_itemHeightList[i];
			}
			
			return YPos;
		}



		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int index = base.IndexFromPoint(e.X, e.Y);

			if ((index<0) || (index>=Items.Count))
			{
				return;
			}

			int CurMousePos = e.X + HorizontalScrollBarPosition;

			ArrayList TempItemList;
			if (m_MultipleImagesPerIndex) {
				TempItemList = (ArrayList)Items.Item(index);
			} else {
				TempItemList = new ArrayList();
				TempItemList.Add((Image)Items.Item(index));
			}

			// The spans are inclusive: with HorizontalSpacing 2 and widths 16 and 32, image 0
			// covers 2..17 and image 1 covers 20..51, so X = 18 falls in a gap and raises
			// MouseOverSpaceHandler with image index -1.
			int PosX1 = HorizontalSpacing;
			int PosX2 = 0;
			int idx = 0;

			foreach(Image temp in TempItemList)
			{

				PosX2 = PosX1 + temp.Width - 1;

				if ((CurMousePos >= PosX1) && (CurMousePos <= PosX2))
				{
					MouseOverImageHandler(this, new TMouseOverImageArgs(index, idx, new Point(e.X, e.Y), e.Button));
					return;
				}

				PosX1 = PosX2 + 1 + HorizontalSpacing;
				idx++;
			}

			MouseOverSpaceHandler(this, new TMouseOverImageArgs(index, -1, new Point(e.X, e.Y), e.Button));
		}


		/// <summary>
		/// Acts only while IntegralHeight is on and no resize has happened since the items changed,
		/// and only when a drawn row reaches below the client area.
		/// </summary>
		protected void ResizeForIntegralItems(Rectangle ItemBounds)
		{
			if (this.IntegralHeight && !m_Resized)
			{
				if (!(this.ClientRectangle.Contains(ItemBounds)))
				{
					// Item does not contain the bottom line so the client rectangle needs altering
					if (this.ClientRectangle.Bottom < ItemBounds.Bottom)
					{
						int ResizeHeight = this.ClientRectangle.Bottom - HorizontalScrollbarHeight;
						
						if (m_ResizeUp)
						{
							// With client bottom 100, a 17-pixel scroll bar and a row ending at
							// 110, ResizeHeight is 83 and Leftover 27; the height grows by 27 if
							// 100 + 27 stays within the parent's client bottom, and otherwise a
							// warning box is shown.
							int Leftover = ItemBounds.Bottom - ResizeHeight;
							if ((this.ClientRectangle.Bottom + Leftover) <= Parent.ClientRectangle.Bottom)
							{
								this.ClientSize = new Size(this.ClientRectangle.Width,this.ClientRectangle.Height + Leftover);
							}
							else
							{
								MessageBox.Show(this, "Resizing the listbox control would put it outside the bounds of its parent client area", "TImageListBox resize warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
						}
						else
						{
							// With ResizeHeight 83 and a row top at 70, the height shrinks by 13;
							// a box holding one item keeps its size.
							int Leftover = ResizeHeight - ItemBounds.Top;
							if (Items.Count > 1)
							{
								this.ClientSize = new Size(this.ClientRectangle.Width,this.ClientRectangle.Height - Leftover);
							}
						}
						// Set even when the size did not change, so the check is not repeated on
						// every draw.
						m_Resized = true;
					}

				}
			}


		}
	}
}
