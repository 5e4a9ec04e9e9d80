/*
 * Event data carrying an upload progress value, fixed at construction and read-only.
 */
using System;


namespace Peldevio.Ixtavo.UploadInterfaces
{
	public class TUploadProgressEventArgs : EventArgs
	{
		private int m_Progress;
		public int Progress
		{
			get	{return m_Progress;}
		}

		public TUploadProgressEventArgs(int progress)
		{
			m_Progress = progress;
		}
	}
}
