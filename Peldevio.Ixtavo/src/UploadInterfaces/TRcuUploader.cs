using System.Windows.Forms;

namespace Peldevio.Ixtavo.UploadInterfaces
{
	/// <summary>
	/// Base class for Rcu uploaders
	/// </summary>
	public abstract class TRcuUploader : IUploadable
	{
		protected TRcuDetails m_rcuDetails;

		// various private vars
		private int m_CurrentProgress = 0;
		protected string m_CurrentUploadMessage = "Waiting for upload to begin";
		private UploadStatus m_CurrentStatus = UploadStatus.Waiting;

		// private event handlers
		private UploadProgressEventHandler m_ProgressUpdateEventHandler;
		private UploadStatusEventHandler m_StatusUpdateEventHandler;

		// public event handlers as required by IUploadable
		public event UploadProgressEventHandler ProgressUpdate
		{
			// Explicit accessors keep the delegate in a private field, letting the property
			// setters raise the event while subclasses can only subscribe.
			add { m_ProgressUpdateEventHandler += value; }
			remove { m_ProgressUpdateEventHandler -= value; }
		}

		public event UploadStatusEventHandler StatusUpdate
		{
			add {m_StatusUpdateEventHandler += value; }
			remove { m_StatusUpdateEventHandler -= value; }
		}

		// public functions for external callers
		public abstract void Upload();
		public abstract void UploadRcu(TInstallationDefinition installation, TRoom room);
		public abstract void UploadSoftware(TInstallationDefinition installation, TRoom room);
		public abstract void UploadAbort();
		public abstract void UploadContinue();
		public abstract void UploadSkip();

		// properties and associated functionality
		/// <summary>
		/// Concrete classes can set the CurrentProgress property to report the progress of the active upload.
		/// CurrentStatus can also be set in a similar manner. When their respective properties are set, this class
		/// will fire off events to inform its listeners.
		/// </summary>

		public int CurrentProgress
		{
			get{return m_CurrentProgress;}
			set
			{
				m_CurrentProgress = value;

				if(m_ProgressUpdateEventHandler != null)
				{
					// Listeners run synchronously on the setter's thread, so a Windows Forms
					// handler must marshal to the UI thread itself if an upload reports from a
					// worker thread. No range check is made on the value.
					m_ProgressUpdateEventHandler (this, new TUploadProgressEventArgs(m_CurrentProgress));
				}
			}
		}

		public UploadStatus CurrentStatus
		{
			get{return m_CurrentStatus;}
			set
			{
				m_CurrentStatus = value;

				// Every assignment raises the event, even when the status is unchanged; with no
				// listeners only the field is stored.
				if(m_StatusUpdateEventHandler != null)
				{
					// The message is read at the moment the status is set, so a concrete class
					// must assign m_CurrentUploadMessage before setting CurrentStatus or listeners
					// receive the previous message.
					m_StatusUpdateEventHandler (this, new TUploadStatusEventArgs(m_CurrentStatus, m_CurrentUploadMessage));
				}
			}
		}

		public TRcuUploader(TRcuDetails rcuDetails)
		{
			m_rcuDetails = rcuDetails;
		}
	}
}
