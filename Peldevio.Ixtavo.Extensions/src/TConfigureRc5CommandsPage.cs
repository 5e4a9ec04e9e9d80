/*
 * Runs a wizard page on which the user builds, edits and tests RC5 commands, each mapped to a
 * sequence of IR items that is drawn as a strip of images. Construction stores the inputs, loads
 * the RC5 data sets and builds a sorted lowercase name list. Initialise fills the number-scheme
 * combo, generates default commands for the current product type and sub-type, fills the command
 * combo and subscribes to the wizard's DataChanged event. The command combo drives the rest:
 * typing does a prefix match, selection redraws the sequence and sets the scheme combo, and
 * ProcessButtons enables buttons from its text. m_rc5Commands and m_sortedRc5CommandNames must be
 * kept in step, and ProcessData hands the commands that have items to the wizard.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;

using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.ApplicationBlocks.SerialIO;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.ApplicationBlocks.DocumentView;

using Peldevio.Ixtavo;


namespace Peldevio.Ixtavo.Extensions
{
	/// <summary>
	/// Summary description for TConfigureRc5CommandsPage.
	/// </summary>
	public sealed class TConfigureRc5CommandsPage : TPeldevioWizardPageBase
	{
		#region Controls

		private System.Windows.Forms.Label m_rc5CommandsLabel;
		private System.Windows.Forms.ComboBox m_rc5CommandsCombo;
		private System.Windows.Forms.Label m_irSequencesLabel;
		private System.Windows.Forms.Button m_setButton;
		private System.Windows.Forms.Button m_editButton;
		private System.Windows.Forms.Button m_testButton;
		private System.Windows.Forms.GroupBox m_statusGroup;
		private System.Windows.Forms.Label m_statusLabel;
		private System.Windows.Forms.Button m_addButton;
		private TImageListBox m_irSequencesImageBox;
		private System.Windows.Forms.Control m_previousControl;
		private System.Windows.Forms.Label m_numberSchemeLabel;
		#endregion
		#region Private Data Members

		/// <summary>
		/// Field initialisers run before the constructor body, so the "wizardcodebase" registry
		/// item must exist before the page is created. The trailing backslash lets GetImageName
		/// append a file name directly.
		/// </summary>
		private readonly string IMAGE_DIRECTORY =	(string)TPeldevioInfoRegistry.Instance.GetItem("wizardcodebase") + @"\IrSequenceImages\";
		private System.Windows.Forms.ComboBox m_numberSchemeCombo;

		/// <summary>
		/// Holds every image for the shown command. DisplayIrSequence adds this one list as a
		/// single image-box item, because PreInitialise sets MultipleImagesPerIndex to true.
		/// </summary>
		private System.Collections.ArrayList m_rc5CommandImages;
		/// <summary>
		/// Lowercase names, re-sorted after every add, so GetBestMatchCommand returns the
		/// alphabetically first prefix match. Example: "play", "pause" and "power" sort to "pause",
		/// "play", "power", so typing "p" picks "pause".
		/// </summary>
		private System.Collections.ArrayList m_sortedRc5CommandNames;

		private int m_commPort;
		private TCommandSet m_commandSet;
		private System.Collections.ArrayList m_numberSchemes;
		private System.Collections.ArrayList m_numberSchemeDefs;
		private string[] m_deviceIds;
		private TImageCache m_imageFactory;
		private ArrayList m_rc5Commands;
		/// <summary>
		/// Set to true only by the constructor that receives existing commands.
		/// </summary>
		private bool m_editMode;
		private string m_wizardCodeBase;
		private TRc5CommandDataSets m_cmdDataSets;
		private string m_productType;
		private string m_productSubType;
		/// <summary>
		/// Top-left pixel of the zlink_start image, used as the transparent colour when link images
		/// are loaded. Color.Empty makes GetLinkImage load them opaque.
		/// </summary>
		private System.Drawing.Color m_linkTransparencyColour;
		private System.ComponentModel.Container components = null;

		public bool SupportsLinkImages
		{
			get
			{
				return m_supportsLinkImages;
			}
			// Setting true first probes zlink_start. If that image is missing, the colour is
			// cleared and the setter returns before storing, so the flag keeps its previous value.
			// Setting false only clears the flag and leaves the colour alone.
			set
			{				
				if(value)
				{
					Bitmap start = (Bitmap)m_imageFactory.GetOpaqueImage(GetImageName("zlink_start"), false);
					if(start != null)
						m_linkTransparencyColour = start.GetPixel(0,0);
					else
					{
						m_linkTransparencyColour = Color.Empty;
						return;
					}
				}	
				m_supportsLinkImages = value;
			}
		}

		private bool m_supportsLinkImages;

		#endregion
		#region Public constructors
		/// <summary>
		/// Constructor		
		/// </summary>
		/// <param name="parentForm">IPeldevioWizardForm parent</param>
		/// <param name="productType">Product type string</param>
		/// <param name="cmdSet">Command set object</param>
		/// <param name="numSchemes">An ArrayList of string objects</param>
		/// <param name="numSchemeDefs">An ArrayList of TNumberSchemeDef objects</param>
		/// <param name="deviceIds">A string array of possible device ids</param>
		public TConfigureRc5CommandsPage(IPeldevioWizardForm parentForm, int commPort, string productType, string productSubType, TCommandSet cmdSet, System.Collections.ArrayList numSchemes, System.Collections.ArrayList numSchemeDefs, string[] deviceIds ) :base(parentForm)
		{
			// Used for a new set of commands; PreInitialise gets null and starts from an empty
			// list.
			m_editMode = false;
			PreInitialise(commPort, productType, productSubType, cmdSet, numSchemes, numSchemeDefs, deviceIds, null);
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parentForm">IPeldevioWizardForm parent</param>
		/// <param name="productType">Product type string</param>
		/// <param name="cmdSet">Command set object</param>
		/// <param name="numSchemes">An ArrayList of string objects</param>
		/// <param name="numSchemeDefs">An ArrayList of TNumberSchemeDef objects</param>
		/// <param name="deviceIds">A string array of possible device ids</param>
		/// <param name="rc5Commands">ArrayList of TRc5Command objects</param>
		public TConfigureRc5CommandsPage(IPeldevioWizardForm parentForm, int commPort, string productType, string productSubType, TCommandSet cmdSet, System.Collections.ArrayList numSchemes, System.Collections.ArrayList numSchemeDefs, string[] deviceIds, ArrayList rc5Commands) :base(parentForm)
		{
			// Used for existing commands. Initialise keeps them, and generated defaults are added
			// only for names not already present.
			m_editMode = true;
			PreInitialise(commPort, productType, productSubType, cmdSet, numSchemes, numSchemeDefs, deviceIds, rc5Commands);
		}

		private void PreInitialise(int commPort, string productType, string productSubType, TCommandSet cmdSet, System.Collections.ArrayList numSchemes, System.Collections.ArrayList numSchemeDefs, string[] deviceIds, ArrayList rc5Commands)
		{
			// Must come first, because the image-box settings further down overwrite the designer
			// values for that control.
			InitializeComponent();
							
			m_commPort = commPort;
			m_commandSet = cmdSet;
			m_numberSchemes = numSchemes;
			m_numberSchemeDefs = numSchemeDefs;
			m_rc5Commands = rc5Commands;
			m_deviceIds = deviceIds;

			if(productType == null)
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(new System.ArgumentException("Invalid product type", "productType"), PageName);
			
			m_productSubType = productSubType;
			
			if(numSchemes == null || numSchemes.Count == 0)			
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(new System.ArgumentNullException("numScheme", "No numbering scheme"), PageName);

			m_productType = productType;
			
			// get information from informationtransfer registry
			m_imageFactory = (TImageCache)TPeldevioInfoRegistry.Instance.GetItem("imagecache");
			m_wizardCodeBase = (string)TPeldevioInfoRegistry.Instance.GetItem("wizardcodebase");

			// Initialise so we don't get an NRE in DataChanged
			m_sortedRc5CommandNames = new ArrayList();
			if(m_rc5Commands == null )
				m_rc5Commands = new ArrayList();
			
			// Loaded once per page. LoadRc5CommandsForProductType picks the data set for the
			// product type from it on every Initialise.
			m_cmdDataSets = (TRc5CommandDataSets)TDocumentBaseXmlManager.Load(m_wizardCodeBase + @"\Rc5CommandDataSets.xml", typeof(TRc5CommandDataSets));

			// add rc5Commands if applicable and create sorted command list
			foreach(TRc5Command command in m_rc5Commands)
				m_sortedRc5CommandNames.Add(command.Name.ToLower());
				
			m_sortedRc5CommandNames.Sort();
			
			// Has to follow the image cache lookup, because the setter loads zlink_start through
			// m_imageFactory.
			SupportsLinkImages = true;

			// Shows the whole sequence as one row, with no gap so link images join the item
			// images.
			m_irSequencesImageBox.MultipleImagesPerIndex = true;
			m_irSequencesImageBox.HorizontalSpacing = 0;
			m_irSequencesImageBox.IntegralHeight = true;
			m_irSequencesImageBox.ResizeUp = false;			
			m_irSequencesImageBox.HorizontalScrollbar = true;

			m_pageLocked = false;
			m_pageName = "RC5 Command Sequences";
			m_purpose = "Configure IR Sequences for RC5 Commands";
			m_processOnNext = false;
			m_allowContinueOnMissingData = true;			

			// Combo text is empty at this point, so Add, Edit, Test and Set all start disabled.
			ProcessButtons();
		}

		public override void SetInitialFocus()
		{
			m_rc5CommandsCombo.Focus();
		}


		public override void Initialise()
		{
			// Both lists are cleared because DataChanged calls Initialise again after a product
			// change.
			m_rc5CommandsCombo.Items.Clear();
			m_irSequencesImageBox.Items.Clear();
			
			// Must run before LoadRc5CommandsForProductType, which reads the first scheme entry as
			// the default id for generated commands.
			LoadNumberSchemes();

			// will load m_rc5Commands
			LoadRc5CommandsForProductType();
			
			foreach(TRc5Command c in m_rc5Commands)
				m_rc5CommandsCombo.Items.Add(c.Name);
	
			if (m_rc5Commands.Count > 0)
				DisplayRc5Command((TRc5Command)m_rc5Commands[0]);

			// register for data changes
			((TPeldevioBaseWizardForm)m_parentWizard).DataChanged += new TPeldevioBaseWizardForm.DataChangedHandler(DataChanged);

			m_initialised = true;
		}

		private void LoadNumberSchemes()
		{
			m_numberSchemeCombo.Items.Clear();
			foreach(TNumberingScheme scheme in m_numberSchemes)
				m_numberSchemeCombo.Items.Add(scheme.SchemeName);
		}

		/// <summary>
		/// Handler for DataChanged events
		/// </summary>		
		private void DataChanged(object sender, TDataEventArgs e)
		{
			string objName = e.ObjectName;
			object objData = e.ObjectData;

			// Replaces the command set passed to later edit and test dialogs; nothing is redrawn.
			if(objName.CompareTo("CommandSet") == 0)
			{
				m_commandSet = (TCommandSet)objData;
			}

			if(objName.CompareTo("NumberInfo") ==0)
			{
				// The payload is an object array with the scheme definitions at index 0 and the
				// scheme list at index 1.
				object[] temp = (object[])objData;
				m_numberSchemeDefs = (ArrayList)temp[0];
				m_numberSchemes = (ArrayList)temp[1];

				LoadNumberSchemes();
				// Resets commands whose scheme vanished, then re-runs the selection handler to
				// resync the combos. That handler throws if the command combo's selected item
				// names no command.
				ValidateCurrentNumberSchemes();

				m_rc5CommandsCombo_SelectedIndexChanged(this, new EventArgs());
			}

			// If the source has changed then warn the user that the attributes may no longer apply
			if(objName.CompareTo("ProductType") ==0 || objName.CompareTo("ProductSubType")==0)
			{
				MessageBox.Show((Form)m_parentWizard, "The product type or sub-type has changed, therefore all existing RC5 commands definitions will be lost",
					"Data Change Effect", MessageBoxButtons.OK, MessageBoxIcon.Warning);

				// A "ProductType" payload carries both type and sub-type; a "ProductSubType"
				// payload is the sub-type string alone.
				switch(objName)
				{
					case "ProductType":
						object [] temp = (object[])objData;
						m_productType = (string)temp[0];
						m_productSubType = (string)temp[1];
						break;
					case "ProductSubType":
						m_productSubType = (string)objData;
						break;
				}
				
				// Both lists are cleared together so the sorted names never point at removed
				// commands.
				m_rc5Commands.Clear();
				m_sortedRc5CommandNames.Clear();

				//Stop listening for datachanged events while we reload the source types stuff
				//When we re-initialise we will re-register the event handler
				((TPeldevioBaseWizardForm)m_parentWizard).DataChanged -= new TPeldevioBaseWizardForm.DataChangedHandler(DataChanged);
				
				Initialise();
			}
		}

		private void ValidateCurrentNumberSchemes()
		{
			// The first entry of the scheme combo is the fallback, so the combo must not be empty.
			// Example: with schemes 1 and 2, a command holding id 5 is reset to scheme 1's id.
			int defaultId = GetSchemeIdFromName((string)m_numberSchemeCombo.Items[0]);
			foreach (TRc5Command rc5cmd in m_rc5Commands)
			{
				if (GetNumberingSchemeFromId(rc5cmd.NumberSchemeId)==null)
					rc5cmd.NumberSchemeId = defaultId;							
			}
		}

		/// <summary>
		/// Gets the string for the help system
		/// </summary>
		/// <returns>A string describing how to use the page</returns>
		public override string GetHelpString()
		{
			return "No help available yet";						
		}

		/// <summary>
		/// Processes the page data to make it available to the parent form
		/// </summary>
		/// <returns>true if possible to continue else false</returns>
		public override bool ProcessData()
		{
			// Only commands with at least one IR item are passed on; generated commands with an
			// empty sequence are left out.
			ArrayList c = new ArrayList();
			
			foreach(TRc5Command cmd in m_rc5Commands)
				if(cmd.IrSequence.Count >0)
					c.Add(cmd);

			if(c.Count == 0)
			{
				MessageBox.Show(this, "No RC5 commands have been defined", "No RC5 Commands", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Returning false keeps the wizard on this page.
				return false;
			}
			
			m_completionObject = c;
			return true;
		}
	
		private void m_rc5CommandsCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Resolves the combo entry back to its command by a case-insensitive name search.
			TRc5Command c = GetRc5Command((string)m_rc5CommandsCombo.SelectedItem);
			if(c == null)
				throw new Exception("Cannot resolve " + (string)m_rc5CommandsCombo.SelectedItem + " to a TRc5Command object");

			DisplayIrSequence(c);

			// The scheme combo is enabled only when some item in the sequence has NumberFollows
			// set.
			if(CommandUsesNumber(c) == true)				
			{
				m_numberSchemeCombo.Enabled = true;
				if(c.NumberSchemeId >0)
				{
					// A stored id whose scheme name is absent falls back to the first scheme, and
					// that id is written back into the command. Example: a command with id 3 while
					// only ids 1 and 2 exist gets id 1.
					string schemeName = GetNumberingSchemeFromId(c.NumberSchemeId);
					if ((schemeName != null) && (m_numberSchemeCombo.Items.Contains(schemeName)))
						m_numberSchemeCombo.SelectedItem = schemeName;
					else
					{
						c.NumberSchemeId = GetSchemeIdFromName((string)m_numberSchemeCombo.Items[0]);
						m_numberSchemeCombo.SelectedItem = m_numberSchemeCombo.Items[0];
					}
				}
				else
				{
					if(m_numberSchemeCombo.SelectedIndex == -1)
					{
						m_numberSchemeCombo.SelectedItem = 0;
					}
				}
			}
			else
			{
				m_numberSchemeCombo.Enabled = false;
			}
			
		}

		/// <summary>
		/// Determines if a Commands sequence contains a command requiring a number
		/// </summary>
		/// <param name="command">TRc5Command object</param>
		/// <returns>true if so else false</returns>
		private bool CommandUsesNumber(TRc5Command command)
		{
			// Stops at the first item that takes a number; an empty sequence returns false.
			foreach(TIrSequenceItem cmd in command.IrSequence)
			{
				if(cmd.NumberFollows == true)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the display string for a specified numbering scheme
		/// </summary>
		/// <param name="id">id of the required scheme</param>
		/// <returns>null if non found else the name</returns>
		private string GetNumberingSchemeFromId(int id)
		{		
			// Returns the first scheme with that id; callers treat null as "scheme no longer
			// exists".
			foreach(TNumberingScheme numScheme in m_numberSchemes)
				if(numScheme.SchemeId == id)
					return numScheme.SchemeName;
			
			return null;	
		}
	
		private int GetSchemeIdFromName(string schemeName)
		{
			// Compares names case-insensitively and returns -1 when no scheme matches.
			foreach( TNumberingScheme numScheme in m_numberSchemes)
				if(string.Compare(schemeName, numScheme.SchemeName, true) ==0)
					return numScheme.SchemeId;

			return -1;
		}

		private void m_rc5CommandsCombo_TextChanged(object sender, System.EventArgs e)
		{			
			// Previews the first command whose lowercase name starts with the typed text, without
			// changing the combo selection.
			TRc5Command c = GetBestMatchCommand(m_rc5CommandsCombo.Text);			
			if (c != null)
			{
				DisplayIrSequence(c); 
				// The scheme handler is detached while the scheme is shown. Otherwise it would
				// write the scheme id into whatever command the command combo's selected item
				// names, which may differ from the previewed one.
				m_numberSchemeCombo.SelectedIndexChanged -= new EventHandler(m_numberSchemeCombo_SelectedIndexChanged);
				m_numberSchemeCombo.SelectedItem = GetNumberingSchemeFromId(c.NumberSchemeId);
				m_numberSchemeCombo.SelectedIndexChanged += new EventHandler(m_numberSchemeCombo_SelectedIndexChanged);
			}
			else
				m_irSequencesImageBox.Items.Clear();		
			
			ProcessButtons();								
		}

		private void m_irSequencesImageBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ProcessButtons();
		}

		/// <summary>
		/// Handler for 'Test' button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_testButton_Click(object sender, System.EventArgs e)
		{
			// Looks the command up from the typed text. ProcessButtons only enables Test when that
			// text names a command with items and at least one device id exists.
			TRc5Command rc5Cmd = GetRc5Command(m_rc5CommandsCombo.Text);
			TRc5TestForm tForm = new TRc5TestForm(rc5Cmd,
				m_commandSet,
				m_numberSchemes,
				m_numberSchemeDefs,
				m_commPort,
				 m_deviceIds);	

			tForm.ShowDialog();
		}

		/// <summary>
		/// Handler for 'set' button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_setButton_Click(object sender, System.EventArgs e)
		{	
		}

		/// <summary>
		/// Handler for 'edit' button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_editButton_Click(object sender, System.EventArgs e)
		{
			// The dialog gets the command's own IrSequence list, and the strip is then redrawn
			// from that same list.
			TRc5Command c = GetRc5Command(m_rc5CommandsCombo.Text);		
	
			EditSequence(c);					
					
			DisplayIrSequence( c );
		}
		
		/// <summary>
		/// Handler for 'add' button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_addButton_Click(object sender, System.EventArgs e)
		{
			// Runs only when the typed text names no existing command; the new command keeps the
			// typed casing.
			if(GetRc5Command(m_rc5CommandsCombo.Text) == null)
			{
				TRc5Command command= new TRc5Command(m_rc5CommandsCombo.Text);

				// The command is stored before the dialog opens. It is added to the combo and the
				// sorted names only after the dialog closes.
				m_rc5Commands.Add(command);
				
				try
				{
					EditSequence(command);
				}
				catch(Exception ex)
				{
					((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(ex, PageName);
				}						
				
				m_rc5CommandsCombo.Items.Add(command.Name);

				m_sortedRc5CommandNames.Add(command.Name.ToLower());
				// Keeps the sorted order GetBestMatchCommand depends on.
				m_sortedRc5CommandNames.Sort();
				DisplayRc5Command(command);

				
			}

			ProcessButtons();
		}

		/// <summary>
		/// Handler for combobox key press
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		protected override bool ProcessKeyPreview(ref System.Windows.Forms.Message m)
		{
			// m_previousControl is set by the Leave handlers. A Tab that has just left the command
			// combo triggers auto-completion, and returning true consumes the key.
			if((int)m.WParam == (int)System.Windows.Forms.Keys.Tab && m_previousControl == m_rc5CommandsCombo)
			{						
				if(AutoCompleteComboSelection() == true)
					return true;
			}

			return base.ProcessKeyEventArgs(ref m);
		}	

		/// <summary>
		/// Displays a popup form to edit the ir sequence of a Rc5 command		
		/// </summary>
		/// <param name="rc5Cmd"></param>
		private void EditSequence(TRc5Command rc5Cmd)
		{
			try
			{
				// The learned codes are fetched fresh from the registry each time the dialog
				// opens.
				TEditSequenceForm editSeq = new TEditSequenceForm(m_commandSet, m_deviceIds, m_commPort, GetLearnedCodes(), rc5Cmd.IrSequence, IMAGE_DIRECTORY);
                editSeq.ShowDialog();
                editSeq.Dispose();
				// Resyncs the scheme combo, which depends on whether the edited sequence now takes
				// a number, and then the buttons. Any exception goes to FatalPageError.
				m_rc5CommandsCombo_SelectedIndexChanged(this, new EventArgs());									
				ProcessButtons();
			}
			catch(Exception e)
			{	
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(e, PageName);
			}
		}		

		/// <summary>
		/// Gets the command that best matches the partial Rc5 command name
		/// </summary>
		/// <param name="partialCommandName"></param>
		/// <returns></returns>
		private TRc5Command GetBestMatchCommand(string partialCommandName)
		{
			// Null or empty input returns null, so the image box is cleared rather than previewing
			// the first command.
			if(partialCommandName == null || partialCommandName.Length == 0)
				return null;
			
			for(int c =0; c < m_sortedRc5CommandNames.Count; c++)
			{
				if(((string)m_sortedRc5CommandNames[c]).StartsWith(partialCommandName.ToLower()) == true)
				{
					// The stored name is lowercase, but GetRc5Command compares case-insensitively,
					// so it still resolves.
					return GetRc5Command((string)m_sortedRc5CommandNames[c]);
				}
			}
			
			return null;
		}

		/// <summary>
		/// Gets a specific RC5 command
		/// </summary>
		/// <param name="cmdName"></param>
		/// <returns></returns>
		private TRc5Command GetRc5Command(string cmdName)
		{
			// Linear, case-insensitive search that returns the first match; null or empty names
			// return null.
			if(cmdName == null || cmdName.Length == 0)
				return null;

			foreach(TRc5Command c in m_rc5Commands)
				if(string.Compare(c.Name, cmdName, true)==0)
					return c;

			return null;
		}

		/// <summary>
		/// Displays the supplied RC5 command
		/// </summary>
		/// <param name="rc5Cmd"></param>
		private void DisplayRc5Command(TRc5Command rc5Cmd)
		{
			// Setting SelectedItem raises SelectedIndexChanged, which redraws the sequence and
			// sets the scheme combo.
			m_rc5CommandsCombo.SelectedItem = rc5Cmd.Name;
			
			// have to deal with focus here!
			m_rc5CommandsCombo.Focus();
			// Places the caret after the text so further typing appends to the name.
			m_rc5CommandsCombo.SelectionStart = m_rc5CommandsCombo.Text.Length;												
		}

		/// <summary>
		/// Displays the supplied ir sequence
		/// </summary>
		/// <param name="rc5Cmd"></param>		
		public void DisplayIrSequence(TRc5Command rc5Cmd)
		{
			// don't clear list as it disturbs scroll arrows
			if (m_rc5CommandImages == null)
				m_rc5CommandImages = new ArrayList();
			else
				m_rc5CommandImages.Clear();

			// Image order is start link, item, then middle link and item for each further item,
			// then the end link. Example: three items with links on give start, A, middle, B,
			// middle, C, end, so seven images.
			if (rc5Cmd.IrSequence.Count > 0)
			{			
				m_irSequencesImageBox.Items.Clear();
				int count = 1;

				foreach(TIrSequenceItem item in rc5Cmd.IrSequence)
				{
					// If a link image fails to load, GetLinkImage turns link support off. Later
					// items in the same loop then get no links.
					if (m_supportsLinkImages)
					{
						//add a (default) starting link
						if(count == 1)
						{
							Image start = GetStartLinkImage();
							if(start != null)
								m_rc5CommandImages.Add(start);								
						}
						else
						{
							Image middle = GetMiddleLinkImage();
							if(middle != null)
								m_rc5CommandImages.Add(middle);
						}
					}

					m_rc5CommandImages.Add(GetItemImage(item.Name));
					count ++;
				}
				
				if(m_supportsLinkImages)
				{
					Image end = GetEndLinkImage();
					if(end != null)
						m_rc5CommandImages.Add(end);
				}
			}

			m_irSequencesImageBox.BeginUpdate();
			m_irSequencesImageBox.Items.Add(m_rc5CommandImages);
			m_irSequencesImageBox.EndUpdate();
		}

		/// <summary>
		/// Gets the specified image from the image factory
		/// </summary>
		/// <param name="imageName"></param>
		/// <returns></returns>
		private Image GetItemImage(string imageName)
		{		
			// Falls back to the "default" image when the item's own image cannot be loaded.
			Image i = m_imageFactory.GetOpaqueImage(GetImageName(imageName), false);

			//if default image
			if(i == null)
			{
				//try and get the default image				
				i = m_imageFactory.GetOpaqueImage(GetImageName("default"), false);
				if(imageName == null)
					throw new Exception("Unable to load item or default image");
			}

			return i;
		}

		/// <summary>
		/// Gets the transparent link image
		/// </summary>
		/// <param name="linkImageName"></param>
		/// <returns></returns>
		private Image GetLinkImage(string linkImageName)
		{
			Image i = null;
			// Uses the transparency colour from zlink_start when one was found; otherwise loads
			// the image opaque.
			if(m_linkTransparencyColour != Color.Empty)
				i = m_imageFactory.GetImage(GetImageName(linkImageName), m_linkTransparencyColour, false);
			else
				i = m_imageFactory.GetOpaqueImage(GetImageName(linkImageName), false);

			//if default link image not found can't use link images
			if(i == null)
				this.SupportsLinkImages = false;
			
			return i;
		}

		private Image GetStartLinkImage()
		{
			return GetLinkImage("zlink_start");
		}

		private Image GetMiddleLinkImage()
		{
			return GetLinkImage("zlink_middle");
		}

		private Image GetEndLinkImage()
		{
			return GetLinkImage("zlink_end");
		}

		/// <summary>
		/// Adds the specified image directory to the start of an image
		/// </summary>
		/// <param name="imageBaseName"></param>
		/// <returns></returns>
		private string GetImageName(string imageBaseName)
		{
			if(imageBaseName == null || imageBaseName.Length == 0)
				throw new ArgumentNullException( "imageBaseName",  "Parameter is null or empty");

			// Example: "zlink_start" becomes IMAGE_DIRECTORY + "zlink_start.bmp", while a name
			// that already has an extension is kept as it is.
			string extension = Path.GetExtension(imageBaseName);

			if(extension.Length == 0)
				extension = ".bmp";
			
			return IMAGE_DIRECTORY + imageBaseName + extension;
		}
		
		/// <summary>
		/// Returns the learned codes
		/// </summary>
		/// <returns></returns>
		private System.Collections.ArrayList GetLearnedCodes()
		{				
			return (System.Collections.ArrayList)TPeldevioInfoRegistry.Instance.GetReference("learnedcodes");
		}

		#region Button Processing

		/// <summary>
		/// Manages the buttobns that are available to the user
		/// </summary>
		private void ProcessButtons()
		{
			// Add is enabled for non-empty text naming no command, and Edit for text naming a
			// command. Test also needs items in that command's sequence and at least one device
			// id. Set is always disabled.
			string enteredText = m_rc5CommandsCombo.Text;
			TRc5Command rc5Cmd = GetRc5Command(enteredText);

			//If the text is not null and the command does not exist - enable create
			if(enteredText.Length >0 && rc5Cmd == null)			
				m_addButton.Enabled = true;
			else			
				m_addButton.Enabled = false;

			if(rc5Cmd != null)
				m_editButton.Enabled = true;
			else
				m_editButton.Enabled = false;

			if(rc5Cmd != null && rc5Cmd.IrSequence.Count > 0 && m_deviceIds.Length > 0)
				m_testButton.Enabled = true;
			else
				m_testButton.Enabled = false;

			//set is now always false
			m_setButton.Enabled = false;
		}

		#endregion
		#region Auto Complete Combo Box 

		/// <summary>
		/// Causes the combobox to accept the best match command base upon what the user has typed in
		/// </summary>
		/// <returns>true if there was a match, false otherwise</returns>
		private bool AutoCompleteComboSelection()
		{
			// Only fires when the text is not already an exact name. A true result consumes the
			// Tab, and DisplayRc5Command keeps focus in the combo.
			if(GetRc5Command(m_rc5CommandsCombo.Text) == null)
			{
				TRc5Command c = GetBestMatchCommand(m_rc5CommandsCombo.Text);
				if(c != null)
				{
					DisplayRc5Command(c);
					return true;
				}
			}
	
			return false;
		}

		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_rc5CommandsLabel = new System.Windows.Forms.Label();
			this.m_rc5CommandsCombo = new System.Windows.Forms.ComboBox();
			this.m_irSequencesLabel = new System.Windows.Forms.Label();
			this.m_irSequencesImageBox = new Peldevio.ApplicationBlocks.FormsAndControls.TImageListBox();
			this.m_setButton = new System.Windows.Forms.Button();
			this.m_editButton = new System.Windows.Forms.Button();
			this.m_testButton = new System.Windows.Forms.Button();
			this.m_statusGroup = new System.Windows.Forms.GroupBox();
			this.m_statusLabel = new System.Windows.Forms.Label();
			this.m_addButton = new System.Windows.Forms.Button();
			this.m_numberSchemeLabel = new System.Windows.Forms.Label();
			this.m_numberSchemeCombo = new System.Windows.Forms.ComboBox();
			this.m_statusGroup.SuspendLayout();
			this.SuspendLayout();

			// m_rc5CommandsLabel
			this.m_rc5CommandsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_rc5CommandsLabel.Location = new System.Drawing.Point(24, 8);
			this.m_rc5CommandsLabel.Name = "m_rc5CommandsLabel";
			this.m_rc5CommandsLabel.Size = new System.Drawing.Size(128, 23);
			this.m_rc5CommandsLabel.TabIndex = 0;
			this.m_rc5CommandsLabel.Text = "RC5 Commands :";
			this.m_rc5CommandsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			// m_rc5CommandsCombo
			this.m_rc5CommandsCombo.Location = new System.Drawing.Point(24, 38);
			this.m_rc5CommandsCombo.Name = "m_rc5CommandsCombo";
			this.m_rc5CommandsCombo.Size = new System.Drawing.Size(176, 21);
			this.m_rc5CommandsCombo.TabIndex = 1;			
			this.m_rc5CommandsCombo.TextChanged += new System.EventHandler(this.m_rc5CommandsCombo_TextChanged);	
			this.m_rc5CommandsCombo.SelectedIndexChanged += new System.EventHandler(this.m_rc5CommandsCombo_SelectedIndexChanged);
			this.m_rc5CommandsCombo.Leave+=new EventHandler(m_rc5CommandsCombo_Leave);

			// m_irSequencesLabel
			this.m_irSequencesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_irSequencesLabel.Location = new System.Drawing.Point(264, 8);
			this.m_irSequencesLabel.Name = "m_irSequencesLabel";
			this.m_irSequencesLabel.Size = new System.Drawing.Size(128, 23);
			this.m_irSequencesLabel.TabIndex = 2;
			this.m_irSequencesLabel.Text = "IR Sequences :";
			this.m_irSequencesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			// m_irSequencesImageBox
			this.m_irSequencesImageBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			((TListBoxEx)(this.m_irSequencesImageBox)).HorizontalScrollBarPosition = 0;
			this.m_irSequencesImageBox.HorizontalSpacing = 2;
			this.m_irSequencesImageBox.IntegralHeight = false;
			this.m_irSequencesImageBox.Location = new System.Drawing.Point(248, 40);
			this.m_irSequencesImageBox.MultipleImagesPerIndex = false;
			this.m_irSequencesImageBox.Name = "m_irSequencesImageBox";
			this.m_irSequencesImageBox.ResizeUp = false;
			this.m_irSequencesImageBox.Size = new System.Drawing.Size(176, 120);
			this.m_irSequencesImageBox.TabIndex = 3;
			((TListBoxEx)(this.m_irSequencesImageBox)).VerticalScrollBarPosition = 0;
			this.m_irSequencesImageBox.VerticalSpacing = 2;
			this.m_irSequencesImageBox.Leave += new System.EventHandler(this.m_irSequencesImageBox_Leave);
			this.m_irSequencesImageBox.Enter += new System.EventHandler(this.m_irSequencesImageBox_Enter);
			this.m_irSequencesImageBox.SelectedIndexChanged += new System.EventHandler(this.m_irSequencesImageBox_SelectedIndexChanged);
			
			// m_setButton
			this.m_setButton.Enabled = false;
			this.m_setButton.Location = new System.Drawing.Point(248, 192);
			this.m_setButton.Name = "m_setButton";
			this.m_setButton.TabIndex = 4;
			this.m_setButton.Text = "&Set";
			this.m_setButton.Click += new System.EventHandler(this.m_setButton_Click);
			this.m_setButton.Leave += new System.EventHandler(this.m_setButton_Leave);
			
			// m_editButton
			this.m_editButton.Enabled = false;
			this.m_editButton.Location = new System.Drawing.Point(352, 192);
			this.m_editButton.Name = "m_editButton";
			this.m_editButton.TabIndex = 5;
			this.m_editButton.Text = "&Edit";
			this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
			this.m_editButton.Leave += new System.EventHandler(this.m_editButton_Leave);

			// m_testButton
			this.m_testButton.Enabled = false;
			this.m_testButton.Location = new System.Drawing.Point(104, 120);
			this.m_testButton.Name = "m_testButton";			
			this.m_testButton.TabIndex = 6;
			this.m_testButton.Text = "&Test ...";			
			this.m_testButton.Click += new System.EventHandler(this.m_testButton_Click);
			this.m_testButton.Leave += new System.EventHandler(this.m_testButton_Leave);

			// m_statusGroup
			this.m_statusGroup.Controls.AddRange(new System.Windows.Forms.Control[] {this.m_statusLabel});
			this.m_statusGroup.Location = new System.Drawing.Point(24, 160);
			this.m_statusGroup.Name = "m_statusGroup";
			this.m_statusGroup.Size = new System.Drawing.Size(152, 64);
			this.m_statusGroup.TabIndex = 7;
			this.m_statusGroup.TabStop = false;
			this.m_statusGroup.Text = "Test Status";			

			// m_statusLabel
			this.m_statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_statusLabel.Location = new System.Drawing.Point(8, 16);
			this.m_statusLabel.Name = "m_statusLabel";
			this.m_statusLabel.Size = new System.Drawing.Size(136, 40);
			this.m_statusLabel.TabIndex = 0;			
			this.m_statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			// m_addButton
			this.m_addButton.Enabled = false;
			this.m_addButton.Location = new System.Drawing.Point(24, 120);
			this.m_addButton.Name = "m_addButton";
			this.m_addButton.TabIndex = 8;
			this.m_addButton.Text = "&Add";
			this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
			this.m_addButton.Leave += new System.EventHandler(this.m_addButton_Leave);

			// m_numberSchemeLabel
			this.m_numberSchemeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, (System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_numberSchemeLabel.Location = new System.Drawing.Point(24, 64);
			this.m_numberSchemeLabel.Name = "m_numberSchemeLabel";
			this.m_numberSchemeLabel.Size = new System.Drawing.Size(128, 23);
			this.m_numberSchemeLabel.TabIndex = 9;
			this.m_numberSchemeLabel.Text = "Number Scheme :";
			this.m_numberSchemeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// m_numberSchemeCombo
			this.m_numberSchemeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_numberSchemeCombo.Location = new System.Drawing.Point(24, 88);
			this.m_numberSchemeCombo.Name = "m_numberSchemeCombo";
			this.m_numberSchemeCombo.Size = new System.Drawing.Size(176, 21);
			this.m_numberSchemeCombo.TabIndex = 10;
			this.m_numberSchemeCombo.SelectedIndexChanged += new EventHandler(m_numberSchemeCombo_SelectedIndexChanged);
			// TConfigureRc5CommandsPage
			this.Controls.AddRange(new System.Windows.Forms.Control[] 
				{ 
					 this.m_numberSchemeCombo,
					 this.m_numberSchemeLabel,
					 this.m_addButton,
					 this.m_statusGroup,
					 this.m_testButton,
					 this.m_editButton,
					 this.m_setButton,
					 this.m_irSequencesImageBox,
					 this.m_irSequencesLabel,
					 this.m_rc5CommandsCombo,
					 this.m_rc5CommandsLabel							   
				});
			this.Name = "TConfigureRc5CommandsPage";
			this.Size = new System.Drawing.Size(432, 232);
			this.m_statusGroup.ResumeLayout(false);
			this.ResumeLayout(false);		

		}
		#endregion

		private void m_rc5CommandsCombo_Leave(object sender, EventArgs e)
		{
			// Each Leave handler records the control just left, for ProcessKeyPreview to read.
			m_previousControl = m_rc5CommandsCombo;
		}

		private void m_addButton_Leave(object sender, EventArgs e)
		{
			m_previousControl = m_addButton;
		}

		private void m_testButton_Leave(object sender, EventArgs e)
		{
			m_previousControl = m_testButton;
		}

		private void m_setButton_Leave(object sender, EventArgs e)
		{
			m_previousControl = m_setButton;
		}

		private void m_editButton_Leave(object sender, EventArgs e)
		{
			m_previousControl = m_editButton;
		}

		private void m_irSequencesImageBox_Leave(object sender, EventArgs e)
		{
			m_previousControl = m_irSequencesImageBox;
			// Clears the image box highlight when focus leaves it.
			m_irSequencesImageBox.UnhighlightItem();
		}

		private void m_irSequencesImageBox_Enter(object sender, EventArgs e)
		{
			int currentIndex = m_irSequencesImageBox.SelectedIndex;
			if(currentIndex < 0)
				currentIndex = 0;			
			// Highlights the selected row, or row 0 when nothing is selected.
			m_irSequencesImageBox.HighlightItem(currentIndex);
		}

		private void LoadRc5CommandsForProductType()
		{
			ArrayList generatedRc5CommandData = new ArrayList();

			TSourceTypes _sourceTypes=null;

			try
			{
				_sourceTypes = (TSourceTypes)TDocumentBaseXmlManager.Load(m_wizardCodeBase + @"\SourceTypes.xml", typeof(TSourceTypes));
			}
			catch(Exception e)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(e, PageName);
			}
			
			// The product type must appear in SourceTypes.xml before the data sets are searched.
			if(_sourceTypes.TypeList.Contains(m_productType) == false)
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(new Exception("Unknown source type"), base.PageName);

			// A null sub-type becomes empty so it matches data sets whose sub-type is empty.
			if(m_productSubType == null)
				m_productSubType = string.Empty;

			foreach(TSpecificRc5CommandData data in m_cmdDataSets.RC5DataSets)
			{
				// Takes the first data set whose type and sub-type match case-insensitively.
				if (string.Compare(data.ProductType, m_productType, true) == 0 && string.Compare(data.ProductSubType, m_productSubType, true) == 0)
				{
					generatedRc5CommandData = data.RC5Data;
					break;
				}
			}

			TSourceKeys sourceKeys = null;

			try
			{											
				sourceKeys = (TSourceKeys)TDocumentBaseXmlManager.Load(m_wizardCodeBase + @"\SourceKeys.xml", typeof(TSourceKeys));
			}
			catch(Exception e)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(e, PageName);
			}

			// When no data set matches, generatedRc5CommandData stays empty.
			foreach (TRc5CommandData data in generatedRc5CommandData)
			{
				//Add a command to the overall collection
				if (GetRc5Command(data.FunctionName) == null)
				{
					TRc5Command newCommand = new TRc5Command(data.FunctionName);
					newCommand.Command = data.CommandCode;
					// Generated commands start with the first scheme in the combo.
					newCommand.NumberSchemeId = GetSchemeIdFromName ((string) m_numberSchemeCombo.Items[0]);
					
					// Entries that take a parameter get one delay item flagged NumberFollows,
					// which enables the scheme combo when that command is selected.
					if (data.Parameter)
					{
						TIrSequenceDelayItem delayItem = new TIrSequenceDelayItem("Delay",10,false);
						
						delayItem.NumberFollows = data.Parameter;
						newCommand.IrSequence.Add(delayItem);
					}
					else if (string.Compare (data.DefaultKey, "None", true) != 0)
					{
						// The key's command code comes from SourceKeys.xml. Parameter is false in
						// this branch, so NumberFollows and NumberRepeats are both false. Entries
						// with neither a parameter nor a key get an empty sequence, so ProcessData
						// drops them unless the user edits them.
						TKeyDef keyDef = sourceKeys.GetKeyDef(data.DefaultKey);
						TIrSequenceKeyItem keyItem = new TIrSequenceKeyItem(data.DefaultKey, keyDef.Command, 300, m_commandSet, data.Continuous);
						
						keyItem.NumberFollows = data.Parameter;
						keyItem.NumberRepeats = keyItem.NumberFollows;

						newCommand.IrSequence.Add(keyItem);
					}

					m_rc5Commands.Add(newCommand);
					m_sortedRc5CommandNames.Add(newCommand.Name.ToLower());
					m_sortedRc5CommandNames.Sort();
				}
			}
		}
		
		private void m_numberSchemeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Writes the chosen scheme id into the command named by the command combo's selected
			// item, and throws when no command matches.
			TRc5Command _rc5Cmd = GetRc5Command((string)m_rc5CommandsCombo.SelectedItem);

			if(_rc5Cmd == null)
			throw new Exception("Cannot resolve " + (string)m_rc5CommandsCombo.SelectedItem + " to a TRc5Command object");

			_rc5Cmd.NumberSchemeId = GetSchemeIdFromName((string)m_numberSchemeCombo.SelectedItem);
		}
		#endregion
	}
}
