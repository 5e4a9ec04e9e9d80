/*
 * Tests the installation model and the table compiler directly, with no GUI. Catalogue registers a
 * test controller and a CD source in the factory singletons, at most once per run. Installation
 * builds a main room with that CD on port 1 on top of it. Most tests then check a TRuleResult:
 * Pass or Fail, with RuleName and FailReason. Others check a save and reload, or compiler output
 * read from the test copy of the data folder. The map-file test swaps the shared compiler's map
 * file and restores it in a finally block, so later tests still see the shipped map.
 */
using System;
using System.Collections;
using System.IO;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.Compiler;
using Xunit;

namespace Ixtavo.Tests
{
	/// <summary>
	/// The installation model (010) and the data-table compiler (011), on the test run's copy of
	/// the shipped data folder.
	/// </summary>
	public class ModelTests
	{
		private const string CONTROLLER = "TEST MAIN";
		private const string SOURCE = "TESTCD";

		/// <summary>
		/// Reading TestData.Folder points the data store at the test copy before any factory reads
		/// its path.
		/// </summary>
		public ModelTests()
		{
			string folder = TestData.Folder;
		}

		/// <summary>
		/// A main-room driver with one room box of two sockets and two enabled ports, no subzone,
		/// put into the controller catalogue; and a CD source put into the source catalogue.
		/// </summary>
		private static TProductDetails Catalogue(out TProductDetails sourceProduct)
		{
			TProductDetails controllerProduct = new TProductDetails(CONTROLLER, TProductDetails.ItemTypes.Driver, "");
			// A null result means the controller is not yet in the catalogue. The factories are
			// shared singletons, so later calls reuse the first registration.
			if (TControllerFactory.Instance.CreateControllerDetails(controllerProduct) == null)
			{
				TControllerDetails details = new TControllerDetails();
				details.ProductName = CONTROLLER;
				details.IsAllowedInMain = true;
				details.SocketsPerRoomBox = 2;
				// Two sockets on room box 1, matching SocketsPerRoomBox.
				for (int socketNumber = 1; socketNumber <= 2; socketNumber++)
				{
					TControllerRoomSocket socket = new TControllerRoomSocket();
					socket.RoomBoxNumber = 1;
					socket.RoomSocketNumber = socketNumber;
					details.RoomSocketsList.Add(socket);
				}
				for (int portNumber = 1; portNumber <= 2; portNumber++)
				{
					// Ports 1 and 2, both enabled, with no source plugged in.
					details.ControllerPorts.Add(new TControllerPort(null, portNumber, "", true, new ArrayList()));
				}
				TControllerFactory.Instance.AddController(details);
			}

			sourceProduct = new TProductDetails(SOURCE, TProductDetails.ItemTypes.Source, "");
			// Registered the same way, only when the source catalogue does not know the model yet.
			if (TSourceFactory.Instance.GetSourceDetails(sourceProduct) == null)
			{
				TSourceDetails source = new TSourceDetails();
				source.SourceType = "CD";
				source.SourceModel = SOURCE;
				source.SourceName = "CD";
				source.PeldevioSource = true;
				source.IsAllowedInMain = true;
				source.IsAllowedInLocal = true;
				TSourceFactory.Instance.AddSource(source);
			}
			return controllerProduct;
		}

		/// <summary>
		/// A new installation whose main room "Lounge" has the test controller and a CD on port 1.
		/// </summary>
		private static TInstallationDefinition Installation(out TProductDetails sourceProduct)
		{
			TProductDetails controllerProduct = Catalogue(out sourceProduct);
			TInstallationDefinition installation = (TInstallationDefinition)TDocumentBaseXmlManager.NewDocument(typeof(TInstallationDefinition));
			TRoom room = new TRoom("Lounge", true);
			TController controller = TControllerFactory.Instance.CreateController(TControllerFactory.Instance.CreateControllerDetails(controllerProduct), controllerProduct);
			Assert.True(room.SetRoomController(installation, controller, false).Pass);
			// The rule check runs before the room joins RoomList, because the rule compares the
			// room against the rooms already in the list.
			Assert.True(TInstallationDefinitionRulesController.Instance.RoomCanBeAddedToInstallation(installation, room).Pass);
			installation.RoomList.Add(room);
			// Takes port 1, so tests that add a second source find that port busy.
			Assert.True(room.AddSource(null, TSourceFactory.Instance.LoadSourceDetails(sourceProduct), sourceProduct, 1, 0).Pass);
			return installation;
		}

