/*
 * Works the design window the way a user does, then asserts on the installation model. Each fact
 * builds rooms through TestRooms and opens dialogs by double-clicks, drag-drops, keys or menu
 * handlers. TestUi.WhenShown takes a handler for a dialog type and the action that opens it, and
 * nested calls answer dialogs opened from inside other dialogs. All facts share TMainForm.Instance
 * and its active installation, and each fact uses room names of its own. The helpers at the end
 * find a placed product's picture by walking the control tree, select and double-click it with the
 * mouse, and read RCU advanced properties by key.
 */
using System;
using System.Net;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;
using Xunit;

namespace Ixtavo.Tests
{
	/// <summary>
	/// The design jobs in the draw area: rooms, their drivers, sources, RCUs, the edit commands
	/// and the rule checks behind them.
	/// </summary>
	public class DesignTests
	{
		public DesignTests()
		{
			string folder = TestData.Folder;
		}

		[Fact]
		public void FirstRoomAddedIsTheMainRoomAndTheNextALocalRoomOnItsSocket()
		{
			TRoom mainRoom = TestRooms.NewMainRoom("DesMain");
			TRoom localRoom = TestRooms.AddRoom("DesLoc", "LINE RECEIVER", null);

			Assert.True(mainRoom.IsMainRoom);
			Assert.False(localRoom.IsMainRoom);
			Assert.Equal(new object[] {mainRoom, localRoom}, new System.Collections.ArrayList(TMainForm.Instance.ActiveInstallation.RoomList).ToArray());
			// The local room is expected on the first room socket of the main room's controller.
			Assert.Equal("DesLoc", mainRoom.RoomController.ControllerDetails.RoomSocketsList[0].RoomName);
			// Adding rooms marks the installation dirty.
			Assert.True(TMainForm.Instance.ActiveInstallation.IsDirty);
		}

		[Fact]
		public void DoubleClickedRoomTakesTheDriverPropertiesEditedInItsDialog()
		{
			TRoom room = TestRooms.NewMainRoom("PropMain");
			// The room dialog opens the driver's Advanced Properties dialog, and the edits are
			// accepted in the inner dialog first and then in the room dialog.
			EditRoom(room, delegate(Form form)
			{
				EditDriver(form, delegate(Form properties)
				{
					((NumericUpDown)TestUi.Field(properties.Controls[2], "m_sourceBoxesNumericUpDown")).Value = 1;
					((NumericUpDown)TestUi.Field(properties.Controls[2], "m_roomBoxesNumericUpDown")).Value = 1;
					((Button)properties.AcceptButton).PerformClick();
				});
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			});

			Assert.Equal(1, room.RoomController.ControllerDetails.SourceBoxes);
			// One source box is expected to give 4 controller ports, and one room box 4 room
			// sockets.
			Assert.Equal(4, room.RoomController.ControllerDetails.NumberOfControllerPorts);
			Assert.Equal(1, room.RoomController.ControllerDetails.RoomBoxes);
			Assert.Equal(4, room.RoomController.ControllerDetails.RoomSocketsList.Count);
		}

		[Fact]
		public void SourceDroppedOnARoomIsConfiguredAndEditedThroughTheMainWindow()
		{
			TRoom room = TestRooms.NewMainRoom("SrcMain");
			TSourceDevice source = TestRooms.AddSource(room, "CD", 2);
			Assert.Equal("CD", source.SourceDetails.SourceName);
			// AddSource puts the CD on controller port 2; the dialog opened by the double-click
			// then moves it to port 5.
			Assert.Equal(2, room.RoomController.GetPortNumber(source));

			TestUi.WhenShown(typeof(TSourceConfigurationForm), delegate(Form form)
			{
				TestRooms.ChoosePort(form, 5);
				((Button)TestUi.Field(form, "m_OkBtn")).PerformClick();
			}, delegate { DoubleClick(ProductImage(source)); });
			Assert.Equal(5, room.RoomController.GetPortNumber(source));
		}

