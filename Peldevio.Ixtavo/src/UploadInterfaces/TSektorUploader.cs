/*
 * Drives a serial upload to a unit addressed by a product ID, and can also discover that ID.
 * UploadController either broadcasts a start command to the RCUs when no ProductID property is
 * set, or builds an XML settings document and starts an addressed command exchange. GetID runs the
 * same kind of exchange without an address to learn the ID, and blocks until the ID is known or
 * the exchange gives up. After the first command, Reply, Timeout and UpdateProgress carry the
 * upload forward: each picks its next command from m_CurrentUploadStage and resends the last
 * command while m_NumberRetry lasts. UploadEnd closes the sequence, and UploadAbort silences every
 * callback through m_Aborted.
 */
using System;
using System.Xml;
using System.Threading;

using Peldevio;
using Peldevio.Ixtavo;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.ApplicationBlocks.SerialIO;
using Peldevio.Ixtavo.Uploader;

namespace Peldevio.Ixtavo.UploadInterfaces
{
	public class TSektorUploader : TControllerUploader
	{
		/// <summary>
		/// Commands are sent bare, or framed as "@" + ID + "@" + command, or as "@@" + command when
		/// there is no ID. The expected replies are the command with "!" in front. Addressed
		/// replies are matched exactly against "#" + ID + "#!" + command + CR LF.
		/// </summary>
		private const string POLLSTART_COMMAND = "$POLL START$";
		private const string POLLSTART_REPLY = "!$POLL START$";
		private const string POLLSLEEP_COMMAND = "$POLL SLEEP$";
		private const string POLLSLEEP_REPLY = "!$POLL SLEEP$";
		private const string POLLDONE_COMMAND = "$POLL DONE$";
		private const string ECHO_COMMAND = "$ECHO HELO$";
		private const string ECHO_REPLY = "!$ECHO <HELO>$";
		private const string FACTORYDEFAULTS_COMMAND = "$DEFAULTS$";
		private const string FACTORYDEFAULTS_REPLY = "!$DEFAULTS$";
		private const string SWITCHTORCUS_COMMAND = "$RS232PATH$";
		private const string SWITCHTORCUS_REPLY = "!$RS232PATH$";
		private const string RESETBUFFER_COMMAND = "$RESET$";
		private const string RESETBUFFER_REPLY = "!$RESET$";
		private const string CONNECTDISABLE_COMMAND = "$CONNECTSTATE OFF$";
		private const string CONNECTDISABLE_REPLY = "!$CONNECTSTATE OFF$";
		private const string ENDUPLOAD_COMMAND = "$ENDUPLOAD$";
		private const string ENDUPLOAD_REPLY = "!$ENDUPLOAD$";
		private const string GETID_COMMAND = "$ID ?$";
		/// <summary>
		/// This is only a prefix: the ID follows it in the reply and is cut out in the GetID stage
		/// of Reply.
		/// </summary>
		private const string GETID_REPLY = "!$ID ";
		/// <summary>
		/// Both RCU commands are only ever sent as "@@" broadcasts, three times in a row and with
		/// no reply handler, so nothing checks that they arrived.
		/// </summary>
		private const string RCUSTARTUPLOAD_COMMAND = "$RCUSTARTUPLOAD$";
		private const string RCUENDUPLOAD_COMMAND = "$RCUENDUPLOAD$";

		/// <summary>
		/// Names the step whose reply Reply and Timeout are waiting for; m_CurrentUploadStage holds
		/// the current one and picks the case in both methods.
		/// </summary>
		private enum UploadStage
		{
			NotStarted,
			PollStart,
			PollSleep,
			CheckConnection,
			ResetBuffer,
			ConnectDisable1,
			ConnectDisable2,
			FactoryDefaults,
			XmlUpload,
			RouteToRCUs,
			GetID,
			EndUpload
		}

		/// <summary>
		/// Used in milliseconds both as the reply wait for each command and as the settling sleep
		/// between port operations. UploadEnd waits four times this, 8000 ms.
		/// </summary>
		private const int TIMEOUT = 2000;
		/// <summary>
		/// These settings are passed when the port is opened for the wake-up and buffer-reset
		/// steps. The other OpenPort calls pass only the port number.
		/// </summary>
		private const int CONNECT_BAUDRATE = 6000;
		private const TDataBits CONNECT_DATABITS = TDataBits.DATABITS8;
		private const TStopBits CONNECT_STOPBITS = TStopBits.STOPBITS1;
		private const TParity CONNECT_PARITY = TParity.PARITYNONE;

		/// <summary>
		/// True only while a GetID discovery runs. It makes Reply and Timeout send unaddressed or
		/// "@@" commands, and on failure set m_RetrieveIDTimeout rather than an error status.
		/// </summary>
		private bool m_RetrieveID = false;
		/// <summary>
		/// Set by a callback to end GetID's wait loop, which then throws.
		/// </summary>
		private bool m_RetrieveIDTimeout = false;
		/// <summary>
		/// Read from the registry item "commport" in GetID and used in place of the installation's
		/// port while discovering.
		/// </summary>
		private int m_RetrieveIDCommPort;
		private UploadStage m_CurrentUploadStage = UploadStage.NotStarted;
		/// <summary>
		/// Resends left for the current command, reset to 6 whenever a new stage's command goes
		/// out. A stage is therefore sent up to 7 times: the first send plus resends at 6, 5, 4, 3,
		/// 2 and 1. The stage fails when a bad reply or timeout finds the count at 0.
		/// </summary>
		private int m_NumberRetry = 6;
		/// <summary>
		/// Every callback checks this first, so once it is set, replies and timeouts that are still
		/// pending send nothing more. UploadController and GetID clear it.
		/// </summary>
		private bool m_Aborted = false;

