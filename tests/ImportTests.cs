/*
 * Imports room-definition text files through the main window and checks the installation built
 * from them. Each test writes its lines to a new temporary file with WriteFile. It hands that path
 * to ImportRoomDefinition on the shared main-window instance, which returns the installation, or
 * null when the file is refused. The second test also drives the shared room-definition parser
 * directly: it clears Complete, then calls SetPath, GetNextRoom and CloseFile in that order before
 * reading the parser's fields.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;
using Xunit;

namespace Ixtavo.Tests
{
	public class ImportTests
	{
		/// <summary>
		/// A customer block followed by two rooms separated by a blank line. The first is the main
		/// room with a dedicated amplifier, a group list, a time setting, two remote units and one
		/// input with a preset. The second is a non-main room with an interface position, a
		/// receiver controller and a remote block. Both tests read it, so editing it moves the
		/// counts and indexes they assert.
		/// </summary>
		private static readonly string[] ROOM_DEFINITION = new string[] {
			"CUSTOMER",
			"NAME \"Smith House\"",
			"PH \"\"",
			"STREET \"1 High St\"",
			"ID \"Demo installation\"",
			"END_CUS ",
			"ROOM_NAME \"Lounge\"",
			"  MAIN_ROOM TRUE",
			"  DEDICATED_AMP \"KairnPhono\"",
			"  CONTROLLER \"Intersekt8\"",
			"  VOLUME_LIMIT \"80\"",
			"  GLOBAL_OFF TRUE",
			"  GROUPS",
			"  \"Down Stairs\",\"Up\",",
			"  TIME \"45s\"",
			"  RCUS",
			"  RCU",
			"    RCU_SERIAL \"12345\"",
			"    RCU_FLAGS \"IR\", \"WATCHDOG\"",
			"  END_RCU",
			"  RCU",
			"    RCU_SERIAL \"12346\"",
			"    RCU_FLAGS \"TRAP\"",
			"  END_RCU",
			"  END_RCUS",
			"  INPUT \"CD\"",
			"    INDEX 1",
			"    COUNTRY \"UK\"",
			"    DEVICE \"Sondek CD12\"",
			"    TYPE \"CD\"",
			"    DEFAULT_MODE \"Normal\"",
			"    MODES \"Repeat\"",
			"    PRESETS 1",
			"    P1 938 ,\"Radio4\",FM",
			"  END_INPUT",
			"END_ROOM",
			"",
			"ROOM_NAME \"Kitchen\"",
			"  MAIN_ROOM FALSE",
			"  INTERFACE_POSITION \"BOX 1\", \"ROOM 2\"",
			"  CONTROLLER \"Local Receiver\"",
			"  RS232",
			"  GROUPS",
			"  \"Down Stairs\",",
			"  REMOTE",
			"    INPUT \"TV\"",
			"    DEVICE \"Loewe\"",
			"    END_INPUT",
			"    -",
			"  END_REMOTE",
			"END_ROOM"
		};

		/// <summary>
		/// Reading TestData.Folder copies the data folder and sets the data environment variable on
		/// first use, so this must happen before the main window is touched; the value itself is
		/// not used.
		/// </summary>
		public ImportTests()
		{
			string folder = TestData.Folder;
		}

		private static string WriteFile(string[] lines)
		{
			// A GUID file name in the temporary folder gives each call its own file, so no test
			// reads another's input.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllLines(path, lines);
			return path;
		}

		[Fact]
		public void RoomDefinitionBuildsItsRoomsWithSourcesRcusAndGroups()
		{
			TInstallationDefinition installation = TMainForm.Instance.ImportRoomDefinition(WriteFile(ROOM_DEFINITION));

			Assert.Equal("Smith House", installation.InstallationName);
			Assert.Equal(2, installation.RoomList.Count);
			TRoom lounge = installation.GetMainRoom();
			Assert.Equal("Lounge", lounge.RoomName);
			// The dedicated amplifier named in the file is folded into the controller's product
			// name here.
			Assert.Equal("INTERSEKT8 Kairn Phono", lounge.RoomController.ProductDetails.ProductName);
			Assert.Equal("Sondek CD12", ((TSourceDevice)lounge.RoomController.SourceList[0]).ProductDetails.ProductName);
			// The source's ModeCheckList has two entries after the file names one mode, and only
			// the second is ticked.
			Assert.Equal(new object[] {false, true}, ((TSourceDevice)lounge.RoomController.SourceList[0]).SourceDetails.ModeCheckList.ToArray());
			// The preset's 938 in the file is read as a frequency of 93800, that is 938 × 100.
			Assert.Equal(93800, lounge.Presets.Presets[0].AerialFrequency);
			Assert.Equal(2, lounge.RcuList.Count);
			// Index 0 of a unit's advanced properties holds its serial, so the second unit shows
			// 12346.
			Assert.Equal("12346", lounge.RcuList[1].RcuDetails.AdvancedPropertiesList[0].Value);
			// Index 5 holds the room's TIME value: 45s in the file appears as 45 sec, on the
			// second unit as well.
			Assert.Equal("45 sec", lounge.RcuList[1].RcuDetails.AdvancedPropertiesList[5].Value);
			// the file's sixth setting, the second unit's lone TRAP flag, goes to the first unit
			Assert.Equal("True", lounge.RcuList[0].RcuDetails.AdvancedPropertiesList[3].Value);
			// the RCU dialog's properties show GLOBAL_OFF TRUE ticked
			Control properties = TRcuFactory.Instance.CreateRcuProperties(lounge.RcuList[1].RcuDetails, installation);
			// m_GlobalOffEnable is a private field of the properties control, read by reflection
			// through TestUi.Field.
			Assert.True(((CheckBox)TestUi.Field(properties, "m_GlobalOffEnable")).Checked);
			TGroup down = lounge.RoomController.ControllerDetails.Groups[0];
			Assert.Equal("Down Stairs", down.Name);
			// Both ROOM blocks list Down Stairs, so the group holds both rooms, in file order.
			Assert.Equal(new object[] {"Lounge", "Kitchen"}, down.Rooms.ToArray());
			TRoom kitchen = installation.RoomList[1];
			Assert.Equal("Kitchen", kitchen.RoomName);
			Assert.False(kitchen.IsMainRoom);
			Assert.Equal("LINE RECEIVER", kitchen.RoomController.ProductDetails.ProductName);
		}

		[Fact]
		public void Intersekt8TakesItsDedicatedAmplifierAndTheNextFileCountsItsOwnBoxes()
		{
			// This file has no second room in BOX 1; its non-main room sits in BOX 2.
			TInstallationDefinition installation = TMainForm.Instance.ImportRoomDefinition(WriteFile(new string[] {
				"CUSTOMER", "NAME \"Jones\"", "END_CUS",
				"ROOM_NAME \"Hall\"", "  MAIN_ROOM TRUE", "  DEDICATED_AMP \"AV System Controller\"", "  CONTROLLER \"Intersekt8\"", "END_ROOM",
				"", "ROOM_NAME \"Study\"", "  MAIN_ROOM FALSE", "  INTERFACE_POSITION \"BOX 2\", \"ROOM 1\"", "  CONTROLLER \"Local Receiver\"", "END_ROOM"}));
			TRoom hall = installation.GetMainRoom();
			// With this amplifier the product name stays the plain controller name, and the
			// amplifier is kept separately in ControllerDetails.
			Assert.Equal("INTERSEKT 8", hall.RoomController.ProductDetails.ProductName);
			Assert.NotNull(hall.RoomController.ControllerDetails.DedicatedAmplifier);

			TMainForm.Instance.ImportRoomDefinition(WriteFile(ROOM_DEFINITION));
			// RoomBoxes reads 1 from this file's single BOX 1 room, with nothing carried over from
			// the previous file's BOX 2.
			Assert.Equal(1, TRoomDefFileParser.Instance.RoomBoxes);

			// a Kisto amplifier read before an Intersekt 8 is merged into the controller's name
			TRoomDefFileParser parser = TRoomDefFileParser.Instance;
			// The parser is the shared instance the imports above used, so its Complete flag is
			// cleared before it is pointed at a new file.
			parser.Complete = false;
			parser.SetPath(WriteFile(new string[] {"CUSTOMER", "END_CUS", "ROOM_NAME \"Den\"", "  MAIN_ROOM TRUE", "  DEDICATED_AMP \"Intersekt 8 Kisto\"", "  CONTROLLER \"Intersekt8\"", "END_ROOM"}));
			parser.GetNextRoom();
			parser.CloseFile();
			// After one room is read, the amplifier's suffix is part of the controller name and
			// DedicatedAmp is null, so no separate amplifier remains.
			Assert.Equal("INTERSEKT8 Kisto", parser.Controller);
			Assert.Null(parser.DedicatedAmp);
		}

		[Fact]
		public void FileThatIsNotARoomDefinitionIsRefused()
		{
			// Room lines with no CUSTOMER block make the import return null instead of an
			// installation.
			Assert.Null(TMainForm.Instance.ImportRoomDefinition(WriteFile(new string[] { "ROOM_NAME \"Lounge\"", "END_ROOM" })));
		}
	}
}
