/*
 * Carries, for each image TImageListBox draws, the row index, the image's position within the row,
 * the rectangle it was drawn into and the bounds of the whole row.
 */
using System;
using System.Drawing;


namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	#region TImageListBoxDrawArgs
	public class TImageListBoxDrawArgs : System.EventArgs
	{
		protected int m_ItemIndex;
		protected int m_ImageIndex;
		protected Rectangle m_ItemRect;
		protected Rectangle m_Bounds;

		
		public int ItemIndex { get { return m_ItemIndex; } }
		public int ImageIndex { get { return m_ImageIndex; } }
		public Rectangle ItemRect { get { return m_ItemRect; } }
		public Rectangle Bounds { get { return m_Bounds; } }

		public TImageListBoxDrawArgs(int ItemIndex, int ImageIndex, Rectangle ItemRect, Rectangle Bounds)
		{
			m_ItemIndex = ItemIndex;
			m_ImageIndex = ImageIndex;
			m_ItemRect = ItemRect;
			m_Bounds = Bounds;
		}
	}
	#endregion	
}
