/*
 * Finds devices on one serial port by running a reply-driven state machine over the shared
 * TUploader. Each poll opens the port and sends $POLL DONE$, then $POLL START$, then alternates
 * $POLL ID$ with a sleep command addressed to the ID just reported, collecting each new ID.
 * Replies and per-command timeouts come back through PollReply and PollReplyRetryTimeOut, which
 * pick the next command from m_pollState. Polling ends when an ID request goes unanswered, the
 * searched ID appears, retries run out, the port cannot be opened or a 60-second timer fires, and
 * the result goes to the completion callback.
 */
using System;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Peldevio.ApplicationBlocks.SerialIO;

namespace Peldevio.Ixtavo.Uploader
{
	public class TPoller
    {
    	public delegate void PollCompleteDelegate( object sender, TPollingEventArgs e );
        private event PollCompleteDelegate m_pollingCompleteCallback;
    	public delegate void DeviceDetectedDelegate( object sender, TPollingEventArgs e );
        private event DeviceDetectedDelegate m_deviceDetectedCallback;


    	internal enum PollState
		{
			Initial,
			AwaitingPollStartReply,
			AwaitingPollIdReply,
			AwaitingPollSleepReply,
			AwaitingPollDoneReply,
			Complete
		}


        private int m_commPort;
		private ArrayList m_deviceIds;

		private string m_currentPollCommand;
		private PollState m_pollState;
		/// <summary>
		/// State held before the last command was sent; restoring it makes SendNextPollCommand
		/// rebuild and resend that same command.
		/// </summary>
		private PollState m_previousPollState;
		private string m_polledDeviceId;

		private string m_terminator = "\r\n";
		/// <summary>
		/// How long, in milliseconds, UploadStandardCommand waits for a reply to one poll command
		/// before the timeout handler runs.
		/// </summary>
		private int m_TIMEOUT = 350;	//ms
		/// <summary>
		/// One retry budget is shared by every command of a poll. Both FAIL replies and timeouts
		/// draw on it, and Initialise sets it to 6.
		/// </summary>
		private int m_retryCount;
		private System.Timers.Timer m_fatalFailTimeout;
		/// <summary>
		/// Overall limit on a whole poll (60 s), which holds no matter how many retries are left.
		/// </summary>
		private double FATAL_TIMEOUT = 60000;
		/// <summary>
		/// Once set, SendNextPollCommand and both reply handlers do nothing, so late replies cannot
		/// restart the exchange.
		/// </summary>
		private bool m_fatalError;

		/// <summary>
		/// Null means collect every device until the line goes silent.
		/// </summary>
		private string m_searchDevice;


		/// <summary>
		/// The completion callback is required and the detection callback is optional.
		/// </summary>
		public TPoller( int commPort, PollCompleteDelegate completeCallback, DeviceDetectedDelegate detectedCallback )
		{
			if( completeCallback == null )
			{
				throw new Exception( "Must supply a callback for result of polling" );
			}

			if( detectedCallback != null )
			{
				m_deviceDetectedCallback += detectedCallback;
			}
			m_pollingCompleteCallback += completeCallback;
			m_commPort = commPort;
		}


		public void Poll()
		{
			// StartTimer must run before Initialise because it clears m_fatalError. If opening the
			// port fails, Initialise sets the flag and SendNextPollCommand then sends nothing.
			StartTimer();
			Initialise();
			m_searchDevice = null;
			SendNextPollCommand();
		}

		public void Poll( string pollId )
		{
			StartTimer();
			Initialise();
			m_searchDevice = pollId;
			SendNextPollCommand();
		}


		private void StartTimer()
		{
			m_fatalError = false;
			m_fatalFailTimeout = new System.Timers.Timer( FATAL_TIMEOUT );
			m_fatalFailTimeout.Elapsed += new ElapsedEventHandler( OnFatalTimeout );
			m_fatalFailTimeout.Enabled = true;
		}


