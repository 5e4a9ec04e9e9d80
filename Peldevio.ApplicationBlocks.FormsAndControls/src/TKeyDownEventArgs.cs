using System;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Argument for the KeyDown handler delegates
	/// </summary>
	public class TKeyDownEventArgs : System.EventArgs
	{
		// Virtual key code associated with the keypress
		protected int m_VirtKeyCode;

		// Extra 32-bit info associated with the keypress
		protected int m_KeyData;

        /// <summary>
        /// Read-only access to the m_VirtKeyCode field
        /// </summary>
		public int VirtKeyCode {get {return m_VirtKeyCode;}}

        /// <summary>
        /// Read-only access to the m_KeyData field
        /// </summary>
		public int KeyData {get {return m_KeyData;}}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="VirtKeyCode">Virtual key code</param>
        /// <param name="KeyData">Miscellaneous info</param>
		public TKeyDownEventArgs(int VirtKeyCode, int KeyData)
		{
			// The key code and extra data are stored unchanged as raw ints, with no validation.
			m_VirtKeyCode = VirtKeyCode;
			m_KeyData = KeyData;
		}
	}
}
