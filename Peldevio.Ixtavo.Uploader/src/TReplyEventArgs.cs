/*
 * Carries a command's reply text, which TPoller's reply handler reads to detect FAIL replies and
 * parse device IDs.
 */
using System;

namespace Peldevio.Ixtavo.Uploader
{
	public class TReplyEventArgs : EventArgs
	{
		public string Reply
		{
			get { return m_Reply; }
			set { m_Reply = value; }
		}
		private string m_Reply;


		public TReplyEventArgs( string reply )
		{
			m_Reply = reply;
		}
	}	// TReplyEventArgs
}	// Peldevio.Ixtavo.Uploader
