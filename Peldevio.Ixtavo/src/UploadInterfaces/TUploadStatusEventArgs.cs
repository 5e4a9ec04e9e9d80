using System;


namespace Peldevio.Ixtavo.UploadInterfaces
{
	/// <summary>
	/// Status and message carried by upload status notifications; read-only once created.
	/// </summary>
	public class TUploadStatusEventArgs : EventArgs
	{
		private UploadStatus m_CurrentStatus;
		public UploadStatus CurrentStatus
		{
			get	{return m_CurrentStatus;}
		}

		private string m_Message;
		public string Message
		{
			get	{return m_Message;}
		}

		public TUploadStatusEventArgs(UploadStatus currentStatus, string message)
		{
			m_CurrentStatus = currentStatus;
			m_Message = message;
		}
	}
}
