/*
 * Drives the main window's design features through their menu and dialog handlers, as a user
 * would, and checks the model each one leaves behind. TestUi.WhenShown pairs a handler with an
 * action: the handler answers the dialog that the action opens, and nested pairs answer dialogs
 * opened from inside another dialog. TestRooms and the private NewGroup build the rooms and
 * groups. Every test shares TMainForm.Instance and its active installation, so most start a new
 * installation, either directly or through TestRooms.NewMainRoom. The helpers at the end fill in
 * dialogs and read back the values the tests compare.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;
using Xunit;

namespace Ixtavo.Tests
{
	/// <summary>
	/// The design jobs beside placing: the room library, the magnifier, zoom, tuner presets,
	/// main-room sources and groups.
	/// </summary>
	public class LibraryTests
	{
		/// <summary>
		/// Reading TestData.Folder copies the data folder and sets IXTAVO2_DATA on first use, so
		/// the data store reads the test copy; the value itself is unused.
		/// </summary>
		public LibraryTests()
		{
			string folder = TestData.Folder;
		}

		[Fact]
		public void RoomAddedToTheLibraryIsPlacedAgainWithItsSourceAndDeletedFromTheItemsArea()
		{
			TMainForm main = TMainForm.Instance;
			TRoom room = TestRooms.NewMainRoom("LibMain");
			TestRooms.AddSource(room, "CD", 1);
			// Puts the local room into a group of the main room, so the test can check that this
			// membership is not carried into the library copy.
			NewGroup(TestRooms.AddRoom("LibLoc", "LINE RECEIVER", null));
			main.ActiveDrawArea.SelectedRoom = room;
			// Adding to the library creates a Room product named after the room, which the items
			// area can then drop.
			TestUi.Click(main.ActiveDrawArea, "mnuAddToLib_Click");
			TProductDetails product = TProducts.Instance.GetProduct("LibMain", TProductDetails.ItemTypes.Room);
			Assert.NotNull(product);

			// a main room goes into an installation that has none yet; its source is confirmed first
			TInstallationDefinition other = main.NewInstallation();
			// The drop onto the new installation's draw area raises both dialogs, and both
			// handlers are registered before it happens, so each dialog is answered with OK.
			TestUi.WhenShown(typeof(TRoomCreationForm), delegate(Form form)
			{
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate
			{
				TestUi.WhenShown(typeof(TSourceConfigurationForm), delegate(Form form)
				{
					((Button)TestUi.Field(form, "m_OkBtn")).PerformClick();
				}, delegate { main.ActiveDrawArea.TDrawArea_DragDrop(main.ActiveDrawArea, TestRooms.Drop(product)); });
			});
			// The placed room keeps the library room's name and is the new installation's main
			// room.
			Assert.Equal("LibMain", other.GetMainRoom().RoomName);
			Assert.Equal("CD", ((TSourceDevice)other.GetMainRoom().RoomController.SourceList[0]).SourceDetails.SourceName);
			// the local room stayed behind: no socket or group of the library room names it
			TControllerDetails controller = other.GetMainRoom().RoomController.ControllerDetails;
			// The library copy keeps its sockets, but none of them names LibLoc.
			foreach (TControllerRoomSocket socket in controller.RoomSocketsList)
				Assert.Null(socket.RoomName);
			// Group 0 survives in the copy, but its room list is empty.
			Assert.Equal(0, controller.Groups[0].Rooms.Count);

			// Deleting from the items area asks for confirmation; answering Yes removes the entry
			// from both the product list and the room library.
			main.ItemsArea.SelectedItem = product;
			TestUi.WhenShown(TestUi.MessageBoxType, delegate(Form form) { TestUi.Answer(form, DialogResult.Yes); }, delegate { TestUi.Click(main.ItemsArea, "mnuDelete_Click"); });
			Assert.Null(TProducts.Instance.GetProduct("LibMain", TProductDetails.ItemTypes.Room));
			Assert.Null(TRoomLibrary.Instance.GetRoom(product));
		}

		[Fact]
		public void MagnifierFollowsTheSelectedRoomUntilARoomIsLockedToIt()
		{
			TRoom mainRoom = TestRooms.NewMainRoom("MagMain");
			TRoom localRoom = TestRooms.AddRoom("MagLoc", "LINE RECEIVER", null);
			TDrawArea drawArea = TMainForm.Instance.ActiveDrawArea;
			TMagnifierView magnifier = (TMagnifierView)TestUi.Field(TMainForm.Instance, "m_Magnifier");

			drawArea.SelectedRoom = mainRoom;
			// Locks the main room while it is selected; the next selection change must not move
			// the magnifier.
			TestUi.Click(drawArea, "mnuLockToMagnifier_Click");
			drawArea.SelectedRoom = localRoom;
			Assert.True(magnifier.ViewLocked);
			Assert.Same(mainRoom, Magnified(magnifier));

			// unlocked from the magnifier's own menu
			TestUi.Click(magnifier, "LockClicked");
			// The room is selected again after unlocking, so the magnifier picks it up.
			drawArea.SelectedRoom = localRoom;
			Assert.Same(localRoom, Magnified(magnifier));
		}

		[Fact]
		public void ZoomSetsTheDrawAreaScaleOrSizeToWidth()
		{
			TMainForm.Instance.NewInstallation();
			TDrawArea drawArea = TMainForm.Instance.ActiveDrawArea;

			// rad75 sets a scale of 0.75 and turns size to width off.
			Zoom("rad75");
			Assert.Equal(0.75, drawArea.Zoom);
			Assert.False(drawArea.SizeToWidth);
			Zoom("radWidth");
			Assert.True(drawArea.SizeToWidth);

			// OK keeps size to width, also where the width gives a scale that has its own choice
			drawArea.Zoom = 1.0;
			// Passing null opens the dialog and presses OK without touching any radio button.
			Zoom(null);
			Assert.True(drawArea.SizeToWidth);
		}

		[Fact]
		public void TunerPresetsChosenInTheRoomDialogStayWithTheRoom()
		{
			TRoom room = TestRooms.NewMainRoom("PreMain");
			// Filled inside the preset handler, because the list box can only be read before OK
			// closes the form.
			object[] shown = null;
			TMainForm.Instance.ActiveDrawArea.SelectedRoom = room;
			TestUi.WhenShown(typeof(TRoomCreationForm), delegate(Form form)
			{
				// Opened from the room dialog's preset button. Choosing the UK table fills the
				// list before Jazz is added, and the expected lists put those two presets ahead of
				// it.
				TestUi.WhenShown(typeof(TSourcePresetForm), delegate(Form presets)
				{
					((ListBox)TestUi.Field(presets, "m_tableListBox")).SelectedItem = "UK";
					TestUi.Click(presets, "m_selectPresetButton_Click");
					TestUi.WhenShown(typeof(TEditPresetForm), delegate(Form preset)
					{
						((RadioButton)TestUi.Field(preset, "m_aerialRadioButton")).Checked = true;
						FillPreset(preset, "Jazz", "102.2");
					}, delegate { TestUi.Click(presets, "m_addButton_Click"); });
					// an edit shows the new name in the list
					ListBox current = (ListBox)TestUi.Field(presets, "m_presetsListBox");
					// Selecting Jazz makes the edit act on it. The new name replaces it in place,
					// so Blues stays third.
					current.SelectedItem = "Jazz";
					TestUi.WhenShown(typeof(TEditPresetForm), delegate(Form preset) { FillPreset(preset, "Blues", "102.2"); },
						delegate { TestUi.Click(presets, "m_editButton_Click"); });
					// Copies the items before OK, while the form is still open.
					shown = new ArrayList(current.Items).ToArray();
					((Button)TestUi.Field(presets, "m_okButton")).PerformClick();
				}, delegate { TestUi.Click(form, "m_presetButton_Click"); });
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate { TestUi.Click(TMainForm.Instance.ActiveDrawArea, "mnuEdit_Click"); });

			// The list and the room both end with Blues, so the edit renamed Jazz rather than
			// adding a fourth preset.
			Assert.Equal(new object[] {"Radio4", "Radio3", "Blues"}, shown);
			Assert.Equal(new string[] {"Radio4", "Radio3", "Blues"}, PresetNames(room.Presets));
			Assert.Equal(TPreset.PresetType.Aerial, room.Presets.Presets[2].SelectedType);
			// 102.2 typed in MHz is stored as 102200, which is 102.2 × 1000.
			Assert.Equal(102200, room.Presets.Presets[2].AerialFrequency);
		}

		[Fact]
		public void PresetAddedInTheLibraryPanelIsKeptInPresetLibraryXml()
		{
			TPresetLibraryForm panel = (TPresetLibraryForm)TestUi.Field(TMainForm.Instance, "m_PresetLibrary");
			TreeView tree = (TreeView)TestUi.Field(panel, "m_presetsTreeView");
			// The new table node becomes the tree's selected node, and its label starts in edit
			// mode.
			TestUi.Click(panel, "m_contextMenuAddTable_Click");
			// the new table's label is being edited; the user names it
			TreeNode table = tree.SelectedNode;
			// Both label-edit handlers are called, as the tree would call them, to name the table
			// Lib8.
			TestUi.Call(panel, "m_presetsTreeView_BeforeLabelEdit", tree, new NodeLabelEditEventArgs(table));
			TestUi.Call(panel, "m_presetsTreeView_AfterLabelEdit", tree, new NodeLabelEditEventArgs(table, "Lib8"));
			// The table is selected again, so the preset is added under it.
			tree.SelectedNode = table;
			TestUi.WhenShown(typeof(TEditPresetForm), delegate(Form preset) { FillPreset(preset, "Jazz", "102.2"); },
				delegate { TestUi.Click(panel, "m_contextMenuAddPreset_Click"); });

			TPresetTable saved = null;
			// Reads the file back from disk, so the test proves the panel saved the table and not
			// only kept it in memory.
			foreach (TPresetTable candidate in TPresetLibrary.TPresetLibrarySerializationHelper.Deserialize(TDataStore.Instance.FullPath + "PresetLibrary.xml").PresetTables)
			{
				if (candidate.Name == "Lib8")
					saved = candidate;
			}
			Assert.Equal(new string[] {"Jazz"}, PresetNames(saved));
			Assert.Equal(102200, saved.Presets[0].AerialFrequency);
		}

		[Fact]
		public void MainRoomSourceUncheckedForALocalRoomIsNotShared()
		{
			TRoom mainRoom = TestRooms.NewMainRoom("SrcMain");
			TestRooms.AddSource(mainRoom, "CD", 1);
			// This delegate runs inside the room dialog before its OK. It opens the main-room
			// sources list and unticks entry 0, the CD, which is the only source.
			TRoom localRoom = TestRooms.AddRoom("SrcLoc", "LINE RECEIVER", delegate(Form form)
			{
				TestUi.WhenShown(typeof(TMainRoomSourcesForm), delegate(Form sources)
				{
					((CheckedListBox)TestUi.Field(sources, "m_MainRoomSourceList")).SetItemChecked(0, false);
					((Button)TestUi.Field(sources, "m_OKButton")).PerformClick();
				}, delegate { TestUi.Click(form, "m_mainRoomSourcesButton_Click"); });
			});

			// The unticked CD is not shared with the local room; it moves to the unselected list
			// instead.
			Assert.Equal(0, localRoom.MainRoomSourceList.Count);
			Assert.Equal("CD", ((TSourceDevice)localRoom.UnselectedMainRoomSourceList[0]).SourceDetails.SourceName);
		}

		[Fact]
		public void GroupMadeInTheGroupListHoldsTheRoomsChosenForIt()
		{
			TRoom mainRoom = TestRooms.NewMainRoom("GrpMain");
			TRoom localRoom = TestRooms.AddRoom("GrpLoc", "LINE RECEIVER", null);
			// the list follows the installation: it knows the main room added a moment ago
			NewGroup(localRoom);

			// The new group is stored in the main room's controller under the default name GROUP1.
			TGroup group = mainRoom.RoomController.ControllerDetails.Groups[0];
			Assert.Equal("GROUP1", group.Name);
			// Group members are held as room names, while NewGroup selects the TRoom object itself
			// in the edit dialog.
			Assert.Equal(new object[] {"GrpLoc"}, group.Rooms.ToArray());

			// the room renamed in its dialog stays in the group under its new name only
			DesignTests.EditRoom(localRoom, delegate(Form form)
			{
				((TextBox)TestUi.Field(form, "m_nameTextBox")).Text = "GrpNew";
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			});
			// Renaming replaces the old name in the group rather than adding a second entry.
			Assert.Equal(new object[] {"GrpNew"}, group.Rooms.ToArray());

			// a new driver for the main room keeps its groups
			DesignTests.EditRoom(mainRoom, delegate(Form form)
			{
				// Switching drivers keeps the same group object, not a copy of it.
				TestRooms.ChooseDriver(form, "INTERSEKT8 Kairn Phono");
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			});
			Assert.Equal("INTERSEKT8 Kairn Phono", mainRoom.RoomController.ProductDetails.ProductName);
			Assert.Same(group, mainRoom.RoomController.ControllerDetails.Groups[0]);
		}

		[Fact]
		public void GroupControlledByTheSelectedRoomFollowsItsRenaming()
		{
			TestRooms.NewMainRoom("CtlMain");
			TRoom localRoom = TestRooms.AddRoom("CtlLoc", "LINE RECEIVER", null);
			TGroupListForm groups = (TGroupListForm)TestUi.Field(TMainForm.Instance, "m_GroupList");
			// Creates GROUP1, so the group control dialog has a group to offer.
			TestUi.Click(groups, "m_newButton_Click");
			TMainForm.Instance.ActiveDrawArea.SelectedRoom = localRoom;
			// Moves GROUP1 from the not-controlled list to the controlled list of the selected
			// local room.
			TestUi.WhenShown(typeof(TGroupControlForm), delegate(Form form)
			{
				((ListBox)TestUi.Field(form, "m_groupsNotControlledListBox")).SelectedItem = "GROUP1";
				TestUi.Click(form, "m_addButton_Click");
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate { TestUi.Click(TMainForm.Instance, "mnuGroupControl_Click"); });
			Assert.Equal(new object[] {"GROUP1"}, localRoom.ControlledGroupNames.ToArray());

			// Renames list item 0 through the label-edit handler; the room's controlled name
			// follows the new name.
			TestUi.Call(groups, "m_groupListView_AfterLabelEdit", TestUi.Field(groups, "m_groupListView"), new LabelEditEventArgs(0, "Kids"));
			Assert.Equal(new object[] {"Kids"}, localRoom.ControlledGroupNames.ToArray());

			// a list shown to the user has its handle; Mono selects only then
			ListView list = (ListView)TestUi.Field(groups, "m_groupListView");
			// The handle is read only to create it, so that the next line's selection takes
			// effect.
			IntPtr handle = list.Handle;
			list.Items[0].Selected = true;
			// Deleting, confirmed with Yes, removes the group from the controller and from the
			// room's controlled names.
			TestUi.WhenShown(TestUi.MessageBoxType, delegate(Form box) { TestUi.Answer(box, DialogResult.Yes); },
				delegate { TestUi.Click(groups, "m_deleteButton_Click"); });
			Assert.Equal(0, TMainForm.Instance.ActiveInstallation.GetMainRoom().RoomController.ControllerDetails.Groups.Count);
			Assert.Empty(localRoom.ControlledGroupNames);
		}

		[Fact]
		public void CancelClosesTheRoomDialogWithoutAddingARoom()
		{
			TInstallationDefinition installation = TMainForm.Instance.NewInstallation();
			TestUi.WhenShown(typeof(TRoomCreationForm), delegate(Form form)
			{
				((Button)TestUi.Field(form, "m_cancelButton")).PerformClick();
			}, delegate { TestUi.Click(TMainForm.Instance, "mnuAddRoom_Click"); });
			// Cancel leaves the new installation with no rooms.
			Assert.Equal(0, installation.RoomList.Count);
		}

		#region Dialogs filled in as a user fills them
		private static void Zoom(string choice)
		{
			TestUi.WhenShown(typeof(TZoomForm), delegate(Form form)
			{
				// With null, the dialog keeps whichever choice it opened with.
				if (choice != null)
					((RadioButton)TestUi.Field(form, choice)).Checked = true;
				Button ok = (Button)TestUi.Field(form, "btnOK");
				// OK must lie inside the form's client area, where the user can see and click it.
				Assert.True(form.ClientRectangle.Contains(ok.Bounds));
				ok.PerformClick();
			}, delegate { TestUi.Click(TMainForm.Instance, "mnuZoom_Click"); });
		}

		/// <summary>
		/// An FM aerial preset with the name and frequency in MHz.
		/// </summary>
		private static void FillPreset(Form form, string name, string frequency)
		{
			((TextBox)TestUi.Field(form, "m_nameTextBox")).Text = name;
			((CheckBox)TestUi.Field(form, "m_aerialCheckBox")).Checked = true;
			((TextBox)TestUi.Field(form, "m_aerialFrequencyTextBox")).Text = frequency;
			((Button)TestUi.Field(form, "m_okButton")).PerformClick();
		}

		/// <summary>
		/// Keeps the order of table.Presets. It needs a non-null table, because the loop reads
		/// table.Presets directly.
		/// </summary>
		private static string[] PresetNames(TPresetTable table)
		{
			ArrayList names = new ArrayList();
			foreach (TPreset preset in table.Presets)
				names.Add(preset.Name);
			// Typed as string so the result compares directly with the string arrays the tests
			// expect.
			return (string[])names.ToArray(typeof(string));
		}

		private static TRoom Magnified(TMagnifierView magnifier)
		{
			// The magnified room is read from the magnifier's private image view.
			return ((TRoomImageView)TestUi.Field(magnifier, "m_magnifiee")).Room;
		}
		#endregion

		#region Rooms built as a user builds them
		/// <summary>
		/// A new group of the Groups panel, edited to hold the room.
		/// </summary>
		private static void NewGroup(TRoom room)
		{
			// Opens a new group in the Groups panel and edits it to hold the given room.
			TGroupListForm groups = (TGroupListForm)TestUi.Field(TMainForm.Instance, "m_GroupList");
			// the panel is on screen in the program; Mono lists selected items only then
			IntPtr handle = ((Control)TestUi.Field(groups, "m_groupListView")).Handle;
			// Creates the group, then the edit button opens its dialog.
			TestUi.Click(groups, "m_newButton_Click");
			TestUi.WhenShown(typeof(TGroupEditForm), delegate(Form form)
			{
				((ListBox)TestUi.Field(form, "m_roomsNotInGroupListBox")).SelectedItem = room;
				TestUi.Click(form, "m_addButton_Click");
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate { TestUi.Click(groups, "m_editButton_Click"); });
		}
		#endregion
	}
}