		[Fact]
		public void SourceEditRefusedForATranslatorOfAnotherRoomLeavesTheSourceAsItWas()
		{
			TRoom mainRoom = TestRooms.NewMainRoom("IrMain");
			TRoom localRoom = TestRooms.AddRoom("IrLoc", "LINE RECEIVER", null);
			TThirdPartyProductDefinition definition = new TThirdPartyProductDefinition();
			definition.SourceType = "DVD";
			definition.SourceModel = "Refused DVD";
			definition.CommandSet = new TCommandSet("12");
			TSourceDetails details = new TSourceDetails(definition.SourceType, definition.SourceModel, definition.SourceModel, false, true, true,
				new byte[8], 11, new byte[2], new byte[4], "", "", "", new byte[8], 11, new byte[2], new byte[4], "", "", "", false, 0, definition);
			TProductDetails dvd = new TProductDetails(definition.SourceModel, TProductDetails.ItemTypes.Source, "");
			TProducts.Instance.Add(dvd, details);
			// The DVD added to the local room uses device id 0001, the id that is later refused
			// for the main room's source.
			Assert.True(localRoom.AddSource(null, TSourceFactory.Instance.LoadSourceDetails(dvd), dvd, 2, 0, "0001", "1").Pass);
			TestUi.WhenShown(typeof(TSourceConfigurationForm), delegate(Form form)
			{
				((TextBox)TestUi.Field(form, "m_sourceNameTextBox")).Text = "DVD";
				TestRooms.ChoosePort(form, 3);
				ChooseTranslator(form, "0002");
				((Button)TestUi.Field(form, "m_OkBtn")).PerformClick();
			}, delegate { TMainForm.Instance.ActiveDrawArea.TRoom_DragDrop(TestRooms.RoomImage(mainRoom), TestRooms.Drop(dvd)); });
			TThirdPartySourceDevice source = (TThirdPartySourceDevice)mainRoom.RoomController.SourceList[0];

			TestUi.WhenShown(typeof(TSourceConfigurationForm), delegate(Form form)
			{
				ChooseTranslator(form, "0001");
				// Choosing 0001 is refused with a rule result dialog; once that is acknowledged,
				// the configuration dialog is cancelled, and the asserts check that port 3 and
				// translator 0002 are kept.
				TestUi.WhenShown(typeof(TRuleResultForm), delegate(Form refused)
				{
					((Button)TestUi.Field(refused, "m_okBtn")).PerformClick();
				}, delegate { ((Button)TestUi.Field(form, "m_OkBtn")).PerformClick(); });
				((Button)TestUi.Field(form, "m_cancelBtn")).PerformClick();
			}, delegate { DoubleClick(ProductImage(source)); });

			Assert.Equal(3, mainRoom.RoomController.GetPortNumber(source));
			Assert.Equal("0002", source.IrTranslatorId);
		}

		/// <summary>Adds the IR translator by hand and ticks its first output.</summary>
		private static void ChooseTranslator(Form sourceForm, string id)
		{
			// The device id is typed into the selection dialog opened by the add-device button.
			TestUi.WhenShown(typeof(TSelectDeviceAndFlasher), delegate(Form select)
			{
				((TextBox)TestUi.Field(select, "m_deviceIdTextbox")).Text = id;
				((Button)select.AcceptButton).PerformClick();
			}, delegate { TestUi.Click(sourceForm, "m_addDeviceButton_Click"); });
			TabControl translators = (TabControl)TestUi.Field(sourceForm, "m_deviceOutputTab");
			// The translator just added is on the last tab, and the first child of that tab's
			// first control is taken as its first output.
			translators.SelectedIndex = translators.TabCount - 1;
			CheckBox output = (CheckBox)translators.SelectedTab.Controls[0].Controls[0];
			output.Checked = true;
			TestUi.Call(sourceForm, "OutputClicked", output, EventArgs.Empty);
		}

