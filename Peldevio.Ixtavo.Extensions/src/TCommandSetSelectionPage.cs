/*
 * Runs a wizard page where the user picks a manufacturer and then one of its command-sets for the
 * current product type, with manufacturers read from an XML file under the wizard codebase path.
 * Initialise loads that document, fills the manufacturer combo and subscribes to the parent form's
 * DataChanged event. Choosing a manufacturer fills the command-set list, Set stores the
 * highlighted set as both the selection and the completion object, and Test runs a modal test
 * dialog whose outcome ProcessData checks when Next is pressed. In edit mode the set passed to the
 * constructor is found again among each manufacturer's command-sets and preselected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Peldevio;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.ApplicationBlocks.InformationExchange;

namespace Peldevio.Ixtavo.Extensions
{
	public sealed class TCommandSetSelectionPage : TPeldevioWizardPageBase
	{
		#region Private member variable Declarations
		private System.Windows.Forms.Label m_manufLabel;
		private System.Windows.Forms.Label m_cmdSetLabel;
		private System.Windows.Forms.ListBox m_cmdSetList;
		private System.Windows.Forms.GroupBox m_statusGroup;
		private System.Windows.Forms.Button m_setButton;
		private System.Windows.Forms.ComboBox m_manufCombo;
		private System.Windows.Forms.Label m_statusLabel;
		private System.Windows.Forms.Button m_testButton;
		private TManufacturerDocument m_manufacturers = null;
		private string m_productType = null;
		private string m_manufPath = null;
		private TManufacturer m_selectedManufacturer = null;
		private TCommandSet m_selectedCommandSet = null;
		/// <summary>
		/// Index of the manufacturer last handled by the combo handler; Initialise resets it to -1
		/// so the first real selection always fills the command-set list.
		/// </summary>
		private int m_currentComboIndex = 0;
		private int m_commPort = 0;
		private string[] m_deviceIds;
		private bool m_editMode = false;
		/// <summary>
		/// Reset by Initialise and overwritten by each run of the test dialog.
		/// </summary>
		private bool m_successfulTest = false;
		#endregion
		#region Constructors
		public TCommandSetSelectionPage(IPeldevioWizardForm parentForm, string productType, int commPort, string[] deviceIds) : base(parentForm)
		{
			m_productType = productType;
			m_commPort = commPort;
			m_deviceIds = deviceIds;
			m_editMode = false;
			PreInitialise(null);
		}

		/// <summary>
		/// The given set becomes both selection and completion object, so DisplayManufacturers and
		/// DisplayCommandSets can match it and preselect its manufacturer and number.
		/// </summary>
		public TCommandSetSelectionPage(IPeldevioWizardForm parentForm, string productType, int commPort, string[] deviceIds, TCommandSet cmdSet) : base(parentForm)
		{
			m_productType = productType;
			m_commPort = commPort;
			m_deviceIds = deviceIds;
			m_selectedCommandSet = cmdSet;
			m_completionObject = m_selectedCommandSet;
			m_editMode = true;
			PreInitialise(cmdSet);
		}
		#endregion

		private void PreInitialise(TCommandSet cmdSet)
		{
			InitializeComponent();
			m_manufPath = (string)TPeldevioInfoRegistry.Instance.GetItem("wizardcodebase") + "\\Manufacturers.xml";
			m_pageLocked = true;
			if (m_selectedCommandSet != null)
			{
				m_statusLabel.Text = "Command-set " + Convert.ToString(m_selectedCommandSet.Number) + " selected";
			}
			m_pageName = "Command-set selection";
			m_purpose = "Select one command-set for a manufacturer";
			m_processOnNext = true;
			m_allowContinueOnMissingData = false;
			// Must follow InitializeComponent because both methods read controls; with an empty
			// list here the Set button always starts disabled.
			ProcessTestButton();
			ProcessSetButton();
		}

		private void ProcessTestButton()
		{
			m_testButton.Enabled = false;
			if (m_selectedCommandSet != null && m_deviceIds.Length > 0)
			{
				m_testButton.Enabled = true;
			}
		}

		public override void SetInitialFocus()
		{
			m_manufCombo.Focus();
		}

		public override void Initialise()
		{
			try
			{
				m_currentComboIndex = -1;
				m_successfulTest = false;
				// Loads only while the cached document is null, so a later Initialise reuses the
				// same manufacturers.
				LoadManufacturers();
				m_manufCombo.Items.Clear();
				m_cmdSetList.Items.Clear();
				if (m_manufacturers == null)
				{
					throw new Exception("No manufacturers retrieved");
				}
				DisplayManufacturers();
				ShowSelectedStatus();
			}
			catch(Exception e)
			{
				((TPeldevioBaseWizardForm)m_parentWizard).FatalPageError(e, PageName);
			}
			((TPeldevioBaseWizardForm)m_parentWizard).DataChanged += new TPeldevioBaseWizardForm.DataChangedHandler(DataChanged);
			// Set even when loading failed and FatalPageError was reported.
			m_initialised = true;
		}

		private void DataChanged(object sender, TDataEventArgs e)
		{
			// The payload is an object array whose first element is the new product type.
			if (e.ObjectName.CompareTo("ProductType") == 0)
			{
				// The first notification only records the type, without clearing any selection.
				if (m_productType == null)
				{
					m_productType = (string)((object[])e.ObjectData)[0];
					return;
				}
				// Compared case-insensitively; any real change discards manufacturer, set and
				// completion object and rebuilds the page.
				if (String.Compare((string)((object[])e.ObjectData)[0], m_productType, true) != 0)
				{
					MessageBox.Show((Form)m_parentWizard, "The product type has changed, therefore the list of command sets has changed", "Data Change Effect", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					m_productType = (string)((object[])e.ObjectData)[0];
					m_completionObject = null;
					m_selectedManufacturer = null;
					m_selectedCommandSet = null;
					m_statusLabel.Text = String.Empty;
					((TPeldevioBaseWizardForm)m_parentWizard).DataChanged -= new TPeldevioBaseWizardForm.DataChangedHandler(DataChanged);
					// Initialise subscribes again, so removing the handler first keeps a single
					// subscription.
					Initialise();
				}
			}
		}

		public override string GetHelpString()
		{
			return "No help available yet";
		}


		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.m_manufLabel = new System.Windows.Forms.Label();
			this.m_cmdSetLabel = new System.Windows.Forms.Label();
			this.m_cmdSetList = new System.Windows.Forms.ListBox();
			this.m_statusGroup = new System.Windows.Forms.GroupBox();
			this.m_statusLabel = new System.Windows.Forms.Label();
			this.m_setButton = new System.Windows.Forms.Button();
			this.m_manufCombo = new System.Windows.Forms.ComboBox();
			this.m_testButton = new System.Windows.Forms.Button();
			this.m_statusGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_manufLabel
			// 
			this.m_manufLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_manufLabel.Location = new System.Drawing.Point(8, 8);
			this.m_manufLabel.Name = "m_manufLabel";
			this.m_manufLabel.TabIndex = 0;
			this.m_manufLabel.Text = "Manufacturers :";
			this.m_manufLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_cmdSetLabel
			// 
			this.m_cmdSetLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_cmdSetLabel.Location = new System.Drawing.Point(216, 8);
			this.m_cmdSetLabel.Name = "m_cmdSetLabel";
			this.m_cmdSetLabel.TabIndex = 1;
			this.m_cmdSetLabel.Text = "Command-sets :";
			this.m_cmdSetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_cmdSetList
			// 
			this.m_cmdSetList.Location = new System.Drawing.Point(224, 40);
			this.m_cmdSetList.Name = "m_cmdSetList";
			this.m_cmdSetList.Size = new System.Drawing.Size(152, 95);
			this.m_cmdSetList.TabIndex = 2;
			this.m_cmdSetList.SelectedIndexChanged += new System.EventHandler(this.m_cmdSetList_SelectedIndexChanged);
			// 
			// m_statusGroup
			// 
			this.m_statusGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                        this.m_statusLabel});
			this.m_statusGroup.Location = new System.Drawing.Point(16, 152);
			this.m_statusGroup.Name = "m_statusGroup";
			this.m_statusGroup.Size = new System.Drawing.Size(160, 72);
			this.m_statusGroup.TabIndex = 4;
			this.m_statusGroup.TabStop = false;
			this.m_statusGroup.Text = "Status";
			// 
			// m_statusLabel
			// 
			this.m_statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_statusLabel.Location = new System.Drawing.Point(8, 24);
			this.m_statusLabel.Name = "m_statusLabel";
			this.m_statusLabel.Size = new System.Drawing.Size(144, 40);
			this.m_statusLabel.TabIndex = 5;
			this.m_statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_setButton
			// 
			this.m_setButton.Location = new System.Drawing.Point(224, 176);
			this.m_setButton.Name = "m_setButton";
			this.m_setButton.TabIndex = 4;
			this.m_setButton.Text = "&Set";
			this.m_setButton.Click += new System.EventHandler(this.m_setButton_Click);
			// 
			// m_manufCombo
			// 
			this.m_manufCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_manufCombo.Location = new System.Drawing.Point(16, 40);
			this.m_manufCombo.Name = "m_manufCombo";
			this.m_manufCombo.Size = new System.Drawing.Size(168, 21);
			this.m_manufCombo.TabIndex = 1;
			this.m_manufCombo.SelectedIndexChanged += new System.EventHandler(this.m_manufCombo_SelectedIndexChanged);
			// 
			// m_testButton
			// 
			this.m_testButton.Location = new System.Drawing.Point(304, 176);
			this.m_testButton.Name = "m_testButton";
			this.m_testButton.TabIndex = 7;
			this.m_testButton.Text = "&Test ...";
			this.m_testButton.Click += new System.EventHandler(this.m_testButton_Click);
			// 
			// TCommandSetSelectionPage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_testButton,
                                                                          this.m_manufCombo,
                                                                          this.m_setButton,
                                                                          this.m_statusGroup,
                                                                          this.m_cmdSetList,
                                                                          this.m_cmdSetLabel,
                                                                          this.m_manufLabel});
			this.Name = "TCommandSetSelectionPage";
			this.Size = new System.Drawing.Size(432, 232);
			this.m_statusGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public override bool ProcessData()
		{
			// Returning false keeps the wizard on this page.
			if (m_selectedCommandSet == null)
			{
				MessageBox.Show(this, "A command-set needs to be selected", "Command-set Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			// An untested or failed set is accepted only if the user answers Yes.
			if (!m_successfulTest)
			{
				if (MessageBox.Show(this, "The command-set was not tested or failed testing" + Environment.NewLine + "Continue anyway?", "Command-set Information", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					return true;
				}
				return false;
			}
			return true;
		}

		private void LoadManufacturers()
		{
			if (m_manufacturers == null)
			{
				m_manufacturers = (TManufacturerDocument)TDocumentBaseXmlManager.Load(m_manufPath, typeof(TManufacturerDocument));
			}
		}

		private void m_manufCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignores events that leave the index unchanged; Set stays disabled until a
			// command-set is highlighted again.
			if (m_manufCombo.SelectedIndex != m_currentComboIndex)
			{
				m_setButton.Enabled = false;
				m_selectedManufacturer = GetManufacturer((string)m_manufCombo.SelectedItem);
				m_currentComboIndex = m_manufCombo.SelectedIndex;
				DisplayCommandSets();
			}
		}

		private TManufacturer GetManufacturer(string manName)
		{
			// Returns the first manufacturer whose product type and name match exactly, or null if
			// none does.
			foreach (TCommandSetsByProductType csbp in m_manufacturers.CommandSetsByProduct)
			{
				if (csbp.ProductType == m_productType)
				{
					foreach (TManufacturer man in csbp.Manufacturers)
					{
						if (man.Name == manName)
						{
							return man;
						}
					}
				}
			}
			return null;
		}

		private void DisplayManufacturers()
		{
			string manName = String.Empty;
			bool gotName = false;
			foreach (TCommandSetsByProductType csbp in m_manufacturers.CommandSetsByProduct)
			{
				if (csbp.ProductType.CompareTo(m_productType) == 0)
				{
					foreach (TManufacturer man in csbp.Manufacturers)
					{
						// Only the first manufacturer holding the completion object is remembered
						// for preselection.
						if (!gotName && m_editMode && man.CommandSets.Contains(m_completionObject))
						{
							manName = man.Name;
							gotName = true;
						}
						m_manufCombo.Items.Add(man.Name);
					}
				}
			}
			m_manufCombo.Sorted = true;
			if (gotName)
			{
				// Selecting by name works whatever order sorting produced, and raises the combo's
				// SelectedIndexChanged, which fills the command-set list.
				m_manufCombo.SelectedItem = manName;
			}
		}

		private void DisplayCommandSets()
		{
			if (m_selectedManufacturer == null)
			{
				return;
			}
			m_cmdSetList.BeginUpdate();
			m_cmdSetList.Items.Clear();
			string commNumber = String.Empty;
			// Items are added in CommandSets order, so a list index maps straight back to the same
			// command-set in m_setButton_Click.
			foreach (TCommandSet cs in m_selectedManufacturer.CommandSets)
			{
				if (m_editMode && cs.Equals(m_completionObject))
				{
					commNumber = cs.Number.ToString();
				}
				m_cmdSetList.Items.Add(cs.Number.ToString());
			}
			if (commNumber != string.Empty)
			{
				m_cmdSetList.SelectedItem = commNumber;
			}
			m_cmdSetList.EndUpdate();
		}

		private void m_cmdSetList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ProcessSetButton();
		}

		private void m_setButton_Click(object sender, System.EventArgs e)
		{
			if (m_cmdSetList.SelectedIndex >= 0)
			{
				// Relies on list index matching the position in CommandSets.
				m_selectedCommandSet = (TCommandSet)m_selectedManufacturer.CommandSets[m_cmdSetList.SelectedIndex];
				m_completionObject = m_selectedCommandSet;
			}
			ShowSelectedStatus();
			ProcessTestButton();
			ProcessSetButton();
		}

		private void ProcessSetButton()
		{
			m_setButton.Enabled = false;
			if (m_cmdSetList.SelectedIndex >= 0)
			{
				// Set is enabled only when the highlighted number differs from the current
				// selection; with "3" selected, highlighting "3" leaves it disabled, highlighting
				// "5" enables it.
				if (m_selectedCommandSet == null || String.Compare((string)m_cmdSetList.SelectedItem, m_selectedCommandSet.Number, true) != 0)
				{
					m_setButton.Enabled = true;
				}
			}
		}

		private void ShowSelectedStatus()
		{
			if (m_selectedCommandSet != null)
			{
				m_statusLabel.Text = "Command-set " + Convert.ToString(m_selectedCommandSet.Number) + " selected";
			}
		}

		private void m_testButton_Click(object sender, System.EventArgs e)
		{
			// The dialog is modal, and each run replaces m_successfulTest, so a failed retest
			// clears an earlier success.
			TRc5TestForm testForm = new TRc5TestForm(null, m_selectedCommandSet, null, null, m_commPort, m_deviceIds);
			testForm.ShowDialog();
			m_successfulTest = testForm.TestSuccessful;
		}

		private void OutputClicked(object sender, System.EventArgs e)
		{
			ProcessTestButton();
		}

		private void TestCommandSent(object sender, System.EventArgs e)
		{
			m_statusLabel.Text = "Test command sent";
		}
	}
}
