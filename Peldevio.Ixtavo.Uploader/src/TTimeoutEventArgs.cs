/*
 * Carries an optional timeout message, which is empty rather than null when the parameterless
 * constructor is used.
 */
using System;

namespace Peldevio.Ixtavo.Uploader
{
	public class TTimeoutEventArgs : EventArgs
	{
		public string Message
		{
			get { return m_Message; }
		}
		private string m_Message = "";


		public TTimeoutEventArgs( string message )
		{
			m_Message = message;
		}

		public TTimeoutEventArgs()
		{
		}
	}	// TTimeoutEventArgs
}	// Peldevio.Ixtavo.Uploader
