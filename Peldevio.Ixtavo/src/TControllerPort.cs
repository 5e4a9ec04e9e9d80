// TControllerPort - class defining a port on the controller

using System;
using System.Collections;
using System.Xml.Serialization;

namespace Peldevio.Ixtavo
{
	[Serializable()]
	public class TControllerPort
	{
		// member variables
		private TSourceDevice m_Source;
		private int m_PortNumber;
		private string m_PortName;
		private bool m_Enabled;
		/// <summary>
		/// The list starts empty, so a port made with the default constructor never has a null
		/// PortsUsed until a setter or the five-argument constructor puts one in.
		/// </summary>
		private ArrayList m_PortsUsed = new ArrayList();

		// properties
		public TSourceDevice Source
		{
			get
			{
				return m_Source;
			}
			set
			{
				m_Source = value;
			}
		}

		public int PortNumber
		{
			get
			{
				return m_PortNumber;
			}
			set
			{
				m_PortNumber = value;
			}
		}

		public string PortName
		{
			get
			{
				return m_PortName;
			}
			set
			{
				m_PortName = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return m_Enabled;
			}
			set
			{
				m_Enabled = value;
			}
		}

		/// <summary>
		/// The ArrayList is untyped, so this tells the XmlSerializer that each element is an int to
		/// write and read back.
		/// </summary>
		[XmlArrayItem(typeof(int))]
		public ArrayList PortsUsed
		{
			get
			{
				return m_PortsUsed;
			}
			set
			{
				m_PortsUsed = value;
			}
		}
		
		// constructor
		public TControllerPort(TSourceDevice source, int portnumber, string portname, bool enabled, ArrayList portsUsed)
		{
			m_Source = source;
			m_PortNumber = portnumber;
			m_PortName = portname;
			m_Enabled = enabled;
			// The caller's list object itself is stored, so later changes made through either
			// reference show up in both.
			m_PortsUsed = portsUsed;

		}
		// default constructor
		public TControllerPort()
		{}

		// method to create a string
		public override string ToString()
		{
			// add port number first
			string NameString = m_PortNumber.ToString();

			// only add new name if one exists
			if ((m_PortName != "") && (m_PortName != null))
			{
				// For example, port 3 named "Aux" gives "3 - Aux", while a null or empty name
				// leaves just "3".
				NameString = NameString + " - " + m_PortName;
			}

			return NameString;
		}
	}
}
