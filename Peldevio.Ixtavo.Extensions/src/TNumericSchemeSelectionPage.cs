using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.Factories;

namespace Peldevio.Ixtavo.Extensions
{
	/// <summary>
	/// class TNumericSchemeSelectionPage.
    /// Defines the wizard page used when loading the LearnAndTranslate wizard.
    /// Page allows IR control of multiple bits of software at same time
    /// </summary>
	public sealed class TNumericSchemeSelectionPage : TPeldevioWizardPageBase
	{
		private System.Windows.Forms.Label m_numberSchemeLabel;
		private System.Windows.Forms.ComboBox m_numberSchemeCombo;
		private System.Windows.Forms.Label m_numberDescriptionLabel;
		private System.Windows.Forms.TextBox m_descriptionTextBox;
		private System.Windows.Forms.Label m_holdTimeLable;
		private Peldevio.ApplicationBlocks.FormsAndControls.TNumericTextBox m_holdTimeTextBox;
		private System.Windows.Forms.Label m_delayTimeLabel;
		private Peldevio.ApplicationBlocks.FormsAndControls.TNumericTextBox m_delayTimeTextBox;
		private Peldevio.ApplicationBlocks.FormsAndControls.TImageListBox m_numberSequencesListBox;
		private System.Windows.Forms.Button m_editButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox m_numberKeyComboBox;
		private System.Windows.Forms.CheckBox m_setCheckBox;
		private TCommandSet m_commandSet=null;

        /// <summary>
        /// Caches images in wizard structure
        /// </summary>
        private TImageCache m_imageFactory;

        /// <summary>
        /// Used to read in all available number schemes
        /// </summary>
        private TNumberSchemes m_availableNumberingSchemes;

        /// <summary>
        /// Collection of number keys for scheme
        /// </summary>
		private TNumberKeys m_numberKeyDoc;

        /// <summary>
        /// Collection of number key definitions for this scheme
        /// </summary>
		private	ArrayList m_numbersList;

        /// <summary>
        /// Collection of schemes to be used
        /// </summary>
        private Hashtable m_numberSchemes;

        /// <summary>
        /// Collection of key definitions
        /// </summary>
		private	TSourceKeys m_sourceKeyDefs;

        
		private readonly string IMAGE_DIRECTORY = (string)TPeldevioInfoRegistry.Instance.GetItem("wizardcodebase")+"\\IrSequenceImages\\";
		private readonly int MAXIMUM_SELECTABLE_SCHEMES = 2;

        /// <summary>
        /// The currently 'selected' key
        /// </summary>
		private	TRc5Command m_selectedKey;

        /// <summary>
        /// Device id(s) being learned
        /// </summary>
		private	string[] m_deviceIds;

        /// <summary>
        /// Comm port being used to learn
        /// </summary>
		private	int m_commPort;

        /// <summary>
        /// Edit mode
        /// </summary>
		private	bool m_editMode;

		private string m_wizardCodeBase;
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// constructor.
		/// </summary>
		/// <param name="parentForm">parent (i.e wizard) object</param>
		/// <param name="commandSet">command set object</param>
		/// <param name="deviceIds">device id(s) (if known)</param>
		/// <param name="commPort">com port (if known)</param>
		public TNumericSchemeSelectionPage(IPeldevioWizardForm parentForm, TCommandSet commandSet, string[] deviceIds, int commPort):base(parentForm)
		{
			m_wizardCodeBase = (string)TPeldevioInfoRegistry.Instance.GetItem("wizardcodebase");
			m_commandSet = commandSet;
			m_deviceIds = deviceIds;
			m_commPort = commPort;
			m_editMode=false;
			
			InitializeComponent();
			PreInitialise();
		}

		/// <summary>
		/// constructor.
		/// </summary>
		/// <param name="parentForm">parent (i.e wizard) object</param>
		/// <param name="commandSet">command set object</param>
		/// <param name="deviceIds">device id(s) (if known)</param>
		/// <param name="commPort">com port (if known)</param>
		/// <param name="numberSchemes">list of number schemes</param>
		/// <param name="numbers">list of numbers</param>
		public TNumericSchemeSelectionPage(IPeldevioWizardForm parentForm, TCommandSet commandSet, string[] deviceIds, int commPort, ArrayList numberSchemes, ArrayList numbers):base(parentForm)
		{
			m_wizardCodeBase = (string)TPeldevioInfoRegistry.Instance.GetItem("wizardcodebase");
			// ValidNumberScheme also loads the available schemes as a side effect. Each passed
			// scheme must match an available one by SchemeId, otherwise the page reports a fatal
			// error.
			if(!ValidNumberScheme(numberSchemes))
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(new ArgumentException("Invalid number scheme"),base.PageName);
			}
			if(numbers==null)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(new ArgumentNullException("numbers"),base.PageName);
			}