		private void OnFatalTimeout( object sender, ElapsedEventArgs e )
		{
			m_fatalError = true;
			PollingComplete( "A fatal error occurred during polling" );
		}


		private void PollingComplete( string msg )
		{
			PollingComplete( null, msg );
		}

		private void PollingComplete( string[] devices )
		{
			PollingComplete( devices, null );
		}

		private void PollingComplete( string[] devices, string msg )
		{
			// Stopping and detaching the timer keeps OnFatalTimeout from reporting again after
			// this result.
			m_fatalFailTimeout.Enabled = false;
			m_fatalFailTimeout.Elapsed -= new ElapsedEventHandler( OnFatalTimeout );
			m_fatalFailTimeout.Dispose();
			// Completions that carry only a message still hand the callback an empty device array
			// rather than null.
			if( devices == null )
			{
				devices = new string[0];
			}
			if( m_pollingCompleteCallback != null )
			{
				m_pollingCompleteCallback( this, new TPollingEventArgs( devices, msg ) );
			}
		}


		private void Initialise()
		{
			m_deviceIds = new ArrayList();

			m_pollState = PollState.Initial;
			m_retryCount = 6;
			try
			{
				TUploader.Instance.OpenPort( m_commPort );
			}
			catch( TPortInUseException )
			{
				PollingComplete( "Polling abandoned due to the serial port already being in use" );
				m_fatalError = true;
				return;
			}
			catch( TInvalidPortNumberException )
			{
				PollingComplete( "Polling abandoned due to invalid serial port specified" );
				m_fatalError = true;
				return;
			}
			catch( TSerialPortException )
			{
				PollingComplete( "An error occurred while accessing the serial port" );
				m_fatalError = true;
				return;
			}
			catch (Exception e)
			{
				PollingComplete( "Polling abandoned - "+ e.Message );
				m_fatalError = true;
				return;
			}

			SendPollDone();					// in case we didn't shut down cleanly
		}

		private void SendNextPollCommand()
		{
			if( m_fatalError )
			{
				return;
			}

			m_currentPollCommand = String.Empty;
			m_previousPollState = m_pollState;
			// Transitions: Initial sends START, the START reply leads to ID, an ID reply leads to
			// SLEEP for that device, and the SLEEP reply leads back to ID, which repeats until
			// Complete.
			switch( m_pollState )
			{
				case PollState.Initial :
					m_currentPollCommand = "$POLL START$";
					m_pollState = PollState.AwaitingPollStartReply;
					break;

				case PollState.AwaitingPollStartReply :
					m_currentPollCommand = "$POLL ID$";
					m_pollState = PollState.AwaitingPollIdReply;
					break;

				case PollState.AwaitingPollIdReply :
					m_currentPollCommand = "@" + m_polledDeviceId + "@$POLL SLEEP$";
					m_pollState = PollState.AwaitingPollSleepReply;
					break;

				case PollState.AwaitingPollSleepReply :
					m_currentPollCommand = "$POLL ID$";
					m_pollState = PollState.AwaitingPollIdReply;
					break;


				case PollState.Complete :
					SendPollDone();
					PollingComplete( (string[])m_deviceIds.ToArray( typeof( string ) ) );
					return;		//finished
			}

			SendCurrentPollCommand();
		}

		private void SendCurrentPollCommand()
		{
			TUploader.Instance.OpenPort( m_commPort );
			TUploader.Instance.UploadStandardCommand( m_currentPollCommand, new HandleReply(PollReply), new HandleTimeout(PollReplyRetryTimeOut), m_TIMEOUT );
		}

		private void SendPollDone()
		{
			TUploader.Instance.OpenPort( m_commPort );
			TUploader.Instance.UploadStandardCommand( "$POLL DONE$" );
		}


