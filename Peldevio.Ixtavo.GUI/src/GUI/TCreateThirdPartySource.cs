/*
 * Dialog that turns a third-party product definition into a source entry. The definition comes
 * from an XML file, from a wizard, or, in edit mode, from the source passed to the constructor.
 * Each new definition is compared with a clone of the previous one, and a changed model, type or
 * sub-type unregisters the old product so the current details can be registered again. The type
 * string picks a layout of check boxes and up to three text boxes, kept in order in
 * m_dynamicControls. On Add or Save the values are validated and packed into matching main and
 * local driver fields, and the box states become parallel lists of mode names and flags; the
 * source is then created and registered or, in edit mode, serialized. m_abortAction, m_abortSave
 * and m_isDirty carry layout failures, validation failures and unsaved changes between the
 * handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Xml;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.FormsAndControls;

namespace Peldevio.Ixtavo.GUI
{
	public partial class TCreateThirdPartySource : Peldevio.ApplicationBlocks.FormsAndControls.TDynamicControlsForm
	{
		private System.Windows.Forms.Label m_sourceTypeLabel;
		private System.Windows.Forms.Label m_sourceModelLabel;
		private System.Windows.Forms.TextBox m_sourceTypeEditBox;
		private System.Windows.Forms.TextBox m_sourceModelEditBox;
		private System.Windows.Forms.Button m_additionalDetailsButton;
		private System.Windows.Forms.Label m_sourceSubTypeLabel;
		private System.Windows.Forms.TextBox m_sourceSubTypeEditBox;

		private System.Windows.Forms.Button m_editButton;
		private System.Windows.Forms.Button m_loadButton;
		private System.Windows.Forms.Button m_newButton;
		private System.Windows.Forms.Button m_addButton;
		private System.Windows.Forms.Button m_exitButton;
		private System.Windows.Forms.GroupBox m_dynamicControlsGroupBox;

		private Peldevio.ApplicationBlocks.FormsAndControls.TTextBoxWithLabel m_textWithLabel3;
		private Peldevio.ApplicationBlocks.FormsAndControls.TTextBoxWithLabel m_textWithLabel2;
		private Peldevio.ApplicationBlocks.FormsAndControls.TTextBoxWithLabel m_textWithLabel1;
		private System.Windows.Forms.GroupBox m_divider;

		/// <summary>
		/// The source being edited, or the one made by the last successful add. It is null until
		/// CreateSource runs in add mode. ResetForm and AlterDefinition set it back to null, so the
		/// next ProcessDynamicControls builds a fresh one.
		/// </summary>
		private TSourceDetails m_sourceDetails;
		private TProductDetails m_productDetails;
		private string m_dataDirectory;

		/// <summary>
		/// Form type shown by the New and Edit buttons. It is created through Activator: New needs
		/// a public parameterless constructor and Edit needs a public one that takes the
		/// definition. The casts below also need it to be a Form, an IPeldevioAppExtension and a
		/// TPeldevioBaseWizardForm.
		/// </summary>
		private Type m_thirdPartyWizardType;

		// Structure to store ThirdPartyProductDefinition
		//
		private	TThirdPartyProductDefinition m_3ppDef;
		/// <summary>
		/// Clone of the definition, taken just before a load, new or edit replaces m_3ppDef.
		/// TypeChanged and CriticalDefinitionChange compare against it, and AlterDefinition clears
		/// it once the change has been applied.
		/// </summary>
		private	TThirdPartyProductDefinition m_old3ppDef;

		// Miscellaneous
		//
		private bool m_additionalDetailsDisplayed;

		// Display Dimensions
		//
		private Size m_smallSize;
		private Size m_expandedSize;

		// Dynamic Controls
		//
		ArrayList m_dynamicControls;
		
		// Control flags
		//
		private bool m_abortSave;
		/// <summary>
		/// Set through SetDataDirty by check box changes and new definitions. In edit mode it
		/// drives the Save button and the save prompt on closing.
		/// </summary>
		private bool m_isDirty;
		/// <summary>
		/// Sub-type used only by the Amplifier/Misc. Audio layouts. SetMiscSourceType fills it and
		/// ResetForm clears it.
		/// </summary>
		private string m_miscSourceType;

		// Upload data
		//
		private byte[] m_localDriverData;
		/// <summary>
		/// Each main upload field has a local twin. The Process methods fill both halves, and
		/// CreateSource or UpdateSourceData copies them into the source details.
		/// </summary>
		private byte m_localType;
		private byte[] m_localProductInfo;
		private byte[] m_localDriverDList;
		private string m_localDriverDListLookup;
		private string m_localDriverAddr;
		private string m_localDriverRam;

		private byte[] m_mainDriverData;
		private byte m_mainType;
		private byte[] m_mainProductInfo;
		private byte[] m_mainDriverDList;
		private string m_mainDriverDListLookup;
		private string m_mainDriverAddr;
		private string m_mainDriverRam;

		/// <summary>
		/// Fixed by the constructor and true when an existing source was passed in. It turns the
		/// Add button into a Save button driven by the dirty flag, and stops load and new from
		/// rebuilding the layout.
		/// </summary>
		private bool m_editMode;
		/// <summary>
		/// Set by AddControlsForSourceType when the type has no layout. Callers test it right after
		/// the call and clear it before returning, so the buttons stay disabled.
		/// </summary>
		private bool m_abortAction;

		private System.ComponentModel.Container components = null;
		
		// Constructor
		//
		public TCreateThirdPartySource(Type thirdPartyWizardType) : base( TDynamicControlsForm.LayoutType.MultiColumn ) 
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_thirdPartyWizardType = thirdPartyWizardType;
			m_editMode = false;
			Initialise();
		}

		// Constructor to edit existing source
		//
		public TCreateThirdPartySource( Type thirdPartyWizardType, TSourceDetails sourceDetails) : base( TDynamicControlsForm.LayoutType.MultiColumn ) 
		{
			// Edit mode reads its definition, modes and driver bytes from these details, so they
			// are required.
			if( sourceDetails == null )
			{
				throw( new ArgumentNullException("SourceDetails", "Need to specify source details to edit") );
			}
	
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			m_thirdPartyWizardType = thirdPartyWizardType;
			m_sourceDetails = sourceDetails;
			// The definition stored with the source becomes the current one, so the
			// compare-and-alter steps work against what was saved.
			m_3ppDef = m_sourceDetails.ThirdPartyProductDefinition;
			m_editMode = true;
			this.Text = "Edit Third Party Source";
			this.m_addButton.Text = "&Save Source";
			Initialise();
		}
		
		// Return product details to caller
		//
		private TSourceDetails GetNewThirdPartySourceDetails()
		{
			return null;
		}


		//
		// Event Handlers
		//
		private void m_loadButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			
			// Starts in the ThirdPartyDefinitions folder under the data store path.
			// RestoreDirectory puts the process working directory back after the dialog closes.
			openFileDialog.InitialDirectory  = TDataStore.Instance.FullPath + "ThirdPartyDefinitions";
			openFileDialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
			openFileDialog.RestoreDirectory = true ;
			openFileDialog.Multiselect = false;

			if(openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				// The copy must be taken before m_3ppDef is replaced, so the change checks below
				// can compare the old definition with the new one.
				CreateDefinitionCopy();
				
				// Try and load the file
				//
				try
				{
					// If loading throws, the message is shown and the method returns before any
					// display or button change. m_3ppDef keeps its previous value because the
					// assignment never happens.
					m_3ppDef = (TThirdPartyProductDefinition)TDocumentBaseXmlManager.Load( openFileDialog.FileName, 
						typeof( TThirdPartyProductDefinition ) );
				}
				catch( Exception ex )
				{
					MessageBox.Show( ex.Message, "File Load Error" );
					return;
				}
				
				// Set General Source Info
				//
				SetDataDirty( true );

				// Display Source details
				//
				if( CriticalDefinitionChange() == true )
				{
					// A changed model or type no longer matches the registered product.
					// AlterDefinition unregisters it and registers the current details again,
					// after which the data counts as saved.
					AlterDefinition();
					SetDataDirty( false );
				}

				DisplaySourceDetails();

				if( !m_editMode )
				{
					// In add mode the layout is rebuilt for the new type. This also resets the
					// form and drops any source details created earlier, while edit mode keeps its
					// layout.
					ProcessNewDetails();
				}

				// The type had no layout, so the Edit and Add buttons stay disabled from
				// ResetForm.
				if ( m_abortAction == true )
				{
					m_abortAction = false;
					return;
				}
				
				// Enable required buttons
				//
				m_editButton.Enabled = true;

				// In edit mode the Save button is governed by SetDataDirty instead.
				if( m_editMode == false )
				{
					m_addButton.Enabled = true;
				}
			}

		}

		private void m_newButton_Click(object sender, System.EventArgs e)
		{
			// The wizard is created with its parameterless constructor. When it closes with OK,
			// ReturnObjects[0] is taken as the new definition.
			IPeldevioAppExtension peldevioWizard = (IPeldevioAppExtension) Activator.CreateInstance( m_thirdPartyWizardType );
			
			if( ((Form)peldevioWizard).ShowDialog() == DialogResult.OK )
			{
				CreateDefinitionCopy();
				
				m_3ppDef = (TThirdPartyProductDefinition)( ((TPeldevioBaseWizardForm)peldevioWizard).ReturnObjects)[0];
				SetDataDirty( true );
				

				// Same re-registration rule as a load: a changed model or type unregisters the old
				// product before the rest of the display is refreshed.
				if( CriticalDefinitionChange() == true )
				{
					AlterDefinition();
					SetDataDirty( false );
				}

				( (Form)peldevioWizard).Dispose();

				// Display Source details
				//
				DisplaySourceDetails();

				if( !m_editMode )
				{
					ProcessNewDetails();
				}

				if ( m_abortAction == true )
				{
					m_abortAction = false;
					return;
				}
				
				// Enable required buttons
				//

				m_editButton.Enabled = true; 

				if( m_editMode == false  )
				{
					m_addButton.Enabled = true;
				}
				
			}
		}

		//
		// Methods
		//
		// Alter definition after changing some details
		//
		private void AlterDefinition()
		{
			// Removes the registration under the previous model name. m_old3ppDef must still be
			// set here, so this method only runs after CriticalDefinitionChange returned true.
			UnRegisterProduct( m_old3ppDef.SourceModel );

			// Only a type or sub-type change needs a new layout. A change of model alone keeps the
			// current check boxes and their states.
			if( TypeChanged() == true )
			{
				ProcessNewDetails();
			}
			
			// With the details dropped, ProcessDynamicControls takes the CreateSource path. It
			// registers the product under the new model and carries the current check box states
			// into the new modes list.
			m_sourceDetails = null;
			ProcessDynamicControls();
			// Clearing the copy makes later change checks return false until the next
			// CreateDefinitionCopy.
			m_old3ppDef = null;
		}

		// Check whether any critical info has been altered
		//
		private bool  CriticalDefinitionChange()
		{
			// Without both definitions there is nothing to compare, so a first load or new is
			// never critical. Comparisons ignore case: an old model "AB-1" and a new "ab-1" with
			// the same type count as unchanged.
			if( m_old3ppDef != null && m_3ppDef != null )
			{
				// only display if model name changed as this will unregister 
				//
				if ( ( TypeChanged() == true ) ||
					 ( String.Compare(m_3ppDef.SourceModel, m_old3ppDef.SourceModel, true ) != 0 ) )
				{
					return true;
				}
			}
			
			return false;
		}

		private bool TypeChanged()
		{
			// The sub-type counts as a type change because it chooses between the DAT, Tape and
			// MiniDisc layouts.
			if( m_old3ppDef != null && m_3ppDef != null )
			{
				// only display if model name changed as this will unregister 
				//
				if ( String.Compare(m_3ppDef.SourceType, m_old3ppDef.SourceType, true ) != 0 ||
					 String.Compare(m_3ppDef.SourceSubType, m_old3ppDef.SourceSubType, true ) != 0 )
				{
					return true;
				}
			}

			return false;
		}




		// Make a copy of the old definition
		//
		private void CreateDefinitionCopy()
		{
			// With no current definition no copy is taken, and m_old3ppDef keeps whatever it held
			// before.
			if( m_3ppDef != null )
			{
				m_old3ppDef = (TThirdPartyProductDefinition)m_3ppDef.Clone();
			}
		}


		//
		// Method to process wizard data and setup interface
		//
		private void ProcessNewDetails()
		{
			// ResetForm drops the old boxes and source details before the new layout is added, so
			// boxes from two types never mix in m_dynamicControls.
			ResetForm();
			m_abortAction = false;
			AddControlsForSourceType();
			
			// The flag stays set so the caller also keeps its buttons disabled.
			if ( m_abortAction == true )
			{
				return;
			}
			
			// User can now edit options
			//

			m_additionalDetailsButton.Enabled = true;
		}


		//
		// Resetting methods
		//
		private void ResetForm()
		{
			// The list is emptied so that GetCheckBox and AddModesToSourceDetails only see boxes
			// added after this reset.
			m_dynamicControls.Clear();
			ClearControls();

			m_sourceDetails = null;
			m_productDetails = null;


			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = false;
			m_textWithLabel3.Visible = false;

			m_additionalDetailsButton.Enabled = false;
			m_editButton.Enabled = false;
			m_addButton.Enabled = false;
			// The flag is written directly rather than through SetDataDirty, so in edit mode the
			// Add button stays disabled as set just above.
			m_isDirty = false;

			// Cleared so SetMiscSourceType reads the sub-type again from the next definition.
			m_miscSourceType = null;
		}
		
		// Add In Controls For Specific Source Type
		//
		private void AddControlsForSourceType()
		{
			// Matching is exact and case-sensitive, so a definition with "tv" falls to the default
			// branch. Each branch that builds no layout resets the form and raises m_abortAction
			// for the caller.
			switch (this.m_3ppDef.SourceType)
			{ 
				case "Compact Disc": 
					AddCDControls();
					break;
				case "Amplifier/Misc. Audio":
					AddMiscControls();
					break;
				case "Laser Disc":
					AddLaserDiscControls();
					break;
				case "Cable":
					AddCableControls();
					break;
				case "Satellite/DSS":
					AddSatelliteControls();
					break;
				case "TV":
					AddTVControls();
					break;
				case "Tuner":
					AddTunerControls();
					break;
				case "VCR":
					AddVCRControls();
					break;
				case "DVD":
					AddDVDControls();
					break;
				case "Video Accessory":
					MessageBox.Show( this, "Not supported yet - contact Peldevio for details", 
									"Unsupported Option", 
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning );
					ResetForm();
					m_abortAction = true;
					break;
				case "Home Control":
					MessageBox.Show( this, "Not supported yet - contact Peldevio for details", 
									"Unsupported Option", 
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning );
					ResetForm();
					m_abortAction = true;
					break;
				default:
					MessageBox.Show( this, "Device type \"" + m_3ppDef.SourceType + "\" is unknown", 
									"Unknown Device Type", 
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning );
					ResetForm();
					m_abortAction = true;
					break;
			}
		}

		/// <summary>
		/// Label 3 is hidden but still holds "99", and ProcessCDControls reads it into driver byte
		/// 3. LoadDriverDataDetails later overwrites it with the stored byte.
		/// </summary>
		private void AddCDControls()
		{
			m_textWithLabel1.Visible = true;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "Max Discs :", "1" );
			SetTextBoxWithLabel2( "Max Tracks/Disc :", "99" );
			SetTextBoxWithLabel3( "", "99" );

			m_dynamicControls.Add( AddCheckBox("Operate", true) );
			m_dynamicControls.Add( AddCheckBox("Track Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Track +/-", true) );
			m_dynamicControls.Add( AddCheckBox("Disc Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Disc +/-", true) );
			m_dynamicControls.Add( AddCheckBox("Search", true) );
			m_dynamicControls.Add( AddCheckBox("Random", true) );
			m_dynamicControls.Add( AddCheckBox("Repeat", true) );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );

			// Blank placeholders are put straight into the list without AddControl. They hold
			// positions in the modes order and are written to the modes list as Unused and
			// unchecked, giving eleven entries besides the pause box.
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			
			m_dynamicControls.Add( AddCheckBox("Pause to Un-pause", true) );
			// The box is found by its text, ignoring case, and widened to twice its width; its
			// height is unchanged.
			CheckBox tempBox = GetCheckBox("Pause to Un-pause");
			tempBox.Size = new Size( tempBox.Width * 2, tempBox.Height );
		}

		/// <summary>
		/// All three text boxes are used, and the first accepts up to 512 (see ProcessDVDControls).
		/// This is the only layout without blank placeholders, giving sixteen modes entries.
		/// </summary>
		private void AddDVDControls()
		{
			m_textWithLabel1.Visible = true;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = true;

			SetTextBoxWithLabel1( "Max Discs :", "1" );
			SetTextBoxWithLabel2( "Max Title :", "99" );
			SetTextBoxWithLabel3( "Max Chapter :", "99" );

			m_dynamicControls.Add( AddCheckBox("Play", true) );
			m_dynamicControls.Add( AddCheckBox("Stop", true) );
			m_dynamicControls.Add( AddCheckBox("Pause", true) );
			m_dynamicControls.Add( AddCheckBox("Title", true) );
			m_dynamicControls.Add( AddCheckBox("Title+/-", true) );
			m_dynamicControls.Add( AddCheckBox("Chapter", true) );
			m_dynamicControls.Add( AddCheckBox("Skip", true) );
			m_dynamicControls.Add( AddCheckBox("Search", true) );
			m_dynamicControls.Add( AddCheckBox("Repeat", true) );
			m_dynamicControls.Add( AddCheckBox("Slow", true) );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( AddCheckBox("Subtitle", true) );
			m_dynamicControls.Add( AddCheckBox("Disc", true) );
			m_dynamicControls.Add( AddCheckBox("Disc+/-", true) );
			m_dynamicControls.Add( AddCheckBox("Track", true) );
			m_dynamicControls.Add( AddCheckBox("Track+/-", true) );

		}
		
		/// <summary>
		/// Only the chapter box is shown. ProcessLaserDiscControls writes 1 to driver bytes 1 and 3
		/// itself, so the hidden defaults set here are not read when saving.
		/// </summary>
		private void AddLaserDiscControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "", "1" );
			SetTextBoxWithLabel2( "Max Chapter :", "99" );
			SetTextBoxWithLabel3( "", "1" );

			m_dynamicControls.Add( AddCheckBox("Operate", true) );
			m_dynamicControls.Add( AddCheckBox("Chapter Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Chapter +/-", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Search", true) );
			m_dynamicControls.Add( AddCheckBox("Random", true) );
			m_dynamicControls.Add( AddCheckBox("Repeat", true) );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );

		}
		
		/// <summary>
		/// Only box 2 is shown, and ProcessCableControls reads nothing else, so driver bytes 1 and
		/// 3 stay zero from InitialiseData.
		/// </summary>
		private void AddCableControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "", "0" );
			SetTextBoxWithLabel2( "First Channel :", "101" );
			SetTextBoxWithLabel3( "", "0" );

			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Channel Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Channel +/-", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );

		}

		/// <summary>
		/// Same boxes and check boxes as Cable. The two differ only in the type value their Process
		/// methods write.
		/// </summary>
		private void AddSatelliteControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "", "0" );
			SetTextBoxWithLabel2( "First Channel :", "101" );
			SetTextBoxWithLabel3( "", "0" );

			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Channel Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Channel +/-", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );

		}

		/// <summary>
		/// Like Cable, with a TV/AV mode in place of the tenth placeholder, and box 2 labelled as a
		/// channel maximum.
		/// </summary>
		private void AddTVControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "", "0" );
			SetTextBoxWithLabel2( "Max Channels :", "99" );
			SetTextBoxWithLabel3( "", "0" );

			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Channel Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Channel +/-", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( AddCheckBox("TV/AV", true) );
			m_dynamicControls.Add( new CheckBox() );

		}
		
		/// <summary>
		/// Box 2 holds the preset count. Search and Band are the modes beyond those in the Cable
		/// layout.
		/// </summary>
		private void AddTunerControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "", "0" );
			SetTextBoxWithLabel2( "Max Presets :", "99" );
			SetTextBoxWithLabel3( "", "0" );

			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Preset Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Preset +/-", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Search", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( AddCheckBox("Band", true) );
			m_dynamicControls.Add( new CheckBox() );

		}
		
		/// <summary>
		/// Boxes 2 and 3 are checked as 1 to 255 by ProcessVCRControls. Box 1 is hidden and
		/// replaced by a fixed 1.
		/// </summary>
		private void AddVCRControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = true;

			SetTextBoxWithLabel1( "", "1" );
			SetTextBoxWithLabel2( "Max Channels :", "20" );
			SetTextBoxWithLabel3( "Max Index", "99" );

			m_dynamicControls.Add( AddCheckBox("Operate", true) );
			m_dynamicControls.Add( AddCheckBox("Channel Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Channel +/-", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Fwd/Rwd", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( AddCheckBox("TV/VCR", true) );
			m_dynamicControls.Add( new CheckBox() );

		}

		/// <summary>
		/// No text box is shown and ProcessDATControls reads none, so saving this sub-type cannot
		/// fail validation.
		/// </summary>
		private void AddDATControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = false;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "", "1" );
			SetTextBoxWithLabel2( "", "0" );
			SetTextBoxWithLabel3( "", "0" );

			m_dynamicControls.Add( AddCheckBox("Operate", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Fwd/Rwd", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Repeat", true) );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
		}

		/// <summary>
		/// As with DAT, nothing is read from the text boxes. A/B takes the tenth slot.
		/// </summary>
		private void AddTapeControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = false;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "", "1" );
			SetTextBoxWithLabel2( "", "0" );
			SetTextBoxWithLabel3( "", "0" );

			m_dynamicControls.Add( AddCheckBox("Operate", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Fwd/Rwd", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( AddCheckBox("Standby", true) );
			m_dynamicControls.Add( AddCheckBox("A/B", true) );
			m_dynamicControls.Add( new CheckBox() );

		}
		

		/// <summary>
		/// Only the track box is read. The disc count and byte 3 are fixed at 1 by
		/// ProcessMiniDiscControls.
		/// </summary>
		private void AddMiniDiscControls()
		{
			m_textWithLabel1.Visible = false;
			m_textWithLabel2.Visible = true;
			m_textWithLabel3.Visible = false;

			SetTextBoxWithLabel1( "", "1" );
			SetTextBoxWithLabel2( "Max Tracks/Disc :", "99" );
			SetTextBoxWithLabel3( "", "1" );

			m_dynamicControls.Add( AddCheckBox("Operate", true) );
			m_dynamicControls.Add( AddCheckBox("Track Sel", true) );
			m_dynamicControls.Add( AddCheckBox("Track +/-", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox()  );
			m_dynamicControls.Add( AddCheckBox("Search", true) );
			m_dynamicControls.Add( AddCheckBox("Random", true) );
			m_dynamicControls.Add( AddCheckBox("Repeat", true) );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );
			m_dynamicControls.Add( new CheckBox() );

		}
		
		private void AddMiscControls()
		{
			// Must run before the switch, because it may show a dialog to pick the sub-type and
			// store it in the definition.
			SetMiscSourceType();

			// The sub-type chooses the layout. An unknown sub-type adds no controls here and
			// sets the abort flag, as an unknown type does.
			switch ( m_miscSourceType )
			{
				case "DAT":
					AddDATControls();
					break;

				case "Tape":
					AddTapeControls();
					break;

				case "MiniDisc":
					AddMiniDiscControls();
					break;

				default:
					MessageBox.Show( this, "Device sub-type \"" + m_miscSourceType + "\" is unknown", 
									"Unknown Device Type", 
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning );
					ResetForm();
					m_abortAction = true;
					break;
			}
		}

		/// <summary>
		/// Text and state are set before the handler is attached, so building the layout does not
		/// mark the data dirty; later changes do, including those made by
		/// LoadExistingSourceDetails. The control returned by AddControl is what m_dynamicControls
		/// stores, and GetCheckBox casts it back to CheckBox.
		/// </summary>
		private Control AddCheckBox( string labelText, bool checkedStatus )
		{
			CheckBox newCheckBox = new CheckBox();
			newCheckBox.Text = labelText;
			newCheckBox.Checked = checkedStatus;
			newCheckBox.CheckedChanged +=new EventHandler(CheckBoxClicked);
			return AddControl( newCheckBox );
		}

		private void SetTextBoxWithLabel1( string labelText, string textBoxText )
		{
			m_textWithLabel1.Label.Text = labelText;
			m_textWithLabel1.TextBox.Text = textBoxText;
		}

		private void SetTextBoxWithLabel2( string labelText, string textBoxText )
		{
			m_textWithLabel2.Label.Text = labelText;
			m_textWithLabel2.TextBox.Text = textBoxText;

		}
		private void SetTextBoxWithLabel3( string labelText, string textBoxText )
		{
			m_textWithLabel3.Label.Text = labelText;
			m_textWithLabel3.TextBox.Text = textBoxText;
		}

		// Add and Continue
		//		
		private void m_addButton_Click(object sender, System.EventArgs e)
		{
			// Edit mode saves the existing source in place. Add mode builds and registers the
			// source, then disables the button once the input passes validation, so the same
			// definition is not added again until a new one is loaded or made.
			if( m_editMode == true )
			{
				SaveSource( false );
			}
			else
			{
				if( ProcessDynamicControls() ) 
				{
					m_addButton.Enabled = false;
				}
			}
		}

		// Display/Hide Additional Options
		//		
		private void m_additionalDetailsButton_Click(object sender, System.EventArgs e)
		{
			// The flag switches between the two stored sizes, and the divider is shown only while
			// the form is expanded.
			if( m_additionalDetailsDisplayed == false )
			{
				m_additionalDetailsDisplayed = true;
				m_additionalDetailsButton.Text = "Additional Details Off";
				m_divider.Visible = true;
				
				Size = m_expandedSize;
			}
			else
			{
				m_additionalDetailsDisplayed = false;
				m_additionalDetailsButton.Text = "Additional Details On";
				m_divider.Visible = false;
			
				Size = m_smallSize;
			}
		}

		//
		//	Process specific Controls
		//
		private bool ProcessDynamicControls()
		{
			// Initialise general variables
			//
			InitialiseData();

			// Process data and controls
			//
			bool result = false;

			// InitialiseData ran first, so any byte a Process method leaves alone is zero, apart
			// from byte 0. A type with no case here leaves result false, and nothing is created or
			// registered.
			switch( m_3ppDef.SourceType )
			{
				case "Compact Disc" :
					result = ProcessCDControls();
					break;
				case "Amplifier/Misc. Audio" :
					result = ProcessMiscControls();
					break;
				case "Laser Disc" :
					result = ProcessLaserDiscControls();
					break;
				case "Cable" :
					result = ProcessCableControls();
					break;
				case "Satellite/DSS" :
					result = ProcessSatelliteControls();
					break;
				case "TV" :
					result = ProcessTVControls();
					break;
				case "Tuner" :
					result = ProcessTunerControls();
					break;
				case "VCR" :
					result = ProcessVCRControls();
					break;
				case "DVD" :
					result = ProcessDVDControls();
					break;
			}
			
			if( result == true ) 
			{
				// New device
				//
				if( m_sourceDetails == null  )
				{
					// Only add mode, or a source dropped by AlterDefinition, reaches CreateSource.
					// An existing source keeps its object, and SaveSource pushes the new driver
					// values into it with UpdateSourceData.
					CreateSource();
				}

				// Process modes
				//
				AddModesToSourceDetails();

				// Register this product
				//
				RegisterProduct();
			}

			// A false result may come from validation, which sets m_abortSave, or from an
			// unmatched type or sub-type, which does not.
			return result;
		}
		
		// Misc Control Handler
		private bool ProcessMiscControls()
		{
			// An unknown or empty sub-type returns false with no message here. AddMiscControls
			// gives the warning when the layout is built.
			switch ( m_miscSourceType )
			{
				case "DAT":
					return ProcessDATControls();

				case "Tape":
					return ProcessTapeControls();
				
				case "MiniDisc":
					return ProcessMiniDiscControls();

				default:
					return false;
			}
		}



		private bool ProcessCDControls()
		{
			// Main and local halves get the same values throughout this method, apart from the RAM
			// names at the end.
			m_mainType = 1;
			m_localType = m_mainType;

			// Convert.ToByte plus the nonzero check limits input to 1 to 255. For example, "12"
			// gives 12, "0" fails the check and "300" overflows; both failures show the warning
			// and stop the save.
			if ( IsValidNonZeroByte( m_textWithLabel1.TextBox.Text ) )
			{
				m_mainDriverData[1] = Convert.ToByte(m_textWithLabel1.TextBox.Text );
				m_localDriverData[1] = m_mainDriverData[1];
			}
			else
			{
				MessageBox.Show( "Invalid maximum discs (1 - 255)", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel1.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}
				
			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum track ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			m_mainDriverData[3] = Convert.ToByte( m_textWithLabel3.TextBox.Text );
			m_localDriverData[3] = m_mainDriverData[3];

			// Pause puts value 16 in driver byte 6 and 4 in product info byte 0.
			// LoadDriverDataDetails tests byte 6 for 16 to restore this box.
			if( GetCheckBox("Pause to Un-pause").Checked == true ) 
			{
				m_mainDriverData[6] = 16;
				m_localDriverData[6] = 16;
				m_mainProductInfo[0] = 4;
				m_localProductInfo[0] = 4;
			}

			m_mainDriverDListLookup = "GenCD_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_localDriverRam = "genCDLocal";
			m_mainDriverRam = "genCDRemote";

			// AddModesToSourceDetails, which runs after this method, leaves this box out of the
			// modes list. The box stays in m_dynamicControls, so a later run of this method still
			// finds it.
			return true;
		}

		private bool ProcessDVDControls()
		{
			m_mainType = 11;
			m_localType = m_mainType;

			// The word check allows 1 to 32767, so counts above 255 reach the range test below
			// instead of failing here.
			if ( IsValidNonZeroWord( m_textWithLabel1.TextBox.Text ) )
			{
				Int16 tempInt = (Int16)Convert.ToInt16(m_textWithLabel1.TextBox.Text);

				// Counts up to 255 are stored directly. Counts from 256 to 512 are stored as 255
				// with 16 in product info byte 0: "300" gives driver byte 1 = 255 and product info
				// byte 0 = 16, while "600" is refused.
				if( tempInt <= 255 )
				{
					m_mainDriverData[1] = Convert.ToByte(m_textWithLabel1.TextBox.Text );
				}
				else if( tempInt <= 512 )
				{
					m_mainDriverData[1] = 255;
					m_mainProductInfo[0] = 16;
					m_localProductInfo[0] = this.m_mainProductInfo[0];
				}
				else
				{
					MessageBox.Show( "Invalid maximum discs (1 - 512)", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					m_textWithLabel1.TextBox.SelectAll();
					m_abortSave = true;
					return false;
				}

				// Copied after the branch so the local half gets the same clamped value as the
				// main half.
				m_localDriverData[1] = m_mainDriverData[1];
			}
			else
			{
				MessageBox.Show( "Invalid maximum discs (1 - 512)", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel1.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum title ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			if ( IsValidNonZeroByte( m_textWithLabel3.TextBox.Text ) )
			{
				m_mainDriverData[3] = Convert.ToByte(m_textWithLabel3.TextBox.Text );
				m_localDriverData[3] = m_mainDriverData[3];
			}
			else
			{
				MessageBox.Show( "Invalid maximum chapter ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel3.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}
				
			m_mainDriverDListLookup = "GenDVD_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "DVD";
			m_localDriverAddr = m_mainDriverAddr;

			m_localDriverRam = "DVDLocal";
			m_mainDriverRam = "DVDRemote";

			return true;
		}

		private bool ProcessLaserDiscControls()
		{
			m_mainType = 10;
			m_localType = m_mainType;

			// The disc count and byte 3 are fixed at 1; only the chapter box is read from input.
			m_mainDriverData[1] = 1;
			m_localDriverData[1] = m_mainDriverData[1];

			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum chapter ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			m_mainDriverData[3] = 1;
			m_localDriverData[3] = m_mainDriverData[3];

			m_mainDriverDListLookup = "GenCD_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_mainDriverRam = "genCDRemote";
			m_localDriverRam = "genCDLocal";

			return true;

		}

		private bool ProcessCableControls()
		{
			// Only byte 2 comes from input. Bytes 1 and 3 keep the zeros set by InitialiseData.
			m_mainType = 8;
			m_localType = m_mainType;

			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum channels ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			m_mainDriverDListLookup = "GenTuner_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_mainDriverRam = "genCDRemote";
			m_localDriverRam = "genCDLocal";

			return true;

		}

		private bool ProcessSatelliteControls()
		{
			// Differs from ProcessCableControls only in the type value written.
			m_mainType = 9;
			m_localType = m_mainType;

			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum channels ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			m_mainDriverDListLookup = "GenTuner_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_mainDriverRam = "genCDRemote";
			m_localDriverRam = "genCDLocal";

			return true;
		}

		private bool ProcessTVControls()
		{
			// Same pattern as Cable with its own type value; the box 2 value becomes driver byte
			// 2.
			m_mainType = 4;
			m_localType = m_mainType;

			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum channels ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			m_mainDriverDListLookup = "GenTuner_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_mainDriverRam = "genCDRemote";
			m_localDriverRam = "genCDLocal";

			return true;
		}
		
		private bool ProcessTunerControls()
		{
			// Box 2 holds presets here, checked with the same 1 to 255 rule as a channel count.
			m_mainType = 2;
			m_localType = m_mainType;

			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum presets ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			m_mainDriverDListLookup = "GenTuner_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_mainDriverRam = "genCDRemote";
			m_localDriverRam = "genCDLocal";

			return true;
		}

		private bool ProcessVCRControls()
		{
			// Both visible boxes must pass the 1 to 255 check. The first failure returns before
			// the second box is read.
			m_mainType = 5;
			m_localType = m_mainType;

			m_mainDriverData[1] = 1;
			m_localDriverData[1] = m_mainDriverData[1];

			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum channels ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			if ( IsValidNonZeroByte( m_textWithLabel3.TextBox.Text ) )
			{
				m_mainDriverData[3] = Convert.ToByte(m_textWithLabel3.TextBox.Text );
				m_localDriverData[3] = m_mainDriverData[3];
			}
			else
			{
				MessageBox.Show( "Invalid maximum index ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel3.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			
			m_mainDriverDListLookup = "GenCD_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_mainDriverRam = "genCDRemote";
			m_localDriverRam = "genCDLocal";

			return true;
		}
		
		private bool ProcessDATControls()
		{
			// No input is read, so this method always returns true.
			m_mainType = 6;
			m_localType = m_mainType;

			m_mainDriverData[1] = 1;
			m_localDriverData[1] = m_mainDriverData[1];
			
			m_mainDriverDListLookup = "GenCD_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_mainDriverRam = "genCDRemote";
			m_localDriverRam = "genCDLocal";

			return true;
		}

		private bool ProcessTapeControls()
		{
			// Like ProcessDATControls, no input is read and the result is always true.
			m_mainType = 3;
			m_localType = m_mainType;

			m_mainDriverData[1] = 1;
			m_localDriverData[1] = m_mainDriverData[1];
			
			m_mainDriverDListLookup = "GenCD_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_mainDriverRam = "genCDRemote";
			m_localDriverRam = "genCDLocal";

			return true;
		}


		private bool ProcessMiniDiscControls()
		{
			// Shares type value 1 with ProcessCDControls but fixes the disc count at 1 instead of
			// reading it.
			m_mainType = 1;
			m_localType = m_mainType;

			m_mainDriverData[1] = 1;
			m_localDriverData[1] = m_mainDriverData[1];
			
			if ( IsValidNonZeroByte( m_textWithLabel2.TextBox.Text ) )
			{
				m_mainDriverData[2] = Convert.ToByte(m_textWithLabel2.TextBox.Text );
				m_localDriverData[2] = m_mainDriverData[2];
			}
			else
			{
				MessageBox.Show( "Invalid maximum tracks ( 1 - 255 )", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_textWithLabel2.TextBox.SelectAll();
				m_abortSave = true;
				return false;
			}

			m_mainDriverData[3] = 1;
			m_localDriverData[3] = m_mainDriverData[3];

			m_mainDriverDListLookup = "GenCD_set";
			m_localDriverDListLookup = m_mainDriverDListLookup;

			m_mainDriverAddr = "genericCD";
			m_localDriverAddr = m_mainDriverAddr;

			m_localDriverRam = "genCDLocal";
			m_mainDriverRam = "genCDRemote";

			return true;
		}
		
		// Add Checkbox details
		//
		private void AddModesToSourceDetails()
		{
			// ModesList and ModeCheckList are appended in step, so index i in one matches index i
			// in the other. Callers that rebuild the lists must clear both first, as SaveSource
			// does.
			if ( m_sourceDetails == null ) return;
			
			foreach( CheckBox box in m_dynamicControls )
			{
				// The pause option is kept in the driver data, not in the modes list.
				if( String.Compare( box.Text, "Pause to Un-pause", true ) == 0 )
				{
					continue;
				}

				// Blank placeholders are renamed on the box itself, so after the first run they
				// also read "Unused" in m_dynamicControls. LoadExistingSourceDetails skips that
				// name when restoring.
				if( box.Text.Length == 0 )
				{
					box.Text = "Unused";
					box.Checked = false;
				}
				
				m_sourceDetails.ModesList.Add( box.Text );
				
				if( box.Checked == true )
				{
					m_sourceDetails.ModeCheckList.Add( true );
				}
				else
				{
					m_sourceDetails.ModeCheckList.Add( false );
				}
			}
		}	

		private void UnRegisterProduct( string model )
		{
			// Checking first means a model that was never registered is skipped rather than passed
			// to Remove.
			if( TProducts.Instance.ProductExists(model) == true )
			{
				TProducts.Instance.Remove( model, TProductDetails.ItemTypes.Source );
			}
		}
		
		// Register Product
		//
		private void RegisterProduct()
		{
			// Products are keyed by model name, with a fixed image under the data store path.
			m_productDetails = new TProductDetails( m_3ppDef.SourceModel, 
													TProductDetails.ItemTypes.Source,
													TDataStore.Instance.FullPath + "Images\\NonPeldevioSource.bmp");

			try
			{
				// An existing entry is left alone, so saving in edit mode with an unchanged model
				// does not register it again.
				if( TProducts.Instance.ProductExists( m_productDetails.ProductName ) == false )
				{
					
					TProducts.Instance.Add( m_productDetails, m_sourceDetails );
					TProducts.Instance.State = TDocumentState.Modified;
					if ( !m_editMode )
						MessageBox.Show("Product successfully added to list of sources", "Product Register Info",  MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.Message, "Product Register Error");

				// Any failure while adding closes the whole form once the message has been shown.
				Close();
			}
		
		}


		// Create Source
		//
		private void CreateSource()
		{
			// The model is passed for two parameters. The main and local upload data come from the
			// fields the Process method has just filled.
			m_sourceDetails = new TSourceDetails( 	m_3ppDef.SourceType,
													m_3ppDef.SourceModel,
													m_3ppDef.SourceModel,
													false,
													true,
													true,
													m_localDriverData,
													m_localType,
													m_localProductInfo,
													m_localDriverDList,
													m_localDriverDListLookup,
													m_localDriverAddr,
													m_localDriverRam,
													m_mainDriverData,
													m_mainType,
													m_mainProductInfo,
													m_mainDriverDList,
													m_mainDriverDListLookup,
													m_mainDriverAddr,
													m_mainDriverRam,
													false,
													0,				// Country type
													m_3ppDef );

				m_sourceDetails.IsMostUsedDefault = true;
		}

		private void DisplaySourceDetails()
		{
			// The boxes are read-only displays, and nothing changes while there is no definition.
			if( m_3ppDef != null )
			{
				m_sourceTypeEditBox.Text = m_3ppDef.SourceType;
				m_sourceSubTypeEditBox.Text = m_3ppDef.SourceSubType;
				m_sourceModelEditBox.Text = m_3ppDef.SourceModel;
			}
		}

		/// <summary>
		/// Builds the layout for the stored type, then applies the stored states by name, so the
		/// order of ModesList does not have to match the layout.
		/// </summary>
		private void LoadExistingSourceDetails()
		{
			// Add in controls
			//
			AddControlsForSourceType();

			if ( m_abortAction == true )
			{
				m_abortAction = false;
				return;
			}

			// Set Modes				
			for( int iCount = 0; iCount < m_sourceDetails.ModesList.Count ; iCount++ )
			{
				// Freshly built placeholders have empty text, so a lookup of "Unused" would find
				// nothing and throw; those entries are skipped.
				if( String.Compare( (string)m_sourceDetails.ModesList[iCount], "Unused", true ) != 0 )
				{
					CheckBox tempBox = GetCheckBox( (string)m_sourceDetails.ModesList[iCount] );
					if( tempBox == null )
					{
						// Any other stored name without a matching box stops the load with an
						// exception.
						throw( new Exception( "Invalid mode detected for device " +  m_sourceDetails.SourceModel ) );
					}
					tempBox.Checked = (bool)m_sourceDetails.ModeCheckList[iCount];
				}
			}

			m_additionalDetailsButton.Enabled = true;
			
			// Display Upload Data, if supported by the control type
			//
			
			LoadDriverDataDetails();
			
			if( m_3ppDef != null )
			{
				DisplaySourceDetails();
			}
			
		}

		private void LoadDriverDataDetails()
		{
			// Pause to Un-pause
			//
			CheckBox tempBox = GetCheckBox( "Pause to Un-pause" );
			// Only the CD layout has this box. For other types the lookup returns null and byte 6
			// is not read.
			if(	tempBox != null )
			{
				tempBox.Checked = ((m_sourceDetails.UploadMainDriverData[6] &  16) == 16 );
			}

			// Bytes 1 to 3 go back into all three boxes, hidden ones included, so a later save
			// reads the stored values again rather than the layout defaults.
			m_textWithLabel1.TextBox.Text = Convert.ToString( m_sourceDetails.UploadMainDriverData[1] );
			m_textWithLabel2.TextBox.Text = Convert.ToString( m_sourceDetails.UploadMainDriverData[2] );
			m_textWithLabel3.TextBox.Text = Convert.ToString( m_sourceDetails.UploadMainDriverData[3] );
		}

		private CheckBox GetCheckBox( string checkBoxText )
		{
			// Returns the first box whose text matches, ignoring case, or null if none does. Every
			// item in the list must be a CheckBox, or the foreach cast throws.
			foreach( CheckBox box in m_dynamicControls )
			{
				if( String.Compare( box.Text, checkBoxText, true ) == 0 )
				{
					return( box );
				}
			}
			return null;
		}

		//
		// Initialise Data
		//
		private void InitialiseData()
		{
			// New arrays are made on each run, so values from an earlier attempt or another type
			// never carry over. Byte 0 of both driver arrays is preset to 32, and everything else
			// starts at zero.
			m_mainDriverData = new byte[8];
			m_mainDriverData[0] = 32;
			m_mainType = 0x00;
			m_mainProductInfo = new byte[2];
			m_mainDriverDList = new byte[4];
			m_mainDriverDListLookup = String.Empty;
			m_mainDriverAddr = String.Empty;
			m_mainDriverRam = String.Empty;

			m_localDriverData = new byte[8];
			m_localDriverData[0] = 32;
			m_localType = 0x00;	
			m_localProductInfo = new byte[2];
			m_localDriverDList = new byte[4];
			m_localDriverDListLookup = String.Empty;
			m_localDriverAddr = String.Empty;
			m_localDriverRam = String.Empty;
		}

		/// <summary>
		/// Convert.ToByte throws FormatException for non-numbers and OverflowException outside 0 to
		/// 255; both are caught and give false, as does 0. A null string converts to 0, so it is
		/// also false.
		/// </summary>
		private bool IsValidNonZeroByte(string numString)
		{
			try
			{
				if( Convert.ToByte(numString) > 0 ) return true;  
				return false;
			}
			catch( Exception )
			{
				return false;
			}
		}
		/// <summary>
		/// Same rule over the Int16 range, so valid input runs from 1 to 32767.
		/// </summary>
		private bool IsValidNonZeroWord(string numString)
		{
			try
			{
				if( Convert.ToInt16(numString) > 0 ) return true;  
				return false;
			}
			catch( Exception )
			{
				return false;
			}
		}

		private void SaveSource( bool quiet )
		{
			// There is nothing to save before a source exists.
			if( m_sourceDetails == null )
			{
				return;
			}
			
			// Reset here so that only this run's validation can cancel the save or the closing
			// form.
			m_abortSave = false;

			// Store current data
			//
			string[] tempModes = new string[m_sourceDetails.ModesList.Count];
			// The modes are copied out before the lists are cleared. ProcessDynamicControls
			// appends fresh entries, and a failed run must put the old ones back.
			for( int iCount = 0; iCount < m_sourceDetails.ModesList.Count; iCount++ )
			{
				tempModes[iCount] = (string)m_sourceDetails.ModesList[iCount];
			}

			bool[] tempModeCheck = new bool[m_sourceDetails.ModeCheckList.Count];
			for( int iCount = 0; iCount < m_sourceDetails.ModeCheckList.Count; iCount++ )
			{
				tempModeCheck[iCount] = (bool)m_sourceDetails.ModeCheckList[iCount];
			}

			m_sourceDetails.ModesList.Clear();
			m_sourceDetails.ModeCheckList.Clear();
		
			if( ProcessDynamicControls() )
			{
				try
				{
					if( m_abortSave == false )
					{
						if( m_sourceDetails != null )
						{
							// CreateSource does not rebuild an existing source, so the new driver
							// values reach it only through this copy before serializing.
							UpdateSourceData();

							TSourceFactory.Instance.SerializeSourceDetails( m_sourceDetails );

							if ( !quiet )
							{
								MessageBox.Show( "Source data saved!", "Source Save", MessageBoxButtons.OK, MessageBoxIcon.Information );
							}
							// Clearing the dirty flag also disables the Save button in edit mode.
							SetDataDirty( false );
						}
					}
				}
				catch( Exception ex )
				{
					// Errors while updating or serializing are shown. The lists keep their new
					// entries and the data stays dirty.
					MessageBox.Show( ex.Message, "Save Error", MessageBoxButtons.OK, MessageBoxIcon.Error ); 
				}
			}
			else
			{
				// Restore current data
				//
				m_sourceDetails.ModesList.AddRange( tempModes );
				// On failure the saved lists are restored in full, so a rejected value leaves the
				// stored modes unchanged.
				m_sourceDetails.ModeCheckList.AddRange( tempModeCheck );

				// return if abort is set
				//
				return;
			}
		}

		private void UpdateSourceData()
		{
			// Writes all fourteen upload fields, main and local alike, from the values
			// ProcessDynamicControls has just built.
			m_sourceDetails.UploadLocalDriverAddr = m_localDriverAddr;
			m_sourceDetails.UploadLocalDriverData = m_localDriverData;
			m_sourceDetails.UploadLocalDriverDList = m_localDriverDList;
			m_sourceDetails.UploadLocalDriverDListLookup = m_localDriverDListLookup;
			m_sourceDetails.UploadLocalDriverRam = m_localDriverRam;
			m_sourceDetails.UploadLocalProductInfo = m_localProductInfo;
			m_sourceDetails.UploadLocalType = m_localType;

			m_sourceDetails.UploadMainDriverAddr = m_mainDriverAddr;
			m_sourceDetails.UploadMainDriverData = m_mainDriverData;
			m_sourceDetails.UploadMainDriverDList = m_mainDriverDList;
			m_sourceDetails.UploadMainDriverDListLookup = m_mainDriverDListLookup;
			m_sourceDetails.UploadMainDriverRam = m_mainDriverRam;
			m_sourceDetails.UploadMainProductInfo = m_mainProductInfo;
			m_sourceDetails.UploadMainType = m_mainType;

		}

		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit dispose, before the base form
			// cleans up.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_sourceTypeLabel = new System.Windows.Forms.Label();
			this.m_sourceModelLabel = new System.Windows.Forms.Label();
			this.m_sourceTypeEditBox = new System.Windows.Forms.TextBox();
			this.m_sourceModelEditBox = new System.Windows.Forms.TextBox();
			this.m_loadButton = new System.Windows.Forms.Button();
			this.m_newButton = new System.Windows.Forms.Button();
			this.m_exitButton = new System.Windows.Forms.Button();
			this.m_addButton = new System.Windows.Forms.Button();
			this.m_additionalDetailsButton = new System.Windows.Forms.Button();
			this.m_textWithLabel3 = new Peldevio.ApplicationBlocks.FormsAndControls.TTextBoxWithLabel();
			this.m_textWithLabel2 = new Peldevio.ApplicationBlocks.FormsAndControls.TTextBoxWithLabel();
			this.m_textWithLabel1 = new Peldevio.ApplicationBlocks.FormsAndControls.TTextBoxWithLabel();
			this.m_divider = new System.Windows.Forms.GroupBox();
			this.m_editButton = new System.Windows.Forms.Button();
			this.m_dynamicControlsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_sourceSubTypeLabel = new System.Windows.Forms.Label();
			this.m_sourceSubTypeEditBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// m_sourceTypeLabel
			// 
			this.m_sourceTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_sourceTypeLabel.Location = new System.Drawing.Point(8, 56);
			this.m_sourceTypeLabel.Name = "m_sourceTypeLabel";
			this.m_sourceTypeLabel.Size = new System.Drawing.Size(112, 23);
			this.m_sourceTypeLabel.TabIndex = 0;
			this.m_sourceTypeLabel.Text = "Source Type :";
			this.m_sourceTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_sourceModelLabel
			// 
			this.m_sourceModelLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_sourceModelLabel.Location = new System.Drawing.Point(8, 112);
			this.m_sourceModelLabel.Name = "m_sourceModelLabel";
			this.m_sourceModelLabel.Size = new System.Drawing.Size(112, 23);
			this.m_sourceModelLabel.TabIndex = 1;
			this.m_sourceModelLabel.Text = "Source Model :";
			this.m_sourceModelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_sourceTypeEditBox
			// 
			this.m_sourceTypeEditBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_sourceTypeEditBox.Location = new System.Drawing.Point(136, 56);
			this.m_sourceTypeEditBox.Name = "m_sourceTypeEditBox";
			this.m_sourceTypeEditBox.ReadOnly = true;
			this.m_sourceTypeEditBox.Size = new System.Drawing.Size(216, 20);
			this.m_sourceTypeEditBox.TabIndex = 5;
			this.m_sourceTypeEditBox.TabStop = false;
			this.m_sourceTypeEditBox.Text = "";
			// 
			// m_sourceModelEditBox
			// 
			this.m_sourceModelEditBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_sourceModelEditBox.Location = new System.Drawing.Point(136, 112);
			this.m_sourceModelEditBox.Name = "m_sourceModelEditBox";
			this.m_sourceModelEditBox.ReadOnly = true;
			this.m_sourceModelEditBox.Size = new System.Drawing.Size(216, 20);
			this.m_sourceModelEditBox.TabIndex = 6;
			this.m_sourceModelEditBox.TabStop = false;
			this.m_sourceModelEditBox.Text = "";
			// 
			// m_loadButton
			// 
			this.m_loadButton.Location = new System.Drawing.Point(20, 16);
			this.m_loadButton.Name = "m_loadButton";
			this.m_loadButton.Size = new System.Drawing.Size(128, 23);
			this.m_loadButton.TabIndex = 1;
			this.m_loadButton.Text = "&Load Definition";
			this.m_loadButton.Click += new System.EventHandler(this.m_loadButton_Click);
			// 
			// m_newButton
			// 
			this.m_newButton.Location = new System.Drawing.Point(163, 16);
			this.m_newButton.Name = "m_newButton";
			this.m_newButton.Size = new System.Drawing.Size(129, 23);
			this.m_newButton.TabIndex = 2;
			this.m_newButton.Text = "&New Definition";
			this.m_newButton.Click += new System.EventHandler(this.m_newButton_Click);
			// 
			// m_exitButton
			// 
			this.m_exitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_exitButton.Location = new System.Drawing.Point(344, 152);
			this.m_exitButton.Name = "m_exitButton";
			this.m_exitButton.Size = new System.Drawing.Size(104, 23);
			this.m_exitButton.TabIndex = 4;
			this.m_exitButton.Text = "E&xit";
			// 
			// m_addButton
			// 
			this.m_addButton.Enabled = false;
			this.m_addButton.Location = new System.Drawing.Point(224, 152);
			this.m_addButton.Name = "m_addButton";
			this.m_addButton.Size = new System.Drawing.Size(104, 23);
			this.m_addButton.TabIndex = 3;
			this.m_addButton.Text = "&Add to Source List";
			this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
			// 
			// m_additionalDetailsButton
			// 
			this.m_additionalDetailsButton.Enabled = false;
			this.m_additionalDetailsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_additionalDetailsButton.Location = new System.Drawing.Point(8, 152);
			this.m_additionalDetailsButton.Name = "m_additionalDetailsButton";
			this.m_additionalDetailsButton.Size = new System.Drawing.Size(120, 23);
			this.m_additionalDetailsButton.TabIndex = 7;
			this.m_additionalDetailsButton.Text = "Additional Details On";
			this.m_additionalDetailsButton.Click += new System.EventHandler(this.m_additionalDetailsButton_Click);
			// 
			// m_textWithLabel3
			// 
			this.m_textWithLabel3.Location = new System.Drawing.Point(8, 264);
			this.m_textWithLabel3.Name = "m_textWithLabel3";
			this.m_textWithLabel3.Size = new System.Drawing.Size(352, 23);
			this.m_textWithLabel3.Spacing = 12;
			this.m_textWithLabel3.TabIndex = 10;
			// 
			// m_textWithLabel2
			// 
			this.m_textWithLabel2.Location = new System.Drawing.Point(8, 232);
			this.m_textWithLabel2.Name = "m_textWithLabel2";
			this.m_textWithLabel2.Size = new System.Drawing.Size(352, 23);
			this.m_textWithLabel2.Spacing = 12;
			this.m_textWithLabel2.TabIndex = 9;
			// 
			// m_textWithLabel1
			// 
			this.m_textWithLabel1.Location = new System.Drawing.Point(8, 200);
			this.m_textWithLabel1.Name = "m_textWithLabel1";
			this.m_textWithLabel1.Size = new System.Drawing.Size(352, 23);
			this.m_textWithLabel1.Spacing = 12;
			this.m_textWithLabel1.TabIndex = 8;
			// 
			// m_divider
			// 
			this.m_divider.Location = new System.Drawing.Point(8, 176);
			this.m_divider.Name = "m_divider";
			this.m_divider.Size = new System.Drawing.Size(440, 16);
			this.m_divider.TabIndex = 11;
			this.m_divider.TabStop = false;
			this.m_divider.Visible = false;
			// 
			// m_editButton
			// 
			this.m_editButton.Enabled = false;
			this.m_editButton.Location = new System.Drawing.Point(307, 16);
			this.m_editButton.Name = "m_editButton";
			this.m_editButton.Size = new System.Drawing.Size(129, 23);
			this.m_editButton.TabIndex = 12;
			this.m_editButton.Text = "&Edit Definition";
			this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
			// 
			// m_dynamicControlsGroupBox
			// 
			this.m_dynamicControlsGroupBox.Location = new System.Drawing.Point(8, 296);
			this.m_dynamicControlsGroupBox.Name = "m_dynamicControlsGroupBox";
			this.m_dynamicControlsGroupBox.Size = new System.Drawing.Size(440, 136);
			this.m_dynamicControlsGroupBox.TabIndex = 13;
			this.m_dynamicControlsGroupBox.TabStop = false;
			this.m_dynamicControlsGroupBox.Text = "Operation Modes";
			// 
			// m_sourceSubTypeLabel
			// 
			this.m_sourceSubTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_sourceSubTypeLabel.Location = new System.Drawing.Point(8, 82);
			this.m_sourceSubTypeLabel.Name = "m_sourceSubTypeLabel";
			this.m_sourceSubTypeLabel.Size = new System.Drawing.Size(112, 23);
			this.m_sourceSubTypeLabel.TabIndex = 14;
			this.m_sourceSubTypeLabel.Text = "Source Sub-type :";
			this.m_sourceSubTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_sourceSubTypeEditBox
			// 
			this.m_sourceSubTypeEditBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_sourceSubTypeEditBox.Location = new System.Drawing.Point(136, 85);
			this.m_sourceSubTypeEditBox.Name = "m_sourceSubTypeEditBox";
			this.m_sourceSubTypeEditBox.ReadOnly = true;
			this.m_sourceSubTypeEditBox.Size = new System.Drawing.Size(216, 20);
			this.m_sourceSubTypeEditBox.TabIndex = 15;
			this.m_sourceSubTypeEditBox.TabStop = false;
			this.m_sourceSubTypeEditBox.Text = "";
			// 
			// TCreateThirdPartySource
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_exitButton;
			this.ClientSize = new System.Drawing.Size(456, 437);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_sourceSubTypeEditBox,
																		  this.m_sourceSubTypeLabel,
																		  this.m_dynamicControlsGroupBox,
																		  this.m_editButton,
																		  this.m_divider,
																		  this.m_textWithLabel3,
																		  this.m_textWithLabel2,
																		  this.m_textWithLabel1,
																		  this.m_additionalDetailsButton,
																		  this.m_addButton,
																		  this.m_exitButton,
																		  this.m_newButton,
																		  this.m_loadButton,
																		  this.m_sourceModelEditBox,
																		  this.m_sourceTypeEditBox,
																		  this.m_sourceModelLabel,
																		  this.m_sourceTypeLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TCreateThirdPartySource";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create Third Party Source";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TCreateThirdPartySource_Closing);
			this.ResumeLayout(false);
		}
		#endregion Windows Form Designer generated code


		private void m_editButton_Click(object sender, System.EventArgs e)
		{
			// The wizard gets the current definition as the single argument of a public instance
			// constructor.
			IPeldevioAppExtension peldevioWizard = (IPeldevioAppExtension) Activator.CreateInstance( m_thirdPartyWizardType, BindingFlags.Public | BindingFlags.Instance, null, new object[] {m_3ppDef}, null, null);
				
			if( ((Form)peldevioWizard).ShowDialog() == DialogResult.OK )
			{

				// The copy is taken before the wizard's result replaces m_3ppDef, for the change
				// checks below.
				CreateDefinitionCopy();
				m_3ppDef = (TThirdPartyProductDefinition)( ((TPeldevioBaseWizardForm)peldevioWizard).ReturnObjects)[0];
				SetDataDirty( true );

				// In add mode before the source exists, refresh the display, and the controls
				// when the type changed.
				//
				if( m_sourceDetails == null && m_editMode == false )
				{
					DisplaySourceDetails();

					if( TypeChanged() == true )
					{
						// A type with no layout leaves both buttons disabled from ResetForm;
						// otherwise they are enabled again below.
						ProcessNewDetails();

						if ( m_abortAction == true )
						{
							m_abortAction = false;
						}
						else
						{
							m_editButton.Enabled = true;
							m_addButton.Enabled = true;
						}
					}
				}
				// Check if Source Details is initialised and if so, alter
				//
				else if( m_sourceDetails != null )
				{
						// With a source in place, only a change of model, type or sub-type
						// triggers re-registration. Other edits just refresh the display and leave
						// the data dirty.
						if( CriticalDefinitionChange() == true )
						{
							AlterDefinition();
							SetDataDirty( false );
						}
							DisplaySourceDetails();
				}						
			}
			((Form)peldevioWizard).Dispose();
		}

		private void TextWithLabelTextChanged( object sender, System.EventArgs e )
		{
			SetDataDirty( true );
		}
		
		private void CheckBoxClicked( object sender, System.EventArgs e )
		{
			// Only boxes added through AddCheckBox report here, because placeholders have no
			// handler.
			SetDataDirty( true );
		}

		private void TCreateThirdPartySource_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			
			// Add mode closes without asking. Edit mode asks only when there are unsaved changes.
			if ( m_editMode && m_isDirty )
			{
				if ( MessageBox.Show( this, "Do you want to save the source details?", "Save Source Details",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
				{
					// The save is quiet, with no confirmation box. A validation failure sets
					// m_abortSave and keeps the form open so the value can be corrected.
					SaveSource( true );
					if ( m_abortSave )
						e.Cancel = true;
				}
			}
		}

		private void SetMiscSourceType()
		{
			if ( m_3ppDef != null )
			{
				m_miscSourceType = m_3ppDef.SourceSubType ;
			}

			// A definition that names no sub-type, such as one written by hand, asks the user for
			// it; the choice is kept in the definition. Cancel leaves the sub-type unknown.
			if ( m_miscSourceType == null || m_miscSourceType.Length == 0 )
			{
				TMiscSourceTypeSelection selection = new TMiscSourceTypeSelection();
				if ( selection.ShowDialog( this ) == DialogResult.OK )
				{
					m_miscSourceType = selection.SourceType.ToString();
					m_3ppDef.SourceSubType = m_miscSourceType;
				}
			}
		}

		private void SetDataDirty(bool dirty)
		{
			// In edit mode the Add button acts as Save, so it is enabled only while there are
			// unsaved changes. Add mode just records the flag.
			m_isDirty = dirty;
			if ( m_editMode )
			{
				this.m_addButton.Enabled = m_isDirty;
			}
		}
	}
}