		[Fact]
		public void RcuDroppedOnALocalRoomIsCreatedAndEditedWithItsAdvancedProperties()
		{
			TestRooms.NewMainRoom("RcuMain");
			TRoom room = TestRooms.AddRoom("RcuLoc", "LINE RECEIVER", null);
			// The VEKTO RCU product is dropped on the local room, and its serial number is set in
			// the advanced properties control of the form's details.
			TProductDetails product = TProducts.Instance.GetProduct("VEKTO", TProductDetails.ItemTypes.RCU);
			TestUi.WhenShown(typeof(TRcuConfigurationForm), delegate(Form form)
			{
				((TSerialNumberTextBox)TestUi.Field(RcuProperties(form), "m_SerialNumberTextBox")).SerialNumber = "1234-5678-9ABC-DEF0";
				((Button)TestUi.Field(form, "m_OKButton")).PerformClick();
			}, delegate { TMainForm.Instance.ActiveDrawArea.TRoom_DragDrop(TestRooms.RoomImage(room), TestRooms.Drop(product)); });
			TRoomControlUnit rcu = room.RcuList[0];
			// The serial number entered in the dialog is stored as the SerialNumber advanced
			// property.
			Assert.Equal("1234-5678-9ABC-DEF0", Property(rcu, "SerialNumber"));

			TestUi.WhenShown(typeof(TRcuConfigurationForm), delegate(Form form)
			{
				TIPAddressTextBox address = (TIPAddressTextBox)TestUi.Field(RcuProperties(form), "m_IPAddressTextBox");
				address.IPAddress = IPAddress.Parse("192.168.0.1");
				// a part typed with a leading zero is read as decimal
				((TextBox)TestUi.Field(address, "m_IPAddressPart4")).Text = "020";
				((Button)TestUi.Field(form, "m_OKButton")).PerformClick();
			}, delegate { DoubleClick(ProductImage(rcu)); });
			// The edited address is stored as text under the IPAddress key.
			Assert.Equal("192.168.0.20", Property(rcu, "IPAddress"));
		}

