/*
 * Buffers text written through the TextWriter interface into CR LF terminated lines, then sends
 * them one at a time over a serial port through the shared TUploader instance, waiting for each
 * reply before the next send. SendData opens the port and sends the start command. Each reply that
 * matches is passed to Reply, which moves on through SendNextXmlLine, and the acknowledged end
 * command sets progress to 100. m_command and m_ExpectedReply hold the single command in flight,
 * which Reply and Timeout resend until the retry count runs out. Text should be written and
 * flushed before SendData, since the line total is fixed there.
 */
using System;
using System.IO;
using System.Collections;
using Peldevio.ApplicationBlocks.SerialIO;


namespace Peldevio.Ixtavo.Uploader
{

	/// <summary>
	/// Callback shapes used with TUploader and the owner of this class: a reply, a timeout or
	/// failure message, and a progress percentage.
	/// </summary>
	public delegate void HandleReply(object sender, TReplyEventArgs e);
	public delegate void HandleTimeout(object sender, TTimeoutEventArgs e);
	public delegate void ProgressUpdate(object sender, TProgressEventArgs e);

	public class TXmlUploader : TextWriter
	{

		private const string START_LINE = "$XMLSTART$";
		private const string XML_LINE = "$XML ";
		private const string XMLREPLY_LINE = "!$XML OK$";
		private const string END_LINE = "$XMLEND$";
		/// <summary>
		/// Time allowed for each single send attempt, including each resend.
		/// </summary>
		private const int TIMEOUT = 1000 /*ms*/;		// 1s timeout
      

		private string m_ProductID = "";
		/// <summary>
		/// ASCII, the same encoding used to compute each line's checksum.
		/// </summary>
		public override System.Text.Encoding Encoding
		{
			get
			{ 
				return System.Text.Encoding.ASCII;
			}
		}

		/// <summary>
		/// Complete lines waiting to be sent; the line at the head leaves the queue once its
		/// command has been issued.
		/// </summary>
		private ArrayList m_OutputLines = new ArrayList();
		private string m_CurrentLine = "";
		/// <summary>
		/// Resends left for the command in flight. It is reset to 6 for each new command, so one
		/// command can go out up to seven times.
		/// </summary>
		private int m_NumberRetry = 6;		
		private ProgressUpdate m_ProgressHandler = null;
		private HandleTimeout m_TimeoutHandler = null;
		private string m_command = "";
		private string m_ExpectedReply="";
		/// <summary>
		/// Set once the end command is sent, so the next matching reply finishes the upload instead
		/// of sending another line.
		/// </summary>
		private bool m_EndOfData= false;
		private int m_NumberLines = 0;
		private int m_CurrentProgress = 0;

		public TXmlUploader(string id, ProgressUpdate progressHandler, HandleTimeout timeoutHandler)
		{
			m_ProductID = id;
			m_ProgressHandler = progressHandler;
			m_TimeoutHandler = timeoutHandler;
			// Lines end in CR LF on every platform, so SendNextXmlLine can cut two characters.
			NewLine = "\r\n";
		}

		/// <summary>
		/// Matches replies by prefix. Progress is the share of lines no longer queued: with 10
		/// lines and 7 left, (10-7)*100/10 = 30. A value of 100 is never set here, so only the
		/// acknowledged end command reports completion.
		/// </summary>
		public void Reply(object sender, TReplyEventArgs e)
		{
			if(e.Reply.StartsWith(m_ExpectedReply))
			{
				int ProgressLevel = m_NumberLines > 0 ? ((m_NumberLines - m_OutputLines.Count)*100)/m_NumberLines : 100;
				if(ProgressLevel<100) CurrentProgress = ProgressLevel;
				if(m_EndOfData)
				{
					CurrentProgress = 100;
					m_EndOfData = false;
				}
				else	// Send next XML line or end xml data;
					SendNextXmlLine();
			}
			else
			{
				// A wrong reply uses the same retry count as a timeout. At zero the owner is told
				// and nothing more is sent.
				if(m_NumberRetry==0)
				{
					if(m_TimeoutHandler!=null)
						m_TimeoutHandler(this, new TTimeoutEventArgs("Invalid reply") );
				}
				else
				{
					m_NumberRetry--;
					TUploader.Instance.UploadStandardCommand(m_command, new HandleReply(Reply), new HandleTimeout(Timeout), TIMEOUT );
				}
			}
		}

		public void Timeout(object sender, TTimeoutEventArgs e)
		{
			if(m_NumberRetry == 0)
			{
				if(m_TimeoutHandler!=null)
					m_TimeoutHandler(this, new TTimeoutEventArgs("Communications have timed out") );
			}
			else
			{
				m_NumberRetry--;
				TUploader.Instance.UploadStandardCommand(m_command, new HandleReply(Reply), new HandleTimeout(Timeout), TIMEOUT );
			}
		}

		/// <summary>
		/// Adds the character to the pending line. Once the line ends in CR LF it is queued, with
		/// the CR LF kept on it.
		/// </summary>
		public override void Write(char c)
		{
			m_CurrentLine += c;
			if (m_CurrentLine.EndsWith(NewLine))
			{
				m_OutputLines.Add(m_CurrentLine);
				m_CurrentLine = "";
			}
		}

		/// <summary>
		/// Queues an unterminated tail so that text without a final newline is still sent.
		/// </summary>
		public override void Flush()
		{
			if(m_CurrentLine!="")
			{
				m_OutputLines.Add(m_CurrentLine);
				m_CurrentLine = "";
			}
		}

