using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.Toolbars
{
	/// <summary>
	/// The small tool window that a floating TManagedToolBar lives in.
	/// </summary>
	public class TFloatingToolBar : Form
	{
		private Size m_defaultSize;

		public TFloatingToolBar()
		{
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.ControlBox = false;
		}

		/// <summary>
		/// The window's size at a client size of 0 by 0: the frame alone, used to offset the
		/// window from the cursor.
		/// </summary>
		public new Size DefaultSize
		{
			get { return m_defaultSize; }
			set { m_defaultSize = value; }
		}
	}
}
