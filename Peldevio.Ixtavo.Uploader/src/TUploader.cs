using System;
using System.Text;
using System.Timers;
using Peldevio.ApplicationBlocks.SerialIO;

namespace Peldevio.Ixtavo.Uploader
{
	/// <summary>
	/// Owns the one serial port of the process. Sends a command line at a time and hands the next
	/// reply line, or a timeout, to the sender's handlers: exactly one callback per command, on a
	/// pool or timer thread, with no lock held, so a handler may send the next command itself.
	/// </summary>
	public sealed class TUploader
	{
		/// <summary>
		/// Every command and every reply ends with CR LF.
		/// </summary>
		private const string TERMINATOR = "\r\n";

		private static readonly TUploader m_Instance = new TUploader();

		private object m_Lock = new object();
		private TSerialPortStream m_Port = null;
		private HandleReply m_ReplyHandler = null;
		private HandleTimeout m_TimeoutHandler = null;
		/// <summary>
		/// The one-shot timer of the pending command; null when no reply is awaited.
		/// </summary>
		private System.Timers.Timer m_Timer = null;
		private string m_Received = "";

		private TUploader()
		{
		}

		/// <summary>
		/// The process-wide uploader.
		/// </summary>
		public static TUploader Instance
		{
			get { return m_Instance; }
		}

		/// <summary>
		/// Closes the port if open and opens it again with the default settings, 9600 baud 7E1.
		/// </summary>
		public void OpenPort(int port)
		{
			OpenPort(port, 9600, TDataBits.DATABITS7, TStopBits.STOPBITS1, TParity.PARITYEVEN);
		}

		/// <summary>
		/// Closes the port if open and opens it again at a rate given in bit/s, which need not be
		/// one of the driver's rate codes.
		/// </summary>
		public void OpenPort(int port, int baud, TDataBits dataBits, TStopBits stopBits, TParity parity)
		{
			lock (m_Lock)
			{
				ClosePort();
				m_Port = new TSerialPortStream(port, TBaudRate.BAUD9600, dataBits, stopBits, parity);
				m_Port.ByteAvailable += new TSerialPortStream.ByteAvailableHandler(OnByteAvailable);
				m_Port.SetBaud(baud);
			}
		}

		/// <summary>
		/// Sends a command and expects no reply.
		/// </summary>
		public void UploadStandardCommand(string command)
		{
			UploadStandardCommand(command, null, null, 0);
		}

		/// <summary>
		/// Discards any stale input, sends a command and waits up to milliseconds for the reply
		/// line, which goes to reply with its header and terminator; otherwise timeout is called.
		/// The command supersedes any command still awaiting its reply.
		/// </summary>
		public void UploadStandardCommand(string command, HandleReply reply, HandleTimeout timeout, int milliseconds)
		{
			lock (m_Lock)
			{
				if (m_Port == null)
					throw new TPortNotOpenedException();

				CancelReply();
				m_Port.Flush();
				byte[] data = Encoding.ASCII.GetBytes(command + TERMINATOR);
				m_Port.Write(data, 0, data.Length);
				if (reply == null && timeout == null)
					return;

				m_ReplyHandler = reply;
				m_TimeoutHandler = timeout;
				m_Timer = new System.Timers.Timer(milliseconds);
				m_Timer.AutoReset = false;
				m_Timer.Elapsed += new ElapsedEventHandler(OnTimeout);
				m_Timer.Start();
			}
		}

		/// <summary>
		/// Stops waiting for a reply and closes the port.
		/// </summary>
		public void ClosePort()
		{
			lock (m_Lock)
			{
				CancelReply();
				if (m_Port == null)
					return;

				m_Port.ByteAvailable -= new TSerialPortStream.ByteAvailableHandler(OnByteAvailable);
				m_Port.Close();
				m_Port = null;
			}
		}

		/// <summary>
		/// Drops the pending reply without calling its handlers and closes the port. The stage
		/// being aborted has already told its device that the data ends.
		/// </summary>
		public void AbortUpload()
		{
			ClosePort();
		}

		/// <summary>
		/// Forgets the pending command. Called with the lock held.
		/// </summary>
		private void CancelReply()
		{
			if (m_Timer != null)
			{
				m_Timer.Stop();
				m_Timer.Dispose();
			}
			m_Timer = null;
			m_ReplyHandler = null;
			m_TimeoutHandler = null;
			m_Received = "";
		}

		/// <summary>
		/// Collects the waiting bytes; the first complete line answers the pending command. Bytes
		/// that arrive while no reply is awaited are dropped.
		/// </summary>
		private void OnByteAvailable()
		{
			HandleReply reply;
			string line;

			lock (m_Lock)
			{
				if (m_Port == null)
					return;

				byte[] data = new byte[m_Port.GetNumberAvailableBytes()];
				int count = m_Port.Read(data, 0, data.Length);
				if (m_Timer == null)
					return;

				m_Received += Encoding.ASCII.GetString(data, 0, count);
				int end = m_Received.IndexOf(TERMINATOR);
				if (end < 0)
					return;

				line = m_Received.Substring(0, end + TERMINATOR.Length);
				reply = m_ReplyHandler;
				CancelReply();
			}
			if (reply != null)
				reply(this, new TReplyEventArgs(line));
		}

		private void OnTimeout(object sender, ElapsedEventArgs e)
		{
			HandleTimeout timeout;

			lock (m_Lock)
			{
				// A timer that was stopped may still deliver one last event; only the pending
				// command's own timer counts.
				if (sender != m_Timer)
					return;

				timeout = m_TimeoutHandler;
				CancelReply();
			}
			if (timeout != null)
				timeout(this, new TTimeoutEventArgs());
		}
	}	// TUploader
}	// Peldevio.Ixtavo.Uploader
