/*
 * Pairs a key name with a command string, both written as the XML attributes keyname and command.
 * Identity rests on the key name alone, so two definitions naming the same key with different
 * commands count as equal.
 */
using System;
using System.Xml.Serialization;

using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.Extensions
{
	public sealed class TKeyDef
	{
		private string m_keyName;
		private string m_command;

		[XmlAttribute("keyname")]
		public string KeyName
		{
			get
			{
				return m_keyName;
			}
			set
			{
				m_keyName = value;
			}
		}

		[XmlAttribute("command")]
		public string Command
		{
			get
			{
				return m_command;
			}
			set
			{
				m_command = value;
			}

		}

		public TKeyDef()
		{
		}

		public TKeyDef(string keyName)
		{
			m_keyName = keyName;
		}

		public TKeyDef(string keyName, string commandValue)
		{
			m_keyName = keyName;
			m_command = commandValue;
		}

		/// <summary>
		/// Uses a case-sensitive CompareTo on KeyName, so this instance's KeyName must not be null.
		/// </summary>
		public override bool Equals(object compareObject)
		{
			TKeyDef typedCompareObject;
			
			typedCompareObject = compareObject as TKeyDef;
			if (typedCompareObject == null) return false;

			return KeyName.CompareTo(typedCompareObject.KeyName) == 0;
		}

		public override int GetHashCode()
		{
			return KeyName.GetHashCode();
		}

		/// <summary>
		/// Both arguments are cast directly, so a non-TKeyDef argument throws InvalidCastException
		/// instead of returning false.
		/// </summary>
		public static bool Equals(Object obj1, Object obj2)
		{
			TKeyDef item1;
			TKeyDef item2;

			item1 = (TKeyDef)obj1;
			item2 = (TKeyDef)obj2;
			
			return item1.KeyName.CompareTo(item2.KeyName) == 0;
		}
	}
}
