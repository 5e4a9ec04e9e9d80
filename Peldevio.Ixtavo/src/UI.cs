/*
 * Describes, through XML serialization attributes, a catalogue that groups manufacturers and their
 * command sets by product type, and a separate document that lists numbering schemes.
 * TManufacturerDocument holds TCommandSetsByProductType entries, each of which holds TManufacturer
 * entries holding TCommandSet objects. TNumberSchemes holds TNumberingScheme entries. Each
 * parameterless constructor creates an empty list, so a new object's collections start non-null.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;

using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.Containers;
using Peldevio.ApplicationBlocks.DocumentView;

using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldevio.Ixtavo
{
	// XML serializable
	public sealed class TManufacturerDocument : TDocumentBaseXml
	{
		
		public TManufacturerDocument()
		{
			m_commandSetsByProduct  = new ArrayList(); 
		}
		
		/// <summary>
		/// The item attribute tells the XML serializer that this untyped list holds
		/// TCommandSetsByProductType objects, so it can write and read them.
		/// </summary>
		[XmlArrayItemAttribute(typeof(TCommandSetsByProductType))]
		public ArrayList CommandSetsByProduct
		{
			get{return m_commandSetsByProduct;}
			set{m_commandSetsByProduct = value;} 
		}
		
		private ArrayList m_commandSetsByProduct;
	}
	
	// XML serializable
	[Serializable]
	public sealed class TCommandSetsByProductType
	{
		
		public TCommandSetsByProductType()
		{
			m_manufacturers = new ArrayList();
		}
		
		[XmlAttributeAttribute("ProductType")]
		public string ProductType
		{
			get{return m_productType;}
			set{ m_productType = value;}
		}
		
					
		[XmlArrayItemAttribute(typeof(TManufacturer))]
		public ArrayList Manufacturers 
		{
			get{return m_manufacturers;}
			set{m_manufacturers = value;}
		} 
		
		private string m_productType; 
		private ArrayList m_manufacturers;
	}
	
	
	
	// XML serializable in a list
	[Serializable]
	public sealed class TManufacturer
	{
		/// <summary>
		/// Keeps the given list itself rather than a copy, and the list stays null if null is
		/// passed.
		/// </summary>
		public TManufacturer(String name, ArrayList commandSets)
		{
			m_name = name;
			m_commandSets = commandSets;
		}
		
		//in a list needs default constructor 
		public TManufacturer()
		{
			m_commandSets = new ArrayList();
		}
		
		[XmlAttributeAttribute("Name")]
		public String Name
		{
			get{return m_name;}
			set{m_name = value;}
		}
	
		/// <summary>
		/// With only a getter, callers can fill CommandSets but cannot replace it through this
		/// property.
		/// </summary>
		[XmlArrayItemAttribute(typeof(TCommandSet))]
		public ArrayList CommandSets
		{
			get{return m_commandSets;}
		}
		
		private String m_name;
		private ArrayList m_commandSets;
	}
	
	//XML document holding the numbering schemes
	public class TNumberSchemes : TDocumentBaseXml
	{
		private ArrayList m_schemes;
		
		
		/// <summary>
		/// Each scheme in the list is written as a NumberingScheme element.
		/// </summary>
		[XmlArrayItemAttribute("NumberingScheme", typeof(TNumberingScheme))]
		public ArrayList Schemes
		{
			get{return m_schemes;}
			set{m_schemes = value;}
		}
		
		//needed for serialising to XML
		public TNumberSchemes()
		{
			m_schemes = new ArrayList();
		}
	}
}
