using System;

namespace Peldevio.Ixtavo.UploadInterfaces
{
    /// <summary>
    /// This is the contract for any object whose data can be uploaded to hardware, reporting status
    /// and progress through events.
    /// </summary>
    public interface IUploadable
    {

        event UploadStatusEventHandler  StatusUpdate;
        event UploadProgressEventHandler ProgressUpdate;

        UploadStatus CurrentStatus {get; set;}

        /// <summary>Current progress for the upload</summary>
        int CurrentProgress {get;set;}

        
        /// <summary>Perform the upload</summary>
        void Upload();
        /// <summary>Continue uploading</summary>
        void UploadContinue();
        /// <summary>Skip uploading after pause</summary>
        void UploadSkip();
        /// <summary>Abort uploading</summary>
        void UploadAbort();
    }
    
    /// <summary>
    /// Enum to represent the various upload states
    /// </summary>
    public enum UploadStatus
    {
        /// <summary>
        /// Waiting is the first member and so the default value, 0, of an uninitialised status.
        /// </summary>
        Waiting,
        GeneratingData,
        CompilingData,
        UploadingData,
        Complete,
        Error,
        Paused,
        Aborted
    }

    public delegate void UploadStatusEventHandler( object sender, TUploadStatusEventArgs e );
    public delegate void UploadProgressEventHandler( object sender, TUploadProgressEventArgs e );
}
