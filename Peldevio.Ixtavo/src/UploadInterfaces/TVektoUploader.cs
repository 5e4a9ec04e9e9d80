using System;
using System.IO;
using System.Xml;
using System.Threading;

using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.ApplicationBlocks.SerialIO;
using Peldevio.Ixtavo.Uploader;

namespace Peldevio.Ixtavo.UploadInterfaces
{
	/// <summary>
	/// Uploads a Vekto RCU, addressed by its product ID (the "SerialNumber" advanced property). As
	/// in TSektorUploader, each command is sent with Reply and Timeout callbacks and the next stage
	/// is chosen inside them: the unit is woken, checked with ECHO, and then sent its data as XML
	/// through TXmlUploader. Settings go as a VEKTO document (room, network and sources); software
	/// goes as a VEKTOSOFTWARE document holding the records of the RCU software file. GetID reads
	/// the product ID of the unit on the "commport" port, blocking until it answers.
	/// </summary>
	public class TVektoUploader : TRcuUploader
	{
		private const string ECHO_COMMAND = "$ECHO HELO$";
		private const string ECHO_REPLY = "!$ECHO <HELO>$";
		private const string GETID_COMMAND = "$ID ?$";
		private const string GETID_REPLY = "!$ID ";
		private const string SOFTWARE_FILENAME = "IXTAVO.U20";

		private enum UploadStage
		{
			NotStarted,
			CheckConnection,
			XmlUpload,
			GetID
		}

		private const int TIMEOUT = 2000;

		private volatile bool m_RetrieveIDTimeout = false;
		private UploadStage m_CurrentUploadStage = UploadStage.NotStarted;
		private int m_NumberRetry = 6;
		private bool m_Aborted = false;

		private TInstallationDefinition m_CurrentInstallation;
		private XmlDocument m_UploadData;
		private string m_UploadCommand;
		private volatile string m_productID;
		private TXmlUploader m_XmlUploader;

		public TVektoUploader(TRcuDetails rcuDetails) : base(rcuDetails)
		{
		}

		public override void Upload() {}

		public override void UploadContinue() {}

		public override void UploadSkip() {}

		/// <summary>
		/// Sends the RCU's settings for the room it is in.
		/// </summary>
		public override void UploadRcu(TInstallationDefinition installation, TRoom room)
		{
			StartUpload(installation, room, false);
		}

		/// <summary>
		/// Sends the RCU software file from the data folder.
		/// </summary>
		public override void UploadSoftware(TInstallationDefinition installation, TRoom room)
		{
			StartUpload(installation, room, true);
		}

		public override void UploadAbort()
		{
			try
			{
				// The flag is set first so that callbacks already in flight do nothing.
				m_Aborted = true;
				if (m_XmlUploader != null)
				{
					m_XmlUploader.AbortUpload();
				}
				m_CurrentUploadMessage = "Upload Aborted";
				CurrentProgress = 0;
				CurrentStatus = UploadStatus.Aborted;
			}
			catch (Exception e)
			{
				ReportError(e);
			}
		}

		/// <summary>
		/// Asks the unit on the "commport" port for its product ID and waits for the answer. Throws
		/// when the unit does not answer.
		/// </summary>
		public string GetID()
		{
			m_Aborted = false;
			m_RetrieveIDTimeout = false;
			m_productID = "";
			int commPort = (int)TPeldevioInfoRegistry.Instance.GetItem("commport");

			// An empty line wakes the unit before the first command, as for the Sektor units.
			TUploader.Instance.OpenPort(commPort);
			TUploader.Instance.UploadStandardCommand("");
			Thread.Sleep(TIMEOUT);

			TUploader.Instance.OpenPort(commPort);

			m_CurrentUploadStage = UploadStage.GetID;
			m_NumberRetry = 6;
			m_UploadCommand = GETID_COMMAND;
			TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);

			while (m_productID == "" && !m_RetrieveIDTimeout)
			{
				Thread.Sleep(TIMEOUT);
			}

