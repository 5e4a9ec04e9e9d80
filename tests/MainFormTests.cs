/*
 * Drives the main window as a user would and checks installations, options, toolbars and recent
 * files after each action. The tests reach private menu handlers and dialog fields by reflection
 * through TestUi. Dialogs a command opens are answered by TestUi.WhenShown handlers while that
 * command runs. Some tests share TMainForm.Instance and its active installation. Others build a
 * fresh window with Activator.CreateInstance, allowing a non-public constructor. A window built
 * after another has saved its settings into the copied data folder acts as the program's next
 * start. Tests run one at a time, as set in TestData.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.OptionsForm;
using Peldevio.ApplicationBlocks.Toolbars;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;
using Xunit;

namespace Ixtavo.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// Touching TestData.Folder first points the data store at the test copy before any window
		/// reads it.
		/// </summary>
		public MainFormTests()
		{
			string folder = TestData.Folder;
		}

		[Fact]
		public void StartShowsTheShippedProductsInTheItemsArea()
		{
			ArrayList tabs = new ArrayList();
			foreach (Control control in TMainForm.Instance.ItemsArea.Controls)
			{
				// Only Button children of the items area are counted as tabs; other controls there
				// are skipped.
				if (control is Button)
					tabs.Add(control.Text);
			}

			Assert.True(tabs.Contains("CD"));
			Assert.True(tabs.Contains("RCU"));
		}

		[Fact]
		public void SplashIsDrawnBeforeItBuildsTheMainWindow()
		{
			TIxtavoSplashScreen splash = new TIxtavoSplashScreen();
			bool drawn = false;
			((Control)TestUi.Field(splash, "m_TitleLabel")).Paint += delegate { drawn = true; };
			splash.ShowDialog();
			Assert.True(drawn);
		}

		[Fact]
		public void NewSaveAndOpenGiveBackTheInstallation()
		{
			// NewMainRoom creates a new installation on the shared window, so ActiveInstallation
			// is read after it and is the one holding the room.
			TMainForm main = TMainForm.Instance;
			TRoom lounge = TestRooms.NewMainRoom("Lounge");
			TInstallationDefinition installation = main.ActiveInstallation;
			installation.InstallationName = "Smith";
			// the driver's properties tick its dedicated amplifier; each source takes a driver and an amplifier port
			DesignTests.EditRoom(lounge, delegate(Form form)
			{
				DesignTests.EditDriver(form, delegate(Form properties)
				{
					((CheckBox)TestUi.Field(properties.Controls[2], "m_dedicatedAmplifierCheckBox")).Checked = true;
					((ComboBox)TestUi.Field(properties.Controls[2], "m_dedicatedAmplifierComboBox")).SelectedIndex = 0;
					// Setting SelectedIndex in code raises no SelectionChangeCommitted, so the
					// handler a user's pick would trigger is called directly.
					TestUi.Call(properties.Controls[2], "m_dedicatedAmplifierComboBox_SelectionChangeCommitted", null, EventArgs.Empty);
					((Button)properties.AcceptButton).PerformClick();
				});
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			});
			// The sources take driver ports 2 and 3, yet the first source's dedicated amplifier
			// port read later is 1, so that numbering is separate from the driver's.
			TestRooms.AddSource(lounge, "CD", 2);
			TestRooms.AddSource(lounge, "CD2", 3);
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

			main.SaveInstallation(installation, path);
			// The installation opened from the saved path becomes the active one and starts with
			// IsDirty false.
			TInstallationDefinition opened = main.OpenInstallation(path);

			Assert.Equal("Smith", opened.InstallationName);
			Assert.False(opened.IsDirty);
			Assert.Same(opened, main.ActiveInstallation);
			TRoom room = opened.GetMainRoom();
			Assert.Equal(2, room.AllSources.Count);
			TSourceDevice source = (TSourceDevice)room.AllSources[0];
			Assert.Equal(1, room.GetDedicatedAmplifierPortNumber(source));
			// The mouse-down on the source's image selects it, so the Delete handler removes it.
			// Both ports then read -1, and one source is left.
			main.ActiveDrawArea.ProductSelect_MouseDown(DesignTests.ProductImage(source), new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			TestUi.Click(main, "mnuDelete_Click");
			Assert.Equal(-1, room.RoomController.GetPortNumber(source));
			Assert.Equal(-1, room.GetDedicatedAmplifierPortNumber(source));
			Assert.Equal(1, room.AllSources.Count);
		}

		[Fact]
		public void OptionsChangedInTheOptionsFormAreThereAfterTheNextStart()
		{
			TMainForm main = TMainForm.Instance;
			TestUi.WhenShown(typeof(TOptionsForm), delegate(Form form)
			{
				foreach (Control page in ((Control)TestUi.Field(form, "m_OptionsPanel")).Controls)
				{
					if (page is TUploadOptionsCategory)
					{
						((ComboBox)TestUi.Field(page, "m_SerialPortComboBox")).SelectedItem = "COM3";
						((CheckBox)TestUi.Field(page, "m_SkipRooms")).Checked = true;
					}
				}
				TestUi.Click(form, "m_OKButton_Click");
			}, delegate { TestUi.Click(main, "mnuOptions_Click"); });

			// This window is built after the options dialog saved, so reading MainOptions shows
			// what the next start would load.
			TMainForm next = (TMainForm)Activator.CreateInstance(typeof(TMainForm), true);
			TGeneralOptions options = (TGeneralOptions)next.MainOptions;

			// COM3 chosen in the combo is stored as ComPort 3.
			Assert.Equal(3, options.UploadOptions.ComPort);
			Assert.True(options.UploadOptions.AllowRoomSkip);
		}

		[Fact]
		public void InstallationBroughtToTheFrontWithoutAnEventIsTheActiveOne()
		{
			TMainForm main = (TMainForm)Activator.CreateInstance(typeof(TMainForm), true);
			main.Show();
			TInstallationDefinition first = main.NewInstallation();
			// Right after the first NewInstallation, ActiveMdiChild is that installation's window,
			// kept to bring it back later.
			Form firstForm = main.ActiveMdiChild;
			main.NewInstallation();
			// after a dialog, a click brings it to the front as this does, raising neither MdiChildActivate nor Activated
			firstForm.BringToFront();

			// ActiveInstallation must follow the window at the front even though no activation
			// event fired for it.
			Assert.Same(first, main.ActiveInstallation);
			main.Dispose();
		}

		[Fact]
		public void CloseThatSavesLeavesTheOtherInstallationActiveAndTheFileInRecentFiles()
		{
			// a window that was never shown closes without asking
			TMainForm main = (TMainForm)Activator.CreateInstance(typeof(TMainForm), true);
			main.Show();
			main.NewInstallation();
			// Mono brings the one opened before the closed one to the front
			TInstallationDefinition left = main.NewInstallation();
			// Only this third installation is marked Modified, so closing it asks to save. Yes
			// then opens the file dialog, where the path is typed.
			main.NewInstallation().State |= TDocumentState.Modified;
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			// The message-box watcher wraps the file-dialog watcher, so both timers run while
			// mnuClose_Click blocks on the two dialogs in turn.
			TestUi.WhenShown(TestUi.MessageBoxType, delegate(Form box) { TestUi.Answer(box, DialogResult.Yes); }, delegate
			{
				TestUi.WhenShown(TestUi.FileDialogType, delegate(Form dialog) { TestUi.ChooseFile(dialog, path); },
					delegate { TestUi.Click(main, "mnuClose_Click"); });
			});

			Assert.True(File.Exists(path));
			Assert.Same(left, main.ActiveInstallation);
			// the menu shown, which Mono copies while an installation is maximized
			MenuItem file = null;
			// ActiveMenu is a non-public Form property, read by reflection to reach the menu
			// actually shown rather than the window's own.
			foreach (MenuItem item in ((Menu)typeof(Form).GetProperty("ActiveMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main, null)).MenuItems)
			{
				if (item.Text == "&File")
					file = item;
			}
			// Popup is raised as opening the menu would, so its handlers run before the
			// recent-file items are read.
			TestUi.Call(file, "OnPopup", EventArgs.Empty);
			// Item 7 of the File menu holds the recent files, and its first entry is the path just
			// saved.
			Assert.Equal(path, file.MenuItems[7].MenuItems[0].Text);
			main.Dispose();
		}

		[Fact]
		public void ExitAsksOnceForEachUnsavedInstallationAndCancelKeepsTheProgramOpen()
		{
			TMainForm main = (TMainForm)Activator.CreateInstance(typeof(TMainForm), true);
			main.Show();
			main.NewInstallation().State |= TDocumentState.Modified;
			main.NewInstallation().State |= TDocumentState.Modified;
			int asked = 0;
			TestUi.WhenShown(TestUi.MessageBoxType, delegate(Form box) { asked++; TestUi.Answer(box, DialogResult.Cancel); },
				delegate { TestUi.Click(main, "mnuExit_Click"); });
			// Cancel on the first prompt stops the exit: one question only, and both installation
			// windows stay open.
			Assert.Equal(1, asked);
			Assert.Equal(2, main.MdiChildren.Length);

			string settings = Path.Combine(TestData.Folder, "Ixtavo.xml");
			// The settings file is deleted first, so its presence afterwards shows that exit wrote
			// it.
			File.Delete(settings);
			asked = 0;
			TestUi.WhenShown(TestUi.MessageBoxType, delegate(Form box) { asked++; TestUi.Answer(box, DialogResult.No); },
				delegate { TestUi.Click(main, "mnuExit_Click"); });
			// Answering No to each prompt closes both unsaved installations: two questions, then
			// the window is disposed.
			Assert.Equal(2, asked);
			Assert.True(main.IsDisposed);
			Assert.True(File.Exists(settings));
		}

		[Fact]
		public void ToolbarHiddenInCustomiseIsUntickedInToolbarsAndStaysHiddenAtTheNextStart()
		{
			TMainForm main = (TMainForm)Activator.CreateInstance(typeof(TMainForm), true);
			main.Show();
			TestUi.WhenShown(typeof(TManagedToolBarSelector), delegate(Form form)
			{
				((CheckedListBox)TestUi.Field(form, "m_toolBarListBox")).SetItemChecked(1, false);
				((Button)form.AcceptButton).PerformClick();
			}, delegate { TestUi.Click(main, "mnuCustomiseToolBars_Click"); });
			// editTicked starts true, so the assertion also fails if the Customise dialog never
			// appears.
			bool editTicked = true;
			TestUi.WhenShown(typeof(TCustomise), delegate(Form form)
			{
				editTicked = ((TCustomise)form).m_EnabledToolBars.m_EditToolBar;
				form.Close();
			}, delegate { TestUi.Click(main, "mnuToolBars_Click"); });
			main.Close();
			Assert.False(editTicked);

			TMainForm next = (TMainForm)Activator.CreateInstance(typeof(TMainForm), true);
			next.Show();
			// The entry unticked at index 1 is the edit toolbar, so only it is hidden at the next
			// start while the item toolbar stays visible.
			Assert.False(((Control)TestUi.Field(next, "m_EditToolBar")).Visible);
			Assert.True(((Control)TestUi.Field(next, "m_ItemToolBar")).Visible);
			next.Close();
		}

		[Fact]
		public void InstallationPropertiesEnteredInTheirDialogAreSaved()
		{
			TMainForm main = TMainForm.Instance;
			TInstallationDefinition installation = main.NewInstallation();
			// entered and boxes are parallel arrays, and each value goes into the text box at the
			// same index.
			string[] entered = new string[] {"Jones", "Two floors", "Ann Jones", "2 Mill Lane", "Leeds", "Yorkshire", "LS1 4AB", "0113 496 0000"};
			string[] boxes = new string[] {"m_NameTextBox", "m_DescriptionTextBox", "m_CustomerNameTextBox", "m_CustomerStreetTextBox",
				"m_CustomerCityTextBox", "m_CustomerRegionTextBox", "m_CustomerPostCodeTextBox", "m_CustomerTelephoneTextBox"};
			TestUi.WhenShown(typeof(TInstallationDetailsForm), delegate(Form form)
			{
				for (int i = 0; i < boxes.Length; i++)
					((TextBox)TestUi.Field(form, boxes[i])).Text = entered[i];
				((Button)TestUi.Field(form, "m_OKButton")).PerformClick();
			}, delegate { TestUi.Click(main, "mnuProperties_Click"); });
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			main.SaveInstallation(installation, path);

			string saved = File.ReadAllText(path);
			// Each value must appear as an element's whole text in the saved XML, between a
			// closing > and an opening <.
			foreach (string text in entered)
				Assert.Contains(">" + text + "<", saved);

			// a customer edit cancelled is not kept
			TestUi.WhenShown(typeof(TInstallationDetailsForm), delegate(Form form)
			{
				((TextBox)TestUi.Field(form, "m_CustomerNameTextBox")).Text = "Bob Jones";
				((Button)TestUi.Field(form, "m_CancelButton")).PerformClick();
			}, delegate { TestUi.Click(main, "mnuProperties_Click"); });
			// The name typed before Cancel is dropped, so the customer name is still the one saved
			// with OK.
			Assert.Equal("Ann Jones", installation.m_CustomerDetails.m_Name);
		}
	}
}
