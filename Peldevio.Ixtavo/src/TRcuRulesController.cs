using System;
using System.Reflection;

using Peldevio.Ixtavo.IxtavoCollections;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// The rules about RCUs. Each rule method names its rule with PeldevioRule; the reason and
	/// warning texts of the results come from RuleResults.xml.
	/// </summary>
	public sealed class TRcuRulesController
	{
		private static volatile TRcuRulesController m_Instance = null;
		private static object syncObject = new object();

		// constructor - Singleton so therefore private
		private TRcuRulesController()
		{
		}

		public static TRcuRulesController Instance
		{
			get
			{
				if (m_Instance == null) 
				{
					lock (syncObject) 
					{
						if (m_Instance == null)
						{
							m_Instance = new TRcuRulesController();
						}
					}
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// Passes when at least one of the RCUs must be sent settings.
		/// </summary>
		[PeldevioRule("RcuNeedsUpload")]
		public TRuleResult NeedsUpload(TRcuList rcus)
		{
			MethodInfo methodInfo = (MethodInfo)MethodBase.GetCurrentMethod();

			foreach (TRoomControlUnit rcu in rcus)
			{
				if (rcu.RcuDetails.NeedsUpload)
				{
					return TRuleResult.GetPassRuleResult(methodInfo);
				}
			}
			return TRuleResult.GetFailRuleResult(methodInfo);
		}
	}
}
