using System;
using System.Reflection;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// The rules about a controller's own settings: its box counts and its list of groups. Each
	/// rule method names its rule with PeldevioRule; the reason and warning texts of the results
	/// come from RuleResults.xml.
	/// </summary>
	public sealed class TControllerRulesController
	{
		private static volatile TControllerRulesController m_Instance = null;
		private static object syncObject = new object();

		// constructor - Singleton so therefore private
		private TControllerRulesController()
		{
		}

		public static TControllerRulesController Instance
		{
			get
			{
				if (m_Instance == null) 
				{
					lock (syncObject) 
					{
						if (m_Instance == null)
						{
							m_Instance = new TControllerRulesController();
						}
					}
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// The number of source boxes must be 1 to MaxSourceBoxes, and no source may be plugged
		/// into a port of a box that would be taken away.
		/// </summary>
		[PeldevioRule("ChangeSourceBoxes")]
		public TRuleResult ChangeSourceBoxes(TControllerDetails controllerDetails, short sourceBoxes)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (sourceBoxes < 1 || sourceBoxes > controllerDetails.MaxSourceBoxes)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "SourceBoxes", sourceBoxes.ToString());
			}
			int ports = sourceBoxes * controllerDetails.SocketsPerSourceBox;
			foreach (TControllerPort port in controllerDetails.ControllerPorts)
			{
				if (port.PortNumber > ports && port.Source != null)
				{
					return TRuleResult.GetFailRuleResult(methodInfo, "Port", port.PortNumber.ToString());
				}
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// The number of room boxes must be 1 to MaxRoomBoxes, and no room may be plugged into a
		/// box that would be taken away.
		/// </summary>
		[PeldevioRule("ChangeRoomBoxes")]
		public TRuleResult ChangeRoomBoxes(TControllerDetails controllerDetails, short roomBoxes)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			if (roomBoxes < 1 || roomBoxes > controllerDetails.MaxRoomBoxes)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "RoomBoxes", roomBoxes.ToString());
			}
			foreach (TControllerRoomSocket socket in controllerDetails.RoomSocketsList)
			{
				if (socket.RoomBoxNumber > roomBoxes && socket.RoomName != null)
				{
					return TRuleResult.GetFailRuleResult(methodInfo, "RoomBox", socket.RoomBoxNumber.ToString());
				}
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}

		/// <summary>
		/// Fails when the controller already has MaxGroups groups, so no group can be added.
		/// </summary>
		[PeldevioRule("ControllerGroupsListFull")]
		public TRuleResult ControllerGroupsListFull(TController controller)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			TControllerDetails details = controller.ControllerDetails;
			if (details.Groups.Count >= details.MaxGroups)
			{
				return TRuleResult.GetFailRuleResult(methodInfo, "Groups", details.Groups.Count.ToString());
			}
			return TRuleResult.GetPassRuleResult(methodInfo);
		}
	}
}
