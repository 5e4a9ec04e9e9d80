/*
 * Holds a wizard's page list as an XML document, with each Pages entry serialised as a string
 * item. The constructor starts the list empty, but the setter accepts any list.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.DocumentView;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Summary description for PageConfiguration.
	/// </summary>
	/// 
	public class TWizardPageConfiguration : TDocumentBaseXml
	{
		#region data

		private ArrayList				m_pages;

		[XmlArrayItemAttribute(Type=typeof(string))]
		public ArrayList Pages
		{
			get { return m_pages; }
			set { m_pages = value; }
		}
		#endregion

		public TWizardPageConfiguration()
		{
			m_pages = new ArrayList();
		}
	}
}
