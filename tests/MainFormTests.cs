using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.OptionsForm;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;
using Xunit;

namespace Ixtavo.Tests
{
	public class MainFormTests
	{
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
				if (control is Button)
					tabs.Add(control.Text);
			}

			Assert.True(tabs.Contains("CD"));
			Assert.True(tabs.Contains("RCU"));
		}

		[Fact]
		public void NewSaveAndOpenGiveBackTheInstallation()
		{
			TMainForm main = TMainForm.Instance;
			TInstallationDefinition installation = main.NewInstallation();
			installation.InstallationName = "Smith";
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

			main.SaveInstallation(installation, path);
			TInstallationDefinition opened = main.OpenInstallation(path);

			Assert.Equal("Smith", opened.InstallationName);
			Assert.False(opened.IsDirty);
			Assert.Same(opened, main.ActiveInstallation);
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

			TMainForm next = (TMainForm)Activator.CreateInstance(typeof(TMainForm), true);
			TGeneralOptions options = (TGeneralOptions)next.MainOptions;

			Assert.Equal(3, options.UploadOptions.ComPort);
			Assert.True(options.UploadOptions.AllowRoomSkip);
		}

		[Fact]
		public void InstallationPropertiesEnteredInTheirDialogAreSaved()
		{
			TMainForm main = TMainForm.Instance;
			TInstallationDefinition installation = main.NewInstallation();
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
			foreach (string text in entered)
				Assert.Contains(">" + text + "<", saved);
		}
	}
}