		[Fact]
		public void InstallationSavedAndLoadedKeepsSourcesOnTheirPorts()
		{
			TProductDetails sourceProduct;
			TInstallationDefinition installation = Installation(out sourceProduct);
			// A unique name in the test folder, so runs do not overwrite each other's files.
			string path = TestData.Folder + "ModelTests-" + Guid.NewGuid().ToString("N") + ".xml";

			TDocumentBaseXmlManager.Save(installation, path);
			TInstallationDefinition loaded = (TInstallationDefinition)TDocumentBaseXmlManager.Load(path, typeof(TInstallationDefinition));

			TRoom room = loaded.GetMainRoom();
			Assert.Equal("Lounge", room.RoomName);
			TController controller = room.RoomController;
			Assert.Equal(CONTROLLER, controller.ProductDetails.ProductName);
			Assert.Equal(1, controller.SourceList.Count);
			Assert.Equal("CD", controller.SourceList[0].SourceDetails.SourceName);
			// The port holds the very source object of the list, so unplugging frees the port.
			Assert.Same(controller.SourceList[0], controller.ControllerDetails.ControllerPorts[0].Source);
			// The reloaded source is found on port 1, the port it was saved on.
			Assert.Equal(1, controller.GetPortNumber(controller.SourceList[0]));
			controller.UnplugSource(controller.SourceList[0]);
			Assert.Equal(0, controller.SourceList.Count);
			Assert.Null(controller.ControllerDetails.ControllerPorts[0].Source);
		}

		[Fact]
		public void SourceOnATakenPortIsRefusedAndOnAFreePortAccepted()
		{
			TProductDetails sourceProduct;
			TInstallationDefinition installation = Installation(out sourceProduct);
			TRoom room = installation.GetMainRoom();
			TSourceDetails details = TSourceFactory.Instance.LoadSourceDetails(sourceProduct);
			details.SourceName = "CD2";
			TSourceDevice second = TSourceFactory.Instance.CreateSource(details, sourceProduct);

			// Port 1 already holds the CD from Installation, so the same device is refused there.
			TRuleResult taken = room.AddSource(second, details, sourceProduct, 1, 0);
			Assert.True(taken.Fail);
			Assert.Equal("SourceValidForRoom", taken.RuleName);
			// -1 means the refused device sits on no port.
			Assert.Equal(-1, room.RoomController.GetPortNumber(second));

			Assert.True(room.AddSource(second, details, sourceProduct, 2, 0).Pass);
			Assert.Equal(2, room.RoomController.GetPortNumber(second));
		}

		[Fact]
		public void RcuIsRefusedInASubzoneTheControllerLacksAndAcceptedInTheZone()
		{
			TProductDetails sourceProduct;
			TRoom room = Installation(out sourceProduct).GetMainRoom();
			TRcuDetails details = new TRcuDetails();
			details.ProductName = "TESTRCU";
			// The test controller was built without a subzone, so an RCU flagged for a subzone is
			// refused.
			details.InSubzone = true;
			TProductDetails rcuProduct = new TProductDetails("TESTRCU", TProductDetails.ItemTypes.RCU, "");

			TRuleResult subzone = room.AddRcu(TRcuFactory.Instance.CreateRcu(details, rcuProduct));
			Assert.True(subzone.Fail);
			Assert.Equal("RcuValidForSubzone", subzone.RuleName);
			Assert.Equal(0, room.RcuList.Count);

			// The same details, moved to the zone, give a new RCU that is accepted.
			details.InSubzone = false;
			Assert.True(room.AddRcu(TRcuFactory.Instance.CreateRcu(details, rcuProduct)).Pass);
			Assert.Equal(1, room.RcuList.Count);
		}

		[Fact]
		public void RcuIsRefusedInTheZoneOfARoomUnderRs232Control()
		{
			TProductDetails sourceProduct;
			TRoom room = Installation(out sourceProduct).GetMainRoom();
			// With RS232 control set on the room, an RCU is refused even in the zone.
			room.RS232Control = true;
			TRcuDetails details = new TRcuDetails();
			details.ProductName = "TESTRCU";

			TRuleResult zone = room.AddRcu(TRcuFactory.Instance.CreateRcu(details, new TProductDetails("TESTRCU", TProductDetails.ItemTypes.RCU, "")));
			Assert.Equal("RcuValidForZone", zone.RuleName);
			Assert.Contains("under RS232 control", zone.FailReason);
			Assert.Equal(0, room.RcuList.Count);
		}