			if (m_RetrieveIDTimeout)
			{
				m_RetrieveIDTimeout = false;
				throw new Exception("Communications with the Vekto have timed out." + "\r\n" + "Please check all cables and try again.");
			}
			return m_productID;
		}

		private void StartUpload(TInstallationDefinition installation, TRoom room, bool software)
		{
			try
			{
				m_Aborted = false;
				m_CurrentUploadStage = UploadStage.NotStarted;
				m_CurrentInstallation = installation;
				m_productID = GetProperty("SerialNumber");

				m_CurrentUploadMessage = "Generating upload data";
				CurrentProgress = 0;
				CurrentStatus = UploadStatus.GeneratingData;

				if (software)
				{
					m_UploadData = GenerateSoftwareData();
				}
				else
				{
					m_UploadData = GenerateSettingsData(room);
				}

				CurrentProgress = 100; // complete first stage

				m_CurrentUploadMessage = software ? "Uploading Vekto software" : "Uploading Vekto settings";
				CurrentProgress = 0;
				CurrentStatus = UploadStatus.UploadingData;

				TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);
				TUploader.Instance.UploadStandardCommand("");
				Thread.Sleep(TIMEOUT);

				TUploader.Instance.OpenPort(m_CurrentInstallation.UploadOptions.ComPort);

				m_CurrentUploadStage = UploadStage.CheckConnection;
				m_NumberRetry = 6;
				m_UploadCommand = "@" + m_productID + "@" + ECHO_COMMAND;
				TUploader.Instance.UploadStandardCommand(m_UploadCommand, new HandleReply(this.Reply), new HandleTimeout(this.Timeout), TIMEOUT);
			}
			catch (Exception e)
			{
				ReportError(e);
			}
		}

		private void Reply(object sender, TReplyEventArgs e)
		{
			try
			{
				if (!m_Aborted)
				{
					switch (m_CurrentUploadStage)
					{
						case UploadStage.CheckConnection:
							if (e.Reply.EndsWith(ECHO_REPLY + '\r' + '\n'))
							{
								// The unit answered, so its data goes next; UpdateProgress reports
								// the end of the transfer.
								m_CurrentUploadStage = UploadStage.XmlUpload;
								m_XmlUploader = new TXmlUploader(m_productID, new ProgressUpdate(this.UpdateProgress), new HandleTimeout(this.Timeout));
								m_UploadData.Save(m_XmlUploader);
								m_XmlUploader.SendData(m_CurrentInstallation.UploadOptions.ComPort);
							}
							else
							{
								Retry("Invalid reply from Vekto");
							}
							break;
						case UploadStage.GetID:
							if (e.Reply.StartsWith(GETID_REPLY))
							{
								// The ID follows the reply marker; the last 3 characters are "$\r\n".
								m_productID = e.Reply.Substring(GETID_REPLY.Length, e.Reply.Length - GETID_REPLY.Length - 3);
							}
							else
							{
								Retry("Invalid reply from Vekto");
							}
							break;
					}
				}
			}
			catch (Exception e2)
			{
				ReportError(e2);
			}
		}

		private void Timeout(object sender, TTimeoutEventArgs e)
		{
			try
			{
				if (!m_Aborted)
				{
					if (m_CurrentUploadStage == UploadStage.XmlUpload)
					{
						// TXmlUploader has already used up its own retries.
						m_CurrentUploadMessage = "Communications with Vekto have timed out";
						CurrentProgress = 0;
						CurrentStatus = UploadStatus.Error;
					}
					else
					{
						Retry("Communications with Vekto have timed out");
					}
				}
			}
			catch (Exception e2)
			{
				ReportError(e2);
			}
		}

		/// <summary>
		/// Sends the current command again, or gives up once the retries are used: GetID then stops
		/// waiting, and an upload reports the error.
		/// </summary>
		private void Retry(string failMessage)
		{
			if (m_NumberRetry == 0)
			{
				if (m_CurrentUploadStage == UploadStage.GetID)
				{
					m_RetrieveIDTimeout = true;
				}
				else
				{
					m_CurrentUploadMessage = failMessage;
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
						m_CurrentUploadMessage = "Upload complete";
						CurrentProgress = 100;
						CurrentStatus = UploadStatus.Complete;
					}
				}
			}
			catch (Exception e2)
			{
				ReportError(e2);
			}
		}

		/// <summary>
		/// Reports a failure as an Error status; a failed GetID stops waiting.
		/// </summary>
		private void ReportError(Exception e)
		{
			if (m_CurrentUploadStage == UploadStage.GetID)
			{
				m_RetrieveIDTimeout = true;
				return;
			}

			if (e is TInvalidPortNumberException)
				m_CurrentUploadMessage = "Invalid serial port";
			else if (e is TPortInUseException)
				m_CurrentUploadMessage = "Serial Port in use by another application";
			else if (e is TPortNotOpenedException)
				m_CurrentUploadMessage = "Serial Port could not be opened";
			else if (e is TWriteTimeoutException)
				m_CurrentUploadMessage = "Serial Port failure whilst writing to port";
			else
				m_CurrentUploadMessage = e.Message;
			CurrentProgress = 0;
			CurrentStatus = UploadStatus.Error;
		}

		/// <summary>
		/// The value of the RCU's advanced property, or "" when it has none.
		/// </summary>
		private string GetProperty(string key)
		{
			foreach (TKeyValuePair property in m_rcuDetails.AdvancedPropertiesList)
			{
				if (property.Key == key)
				{
					return property.Value;
				}
			}
			return "";
		}

		/// <summary>
		/// Builds &lt;VEKTO&gt; with the room the RCU is in (name, zone or subzone, volume limit),
		/// its network settings, and the sources plugged into the room's controller with their
		/// ports.
		/// </summary>
		private XmlDocument GenerateSettingsData(TRoom room)
		{
			XmlDocument newDocument = new XmlDocument();
			XmlElement vektoElement = newDocument.CreateElement("VEKTO");

			XmlElement roomElement = newDocument.CreateElement("Room");
			roomElement.SetAttribute("name", room.RoomName);
			roomElement.SetAttribute("zone", m_rcuDetails.InSubzone ? "SubZone" : "Zone");
			roomElement.SetAttribute("volumeLimit", room.VolumeLimit.ToString());
			vektoElement.AppendChild(roomElement);

			XmlElement networkElement = newDocument.CreateElement("Network");
			networkElement.SetAttribute("ipAddress", GetProperty("IPAddress"));
			networkElement.SetAttribute("subnetMask", GetProperty("SubnetMask"));
			networkElement.SetAttribute("gateway", GetProperty("Gateway"));
			vektoElement.AppendChild(networkElement);

			foreach (TSourceDevice source in room.RoomController.SourceList)
			{
				XmlElement sourceElement = newDocument.CreateElement("Source");
				sourceElement.SetAttribute("name", source.SourceDetails.SourceName);
				sourceElement.SetAttribute("port", room.RoomController.GetPortNumber(source).ToString());
				vektoElement.AppendChild(sourceElement);
			}

			newDocument.AppendChild(vektoElement);
			return newDocument;
		}

		/// <summary>
		/// Builds &lt;VEKTOSOFTWARE version=".."&gt; with one Record per line of the RCU software
		/// file after its VERSION line.
		/// </summary>
		private XmlDocument GenerateSoftwareData()
		{
			XmlDocument newDocument = new XmlDocument();
			XmlElement softwareElement = newDocument.CreateElement("VEKTOSOFTWARE");

			using (StreamReader file = new StreamReader(TDataStore.Instance.FullPath + SOFTWARE_FILENAME))
			{
				string line = file.ReadLine();
				softwareElement.SetAttribute("version", line.Substring(line.IndexOf(' ') + 1).Trim());

				line = file.ReadLine();
				while (line != null)
				{
					if (line.Length > 0)
					{
						XmlElement recordElement = newDocument.CreateElement("Record");
						recordElement.SetAttribute("data", line);
						softwareElement.AppendChild(recordElement);
					}
					line = file.ReadLine();
				}
			}

			newDocument.AppendChild(softwareElement);
			return newDocument;
		}
	}
}
