using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.Uploader;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.ApplicationBlocks.Factories;

namespace Peldevio.Ixtavo.Extensions
{
	public sealed class TThirdPartyProductWizard : TPeldevioBaseWizardForm, IPeldevioInfoProvider
	{
		// code/ui base path
		[PeldevioInfoItem("wizardcodebase", false)]
		public string CodeBase
		{
			get { return m_codeBase; }
		}

		[PeldevioInfoItem("learnedcodes", true)]
		public ArrayList LearnedCodes
		{
			get
			{
				// Lazily created so that info-registry consumers never receive null, even for a
				// new definition.
				if (m_learnedCodes == null)
				{
					m_learnedCodes = new ArrayList();
				}
				return m_learnedCodes;
			}
		}

		public override event TPeldevioBaseWizardForm.DataChangedHandler DataChanged;
		private System.ComponentModel.Container components = null;

		// buttons
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_nextButton;
		private System.Windows.Forms.Button m_previousButton;

		// device polling
		private System.Windows.Forms.TextBox m_pollingTextBox;

		private bool m_editMode;
		private TThirdPartyProductDefinition m_3ppDef;
		
		// learned IR codes
		private ArrayList m_learnedCodes;
		
		// page data
		private string m_productType = null;
		private string m_productSubType = null;
		private string m_productModel = null;
		private TCommandSet m_selectedCommandSet = null;
		private ArrayList m_selectedNumberingSchemes = null;		// TNumberingScheme
		private ArrayList m_selectedNumberingSchemeDefs = null;		// TNumberingSchemeDef
		
		// polled IR translators
		private ArrayList m_connectedDevices;

		// wizard variables
		private static Timer m_timer = new Timer();
		private TPeldevioWizardHeader m_header = null;
		private string m_codeBase = null;

		#region Constructors
		/// <summary>
		/// Create and initialise a third party product definition from scratch
		/// </summary>
		public TThirdPartyProductWizard()
		{
			m_editMode = false;
			m_3ppDef = null;
			WizardName = "Third Party Product Configuration Wizard";
		}

		/// <summary>
		/// Create and initialise a third party product definition for editing
		/// </summary>
		/// <param name="def"></param>
		public TThirdPartyProductWizard(TThirdPartyProductDefinition def)
		{
			m_3ppDef = def;
			m_editMode = true;
			WizardName = "Third Party Product Configuration Wizard";
		}
		#endregion

		#region Private events
		/// <summary>
		/// Runs after device polling rather than in the constructor, because the pages need
		/// m_connectedDevices and the comm port. Registration comes before LoadPages so that pages
		/// can query this provider. If page loading fails, the items are unregistered, but the form
		/// stays open.
		/// </summary>
		private void InitialiseOnDisplay()
		{
			// mandatory
			InitializeComponent();

			// set code base path
			m_codeBase = Path.GetFullPath(Path.GetDirectoryName(GetType().Assembly.Location));

			// register code for post-build committal
			TPeldevioInfoRegistry.Instance.RegisterItems(this);

			// Create list of learned codes
			CreateLearnedCodesList();

			// initialise the wizard
			InitialiseWizard("Third Party Product Configuration Wizard");
			// m_successfulCompletion gates WriteDefinition in the Closing handler. It starts
			// false, so cancelling never writes a file.
			m_previousButton.Enabled = false;
			m_successfulCompletion = false;

			// sort the page panel
			m_pagePanel = new Panel();
			m_pagePanel.Location = new Point(8, 80);
			m_pagePanel.Size = new Size(448, 248);
			m_pagePanel.BorderStyle = BorderStyle.FixedSingle;

			Controls.Add(m_pagePanel);

			// create header
			m_header = new TPeldevioWizardHeader();
			m_header.Dock = DockStyle.Top;
			m_header.CaptionFont = new Font(m_header.Font.Name, 10, FontStyle.Bold);

			Controls.Add(m_header);

			// load the pages
			try
			{
				LoadPages();
				DisplayFirstPage();
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, "Page Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				TPeldevioInfoRegistry.Instance.UnregisterItems(this);
			}

			// set buttons
			ProcessButtons();
		}
		#endregion

