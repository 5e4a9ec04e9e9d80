using System.Xml;
using System.Xml.Serialization;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// NumberingScheme class for product numbering schemes
	/// </summary>
	public class TNumberingScheme
	{
		///// Implementation Data ////////
		private int			m_schemeId;
		private string		m_schemeName;
		private string		m_schemeDescription;
		private int			m_holdTime;
		private int			m_delayTime;
		private bool		m_needsHoldTime;			

		///////	Properties /////////
		[XmlAttribute("id")]
		public int SchemeId
		{
			get {return m_schemeId;}
			set {m_schemeId = value;}
		}

		/// <summary>
		/// These attributes fix the XML attribute names; renaming them breaks reading files already
		/// saved.
		/// </summary>
		[XmlAttribute("name")]
		public string SchemeName
		{
			get {return m_schemeName;}
			set {m_schemeName = value;}
		}
		
		[XmlAttribute("description")]
		public string SchemeDescription
		{
			get {return m_schemeDescription;}
			set {m_schemeDescription = value;}
		}

		[XmlAttribute("holdTime")]
		public int HoldTime
		{
			get {return m_holdTime;}
			set {m_holdTime = value;}
		}

		[XmlAttribute("delayTime")]
		public int DelayTime
		{
			get {return m_delayTime;}
			set{m_delayTime = value;}
		}

		[XmlAttribute("needsHoldTime")]
		public bool NeedsHoldTime
		{
			get {return m_needsHoldTime;}
			set {m_needsHoldTime = value;}
		}

		///////// Public Methods //////////

		/// <summary>
		/// Constructor
		/// </summary>
		public TNumberingScheme()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="id">Scheme Id</param>
		/// <param name="name">Schem Name</param>
		/// <param name="description">Scheme Description</param>
		public TNumberingScheme(int id, string name, string description, int holdTime, int delayTime, bool needsHoldTime)
		{
			// Fields are set directly, so no validation is applied to the hold or delay times.
			m_schemeId = id;
			m_schemeName = name;
			m_schemeDescription = description;
			m_holdTime = holdTime;
			m_delayTime = delayTime;
			m_needsHoldTime = needsHoldTime;
		}

		/// <summary>
		/// Implementation of Equals so you can try things like
		///   if(numScheme1 == numScheme2)
		///   if(arrayList.Contains(numScheme))
		///  but not as if you would think it would be
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj) 
		{
			// Exact type match is required, so an instance of a derived type never equals a base
			// instance even with the same id.
			if(obj == null || GetType() != obj.GetType()) 
			{
				return false;
			}

			// Equality and hashing rest on the id alone, so two schemes with the same id but
			// different names or times count as equal and collide in hashed collections.
			return m_schemeId == ((TNumberingScheme)obj).SchemeId;
		}

		/// <summary>
		/// GetHashCode override
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Must stay consistent with Equals: both use only the scheme id, so changing the id of
			// a scheme held in a hashed collection strands it.
			return m_schemeId;
		}
	}
}
