namespace Peldevio.Ixtavo
{
	/// <summary>
	/// This class is used to contain the details of a customer. It exposes a set of public properties
	/// to facilitate serialisation to XML using the XML Serializer.
	/// </summary>
	public class TCustomerDetails
	{
		//private members
		private string m_NameInternal = null;
		/// <summary>
		/// The public properties carry m_ names, so those are the XML element names written by
		/// XmlSerializer; renaming them changes the file format.
		/// </summary>
		private string m_StreetInternal = null;
		private string m_CityInternal = null;
		private string m_RegionInternal = null;
		private string m_PostCodeInternal = null;
		private string m_TelephoneInternal = null;

		/// <summary>
		/// Exposed property for the customers name
		/// </summary>
		public string m_Name
		{
			// Plain pass-through; no trimming or validation is done on any customer field.
			get{return m_NameInternal;}
			set{m_NameInternal = value;}
		}

		/// <summary>
		/// Exposed property for the customers street address
		/// </summary>
		public string m_Street
		{
			get{return m_StreetInternal;}
			set{m_StreetInternal = value;}
		}

		/// <summary>
		/// Exposed property for the customers city
		/// </summary>
		public string m_City
		{
			get{return m_CityInternal;}
			set{m_CityInternal = value;}
		}

		/// <summary>
		/// Exposed property for the customers region
		/// </summary>
		public string m_Region
		{
			get{return m_RegionInternal;}
			set{m_RegionInternal = value;}
		}

		/// <summary>
		/// Exposed property for the customers postcode
		/// </summary>
		public string m_PostCode
		{
			get{return m_PostCodeInternal;}
			set{m_PostCodeInternal = value;}
		}

		/// <summary>
		/// Exposed property for the customers telephone number
		/// </summary>
		public string m_Telephone
		{
			get{return m_TelephoneInternal;}
			set{m_TelephoneInternal = value;}
		}
	}
}
