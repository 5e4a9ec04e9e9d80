/*
 * Holds a group's name and a list of rooms that is written to XML as strings.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Peldevio.Ixtavo
{
	[Serializable()]
	public class TGroup
	{
		// member variables

		private string m_Name;
		private ArrayList m_Rooms = new ArrayList();
		
		// properties
		public string Name
		{
			get{return m_Name;}
			set{m_Name = value;}
		}

		/// <summary>
		/// Rooms has no setter, so callers change the existing list in place.
		/// </summary>
		[XmlArrayItem(Type = typeof(string))]
		public ArrayList Rooms
		{
			get{return m_Rooms;}
		}


		// constructor
		public TGroup()
		{}
	}
}
