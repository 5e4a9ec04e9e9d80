/*
 * Edits the source-specific settings of a product in the editor. The constructor looks up the
 * stored source details for the product and edits a clone of them, or a new TSourceDetails if none
 * match. It then fills the check boxes, the mode list, the source types and the countries, and
 * computes validity. Each UI handler writes its change straight into that working copy and sets
 * Modified. ApplyChanges writes the mode list back, replaces the product entry in TProducts, and
 * updates the controllers that used the source under its previous model name.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.Uploader;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Fields such as m_productDetails, m_sourceTypes, m_valid, m_existingProductName and
	/// m_showAdditionalProperties, and the Modified property, are not declared here and are
	/// inherited from TAdditionalInfoControl.
	/// </summary>
	public class TSourceAdditionalInfoControl : TAdditionalInfoControl
	{
		/// <summary>
		/// Working copy edited by every handler. When the factory finds a match, the constructor
		/// replaces it with its Clone(), so the handlers write into that clone.
		/// </summary>
		private TSourceDetails m_sourceDetails;
		/// <summary>
		/// Model name used in ApplyChanges to find the controllers holding this source. It is reset
		/// after each apply, so a second apply searches under the new name.
		/// </summary>
		private string m_originalSourceModel;

		private System.Windows.Forms.CheckBox m_mainRoomCheckBox;
		private System.Windows.Forms.CheckBox m_localRoomCheckBox;
		private System.Windows.Forms.CheckBox m_peldevioSourceCheckBox;
		private System.Windows.Forms.Label m_sourceTypeLabel;
		private System.Windows.Forms.RadioButton m_mostUsedButton;
		private System.Windows.Forms.ComboBox m_sourceTypeComboBox;

		private System.Windows.Forms.RadioButton m_lastUsedButton;
		private System.Windows.Forms.GroupBox m_defaultControlsGroupBox;
		private System.Windows.Forms.GroupBox m_controlsGroupBox;
		private Peldevio.ApplicationBlocks.FormsAndControls.TControlListBox m_controlsListBox;

		private System.Windows.Forms.Button m_addControlButton;
		private System.Windows.Forms.CheckBox m_embeddedCheckBox;
		private System.Windows.Forms.Label m_countryLabel;
		private System.Windows.Forms.ComboBox m_countryComboBox;
		private System.Windows.Forms.Button m_mainUploadSettingsButton;
		private System.Windows.Forms.Button m_localUploadSettingsButton;
	
		// Required designer variable.
		private System.ComponentModel.IContainer components = null;

		public TSourceAdditionalInfoControl( TProductDetails productDetails ) : base( productDetails )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Check whether product is new and set up data accordingly

			m_sourceDetails = null;
			
			m_originalSourceModel = "";

			// try to find details of a source that matches the peldevio product

			if ( m_productDetails != null && m_productDetails.ProductName != null )
			{
				// The lookup runs only when both the product and its name are non-null. Otherwise
				// m_sourceDetails stays null and a fresh TSourceDetails is used below.
				m_sourceDetails = TSourceFactory.Instance.GetSourceDetails( m_productDetails );
			}

			if ( m_sourceDetails != null )
			{
				// Records the model name of the stored source in the inherited
				// m_existingProductName.
				m_existingProductName = m_sourceDetails.SourceModel;
				m_sourceDetails = m_sourceDetails.Clone();
			}
			else
			{
				// With no matching source, a fresh TSourceDetails is edited and flagged as an
				// Peldevio source by default.
				m_sourceDetails = new TSourceDetails();

				m_sourceDetails.PeldevioSource = true;
			}

			// For a fresh TSourceDetails this is whatever model the new object holds.
			m_originalSourceModel = m_sourceDetails.SourceModel;

			// source has additional properties

			m_showAdditionalProperties = true;

			// The mode list and source types must be filled before CheckValidity, because it scans
			// the list box items and tests the source type selection.
			SetupModesList();

			SetupButtons();

			SetupSourceTypes();

			SetupCountries();

			CheckValidity();
		}

		/// <summary>
		/// Builds the controls only. m_sourceDetails stays null and none of the setup methods run.
		/// </summary>
		public TSourceAdditionalInfoControl()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
		}

		private void SetupButtons()
		{
			// set button states

			m_peldevioSourceCheckBox.Checked = m_sourceDetails.PeldevioSource;

			m_lastUsedButton.Checked = m_sourceDetails.IsLastUsedDefault;
			m_mostUsedButton.Checked = m_sourceDetails.IsMostUsedDefault;

			m_mainRoomCheckBox.Checked = m_sourceDetails.IsAllowedInMain;

			// Each upload settings button follows its room flag, the same rule the room check box
			// handlers apply.
			m_mainUploadSettingsButton.Enabled = m_sourceDetails.IsAllowedInMain;

			m_localRoomCheckBox.Checked = m_sourceDetails.IsAllowedInLocal;

			m_localUploadSettingsButton.Enabled = m_sourceDetails.IsAllowedInLocal;

			m_embeddedCheckBox.Checked = m_sourceDetails.IsEmbedded;
		}

		private void SetupCountries()
		{
			// These four enum values are the only items, so the cast in
			// m_countryComboBox_SelectedIndexChanged always unboxes a Countries value.
			m_countryComboBox.Items.Add( TSourceDetails.Countries.Auto );
			m_countryComboBox.Items.Add( TSourceDetails.Countries.Europe );
			m_countryComboBox.Items.Add( TSourceDetails.Countries.USA );
			m_countryComboBox.Items.Add( TSourceDetails.Countries.Japan );

			// select country

			m_countryComboBox.SelectedItem = m_sourceDetails.Country;
		}

		/// <summary>
		/// Rebuilds the type list and rechecks validity, since the current SourceType may no longer
		/// be offered, leaving SelectedIndex at -1.
		/// </summary>
		protected override void ChangeSourceTypes()
		{
			SetupSourceTypes();

			CheckValidity();
		}

		/// <summary>
		/// Reselects the current SourceType by string equality while re-adding the types. If no
		/// entry matches, nothing is selected and CheckValidity marks the control invalid.
		/// </summary>
		private void SetupSourceTypes()
		{
			Focus();

			m_sourceTypeComboBox.Items.Clear();

			if ( m_sourceTypes != null )
			{
				foreach ( string sourceType in m_sourceTypes )
				{
					m_sourceTypeComboBox.Items.Add( sourceType );

					if ( sourceType == m_sourceDetails.SourceType )
					{
						m_sourceTypeComboBox.SelectedItem = sourceType;
					}
				}
			}
		}

		/// <summary>
		/// Pairs ModesList and ModeCheckList by index. ModeCheckList needs at least as many entries
		/// as ModesList, each holding a bool for the cast.
		/// </summary>
		private void SetupModesList()
		{
			for ( int index = 0; index < m_sourceDetails.ModesList.Count; index++ )
			{
				TModeControl modeControl = new TModeControl( m_sourceDetails.ModesList[ index ], (bool)m_sourceDetails.ModeCheckList[ index ] );

				modeControl.ModeChanged += new EventHandler( ModeSettingsChanged );
				modeControl.ModeDeleted += new EventHandler( ModeDeleted );
				
				m_controlsListBox.Add( modeControl );
			}
		}

		private void ModeDeleted( object sender, EventArgs e )
		{
			// The sender is the mode control that raised the event, so exactly that row is
			// removed.
			TModeControl modeControl = (TModeControl)sender;

			m_controlsListBox.Remove( modeControl );

			Modified = true;
		}

		private void ModeSettingsChanged( object sender, EventArgs e )
		{
			Modified = true;
		}

		/// <summary>
		/// Leaves its result in m_valid. All three rules must pass. For example, modes named "A"
		/// and "" fail at the second entry and the loop stops there.
		/// </summary>
		protected override void CheckValidity()
		{
			// check if all mode names are valid

			m_valid = true;

			foreach ( TModeControl control in m_controlsListBox.Items )
			{
				if ( control.ModeName == "" )
				{
					m_valid = false;
					break;
				}
			}

			// At least one room must be allowed.
			if ( ( ! m_mainRoomCheckBox.Checked ) && ( ! m_localRoomCheckBox.Checked ) )
			{
				m_valid = false;
			}

			if ( m_sourceTypeComboBox.SelectedIndex == -1 )
			{
				m_valid = false;
			}
		}

		/// <summary>
		/// ApplyChanges overwrites SourceModel with the product name, so the null holds only until
		/// then.
		/// </summary>
		public override void MakeUnique()
		{
			// Make sure model name is blank so it is thought of as a new source

			m_sourceDetails.SourceModel = null;
		}

		/// <summary>
		/// The controllers are found under the old model name before the rename, otherwise the
		/// search would miss them. The mode lists are rebuilt from the list box in display order.
		/// sourceNameList keeps each mode's OriginalName at the same index as its new name, so a
		/// mode renamed from "Tape" to "Tape 1" gives ModesList[0] = "Tape 1" and sourceNameList[0]
		/// = "Tape".
		/// </summary>
		public override void ApplyChanges( TProductDetails productDetails, string originalProductName )
		{
			// remember all controllers containing the old source

			ArrayList controllersToChange = TControllerPortPair.FindControllersContainingSource( m_originalSourceModel );

			m_sourceDetails.ModesList.Clear();
			m_sourceDetails.ModeCheckList.Clear();

			ArrayList sourceNameList = new ArrayList();

			foreach ( TModeControl modeControl in m_controlsListBox.Items )
			{
				m_sourceDetails.ModesList.Add( modeControl.ModeName );
				m_sourceDetails.ModeCheckList.Add( modeControl.Selected );

				sourceNameList.Add( modeControl.OriginalName );
			}

			// remove old product

			if ( originalProductName != null )
			{
				// Removing the old entry first keeps a renamed product from leaving its previous
				// entry behind.
				TProducts.Instance.Remove( originalProductName, TProductDetails.ItemTypes.Source );
			}

			// name stays same as model for sources

			m_sourceDetails.SourceModel = m_productDetails.ProductName;
			// The model comes from m_productDetails, while the entry added below uses the
			// productDetails parameter.
			m_sourceDetails.SourceName = m_sourceDetails.SourceModel;

			// Later applies look up controllers under the name just saved.
			m_originalSourceModel = m_sourceDetails.SourceModel;

			TProducts.Instance.Add( productDetails, m_sourceDetails );

			// Cleared before the controllers are updated, which depend only on controllersToChange
			// and the saved details.
			Modified = false;

			// Remove source options from controllers that have unsuitable sources

			TControllerPortPair.DeleteSourcesNotSelectable( controllersToChange, m_sourceDetails.IsAllowedInMain, m_sourceDetails.IsAllowedInLocal );

			// Update changes to sources in all effected controllers

			TControllerPortPair.ApplySourceChangesToControllers( controllersToChange, m_sourceDetails, sourceNameList );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only for an explicit dispose, not from a
			// finalizer.
			if ( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.m_sourceTypeComboBox = new System.Windows.Forms.ComboBox();
			this.m_mostUsedButton = new System.Windows.Forms.RadioButton();
			this.m_lastUsedButton = new System.Windows.Forms.RadioButton();
			this.m_mainRoomCheckBox = new System.Windows.Forms.CheckBox();
			this.m_localRoomCheckBox = new System.Windows.Forms.CheckBox();
			this.m_peldevioSourceCheckBox = new System.Windows.Forms.CheckBox();
			this.m_sourceTypeLabel = new System.Windows.Forms.Label();
			this.m_defaultControlsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_controlsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_addControlButton = new System.Windows.Forms.Button();
			this.m_controlsListBox = new Peldevio.ApplicationBlocks.FormsAndControls.TControlListBox();
			this.m_embeddedCheckBox = new System.Windows.Forms.CheckBox();
			this.m_countryLabel = new System.Windows.Forms.Label();
			this.m_countryComboBox = new System.Windows.Forms.ComboBox();
			this.m_mainUploadSettingsButton = new System.Windows.Forms.Button();
			this.m_localUploadSettingsButton = new System.Windows.Forms.Button();
			this.m_defaultControlsGroupBox.SuspendLayout();
			this.m_controlsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_sourceTypeComboBox
			// 
			this.m_sourceTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_sourceTypeComboBox.Location = new System.Drawing.Point(88, 40);
			this.m_sourceTypeComboBox.Name = "m_sourceTypeComboBox";
			this.m_sourceTypeComboBox.Size = new System.Drawing.Size(248, 21);
			this.m_sourceTypeComboBox.TabIndex = 0;
			this.m_sourceTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.m_sourceTypeComboBox_SelectedIndexChanged);
			// 
			// m_mostUsedButton
			// 
			this.m_mostUsedButton.Location = new System.Drawing.Point(16, 16);
			this.m_mostUsedButton.Name = "m_mostUsedButton";
			this.m_mostUsedButton.TabIndex = 2;
			this.m_mostUsedButton.Text = "Most Used";
			this.m_mostUsedButton.CheckedChanged += new System.EventHandler(this.m_mostUsedButton_CheckedChanged);
			// 
			// m_lastUsedButton
			// 
			this.m_lastUsedButton.Location = new System.Drawing.Point(16, 40);
			this.m_lastUsedButton.Name = "m_lastUsedButton";
			this.m_lastUsedButton.TabIndex = 3;
			this.m_lastUsedButton.Text = "Last Used";
			this.m_lastUsedButton.CheckedChanged += new System.EventHandler(this.m_lastUsedButton_CheckedChanged);
			// 
			// m_mainRoomCheckBox
			// 
			this.m_mainRoomCheckBox.Location = new System.Drawing.Point(232, 72);
			this.m_mainRoomCheckBox.Name = "m_mainRoomCheckBox";
			this.m_mainRoomCheckBox.Size = new System.Drawing.Size(144, 24);
			this.m_mainRoomCheckBox.TabIndex = 4;
			this.m_mainRoomCheckBox.Text = "Is allowed in main room";
			this.m_mainRoomCheckBox.CheckedChanged += new System.EventHandler(this.m_mainRoomCheckBox_CheckedChanged);
			// 
			// m_localRoomCheckBox
			// 
			this.m_localRoomCheckBox.Location = new System.Drawing.Point(232, 96);
			this.m_localRoomCheckBox.Name = "m_localRoomCheckBox";
			this.m_localRoomCheckBox.Size = new System.Drawing.Size(144, 24);
			this.m_localRoomCheckBox.TabIndex = 5;
			this.m_localRoomCheckBox.Text = "Is allowed in secondary room";
			this.m_localRoomCheckBox.CheckedChanged += new System.EventHandler(this.m_localRoomCheckBox_CheckedChanged);
			// 
			// m_peldevioSourceCheckBox
			// 
			this.m_peldevioSourceCheckBox.Location = new System.Drawing.Point(16, 8);
			this.m_peldevioSourceCheckBox.Name = "m_peldevioSourceCheckBox";
			this.m_peldevioSourceCheckBox.TabIndex = 6;
			this.m_peldevioSourceCheckBox.Text = "Peldevio Source";
			this.m_peldevioSourceCheckBox.CheckedChanged += new System.EventHandler(this.m_peldevioSourceCheckBox_CheckedChanged);
			// 
			// m_sourceTypeLabel
			// 
			this.m_sourceTypeLabel.Location = new System.Drawing.Point(16, 40);
			this.m_sourceTypeLabel.Name = "m_sourceTypeLabel";
			this.m_sourceTypeLabel.Size = new System.Drawing.Size(72, 16);
			this.m_sourceTypeLabel.TabIndex = 7;
			this.m_sourceTypeLabel.Text = "Source Type";
			// 
			// m_defaultControlsGroupBox
			// 
			this.m_defaultControlsGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																									this.m_mostUsedButton,
																									this.m_lastUsedButton});
			this.m_defaultControlsGroupBox.Location = new System.Drawing.Point(232, 160);
			this.m_defaultControlsGroupBox.Name = "m_defaultControlsGroupBox";
			this.m_defaultControlsGroupBox.Size = new System.Drawing.Size(128, 72);
			this.m_defaultControlsGroupBox.TabIndex = 8;
			this.m_defaultControlsGroupBox.TabStop = false;
			this.m_defaultControlsGroupBox.Text = "Default Controls";
			// 
			// m_controlsGroupBox
			// 
			this.m_controlsGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.m_addControlButton,
																							 this.m_controlsListBox});
			this.m_controlsGroupBox.Location = new System.Drawing.Point(16, 64);
			this.m_controlsGroupBox.Name = "m_controlsGroupBox";
			this.m_controlsGroupBox.Size = new System.Drawing.Size(208, 168);
			this.m_controlsGroupBox.TabIndex = 9;
			this.m_controlsGroupBox.TabStop = false;
			this.m_controlsGroupBox.Text = "Controls";
			// 
			// m_addControlButton
			// 
			this.m_addControlButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_addControlButton.Location = new System.Drawing.Point(160, 144);
			this.m_addControlButton.Name = "m_addControlButton";
			this.m_addControlButton.Size = new System.Drawing.Size(40, 16);
			this.m_addControlButton.TabIndex = 2;
			this.m_addControlButton.Text = "Add";
			this.m_addControlButton.Click += new System.EventHandler(this.m_addControlButton_Click);
			// 
			// m_controlsListBox
			// 
			this.m_controlsListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.m_controlsListBox.ItemHeight = 24;
			this.m_controlsListBox.Location = new System.Drawing.Point(8, 16);
			this.m_controlsListBox.Name = "m_controlsListBox";
			this.m_controlsListBox.Size = new System.Drawing.Size(192, 124);
			this.m_controlsListBox.TabIndex = 1;
			// 
			// m_embeddedCheckBox
			// 
			this.m_embeddedCheckBox.Location = new System.Drawing.Point(200, 8);
			this.m_embeddedCheckBox.Name = "m_embeddedCheckBox";
			this.m_embeddedCheckBox.Size = new System.Drawing.Size(160, 24);
			this.m_embeddedCheckBox.TabIndex = 10;
			this.m_embeddedCheckBox.Text = "Is embedded in controller";
			this.m_embeddedCheckBox.CheckedChanged += new System.EventHandler(this.m_embeddedCheckBox_CheckedChanged);
			// 
			// m_countryLabel
			// 
			this.m_countryLabel.Location = new System.Drawing.Point(376, 16);
			this.m_countryLabel.Name = "m_countryLabel";
			this.m_countryLabel.Size = new System.Drawing.Size(100, 16);
			this.m_countryLabel.TabIndex = 11;
			this.m_countryLabel.Text = "Country";
			// 
			// m_countryComboBox
			// 
			this.m_countryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_countryComboBox.Location = new System.Drawing.Point(376, 32);
			this.m_countryComboBox.Name = "m_countryComboBox";
			this.m_countryComboBox.Size = new System.Drawing.Size(121, 21);
			this.m_countryComboBox.TabIndex = 13;
			this.m_countryComboBox.SelectedIndexChanged += new System.EventHandler(this.m_countryComboBox_SelectedIndexChanged);
			// 
			// m_mainUploadSettingsButton
			// 
			this.m_mainUploadSettingsButton.Location = new System.Drawing.Point(376, 128);
			this.m_mainUploadSettingsButton.Name = "m_mainUploadSettingsButton";
			this.m_mainUploadSettingsButton.Size = new System.Drawing.Size(136, 23);
			this.m_mainUploadSettingsButton.TabIndex = 16;
			this.m_mainUploadSettingsButton.Text = "Main Upload Settings ...";
			this.m_mainUploadSettingsButton.Click += new System.EventHandler(this.m_mainUploadSettingsButton_Click);
			// 
			// m_localUploadSettingsButton
			// 
			this.m_localUploadSettingsButton.Location = new System.Drawing.Point(376, 160);
			this.m_localUploadSettingsButton.Name = "m_localUploadSettingsButton";
			this.m_localUploadSettingsButton.Size = new System.Drawing.Size(136, 23);
			this.m_localUploadSettingsButton.TabIndex = 15;
			this.m_localUploadSettingsButton.Text = "Local Upload Settings ...";
			this.m_localUploadSettingsButton.Click += new System.EventHandler(this.m_localUploadSettingsButton_Click);
			// 
			// TSourceAdditionalInfoControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_mainUploadSettingsButton,
																		  this.m_localUploadSettingsButton,
																		  this.m_countryComboBox,
																		  this.m_countryLabel,
																		  this.m_embeddedCheckBox,
																		  this.m_controlsGroupBox,
																		  this.m_defaultControlsGroupBox,
																		  this.m_sourceTypeLabel,
																		  this.m_peldevioSourceCheckBox,
																		  this.m_localRoomCheckBox,
																		  this.m_mainRoomCheckBox,
																		  this.m_sourceTypeComboBox});
			this.Name = "TSourceAdditionalInfoControl";
			this.Size = new System.Drawing.Size(520, 240);
			this.m_defaultControlsGroupBox.ResumeLayout(false);
			this.m_controlsGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_peldevioSourceCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sourceDetails.PeldevioSource = m_peldevioSourceCheckBox.Checked;

			Modified = true;
		}

		private void m_mainRoomCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sourceDetails.IsAllowedInMain = m_mainRoomCheckBox.Checked;

			// Unticking the room also disables its upload settings; the stored upload values are
			// left unchanged.
			m_mainUploadSettingsButton.Enabled = m_sourceDetails.IsAllowedInMain;

			Modified = true;
		}

		private void m_localRoomCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sourceDetails.IsAllowedInLocal = m_localRoomCheckBox.Checked;

			m_localUploadSettingsButton.Enabled = m_sourceDetails.IsAllowedInLocal;

			Modified = true;
		}

		/// <summary>
		/// CheckedChanged fires both when the button becomes checked and when it is cleared.
		/// Choosing Most Used therefore runs both handlers, setting IsLastUsedDefault false and
		/// IsMostUsedDefault true.
		/// </summary>
		private void m_mostUsedButton_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sourceDetails.IsMostUsedDefault = m_mostUsedButton.Checked;

			Modified = true;
		}

		private void m_lastUsedButton_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sourceDetails.IsLastUsedDefault = m_lastUsedButton.Checked;

			Modified = true;
		}

		private void m_sourceTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The comparison keeps Modified unchanged when the same type is reselected, as
			// SetupSourceTypes does while rebuilding the list.
			if ( m_sourceDetails.SourceType != m_sourceTypeComboBox.SelectedItem.ToString() )
			{
				m_sourceDetails.SourceType = m_sourceTypeComboBox.SelectedItem.ToString();
				Modified = true;
			}
		}

		private void m_addControlButton_Click(object sender, System.EventArgs e)
		{
			// A new mode starts with an empty name, so CheckValidity fails until it is named. Its
			// handlers are wired as in SetupModesList.
			TModeControl modeControl = new TModeControl( "", false );

			modeControl.ModeChanged += new EventHandler( ModeSettingsChanged );
			modeControl.ModeDeleted += new EventHandler( ModeDeleted );

			m_controlsListBox.Add( modeControl );

			// Selecting the new row before BeginEdit places the edit on the row just added.
			m_controlsListBox.SelectedItem = modeControl;

			modeControl.BeginEdit();
		}

		private void m_embeddedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_sourceDetails.IsEmbedded = m_embeddedCheckBox.Checked;
			Modified = true;
		}

		private void m_countryComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedItem holds one of the boxed Countries values added in SetupCountries.
			m_sourceDetails.Country = (TSourceDetails.Countries)m_countryComboBox.SelectedItem;
			Modified = true;
		}

		/// <summary>
		/// Copies the main upload fields into an UploadSourceData for the dialog. They are written
		/// back, and Modified set, only when the dialog returns OK, so Cancel leaves
		/// m_sourceDetails unchanged.
		/// </summary>
		private void m_mainUploadSettingsButton_Click(object sender, System.EventArgs e)
		{
			TUploadSourceDataForm.UploadSourceData uploadSourceData = new TUploadSourceDataForm.UploadSourceData();

			uploadSourceData.Text = "Main Upload Settings";

			uploadSourceData.DriverRam = m_sourceDetails.UploadMainDriverRam;
			uploadSourceData.DriverAddr = m_sourceDetails.UploadMainDriverAddr;
			uploadSourceData.DriverData = m_sourceDetails.UploadMainDriverData;

			uploadSourceData.DriverDlist = m_sourceDetails.UploadMainDriverDList;
			uploadSourceData.DriverDListLookup = m_sourceDetails.UploadMainDriverDListLookup;

			uploadSourceData.ProductInfo = m_sourceDetails.UploadMainProductInfo;

			uploadSourceData.TypeSetting = m_sourceDetails.UploadMainType;

			TUploadSourceDataForm uploadSourceDataForm = new TUploadSourceDataForm( uploadSourceData );

			if ( uploadSourceDataForm.ShowDialog( this ) == DialogResult.OK )
			{
				m_sourceDetails.UploadMainDriverRam = uploadSourceData.DriverRam;
				m_sourceDetails.UploadMainDriverAddr = uploadSourceData.DriverAddr;
				m_sourceDetails.UploadMainDriverData = uploadSourceData.DriverData;
			
				m_sourceDetails.UploadMainDriverDList = uploadSourceData.DriverDlist;
				m_sourceDetails.UploadMainDriverDListLookup = uploadSourceData.DriverDListLookup;

				m_sourceDetails.UploadMainProductInfo = uploadSourceData.ProductInfo;
				m_sourceDetails.UploadMainType = uploadSourceData.TypeSetting;

				Modified = true;
			}
		}

		/// <summary>
		/// Same flow as the main upload settings, using the UploadLocal fields.
		/// </summary>
		private void m_localUploadSettingsButton_Click(object sender, System.EventArgs e)
		{
			TUploadSourceDataForm.UploadSourceData uploadSourceData = new TUploadSourceDataForm.UploadSourceData();

			uploadSourceData.Text = "Local Upload Settings";

			uploadSourceData.DriverRam = m_sourceDetails.UploadLocalDriverRam;
			uploadSourceData.DriverAddr = m_sourceDetails.UploadLocalDriverAddr;
			uploadSourceData.DriverData = m_sourceDetails.UploadLocalDriverData;

			uploadSourceData.DriverDlist = m_sourceDetails.UploadLocalDriverDList;
			uploadSourceData.DriverDListLookup = m_sourceDetails.UploadLocalDriverDListLookup;

			uploadSourceData.ProductInfo = m_sourceDetails.UploadLocalProductInfo;

			uploadSourceData.TypeSetting = m_sourceDetails.UploadLocalType;

			TUploadSourceDataForm uploadSourceDataForm = new TUploadSourceDataForm( uploadSourceData );

			if ( uploadSourceDataForm.ShowDialog( this ) == DialogResult.OK )
			{
				m_sourceDetails.UploadLocalDriverRam = uploadSourceData.DriverRam;
				m_sourceDetails.UploadLocalDriverAddr = uploadSourceData.DriverAddr;
				m_sourceDetails.UploadLocalDriverData = uploadSourceData.DriverData;
			
				m_sourceDetails.UploadLocalDriverDList = uploadSourceData.DriverDlist;
				m_sourceDetails.UploadLocalDriverDListLookup = uploadSourceData.DriverDListLookup;

				m_sourceDetails.UploadLocalProductInfo = uploadSourceData.ProductInfo;
				m_sourceDetails.UploadLocalType = uploadSourceData.TypeSetting;

				Modified = true;
			}
		}
	}
}
