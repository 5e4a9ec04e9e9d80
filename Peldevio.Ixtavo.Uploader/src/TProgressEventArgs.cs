/*
 * Carries an integer progress value for progress events, and the value can be changed after
 * construction.
 */
using System;

namespace Peldevio.Ixtavo.Uploader
{
	public class TProgressEventArgs : EventArgs
	{
		public int Progress
		{
			get { return m_Progress; }
			set { m_Progress = value; }
		}
		private int m_Progress;


		public TProgressEventArgs( int progress)
		{
			m_Progress = progress;
		}
	}	// TProgressEventArgs
}	// Peldevio.Ixtavo.Uploader