			m_commandSet = commandSet;
			m_deviceIds = deviceIds;
			m_commPort = commPort;
			m_numberSchemes = new Hashtable();
			foreach(TNumberingScheme scheme in numberSchemes)
			{
				// The value true marks a scheme as selected for use. Schemes the user only browses
				// are added later with false, so the table can hold more keys than are selected.
				m_numberSchemes[scheme] = true;
			}
			m_numbersList = numbers;
			// Edit mode makes Initialise skip loading default keys and show the first selected
			// scheme.
			m_editMode=true;
			InitializeComponent();
			PreInitialise();
		}

		/// <summary>
		/// Defaults for controls
		/// </summary>
		private void PreInitialise()
		{
			m_imageFactory = (TImageCache)TPeldevioInfoRegistry.Instance.GetItem("imagecache");

			// PreInitialise runs after InitializeComponent, so these values override the designer
			// settings (for example MultipleImagesPerIndex false becomes true).
			m_numberSequencesListBox.MultipleImagesPerIndex = true;
			m_numberSequencesListBox.HorizontalSpacing=0;
			m_numberSequencesListBox.IntegralHeight=true;
			m_numberSequencesListBox.ResizeUp=false;
			m_numberSequencesListBox.HorizontalScrollbar=true;

			m_pageLocked = false;
			m_pageName = "Numeric Schemes";
			m_purpose = "Configure a numeric scheme for the IR Translator";
			// With m_processOnNext set, moving on calls ProcessData, and
			// m_allowContinueOnMissingData false lets a false result keep the user on this page.
			m_processOnNext = true;
			m_allowContinueOnMissingData = false;
		}

		public override void Initialise()
		{
			// assign number numberingSchemes
			m_numberSchemeCombo.Items.Clear();

			LoadNumberingSchemes();
		
			// now load in from parent 
			foreach(TNumberingScheme scheme in m_availableNumberingSchemes.Schemes)
			{
				m_numberSchemeCombo.Items.Add(scheme.SchemeName);
			}


			// The numbers list is only null in the first constructor. Then the key documents are
			// read and each key gets a default single-item sequence.
			if(m_numbersList ==null)
			{
				LoadNumberData();
				LoadNumberDefaults();
			}

			if(m_numberSchemes == null)
			{
				m_numberSchemes = new Hashtable();
			}

			// The key combo is filled in m_numbersList order, and m_numberKeyComboBox.Text is
			// later matched back to a key by name.
			PopulateNumberCombo();

			// load the schemas out, and pick the selected one
			if(m_editMode)
			{
				// This relies on at least one true entry in m_numberSchemes, as the second
				// constructor sets up.
				TNumberingScheme scheme = GetFirstSelectedScheme();
				LoadSchemeDetails(scheme);
				m_delayTimeTextBox.Text=Convert.ToString(scheme.DelayTime,10);
				if(scheme.NeedsHoldTime)
					m_holdTimeTextBox.Text=Convert.ToString(scheme.HoldTime,10);
				// This assumes combo items are in document order and that scheme ids start at 1
				// with no gaps, so id N sits at index N-1. Setting the index raises
				// SelectedIndexChanged, which reloads details and the checkbox state.
				m_numberSchemeCombo.SelectedIndex=scheme.SchemeId-1;
				// Selecting the first key raises SelectedIndexChanged, which shows its IR
				// sequence.
				m_numberKeyComboBox.SelectedIndex=0;
			}
			((TPeldevioBaseWizardForm)m_parentWizard).DataChanged += new TPeldevioBaseWizardForm.DataChangedHandler(DataChanged);
			
			ProcessControls();
			m_initialised=true;
		}

		/// <summary>
		/// Handle 'data changed' event on parent wizard
		/// </summary>
		/// <param name="sender">object that generated event</param>
		/// <param name="e">event args</param>
		private void DataChanged(object sender,TDataEventArgs e)
		{
			if(e.ObjectName.CompareTo("CommandSet")==0)
			{
				// Keeps the command set current, because the edit dialog is given m_commandSet
				// when it opens.
				m_commandSet=(TCommandSet)e.ObjectData;
			}
		}

		/// <summary>
		/// Check whether or not the schemes we are loading are valid
		/// </summary>
		/// <param name="schemes">schemes to ceck for validity</param>
		/// <returns></returns>
		private bool ValidNumberScheme(ArrayList schemes)
		{
			// don't forget to build the valid schemes list!
			LoadNumberingSchemes();
			// The flag is reset for each scheme, so a single unknown id makes the whole list
			// invalid. An empty list is valid.
			bool onefound=false;
			foreach(TNumberingScheme scheme in schemes)
			{
				onefound=false;
				foreach(TNumberingScheme available in m_availableNumberingSchemes.Schemes)
				{
					if(available.SchemeId == scheme.SchemeId)
					{
						onefound = true;
						break;
					}
				}
				if(!onefound)
					return false;
			}
			return true;
		}

		
		public override void SetInitialFocus()
		{
			m_numberSchemeCombo.Focus();
		}

		/// <summary>
		/// Get number schemes for translation.
        /// Open them for processing if not already done so
		/// </summary>
		private void LoadNumberingSchemes()
		{
			try
			{
				// The schemes document is loaded only once per page. If loading throws, the error
				// goes to FatalPageError and the field stays null.
				if(m_availableNumberingSchemes==null)
					m_availableNumberingSchemes=(TNumberSchemes)TDocumentBaseXmlManager.Load(m_wizardCodeBase+@"\NumberingSchemes.xml",typeof(TNumberSchemes));
			}
			catch(Exception e)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(e,PageName);
			}
		}

		/// <summary>
		/// Load the number keys
		/// </summary>
		private void LoadNumberData()
		{
			m_numberKeyDoc=(TNumberKeys)TDocumentBaseXmlManager.Load(m_wizardCodeBase+@"\NumberKeys.xml",typeof(TNumberKeys));
		}

		/// <summary>
		/// Get wizard page HELP string
		/// </summary>
		/// <returns></returns>
		public override string GetHelpString()
		{
			return "No help available yet";
		}

		public override bool ProcessData()
		{
			// The checks run in order and stop at the first failure, so the user sees one warning
			// at a time.
			if(m_numbersList == null || m_numbersList.Count==0)
			{
				MessageBox.Show(this,"No number sequences have been defined","No Number Sequences",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}

			if(m_numberSchemes == null || GetNumberOfSelectedSchemes()==0)
			{
				MessageBox.Show(this,"No number scheme has been defined","No Number Scheme",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}

			if(!CheckDelayTimes())
			{
				MessageBox.Show(this,"One or more schemes has an unspecified delay time","No Delay Time",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
			// This only fails when a selected scheme needs a hold time, its HoldTime is 0, and the
			// hold text box is also empty.
			if(!CheckHoldTimes() && m_holdTimeTextBox.Text.Length==0)
			{
				MessageBox.Show(this,"One or more schemes has an unspecified hold time","No Hold Time",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
			// Every key needs at least one IR item, including keys that were never edited.
			foreach(TRc5Command command in m_numbersList)
			{
				if(command.IrSequence ==null || command.IrSequence.Count==0)
				{
					MessageBox.Show(this,"Blank IR Sequence for number "+command.Name,"Invalid Number",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return false;
				}
			}
			
			// Only schemes marked true are passed on. Schemes that were browsed but not ticked are
			// left out.
			ArrayList list = new ArrayList();
			foreach(TNumberingScheme scheme in m_numberSchemes.Keys)
			{
				if((bool)m_numberSchemes[scheme])
					list.Add(scheme);
			}
			// The order matters to the consumer: the number list comes first, then the selected
			// schemes.
			m_completionObject = new object[] {m_numbersList,list};
			return true;
		}

		/// <summary>
		/// Get number of currently selected numbering scheme in dropdown
		/// </summary>
		/// <returns>selected number scheme</returns>
		private int GetSelectedScheme()
		{
			return m_numberSchemeCombo.SelectedIndex;
		}

		/// <summary>
		/// Update display when new numbering scheme selected from dropdown
		/// </summary>
		/// <param name="sender">object that raised event</param>
		/// <param name="e">event arguments</param>
		private void m_numberSchemeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TNumberingScheme scheme;
			// Combo items are scheme names, so the scheme is found by a case-insensitive name
			// match against the available schemes.
			scheme = GetNumberingScheme((string)m_numberSchemeCombo.SelectedItem);
			LoadSchemeDetails(scheme);
			m_descriptionTextBox.Text = scheme.SchemeDescription;
			// A scheme seen for the first time is recorded as not selected, so the checkbox shows
			// unticked rather than throwing on a missing key.
			if(!m_numberSchemes.ContainsKey(scheme))
				m_numberSchemes[scheme] = false;
			m_setCheckBox.Checked = (bool)m_numberSchemes[scheme];
			ProcessControls();
		}

		/// <summary>
		/// Load in the default bank action configurations for the default
		/// command set
		/// </summary>
		private void LoadNumberDefaults()
		{
			// load in the command set. If this is not the default then m_cmdDefs will contain
			// all of the default setting Id's. Each of these must be assigned.
			LoadSourceKeyDefs();
			
			m_numbersList = new ArrayList();
			// Initial load from definition docs. If we need defaults, assign them
			TRc5Command keyAssign;
			
			// One key object is created per key in NumberKeys.xml, in document order.
			foreach(TNumberKey keyDef in m_numberKeyDoc.KeyDefs)
			{
				keyAssign = CreateNewKey(keyDef.KeyId);
				m_numbersList.Add(keyAssign);
			}
		}

		/// <summary>
		/// Place all number schemes into dropdown box
		/// </summary>
		private void PopulateNumberCombo()
		{
			foreach(TRc5Command key in m_numbersList)
			{
				m_numberKeyComboBox.Items.Add(key.Name);
			}
		}

		/// <summary>
		/// Load details from number scheme object
		/// </summary>
		/// <param name="schemeName">name of selected number scheme</param>
		private void LoadSchemeDetails(string schemeName)
		{
			LoadSchemeDetails(GetNumberingScheme(schemeName));
		}

		/// <summary>
		/// Load details from scheme object
		/// </summary>
		/// <param name="id">Scheme Id</param>
		private void LoadSchemeDetails(int schemeId)
		{
			LoadSchemeDetails(GetNumberingScheme(schemeId));
		}

		/// <summary>
		/// Load details of the specified numbering scheme
		/// </summary>
		/// <param name="numberingScheme">numbering scheme object</param>
		private void LoadSchemeDetails(TNumberingScheme scheme)
		{
			// The hold time box is only written when the scheme needs it, so it may still show the
			// previous scheme's value.
			m_numberSchemeCombo.Text = scheme.SchemeName;
			m_delayTimeTextBox.Text =scheme.DelayTime.ToString();
			if(scheme.NeedsHoldTime)
			{
				m_holdTimeTextBox.Text = scheme.HoldTime.ToString();
			}
		}

		private void m_numberSequencesListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Load in the command images from the image cache
		/// </summary>
		private void DisplayIrSequence()
		{
			// Clear is called before BeginUpdate. The list then gets one item holding every image
			// of the sequence, because MultipleImagesPerIndex is true.
			m_numberSequencesListBox.Items.Clear();
			m_numberSequencesListBox.BeginUpdate();
			m_numberSequencesListBox.Items.Add(GetSequenceImages());
			m_numberSequencesListBox.EndUpdate();
		}

		/// <summary>
		/// Create new number key and assign IR command to it.
		/// Command is read from the number key document
		/// </summary>
		/// <param name="keyName">name of key to load</param>
		/// <returns>key object</returns>
		private TRc5Command CreateNewKey(string keyName)
		{
			TRc5Command newCommand = null;
			
			try
			{
				// Errors while building a key go to FatalPageError, and null is returned.
				newCommand = new TRc5Command(keyName);	
		
				// load in the default command.
				newCommand.Command = GetDefaultKeyValue(keyName);
			
				// add this command to a default command sequence.
				TIrSequenceKeyItem i = new TIrSequenceKeyItem(keyName, newCommand.Command,200, null, false);
				newCommand.IrSequence.Add(i);
			}
			catch(Exception e)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(e,PageName);
			}
			return newCommand;
		}

		/// <summary>
		/// Get the default key value
		/// </summary>
		/// <param name="keyName">name of key to get command for</param>
		/// <returns>associated command</returns>
		private string GetDefaultKeyValue(string keyName)
		{
			foreach(TKeyDef def in m_sourceKeyDefs.KeyDefs)
			{
				// Names are compared case-insensitively. Null is returned when no source key
				// matches.
				if(String.Compare(def.KeyName,keyName,true)==0)
					return def.Command;
			}
			return null;
		}

		/// <summary>
		/// Load a number key object from collection
		/// </summary>
		/// <param name="keyName">name of key to load</param>
		/// <returns>key object</returns>
		private TRc5Command GetKey(string keyName)
		{
			foreach(TRc5Command key in m_numbersList)
			{
				// This is a case-insensitive match on name. It returns null when nothing matches,
				// which then makes GetSequenceImages fall back to the first key.
				if(String.Compare(key.Name,keyName,true)==0)
					return key;
			}
			return null;
		}

		/// <summary>
		/// Load in wizard schemes and find the scheme with the name specified as a parameter
		/// </summary>
		/// <param name="schemeName">scheme name to search for</param>
		/// <returns>found scheme</returns>
		private TNumberingScheme GetNumberingScheme(string schemeName)
		{
			foreach(TNumberingScheme scheme in m_availableNumberingSchemes.Schemes)
			{
				if(String.Compare(scheme.SchemeName,schemeName,true)==0)
					return scheme;
			}
			return null;
		}

		/// <summary>
		/// Get number scheme with associated id.
		/// </summary>
		/// <param name="id">id of number scheme to find</param>
		/// <returns>found number scheme</returns>
		private TNumberingScheme GetNumberingScheme(int schemeId)
		{
			foreach(TNumberingScheme scheme in m_availableNumberingSchemes.Schemes)
			{
				if(scheme.SchemeId==schemeId)
					return scheme;
			}
			return null;
		}

		private void m_numberKeyComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_selectedKey = GetKey(m_numberKeyComboBox.Text);
			DisplayIrSequence();
			ProcessControls();
		}

		/// <summary>
		/// Get the sequence images
		/// </summary>
		/// <returns>current command sequence</returns>
		private ArrayList GetSequenceImages()
		{
			// selected item. Assume its the first if it no current selection
			if(m_selectedKey==null)
			{
				// With no key selected, the first key is used and stored as the selection. Null is
				// returned when there are no keys at all.
				if(m_numbersList==null || m_numbersList.Count==0)
					return null;
				m_selectedKey = (TRc5Command)m_numbersList[0];
			}
			ArrayList images = new ArrayList();
			Bitmap b;
			foreach(TIrSequenceItem item in m_selectedKey.IrSequence)
			{
				b= (Bitmap)GetItemImage(item.Name);
				images.Add(b);
			}
			return images;
		}

		/// <summary>
		/// Get the image that relates to the current command.
		/// </summary>
		/// <param name="imageName">name of image to be displayed</param>
		/// <returns>system image object</returns>
		private Image GetItemImage(string imageName)
		{
			// A missing image falls back to the image named "default" in the same directory.
			Image image = m_imageFactory.GetOpaqueImage(GetImageName(imageName),false);
			if(image==null)
			{
				image = m_imageFactory.GetOpaqueImage(GetImageName("default"),false);
				if(imageName == null)
					throw new Exception("Unable to load item or default image");
			}
			return image;
		}

		/// <summary>
		/// Given a base image name, it will check the extension. If there is no extension
		/// then it will add .bmp to the file, asume it is a bitmap
		/// </summary>
		/// <param name="imageBaseName"></param>
		/// <returns></returns>
		private string GetImageName(string imageBaseName)
		{
			if(imageBaseName == null || imageBaseName.Length == 0)
				throw new ArgumentNullException("imageBaseName","Parameter is null or empty");
			
			string ext = Path.GetExtension(imageBaseName);
			// Path.GetExtension returns an empty string when there is no extension. For example,
			// "one" becomes IMAGE_DIRECTORY + "one.bmp", while "one.gif" is kept as it is.
			if(ext.Length==0)
				ext=".bmp";
			return IMAGE_DIRECTORY+imageBaseName+ext;
		}

		/// <summary>
		/// Load in the source key definitions
		/// </summary>
		private void LoadSourceKeyDefs()
		{
			try
			{
				m_sourceKeyDefs=(TSourceKeys)TDocumentBaseXmlManager.Load(m_wizardCodeBase+@"\SourceKeys.xml",typeof(TSourceKeys));
			}
			catch(Exception e)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(e,PageName);
			}
		}

		/// <summary>
		/// Manage the state of the page controls.
		/// </summary>
		private void ProcessControls()
		{
			// With no scheme chosen, every editing control is disabled, because each of them acts
			// on the selected scheme.
			if(m_numberSchemeCombo.SelectedIndex<0)
			{
				m_numberSequencesListBox.Enabled=false;
				m_descriptionTextBox.Enabled=false;
				m_holdTimeTextBox.Enabled=false;
				m_delayTimeTextBox.Enabled=false;
				m_editButton.Enabled=false;
				m_numberKeyComboBox.Enabled=false;
			}
			else
			{
				// Editing needs a selected key, because the button handler reads
				// m_selectedKey.IrSequence.
				if(m_numberKeyComboBox.SelectedIndex<0)
				{
					m_editButton.Enabled=false;
				}
				else
					m_editButton.Enabled=true;
				
				m_numberSequencesListBox.Enabled=true;
				m_descriptionTextBox.Enabled=true;
				m_delayTimeTextBox.Enabled=true;
				m_numberKeyComboBox.Enabled=true;
				TNumberingScheme scheme = GetNumberingScheme((string)m_numberSchemeCombo.SelectedItem);
				// The hold time is only editable for schemes that need one. This matches the rule
				// ProcessCheck uses for the checkbox.
				if(scheme.NeedsHoldTime)
					m_holdTimeTextBox.Enabled=true;
				else
					m_holdTimeTextBox.Enabled=false;
			}
			// ProcessControls always ends by re-evaluating whether the scheme checkbox may be
			// ticked.
			ProcessCheck();
		}

		private void m_editButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				TEditSequenceForm editor = new TEditSequenceForm(m_commandSet,
					m_deviceIds, m_commPort,
					GetLearnedCodes(),
					m_selectedKey.IrSequence, IMAGE_DIRECTORY,true);
				// The dialog is modal. The sequence is redrawn afterwards so that edits made to
				// the key's sequence appear.
				editor.ShowDialog((Form)m_parentWizard);
				DisplayIrSequence();
			}
			catch(Exception ex)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(ex,PageName);
			}
		}

		/// <summary>
		/// Get list of the learned codes.
		/// </summary>
		/// <returns>list of learned codes</returns>
		private ArrayList GetLearnedCodes()
		{
			return (ArrayList)TPeldevioInfoRegistry.Instance.GetReference("learnedcodes");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_numberSchemeLabel = new System.Windows.Forms.Label();
			this.m_numberSchemeCombo = new System.Windows.Forms.ComboBox();
			this.m_numberDescriptionLabel = new System.Windows.Forms.Label();
			this.m_descriptionTextBox = new System.Windows.Forms.TextBox();
			this.m_holdTimeLable = new System.Windows.Forms.Label();
			this.m_holdTimeTextBox = new Peldevio.ApplicationBlocks.FormsAndControls.TNumericTextBox();
			this.m_delayTimeLabel = new System.Windows.Forms.Label();
			this.m_delayTimeTextBox = new Peldevio.ApplicationBlocks.FormsAndControls.TNumericTextBox();
			this.m_numberSequencesListBox = new Peldevio.ApplicationBlocks.FormsAndControls.TImageListBox();
			this.m_editButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.m_numberKeyComboBox = new System.Windows.Forms.ComboBox();
			this.m_setCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_numberSchemeLabel
			// 
			this.m_numberSchemeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numberSchemeLabel.Location = new System.Drawing.Point(16, 13);
			this.m_numberSchemeLabel.Name = "m_numberSchemeLabel";
			this.m_numberSchemeLabel.Size = new System.Drawing.Size(120, 23);
			this.m_numberSchemeLabel.TabIndex = 0;
			this.m_numberSchemeLabel.Text = "Numbering Scheme :";
			this.m_numberSchemeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_numberSchemeCombo
			// 
			this.m_numberSchemeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_numberSchemeCombo.Location = new System.Drawing.Point(144, 14);
			this.m_numberSchemeCombo.Name = "m_numberSchemeCombo";
			this.m_numberSchemeCombo.Size = new System.Drawing.Size(168, 21);
			this.m_numberSchemeCombo.TabIndex = 1;
			this.m_numberSchemeCombo.SelectedIndexChanged += new System.EventHandler(this.m_numberSchemeCombo_SelectedIndexChanged);
			// 
			// m_numberDescriptionLabel
			// 
			this.m_numberDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numberDescriptionLabel.Location = new System.Drawing.Point(16, 46);
			this.m_numberDescriptionLabel.Name = "m_numberDescriptionLabel";
			this.m_numberDescriptionLabel.Size = new System.Drawing.Size(120, 23);
			this.m_numberDescriptionLabel.TabIndex = 2;
			this.m_numberDescriptionLabel.Text = "Description :";
			this.m_numberDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_descriptionTextBox
			// 
			this.m_descriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_descriptionTextBox.Location = new System.Drawing.Point(144, 47);
			this.m_descriptionTextBox.Multiline = true;
			this.m_descriptionTextBox.Name = "m_descriptionTextBox";
			this.m_descriptionTextBox.ReadOnly = true;
			this.m_descriptionTextBox.Size = new System.Drawing.Size(256, 39);
			this.m_descriptionTextBox.TabIndex = 3;
			this.m_descriptionTextBox.Text = "";
			// 
			// m_holdTimeLable
			// 
			this.m_holdTimeLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_holdTimeLable.Location = new System.Drawing.Point(16, 144);
			this.m_holdTimeLable.Name = "m_holdTimeLable";
			this.m_holdTimeLable.Size = new System.Drawing.Size(72, 23);
			this.m_holdTimeLable.TabIndex = 4;
			this.m_holdTimeLable.Text = "Hold Time :";
			this.m_holdTimeLable.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_holdTimeTextBox
			// 
			this.m_holdTimeTextBox.Location = new System.Drawing.Point(96, 144);
			this.m_holdTimeTextBox.Name = "m_holdTimeTextBox";
			this.m_holdTimeTextBox.TabIndex = 5;
			this.m_holdTimeTextBox.Text = "";
			this.m_holdTimeTextBox.TextChanged += new System.EventHandler(this.m_holdTimeTextBox_TextChanged);
			// 
			// m_delayTimeLabel
			// 
			this.m_delayTimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_delayTimeLabel.Location = new System.Drawing.Point(16, 176);
			this.m_delayTimeLabel.Name = "m_delayTimeLabel";
			this.m_delayTimeLabel.Size = new System.Drawing.Size(72, 23);
			this.m_delayTimeLabel.TabIndex = 6;
			this.m_delayTimeLabel.Text = "Delay Time :";
			this.m_delayTimeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_delayTimeTextBox
			// 
			this.m_delayTimeTextBox.Location = new System.Drawing.Point(96, 176);
			this.m_delayTimeTextBox.Name = "m_delayTimeTextBox";
			this.m_delayTimeTextBox.TabIndex = 7;
			this.m_delayTimeTextBox.Text = "";
			this.m_delayTimeTextBox.TextChanged += new System.EventHandler(this.m_delayTimeTextBox_TextChanged);
			// 
			// m_numberSequencesListBox
			// 
			this.m_numberSequencesListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.m_numberSequencesListBox.HorizontalScrollBarPosition = 0;
			this.m_numberSequencesListBox.HorizontalSpacing = 2;
			this.m_numberSequencesListBox.IntegralHeight = false;
			this.m_numberSequencesListBox.Location = new System.Drawing.Point(224, 96);
			this.m_numberSequencesListBox.MultipleImagesPerIndex = false;
			this.m_numberSequencesListBox.Name = "m_numberSequencesListBox";
			this.m_numberSequencesListBox.ResizeUp = false;
			this.m_numberSequencesListBox.Size = new System.Drawing.Size(192, 108);
			this.m_numberSequencesListBox.TabIndex = 8;
			this.m_numberSequencesListBox.VerticalScrollBarPosition = 0;
			this.m_numberSequencesListBox.VerticalSpacing = 2;
			this.m_numberSequencesListBox.SelectedIndexChanged += new System.EventHandler(this.m_numberSequencesListBox_SelectedIndexChanged);
			// 
			// m_editButton
			// 
			this.m_editButton.Location = new System.Drawing.Point(280, 208);
			this.m_editButton.Name = "m_editButton";
			this.m_editButton.TabIndex = 9;
			this.m_editButton.Text = "&Edit";
			this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 96);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 10;
			this.label1.Text = "Number Key :";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_numberKeyComboBox
			// 
			this.m_numberKeyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_numberKeyComboBox.Location = new System.Drawing.Point(96, 97);
			this.m_numberKeyComboBox.Name = "m_numberKeyComboBox";
			this.m_numberKeyComboBox.Size = new System.Drawing.Size(121, 21);
			this.m_numberKeyComboBox.TabIndex = 11;
			this.m_numberKeyComboBox.SelectedIndexChanged += new System.EventHandler(this.m_numberKeyComboBox_SelectedIndexChanged);
			// 
			// m_setCheckBox
			// 
			this.m_setCheckBox.Location = new System.Drawing.Point(320, 12);
			this.m_setCheckBox.Name = "m_setCheckBox";
			this.m_setCheckBox.Size = new System.Drawing.Size(112, 24);
			this.m_setCheckBox.TabIndex = 12;
			this.m_setCheckBox.Text = "Use this scheme";
			this.m_setCheckBox.CheckedChanged += new System.EventHandler(this.m_setCheckBox_CheckedChanged);
			// 
			// TNumericSchemeSelectionPage
			// 
			this.Controls.Add(this.m_setCheckBox);
			this.Controls.Add(this.m_numberKeyComboBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_editButton);
			this.Controls.Add(this.m_numberSequencesListBox);
			this.Controls.Add(this.m_delayTimeTextBox);
			this.Controls.Add(this.m_delayTimeLabel);
			this.Controls.Add(this.m_holdTimeTextBox);
			this.Controls.Add(this.m_holdTimeLable);
			this.Controls.Add(this.m_descriptionTextBox);
			this.Controls.Add(this.m_numberDescriptionLabel);
			this.Controls.Add(this.m_numberSchemeCombo);
			this.Controls.Add(this.m_numberSchemeLabel);
			this.Name = "TNumericSchemeSelectionPage";
			this.Size = new System.Drawing.Size(432, 232);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_setCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			TNumberingScheme scheme = GetNumberingScheme((string)m_numberSchemeCombo.SelectedItem);
			if(m_setCheckBox.Checked)
			{
				// The scheme is marked true before counting, so the count includes it. For
				// example, with two schemes already ticked, ticking a third gives 3 > 2 and is
				// undone.
				m_numberSchemes[scheme]=true;
				if(GetNumberOfSelectedSchemes()>MAXIMUM_SELECTABLE_SCHEMES)
				{
					MessageBox.Show("Can only select a maximum of " + MAXIMUM_SELECTABLE_SCHEMES.ToString() + " schemes","Selection Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					// Unticking raises CheckedChanged again, and that call takes the else branch,
					// which stores false for the scheme.
					m_setCheckBox.Checked=false;
				}
			}
			else
			{
				m_numberSchemes[scheme]=false;
			}
		}

		/// <summary>
		/// Get total number of schemes to be used.
		/// It may be equal to or less than the actual number of schemes stored
		/// </summary>
		/// <returns>number of selected schemes</returns>
		private int GetNumberOfSelectedSchemes()
		{
			int number=0;
			foreach(TNumberingScheme scheme in m_numberSchemes.Keys)
			{
				if((bool)m_numberSchemes[scheme])number++;
			}
			return number;
		}

		/// <summary>
		/// Get first selected numbering scheme.
		/// Only used in edit mode
		/// </summary>
		/// <returns>numbering scheme</returns>
		private TNumberingScheme GetFirstSelectedScheme()
		{
			foreach(TNumberingScheme scheme in m_numberSchemes.Keys)
			{
				if((bool)m_numberSchemes[scheme])
					return scheme;
			}
			return null;
		}

		/// <summary>
		/// Work out whether or not the 'select' scheme button is enabled.
		/// Do this by examining the times entered.
		/// Only enable if the times are filled in properly
		/// </summary>
		private void ProcessCheck()
		{
			// The checkbox can only be used once a delay time is entered, plus a hold time when
			// the scheme needs one.
			bool enabled=false;
			TNumberingScheme scheme = GetNumberingScheme((string)m_numberSchemeCombo.SelectedItem);
			if(scheme !=null && m_delayTimeTextBox.Text.Length>0)
			{
				if(scheme.NeedsHoldTime)
				{
					if(m_holdTimeTextBox.Text.Length>0)
						enabled = true;
				}
				else
					enabled = true;
			}
			m_setCheckBox.Enabled=enabled;
		}

		/// <summary>
		/// Chheck all schemes that can be used for unspecified delay times
		/// </summary>
		/// <returns></returns>
		private bool CheckDelayTimes()
		{
			foreach(TNumberingScheme scheme in m_numberSchemes.Keys)
			{
				if((bool)m_numberSchemes[scheme])
				{
					// A delay time of 0 counts as unspecified.
					if(scheme.DelayTime ==0)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Check scheme selections for unspecified hold times
		/// </summary>
		/// <returns></returns>
		private bool CheckHoldTimes()
		{
			foreach(TNumberingScheme scheme in m_numberSchemes.Keys)
			{
				if((bool)m_numberSchemes[scheme])
				{
					if(scheme.NeedsHoldTime)
					{
						// A hold time of 0 counts as unspecified, but only for selected schemes
						// that need one.
						if(scheme.HoldTime==0)
							return false;
					}
				}
			}
			return true;
		}

		private void m_holdTimeTextBox_TextChanged(object sender, EventArgs e)
		{
			TNumberingScheme scheme = GetNumberingScheme((string)m_numberSchemeCombo.SelectedItem);
			int holdTime;
			if(Int32.TryParse(m_holdTimeTextBox.Text, out holdTime))
			{
				// The value is written straight into the available scheme object, so it stays when
				// the user switches schemes and is what CheckHoldTimes reads. An empty box, or a
				// lone sign, leaves the last value in place.
				scheme.HoldTime=holdTime;
			}
			ProcessControls();
		}

		private void m_delayTimeTextBox_TextChanged(object sender, EventArgs e)
		{
			TNumberingScheme scheme = GetNumberingScheme((string)m_numberSchemeCombo.SelectedItem);
			int delayTime;
			if(Int32.TryParse(m_delayTimeTextBox.Text, out delayTime))
			{
				// The value is stored on the scheme object itself, and CheckDelayTimes reads it
				// there. Clearing the box, or a lone sign, keeps the previous value.
				scheme.DelayTime=delayTime;
			}
			ProcessControls();
		}
	}
}
