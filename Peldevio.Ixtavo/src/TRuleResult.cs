using System;
using System.Xml;
using System.Collections;
using System.Reflection;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Encapsulates the result of testing a load file against a uPlay rule
	/// </summary>
	public class TRuleResult
	{
		/// <summary>
		/// Enumerates result types
		/// </summary>
		public enum ResultType {Pass, Fail, Warn};

		/// <summary>
		/// Stored outcome of this rule alone; the Result property also folds in the outcomes of
		/// embedded rules.
		/// </summary>
		private ResultType m_result = ResultType.Pass;
		private string m_ruleName;
		private string m_failReason;
		private string m_warnReason;
		private string m_parameterName;
		private string m_parameterValue;
		private ArrayList m_embeddedRules;
		private string m_moreText;
		private uint m_ruleId;
		/// <summary>
		/// Shared counter for every rule result in the process; ids start at 1 because it is
		/// pre-incremented before use.
		/// </summary>
		private static uint m_nextRuleId = 0;
		/// <summary>
		/// Rules document loaded on first lookup and kept for the life of the process, so edits to
		/// the file are not picked up until restart.
		/// </summary>
		private static XmlDocument m_ruleDoc;

		/// <summary>
		/// Not synchronised: results created on several threads at once could receive the same id.
		/// </summary>
		private static uint GetNextRuleId()
		{
			// Pre-increment, so the first id handed out is 1 and 0 never identifies a result;
			// wraps to 0 after uint.MaxValue results.
			return ++m_nextRuleId;
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		private TRuleResult()
		{
		}

		/// <summary>
		/// Static function to create a pass rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetPassRuleResult(string ruleName)
		{
			// Construction goes through these static factories only, because the default
			// constructor is private.
			TRuleResult RuleResult = new TRuleResult();
			ArrayList embeddedRules = new ArrayList();

			// A pass result always carries an empty, non-null list so that Result and callers can
			// enumerate it without a null check.
			RuleResult.m_embeddedRules = embeddedRules;
			RuleResult.m_ruleName = ruleName;
			RuleResult.m_ruleId = GetNextRuleId();
			// Both reason texts are looked up even for a pass, so the rules file is loaded here
			// too and a missing file throws.
			RuleResult.m_failReason = GetRuleFailReason(ruleName);
			RuleResult.m_warnReason = GetRuleWarnReason(ruleName);

			return RuleResult;
		}

		/// <summary>
		/// Static function to create a pass rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetPassRuleResult(MethodInfo mi)
		{
			// Throws if the method has no PeldevioRule attribute or has more than one.
			return GetPassRuleResult(GetRuleAttribute(mi).RuleName);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="parameterName">Name of the rule parameter in error</param>
		/// <param name="parameterValue">Value of the rule parameter in error</param>
		/// <param name="ruleList">List of embedded rule results</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(string ruleName, string parameterName, string parameterValue, ArrayList ruleList)
		{
			// The overload set funnels into this method; the others only supply defaults for the
			// omitted arguments.
			TRuleResult RuleResult = new TRuleResult();

			RuleResult.m_result = ResultType.Fail;
			// A null list is replaced by a new empty list, so EmbeddedRules is never null for
			// results built here.
			if(ruleList == null)
			{
				ArrayList embeddedRules = new ArrayList();
				RuleResult.m_embeddedRules = embeddedRules;
			}
			else
				RuleResult.m_embeddedRules = ruleList;
			RuleResult.m_ruleName = ruleName;
			RuleResult.m_failReason = GetRuleFailReason(ruleName);
			RuleResult.m_warnReason = GetRuleWarnReason(ruleName);
			RuleResult.m_parameterName = parameterName;
			RuleResult.m_parameterValue = parameterValue;
			// Only fail and warn results set MoreText to empty; on a pass result it stays null
			// until assigned.
			RuleResult.m_moreText = String.Empty;
			RuleResult.m_ruleId = GetNextRuleId();

			return RuleResult;
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="parameterName">Name of the rule parameter in error</param>
		/// <param name="parameterValue">Value of the rule parameter in error</param>
		/// <param name="embeddedRule">A single embedded rule result</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(string ruleName, string parameterName, string parameterValue, TRuleResult embeddedRule)
		{
			ArrayList embeddedRules = new ArrayList();
			// A null embedded rule is still added, which makes Result throw when it walks the
			// list.
			embeddedRules.Add(embeddedRule);

			return GetFailRuleResult(ruleName, parameterName, parameterValue, embeddedRules);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="parameterName">Name of the rule parameter in error</param>
		/// <param name="parameterValue">Value of the rule parameter in error</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(string ruleName, string parameterName, string parameterValue)
		{
			// Typed as ArrayList so the call binds to the list overload rather than the
			// single-rule one.
			ArrayList embeddedRules = null;
			return GetFailRuleResult(ruleName, parameterName, parameterValue, embeddedRules);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="embeddedRule">An embedded rule result</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(string ruleName, TRuleResult embeddedRule)
		{
			// Parameter name and value default to empty strings, not null.
			return GetFailRuleResult(ruleName, String.Empty, String.Empty, embeddedRule);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="ruleList">A list of embedded rule results</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(string ruleName, ArrayList ruleList)
		{
			return GetFailRuleResult(ruleName, String.Empty, String.Empty, ruleList);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(string ruleName)
		{
			// Typed local picks the ArrayList overload; a bare null argument would be ambiguous.
			ArrayList embeddedRules = null;
			return GetFailRuleResult(ruleName, String.Empty, String.Empty, embeddedRules);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="paramName">Name of the rule parameter in error</param>
		/// <param name="paramValue">Value of the rule parameter in error</param>
		/// <param name="embeddedRule">An embedded rule result</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(MethodInfo mi, string paramName, string paramValue, TRuleResult embeddedRule)
		{
			return GetFailRuleResult(GetRuleAttribute(mi).RuleName, paramName, paramValue, embeddedRule);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="paramName">Name of the rule parameter in error</param>
		/// <param name="paramValue">Value of the rule parameter in error</param>
		/// <param name="ruleList">List of embedded rule results</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(MethodInfo mi, string paramName, string paramValue, ArrayList ruleList)
		{
			return GetFailRuleResult(GetRuleAttribute(mi).RuleName, paramName, paramValue, ruleList);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="paramName">Name of the rule parameter in error</param>
		/// <param name="paramValue">Value of the rule parameter in error</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(MethodInfo mi, string paramName, string paramValue)
		{
			// Typed null picks the MethodInfo and ArrayList overload.
			ArrayList embeddedRules = null;

			return GetFailRuleResult(mi, paramName, paramValue, embeddedRules);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="embeddedRule">An embedded rule result</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(MethodInfo mi, TRuleResult embeddedRule)
		{
			return GetFailRuleResult(mi, String.Empty, String.Empty, embeddedRule);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="ruleList">A list of embedded rule results</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(MethodInfo mi, ArrayList ruleList)
		{
			return GetFailRuleResult(mi, String.Empty, String.Empty, ruleList);
		}

		/// <summary>
		/// Static function to create a fail rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetFailRuleResult(MethodInfo mi)
		{
			// Typed null picks the list overload; the rule name comes from the method's attribute.
			ArrayList embeddedRules = null;
			return GetFailRuleResult(mi, String.Empty, String.Empty, embeddedRules);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="parameterName">Name of the rule parameter in error</param>
		/// <param name="parameterValue">Value of the rule parameter in error</param>
		/// <param name="ruleList">List of embedded rule results</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(string ruleName, string parameterName, string parameterValue, ArrayList ruleList)
		{
			// Same layout as the fail builder but with a Warn outcome; a failing embedded rule
			// still makes Result report Fail.
			TRuleResult RuleResult = new TRuleResult();

			RuleResult.m_result = ResultType.Warn;
			// A null list becomes an empty one so EmbeddedRules is never null.
			if(ruleList == null)
			{
				ArrayList embeddedRules = new ArrayList();
				RuleResult.m_embeddedRules = embeddedRules;
			}
			else
				RuleResult.m_embeddedRules = ruleList;
			RuleResult.m_ruleName = ruleName;
			RuleResult.m_warnReason = GetRuleWarnReason(ruleName);
			RuleResult.m_failReason = GetRuleFailReason(ruleName);
			RuleResult.m_parameterName = parameterName;
			RuleResult.m_parameterValue = parameterValue;
			RuleResult.m_moreText = string.Empty;
			RuleResult.m_ruleId = GetNextRuleId();

			return RuleResult;
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="parameterName">Name of the rule parameter in error</param>
		/// <param name="parameterValue">Value of the rule parameter in error</param>
		/// <param name="embeddedRule">A single embedded rule result</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(string ruleName, string parameterName, string parameterValue, TRuleResult embeddedRule)
		{
			ArrayList embeddedRules = new ArrayList();
			embeddedRules.Add(embeddedRule);

			return GetWarnRuleResult(ruleName, parameterName, parameterValue, embeddedRules);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="parameterName">Name of the rule parameter in error</param>
		/// <param name="parameterValue">Value of the rule parameter in error</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(string ruleName, string parameterName, string parameterValue)
		{
			// Typed null selects the ArrayList overload.
			ArrayList embeddedRules = null;
			return GetWarnRuleResult(ruleName, parameterName, parameterValue, embeddedRules);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="embeddedRule">An embedded rule result</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(string ruleName, TRuleResult embeddedRule)
		{
			return GetWarnRuleResult(ruleName, String.Empty, String.Empty, embeddedRule);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <param name="ruleList">A list of embedded rule results</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(string ruleName, ArrayList ruleList)
		{
			return GetWarnRuleResult(ruleName, String.Empty, String.Empty, ruleList);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="ruleName">Name of rule</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(string ruleName)
		{
			// Typed null selects the list overload.
			ArrayList embeddedRules = null;
			return GetWarnRuleResult(ruleName, String.Empty, String.Empty, embeddedRules);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="paramName">Name of the rule parameter in error</param>
		/// <param name="paramValue">Value of the rule parameter in error</param>
		/// <param name="embeddedRule">An embedded rule result</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(MethodInfo mi, string paramName, string paramValue, TRuleResult embeddedRule)
		{
			// Throws if the method does not carry exactly one PeldevioRule attribute.
			return GetWarnRuleResult(GetRuleAttribute(mi).RuleName, paramName, paramValue, embeddedRule);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="paramName">Name of the rule parameter in error</param>
		/// <param name="paramValue">Value of the rule parameter in error</param>
		/// <param name="ruleList">List of embedded rule results</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(MethodInfo mi, string paramName, string paramValue, ArrayList ruleList)
		{
			return GetWarnRuleResult(GetRuleAttribute(mi).RuleName, paramName, paramValue, ruleList);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="paramName">Name of the rule parameter in error</param>
		/// <param name="paramValue">Value of the rule parameter in error</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(MethodInfo mi, string paramName, string paramValue)
		{
			// Typed null selects the MethodInfo and ArrayList overload.
			ArrayList embeddedRules = null;

			return GetWarnRuleResult(mi, paramName, paramValue, embeddedRules);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="embeddedRule">An embedded rule result</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(MethodInfo mi, TRuleResult embeddedRule)
		{
			return GetWarnRuleResult(mi, String.Empty, String.Empty, embeddedRule);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <param name="ruleList">A list of embedded rule results</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(MethodInfo mi, ArrayList ruleList)
		{
			return GetWarnRuleResult(mi, String.Empty, String.Empty, ruleList);
		}

		/// <summary>
		/// Static function to create a warn rule result
		/// </summary>
		/// <param name="mi">Method info of the rule</param>
		/// <returns>A rule test result </returns>
		static public TRuleResult GetWarnRuleResult(MethodInfo mi)
		{
			// Typed null selects the list overload.
			ArrayList embeddedRules = null;
			return GetWarnRuleResult(mi, String.Empty, String.Empty, embeddedRules);
		}

		private static string GetRuleFailReason(string ruleName)
		{
			return GetWarnOrFailText(ruleName, ResultType.Fail);
		}

		private static string GetRuleWarnReason(string ruleName)
		{
			return GetWarnOrFailText(ruleName, ResultType.Warn);
		}

		/// <summary>
		/// Reads the rule's "reason" (fail) or "warning" (warn) attribute from RuleResults.xml in
		/// the data store folder.
		/// </summary>
		private static string GetWarnOrFailText(string ruleName, ResultType resType)
		{
			string txtType = string.Empty;
			// The Pass value is rejected, because a pass has no reason text.
			if(resType == ResultType.Fail)
				txtType = "reason";
			else if(resType == ResultType.Warn)
				txtType = "warning";
			else
				throw new Exception("ResultType must be Fail or Warn");

			// The data store path is read on every call, but the document is only loaded once,
			// from the path current at that first load.
			string filePath = Peldevio.ApplicationBlocks.DataStore.TDataStore.Instance.FullPath;
			XmlNode ruleNode = null;
			// Make a node out of the documents RuleResults element
			try
			{
				// Loaded lazily and not locked, so two threads making the first call may both load
				// the file.
				if(m_ruleDoc == null)
				{
					m_ruleDoc = new XmlDocument();
					// On a load failure m_ruleDoc remains a new document that has not been loaded,
					// so later lookups find no node and fall back to the default text.
					m_ruleDoc.Load(filePath + "\\RuleResults.xml");
				}
				// The rule name goes into the XPath query as is; a name holding a double quote
				// breaks the query and surfaces as the exception below.
				ruleNode = m_ruleDoc.SelectSingleNode("RuleResults/rule[@name=\""+ruleName+"\"]");
			}
			catch(System.Xml.XmlException ex)
			{
				throw new Exception("(XML Error) Unable to load Rule Result information", ex);
			}
			catch(Exception ex)
			{
				throw new Exception("Unable to load Rule Result information", ex);
			}

			XmlAttribute failAtt = null;
			try
			{
				// When no node matched, ruleNode is null; that exception is swallowed so the
				// fallback text is used instead.
				failAtt = ruleNode.Attributes[txtType] as XmlAttribute;
			}
			catch(Exception)
			{
			}
			// Fallback text for a missing rule or attribute, for example rule "PortCheck" gives
			// "PortCheck: reason".
			if(failAtt == null)
				return ruleName +": "+txtType;

			return failAtt.Value;
		}

		private static PeldevioRuleAttribute GetRuleAttribute(MethodInfo mi)
		{
			// Inherited attributes are not searched, so the attribute must be declared on the
			// method itself.
			System.Attribute[] ruleAtts = (System.Attribute[])mi.GetCustomAttributes(typeof(Peldevio.Ixtavo.PeldevioRuleAttribute), false);
			if(ruleAtts.Length > 1)
				throw new Exception("More than one PeldevioRule attribute defined for method "+mi.Name);
			else if(ruleAtts.Length == 0)
				throw new Exception("No PeldevioRule attribute defined for method "+mi.Name);
            
			// Exactly one attribute exists at this point, so index 0 is safe.
			return (Peldevio.Ixtavo.PeldevioRuleAttribute)ruleAtts[0];
		}

		#region Properties

		/// <summary>
		/// True if Rule Result is Pass
		/// </summary>
		public bool Pass
		{
			get
			{
				return (Result == ResultType.Pass);
			}
		}

		/// <summary>
		/// True if Rule Result is Fail
		/// </summary>
		public bool Fail
		{
			get
			{
				return (Result == ResultType.Fail);
			}
		}

		/// <summary>
		/// True if Rule Result is Warn
		/// </summary>
		public bool Warn
		{
			get
			{
				return (Result == ResultType.Warn);
			}
		}

		/// <summary>
		/// Gets the pass/fail/warn result & crawls embedded rule results to determine overall test result.
		/// </summary>
		public ResultType Result
		{
			get
			{
				// The stored Fail outcome short-circuits, so embedded rules cannot lower it.
				if(m_result == ResultType.Fail)
					return ResultType.Fail;
				if(EmbeddedRules != null)
				{
					// Starts from the stored outcome, so a Warn here stays Warn when every child
					// passes.
					ResultType result = m_result;
					foreach(TRuleResult RuleRes in EmbeddedRules)
					{
						// Recurses through nested results; the first failing descendant ends the
						// walk with Fail.
						switch(RuleRes.Result)
						{
							case ResultType.Fail:
								return ResultType.Fail;
							case ResultType.Warn:
								// A warning is remembered but the loop continues, because a later
								// child may still fail.
								result = ResultType.Warn;
								break;
						}
					}
					// Example: stored Pass with children Pass and Warn gives Warn; with children
					// Warn and Fail it gives Fail.
					return result;
				}
				return m_result;
			}
		}

		/// <summary>
		/// Gets the rule name
		/// </summary>
		public string RuleName
		{
			get
			{
				return m_ruleName;
			}
		}

		/// <summary>
		/// Gets the rule fail reason
		/// </summary>
		public string FailReason
		{
			get
			{
				return m_failReason;
			}
		}

		/// <summary>
		/// Gets the rule warn reason
		/// </summary>
		public string WarnReason
		{
			get
			{
				return m_warnReason;
			}
		}

		/// <summary>
		/// Gets rule parameter that caused failure.
		/// </summary>
		public string ParameterName
		{
			get
			{
				return m_parameterName;
			}
		}

		/// <summary>
		/// Gets value of rule parameter that caused failure.
		/// </summary>
		public string ParameterValue
		{
			get
			{
				return m_parameterValue;
			}
		}

		/// <summary>
		/// Gets list of embedded Rule Results (in event of failure, these are "reason" tests)
		/// </summary>
		public ArrayList EmbeddedRules
		{
			get
			{
				return m_embeddedRules;
			}
		}

		/// <summary>
		/// Allows the rule test facility to set more text on the rule result
		/// </summary>
		public string MoreText
		{
			get
			{
				return m_moreText;
			}
			// The only mutable field of a rule result; every other value is fixed when the factory
			// builds it.
			set
			{
				m_moreText = value;
			}
		}

		/// <summary>
		/// Gets the RuleId of this TRuleResult (Unique to this rule result)
		/// </summary>
		public uint RuleId
		{
			get
			{
				return m_ruleId;
			}
		}
		#endregion
	}
}
