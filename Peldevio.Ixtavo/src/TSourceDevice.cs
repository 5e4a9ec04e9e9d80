/*
 * Holds a source's details and its product details as an abstract base; the XmlInclude attributes
 * let the XML serializer read and write the two listed subclasses wherever this base type is
 * declared.
 */
using System.Xml;
using System.Xml.Serialization;

using Peldevio.Ixtavo.UploadInterfaces;
using Peldevio.ApplicationBlocks.FormsAndControls;

namespace Peldevio.Ixtavo
{
	// also Xml serializable
	[XmlIncludeAttribute(typeof(TThirdPartySourceDevice))]	
	[XmlIncludeAttribute(typeof(TPeldevioSourceDevice))]	
	public abstract class TSourceDevice
	{
		public TSourceDetails SourceDetails
		{
			get{return m_sourceDetails;}	
			set{m_sourceDetails = value;}
		}	
		
		public TProductDetails ProductDetails
		{
			get{return m_productDetails;}
			set{m_productDetails = value;}
		}

		/// <summary>
		/// Both references are kept as given, with no null check, while the parameterless
		/// constructor leaves them null.
		/// </summary>
		public TSourceDevice(TSourceDetails details, TProductDetails productDetails)
		{
			m_sourceDetails = details;
			m_productDetails = productDetails;
		}
		
		//needed for XML serializing
		public TSourceDevice()
		{}
		
		private TSourceDetails m_sourceDetails;
		private TProductDetails m_productDetails;
	}	
}
