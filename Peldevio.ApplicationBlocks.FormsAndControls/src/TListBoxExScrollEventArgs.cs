using System;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Payload for the Scroll event
	/// </summary>
	public class TListBoxExScrollEventArgs : System.EventArgs
	{
		/// <summary>
		/// Location of the scroll 'thumb'
		/// </summary>
		protected int m_ThumbPosition;

		/// <summary>
		/// Type of scroll event
		/// </summary>
		protected int m_ScrollEventType;

        /// <summary>
        /// Read-only thumb position
        /// </summary>
		public int ThumbPosition {get {return m_ThumbPosition;}}

        /// <summary>
        /// Read-only scroll event type
        /// </summary>
        public int ScrollEventType {get {return m_ScrollEventType;}}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Position">position of the scroll 'thumb'</param>
		/// <param name="ScrollEvent">Type of scroll event</param>
		public TListBoxExScrollEventArgs(int Position, int ScrollEvent)
		{
			// Both values are stored unchanged, with no range check. The scroll type is kept as a
			// raw int rather than an enum.
			m_ThumbPosition = Position;
			m_ScrollEventType = ScrollEvent;
		}
	}
}