		#region Private class methods
		/// <summary>
		/// Extracts information provided by the post-build extension installer from the information exchange point
		/// </summary>
		/// <returns></returns>
		private object[] GetInitialisationInfo(string item)
		{
			ArrayList args = new ArrayList();

			try
			{
				args.Add(TPeldevioInfoRegistry.Instance.GetItem(item));
			}
			catch (Exception e)
			{
				MessageBox.Show("There is no entry for " + item + " in the Information Exchange Registry", "Unable to get Initialisation Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Rethrowing with "throw e" resets the stack trace. The error reaches CreatePage's
				// or the caller's handler after this message has been shown.
				throw e;
			}

			return (object[])args.ToArray(typeof(object));
		}

		/// <summary>
		/// Create a new page
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		protected override IPeldevioWizardPage CreatePage(Type type)
		{
			try
			{
				// ensure the page exists in the page list
				if (m_pageConfigDoc.Pages.Contains(type.FullName))
				{
					// create the page based on the supplied type, set its location and size
					switch (type.Name)
					{
						case "TModelSelectionPage":
						{
							if (m_editMode)
							{
								return new TModelSelectionPage(this, m_3ppDef.SourceType, m_3ppDef.SourceSubType, m_3ppDef.SourceModel);
							}
							else
							{
								return new TModelSelectionPage(this);
							}
						}
						case "TCommandSetSelectionPage":
						{
							if (m_productType == null)
							{
								throw new Exception("Cannot instantiate TCommandSetSelectionPage without a product type");
							}
							else
							{
								if (m_editMode)
								{
									// m_connectedDevices is filled by FinishedDevicePolling. Page
									// creation assumes polling has already completed.
									return new TCommandSetSelectionPage(this, m_productType, GetCommPort(), (string[])m_connectedDevices.ToArray(typeof(string)), m_3ppDef.CommandSet);
								}
								else
								{
									return new TCommandSetSelectionPage(this, m_productType, GetCommPort(), (string[])m_connectedDevices.ToArray(typeof(string)));
								}
							}
						}
						case "TConfigureRc5CommandsPage":
						{
							if (m_editMode)
							{
								// In edit mode this page takes type, subtype and command set from
								// the stored definition, not from choices made on earlier pages.
								// The numbering schemes come from the live selection in both
								// modes.
								return new TConfigureRc5CommandsPage(this, GetCommPort(), m_3ppDef.SourceType, m_3ppDef.SourceSubType, m_3ppDef.CommandSet, m_selectedNumberingSchemes, m_selectedNumberingSchemeDefs, (string[])m_connectedDevices.ToArray(typeof(string)), m_3ppDef.Rc5Commands);
							}
							else
							{
								return new TConfigureRc5CommandsPage(this, GetCommPort(), m_productType, m_productSubType, m_selectedCommandSet, m_selectedNumberingSchemes, m_selectedNumberingSchemeDefs, (string[])m_connectedDevices.ToArray(typeof(string)));
							}
						}
						case "TNumericSchemeSelectionPage":
						{
							if (m_editMode)
							{
								return new TNumericSchemeSelectionPage(this, m_selectedCommandSet, (string[])m_connectedDevices.ToArray(typeof(string)), GetCommPort(), m_3ppDef.NumberingSchemes, m_3ppDef.NumberKeys);
							}
							else
							{
								return new TNumericSchemeSelectionPage(this, m_selectedCommandSet, (string[])m_connectedDevices.ToArray(typeof(string)), GetCommPort());
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, "Unable to Load Page", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return null;
		}

		protected override void PopulatePageList()
		{
			PopulatePageList(m_codeBase);
		}

		protected override void PlacePage(IPeldevioWizardPage page)
		{
			((Control)page).Dock = DockStyle.Fill;
			((Control)page).Visible = false;
		}

		protected override string GetWizardName()
		{
			return Path.Combine(m_codeBase, GetType().Name);
		}
		#endregion

		#region Protected class methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TThirdPartyProductWizard));
			this.m_nextButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_previousButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_nextButton
			// 
			this.m_nextButton.Location = new System.Drawing.Point(256, 360);
			this.m_nextButton.Name = "m_nextButton";
			this.m_nextButton.TabIndex = 1;
			this.m_nextButton.Text = "Next >";
			this.m_nextButton.Click += new System.EventHandler(this.m_nextButton_Click);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(352, 360);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.TabIndex = 2;
			this.m_cancelButton.Text = "Cancel";
			this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
			// 
			// m_previousButton
			// 
			this.m_previousButton.Location = new System.Drawing.Point(168, 360);
			this.m_previousButton.Name = "m_previousButton";
			this.m_previousButton.TabIndex = 3;
			this.m_previousButton.Text = "< Previous";
			this.m_previousButton.Click += new System.EventHandler(this.m_previousButton_Click);
			// 
			// TThirdPartyProductWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(464, 405);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
						  this.m_previousButton,
						  this.m_cancelButton,
						  this.m_nextButton});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TThirdPartyProductWizard";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Third Party Product Wizard";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TThirdPartyProductWizard_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		#region Button Events
		private void m_nextButton_Click(object sender, System.EventArgs e)
		{
			// Pages may clear m_allowNextPage while ProcessNext runs, to veto leaving the current
			// page. When that happens, neither finishing nor advancing takes place.
			m_allowNextPage = true;
			bool allPagesComplete = ProcessNext();
			
			if (m_allowNextPage)
			{
				if (allPagesComplete == true)
				{
					// save product definition
					GatherReturnObjects();
													
					m_successfulCompletion = true;
					Close();
					return;
				}
			}

			if (m_allowNextPage)
			{
				// get the page we're leaving
				IPeldevioWizardPage page = (IPeldevioWizardPage)m_createdPages[(string)m_pageList[m_currentPageIndex]];

				switch (page.GetType().Name)
				{
					case "TModelSelectionPage":
					{
						if (page.CompletionObject != null)
						{
							string[] results = (string[])page.CompletionObject;
							
							// if the types are incompatible..
							if ((m_productType == null) || (m_productType.CompareTo(results[0]) != 0))
							{
								object[] typeData = new object[2];
								typeData[0] = results[0];
								typeData[1] = results[1];

								// post a data change event
								if (DataChanged != null)
								{
									DataChanged(this, new TDataEventArgs("ProductType", typeData));
								}
							}
							// if the subtypes are incompatible..
							else if ((m_productSubType == null) || (m_productSubType.CompareTo(results[1]) != 0))
							{
								// post a data change event
								if (DataChanged != null)
								{
									DataChanged(this, new TDataEventArgs("ProductSubType", results[1]));
								}
							}

							// ..if the models are different..
							if ((m_productModel == null) || (m_productModel.CompareTo(results[2]) != 0))
							{
								// post a data change event
								if (DataChanged != null)
								{
									DataChanged(this, new TDataEventArgs("ProductModel", results[2]));
								}
							}

							// The stored results are updated after the comparisons, so that each
							// event reflects a change from the previous selection.
							// CompletionObject is expected to hold at least three strings: type,
							// subtype and model.
							m_productType = results[0];
							m_productSubType = results[1];
							m_productModel = results[2];
						}
						break;
					}
					case "TCommandSetSelectionPage":
					{
						if (page.CompletionObject != null)
						{
							TCommandSet cmdSetResults = (TCommandSet)page.CompletionObject;

							// if the command sets are different
							if ((m_selectedCommandSet == null) || (cmdSetResults.Number != m_selectedCommandSet.Number))
							{
								// post a data change event
								if (DataChanged != null)
								{
									DataChanged(this, new TDataEventArgs("CommandSet", cmdSetResults));
								}
							}

							m_selectedCommandSet = cmdSetResults;
						}
						break;
					}

					case "TNumericSchemeSelectionPage":
					{
						if (page.CompletionObject != null)
						{
							object[] results = (object[])page.CompletionObject;
							ArrayList schemeDefs = (ArrayList)results[0];
							ArrayList schemes = (ArrayList)results[1];

							if (NumberingSchemesChanged(m_selectedNumberingSchemes,schemes))
							{
								if (DataChanged != null)
								{
									DataChanged(this, new TDataEventArgs("NumberInfo",results));
								}
							}
							m_selectedNumberingSchemes = schemes;
							m_selectedNumberingSchemeDefs = schemeDefs;
						}
						break;
					}
				}
				
				DisplayNextPage();
				ProcessButtons();
			}
		}

		/// <summary>
		/// Returns true when the selection differs in membership, by Contains, which uses the
		/// elements' own equality, or in delay or hold time for any scheme with the same SchemeId.
		/// A null list and an empty list count as different. Hold time is compared only when the
		/// original scheme needs one.
		/// </summary>
		private bool NumberingSchemesChanged(ArrayList originalSchemes, ArrayList newSchemes)
		{
			if ((originalSchemes == null) && (newSchemes != null))
			{
				return true;
			}
			if ((originalSchemes == null) && (newSchemes == null))
			{
				return false;
			}
			if ((originalSchemes != null) && (newSchemes == null))
			{
				return true;
			}
			if (originalSchemes.Count != newSchemes.Count)
			{
				return true;
			}
			foreach (TNumberingScheme newScheme in newSchemes)
			{
				if (!originalSchemes.Contains(newScheme))
				{
					return true;
				}
			}
			// check timings
			foreach (TNumberingScheme newScheme in newSchemes)
			{
				foreach (TNumberingScheme origScheme in originalSchemes)
				{
					if (origScheme.SchemeId == newScheme.SchemeId)
					{
						if (origScheme.DelayTime != newScheme.DelayTime)
						{
							return true;
						}
						if ((origScheme.NeedsHoldTime) && (origScheme.HoldTime != newScheme.HoldTime))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private void m_previousButton_Click(object sender, System.EventArgs e)
		{
			ProcessPrevious();
			ProcessButtons();
		}

		private void m_cancelButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void TThirdPartyProductWizard_Closing(object sender, CancelEventArgs e)
		{
			// if no fatal errors or user-cancels..
			if (!m_fatalError && m_successfulCompletion)
			{
				// write the product definition to a file
				WriteDefinition();

				// signal that we're done
				DialogResult = DialogResult.OK;
			}

			e.Cancel = false;

			// ..unregister code info
			TPeldevioInfoRegistry.Instance.UnregisterItems(this);
		}
		#endregion

		protected override void DisplayPagePurpose()
		{
			m_header.Caption = m_displayedPage.Purpose;
		}

		private void ProcessButtons()
		{
			// Finish is shown on the last page, and Previous is disabled only on the first.
			if (m_currentPageIndex == (m_pageList.Count - 1))
			{
				// last page
				m_nextButton.Text = "Finish";
			}
			else
			{
				// not the last page
				m_nextButton.Text = "Next >";
			}

			if (m_currentPageIndex > 0)
			{
				// enable the previous button
				m_previousButton.Enabled = true;
			}
			else
			{
				// the first page
				m_previousButton.Enabled = false;
			}
		}

		private int GetCommPort()
		{
			// get code & com port info
			object[] initInfo = GetInitialisationInfo("commport");
			// The "commport" registry item is expected to be a boxed int; anything else fails the
			// cast.
			return (int)initInfo[0];
		}

		private void WriteDefinition()
		{
			try
			{
				// FullPath is concatenated directly, so it is expected to end with a separator.
				string backupPath = TDataStore.Instance.FullPath + @"ThirdPartyDefinitions\";

				// create def if it doesn't already exist..
				if (!m_editMode)
				{
					m_3ppDef = (TThirdPartyProductDefinition)TDocumentBaseXmlManager.NewDocument(typeof(TThirdPartyProductDefinition));
				}
				
				// fill out the xml
				m_3ppDef.SourceModel = m_productModel;
				m_3ppDef.SourceType = m_productType;
				m_3ppDef.SourceSubType = m_productSubType;
				m_3ppDef.CommandSet = m_selectedCommandSet;

				// populate extra nodes if any
				for (int count = 0;count < m_returnObjects.Count;count++)
				{
					IPeldevioWizardPage page = (IPeldevioWizardPage)m_createdPages[(string)m_pageList[count]];
					switch (page.GetType().Name)
					{
						case "TConfigureRc5CommandsPage":
						{
							m_3ppDef.Rc5Commands = (ArrayList)m_returnObjects[count];
							break;
						}
						case "TNumericSchemeSelectionPage":
						{
							object[] returnArray = (object[])m_returnObjects[count];
							m_3ppDef.NumberKeys = (ArrayList)returnArray[0];
							m_3ppDef.NumberingSchemes = (ArrayList)returnArray[1];
							break;
						}
					}
				}

				// The file is named after the model. When editing, the existing file is
				// overwritten. A new definition never overwrites: if Model.xml exists it tries
				// Model_1.xml, then Model_2.xml, and so on.
				string path = backupPath + m_productModel + ".xml";
				// in order to save the output file..
				if (!m_editMode)
				{
					// if the file exists, obtain a new file name
					int count = 1;
					while (File.Exists(path))
					{
						path = backupPath + m_productModel + "_" + Convert.ToString(count,10) + ".xml";
						count++;
					}
				}
				
				// save the def
				TDocumentBaseXmlManager.Save(m_3ppDef, path);

				// clear list and populate with def in case we revisit this page
				m_returnObjects.Clear();
				m_returnObjects.Add(m_3ppDef);
			}
			catch (Exception e)
			{
				// Setting m_fatalError stops the Closing handler from setting DialogResult.OK.
				m_fatalError = true;
				MessageBox.Show(this, e.Message, "Unable to Write Definition to File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#region IrTranslator Polling
		protected override void OnVisibleChanged(EventArgs e)
		{
			// Polling starts each time the form becomes visible, unless a fatal error has been
			// recorded. InitialiseOnDisplay runs only once polling finishes, so the pages and
			// buttons do not exist until then.
			if (Visible && !m_fatalError)
			{
				m_pollingTextBox = new TextBox();

				// set up text box with messages
				m_pollingTextBox.Multiline = true;
				m_pollingTextBox.Text = "Polling for IR Translator devices ... " + Environment.NewLine + Environment.NewLine;
				m_pollingTextBox.Dock = DockStyle.Fill;
				m_pollingTextBox.ReadOnly = true;

				Controls.Add(m_pollingTextBox);

				PollIrTranslators();
			}

			base.OnVisibleChanged (e);
		}

		private void PollIrTranslators()
		{
			// create the polling array list
			m_connectedDevices = new ArrayList();

			// create a poller
			TPoller poller = new TPoller(GetCommPort(), new TPoller.PollCompleteDelegate(FinishedDevicePolling), new TPoller.DeviceDetectedDelegate(DeviceDetected));

			// poll
			poller.Poll();
		}

		private void DeviceDetected(object sender, TPollingEventArgs e)
		{
			// The poller calls back on its own thread; Mono, unlike Win32, does not pass window
			// calls over to the window's thread, so the handlers move there themselves. The text
			// box is asked and invoked on, because Mono starts the poll while it is still making
			// this window, whose InvokeRequired is false until then (and whose Invoke would then
			// call straight back here, on the poller's thread).
			if (m_pollingTextBox.InvokeRequired)
			{
				m_pollingTextBox.Invoke(new TPoller.DeviceDetectedDelegate(DeviceDetected), new object[] {sender, e});
				return;
			}
			m_pollingTextBox.Text += "Detected device " + e.PolledDevices[0] + Environment.NewLine;
		}

		private void FinishedDevicePolling(object sender, TPollingEventArgs e)
		{
			if (m_pollingTextBox.InvokeRequired)
			{
				m_pollingTextBox.Invoke(new TPoller.PollCompleteDelegate(FinishedDevicePolling), new object[] {sender, e});
				return;
			}

			// check for poller error..
			bool ignorePollingError = false;
			if (e.PollMessage.Length > 0)
			{
				// A No answer leaves ignorePollingError false, which marks the wizard as failed
				// and schedules it to close. A Yes, or an empty message, lets the wizard carry on.
				if (MessageBox.Show(this, e.PollMessage + Environment.NewLine + "Do you wish to continue anyway?", "Polling Error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					ignorePollingError = false;
				}
				else
				{
					ignorePollingError = true;
				}
			}
			else
			{
				ignorePollingError = true;
			}

			// ..if not then fatal error
			if (!ignorePollingError)
			{
				m_fatalError = true;

				// Close is deferred through a short timer rather than called here, and the form is
				// made fully transparent so it is not seen before it goes. The timer is static, so
				// the tick takes the handler off again.
				m_timer.Tick += new EventHandler(TimerTick);
				m_timer.Interval = 10;
				this.Opacity = 0;
				m_timer.Start();
			}

			// process polled devices
			for (int count = 0;count < e.PolledDevices.Length; count ++)
			{
				// save device
				m_connectedDevices.Add(e.PolledDevices[count]);
			}
		
			// we're finished here
			m_pollingTextBox.Visible = false;

			// if this method is called during a specific thread.
			// invoking is required because the user interface runs on a different thread than the polling,
			if( this.InvokeRequired )
			{
				// invoke it
				this.Invoke(new MethodInvoker(InitialiseOnDisplay));
			}
			else 
			{
				// call directly
				InitialiseOnDisplay(); 
			}
		}

		private void TimerTick(object sender, System.EventArgs e)
		{
			m_timer.Stop();
			m_timer.Tick -= new EventHandler(TimerTick);

			// hide me and close
			if (m_fatalError)
			{
				this.Close();
			}
		}
		#endregion

		#region IPeldevioInfoProvider implementation

		public object GetInfoItem(string itemName)
		{
			//  enumerate properties on this object
			Type myType = this.GetType();
			PropertyInfo[] properties = myType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			foreach (PropertyInfo propertyInfo in properties)
			{
				//  enumerate custom attributes
				object[] attributes = propertyInfo.GetCustomAttributes(typeof(PeldevioInfoItemAttribute), false);
				foreach (PeldevioInfoItemAttribute infoItemAttr in attributes)
				{
					if (infoItemAttr.ItemName.CompareTo(itemName) == 0)
					{
						//  get the value
						object item = propertyInfo.GetValue(this, null);
						Type itemType = item.GetType();
						
						//  if it is a value type, or an immutable object (string)
						//  then it is fine to return the item
						if(itemType.IsValueType)
						{
							return item;
						}
						else if(item is string)
						{
							return ((string)item).Clone();
						}
						else if(item is ArrayList && (ArrayList)item != null && ((ArrayList)item).Count > 0 && ((ArrayList)item)[0] is string)
						{
							// clone the array list of strings
							ArrayList cloneList = new ArrayList();
							foreach (string s in ((ArrayList)item))
							{
								cloneList.Add(s.Clone());
							}
							return cloneList;
						}
						else if(item is ArrayList && (ArrayList)item != null && ((ArrayList)item).Count > 0 && ((ArrayList)item)[0].GetType().IsValueType)
						{
							// clone the array list of value types
							return ((ArrayList)item).Clone();
						}
						
						//  otherwise it is problematic, so return a reference
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike GetInfoItem, this always hands back the live object, so callers can modify it. It
		/// returns null when no property carries the requested item name.
		/// </summary>
		public object GetInfoReference(string itemName)
		{
			//  enumerate properties on this object
			Type myType = this.GetType();
			PropertyInfo[] properties = myType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			foreach (PropertyInfo propertyInfo in properties)
			{
				//  enumerate custom attributes
				object[] attributes = propertyInfo.GetCustomAttributes(typeof(PeldevioInfoItemAttribute), false);
				foreach (PeldevioInfoItemAttribute infoItemAttr in attributes)
				{
					if (infoItemAttr.ItemName.CompareTo(itemName) == 0)
					{
						//  get the value
						return propertyInfo.GetValue(this, null);
					}
				}
			}
			return null;
		}
		#endregion

		#region Led code handling
		private void CreateLearnedCodesList()
		{
			// only applicable on edit/revisit of the wizard
			if (m_3ppDef == null)
			{
				return;
			}

			// Rebuilt from the definition's RC5 commands and then its number keys, keeping only
			// code items from each IR sequence. This lets codes learned earlier be reused when the
			// wizard is revisited. For a new definition the list stays null until the LearnedCodes
			// getter creates it empty.
			m_learnedCodes = new ArrayList();

			ArrayList rc5Cmds = null;
			for (int cmdListCounter = 1; cmdListCounter <= 2; cmdListCounter++)
			{
				if (cmdListCounter == 1)
				{
					rc5Cmds = m_3ppDef.Rc5Commands;
				}
				else
				{
					rc5Cmds = m_3ppDef.NumberKeys;
				}

				if ((rc5Cmds != null) && (rc5Cmds.Count > 0))
				{
					foreach (TRc5Command cmd in rc5Cmds)
					{
						foreach (TIrSequenceItem seqItem in cmd.IrSequence)
						{
							if (seqItem is TIrSequenceCodeItem)
							{
								m_learnedCodes.Add(seqItem);
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