		[Fact]
		public void CopiedRoomIsPastedUnderANewNameAndCutAgain()
		{
			TestRooms.NewMainRoom("CutMain");
			TRoom room = TestRooms.AddRoom("CutLoc", "LINE RECEIVER", null);
			TestRooms.AddSource(room, "CutCD", 1);
			TestRooms.AddSource(room, "CutDisc", 2);
			TMainForm main = TMainForm.Instance;
			TDrawArea drawArea = main.ActiveDrawArea;
			drawArea.SelectedRoom = room;
			// Copy runs on the selected room, and the selection is cleared before pasting.
			TestUi.Click(main, "mnuCopy_Click");
			drawArea.SelectedRoom = null;
			string shown = "";
			// Pasting opens the room dialog for the copy's name and then one configuration dialog
			// for each copied source; each source dialog's name is recorded and the dialog
			// accepted.
			TestUi.WhenShown(typeof(TRoomCreationForm), delegate(Form form)
			{
				((TextBox)TestUi.Field(form, "m_nameTextBox")).Text = "CutCopy";
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate
			{
				TestUi.WhenShown(typeof(TSourceConfigurationForm), delegate(Form form)
				{
					shown += ((TextBox)TestUi.Field(form, "m_sourceNameTextBox")).Text + " ";
					((Button)TestUi.Field(form, "m_OkBtn")).PerformClick();
				}, delegate { TestUi.Click(main, "mnuPaste_Click"); });
			});
			// The copy is the third room, after the main room and CutLoc.
			TRoom copy = main.ActiveInstallation.RoomList[2];
			Assert.Equal("CutCopy", copy.RoomName);
			Assert.Equal("LINE RECEIVER", copy.RoomController.ProductDetails.ProductName);
			// Source names come in the order the sources were added, each followed by a space.
			Assert.Equal("CutCD CutDisc ", shown);

			drawArea.SelectedRoom = copy;
			TestUi.Click(main, "mnuCut_Click");
			// Cutting the copy leaves the two original rooms.
			Assert.Equal(2, main.ActiveInstallation.RoomList.Count);
		}

		[Fact]
		public void DeleteAskedByTheDrawAreaAndItsDelKeyRemovesALocalRoomButNeverTheMainRoom()
		{
			TRoom mainRoom = TestRooms.NewMainRoom("DelMain");
			TRoom room = TestRooms.AddRoom("DelLoc", "LINE RECEIVER", null);
			TInstallationDefinition installation = TMainForm.Instance.ActiveInstallation;
			// Saving clears the dirty flag, so the later asserts can tell whether a delete changed
			// the installation.
			TMainForm.Instance.SaveInstallation(installation, System.IO.Path.GetTempFileName());
			TDrawArea drawArea = TMainForm.Instance.ActiveDrawArea;

			drawArea.SelectedRoom = mainRoom;
			TestUi.Click(drawArea, "mnuDelete_Click");
			// Deleting the main room is refused and leaves the installation clean.
			Assert.False(installation.IsDirty);
			drawArea.SelectedRoom = room;
			// The Delete key reaches the draw area through its OnKeyUp handler.
			TestUi.Call(drawArea, "OnKeyUp", new KeyEventArgs(Keys.Delete));

			Assert.Equal(new object[] {mainRoom}, new System.Collections.ArrayList(installation.RoomList).ToArray());
			// Removing the local room frees the main controller's socket, whose room name becomes
			// null.
			Assert.Null(mainRoom.RoomController.ControllerDetails.RoomSocketsList[0].RoomName);
			Assert.True(installation.IsDirty);
		}

		[Fact]
		public void EditDeleteOfTheMainWindowRemovesTheSelectedSource()
		{
			TRoom room = TestRooms.NewMainRoom("DelSrc");
			TSourceDevice source = TestRooms.AddSource(room, "CD", 1);
			// A left mouse-down on the source's picture selects it, so Edit Delete acts on that
			// source.
			TMainForm.Instance.ActiveDrawArea.ProductSelect_MouseDown(ProductImage(source), new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			TestUi.Click(TMainForm.Instance, "mnuDelete_Click");

			Assert.Equal(0, room.RoomController.SourceList.Count);
		}

		[Fact]
		public void ClickOnASourceTakesTheKeyboardFromTheGroupsPanelForDel()
		{
			TRoom room = TestRooms.NewMainRoom("KeySrc");
			TestRooms.AddSource(room, "CD", 1);
			string path = System.IO.Path.GetTempFileName();
			TMainForm.Instance.SaveInstallation(TMainForm.Instance.ActiveInstallation, path);
			// the keyboard goes only to a window that is shown
			TMainForm main = (TMainForm)Activator.CreateInstance(typeof(TMainForm), true);
			main.Show();
			TInstallationDefinition opened = main.OpenInstallation(path);
			((Control)TestUi.Field(TestUi.Field(main, "m_GroupList"), "m_groupListView")).Focus();
			// Focus starts on the groups list view, and the fact expects the mouse-down on the
			// source's picture to move it to the draw area.
			main.ActiveDrawArea.ProductSelect_MouseDown(FindProductImage(main.ActiveDrawArea, opened.GetMainRoom().AllSources[0]), new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			// Focus is read before the window is disposed.
			bool focused = main.ActiveDrawArea.Focused;
			main.Dispose();

			Assert.True(focused);
		}

		[Fact]
		public void FewerRoomBoxesThanTheLocalRoomsUseIsRefusedWithTheRuleResultsText()
		{
			TRoom mainRoom = TestRooms.NewMainRoom("RuleMain");
			// The local room takes room box 2 with the first room number, so a main controller
			// with one room box cannot serve it.
			TestRooms.AddRoom("RuleLoc", "LINE RECEIVER", delegate(Form form)
			{
				((ComboBox)TestUi.Field(form, "m_roomBoxNumberComboBox")).SelectedItem = 2;
				((ComboBox)TestUi.Field(form, "m_roomNumberComboBox")).SelectedIndex = 0;
			});
			TRuleResult refused = null;
			EditRoom(mainRoom, delegate(Form form)
			{
				EditDriver(form, delegate(Form properties)
				{
					((NumericUpDown)TestUi.Field(properties.Controls[2], "m_roomBoxesNumericUpDown")).Value = 1;
					// Lowering the room boxes to 1 is refused; entry 1 of the first rule result's
					// EmbeddedRules is the ChangeRoomBoxes check.
					TestUi.WhenShown(typeof(TRuleResultForm), delegate(Form result)
					{
						refused = (TRuleResult)((System.Collections.ArrayList)TestUi.Field(result, "m_ruleList"))[0];
						((Button)TestUi.Field(result, "m_okBtn")).PerformClick();
					}, delegate { ((Button)properties.AcceptButton).PerformClick(); });
					// the properties stay open after the refusal
					((Button)properties.CancelButton).PerformClick();
				});
				((Button)TestUi.Field(form, "m_cancelButton")).PerformClick();
			});

			Assert.Equal("The controller's advanced properties cannot be applied.", refused.FailReason);
			TRuleResult roomBoxes = (TRuleResult)refused.EmbeddedRules[1];
			Assert.Equal("ChangeRoomBoxes", roomBoxes.RuleName);
			Assert.StartsWith("The number of room boxes must be between 1", roomBoxes.FailReason);
			// After both dialogs are cancelled, the controller keeps its 2 room boxes.
			Assert.Equal(2, mainRoom.RoomController.ControllerDetails.RoomBoxes);
		}

		[Fact]
		public void NewDriverChosenForARoomUnplugsItsSources()
		{
			TRoom room = TestRooms.NewMainRoom("DrvMain");
			TSourceDevice source = TestRooms.AddSource(room, "CD", 1);
			EditRoom(room, delegate(Form form)
			{
				// Choosing LOEWE takes the room's sources off the controller and moves them to its
				// unplugged list.
				TestRooms.ChooseDriver(form, "LOEWE");
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			});

			Assert.Equal("LOEWE", room.RoomController.ProductDetails.ProductName);
			Assert.Equal(0, room.RoomController.SourceList.Count);
			Assert.Same(source, room.UnpluggedSourceList[0]);
		}

		#region Rooms and dialogs as a user works them
		/// <summary>
		/// Double-clicks the room in the draw area and works its dialog.
		/// </summary>
		internal static void EditRoom(TRoom room, TestUi.DialogHandler handler)
		{
			TestUi.WhenShown(typeof(TRoomCreationForm), handler, delegate
			{
				TestUi.Call(TMainForm.Instance.ActiveDrawArea, "RoomEdit_DoubleClick", TestRooms.RoomImage(room), EventArgs.Empty);
			});
		}

		/// <summary>
		/// The room dialog's Edit button; the driver's properties come in a plain dialog.
		/// </summary>
		internal static void EditDriver(Form roomForm, TestUi.DialogHandler handler)
		{
			// The driver's dialog is found by polling the open forms every 50 ms for a visible
			// form whose title ends in "Advanced Properties"; Tag marks it as handled, so the
			// handler runs once for each dialog.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.Visible && form.Text.EndsWith("Advanced Properties") && form.Tag == null)
					{
						form.Tag = "handled";
						handler(form);
						return;
					}
				}
			};
			timer.Start();
			try
			{
				TestUi.Click(roomForm, "m_editDriverButton_Click");
			}
			finally
			{
				// Stopping the timer in finally ends the polling even when the click throws.
				timer.Stop();
			}
		}

		/// <summary>
		/// The picture of a placed source or RCU in its room.
		/// </summary>
		internal static TProductImage ProductImage(object placed)
		{
			return FindProductImage(TMainForm.Instance.ActiveDrawArea, placed);
		}

		private static TProductImage FindProductImage(Control parent, object placed)
		{
			// Searches depth first, matching a picture by its source or its RCU; gives null when
			// no picture shows the product.
			foreach (Control control in parent.Controls)
			{
				TProductImage image = control as TProductImage;
				if (image != null && (image.Source == placed || image.RCU == placed))
					return image;
				image = FindProductImage(control, placed);
				if (image != null)
					return image;
			}
			return null;
		}

		/// <summary>
		/// Selects a source or RCU with the mouse and double-clicks it: the draw area asks the
		/// main window to edit it.
		/// </summary>
		private static void DoubleClick(TProductImage image)
		{
			TDrawArea drawArea = TMainForm.Instance.ActiveDrawArea;
			// A mouse-down and a mouse-up at 5,5 select the picture before its double-click
			// handler runs.
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
			drawArea.ProductSelect_MouseDown(image, click);
			drawArea.ProductSelect_MouseUp(image, click);
			TestUi.Call(drawArea, "ProductEdit_DoubleClick", image, EventArgs.Empty);
		}

		private static Control RcuProperties(Form rcuForm)
		{
			// The properties control comes from the details object that the form holds.
			return ((TRcuDetails)TestUi.Field(rcuForm, "m_Details")).AdvancedPropertiesControl;
		}

		private static string Property(TRoomControlUnit rcu, string key)
		{
			foreach (TKeyValuePair pair in rcu.RcuDetails.AdvancedPropertiesList)
			{
				if (pair.Key == key)
					return pair.Value;
			}
			// Gives null, not an empty string, when the RCU has no such key.
			return null;
		}
		#endregion
	}
}