		public void SendData( int portnumber)
		{
			// Fixes the total that Reply measures progress against.
			m_NumberLines = m_OutputLines.Count;
			TUploader.Instance.OpenPort(portnumber);
			m_command = "";
			if(m_ProductID != "")
			{
				// With a product ID the command is wrapped as @id@ and the reply must start #id#.
				// Without one the bare command is sent and a reply starting with '!' is expected.
				m_command = "@" + m_ProductID + "@" + START_LINE;
				m_ExpectedReply = "#" + m_ProductID + "#!" + START_LINE;
			}
			else
			{
				m_command = START_LINE;
				m_ExpectedReply = "!" + START_LINE;
			}
			m_NumberRetry = 6;
			TUploader.Instance.UploadStandardCommand(m_command, new HandleReply(Reply), new HandleTimeout(Timeout), TIMEOUT );

		}

		public int CurrentProgress
		{
			get
			{
				return m_CurrentProgress;
			}
			set
			{
				m_CurrentProgress = value;
				if(m_ProgressHandler!=null)
				{
					m_ProgressHandler(this, new TProgressEventArgs(m_CurrentProgress));
				}
			}
		}

		/// <summary>
		/// Replaces the command in flight with the end command. The acknowledged end reply then
		/// sets progress to 100.
		/// </summary>
		public void AbortUpload()
		{
			// Abort upload by sending the end of the xml data
			m_EndOfData = true;
			if(m_ProductID != "")
			{
				m_command = "@" + m_ProductID + "@" + END_LINE;
				m_ExpectedReply = "#" + m_ProductID + "#!" + END_LINE;
			}
			else
			{
				m_command = END_LINE;
				m_ExpectedReply = "!" + END_LINE;
			}
			m_NumberRetry = 6;
			TUploader.Instance.UploadStandardCommand(m_command, new HandleReply(Reply), new HandleTimeout(Timeout), TIMEOUT );
		}

		/// <summary>
		/// Sends the line at the head of the queue, or the end command when no line that can be
		/// sent is left.
		/// </summary>
		private void SendNextXmlLine()
		{
			if(m_OutputLines.Count>0)
			{
				m_command = "";
				if(m_ProductID!="")
				{
					m_command = "@" + m_ProductID + "@" + XML_LINE;
					m_ExpectedReply = "#" + m_ProductID + "#" + XMLREPLY_LINE;
				}
				else
				{
					m_command = XML_LINE;
					m_ExpectedReply = XMLREPLY_LINE;
				}

				string nextline = (string) m_OutputLines[0];
				bool finished=false;
				// Lines containing "<?" are dropped without being sent. They still count toward
				// progress because they leave the queue.
				while(!finished && m_OutputLines.Count>0)
				{
					if(nextline.IndexOf("<?") != -1)	//Strip out processing instructions
					{
						m_OutputLines.Remove(nextline);
						nextline = m_OutputLines.Count > 0 ? (string) m_OutputLines[0] : "";
					}
					else
					{
						// NewLine is CR LF (set in the constructor), so the last two are cut to
						// leave the bare line for the checksum.
						if(nextline.EndsWith(NewLine))
							nextline = nextline.Remove(nextline.Length-2,2);

						// Drops any indentation before the first '<'; a line with no '<' is
						// left as it is.
						int firstTag = nextline.IndexOf('<');
						if(firstTag > 0)
							nextline = nextline.Remove(0,firstTag);
						finished = true;
					}
				}

				// Count is above zero here only if a plain line was found, since that line stays
				// queued until after it is sent.
				if(m_OutputLines.Count>0)
				{
				
					// The line goes in single quotes, followed by $sum$, where sum is the plain
					// total of its ASCII bytes. For "<a>" that is 60+97+62 = 219.
					m_command += "'" + nextline + "' ";
					int checksum =0;
					byte[] c = System.Text.Encoding.ASCII.GetBytes(nextline);
					foreach(byte b in c) checksum+= b;
					m_command += "$" + checksum + "$";

					m_NumberRetry = 6;
				
					TUploader.Instance.UploadStandardCommand(m_command, new HandleReply(Reply), new HandleTimeout(Timeout), TIMEOUT );
				
					// Remove line from collection
					m_OutputLines.Remove(m_OutputLines[0]);
				}
				else		// Premature end of data found, write end
				{
					// Only processing instructions were left, so the upload ends the same way as
					// with an empty queue.
					m_EndOfData = true;
					m_command = "";
					if(m_ProductID!="")
					{
						m_command = "@" + m_ProductID + "@" + END_LINE;
						m_ExpectedReply = "#" + m_ProductID + "#!" + END_LINE;
					}
					else
					{
						m_command = END_LINE;
						m_ExpectedReply = "!" + END_LINE;
					}

					m_NumberRetry = 6;
				
					TUploader.Instance.UploadStandardCommand(m_command, new HandleReply(Reply), new HandleTimeout(Timeout), TIMEOUT );
				}

			}
			else
			{	
				// The queue is empty, so send the end command and flag end of data for Reply.
				m_EndOfData = true;
				m_command = "";
				if(m_ProductID!="")
				{
					m_command = "@" + m_ProductID + "@" + END_LINE;
					m_ExpectedReply = "#" + m_ProductID + "#!" + END_LINE;
				}
				else
				{
					m_command = END_LINE;
					m_ExpectedReply = "!" + END_LINE;
				}

				m_NumberRetry = 6;
				
				TUploader.Instance.UploadStandardCommand(m_command, new HandleReply(Reply), new HandleTimeout(Timeout), TIMEOUT );
			}
		}
	}
}
