/*
 * Reports a mouse move over a TImageListBox row: the row index, the image index within that row or
 * -1 when the pointer is over spacing, the pointer position in client coordinates and the pressed
 * buttons.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	#region TMouseOverImageArgs
	public class TMouseOverImageArgs : System.EventArgs
	{
		protected int m_ItemIndex;
		protected int m_ImageIndex;
		protected MouseButtons m_Button;
		protected int m_MouseX;
		protected int m_MouseY;

		public int ItemIndex { get { return m_ItemIndex; } }
		public int ImageIndex { get { return m_ImageIndex; } }
		public MouseButtons Button { get { return m_Button; } }
		public int MouseX { get { return m_MouseX; } }
		public int MouseY { get { return m_MouseY; } }

		public TMouseOverImageArgs(int ItemIndex, int ImageIndex, Point MousePos, MouseButtons Btn)
		{
			m_ItemIndex = ItemIndex;
			m_ImageIndex = ImageIndex;
			m_MouseX = MousePos.X;
			m_MouseY = MousePos.Y;
			m_Button = Btn;
		}
	}
	#endregion	
}
