/*
 * XML document shape for a list of number keys, each written as a "numberKey" element with an "id"
 * attribute.
 */
using System.Collections;

using Peldevio;
using Peldevio.ApplicationBlocks.DocumentView;


namespace Peldevio.Ixtavo.Extensions
{
	public class TNumberKeys : TDocumentBaseXml
	{
		private ArrayList m_keyDefs;
		/// <summary>
		/// Items of any other type in the list are not described to the serializer.
		/// </summary>
		[System.Xml.Serialization.XmlArrayItemAttribute("numberKey", typeof(TNumberKey))]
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

		//----------------------------------------------------------------------------------------------
		public TNumberKeys()
		{
			// Starts with an empty list so KeyDefs is not null before any key is added or loaded.
			m_keyDefs = new ArrayList();
		}
	}
	//----------------------------------------------------------------------------------------------
	public class TNumberKey
	{
		private string m_keyId;
		[System.Xml.Serialization.XmlAttribute("id")]
		public string KeyId
		{
			get {return m_keyId;}
			set {m_keyId = value;}
		}

		//----------------------------------------------------------------------------------------------
		public TNumberKey() {}

		//----------------------------------------------------------------------------------------------
		public TNumberKey(string id)
		{
			m_keyId = id;
		}
	}	

}
