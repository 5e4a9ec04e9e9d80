/*
 * Exercises the dialogs for third-party sources: the product wizard, learning and testing IR codes
 * through a serial translator, and editing existing definitions. The constructor points the main
 * window's shared upload options at the translator's port, and Dispose puts the old port back. A
 * test answers message boxes with Answering and opens the create-source window; InWizard opens the
 * wizard from there. WaitFor pumps messages until the wizard or the translator's thread has caught
 * up. The sio7232 library's sio_sim_ir feeds in a received code, and sio_sim_emitted reads back
 * what was sent.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.Extensions;
using Peldevio.Ixtavo.GUI;
using Peldevio.Ixtavo.UploadInterfaces;
using Xunit;

namespace Ixtavo.Tests
{
	/// <summary>
	/// Non-Peldevio sources from the main window's Tools menu: the product wizard, learning and
	/// testing IR codes with IR translator 7 of the sio7232 stand-in on COM 21, and the misc type.
	/// </summary>
	public class ThirdPartyTests : IDisposable
	{
		/// <summary>
		/// The port number shared by the upload options and every sio_sim_ call; translator id 7 is
		/// used with it throughout.
		/// </summary>
		private const int PORT = 21;

		[DllImport("sio7232.dll")]
		private static extern int sio_sim_ir(int port, string id, string code);

		[DllImport("sio7232.dll")]
		private static extern int sio_sim_emitted(int port, string id, StringBuilder buffer, int length);

		private delegate bool Condition();

		private string m_Folder;
		private TUploadOptions m_Options;
		/// <summary>
		/// Holds the ComPort found in the shared options, so Dispose can restore it for tests in
		/// other classes.
		/// </summary>
		private int m_OldPort;

		public ThirdPartyTests()
		{
			m_Folder = TestData.Folder;
			// The port's environment variable is set before any dialog opens the port, so the
			// library finds the translator there.
			Environment.SetEnvironmentVariable("SIO7232_PORT21", "IRT:7");
			// Another test's second main window may have taken over the "commport" item.
			TPeldevioInfoRegistry.Instance.RegisterItems(TMainForm.Instance);
			m_Options = ((TGeneralOptions)TMainForm.Instance.MainOptions).UploadOptions;
			m_OldPort = m_Options.ComPort;
			// The options belong to the shared main window, so this change reaches every dialog
			// the tests open.
			m_Options.ComPort = PORT;
			// The translator answers on its own thread; a window touched from there must fail.
			Control.CheckForIllegalCrossThreadCalls = true;
		}

		public void Dispose()
		{
			m_Options.ComPort = m_OldPort;
			Control.CheckForIllegalCrossThreadCalls = false;
		}

		/// <summary>Lets the windows take the translator's answers until the condition holds.</summary>
		private static void WaitFor(Condition condition)
		{
			// At most 1000 rounds of 10 ms, about ten seconds. It then returns even if the
			// condition never held, leaving the caller's next assertion to fail.
			for (int i = 0; i < 1000 && !condition(); i++)
			{
				// DoEvents runs queued messages on this thread, including the calls the
				// translator's thread posts to the windows.
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>Runs the command, answering each message box with the button, or OK.</summary>
		private static void Answering(string answer, TestUi.Command command)
		{
			TestUi.WhenShown(TestUi.MessageBoxType, delegate(Form form)
			{
				foreach (Control button in form.Controls)
				{
					// The first button in control order whose text is the answer or OK is clicked.
					// The break stops after one click, so a box that has just closed is not
					// clicked again.
					if (button.Text == answer || button.Text == "OK")
					{
						((Button)button).PerformClick();
						break;
					}
				}
			}, command);
		}

		/// <summary>
		/// Tools > New non-Peldevio source > New Definition: hands the wizard over once its poll
		/// has ended, then adds what it returned to the source list.
		/// </summary>
		private static void InWizard(TestUi.DialogHandler handler)
		{
			TestUi.WhenShown(typeof(TCreateThirdPartySource), delegate(Form create)
			{
				// The wizard watcher is registered inside the create-window handler, so both
				// timers tick while m_newButton_Click blocks on the wizard.
				TestUi.WhenShown(typeof(TThirdPartyProductWizard), delegate(Form wizard)
				{
					WaitFor(delegate { return Page(wizard) != null; });
					handler(wizard);
				}, delegate { TestUi.Click(create, "m_newButton_Click"); });
				// Add is pressed only when the create window enabled it, so a wizard closed
				// part-way just ends with the window closed.
				if (((Button)TestUi.Field(create, "m_addButton")).Enabled)
					TestUi.Click(create, "m_addButton_Click");
				create.Close();
			}, delegate { TestUi.Click(TMainForm.Instance, "mnuNewThirdPartySource_Click"); });
		}

		private static Control Page(Form wizard)
		{
			return (Control)TestUi.Field(wizard, "m_displayedPage");
		}

		/// <summary>The first two pages: a DVD model, then Generic's command-set 1.</summary>
		private static Control ChooseModelAndCommandSet(Form wizard, string model)
		{
			((ComboBox)TestUi.Field(Page(wizard), "m_productTypeCombo")).SelectedItem = "DVD";
			((TextBox)TestUi.Field(Page(wizard), "m_productModelTextBox")).Text = model;
			// Next changes m_displayedPage, so the page is fetched again after the click before
			// its fields are set.
			TestUi.Click(wizard, "m_nextButton_Click");
			Control page = Page(wizard);
			((ComboBox)TestUi.Field(page, "m_manufCombo")).SelectedItem = "Generic";
			((ListBox)TestUi.Field(page, "m_cmdSetList")).SelectedIndex = 0;
			TestUi.Click(page, "m_setButton_Click");
			return page;
		}

		/// <summary>The numbering page with its only scheme in use.</summary>
		private static Control UseNumberingScheme(Form wizard)
		{
			// Next from the command-set page; the new page is fetched after the click for the same
			// reason as above.
			TestUi.Click(wizard, "m_nextButton_Click");
			Control page = Page(wizard);
			((ComboBox)TestUi.Field(page, "m_numberSchemeCombo")).SelectedIndex = 0;
			((CheckBox)TestUi.Field(page, "m_setCheckBox")).Checked = true;
			return page;
		}

		/// <summary>All the wizard's pages, to its end: a DVD of the model with command-set 1.</summary>
		private static void DefineDvd(Form wizard, string model)
		{
			ChooseModelAndCommandSet(wizard, model);
			UseNumberingScheme(wizard);
			// Two more Next clicks pass the remaining pages to the wizard's end.
			TestUi.Click(wizard, "m_nextButton_Click");
			TestUi.Click(wizard, "m_nextButton_Click");
		}

		private static string Emitted()
		{
			StringBuilder emitted = new StringBuilder(128);
			// The buffer's capacity, 128, is passed as the most the library may write.
			sio_sim_emitted(PORT, "7", emitted, emitted.Capacity);
			return emitted.ToString();
		}

		[Fact]
		public void ASourceDefinedThroughTheWizardIsSavedAndStandsInTheSourceList()
		{
			Answering("Yes", delegate
			{
				InWizard(delegate(Form wizard) { DefineDvd(wizard, "Wizard DVD"); });
			});

			// The definition is read back from the data folder's ThirdPartyDefinitions folder, in
			// a file named after the model.
			TThirdPartyProductDefinition saved = (TThirdPartyProductDefinition)TDocumentBaseXmlManager.Load(
				Path.Combine(Path.Combine(m_Folder, "ThirdPartyDefinitions"), "Wizard DVD.xml"), typeof(TThirdPartyProductDefinition));
			Assert.Equal("1", saved.CommandSet.Number);
			// The single numbering scheme set in the wizard gives ten number keys.
			Assert.Equal(10, saved.NumberKeys.Count);
			Assert.True(TProducts.Instance.ProductExists("Wizard DVD"));
			ArrayList tabs = new ArrayList();
			foreach (Control control in TMainForm.Instance.ItemsArea.Controls)
				tabs.Add(control.Text);
			Assert.True(tabs.Contains("DVD"));
		}

		[Fact]
		public void ASecondDefinitionInTheSameWindowIsLaidOutAsTheFirst()
		{
			ArrayList layouts = new ArrayList();
			Answering("Yes", delegate
			{
				TestUi.WhenShown(typeof(TCreateThirdPartySource), delegate(Form create)
				{
					foreach (string model in new string[] {"First DVD", "Second DVD"})
					{
						TestUi.WhenShown(typeof(TThirdPartyProductWizard), delegate(Form wizard)
						{
							WaitFor(delegate { return Page(wizard) != null; });
							DefineDvd(wizard, model);
						}, delegate { TestUi.Click(create, "m_newButton_Click"); });
						// Each layout holds the locations of the mode controls after one
						// definition.
						ArrayList places = new ArrayList();
						foreach (Control mode in (ArrayList)TestUi.Field(create, "m_dynamicControls"))
							places.Add(mode.Location);
						layouts.Add(places.ToArray());
					}
					create.Close();
				}, delegate { TestUi.Click(TMainForm.Instance, "mnuNewThirdPartySource_Click"); });
			});

			Assert.NotEmpty((object[])layouts[0]);
			// Equal arrays show the second definition placed its controls where the first did. The
			// NotEmpty check stops two empty layouts from passing.
			Assert.Equal(layouts[0], layouts[1]);
		}

		[Fact]
		public void ACodeLearnedFromTheTranslatorStandsInTheKeysSequenceAndIsSentAgain()
		{
			TRc5Command key = null;
			// an exception in a nested dialog's handler would leave the dialogs open
			Exception refused = null;
			Answering("Yes", delegate
			{
				InWizard(delegate(Form wizard)
				{
					ChooseModelAndCommandSet(wizard, "Learner");
					Control page = UseNumberingScheme(wizard);
					((ComboBox)TestUi.Field(page, "m_numberKeyComboBox")).SelectedIndex = 1;
					TestUi.WhenShown(typeof(TEditSequenceForm), delegate(Form sequence)
					{
						Control panel = (Control)TestUi.Field(sequence, "m_SequencePanel");
						// Clicking item 1, removing it, then clicking the item now at index 1
						// selects the entry that followed the removed one.
						TestUi.Call(sequence, "SequenceItem_Click", panel.Controls[1], EventArgs.Empty);
						TestUi.Click(sequence, "m_RemoveButton_Click");
						TestUi.Call(sequence, "SequenceItem_Click", panel.Controls[1], EventArgs.Empty);
						TestUi.WhenShown(typeof(TLearnCodeForm), delegate(Form learn)
						{
							((TextBox)TestUi.Field(learn, "m_IRCodeNameTextBox")).Text = "One";
							// The code is fed in before Learn is pressed, so it is waiting when
							// learning starts.
							sio_sim_ir(PORT, "7", "0x5A17");
							TestUi.Click(learn, "m_learnButton_Click");
							// Learning completes on the translator's thread, so the test waits for
							// LearnedCode. Test then sends the code back out.
							WaitFor(delegate { return ((TLearnCodeForm)learn).LearnedCode != null; });
							TestUi.Click(learn, "m_testButton_Click");
							WaitFor(delegate { return Emitted() == "0x5A17"; });
							((Button)TestUi.Field(learn, "m_CloseButton")).PerformClick();
						}, delegate { TestUi.Click(sequence, "m_LearnButton_Click"); });
						// a delay that is not a number is refused with a message
						TestUi.WhenShown(typeof(TAddSequenceItemForm), delegate(Form add)
						{
							((TabControl)TestUi.Field(add, "m_tabControl")).SelectedTab = (TabPage)TestUi.Field(add, "m_delayTab");
							((TextBox)TestUi.Field(add, "m_delayTimeTextBox")).Text = "fifty";
							try
							{
								TestUi.Click(add, "m_okButton_Click");
							}
							catch (Exception e)
							{
								// The exception is kept rather than rethrown, so this dialog still
								// closes and the outer ones unwind. The assertion later requires
								// that none was thrown.
								refused = e;
							}
							add.Close();
						}, delegate { TestUi.Click(sequence, "m_AddButton_Click"); });
						// the learned code added twice keeps each entry's own down time
						foreach (string downTime in new string[] {"100", "200"})
						{
							TestUi.Call(sequence, "SequenceItem_Click", panel.Controls[1], EventArgs.Empty);
							TestUi.WhenShown(typeof(TAddSequenceItemForm), delegate(Form add)
							{
								ComboBox keys = (ComboBox)TestUi.Field(add, "m_keysComboBox");
								// The learned code is the last entry in the keys combo.
								keys.SelectedIndex = keys.Items.Count - 1;
								((TextBox)TestUi.Field(add, "m_downTimeTextBox")).Text = downTime;
								TestUi.Click(add, "m_okButton_Click");
							}, delegate { TestUi.Click(sequence, "m_AddButton_Click"); });
						}
						sequence.Close();
					}, delegate { TestUi.Click(page, "m_editButton_Click"); });
					// The selected key is read after the sequence editor has closed, so it carries
					// the edited sequence.
					key = (TRc5Command)TestUi.Field(page, "m_selectedKey");
					wizard.Close();
				});
			});

			// The first sequence item is the learned code, stored under its typed name with an L_
			// prefix.
			TIrSequenceCodeItem code = (TIrSequenceCodeItem)key.IrSequence[0];
			Assert.Equal("L_One", code.Name);
			Assert.Equal("0x5A17", code.Data);
			Assert.Equal("0x5A17", Emitted());
			Assert.Null(refused);
			ArrayList downTimes = new ArrayList();
			foreach (object item in key.IrSequence)
				if (item is TIrSequenceCodeItem)
					downTimes.Add(((TIrSequenceCodeItem)item).DownTime);
			// DownTime values are longs, so the typed 100 and 200 are looked for as 100L and 200L;
			// an int would not match in Contains.
			Assert.True(downTimes.Contains(100L));
			Assert.True(downTimes.Contains(200L));
		}

		[Fact]
		public void ACommandSetTestedThroughTheTranslatorIsAcknowledged()
		{
			bool successful = false;
			Answering("Yes", delegate
			{
				InWizard(delegate(Form wizard)
				{
					Control page = ChooseModelAndCommandSet(wizard, "Tester");
					TestUi.WhenShown(typeof(TRc5TestForm), delegate(Form test)
					{
						TabControl translators = (TabControl)TestUi.Field(test, "m_irTranslatorTab");
						// The output checkbox is the first child of the first control on the first
						// translator tab.
						CheckBox output = (CheckBox)translators.TabPages[0].Controls[0].Controls[0];
						output.Checked = true;
						// Setting Checked in code raises no click, so OutputClicked is called
						// directly.
						TestUi.Call(test, "OutputClicked", output, EventArgs.Empty);
						TestUi.Click(test, "m_testButton_Click");
						// TestSuccessful is set once the translator answers on its own thread, so
						// the test waits for it before closing.
						WaitFor(delegate { return ((TRc5TestForm)test).TestSuccessful; });
						test.Close();
					}, delegate { TestUi.Click(page, "m_testButton_Click"); });
					successful = (bool)TestUi.Field(page, "m_successfulTest");
					wizard.Close();
				});
			});

			Assert.True(successful);
			// The emitted text is compared with a fixed value for the command set chosen.
			Assert.Equal("16", Emitted());
		}

		[Fact]
		public void AWizardThatFindsNoPortClosesWhenTheUserDoesNotContinue()
		{
			m_Options.ComPort = 22;
			// Port 22 has no environment variable, so the library finds no translator there.
			Environment.SetEnvironmentVariable("SIO7232_PORT22", null);
			// definition starts as a non-null string, so null at the end shows m_3ppDef was read
			// and left empty after No.
			object definition = "not reached";
			Answering("No", delegate
			{
				TestUi.WhenShown(typeof(TCreateThirdPartySource), delegate(Form create)
				{
					TestUi.Click(create, "m_newButton_Click");
					definition = TestUi.Field(create, "m_3ppDef");
					create.Close();
				}, delegate { TestUi.Click(TMainForm.Instance, "mnuNewThirdPartySource_Click"); });
			});

			Assert.Null(definition);
		}

		[Fact]
		public void AnEditedCdSourceIsSavedTwiceWithItsPauseOption()
		{
			TThirdPartyProductDefinition definition = new TThirdPartyProductDefinition();
			definition.SourceType = "Compact Disc";
			definition.SourceModel = "Twice CD";
			TSourceDetails source = new TSourceDetails();
			source.SourceType = "CD";
			source.SourceModel = "Twice CD";
			// Only byte 6 of this data is checked later, to see that it is unchanged by the two
			// saves.
			source.UploadMainDriverData = new byte[] {32, 1, 99, 99, 0, 0, 16, 0};
			source.ThirdPartyProductDefinition = definition;
			TestUi.WhenShown(typeof(TCreateThirdPartySource), delegate(Form create)
			{
				// Add is pressed twice, each time answering OK, so the same edited source is saved
				// two times.
				Answering("OK", delegate { TestUi.Click(create, "m_addButton_Click"); });
				Answering("OK", delegate { TestUi.Click(create, "m_addButton_Click"); });
				create.Close();
			}, delegate { TMainForm.Instance.EditThirdPartySource(source); });

			// Byte 6 still 16 after both saves shows the second save did not change it.
			Assert.Equal(16, source.UploadMainDriverData[6]);
			Assert.NotEmpty(source.ModesList);
			foreach (string mode in source.ModesList)
				Assert.NotEqual("Pause to Un-pause", mode);
		}

		[Fact]
		public void EditingAMiscSourceWhoseDefinitionNamesNoTypeAsksForIt()
		{
			TThirdPartyProductDefinition definition = new TThirdPartyProductDefinition();
			definition.SourceType = "Amplifier/Misc. Audio";
			definition.SourceModel = "Deck";
			TSourceDetails source = new TSourceDetails();
			source.SourceModel = "Deck";
			// The source sets no SourceType, and the definition names a misc type with no subtype.
			source.UploadMainDriverData = new byte[8];
			source.ThirdPartyProductDefinition = definition;
			ArrayList modes = new ArrayList();
			// The selection watcher wraps the create-window watcher because the type question
			// comes up while EditThirdPartySource runs, before the create window is handled.
			TestUi.WhenShown(typeof(TMiscSourceTypeSelection), delegate(Form selection)
			{
				((RadioButton)TestUi.Field(selection, "m_tapeRadioButton")).Checked = true;
				((Button)TestUi.Field(selection, "m_okButton")).PerformClick();
			}, delegate
			{
				TestUi.WhenShown(typeof(TCreateThirdPartySource), delegate(Form create)
				{
					foreach (CheckBox mode in (ArrayList)TestUi.Field(create, "m_dynamicControls"))
						modes.Add(mode.Text);
					create.Close();
				}, delegate { TMainForm.Instance.EditThirdPartySource(source); });
			});

			// The tape choice is stored as the definition's subtype, and the create window then
			// offers the A/B mode.
			Assert.Equal("Tape", definition.SourceSubType);
			Assert.True(modes.Contains("A/B"));
		}
	}
}
