using System;
using System.Reflection;

using Peldevio.Ixtavo.IxtavoCollections;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// The rules about the rooms of an installation: their names, their controllers and how they
	/// join the installation. Each rule method names its rule with PeldevioRule; the reason and
	/// warning texts of the results come from RuleResults.xml.
	/// </summary>
	public sealed class TInstallationDefinitionRulesController
	{
		// longest room name, the room name box's MaxLength
		private const int MAX_ROOM_NAME_LENGTH = 8;

		private static volatile TInstallationDefinitionRulesController m_Instance = null;
		private static object syncObject = new object();

		// constructor - Singleton so therefore private
		private TInstallationDefinitionRulesController()
		{
		}

		public static TInstallationDefinitionRulesController Instance
		{
			get
			{
				if (m_Instance == null) 
				{
					lock (syncObject) 
					{
						if (m_Instance == null)
						{
							m_Instance = new TInstallationDefinitionRulesController();
						}
					}
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// A room name has 1 to 8 characters, each a letter A-Z or a-z, a digit or a space.
		/// </summary>
		[PeldevioRule("RoomNameValid")]
		public TRuleResult RoomNameValid(string name)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (name == null || name.Length == 0 || name.Length > MAX_ROOM_NAME_LENGTH)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "RoomName", name);
			}
			foreach (char letter in name)
			{
				if (!((('A' <= letter) && (letter <= 'Z'))
					|| (('a' <= letter) && (letter <= 'z'))
					|| (('0' <= letter) && (letter <= '9'))
					|| (' ' == letter)))
				{
					return TRuleResult.GetFailRuleResult(methodInfo, "RoomName", name);
				}
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// No room of the list other than room itself (null for a new room) may have the name,
		/// ignoring case.
		/// </summary>
		[PeldevioRule("RoomNameUnique")]
		public TRuleResult RoomNameUnique(TRoomList rooms, string name, TRoom room)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			foreach (TRoom other in rooms)
			{
				if (other != room && String.Compare(other.RoomName, name, true) == 0)
				{
					return TRuleResult.GetFailRuleResult(methodInfo, "RoomName", name);
				}
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// The controller must be allowed in this kind of room (main or local). A main room's
		/// controller must also have sockets for all the installation's other rooms.
		/// </summary>
		[PeldevioRule("ControllerValidForRoom")]
		public TRuleResult ControllerValidForRoom(TInstallationDefinition installation, TControllerDetails controllerDetails, TRoom room)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (controllerDetails == null)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Controller", String.Empty);
			}
			if ((room.IsMainRoom && !controllerDetails.IsAllowedInMain) || (!room.IsMainRoom && !controllerDetails.IsAllowedInLocal))
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Controller", controllerDetails.ProductName);
			}
			if (room.IsMainRoom)
			{
				int localRooms = 0;
				foreach (TRoom other in installation.RoomList)
				{
					if (!other.IsMainRoom)
					{
						localRooms++;
					}
				}
				if (localRooms > controllerDetails.MaxRoomBoxes * controllerDetails.SocketsPerRoomBox)
				{
					return TRuleResult.GetFailRuleResult(methodInfo, "Rooms", localRooms.ToString());
				}
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// A room joins the installation with a valid, unique name and a controller. A main room
		/// needs the installation to have none yet; a local room needs a main room whose controller
		/// has its box and socket, enabled and free.
		/// </summary>
		[PeldevioRule("RoomCanBeAddedToInstallation")]
		public TRuleResult RoomCanBeAddedToInstallation(TInstallationDefinition installation, TRoom room)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			TRuleResult result = TRuleResult.GetPassRuleResult(methodInfo);
			result.EmbeddedRules.Add(RoomNameValid(room.RoomName));
			result.EmbeddedRules.Add(RoomNameUnique(installation.RoomList, room.RoomName, room));
			if (room.RoomController == null)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "RoomController", String.Empty, result.EmbeddedRules);
			}

			TRoom mainRoom = installation.GetMainRoom();
			if (room.IsMainRoom)
			{
				if (mainRoom != null)
				{
					return TRuleResult.GetFailRuleResult(methodInfo, "MainRoom", mainRoom.RoomName, result.EmbeddedRules);
				}
				return result;
			}

			string socketName = room.MainRoomConnectionBoxNumber + "," + room.MainRoomConnectionRoomNumber;
			if (mainRoom == null)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "MainRoom", String.Empty, result.EmbeddedRules);
			}
			TControllerDetails mainDetails = mainRoom.RoomController.ControllerDetails;
			if (room.MainRoomConnectionBoxNumber > mainDetails.RoomBoxes)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "RoomSocket", socketName, result.EmbeddedRules);
			}
			foreach (TControllerRoomSocket socket in mainDetails.RoomSocketsList)
			{
				if (socket.RoomBoxNumber == room.MainRoomConnectionBoxNumber && socket.RoomSocketNumber == room.MainRoomConnectionRoomNumber)
				{
					if (socket.Enabled && socket.RoomName == null)
					{
						return result;
					}
					break;
				}
			}
			return TRuleResult.GetFailRuleResult(methodInfo, "RoomSocket", socketName, result.EmbeddedRules);
		}
	}
}