		[Fact]
		public void DuplicateRoomNameIsRefusedAndANewNameAccepted()
		{
			TProductDetails sourceProduct;
			TInstallationDefinition installation = Installation(out sourceProduct);
			TInstallationDefinitionRulesController rules = TInstallationDefinitionRulesController.Instance;

			// "LOUNGE" clashes with the existing "Lounge", so the name check ignores case.
			TRuleResult duplicate = rules.RoomNameUnique(installation.RoomList, "LOUNGE", new TRoom("LOUNGE", false));
			Assert.True(duplicate.Fail);
			// The reason shown to the user does not begin with the rule name.
			Assert.False(duplicate.FailReason.StartsWith("RoomNameUnique:"));
			Assert.True(rules.RoomNameUnique(installation.RoomList, "Kitchen", new TRoom("Kitchen", false)).Pass);
			// A room keeping its own name passes, because it is not compared with itself.
			Assert.True(rules.RoomNameUnique(installation.RoomList, "Lounge", installation.GetMainRoom()).Pass);
			// Kitchen1 passes, while Kitchen12 and Kit-1 fail.
			Assert.True(rules.RoomNameValid("Kitchen1").Pass);
			Assert.True(rules.RoomNameValid("Kitchen12").Fail);
			Assert.True(rules.RoomNameValid("Kit-1").Fail);
		}

		[Fact]
		public void CompilerReadsTheShippedDataFiles()
		{
			TCompiler compiler = TCompiler.Instance;

			Assert.Equal("0123", compiler.RCUSoftwareVersion);
			Assert.Equal(3, compiler.GetTableNames().Count);
			Assert.Equal(0x8000, compiler.GetAddress("driver_addr"));
			// Called before RCUVersionNumber is read.
			compiler.GetRCUCodeVersion();
			Assert.Equal("2.91", compiler.RCUVersionNumber);
		}

		[Fact]
		public void MapFileAddressAtTheEndOfItsLineKeepsItsLastDigit()
		{
			// The address is the last text on its line, followed directly by the line break.
			File.WriteAllText(TestData.Folder + "MAPFILE_NOBLANK.txt", "VERSION 0123\r\ndriver_addr 0x8000\r\n");
			TCompiler compiler = TCompiler.Instance;
			// The original map file name is kept so the finally block can reload the shipped map
			// for the other tests.
			string shipped = compiler.MapFilename;
			try
			{
				compiler.MapFilename = "MAPFILE_NOBLANK.txt";
				compiler.ReadMapFile();
				Assert.Equal(0x8000, compiler.GetAddress("driver_addr"));
			}
			finally
			{
				compiler.MapFilename = shipped;
				compiler.ReadMapFile();
			}
		}

		[Fact]
		public void DataTableCompilesToS2Records()
		{
			TDataTable table = new TDataTable("testtable");
			table.AddEntry(new TTableEntry("a", "three bytes", 3, new byte[] {1, 2, 3}));
			byte[] twenty = new byte[20];
			for (int i = 0; i < twenty.Length; i++)
			{
				twenty[i] = (byte)i;
			}
			table.AddEntry(new TTableEntry("b", "twenty bytes", 20, twenty));

			// Base address 0x8000. The 3-byte and 20-byte entries are laid out one after the
			// other, 23 bytes in all.
			ArrayList records = table.Compile(0x8000, true);

			// 16 bytes per record: count 0x14 = 4 + 16, address 0x008000, data, then the one's
			// complement of the byte sum; the last 7 bytes follow at 0x008010.
			Assert.Equal(2, records.Count);
			Assert.Equal("S214008000010203000102030405060708090A0B0C17", records[0]);
			// The 7 remaining bytes give a count of 0x0B, which is 4 + 7.
			Assert.Equal("S20B0080100D0E0F10111213F4", records[1]);
			// Accepts the table XML under either path form of the Debug\Tables folder.
			Assert.True(File.Exists(TestData.Folder + @"Debug\Tables\testtable.xml") || File.Exists(Path.Combine(Path.Combine(TestData.Folder + "Debug", "Tables"), "testtable.xml")));
		}
	}
}
