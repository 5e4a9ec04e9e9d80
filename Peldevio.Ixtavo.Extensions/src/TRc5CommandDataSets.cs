/*
 * Describes an XML document of command sets in three levels. The root holds sets, each set is
 * tagged by product type and subtype attributes, and each set lists command entries with a
 * function name, command code, image path, default key and two flags. Every list is an untyped
 * ArrayList, so XmlArrayItem attributes tell the serializer which element type to read and write.
 */
using System.Xml.Serialization;
using System.Collections;
using System.Windows.Forms;

using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.Extensions
{
	public class TRc5CommandDataSets : TDocumentBaseXml
	{
		private ArrayList m_rc5DataSets;
		/// <summary>
		/// Without this mapping the serializer has no element type for the untyped list items.
		/// </summary>
		[XmlArrayItem(typeof(TSpecificRc5CommandData))]
		public ArrayList RC5DataSets
		{
			get
			{
				return m_rc5DataSets;
			}
			set
			{
				m_rc5DataSets = value;
			}
		}

		/// <summary>
		/// Starting with an empty list lets callers add sets at once, without a null check.
		/// </summary>
		public TRc5CommandDataSets()
		{
			m_rc5DataSets = new ArrayList();
		}
	}
	public class TSpecificRc5CommandData
	{
		private string m_productType;
		private string m_productSubType;
		private ArrayList m_rc5Data;
		[XmlAttribute]
		public string ProductType
		{
			get
			{
				return m_productType;
			}
			set
			{
				m_productType = value;
			}
		}
		[XmlAttribute]
		public string ProductSubType
		{
			get
			{
				return m_productSubType;
			}
			set
			{
				m_productSubType = value;
			}
		}
		[XmlArrayItem(typeof(TRc5CommandData))]
		public ArrayList RC5Data
		{
			get
			{
				return m_rc5Data;
			}
			set
			{
				m_rc5Data = value;
			}
		}
		public TSpecificRc5CommandData()
		{
			m_rc5Data = new ArrayList();
		}
	}
	public class TRc5CommandData
	{
		private string m_functionName;
		private string m_commandCode;
		private string m_imagePath;
		private string m_defaultKey;
		private bool m_parameter;
		private bool m_continuous;
		public string FunctionName
		{
			get
			{
				return m_functionName;
			}
			set
			{
				m_functionName = value;
			}
		}
		public string CommandCode
		{
			get
			{
				return m_commandCode;
			}
			set
			{
				m_commandCode = value;
			}
		}
		public string ImagePath
		{
			get
			{
				return m_imagePath;
			}
			set
			{
				m_imagePath = value;
			}
		}
		public string DefaultKey
		{
			get
			{
				return m_defaultKey;
			}
			set
			{
				m_defaultKey = value;
			}
		}

		public bool Parameter
		{
			get
			{
				return m_parameter;
			}
			set
			{
				m_parameter = value;
			}
		}

		public bool Continuous
		{
			get
			{
				return m_continuous;
			}
			set
			{
				m_continuous = value;
			}
		}
		/// <summary>
		/// XmlSerializer needs this parameterless constructor; all fields start null or false.
		/// </summary>
		public TRc5CommandData()
		{
		}
	}
}
