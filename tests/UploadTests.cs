using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.GUI;
using Peldevio.Ixtavo.UploadInterfaces;
using Xunit;

namespace Ixtavo.Tests
{
	/// <summary>
	/// Installation > Upload through TUploadForm, against the units the sio7232 stand-in simulates.
	/// </summary>
	public class UploadTests
	{
		private const string DRIVER_ID = "1";
		private const string RECEIVER_ID = "42";
		private const string VEKTO_ID = "0123-4567-89AB-CDEF";
		private const string LOUNGE_VEKTO_ID = "FEDC-BA98-7654-3210";
		private const string IR_TRANSLATOR_ID = "7";

		/// <summary>
		/// Stand-in hook: the last XML document a unit received completely.
		/// </summary>
		[DllImport("sio7232.dll")]
		private static extern int sio_sim_xml(int port, string id, StringBuilder buffer, int length);

		public UploadTests()
		{
			string folder = TestData.Folder;
			// Another test starts a second main window, which takes over the "commport" item.
			TPeldevioInfoRegistry.Instance.RegisterItems(TMainForm.Instance);
		}

		/// <summary>
		/// A new installation on the given COM port: the main room "Lounge" on the shipped
		/// INTERSEKT 8 with an AV 5103 dedicated amplifier and a VEKTO, and the local room "Kitchen"
		/// on a LINE RECEIVER with product ID 42 in box 1 socket 2 (the amplifier takes socket 1),
		/// holding a VEKTO and a non-Peldevio DVD on receiver port 2 behind IR translator 7,
		/// flasher 1.
		/// </summary>
		private static TInstallationDefinition Installation(int port, bool allowRoomSkip)
		{
			TUploadOptions options = ((TGeneralOptions)TMainForm.Instance.MainOptions).UploadOptions;
			options.ComPort = port;
			options.AllowRoomSkip = allowRoomSkip;
			TInstallationDefinition installation = TMainForm.Instance.NewInstallation();

			TRoom lounge = new TRoom("Lounge", true);
			Assert.True(lounge.SetRoomController(installation, Controller("INTERSEKT 8", TProductDetails.ItemTypes.Driver), false).Pass);
			Assert.True(lounge.SetDedicatedAmplifier(Controller("AV 5103", TProductDetails.ItemTypes.DedicatedAmp), lounge.RoomController.ControllerDetails, false).Pass);
			installation.RoomList.Add(lounge);
			AddVekto(lounge, LOUNGE_VEKTO_ID);

			TRoom kitchen = new TRoom("Kitchen", false);
			TController receiver = Controller("LINE RECEIVER", TProductDetails.ItemTypes.Receiver);
			receiver.ControllerDetails.AdvancedPropertiesList[0].Value = RECEIVER_ID;
			Assert.True(kitchen.SetRoomController(installation, receiver, false).Pass);
			kitchen.MainRoomConnectionBoxNumber = 1;
			kitchen.MainRoomConnectionRoomNumber = 2;
			installation.PlugInRoom(kitchen);

			AddVekto(kitchen, VEKTO_ID);

			TThirdPartyProductDefinition definition = new TThirdPartyProductDefinition();
			definition.SourceType = "DVD";
			definition.SourceModel = "Upload DVD " + Guid.NewGuid().ToString("N").Substring(0, 8);
			definition.CommandSet = new TCommandSet("12");
			TRc5Command play = new TRc5Command("Play");
			play.Command = "53";
			play.IrSequence.Add(new TIrSequenceKeyItem("Play", "53", 300, definition.CommandSet, false));
			definition.Rc5Commands.Add(play);
			TSourceDetails dvd = new TSourceDetails(definition.SourceType, definition.SourceModel, definition.SourceModel, false, true, true,
				new byte[8], 11, new byte[2], new byte[4], "", "", "", new byte[8], 11, new byte[2], new byte[4], "", "", "", false, 0, definition);
			TProductDetails dvdProduct = new TProductDetails(definition.SourceModel, TProductDetails.ItemTypes.Source, "");
			TProducts.Instance.Add(dvdProduct, dvd);
			Assert.True(kitchen.AddSource(null, TSourceFactory.Instance.LoadSourceDetails(dvdProduct), dvdProduct, 2, 0, IR_TRANSLATOR_ID, "1").Pass);
			return installation;
		}

