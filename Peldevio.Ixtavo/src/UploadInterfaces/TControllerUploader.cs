/*
 * An abstract base for controller uploaders: it keeps the controller details given at construction
 * and tracks progress and status, while subclasses implement the upload steps. Setting
 * CurrentProgress or CurrentStatus stores the value first and then raises ProgressUpdate or
 * StatusUpdate, but only if a handler is attached. Status events also carry
 * m_CurrentUploadMessage, so the message must be set before the status for the event to include
 * it.
 */
using System;
using System.Resources;
using System.Windows.Forms;


using System.Xml.Serialization;

namespace Peldevio.Ixtavo.UploadInterfaces
{
	public abstract class TControllerUploader : IUploadable
	{
		// Defines whether the current controller supports time and date lines in the Code Upload
		// Used to omit time and date lines from the upload, when code is designed
		private bool m_SupportsTimeAndDate = false; 

		protected TControllerDetails m_ControllerDetails;

		private int m_CurrentProgress = 0;
		/// <summary>
		/// Read only when CurrentStatus is set, so changing the message alone raises no event.
		/// </summary>
		protected string m_CurrentUploadMessage = "Waiting for upload to begin";
		private UploadStatus m_CurrentStatus = UploadStatus.Waiting;

		public bool SupportsTimeAndDate
		{
			get
			{
				return this.m_SupportsTimeAndDate;
			}
			set
			{
				this.m_SupportsTimeAndDate = value;
			}
		}


		public int CurrentProgress
		{
			get
			{
				return this.m_CurrentProgress;
			}
			set
			{
				// The value is not range-checked, so handlers receive whatever was stored.
				m_CurrentProgress = value;
				if (ProgressUpdate != null)
				{
					ProgressUpdate(this, new TUploadProgressEventArgs(this.m_CurrentProgress));
				}
			}
		}
		public UploadStatus CurrentStatus
		{
			get
			{
				return this.m_CurrentStatus;
			}
			set
			{
				this.m_CurrentStatus = value;
				if (StatusUpdate != null)
				{
					StatusUpdate(this, new TUploadStatusEventArgs(this.m_CurrentStatus, this.m_CurrentUploadMessage));
				}
			}
		}

		public TControllerUploader(TControllerDetails controllerDetails)
		{
			this.m_ControllerDetails = controllerDetails;
		}

		#region Abstract Methods
		public abstract void Upload();
		public abstract void UploadAbort();
		public abstract void UploadContinue();
		public abstract void UploadSkip();
		public abstract void UploadController(TInstallationDefinition installation, TRoom room);
		public abstract void UploadControllerForRoom(TInstallationDefinition installation, TRoom thisRoom, TRoom targetRoom);
		public abstract void SetTimeAndDate(TRoom room);
		public abstract void SwitchToRoom(TRoom room);
		public abstract void ResetUpload();
		public abstract void UploadEnd();
		#endregion

		#region Progress Events
		public event UploadProgressEventHandler ProgressUpdate;
		public event UploadStatusEventHandler StatusUpdate;
		#endregion

	}
}
