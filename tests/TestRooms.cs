using System;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;

namespace Ixtavo.Tests
{
	/// <summary>
	/// Rooms added through the main window's Add room dialog, as a user adds them.
	/// </summary>
	public static class TestRooms
	{
		/// <summary>
		/// File > New, then Installation > Add room with the INTERSEKT 8 driver.
		/// </summary>
		public static TRoom NewMainRoom(string name)
		{
			TMainForm.Instance.NewInstallation();
			return AddRoom(name, "INTERSEKT 8", null);
		}

		/// <summary>
		/// Installation > Add room with the given driver or receiver; whatever else the user does
		/// in the dialog comes before OK.
		/// </summary>
		public static TRoom AddRoom(string name, string controller, TestUi.DialogHandler more)
		{
			TestUi.WhenShown(typeof(TRoomCreationForm), delegate(Form form)
			{
				((TextBox)TestUi.Field(form, "m_nameTextBox")).Text = name;
				ChooseDriver(form, controller);
				if (more != null)
					more(form);
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate { TestUi.Click(TMainForm.Instance, "mnuAddRoom_Click"); });
			TInstallationDefinition installation = TMainForm.Instance.ActiveInstallation;
			return installation.RoomList[installation.RoomList.Count - 1];
		}

		public static void ChooseDriver(Form roomForm, string controller)
		{
			ComboBox drivers = (ComboBox)TestUi.Field(roomForm, "m_driverComboBox");
			for (int i = 0; i < drivers.Items.Count; i++)
			{
				if (((TImageComboBox.TImageComboBoxItem)drivers.Items[i]).Label == controller)
					drivers.SelectedIndex = i;
			}
			// the user's choice raises SelectionChangeCommitted
			TestUi.Call(roomForm, "m_driverComboBox_SelectionChangeCommitted", drivers, EventArgs.Empty);
		}
	}
}