		private TInstallationDefinition m_CurrentInstallation;
		private TRoom m_CurrentRoom;
		/// <summary>
		/// Built before the exchange starts and written into the TXmlUploader when the
		/// factory-defaults reply is accepted.
		/// </summary>
		private XmlDocument m_UploadData;
		/// <summary>
		/// The last command sent. Every retry resends exactly this string, so each stage change
		/// sets it before sending.
		/// </summary>
		private string m_UploadCommand;
		/// <summary>
		/// An empty string means no ID. UploadEnd branches on this, and GetID polls it to know when
		/// discovery has an answer.
		/// </summary>
		private string m_productID;
		/// <summary>
		/// Created only once the FactoryDefaults reply is accepted. It stays null before that,
		/// which is why UploadAbort checks it.
		/// </summary>
		private TXmlUploader m_XmlUploader;

		public TSektorUploader(TControllerDetails controllerdetails) : base(controllerdetails)
		{
		}

		/// <summary>
		/// Finishes the upload in one of two ways, depending on m_productID as UploadController or
		/// GetID left it. With no ID it broadcasts the RCU end command and reports Complete at
		/// once. With an ID it sends an addressed ENDUPLOAD, whose reply Reply confirms.
		/// </summary>
		public override void UploadEnd()
		{
			try
			{
				if (!m_Aborted)
				{
					// Pairs with UploadController's branch for a missing ID, which broadcast the
					// RCU start command.
					if (m_productID == "")
					{
						Thread.Sleep(TIMEOUT*4); // sleep for ~8 seconds to ensure the main unit has reboot

						TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);

						// Sent three times with no reply handler, so completion is reported
						// without any answer from the unit.
						TUploader.Instance.UploadStandardCommand("@@" + RCUENDUPLOAD_COMMAND);
						TUploader.Instance.UploadStandardCommand("@@" + RCUENDUPLOAD_COMMAND);
						TUploader.Instance.UploadStandardCommand("@@" + RCUENDUPLOAD_COMMAND);
					
						m_CurrentUploadMessage = "Upload complete";
						CurrentProgress = 0;
						CurrentStatus = UploadStatus.Complete;
					}
					else
					{
						m_CurrentUploadMessage = "Ending Line Receiver/Room 2 upload";
						CurrentProgress = 0;
						CurrentStatus = UploadStatus.UploadingData;

						// Re-reads the ID from the controller's properties. This loop stops at the
						// first ProductID with a non-empty value, so an empty ProductID entry does
						// not end the search. If no entry has a value, the command below becomes
						// "@@$ENDUPLOAD$".
						m_productID = "";
						foreach (TKeyValuePair existingProperty in m_ControllerDetails.AdvancedPropertiesList)
						{
							switch (existingProperty.Key)
							{
								case "ProductID":
									m_productID = existingProperty.Value;
									break;
							}
							if (m_productID != "")
								break;
						}

						TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);

						// Reply moves to Complete when a reply ends with "!$ENDUPLOAD$" plus CR
						// LF. Otherwise it resends through the retry count.
						m_CurrentUploadStage = UploadStage.EndUpload;
						m_NumberRetry = 6;
						m_UploadCommand = "@" + m_productID + "@" + ENDUPLOAD_COMMAND;
						TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
					}
				}
			}
			catch (TInvalidPortNumberException)
			{
				// Each handler maps one serial-port exception type to a status message and sets
				// Error, and the last handler passes any other exception's message through. The
				// same mapping repeats in every method below.
				m_CurrentUploadMessage = "Invalid serial port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortInUseException)
			{
				m_CurrentUploadMessage = "Serial Port in use by another application";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortNotOpenedException)
			{
				m_CurrentUploadMessage = "Serial Port could not be opened";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TWriteTimeoutException)
			{
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (Exception e)
			{
				m_CurrentUploadMessage = e.Message;
				CurrentStatus = UploadStatus.Error;
			}
		}


		/// <summary>
		/// Does nothing: no state changes and no status is set.
		/// </summary>
		public override void ResetUpload() {}

		public override void SetTimeAndDate(TRoom room) {}

		/// <summary>
		/// As UploadControllerForRoom: nothing to send for a room.
		/// </summary>
		public override void SwitchToRoom(TRoom room)
		{
			CurrentStatus = UploadStatus.Complete;
		}

		public override void Upload() {}

		/// <summary>
		/// m_Aborted is set before anything else, so any Reply, Timeout or UpdateProgress that
		/// arrives later returns without sending.
		/// </summary>
		public override void UploadAbort()
		{
			try
			{
				m_Aborted = true;
				// Null unless the exchange reached the XML stage; only then is there a data
				// transfer to stop.
				if (m_XmlUploader != null)
				{
					m_XmlUploader.AbortUpload();
				}
				m_CurrentUploadMessage = "Upload Aborted";
				CurrentProgress = 0;
				CurrentStatus = UploadStatus.Aborted;
			}
			catch (TInvalidPortNumberException)
			{
				m_CurrentUploadMessage = "Invalid serial port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortInUseException)
			{
				m_CurrentUploadMessage = "Serial Port in use by another application";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortNotOpenedException)
			{
				m_CurrentUploadMessage = "Serial Port could not be opened";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TWriteTimeoutException)
			{
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (Exception e)
			{
				m_CurrentUploadMessage = e.Message;
				CurrentStatus = UploadStatus.Error;
			}
		}

		public override void UploadContinue() {}

		/// <summary>
		/// Starts the upload for one controller. The ProductID property decides between an RCU
		/// start broadcast that needs no reply and the addressed exchange that Reply drives to
		/// completion.
		/// </summary>
		public override void UploadController(TInstallationDefinition installation, TRoom room)
		{
			try
			{
				// Cleared so that Reply and Timeout take the addressed branches even if GetID ran
				// earlier on this instance.
				m_RetrieveID = false;
				m_productID = "";
				// This loop stops at the first ProductID key even when its value is empty, unlike
				// the search in UploadEnd, which keeps looking for a value.
				foreach (TKeyValuePair existingProperty in m_ControllerDetails.AdvancedPropertiesList)
				{
					switch (existingProperty.Key)
					{
						case "ProductID":
							m_productID = existingProperty.Value;
							break;
					}
					if (existingProperty.Key == "ProductID")
						break;
				}

				// No ID: only the RCU start broadcast is sent, and the method reports Complete
				// itself without waiting for any reply.
				if (m_productID == "")
				{
					m_Aborted = false;
					m_CurrentInstallation = installation;
					m_CurrentRoom = room;

					m_CurrentUploadMessage = "Uploading Line Receiver/Room Amp 2 settings";
					CurrentProgress = 0;
					CurrentStatus = UploadStatus.UploadingData;

					// Same opening pattern as before each exchange in this class: open, send an
					// empty command, wait TIMEOUT, then open the port again before the real
					// commands.
					TUploader.Instance.OpenPort(
						m_CurrentInstallation.UploadOptions.ComPort, 
						CONNECT_BAUDRATE, 
						CONNECT_DATABITS,
						CONNECT_STOPBITS,
						CONNECT_PARITY);
					TUploader.Instance.UploadStandardCommand("");
					Thread.Sleep(TIMEOUT);

					TUploader.Instance.OpenPort(
						m_CurrentInstallation.UploadOptions.ComPort, 
						CONNECT_BAUDRATE, 
						CONNECT_DATABITS,
						CONNECT_STOPBITS,
						CONNECT_PARITY);

					// Three broadcasts with no handler. After a further TIMEOUT wait, the port is
					// reopened with the port number only before Complete is reported.
					TUploader.Instance.UploadStandardCommand("@@" + RCUSTARTUPLOAD_COMMAND);
					TUploader.Instance.UploadStandardCommand("@@" + RCUSTARTUPLOAD_COMMAND);
					TUploader.Instance.UploadStandardCommand("@@" + RCUSTARTUPLOAD_COMMAND);

					Thread.Sleep(TIMEOUT);

					TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);

					m_CurrentUploadMessage = "Upload Complete";
					CurrentProgress = 0;
					CurrentStatus = UploadStatus.Complete;
				}
				else
				{
					m_Aborted = false;
					m_CurrentInstallation = installation;
					m_CurrentRoom = room;

					m_CurrentUploadMessage = "Generating upload data";
					CurrentProgress = 0;
					CurrentStatus = UploadStatus.GeneratingData;

					// The document is kept in m_UploadData until the factory-defaults reply
					// arrives.
					m_UploadData = GenerateUploadData();

					CurrentProgress = 100; // complete first stage

					m_CurrentUploadMessage = "Uploading Line Receiver/Room Amp 2 settings";
					CurrentProgress = 0;
					CurrentStatus = UploadStatus.UploadingData;

					TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);
					TUploader.Instance.UploadStandardCommand("");
					Thread.Sleep(TIMEOUT);

					TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);

					// For example, with ID "7" the first command is "@7@$ECHO HELO$". The normal
					// chain is ECHO, then CONNECTSTATE OFF, then DEFAULTS, then the XML transfer,
					// then RS232PATH, then Complete. Failed echoes detour through a buffer reset.
					m_CurrentUploadStage = UploadStage.CheckConnection;
					m_NumberRetry = 6;
					m_UploadCommand = "@" + m_productID + "@" + ECHO_COMMAND;
					TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
				}
			}
			catch (TInvalidPortNumberException)
			{
				m_CurrentUploadMessage = "Invalid serial port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortInUseException)
			{
				m_CurrentUploadMessage = "Serial Port in use by another application";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortNotOpenedException)
			{
				m_CurrentUploadMessage = "Serial Port could not be opened";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TWriteTimeoutException)
			{
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (Exception e)
			{
				m_CurrentUploadMessage = e.Message;
				CurrentStatus = UploadStatus.Error;
			}

		}

		/// <summary>
		/// Handles each reply for the stage in m_CurrentUploadStage. A matching reply moves to the
		/// next stage, resets m_NumberRetry to 6 and sends that stage's command with Reply and
		/// Timeout attached again. Any other reply resends m_UploadCommand until the count reaches
		/// 0, and then the stage fails.
		/// </summary>
		private void Reply(object sender, TReplyEventArgs e)
		{
			try
			{
				if (!m_Aborted)
				{
					switch (m_CurrentUploadStage)
					{
						// Reached only from GetID. There is no retry here: any reply other than
						// the POLL START echo goes straight to an unaddressed echo check.
						case UploadStage.PollStart:
							if (e.Reply.EndsWith(POLLSTART_REPLY + '\r' + '\n'))
							{
								m_CurrentUploadStage = UploadStage.PollSleep;
								m_UploadCommand = POLLSLEEP_COMMAND;
								m_NumberRetry = 6;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
							}
							else
							{
								m_CurrentUploadStage = UploadStage.CheckConnection;
								m_UploadCommand = ECHO_COMMAND;
								m_NumberRetry = 6;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
							}
							break;
						case UploadStage.PollSleep:
							if (e.Reply.EndsWith(POLLSLEEP_REPLY + '\r' + '\n'))
							{
								// After POLL SLEEP is accepted, the echo check is skipped and the
								// sequence goes directly to switching the connect state off.
								m_CurrentUploadStage = UploadStage.ConnectDisable2;
								m_UploadCommand = CONNECTDISABLE_COMMAND;
								m_NumberRetry = 6;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
							}
							else
							{
								// In discovery a failure only raises m_RetrieveIDTimeout, so GetID
								// throws. Outside discovery the upload status becomes Error.
								if (m_NumberRetry == 0)
								{
									if (m_RetrieveID)
									{
										m_RetrieveIDTimeout = true;
									}
									else
									{
										m_CurrentUploadMessage = "Invalid reply from Line Receiver/Room amp 2";
										CurrentProgress = 0;
										CurrentStatus = UploadStatus.Error;
									}
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
						case UploadStage.CheckConnection:
							// Uses EndsWith, so any prefix before the echo is accepted, including
							// a "#ID#" address.
							if (e.Reply.EndsWith(ECHO_REPLY + '\r' + '\n'))
							{
								// Both modes go on to ConnectDisable2. Discovery sends the command
								// bare because the ID is not yet known.
								m_CurrentUploadStage = UploadStage.ConnectDisable2;
								if (m_RetrieveID)
								{
									m_UploadCommand = CONNECTDISABLE_COMMAND;
								}
								else
								{
									m_UploadCommand = "@" + m_productID + "@" + CONNECTDISABLE_COMMAND;
								}
								m_NumberRetry = 6;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
							}
							else
							{
								// Once the echo retries are spent, the upload is not failed. The
								// port is reopened with the connect settings and a buffer reset is
								// tried, the same path a CheckConnection timeout takes at once.
								if (m_NumberRetry == 0)
								{
									if (m_RetrieveID)
									{
										TUploader.Instance.OpenPort(
											m_RetrieveIDCommPort, 
											CONNECT_BAUDRATE, 
											CONNECT_DATABITS,
											CONNECT_STOPBITS,
											CONNECT_PARITY);
									}
									else
									{
										TUploader.Instance.OpenPort(
											m_CurrentInstallation.UploadOptions.ComPort, 
											CONNECT_BAUDRATE, 
											CONNECT_DATABITS,
											CONNECT_STOPBITS,
											CONNECT_PARITY);
									}

									m_CurrentUploadStage = UploadStage.ResetBuffer;
									if (m_RetrieveID)
									{
										m_UploadCommand = "@@" + RESETBUFFER_COMMAND;
									}
									else
									{
										m_UploadCommand = "@" + m_productID + "@" + RESETBUFFER_COMMAND;
									}
									m_NumberRetry = 6;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
						case UploadStage.ConnectDisable2:
							// Accepts the exact addressed echo, or, in discovery only, any reply
							// ending in "!$CONNECTSTATE OFF$" plus CR LF. During discovery
							// m_productID is still empty, so the exact form would be
							// "##!$CONNECTSTATE OFF$" plus CR LF.
							if (e.Reply == "#" + m_productID + "#!" + CONNECTDISABLE_COMMAND + '\r' + '\n' || 
								(m_RetrieveID && e.Reply.EndsWith(CONNECTDISABLE_REPLY + '\r' + '\n')))
							{
								if (m_RetrieveID)
								{
									// Discovery reopens with the port number only and then asks
									// for the ID.
									TUploader.Instance.OpenPort(m_RetrieveIDCommPort);

									m_CurrentUploadStage = UploadStage.GetID;
									m_UploadCommand = GETID_COMMAND;
									m_NumberRetry = 6;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
								else
								{
									m_CurrentUploadStage = UploadStage.FactoryDefaults;
									m_UploadCommand = "@" + m_productID + "@" + FACTORYDEFAULTS_COMMAND;
									m_NumberRetry = 6;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							else
							{
								if (m_NumberRetry == 0)
								{
									if (m_RetrieveID)
									{
										m_RetrieveIDTimeout = true;
									}
									else
									{
										m_CurrentUploadMessage = "Invalid reply from Line Receiver/Room amp 2";
										CurrentProgress = 0;
										CurrentStatus = UploadStatus.Error;
									}
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
						case UploadStage.GetID:
							// Cuts out what follows "!$ID " and drops the last three characters.
							// For example, "!$ID 42$" followed by CR LF is 10 characters: the cut
							// starts at 5 with length 10 - 5 - 3 = 2, giving "42". Setting
							// m_productID is what releases GetID's wait loop.
							if (e.Reply.StartsWith(GETID_REPLY))
							{
								m_productID = e.Reply.Substring(e.Reply.IndexOf(GETID_REPLY) + GETID_REPLY.Length,
									e.Reply.Length - (e.Reply.IndexOf(GETID_REPLY) + GETID_REPLY.Length) - 3);

								// POLL DONE goes out with no handler and is followed by a TIMEOUT
								// wait. Then RS232PATH is sent, addressed with the newly read ID.
								m_UploadCommand = POLLDONE_COMMAND;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand);
								Thread.Sleep(TIMEOUT);
								
								m_CurrentUploadStage = UploadStage.RouteToRCUs;
								m_UploadCommand = "@" + m_productID + "@" + SWITCHTORCUS_COMMAND;
								m_NumberRetry = 6;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
							}
							else
							{
								// No m_RetrieveID check is needed: this stage is only entered from
								// discovery branches.
								if (m_NumberRetry == 0)
								{
										m_RetrieveIDTimeout = true;
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
						case UploadStage.FactoryDefaults:
							// On acceptance no command is sent, so m_NumberRetry is not reset.
							// From here the TXmlUploader reports back through UpdateProgress and
							// Timeout.
							if (e.Reply == "#" + m_productID + "#!" + FACTORYDEFAULTS_COMMAND + '\r' + '\n')
							{
								m_CurrentUploadStage = UploadStage.XmlUpload;
								m_XmlUploader = new TXmlUploader(m_productID, new ProgressUpdate(this.UpdateProgress), new HandleTimeout(this.Timeout));
								// XmlDocument.Save writes the document into the uploader, and
								// SendData then sends it over the installation's port.
								m_UploadData.Save(m_XmlUploader);
								m_XmlUploader.SendData(m_CurrentInstallation.UploadOptions.ComPort);
							}
							else
							{
								if (m_NumberRetry == 0)
								{
									m_CurrentUploadMessage = "Invalid reply from Line Receiver/Room Amp 2";
									CurrentProgress = 0;
									CurrentStatus = UploadStatus.Error;
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
						case UploadStage.RouteToRCUs:
							if (e.Reply == "#" + m_productID + "#!" + SWITCHTORCUS_COMMAND + '\r' + '\n')
							{
								// In discovery the route switch is followed by ENDUPLOAD. In a
								// normal upload the route switch is the last step and reports
								// Complete at 100.
								if (m_RetrieveID)
								{
									TUploader.Instance.OpenPort(m_RetrieveIDCommPort);

									m_CurrentUploadStage = UploadStage.EndUpload;
									m_NumberRetry = 6;
									m_UploadCommand = "@" + m_productID + "@" + ENDUPLOAD_COMMAND;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
								else
								{
									m_CurrentUploadMessage = "Upload complete";
									CurrentProgress = 100;
									CurrentStatus = UploadStatus.Complete;

								}
							}
							else
							{
								if (m_NumberRetry == 0)
								{
									m_CurrentUploadMessage = "Invalid reply from Line Receiver/Room Amp 2";
									CurrentProgress = 0;
									CurrentStatus = UploadStatus.Error;
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
						case UploadStage.ResetBuffer:
							// Acceptance has the same shape as ConnectDisable2. During discovery
							// the reset was sent as "@@$RESET$".
							if (e.Reply == "#" + m_productID + "#!" + RESETBUFFER_COMMAND + '\r' + '\n' || 
								(m_RetrieveID && e.Reply.EndsWith(RESETBUFFER_REPLY + '\r' + '\n')))
							{
								// Discovery goes on to ask for the ID. A normal upload reopens
								// with the port number only and sends DEFAULTS.
								if (m_RetrieveID)
								{
									TUploader.Instance.OpenPort(m_RetrieveIDCommPort);

									m_CurrentUploadStage = UploadStage.GetID;
									m_UploadCommand = GETID_COMMAND;
									m_NumberRetry = 6;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
								else
								{
									TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);

									m_CurrentUploadStage = UploadStage.FactoryDefaults;
									m_UploadCommand = "@" + m_productID + "@" + FACTORYDEFAULTS_COMMAND;
									m_NumberRetry = 6;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							else
							{
								if (m_NumberRetry == 0)
								{
									// Unlike the other stages, a reset failure in discovery sets
									// both the timeout flag and the Error status.
									if (m_RetrieveID) m_RetrieveIDTimeout = true;
									m_CurrentUploadMessage = "Invalid reply from Line Receiver/Room Amp 2";
									CurrentProgress = 0;
									CurrentStatus = UploadStatus.Error;
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
						case UploadStage.ConnectDisable1:
							if (e.Reply == "#" + m_productID + "#!" + CONNECTDISABLE_COMMAND + '\r' + '\n')
							{
								TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);

								m_CurrentUploadStage = UploadStage.FactoryDefaults;
								m_UploadCommand = "@" + m_productID + "@" + FACTORYDEFAULTS_COMMAND;
								m_NumberRetry = 6;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
							}
							else
							{
								if (m_NumberRetry == 0)
								{
									m_CurrentUploadMessage = "Invalid reply from Line Receiver/Room Amp 2";
									CurrentProgress = 0;
									CurrentStatus = UploadStatus.Error;
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
						case UploadStage.EndUpload:
							// Uses EndsWith, so an addressed "#ID#" prefix is accepted.
							if (e.Reply.EndsWith(ENDUPLOAD_REPLY + '\r' + '\n'))
							{
								m_CurrentUploadMessage = "Upload Complete";
								CurrentProgress = 100;
								CurrentStatus = UploadStatus.Complete;
							}
							else
							{
								if (m_NumberRetry == 0)
								{
									m_CurrentUploadMessage = "Invalid reply from Line Receiver/Room Amp 2";
									CurrentProgress = 0;
									CurrentStatus = UploadStatus.Error;
								}
								else
								{
									m_NumberRetry = m_NumberRetry - 1;
									TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
								}
							}
							break;
					}
				}
			}
			catch (TInvalidPortNumberException)
			{
				// Every handler in this method also raises m_RetrieveIDTimeout during discovery,
				// so an exception here ends GetID's wait loop with its timeout exception.
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = "Invalid serial port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortInUseException)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = "Serial Port in use by another application";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortNotOpenedException)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = "Serial Port could not be opened";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TWriteTimeoutException)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (Exception e2)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = e2.Message;
				CurrentStatus = UploadStatus.Error;
			}
		}

		/// <summary>
		/// Receives progress from the TXmlUploader. Values below 100 are passed to CurrentProgress;
		/// for example, 40 shows as 40. At 100 or more the XML transfer counts as done and the
		/// RS232PATH stage starts, addressed with m_productID.
		/// </summary>
		private void UpdateProgress(object sender, TProgressEventArgs e)
		{
			try
			{
				if (!m_Aborted)
				{
					if (e.Progress < 100)
					{
						CurrentProgress = e.Progress;
					}
					else
					{
						m_CurrentUploadStage = UploadStage.RouteToRCUs;
						m_UploadCommand = "@" + m_productID + "@" + SWITCHTORCUS_COMMAND;
						m_NumberRetry = 6;
						TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
					}
				}
			}
			catch (TInvalidPortNumberException)
			{
				m_CurrentUploadMessage = "Invalid serial port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortInUseException)
			{
				m_CurrentUploadMessage = "Serial Port in use by another application";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortNotOpenedException)
			{
				m_CurrentUploadMessage = "Serial Port could not be opened";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TWriteTimeoutException)
			{
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (Exception e2)
			{
				m_CurrentUploadMessage = e2.Message;
				CurrentStatus = UploadStatus.Error;
			}
		}

		/// <summary>
		/// Handles a missing reply, per stage. PollStart and CheckConnection move on at once
		/// without spending retries. ResetBuffer and the other command stages resend until
		/// m_NumberRetry reaches 0. The XML stage fails immediately.
		/// </summary>
		private void Timeout(object sender, TTimeoutEventArgs e)
		{
			try
			{
				if (!m_Aborted)
				{
					// Only discovery reaches PollStart, so the discovery port is used. A silent
					// unit gets POLL DONE and, after a TIMEOUT wait, an unaddressed echo with a
					// fresh retry count.
					if (m_CurrentUploadStage == UploadStage.PollStart)
					{
						TUploader.Instance.OpenPort(m_RetrieveIDCommPort);
						m_UploadCommand = POLLDONE_COMMAND;
						TUploader.Instance.UploadStandardCommand(m_UploadCommand);
						Thread.Sleep(TIMEOUT);

						m_CurrentUploadStage = UploadStage.CheckConnection;
						TUploader.Instance.OpenPort(m_RetrieveIDCommPort);
						m_UploadCommand = ECHO_COMMAND;
						m_NumberRetry = 6;
						TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
					}
					else if (m_CurrentUploadStage == UploadStage.CheckConnection)
					{
						// A missing echo goes straight to a buffer reset at the connect settings,
						// whereas a wrong echo is first retried six times in Reply.
						if (m_RetrieveID)
						{
							TUploader.Instance.OpenPort(
								m_RetrieveIDCommPort, 
								CONNECT_BAUDRATE, 
								CONNECT_DATABITS,
								CONNECT_STOPBITS,
								CONNECT_PARITY);
						}
						else
						{
							TUploader.Instance.OpenPort(
								m_CurrentInstallation.UploadOptions.ComPort, 
								CONNECT_BAUDRATE, 
								CONNECT_DATABITS,
								CONNECT_STOPBITS,
								CONNECT_PARITY);
						}

						m_CurrentUploadStage = UploadStage.ResetBuffer;
						if (m_RetrieveID)
						{
							m_UploadCommand = "@@" + RESETBUFFER_COMMAND;
						}
						else
						{
							m_UploadCommand = "@" + m_productID + "@" + RESETBUFFER_COMMAND;
						}
						m_NumberRetry = 6;
						TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
					}
					else if (m_CurrentUploadStage == UploadStage.ResetBuffer)
					{
						// When resends remain, each one reopens the port with the connect settings
						// first, as the original reset did.
						if (m_NumberRetry == 0)
						{
							if (m_RetrieveID)
							{
								m_RetrieveIDTimeout = true;
							}
							else
							{
								m_CurrentUploadMessage = "Communications with Line Receiver/Room Amp 2 have timed out";
								CurrentProgress = 0;
								CurrentStatus = UploadStatus.Error;
							}
						}
						else
						{
							if (!m_Aborted)
							{
								if (m_RetrieveID)
								{
									TUploader.Instance.OpenPort(
										m_RetrieveIDCommPort, 
										CONNECT_BAUDRATE, 
										CONNECT_DATABITS,
										CONNECT_STOPBITS,
										CONNECT_PARITY);
								}
								else
								{
									TUploader.Instance.OpenPort(
										m_CurrentInstallation.UploadOptions.ComPort, 
										CONNECT_BAUDRATE, 
										CONNECT_DATABITS,
										CONNECT_STOPBITS,
										CONNECT_PARITY);
								}

								m_NumberRetry = m_NumberRetry - 1;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
							}
						}
					}
					else if (m_CurrentUploadStage != UploadStage.XmlUpload)
					{
						// In discovery, exhausted retries only raise m_RetrieveIDTimeout.
						// Otherwise the upload fails with the timed-out message.
						if (m_NumberRetry == 0)
						{
							if (m_RetrieveID)
							{
								m_RetrieveIDTimeout = true;
							}
							else
							{
								m_CurrentUploadMessage = "Communications with Line Receiver/Room Amp 2 have timed out";
								CurrentProgress = 0;
								CurrentStatus = UploadStatus.Error;
							}
						}
						else
						{
							if (!m_Aborted)
							{
								m_NumberRetry = m_NumberRetry - 1;
								TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
							}
						}
					}
					else
					{
						// A timeout reported by the TXmlUploader fails the upload with no resend.
						m_CurrentUploadMessage = "Communications with Line Receiver/Room Amp 2 have timed out";
						CurrentProgress = 0;
						CurrentStatus = UploadStatus.Error;
					}
				}
			}
			catch (TInvalidPortNumberException)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = "Invalid serial port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortInUseException)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = "Serial Port in use by another application";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TPortNotOpenedException)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = "Serial Port could not be opened";
				CurrentStatus = UploadStatus.Error;
			}
			catch (TWriteTimeoutException)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
				CurrentStatus = UploadStatus.Error;
			}
			catch (Exception e2)
			{
				if (m_RetrieveID) m_RetrieveIDTimeout = true;
				m_CurrentUploadMessage = e2.Message;
				CurrentStatus = UploadStatus.Error;
			}
		}


		/// <summary>
		/// Builds the settings document from the controller's mute-trigger properties, the room's
		/// RCUs, the main room's controller and the room's RS232 flag. For example: LR2 containing
		/// MuteTrigger id="1" list="None", then ZoneRCU type="Basik", SubZoneRCU type="None",
		/// MainController type="CM" and Trike enable="No". On any exception it sets Error and
		/// returns null.
		/// </summary>
		private XmlDocument GenerateUploadData()
		{
			try
			{
				bool muteTriggerOneZone = false;
				bool muteTriggerOneSubZone = false;
				bool muteTriggerOneHeadphones = false;
				bool muteTriggerTwoZone = false;
				bool muteTriggerTwoSubZone = false;
				bool muteTriggerTwoHeadphones = false;
				bool muteTriggerThreeZone = false;
				bool muteTriggerThreeSubZone = false;
				bool muteTriggerThreeHeadphones = false;

				// Flags for keys that are absent stay false. A value Convert.ToBoolean cannot
				// parse is written back into the controller's property list as "False", and its
				// flag stays false.
				foreach (TKeyValuePair existingProperty in m_ControllerDetails.AdvancedPropertiesList)
				{	
					switch (existingProperty.Key)
					{
						case "MuteTriggerOneZone":
							try { muteTriggerOneZone = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
						case "MuteTriggerOneSubZone":
							try { muteTriggerOneSubZone = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
						case "MuteTriggerOneHeadphones":
							try { muteTriggerOneHeadphones = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
						case "MuteTriggerTwoZone":
							try { muteTriggerTwoZone = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
						case "MuteTriggerTwoSubZone":
							try { muteTriggerTwoSubZone = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
						case "MuteTriggerTwoHeadphones":
							try { muteTriggerTwoHeadphones = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
						case "MuteTriggerThreeZone":
							try { muteTriggerThreeZone = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
						case "MuteTriggerThreeSubZone":
							try { muteTriggerThreeSubZone = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
						case "MuteTriggerThreeHeadphones":
							try { muteTriggerThreeHeadphones = Convert.ToBoolean(existingProperty.Value); }
							catch (Exception){existingProperty.Value = false.ToString();}
							break;
					}
				}

				// The three MuteTrigger elements, ids "1" to "3", come first, then ZoneRCU,
				// SubZoneRCU, MainController and Trike, in this order.
				XmlDocument newDocument = new XmlDocument();
				XmlElement newElement = newDocument.CreateElement("LR2");

				XmlElement el = newDocument.CreateElement("MuteTrigger");
				XmlAttribute at = newDocument.CreateAttribute("id");
				at.Value = "1";
				el.Attributes.Append(at);
				XmlAttribute at2 = newDocument.CreateAttribute("list");
				at2.Value = this.GenerateMuteList(muteTriggerOneZone, muteTriggerOneSubZone, muteTriggerOneHeadphones);
				el.Attributes.Append(at2);
				newElement.AppendChild(el);

				XmlElement el2 = newDocument.CreateElement("MuteTrigger");
				XmlAttribute at3 = newDocument.CreateAttribute("id");
				at3.Value = "2";
				el2.Attributes.Append(at3);
				XmlAttribute at4 = newDocument.CreateAttribute("list");
				at4.Value = this.GenerateMuteList(muteTriggerTwoZone, muteTriggerTwoSubZone, muteTriggerTwoHeadphones);
				el2.Attributes.Append(at4);
				newElement.AppendChild(el2);

				XmlElement el3 = newDocument.CreateElement("MuteTrigger");
				XmlAttribute at5 = newDocument.CreateAttribute("id");
				at5.Value = "3";
				el3.Attributes.Append(at5);
				XmlAttribute at6 = newDocument.CreateAttribute("list");
				at6.Value = this.GenerateMuteList(muteTriggerThreeZone, muteTriggerThreeSubZone, muteTriggerThreeHeadphones);
				el3.Attributes.Append(at6);
				newElement.AppendChild(el3);

				// Maps each RCU's product name to a type: "RCU" or "VEKTO" gives "RCU", "Basik"
				// gives "Basik", "BASIK 3" or "BASIK 3 IR" gives "Skint", and any other name gives
				// "IRRx". InSubzone decides which type is set, and a zone with no RCU keeps
				// "None".
				string zoneRCUType = "None";
				string subZoneRCUType = "None";
				bool foundZoneRCU = false;
				bool foundSubZoneRCU = false;
				foreach (TRoomControlUnit roomControlUnit in m_CurrentRoom.RcuList)
				{
					switch (roomControlUnit.RcuDetails.ProductName)
					{
						case "RCU":
						case "VEKTO":
							if (roomControlUnit.RcuDetails.InSubzone && !foundSubZoneRCU)
							{
								subZoneRCUType = "RCU";
							}
							else if (!foundZoneRCU)
							{
								zoneRCUType = "RCU";
							}
							break;
						case "Basik":
							if (roomControlUnit.RcuDetails.InSubzone && !foundSubZoneRCU)
							{
								subZoneRCUType = "Basik";
							}
							else if (!foundZoneRCU)
							{
								zoneRCUType = "Basik";
							}
							break;
						case "BASIK 3":
						case "BASIK 3 IR":
							if (roomControlUnit.RcuDetails.InSubzone && !foundSubZoneRCU)
							{
								subZoneRCUType = "Skint";
							}
							else if (!foundZoneRCU)
							{
								zoneRCUType = "Skint";
							}
							break;
						default:
							if (roomControlUnit.RcuDetails.InSubzone && !foundSubZoneRCU)
							{
								subZoneRCUType = "IRRx";
							}
							else if (!foundZoneRCU)
							{
								zoneRCUType = "IRRx";
							}
							break;
					}
					// Stops as soon as both types differ from "None". For example, with a zone
					// Basik followed by a subzone VEKTO, the loop ends after the VEKTO, and any
					// RCU listed later has no effect.
					if (subZoneRCUType != "None" && zoneRCUType != "None")
					{
						break;
					}
				}
				XmlElement ZoneRCUElement = newDocument.CreateElement("ZoneRCU");
				XmlAttribute zoneRCUAttribute = newDocument.CreateAttribute("type");
				zoneRCUAttribute.Value = zoneRCUType;
				ZoneRCUElement.Attributes.Append(zoneRCUAttribute);
				newElement.AppendChild(ZoneRCUElement);
				XmlElement SubZoneRCUElement = newDocument.CreateElement("SubZoneRCU");
				XmlAttribute subZoneRCUAttribute = newDocument.CreateAttribute("type");
				subZoneRCUAttribute.Value = subZoneRCUType;
				SubZoneRCUElement.Attributes.Append(subZoneRCUAttribute);
				newElement.AppendChild(SubZoneRCUElement);

				// Taken from the installation's main room controller, not from this room. A name
				// starting with "INTERSEKT" gives "Intersekt", "CLASSIK" or "UNIDISK" gives "CM",
				// and anything else gives "Other".
				string product = m_CurrentInstallation.GetMainRoom().RoomController.ControllerDetails.ProductName;
				string mainController = "Other";
				if (product.StartsWith("INTERSEKT"))
				{
					mainController = "Intersekt";
				}
				else if (product.StartsWith("CLASSIK") || product.StartsWith("UNIDISK"))
				{
					mainController = "CM";
				}
				XmlElement MainControllerElement = newDocument.CreateElement("MainController");
				XmlAttribute mainControllerAttribute = newDocument.CreateAttribute("type");
				mainControllerAttribute.Value = mainController;
				MainControllerElement.Attributes.Append(mainControllerAttribute);
				newElement.AppendChild(MainControllerElement);

				string trikeEnable = "No";
				if (m_CurrentRoom.RS232Control)
					trikeEnable = "Yes";

				XmlElement TrikeEnableElement = newDocument.CreateElement("Trike");
				XmlAttribute trikeEnableAttribute = newDocument.CreateAttribute("enable");
				trikeEnableAttribute.Value = trikeEnable;
				TrikeEnableElement.Attributes.Append(trikeEnableAttribute);
				newElement.AppendChild(TrikeEnableElement);
				
				// The root is attached last, so the returned document holds a single LR2 element
				// with all the children above.
				newDocument.AppendChild(newElement);

				return newDocument;
			}
			catch (TInvalidPortNumberException)
			{
				m_CurrentUploadMessage = "Invalid serial port";
				CurrentStatus = UploadStatus.Error;
				return null;
			}
			catch (TPortInUseException)
			{
				m_CurrentUploadMessage = "Serial Port in use by another application";
				CurrentStatus = UploadStatus.Error;
				return null;
			}
			catch (TPortNotOpenedException)
			{
				m_CurrentUploadMessage = "Serial Port could not be opened";
				CurrentStatus = UploadStatus.Error;
				return null;
			}
			catch (TWriteTimeoutException)
			{
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
				CurrentStatus = UploadStatus.Error;
				return null;
			}
			catch (Exception e)
			{
				m_CurrentUploadMessage = e.Message;
				CurrentStatus = UploadStatus.Error;
				return null;
			}
		}

		/// <summary>
		/// Joins the outputs a trigger mutes, with ", " between groups. For example, zone and
		/// headphones give "ZoneLineOutput, ZonePowerAmp, HeadPhones", subzone alone gives
		/// "SubZoneLineOutput, SubZonePowerAmp", and none gives "None".
		/// </summary>
		private string GenerateMuteList(bool zone, bool subzone, bool headphones)
		{
			try
			{
				string list = "";
				if (zone)
				{
					list = list + "ZoneLineOutput, ZonePowerAmp";
				}
				if (subzone)
				{
					if (list != "")
					{
						list = list + ", ";
					}
					list = list + "SubZoneLineOutput, SubZonePowerAmp";
				}
				if (headphones)
				{
					if (list != "")
					{
						list = list + ", ";
					}
					list = list + "HeadPhones";
				}
				if (list == "")
				{
					return "None";
				}
				else
				{
					return list;
				}
			}
			catch (TInvalidPortNumberException)
			{
				m_CurrentUploadMessage = "Invalid serial port";
				CurrentStatus = UploadStatus.Error;
				return null;
			}
			catch (TPortInUseException)
			{
				m_CurrentUploadMessage = "Serial Port in use by another application";
				CurrentStatus = UploadStatus.Error;
				return null;
			}
			catch (TPortNotOpenedException)
			{
				m_CurrentUploadMessage = "Serial Port could not be opened";
				CurrentStatus = UploadStatus.Error;
				return null;
			}
			catch (TWriteTimeoutException)
			{
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
				CurrentStatus = UploadStatus.Error;
				return null;
			}
			catch (Exception e)
			{
				m_CurrentUploadMessage = e.Message;
				CurrentStatus = UploadStatus.Error;
				return null;
			}
		}

		/// <summary>
		/// A Sektor unit takes all its settings in UploadController and routes nothing room by
		/// room, so as a main room's driver it has nothing to send for a room and the walk over the
		/// rooms goes straight on. The installation is kept for UploadEnd, which ends the main
		/// room's upload after its RCUs.
		/// </summary>
		public override void UploadControllerForRoom(TInstallationDefinition installation, TRoom room, TRoom targetRoom)
		{
			m_CurrentInstallation = installation;
			CurrentStatus = UploadStatus.Complete;
		}
	
		public override void UploadSkip() {}

		/// <summary>
		/// Blocks the caller while an unaddressed discovery exchange runs on the registry's
		/// "commport". It returns the ID the unit reports, or throws if a callback gives up. Reply
		/// and Timeout keep driving RS232PATH and ENDUPLOAD after the ID has been returned.
		/// </summary>
		public string GetID()
		{
			m_Aborted = false;

			m_RetrieveID = true;
			m_RetrieveIDTimeout = false;
			m_productID = "";
			m_RetrieveIDCommPort = (int)TPeldevioInfoRegistry.Instance.GetItem("commport");

			// Same wake-up pattern as in UploadController: open, send an empty command, wait
			// TIMEOUT, then open again.
			TUploader.Instance.OpenPort(m_RetrieveIDCommPort);
			TUploader.Instance.UploadStandardCommand("");
			Thread.Sleep(TIMEOUT);

			TUploader.Instance.OpenPort(m_RetrieveIDCommPort);

			// Discovery starts with POLL START, sent bare, with a fresh retry count.
			m_CurrentUploadStage = UploadStage.PollStart;
			m_NumberRetry = 6;
			m_UploadCommand = POLLSTART_COMMAND;
			TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);

			// Checks every 2000 ms. The loop has no count of its own and ends only when a callback
			// sets m_productID or m_RetrieveIDTimeout.
			while (m_productID == "" && !m_RetrieveIDTimeout)
			{
				Thread.Sleep(TIMEOUT);
			}

			// The timeout exit clears m_RetrieveID. After an ID is found it stays set, so the
			// RS232PATH and ENDUPLOAD steps keep their discovery branches; UploadController
			// clears it so that it takes the addressed, non-discovery branches in Reply and Timeout.
			if (m_RetrieveIDTimeout)
			{
				// Both flags are cleared before throwing, so a later call starts without a stale
				// timeout and UploadController-style branches apply again.
				m_RetrieveIDTimeout = false;
				m_RetrieveID = false;
				throw new Exception("Communications with Line Receiver 2 or Room Amp 2" + "\r\n" + "have timed out.  Please check all cables and try again.");
			}
			else
			{
				return m_productID;
			}
		}
	}
}
