using System;
using System.Collections;
using System.Reflection;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// The rules about what a room may hold: its controller and dedicated amplifier, its sources
	/// and the ports they use, and its RCUs. Each rule method names its rule with PeldevioRule; the
	/// reason and warning texts of the results come from RuleResults.xml.
	/// </summary>
	public sealed class TRoomRulesController
	{
		// most sources one IR translator drives in a room
		private const int MAX_SOURCES_PER_IR_DEVICE = 4;

		private static volatile TRoomRulesController m_Instance = null;
		private static object syncObject = new object();

		// constructor - Singleton so therefore private
		private TRoomRulesController()
		{
		}

		public static TRoomRulesController Instance
		{
			get
			{
				if (m_Instance == null) 
				{
					lock (syncObject) 
					{
						if (m_Instance == null)
						{
							m_Instance = new TRoomRulesController();
						}
					}
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// Passes when the room's controller or any of its RCUs must be sent settings.
		/// </summary>
		[PeldevioRule("RoomNeedsUpload")]
		public TRuleResult NeedsUpload(TRoom room)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (room.RoomController != null && room.RoomController.NeedsUpload)
			{
				return TRuleResult.GetPassRuleResult(methodInfo);
			}
			foreach (TRoomControlUnit rcu in room.RcuList)
			{
				if (rcu.RcuDetails.NeedsUpload)
				{
					return TRuleResult.GetPassRuleResult(methodInfo);
				}
			}
			return TRuleResult.GetFailRuleResult(methodInfo, "Room", room.RoomName);
		}

		/// <summary>
		/// Fails when the controller is not allowed in this kind of room (main or local).
		/// </summary>
		[PeldevioRule("ControllerAllowedInRoom")]
		public TRuleResult AddRoomController(TRoom room, TController controller)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			TControllerDetails details = controller.ControllerDetails;
			if ((room.IsMainRoom && !details.IsAllowedInMain) || (!room.IsMainRoom && !details.IsAllowedInLocal))
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Controller", details.ProductName);
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// Replacing the room's controller fails when the new one is not allowed in the room, or,
		/// for the main room, cannot take all the rooms plugged into the old one. It warns when the
		/// room's groups would be lost because the new controller has no groups.
		/// </summary>
		[PeldevioRule("ChangeRoomController")]
		public TRuleResult ChangeRoomController(TInstallationDefinition installation, TRoom room, TController controller)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			TRuleResult result = TRuleResult.GetPassRuleResult(methodInfo);
			result.EmbeddedRules.Add(AddRoomController(room, controller));
			if (result.Fail)
			{
				return result;
			}

			TControllerDetails oldDetails = room.RoomController.ControllerDetails;
			TControllerDetails newDetails = controller.ControllerDetails;
			if (room.IsMainRoom)
			{
				int rooms = 0;
				foreach (TControllerRoomSocket socket in oldDetails.RoomSocketsList)
				{
					if (socket.RoomName != null && socket.RoomName != "")
					{
						rooms++;
					}
				}
				if (rooms > newDetails.MaxRoomBoxes * newDetails.SocketsPerRoomBox)
				{
					return TRuleResult.GetFailRuleResult(methodInfo, "Rooms", rooms.ToString(), result.EmbeddedRules);
				}
			}
			if (oldDetails.Groups.Count > 0 && !newDetails.SupportsGroups)
			{
				return TRuleResult.GetWarnRuleResult(methodInfo, "Groups", oldDetails.Groups.Count.ToString(), result.EmbeddedRules);
			}
			return result;
		}

		/// <summary>
		/// Fails when an amplifier is given to a controller that does not support one. Warns when
		/// the amplifier being replaced or removed still has sources plugged in, or when a new
		/// amplifier takes port 1 or room socket 1 of box 1 while they are in use.
		/// </summary>
		[PeldevioRule("SetDedicatedAmplifier")]
		public TRuleResult SetDedicatedAmplifier(TRoom room, TControllerDetails controllerDetails, TController amplifier)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (amplifier != null && !controllerDetails.SupportsDedicatedAmplifier)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Controller", controllerDetails.ProductName);
			}
			TController oldAmplifier = controllerDetails.DedicatedAmplifier;
			if (oldAmplifier != null && oldAmplifier != amplifier && oldAmplifier.SourceList.Count > 0)
			{
				return TRuleResult.GetWarnRuleResult(methodInfo, "DedicatedAmplifier", oldAmplifier.ProductDetails.ProductName);
			}
			if (amplifier != null && oldAmplifier == null)
			{
				foreach (TControllerPort port in controllerDetails.ControllerPorts)
				{
					if (port.PortNumber == 1 && port.Source != null)
					{
						return TRuleResult.GetWarnRuleResult(methodInfo, "Port", "1");
					}
				}
				foreach (TControllerRoomSocket socket in controllerDetails.RoomSocketsList)
				{
					if (socket.RoomBoxNumber == 1 && socket.RoomSocketNumber == 1 && socket.RoomName != null)
					{
						return TRuleResult.GetWarnRuleResult(methodInfo, "RoomSocket", socket.RoomName);
					}
				}
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// Fails when the room has no controller yet, or the source is not allowed in this kind of
		/// room (main or local).
		/// </summary>
		[PeldevioRule("SourceValidForRoom")]
		public TRuleResult ValidateProspectiveSource(TRoom room, TSourceDevice source)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (room.RoomController == null)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Room", room.RoomName);
			}
			if ((room.IsMainRoom && !source.SourceDetails.IsAllowedInMain) || (!room.IsMainRoom && !source.SourceDetails.IsAllowedInLocal))
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Source", source.SourceDetails.SourceModel);
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// As the two-argument rule, and the ports asked for (0 for none) must be free and enabled
		/// on the room's controller and on its dedicated amplifier.
		/// </summary>
		[PeldevioRule("SourceValidForRoom")]
		public TRuleResult ValidateProspectiveSource(TRoom room, TSourceDevice source, int portNumber, int amplifierPortNumber)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			TRuleResult result = TRuleResult.GetPassRuleResult(methodInfo);
			result.EmbeddedRules.Add(ValidateProspectiveSource(room, source));
			if (result.Fail)
			{
				return result;
			}
			AddPortRules(result, room, source, portNumber, amplifierPortNumber);
			return result;
		}

		/// <summary>
		/// A third-party source must be allowed in the room, and its IR translator must not belong
		/// to another room nor drive too many sources here. isMove is true when the source is being
		/// moved from another room, where it does not count against its translator.
		/// </summary>
		[PeldevioRule("ThirdPartySourceValidForRoom")]
		public TRuleResult ValidateProspectiveThirdPartySource(TRoom room, TThirdPartySourceDevice source, bool isMove)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			TRuleResult result = TRuleResult.GetPassRuleResult(methodInfo);
			result.EmbeddedRules.Add(ValidateProspectiveSource(room, source));
			if (result.Fail)
			{
				return result;
			}
			result.EmbeddedRules.Add(IrDeviceAvailable(room, source, isMove));
			return result;
		}

		/// <summary>
		/// As the three-argument rule, and the ports asked for (0 for none) must be free and
		/// enabled.
		/// </summary>
		[PeldevioRule("ThirdPartySourceValidForRoom")]
		public TRuleResult ValidateProspectiveThirdPartySource(TRoom room, TThirdPartySourceDevice source, int portNumber, int amplifierPortNumber, bool isMove)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			TRuleResult result = TRuleResult.GetPassRuleResult(methodInfo);
			result.EmbeddedRules.Add(ValidateProspectiveThirdPartySource(room, source, isMove));
			if (result.Fail)
			{
				return result;
			}
			AddPortRules(result, room, source, portNumber, amplifierPortNumber);
			return result;
		}

		/// <summary>
		/// A source name must have 1 to 8 characters and differ, ignoring case, from the names of
		/// the room's other sources; source is the one being renamed, or null for a new one.
		/// </summary>
		[PeldevioRule("SourceNameValid")]
		public TRuleResult IsSourceNameValid(TRoom room, string name, TSourceDevice source)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (name == null || name.Length == 0 || name.Length > 8)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "SourceName", name);
			}
			foreach (TSourceDevice other in SourcesInRoom(room))
			{
				if (other != source && String.Compare(other.SourceDetails.SourceName, name, true) == 0)
				{
					return TRuleResult.GetFailRuleResult(methodInfo, "SourceName", name);
				}
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// An RCU may go in the zone of a room that has a controller and is not under RS232
		/// control.
		/// </summary>
		[PeldevioRule("RcuValidForZone")]
		public TRuleResult RcuValidForZone(TRoom room)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (room.RoomController == null)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Room", room.RoomName);
			}
			if (room.RS232Control)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "RS232Control", room.RoomName);
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// An RCU may go in the subzone only of a room whose controller supports a subzone.
		/// </summary>
		[PeldevioRule("RcuValidForSubzone")]
		public TRuleResult RcuValidForSubzone(TRoom room)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (room.RoomController == null)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Room", room.RoomName);
			}
			if (!room.RoomController.ControllerDetails.SupportsSubzone)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Controller", room.RoomController.ControllerDetails.ProductName);
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// Fails when the port does not exist, is disabled, or holds a source other than this one.
		/// </summary>
		[PeldevioRule("ControllerPortAvailable")]
		private TRuleResult ControllerPortAvailable(TController controller, int portNumber, TSourceDevice source)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			foreach (TControllerPort port in controller.ControllerDetails.ControllerPorts)
			{
				if (port.PortNumber == portNumber)
				{
					if (port.Enabled && (port.Source == null || port.Source == source))
					{
						return TRuleResult.GetPassRuleResult(methodInfo);
					}
					break;
				}
			}
			return TRuleResult.GetFailRuleResult(methodInfo, "Port", portNumber.ToString());
		}

		/// <summary>
		/// Fails when the room has no dedicated amplifier, or its port is not available.
		/// </summary>
		[PeldevioRule("DedicatedAmplifierPortAvailable")]
		private TRuleResult DedicatedAmplifierPortAvailable(TRoom room, int portNumber, TSourceDevice source)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			TController amplifier = room.RoomController.ControllerDetails.DedicatedAmplifier;
			if (amplifier == null)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Port", portNumber.ToString());
			}
			TRuleResult result = TRuleResult.GetPassRuleResult(methodInfo);
			result.EmbeddedRules.Add(ControllerPortAvailable(amplifier, portNumber, source));
			return result;
		}

		/// <summary>
		/// Fails when the source's IR translator already serves another room, or already drives
		/// the most sources it can in this one. A source with no translator passes.
		/// </summary>
		[PeldevioRule("IrDeviceAvailable")]
		private TRuleResult IrDeviceAvailable(TRoom room, TThirdPartySourceDevice source, bool isMove)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			string deviceId = source.IrTranslatorId;
			if (deviceId == null || deviceId.Length == 0)
			{
				return TRuleResult.GetPassRuleResult(methodInfo);
			}
			if (room.CurrentInstallation != null)
			{
				foreach (TRoom otherRoom in room.CurrentInstallation.RoomList)
				{
					if (otherRoom != room)
					{
						foreach (TSourceDevice other in SourcesInRoom(otherRoom))
						{
							if (UsesIrDevice(other, deviceId) && !(isMove && other.SourceDetails.SourceName == source.SourceDetails.SourceName))
							{
								return TRuleResult.GetFailRuleResult(methodInfo, "IrTranslatorId", deviceId);
							}
						}
					}
				}
			}
			int sourcesOnDevice = 0;
			foreach (TSourceDevice other in SourcesInRoom(room))
			{
				if (UsesIrDevice(other, deviceId) && String.Compare(other.SourceDetails.SourceName, source.SourceDetails.SourceName, true) != 0)
				{
					sourcesOnDevice++;
				}
			}
			if (sourcesOnDevice >= MAX_SOURCES_PER_IR_DEVICE)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "IrTranslatorId", deviceId);
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		private void AddPortRules(TRuleResult result, TRoom room, TSourceDevice source, int portNumber, int amplifierPortNumber)
		{
			if (portNumber != 0)
			{
				result.EmbeddedRules.Add(ControllerPortAvailable(room.RoomController, portNumber, source));
			}
			if (amplifierPortNumber != 0)
			{
				result.EmbeddedRules.Add(DedicatedAmplifierPortAvailable(room, amplifierPortNumber, source));
			}
		}

		private bool UsesIrDevice(TSourceDevice source, string deviceId)
		{
			TThirdPartySourceDevice thirdPartySource = source as TThirdPartySourceDevice;
			return (thirdPartySource != null && String.Compare(thirdPartySource.IrTranslatorId, deviceId, true) == 0);
		}

		/// <summary>
		/// The sources on the room's controller and dedicated amplifier, and its unplugged ones.
		/// </summary>
		private ArrayList SourcesInRoom(TRoom room)
		{
			ArrayList sources = new ArrayList();
			if (room.RoomController != null)
			{
				sources.AddRange(room.RoomController.SourceList);
				if (room.RoomController.ControllerDetails.DedicatedAmplifier != null)
				{
					sources.AddRange(room.RoomController.ControllerDetails.DedicatedAmplifier.SourceList);
				}
			}
			sources.AddRange(room.UnpluggedSourceList);
			return sources;
		}
	}
}
