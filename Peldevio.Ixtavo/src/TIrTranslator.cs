using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;

using Peldevio.Ixtavo.IxtavoCollections;
using Peldevio.Ixtavo.UploadInterfaces;
using Peldevio.Ixtavo.Uploader;
using Peldevio.ApplicationBlocks.DataStore;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Uploads command tables for third-party sources to an IR translator over a serial port, and
	/// also runs learn-code and test-command exchanges with it. The sources, flasher lists and
	/// source ports are parallel lists matched by index.
	/// </summary>
	public sealed class TIrTranslator : IUploadable		
	{

		private TIrTranslator()
		{}
		
		/// <summary>
		/// Test-only form: a single flasher sequence and no sources, so Upload throws until sources
		/// exist. TestCommand uses this first flasher sequence.
		/// </summary>
		public TIrTranslator(string deviceId, Int32 commPort, string flasherList)
		{
			ArrayList flasherListArray = new ArrayList();
			flasherListArray.Add(flasherList);

			ValidateParams(deviceId, commPort, flasherListArray, null, null);
		}

		public TIrTranslator(string deviceId, Int32 commPort, ArrayList flasherList, TSourceList thirdPartySources, ArrayList sourcePorts)
		{	
			if(flasherList == null || thirdPartySources == null || sourcePorts == null) throw new ArgumentNullException("flasherList or thirdPartySources or sourcePorts");

			// BuildXmlCommand reads the three lists at the same index, so unequal counts would
			// read past the end of the shorter list.
			if(flasherList.Count != thirdPartySources.Count || thirdPartySources.Count != sourcePorts.Count) throw new ArgumentException("The number of sources, ports and flasher output entries must be the same");

			ValidateParams(deviceId, commPort, flasherList, thirdPartySources, sourcePorts);
		}

		private void ValidateParams(string deviceId, Int32 commPort, ArrayList flasherList, TSourceList thirdPartySources, ArrayList sourcePorts)
		{
			// Checked before Trim, so a device ID of only spaces passes and becomes empty.
			if(deviceId == null || deviceId.Length == 0) throw new ArgumentException("Null or blank device ID");	

			this.m_deviceId = deviceId.Trim();	
			// With ID "7" the destination prefix is "@7@ ", and every command string is appended
			// straight after it.
			this.m_destinationId = "@" + m_deviceId + "@ ";
			this.m_commPort = commPort;
					
			this.m_flasherList = flasherList;
			VerifyFlasherList();
			
			this.m_thirdPartySources = thirdPartySources;
			this.m_sourcePorts = sourcePorts;
			this.m_uploadData = new ArrayList();
		}

		/// <summary>
		/// Performs a flasher list for valid sequence. The list should comma seperated numbers between 1 and 4 (flashers 1 and 4).
		/// No duplicates and no spaces allowed
		/// </summary>
		private void VerifyFlasherList()
		{
			//remove all spaces
			for (int i = 0; i < m_flasherList.Count; i++)
			{
				// The list entries are overwritten in place, so the caller's ArrayList also loses
				// its spaces.
				m_flasherList[i] = ((string)m_flasherList[i]).Replace(" ", String.Empty);
			}
			
			//make sure the value is either a flasher (number 1 4) or a ',' if not generate an exception
			//also make sure there are no duplicate flasher outputs
			ArrayList flasherOutputs;
			
			foreach(string s in m_flasherList)
			{
				// Duplicates are checked within one sequence only; two sources may share a flasher
				// output.
				flasherOutputs = new ArrayList();
				
				if(s.Length == 0)  throw new ArgumentException("Blank flasher list", "m_flasherList");

				bool expectNumber = true;
				
				foreach(Char c in s)
				{
					
					if(expectNumber)
					{
						// Each number is a single digit, so "12" fails here on the second
						// character rather than as an out-of-range value.
						if(!Char.IsDigit(c))
							throw new ArgumentException("Invalid character or sequence in flasher list sequence" , "m_flasherList");
						
						if(flasherOutputs.Contains(c))
							throw new ArgumentException("Flasher output duplicate", "m_flasherList");
						
						// Example: "1,3,4" is accepted, while "1,,3", "5" and "1,1" are rejected.
						int num = Convert.ToInt32(new string(c,1));
						
						if(num < 1 || num > 4)
							throw new ArgumentException("Invalid flasher output specified" , "m_flasherList");
											
						flasherOutputs.Add(c);
						expectNumber = false;

					}
					else
					{ 
						if(c != ',')
							throw new ArgumentException("Invalid character or sequence in flasher list sequence" , "m_flasherList");
						
						expectNumber = true;
					}
				}
			
				//the last character should be a number
				if(expectNumber) throw new ArgumentException("Number missing from the end of the flasher list", "m_flasherList");
			}
		}
	

		public Int32 CurrentProgress
		{
			get{return m_currentProgress;}
			set{m_currentProgress = value;}
		}

		public UploadStatus CurrentStatus
		{
			get{return m_currentStatus;}
			set{m_currentStatus = value;}
		}

		// event
		public event UploadProgressEventHandler ProgressUpdate;			
		public event UploadStatusEventHandler StatusUpdate;	
				
		public delegate void LearnCodeDelegate(object sender, TLearnCodeEventArgs e);
		public event LearnCodeDelegate CodeLearned;
		public delegate void TestCommandDelegate(object sender, EventArgs e);
		public event TestCommandDelegate TestCommandSent;
		
		public void Upload()
		{
			Upload(null, null);
		}

		public void Upload(UploadProgressEventHandler progressHandler,  UploadStatusEventHandler statusHandler)
		{
			// Validated before any handlers are attached, so a failed call leaves no subscriptions
			// behind.
			if(m_thirdPartySources == null || m_thirdPartySources.Count == 0) throw new Exception("No third-party sources to to upload");
			
			// Handlers are added on every call and never removed, so repeated uploads with the
			// same handlers raise each event more than once.
			ProgressUpdate += progressHandler;
			StatusUpdate += statusHandler;
			m_uploadAborted = false;
			// A fresh uploader is made for each upload so that its callbacks are UpdateProgress
			// and ReplyTimeout, not the test-command ones.
			m_xmlUploader = new TXmlUploader(m_deviceId, new ProgressUpdate(UpdateProgress), new HandleTimeout(ReplyTimeout));
			UploadWorker();
		}	
	
		public void LearnCode()
		{
			// A learn attempt runs up to 1 + m_LEARNRETRIES times, each time waiting
			// m_LEARNTIMEOUT ms.
			m_retryCount = m_LEARNRETRIES;
			SendLearnCodeCommand();
		}	
		
		public void SendLastLearnedCode(Int32 transmitTime)	
		{
			m_learnedCodeTransmitTime = transmitTime;
			// Only TestReplyRetryTimeOut reads this counter, and SendLastLearnedCommand waits for
			// no reply.
			m_retryCount = 6; //reset communications retry counter
			SendLastLearnedCommand();
		}	

		public void ResetDevice()
		{
			TUploader.Instance.OpenPort(m_commPort); //will close anyway and open if required
			TUploader.Instance.UploadStandardCommand(m_destinationId + "$RESET$");
		}
		
		public void TestCommand(TCommandSet cmdSet)
		{
			TestCommand(cmdSet, null, null, null, 0);
		}
		
		public void TestCommand(TCommandSet cmdSet, TRc5Command cmd, ArrayList numSchemes, ArrayList numberDefs, Int32 number)
		{
			if(cmdSet == null)
				throw new ArgumentException("Invalid command set");

			m_retryCount = 6; //reset communications retry counter
			
			ArrayList commandList = new ArrayList();
			
			if(cmd == null)
			{
				// With no command given, a Power command with code "16" held for 300 is sent as
				// the default test.
				TRc5Command pwrCmd = new TRc5Command("Power");
				pwrCmd.Command = @"16";
				TIrSequenceKeyItem seqItem = new TIrSequenceKeyItem("Power", "16", 300L, (TCommandSet)null, false);
				pwrCmd.IrSequence.Add(seqItem);
				commandList.Add(pwrCmd);
				m_number = String.Empty;
			
			}
			else
			{
				// When a number is needed but no scheme exists, the error is reported and the send
				// still goes ahead without a numbering node.
				if(NeedsNumber(cmd))
				{
					if(numSchemes == null || numSchemes.Count == 0 ||
							numberDefs == null || numberDefs.Count == 0)
					{
						if(StatusUpdate != null)
						{
							CurrentStatus = UploadStatus.Error;
							StatusUpdate(this, new TUploadStatusEventArgs(CurrentStatus, @"No numbering scheme"));
						}
					}
										
					// The number is sent in decimal, after a leading space; see
					// SendTestCommandCommand.
					m_number = Convert.ToString(number, 10);
				}
				else
					m_number = String.Empty;

				commandList.Add(cmd);
			}
			
			// The test table is always built as source 0 on the first flasher sequence.
			m_testCommandDoc = BuildXmlCommand(0, cmdSet.Number,
				commandList, numberDefs, numSchemes, (string)m_flasherList[0]);

			if(cmd != null)
			{
				//this is what should be looked for in the send reply
				m_testCommandId = cmd.Command;
			}

			else
			{
				//this is what should be looked for in the send reply
				TRc5Command c = (TRc5Command)commandList[0];
				m_testCommandId = c.Command; 
			}
		
			// Two steps: the config table is uploaded first, and only its 100% progress triggers
			// the actual $SEND.
			SendTestCommandCommandConfig();
		}



		private bool NeedsNumber(TRc5Command cmd)
		{
			foreach(TIrSequenceItem item in cmd.IrSequence)
			{
				if(item.NumberFollows) return true;
			}
			
			return false;
		}


		private void TestReply(Object sender, TReplyEventArgs e)
		{
			//notify if we find the sequence for sending the test command
			
			string testRC5 = "#" + m_deviceId + "#" + "!$SEND ";
			// Only the reply prefix decides success here; the command ID is not compared.
			StringBuilder reply = new StringBuilder(e.Reply);
			
			if(e.Reply.StartsWith(testRC5))
			{
				if(TestCommandSent != null)
				{
					TestCommandSent(this, new EventArgs());
				}
			}
			else
			{
				CurrentStatus = UploadStatus.Error;
				SendStatusUpdate(CurrentStatus, "Failed to send test command");
			}
		}
		
		
		
		// this gets called in the contect of the xml uploaders timer event
		private void LearnReply(Object sender, TReplyEventArgs e)
		{
			const string learnExpression =  "!$LEARN ";
			
			StringBuilder codeReceived = new StringBuilder(e.Reply);
			
			// The reply is expected to hold "!$LEARN " followed by the code and a three-character
			// terminator.
			int learnSeqStartPos = e.Reply.IndexOf(learnExpression);
			
			if(learnSeqStartPos >= 0)
			{	
				//we remove the 3 last end characters becasue they really form a part of the #@@#!$ character sequence
				codeReceived.Remove(0, learnSeqStartPos + learnExpression.Length);
				// A reply shorter than three characters after the marker would make Remove throw
				// inside the timer callback.
				codeReceived.Remove(codeReceived.Length - 3, 3);
				
				//notify
				if(CodeLearned != null) CodeLearned(this,new TLearnCodeEventArgs(codeReceived.ToString()));
			}// end of if not failed
			else
			{
				CurrentStatus = UploadStatus.Error;	
				// A null Data tells subscribers the learn failed, both here and after retries run
				// out.
				if(CodeLearned != null) CodeLearned(this,new TLearnCodeEventArgs(null));
				
			}// end of if failed
		}

		// this gets called in the context the port object's timer event
		private void LearnReplyRetryTimeOut(Object sender, TTimeoutEventArgs e)
		{
			//retry untill a set number of retries has been performed (default at end of file)
			//There is only of two devices that will fail once on a long non-standard learn code session but will work next time so
			//retry communications if we can.
			if(m_retryCount > 0)
			{	
				//make this call reopen the port with a new timeout handler (for me)
				m_retryCount--;
				// Reopens the port and re-arms this same timeout handler, so the retries chain
				// until the counter reaches zero.
				SendLearnCodeCommand();
				return;
			}
			
			CurrentStatus = UploadStatus.Error;	
			if(CodeLearned != null) CodeLearned(this, new TLearnCodeEventArgs(null));	
			// Reset so the next LearnCode call starts with a full set of retries.
			m_retryCount = m_LEARNRETRIES;
		}
		
		
		// this gets called in the context the port object's timer event
		private void TestReplyRetryTimeOut(Object sender, TTimeoutEventArgs e)
		{
			//retry untill a set number of retries has been performed (default at end of file)
			//just try it again because the comms may be slow response times or the device may not be familiar with the command set
			if(m_retryCount > 0)
			{
				m_retryCount--;
				// Only the $SEND is repeated; the config table is not uploaded again.
				SendTestCommandCommand();
				return;
			}
			
			CurrentStatus = UploadStatus.Error;	
			SendStatusUpdate(CurrentStatus, @"IR Translator communications timed out");
			// Reset to the same 6 that TestCommand sets.
			m_retryCount = 6;
		}	
			
			
			
		private void SendLearnCodeCommand()
		{
			//send command to learn code
			TUploader.Instance.OpenPort(m_commPort);

			TUploader.Instance.UploadStandardCommand(m_destinationId + "$LEARN$",
				new HandleReply(LearnReply), new HandleTimeout(LearnReplyRetryTimeOut), m_LEARNTIMEOUT);
		}
		
		private void SendLastLearnedCommand()
		{
			//send command to send last learned code
			TUploader.Instance.OpenPort(m_commPort);
			// The transmit time is appended in decimal, for example "@7@ $SEND 250$".
			TUploader.Instance.UploadStandardCommand(m_destinationId + "$SEND " + Convert.ToString(m_learnedCodeTransmitTime, 10) +"$");
		}

		private void SendTestCommandCommandConfig()
		{
			//send configuration data
			m_xmlUploader = new TXmlUploader(m_deviceId, new ProgressUpdate(TestCommandConfigProgress), new HandleTimeout(SendTestCommandConfigTimeout));
			m_testCommandDoc.Save(m_xmlUploader);
			m_xmlUploader.SendData(m_commPort);
		}

		private void SendTestCommandCommand()
		{
			string number = m_number;
			if(number.Length > 0) number = number.Insert(0, " ");  //add rafix space if we got a number
			
			// Example: ID "7", command "16", number 3 gives "@7@ $SEND 0 16 0 3$".
			string cmd = m_destinationId + "$SEND 0 " + m_testCommandId + m_action + number + "$";
				
			// Sent without OpenPort; it relies on the port still being open from the config
			// upload.
			TUploader.Instance.UploadStandardCommand(cmd, new HandleReply(TestReply), new HandleTimeout(TestReplyRetryTimeOut), m_TESTCOMMANDTIMEOUT);

		}

		private void SendTestCommandConfigTimeout(object sender, TTimeoutEventArgs e)
		{
			CurrentStatus = UploadStatus.Error;	
			SendStatusUpdate(CurrentStatus, @"IR Translator communications timed out");	
		}
		
		private void TestCommandConfigProgress(object sender, TProgressEventArgs e)
		{
			if(e.Progress == 100)
			{
				// Progress values below 100 are ignored, so the send happens once the table is
				// fully transferred.
				SendTestCommandCommand();
			}
		}
	
		public void UploadContinue()  
		{
			
		}

		public void UploadSkip()  
		{
			
		}	
	
		public void UploadAbort()  
		{
			// Set before the abort so that late progress callbacks from the uploader are dropped
			// in UpdateProgress.
			m_uploadAborted = true;
			
			if(m_xmlUploader != null)
			{
				try
				{
					// Abort errors are swallowed so the Aborted status is always reported.
					m_xmlUploader.AbortUpload();
				}
				catch
				{}
			}
			
			CurrentProgress = 0;
			CurrentStatus = UploadStatus.Aborted;
			SendStatusUpdate(CurrentStatus, @"Aborted during upload of " + m_deviceId);
		}

		private void UploadWorker()
		{
			
			CurrentStatus = UploadStatus.GeneratingData;
			SendStatusUpdate(CurrentStatus, "Generating data for IR device " + m_deviceId);

			try
			{
				XmlDocument doc = BuildXmlCommand();
				
				string dataPath = TDataStore.Instance.FullPath;
				// A copy of the table is written under the data path for inspection; a failure
				// here stops the upload through the catch below.
				string tablesDir = dataPath + @"Debug\Tables\";
				
				Directory.CreateDirectory(tablesDir);

				StringWriter strWriter = new StringWriter();

				XmlTextWriter writer = new XmlTextWriter(strWriter);
				writer.Formatting = Formatting.Indented;
				
				doc.Save(writer);
				
				string str = strWriter.ToString();
				StreamWriter outWriter = new StreamWriter(tablesDir + @"NonPeldevioTable.xml");
				outWriter.Write(str);
				outWriter.Close();
				
				strWriter.Close();

				// Saved after the debug copy, so the device receives the same document that was
				// written to disk.
				doc.Save(m_xmlUploader); //pass the XML uploader in to upload as a text stream
				SendProgressUpdate(0);		
				CurrentStatus = UploadStatus.UploadingData;
				SendStatusUpdate(CurrentStatus, "Uploading to IR device " + m_deviceId);
				m_xmlUploader.SendData(m_commPort);
			}
			catch(Exception e)
			{	
				CurrentStatus = UploadStatus.Error;
				SendStatusUpdate(CurrentStatus, "Error uploading data " + e.Message);
			}
				
		}
				
		private void UpdateProgress(object sender, TProgressEventArgs e)
		{
			if(!m_uploadAborted)
			{
				if(e.Progress == 100)
				{
					SendProgressUpdate(e.Progress);	
					CurrentStatus = UploadStatus.Complete;
					SendStatusUpdate(CurrentStatus, "Uploading of IR device complete");
				}
				else
				{
					SendProgressUpdate(e.Progress);	
				}		
			}
		}

		private void ReplyTimeout(object sender, TTimeoutEventArgs e)
		{
			CurrentStatus = UploadStatus.Error;
			SendStatusUpdate(CurrentStatus, e.Message);
		}

		/// <summary>
		/// Builds the table for all the third-party sources
		/// </summary>
		private XmlDocument BuildXmlCommand()
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode mainNode = xmlDoc.CreateNode(XmlNodeType.Element, @"IRTrans", String.Empty);
			xmlDoc.AppendChild(mainNode);

			//deal with each of the third party entered devices in turn
			for(int n = 0; n < m_thirdPartySources.Count; n++)
			{
				TThirdPartySourceDevice source = (TThirdPartySourceDevice)m_thirdPartySources[n];
				string flasherSequence = (string)m_flasherList[n];
				// Unboxed as int, so the port list must hold Int32 values or this cast throws.
				int port = (int)m_sourcePorts[n];

				XmlElement sourceElem = xmlDoc.CreateElement("source");
				sourceElem.SetAttribute("id", port.ToString());
				sourceElem.SetAttribute("commandSet", source.ThirdPartyProductDef.CommandSet.Number);
				sourceElem.SetAttribute("flashers", flasherSequence);
				
				// Replaced for each source, so AddLearnedCodeData puts codes under the source
				// currently being built.
				m_learnedCodesDataElem = xmlDoc.CreateElement("learnedCodes");
				sourceElem.AppendChild(m_learnedCodesDataElem);
				
				//we process the Rc5 commands in reference to the ID numbering schemes and numbers
				XmlNode seqNode = BuildSequencesNode(xmlDoc, source.ThirdPartyProductDef.Rc5Commands);
				sourceElem.AppendChild(seqNode);  //build the "sequences", "command", "key/delay" bits
				
				/*			
				if not defined we won't build the numbering schemes
				Need to allow for the possibility of products that allow device numbers to be entered
				but dont have a numbering scheme:  eg basic SAMSUNG, LG etc  this works.
				What won't work is for IR translator to take two numbering schemes and try to merge
				and entered numbering scheme results with a "master" set of numbers.  Dealt with this
				by making sure all the third-party product definition XML include numbering definitions
				with no numbering schemes	
				*/
				XmlNode numbersNode =  BuildNumberingSchemeNode(xmlDoc, source.ThirdPartyProductDef.NumberKeys, source.ThirdPartyProductDef.NumberingSchemes);
				if(numbersNode != null)
				{	
					sourceElem.AppendChild(numbersNode);  //build the "numbering, scheme, numberKey, key/delay" bits
				}
				
				//add the sub tree to the master
				mainNode.AppendChild(sourceElem);	
			}

			return xmlDoc;
		}
	
		/// <summary>
		/// Builds a one-source table for a test command; numberingSchemes may be null, and then no
		/// numbering node is added.
		/// </summary>
		private XmlDocument BuildXmlCommand(int sourceId, string commandSet, ArrayList rc5CommandList, ArrayList numbersList, ArrayList numberingSchemes, string flashers)
		{
			
			/*		
			not defined we won't build the numbering schemes
			Need to allow for the possibility of products that allow device numbers to be entered
			but dont have a numbering scheme:  eg basic SAMSUNG, LG etc  this works.
			*/
			if(commandSet == null || commandSet.Length == 0)
			{
				throw new ArgumentException("No command set provided", "commandSet");
			}
			
			if(rc5CommandList == null || rc5CommandList.Count == 0)
			{
				throw new ArgumentException("No RC5 commands provided", "rc5CommandList");
			}
		
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode mainNode = xmlDoc.CreateNode(XmlNodeType.Element, @"IRTrans", string.Empty);
			xmlDoc.AppendChild(mainNode);

			XmlElement sourceElem = xmlDoc.CreateElement("source");
			sourceElem.SetAttribute("id", sourceId.ToString());
			sourceElem.SetAttribute("commandSet", commandSet);
			sourceElem.SetAttribute("flashers", flashers);
		
			m_learnedCodesDataElem = xmlDoc.CreateElement("learnedCodes");
			sourceElem.AppendChild(m_learnedCodesDataElem);
				
			// The source is attached before its children, so learned codes are added to a node
			// already in the tree.
			mainNode.AppendChild(sourceElem);
		
		
			//build the Rc5 command list
			XmlNode seqNode = BuildSequencesNode(xmlDoc, rc5CommandList);
			sourceElem.AppendChild(seqNode);

		
			//if have numbering schemes and numbers then build up the list
			XmlNode numbersNode = BuildNumberingSchemeNode(xmlDoc, numbersList, numberingSchemes);
		
			if(numbersNode != null)
			{
				sourceElem.AppendChild(numbersNode);
			}

			return xmlDoc;
		}	

		private XmlNode BuildNumberingSchemeNode(XmlDocument doc, ArrayList numbersList, ArrayList numberingSchemes)
		{ 
			//if one aren't defined then don't build the numbering schemes.
			//Need to allow for the possibility of products that allow device numbers to be entered
			//but dont have a numbering scheme:  eg basic SAMSUNG, LG etc  
			if(numberingSchemes == null || numberingSchemes.Count == 0 || numbersList == null || numbersList.Count == 0) return null;
			
			//add node
			XmlElement numberingsElem = doc.CreateElement("numbering");
			
			/* create the numbering entries */
			foreach(TNumberingScheme numSchemeRef in numberingSchemes)
			{
				XmlElement numberingSchemeElem = doc.CreateElement("scheme");
				
				// holdTime is written only for schemes that need it; id and delayTime are always
				// written.
				if(numSchemeRef.NeedsHoldTime)
				{
					numberingSchemeElem.SetAttribute("id", numSchemeRef.SchemeId.ToString());
					numberingSchemeElem.SetAttribute("delayTime", Convert.ToString(numSchemeRef.DelayTime, 10));
					numberingSchemeElem.SetAttribute("holdTime", Convert.ToString(numSchemeRef.HoldTime, 10));
				}
				else
				{ 
					numberingSchemeElem.SetAttribute("id", numSchemeRef.SchemeId.ToString());
					numberingSchemeElem.SetAttribute("delayTime", Convert.ToString(numSchemeRef.DelayTime, 10));
				}
				
				// Every scheme gets a full copy of the number keys, so a learned code in them gets
				// a new ID and data entry once per scheme.
				foreach(TRc5Command numberKeySeqRef in numbersList)
				{
					XmlElement numberKeySeqElem = doc.CreateElement("numberKey");
					numberKeySeqElem.SetAttribute("id", numberKeySeqRef.Name);
					
					foreach(TIrSequenceItem seqItem in numberKeySeqRef.IrSequence)
					{
						//allow for the case where the item is neither an item or a learned code
						XmlElement irItemElem = null;

						if(seqItem is TIrSequenceKeyItem)
						{
							irItemElem = doc.CreateElement("key");
							TIrSequenceKeyItem keySeqItem = (TIrSequenceKeyItem)seqItem;
							irItemElem.SetAttribute("id", keySeqItem.Value);
							irItemElem.SetAttribute("emitTime", Convert.ToString(keySeqItem.DownTime, 10));
						}
						else if(seqItem is TIrSequenceCodeItem)
						{
							irItemElem = doc.CreateElement("learnCode");
							TIrSequenceCodeItem codeSeqItem = (TIrSequenceCodeItem)seqItem;
							// IDs come from a counter kept on the instance that is never reset, so
							// they keep rising across builds on the same object.
							irItemElem.SetAttribute("id", Convert.ToString(m_nextLearnedCodeId, 10));
							irItemElem.SetAttribute("emitTime", Convert.ToString(codeSeqItem.DownTime, 10));
							AddLearnedCodeData(doc, m_nextLearnedCodeId, codeSeqItem);
							m_nextLearnedCodeId++;
						}			
						else
						{
							throw new Exception("Invalid sequence item type");
						}
						
						numberKeySeqElem.AppendChild(irItemElem);
					}

					numberingSchemeElem.AppendChild(numberKeySeqElem);
				}
				
				numberingsElem.AppendChild(numberingSchemeElem);
			}
		
			return numberingsElem;
		}

		private XmlNode BuildSequencesNode(XmlDocument doc, ArrayList rc5CommandList)
		{
			XmlElement commandsElem = doc.CreateElement("sequences");

			foreach(TRc5Command cmdItem in rc5CommandList)
			{
				XmlElement commandElem = doc.CreateElement("sequence");
				commandElem.SetAttribute("command", cmdItem.Command);
				commandElem.SetAttribute("numberScheme", cmdItem.NumberSchemeId.ToString());
				commandsElem.AppendChild(commandElem);

				foreach(TIrSequenceItem seqItem in cmdItem.IrSequence)
				{
					//allow for the case where we get an object that is neither a key or a delay
					XmlElement seqItemElem = null;

					if(seqItem is TIrSequenceKeyItem)
					{
						TIrSequenceKeyItem keyItem = (TIrSequenceKeyItem)seqItem;
						seqItemElem = doc.CreateElement("key");																			
						seqItemElem.SetAttribute("id", keyItem.Value);
						seqItemElem.SetAttribute("emitTime", Convert.ToString(keyItem.DownTime, 10));
						seqItemElem.SetAttribute("repeat", GetYesOrNo(keyItem.Repeat));
					}
					else if(seqItem is TIrSequenceDelayItem)
					{
						TIrSequenceDelayItem delay = (TIrSequenceDelayItem)seqItem;
						seqItemElem = doc.CreateElement("delay");
						seqItemElem.SetAttribute("time", Convert.ToString(delay.DelayTime, 10));
						seqItemElem.SetAttribute("repeat", GetYesOrNo(delay.Repeat));
					}
					else if(seqItem is TIrSequenceCodeItem)
					{
						TIrSequenceCodeItem codeVal = (TIrSequenceCodeItem)seqItem;
						seqItemElem = doc.CreateElement("learnCode");
						
						seqItemElem.SetAttribute("id", Convert.ToString(m_nextLearnedCodeId, 10));
						seqItemElem.SetAttribute("emitTime", Convert.ToString(codeVal.DownTime, 10));
						seqItemElem.SetAttribute("repeat", GetYesOrNo(codeVal.Repeat));
						
						//add the stored learned code
						AddLearnedCodeData(doc, m_nextLearnedCodeId, codeVal);
						
						//increment the learned code count
						m_nextLearnedCodeId++;
					}

					if(seqItemElem != null)
					{
						commandElem.AppendChild(seqItemElem);
					}
					else
					{
						throw new Exception("Undefined RC5 command");
					}

					// A number placeholder follows the item that precedes it; TestCommand uses the
					// same flag to decide whether to send a number.
					if(seqItem.NumberFollows)
					{
						XmlElement numElem = doc.CreateElement("number");
						numElem.SetAttribute("repeat", GetYesOrNo(seqItem.NumberRepeats));
						commandElem.AppendChild(numElem);
					}
				}
			}

			return commandsElem;
		}
	

		private void AddLearnedCodeData(XmlDocument doc, int codeId, TIrSequenceCodeItem seqItem)
		{ 
			
			if(m_learnedCodesDataElem == null)
			{
				throw new Exception("Need to create a learnedCodes node before calling AddLearnedCodeData");
			}

			XmlElement learnedCodeElem = doc.CreateElement("code");
			learnedCodeElem.SetAttribute("id", Convert.ToString(codeId, 10));	
			learnedCodeElem.SetAttribute("data" , seqItem.Data);
			m_learnedCodesDataElem.AppendChild(learnedCodeElem);
		}

		private void InitialiseCommunications()
		{
			CurrentStatus = UploadStatus.GeneratingData;
			SendStatusUpdate(CurrentStatus, @"Establishing communications");
			
			TUploader.Instance.OpenPort(m_commPort); //will close anyway and open if required
		}

		private void SendStatusUpdate(UploadStatus status, string message)
		{
			if(StatusUpdate != null)
			{
				StatusUpdate(this, new TUploadStatusEventArgs(status, message));
			}
		}

		private void SendProgressUpdate(int progress)
		{	
			if(ProgressUpdate != null)
			{
				ProgressUpdate(this, new TUploadProgressEventArgs(progress));
			}
		}
		
		private string GetYesOrNo(bool val)
		{
			if(val) return "yes";
			return "no";
		}

		private Int32 m_currentProgress;
		private UploadStatus m_currentStatus;
		private string m_deviceId;
		private string m_destinationId;
		private Int32 m_commPort;
		private ArrayList m_flasherList;
		private ArrayList m_uploadData;
		private TSourceList m_thirdPartySources;
		private ArrayList m_sourcePorts;
		private XmlElement m_learnedCodesDataElem;
		private XmlDocument m_testCommandDoc;	
		private string m_testCommandId;
		private string m_number;
		private Int32 m_nextLearnedCodeId = 1;
		private Int32 m_retryCount = 6;

		private const string m_action = " 0";
		private Int32 m_uploadSource = 0;
		private Int32 m_TESTCOMMANDTIMEOUT = 5000;
		private Int32 m_LEARNTIMEOUT = 6000;
		private Int32 m_LEARNRETRIES = 3;
		private TXmlUploader m_xmlUploader;
		private Int32 m_learnedCodeTransmitTime;
		private Boolean m_uploadAborted;
	}
	
	/// <summary>
	/// Carries the learned code text, or null when learning failed.
	/// </summary>
	public class TLearnCodeEventArgs : System.EventArgs
	{
		
		public string Data
		{
			get {return m_data;}
		}
		
		public TLearnCodeEventArgs(string data)
		{
			m_data = data;
		}
		
		private string m_data;
	}
}
