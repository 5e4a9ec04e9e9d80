using System;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;

namespace Ixtavo.Tests
{
	/// <summary>
	/// Rooms added through the main window's Add room dialog and sources dropped on them, as a
	/// user adds them.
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

		/// <summary>
		/// Drops the Sondek CD12 from the items area onto the room, names it and plugs it into the
		/// port.
		/// </summary>
		public static TSourceDevice AddSource(TRoom room, string name, int port)
		{
			TProductDetails product = TProducts.Instance.GetProduct("Sondek CD12", TProductDetails.ItemTypes.Source);
			TestUi.WhenShown(typeof(TSourceConfigurationForm), delegate(Form form)
			{
				((TextBox)TestUi.Field(form, "m_sourceNameTextBox")).Text = name;
				ChoosePort(form, port);
				((Button)TestUi.Field(form, "m_OkBtn")).PerformClick();
			}, delegate { TMainForm.Instance.ActiveDrawArea.TRoom_DragDrop(RoomImage(room), Drop(product)); });
			return (TSourceDevice)room.RoomController.SourceList[room.RoomController.SourceList.Count - 1];
		}

		public static void ChoosePort(Form sourceForm, int port)
		{
			ComboBox ports = (ComboBox)TestUi.Field(sourceForm, "m_inputNumberCombo");
			foreach (object item in ports.Items)
			{
				if (item is TControllerPort && ((TControllerPort)item).PortNumber == port)
					ports.SelectedItem = item;
			}
		}

		public static DragEventArgs Drop(TProductDetails product)
		{
			return new DragEventArgs(new DataObject(product), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
		}

		public static TRoomImage RoomImage(TRoom room)
		{
			foreach (Control control in TMainForm.Instance.ActiveDrawArea.Controls)
			{
				if (control is TRoomImage && ((TRoomImage)control).Room == room)
					return (TRoomImage)control;
			}
			return null;
		}
	}
}
