using System;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Names the rule a method tests. TRuleResult reads it from the method passed to its Get*RuleResult
	/// helpers and looks the name up in RuleResults.xml for the reason and warning texts.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class PeldevioRuleAttribute : Attribute
	{
		private string m_ruleName;

		public PeldevioRuleAttribute(string ruleName)
		{
			m_ruleName = ruleName;
		}

		public string RuleName
		{
			get
			{
				return m_ruleName;
			}
		}
	}
}
