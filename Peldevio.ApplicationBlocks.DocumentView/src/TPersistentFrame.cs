/*
 * MDI container form that restores its saved window placement when it loads and stores it when
 * closing, applying size and location only when the form was not maximized.
 */
using System;
using System.Windows.Forms; // Form

namespace Peldevio.ApplicationBlocks.DocumentView
{
	public abstract class TPersistentFrame : Form
	{
		public TPersistentFrame()
		{
			IsMdiContainer = true;
			Closing += new System.ComponentModel.CancelEventHandler(Frame_Closing);
			Load += new EventHandler(Frame_Load);
		}

		void Frame_Load(object sender, EventArgs e)
		{
			TPersistantFrameState s = TPersistantFrameState.Restore(this);
			// Null means there is no usable saved state, so the form keeps its designer placement.
			if (s != null)
			{
				if (s.IsMaximized)
					WindowState = FormWindowState.Maximized;
				else
				{
					Location = s.Location;
					Size = s.Size;
				}
			}
		}

		void Frame_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			TPersistantFrameState.Store(this);
		}
  }
}