		private void PollReply( object sender, TReplyEventArgs e )
		{
			if( m_fatalError )
			{
				return;
			}

			// On a FAIL reply the previous state is restored, so the fall-through to
			// SendNextPollCommand resends the command that failed.
			if( e.Reply.StartsWith( "!$FAIL" ) )
			{
				if( m_retryCount > 0 )
				{
					m_pollState = m_previousPollState;
					m_retryCount--;
				}
				else
				{
					AbandonPolling();
					return;
				}
			}
			else
			{
				// Only ID replies are parsed. Any other non-FAIL reply simply advances the state
				// machine.
				switch (m_pollState)
				{
					case PollState.AwaitingPollIdReply:
						string expectedReply = "!$POLL ID ";
						if( e.Reply.StartsWith( expectedReply ) )
						{
							StringBuilder s = new StringBuilder( e.Reply );
							s.Remove( 0, expectedReply.Length );	// remove the header
							// The 10-character header and last 3 characters are stripped; for
							// example, "!$POLL ID " + "7" + three trailing characters leaves "7".
							s.Remove( s.Length - 3, 3);				// remove the message terminator
							m_polledDeviceId = s.ToString();
							if( !m_deviceIds.Contains( m_polledDeviceId ) )
							{
								m_deviceIds.Add( m_polledDeviceId );
								if( m_deviceDetectedCallback != null )
								{
									m_deviceDetectedCallback( this, new TPollingEventArgs( new string[] { m_polledDeviceId } ) );
								}
							}

							// With no search device, comparing a non-empty ID against null is
							// nonzero, so polling continues until an ID request times out.
							if( String.Compare( m_polledDeviceId, m_searchDevice, true ) == 0 )
							{
								m_pollState = PollState.Complete;
							}
						}
						else
						{	
							// the reply is invalid so no command to send
							return;
						}
						break;
				}
			}
			
			SendNextPollCommand();
		}

		private void AbandonPolling()
		{
			PollingComplete( "Polling abandoned due to communications errors" );
		}

		private void PollReplyRetryTimeOut( object sender, TTimeoutEventArgs e )
		{
			if( m_fatalError )
			{
				return;
			}

			// A timeout resends the unchanged current command while retries remain.
			if( m_retryCount > 0 )
			{
				m_retryCount--;
				SendCurrentPollCommand();
				return;
			}

			if( m_pollState == PollState.AwaitingPollIdReply )
			{	// no response to an ID request so the device must have gone silent
				m_pollState = PollState.Complete;
				SendNextPollCommand();
			}
			else
			{
				if( m_pollState != PollState.AwaitingPollDoneReply )
				{	// don't reset the retry count or we'll get stuck in a recursive loop
					m_retryCount = 6;
				}

				// must be during a startup, shutdown, or after the sleep command - abort polling
				TUploader.Instance.ClosePort();
				// Reports the IDs gathered so far with an empty message, so a stalled start or
				// sleep looks like an ordinary result.
				PollingComplete( (string[])m_deviceIds.ToArray( typeof( string ) ) );
			}
		}
	}	// TPoller


	public class TPollingEventArgs : EventArgs
	{
		public string[] PolledDevices
		{
			get { return m_polledDevices; }									
		}
		private string[] m_polledDevices;

		public string PollMessage
		{
			get { return m_pollMessage; }								
		}
		private string m_pollMessage;


		public TPollingEventArgs( string[] polledDevices )
		{
			m_polledDevices = polledDevices;
			m_pollMessage = String.Empty;
		}

		public TPollingEventArgs( string pollMessage )
		{
			m_polledDevices = new string[0];
			m_pollMessage = pollMessage;
		}

		public TPollingEventArgs( string[] polledDevices, string pollMessage )
		{
			m_polledDevices = polledDevices;
			// A null message becomes an empty string, while a null device array is passed through
			// unchanged.
			m_pollMessage = pollMessage == null ? String.Empty : pollMessage;
		}
	}	// TPollingEventArgs
}	// Peldevio.Ixtavo.Uploader
