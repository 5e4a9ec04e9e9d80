using System;
using System.Xml.Serialization;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// An infra-red (RC5) command set, known by its number. A manufacturer lists the sets its
	/// products use, and a third-party product definition keeps the one chosen for it.
	/// </summary>
	[Serializable]
	public class TCommandSet
	{
		private string m_Number = "";

		/// <summary>
		/// Needed for XML serializing
		/// </summary>
		public TCommandSet()
		{
		}

		public TCommandSet(string number)
		{
			m_Number = number;
		}

		/// <summary>
		/// The command set number, written as the XML attribute Number.
		/// </summary>
		[XmlAttribute("Number")]
		public string Number
		{
			get { return m_Number; }
			set { m_Number = value; }
		}

		/// <summary>
		/// Two command sets are equal when their numbers are, so a set read back from a saved
		/// definition matches the same set in a manufacturer's list.
		/// </summary>
		public override bool Equals(object obj)
		{
			TCommandSet other = obj as TCommandSet;
			if (other == null)
			{
				return false;
			}
			return (m_Number == other.m_Number);
		}
	}
}
