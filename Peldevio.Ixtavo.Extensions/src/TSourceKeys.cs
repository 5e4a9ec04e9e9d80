/*
 * Holds a serializable list of key definitions and finds one by name.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Windows.Forms;

using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.Extensions
{
	public sealed class TSourceKeys : TDocumentBaseXml
	{
		private ArrayList m_keyDefs;

		[XmlArrayItem(typeof(TKeyDef))]
		public ArrayList KeyDefs
		{
			get
			{
				return m_keyDefs;
			}
			set
			{
				m_keyDefs = value;
			}
		}

		public TSourceKeys()
		{	
			m_keyDefs = new ArrayList();
		}

		/// <summary>
		/// Scans in order with a case-insensitive compare and returns the first match, or null if
		/// there is none. Unlike TKeyDef.Equals, "Play" here finds "play".
		/// </summary>
		public TKeyDef GetKeyDef(string keyName)
		{
			foreach (TKeyDef key in m_keyDefs)
			{
				if (String.Compare(keyName, key.KeyName, true) == 0)
				{
					return key;
				}
			}
			return null;
		}
	}
}