		private static void AddVekto(TRoom room, string id)
		{
			TProductDetails vekto = new TProductDetails("VEKTO", TProductDetails.ItemTypes.RCU, "");
			TRcuDetails rcuDetails = TRcuFactory.Instance.CreateRcuDetails(vekto).Clone();
			rcuDetails.AdvancedPropertiesList[0].Value = id;
			Assert.True(room.AddRcu(TRcuFactory.Instance.CreateRcu(rcuDetails, vekto)).Pass);
		}

		private static TController Controller(string name, TProductDetails.ItemTypes type)
		{
			TProductDetails product = new TProductDetails(name, type, "");
			// A copy, as the Add room dialog takes: the catalogue's own entry stays as shipped.
			return TControllerFactory.Instance.CreateController(TControllerFactory.Instance.CreateControllerDetails(product).Clone(), product);
		}

		private static XmlDocument Held(int port, string id)
		{
			StringBuilder held = new StringBuilder(8192);
			Assert.True(sio_sim_xml(port, id, held, held.Capacity) > 0, "unit " + id + " holds no document");
			XmlDocument document = new XmlDocument();
			document.LoadXml(held.ToString());
			return document;
		}

		/// <summary>
		/// Opens the upload window with the command and clicks Continue, answering each message
		/// the window shows with OK and keeping its text. Each time the installation reports a
		/// pause, an error or the end and the window offers Continue, the step decides what to
		/// click. After a minute the window is closed.
		/// </summary>
		private static void Upload(TInstallationDefinition installation, TestUi.Command command, TestUi.DialogHandler step, ArrayList messages)
		{
			DateTime start = DateTime.Now;
			int[] statuses = new int[2];
			TestUi.WhenShown(typeof(TUploadErrorForm), delegate(Form message)
			{
				messages.Add(((Label)TestUi.Field(message, "m_messageLabel")).Text);
				message.Close();
			}, delegate
			{
				TestUi.WhenShown(typeof(TUploadForm), delegate(Form form)
				{
					// Counted after the window has handled each status: the count joins the window's
					// own handler, which Continue hands to the installation (whose first status may
					// come before Continue returns) and to the driver's uploader.
					FieldInfo handler = typeof(TUploadForm).GetField("m_StatusEventDelegate", BindingFlags.NonPublic | BindingFlags.Instance);
					handler.SetValue(form, Delegate.Combine((Delegate)handler.GetValue(form), new UploadStatusEventHandler(delegate { statuses[0]++; })));
					TestUi.Click(form, "m_ContinueButton_Click");
					Timer poll = new Timer();
					poll.Interval = 100;
					poll.Tick += delegate
					{
						UploadStatus status = installation.CurrentStatus;
						if (form.IsDisposed || !form.Visible || (DateTime.Now - start).TotalSeconds > 60)
						{
							poll.Stop();
							form.Close();
						}
						else if (statuses[0] != statuses[1] && ((Button)TestUi.Field(form, "m_ContinueButton")).Enabled
							&& (status == UploadStatus.Paused || status == UploadStatus.Error || status == UploadStatus.Complete))
						{
							statuses[1] = statuses[0];
							step(form);
						}
					};
					poll.Start();
				}, command);
			});
		}

