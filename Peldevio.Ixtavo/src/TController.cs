using System;
using System.Xml.Serialization;

using Peldevio.Ixtavo.IxtavoCollections;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// A controller placed in a room (driver, receiver or dedicated amplifier): its own copy of the
	/// controller details, the product it was made from, and the sources plugged into its ports.
	/// Rooms store it as XML, so it has a public default constructor and read/write properties.
	/// </summary>
	[Serializable]
	public class TController
	{
		private TSourceList				m_SourceList		= new TSourceList();
		private TControllerDetails		m_ControllerDetails	= null;
		private TProductDetails			m_ProductDetails	= null;

		/// <summary>
		/// Needed for XML serializing
		/// </summary>
		public TController()
		{
		}

		/// <summary>
		/// Creates a controller from details that belong to it alone (the factory passes a clone).
		/// </summary>
		public TController(TControllerDetails controllerDetails, TProductDetails productDetails)
		{
			m_ControllerDetails = controllerDetails;
			m_ProductDetails = productDetails;
		}

		/// <summary>
		/// The sources plugged into this controller's ports. It is declared before ControllerDetails
		/// so that on loading it is filled first, and the ports can then be joined to its sources.
		/// </summary>
		public TSourceList SourceList
		{
			get { return m_SourceList; }
			set { m_SourceList = value; }
		}

		/// <summary>
		/// Setting the details joins each port's source to the source of the same name in
		/// SourceList. Loaded from XML, a port holds a separate copy of its source; afterwards the
		/// port and the list hold the same object, as they did when the source was plugged in.
		/// </summary>
		public TControllerDetails ControllerDetails
		{
			get { return m_ControllerDetails; }
			set
			{
				m_ControllerDetails = value;
				if (m_ControllerDetails != null)
				{
					foreach (TControllerPort port in m_ControllerDetails.ControllerPorts)
					{
						if (port.Source != null)
						{
							foreach (TSourceDevice source in m_SourceList)
							{
								if (source.SourceDetails.SourceName == port.Source.SourceDetails.SourceName)
								{
									port.Source = source;
									break;
								}
							}
						}
					}
				}
			}
		}

		public TProductDetails ProductDetails
		{
			get { return m_ProductDetails; }
			set { m_ProductDetails = value; }
		}

		/// <summary>
		/// True when the controller's product must be sent settings over the serial link.
		/// </summary>
		[XmlIgnore()]
		public bool NeedsUpload
		{
			get { return m_ControllerDetails.NeedsUpload; }
		}

		/// <summary>
		/// Plugs a source into the port with the given number. A source already plugged into
		/// another port of this controller is moved. A missing or disabled port, or one holding
		/// another source, throws and leaves the controller unchanged.
		/// </summary>
		public void PlugInSource(TSourceDevice source, int portNumber)
		{
			TControllerPort target = null;
			foreach (TControllerPort port in m_ControllerDetails.ControllerPorts)
			{
				if (port.PortNumber == portNumber)
				{
					target = port;
					break;
				}
			}
			if (target == null)
			{
				throw new Exception("Port does not exist on controller");
			}
			if (!target.Enabled)
			{
				throw new Exception("Port is disabled");
			}
			if (target.Source != null && target.Source != source)
			{
				throw new Exception("Port is already being used");
			}

			foreach (TControllerPort port in m_ControllerDetails.ControllerPorts)
			{
				if (port.Source == source)
				{
					port.Source = null;
				}
			}
			target.Source = source;
			if (!((System.Collections.IList)m_SourceList).Contains(source))
			{
				m_SourceList.Add(source);
			}
		}

		/// <summary>
		/// Frees every port holding the source and takes it out of SourceList. A source that is not
		/// plugged in is ignored.
		/// </summary>
		public void UnplugSource(TSourceDevice source)
		{
			foreach (TControllerPort port in m_ControllerDetails.ControllerPorts)
			{
				if (port.Source == source)
				{
					port.Source = null;
				}
			}
			if (((System.Collections.IList)m_SourceList).Contains(source))
			{
				m_SourceList.Remove(source);
			}
		}

		/// <summary>
		/// Returns the number of the port holding the source, or -1 when it is not plugged in.
		/// </summary>
		public int GetPortNumber(TSourceDevice source)
		{
			foreach (TControllerPort port in m_ControllerDetails.ControllerPorts)
			{
				if (port.Source == source)
				{
					return port.PortNumber;
				}
			}
			return -1;
		}
	}
}
