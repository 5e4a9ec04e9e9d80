namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Summary description for TKeyValuePair.
	/// </summary>
	public class TKeyValuePair
	{
		/// <summary>
		/// Key and Value start empty rather than null, so a fresh pair serializes with empty
		/// elements.
		/// </summary>
		private	string	m_Key		= "";
		private string	m_Value		= "";

		public TKeyValuePair()
		{
		}

		public string Key
		{
			get {return m_Key;}
			set {m_Key = value;}
		}

		public string Value{
			get{return m_Value;}
			set{m_Value = value;}
		}

		/// <summary>
		/// Clones itself and all attached objects
		/// </summary>
		/// <returns></returns>
		public TKeyValuePair Clone()
		{
			TKeyValuePair clone = new TKeyValuePair();
			// Strings are immutable, so copying references gives an independent pair.
			clone.Key = this.Key;
			clone.Value = this.Value;
			return clone;
		}
	}
}