		[Fact]
		public void UploadSendsEachUnitWhatTheInstallationHolds()
		{
			Environment.SetEnvironmentVariable("SIO7232_PORT21", "LR2:" + DRIVER_ID + ",LR2:" + RECEIVER_ID + ",RCU:" + VEKTO_ID + ",RCU:" + LOUNGE_VEKTO_ID
				+ ",IRT:" + IR_TRANSLATOR_ID);
			TInstallationDefinition installation = Installation(21, true);
			ArrayList messages = new ArrayList();
			ArrayList skip = new ArrayList();
			string status = null;

			// The pauses before each room, the first with a message, and before the non-Peldevio
			// sources offer Skip and Continue; the pause for the IR translator, Continue again,
			// which polls for it; the end, after the driver's own upload, OK.
			Upload(installation, delegate { TestUi.Click(TMainForm.Instance, "mnuUpload_Click"); }, delegate(Form form)
			{
				status = ((Label)TestUi.Field(form, "m_StatusLabel")).Text;
				skip.Add(((Button)TestUi.Field(form, "m_SkipButton")).Enabled);
				TestUi.Click(form, "m_ContinueButton_Click");
			}, messages);

			Assert.Equal("Upload Complete", status);
			Assert.Equal(new object[] {true, true, true, true, false}, skip.ToArray());
			Assert.Equal(new string[] {"Upload room Lounge"}, messages.ToArray());
			Assert.Equal("Lounge", Held(21, LOUNGE_VEKTO_ID).SelectSingleNode("/VEKTO/Room/@name").Value);
			Assert.Equal("RCU", Held(21, DRIVER_ID).SelectSingleNode("/LR2/ZoneRCU/@type").Value);

			// Again, for the non-Peldevio sources alone, as the draw area's Upload Non-Peldevio
			// opens it: only the new window reports, and only the IR translator's pause.
			messages.Clear();
			status = null;
			Upload(installation, delegate
			{
				TUploadForm form = new TUploadForm(installation);
				form.SelectType(installation.RoomList[1], null);
				form.ShowDialog();
			}, delegate(Form form)
			{
				status = ((Label)TestUi.Field(form, "m_StatusLabel")).Text;
				TestUi.Click(form, "m_ContinueButton_Click");
			}, messages);
			Assert.Equal("Upload Complete", status);
			Assert.Equal(new string[] {"Connect IR Device 7 or press Abort to stop upload"}, messages.ToArray());
			XmlDocument receiver = Held(21, RECEIVER_ID);
			Assert.Equal("RCU", receiver.SelectSingleNode("/LR2/ZoneRCU/@type").Value);
			Assert.Equal("Intersekt", receiver.SelectSingleNode("/LR2/MainController/@type").Value);
			XmlDocument vekto = Held(21, VEKTO_ID);
			Assert.Equal("Kitchen", vekto.SelectSingleNode("/VEKTO/Room/@name").Value);
			Assert.Equal("2", vekto.SelectSingleNode("/VEKTO/Source/@port").Value);
			XmlElement source = (XmlElement)Held(21, IR_TRANSLATOR_ID).SelectSingleNode("/IRTrans/source");
			Assert.Equal("2", source.GetAttribute("id"));
			Assert.Equal("12", source.GetAttribute("commandSet"));
			Assert.Equal("1", source.GetAttribute("flashers"));
			Assert.Equal("53", ((XmlElement)source.SelectSingleNode("sequences/sequence")).GetAttribute("command"));
		}

		[Fact]
		public void UploadToAPortWithoutUnitsStopsAtTheErrorUntilCancelled()
		{
			// A space: the port exists, but its bus lists no units (an empty value would unset it).
			Environment.SetEnvironmentVariable("SIO7232_PORT22", " ");
			TInstallationDefinition installation = Installation(22, false);
			ArrayList messages = new ArrayList();
			string status = null;
			bool skip = true;

			Upload(installation, delegate { TestUi.Click(TMainForm.Instance.ActiveDrawArea, "mnuUploadAll_Click"); }, delegate(Form form)
			{
				status = ((Label)TestUi.Field(form, "m_StatusLabel")).Text;
				skip = ((Button)TestUi.Field(form, "m_SkipButton")).Enabled;
				TestUi.Click(form, "m_AbortButton_Click");
			}, messages);

			Assert.Equal("Communications with Vekto have timed out", status);
			// Without AllowRoomSkip the error offers Continue but not Skip.
			Assert.False(skip);
			Assert.Equal(new string[] {"Upload Aborted"}, messages.ToArray());
		}
	}
}
