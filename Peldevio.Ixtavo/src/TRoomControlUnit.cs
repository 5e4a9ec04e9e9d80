using System;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// A room control unit (RCU) placed in a room: its own copy of the RCU details and the product
	/// it was made from. Rooms store it as XML, so it has a public default constructor and
	/// read/write properties. Made by TRcuFactory.CreateRcu.
	/// </summary>
	[Serializable]
	public class TRoomControlUnit
	{
		private TRcuDetails			m_RcuDetails		= null;
		private TProductDetails		m_ProductDetails	= null;

		/// <summary>
		/// Needed for XML serializing
		/// </summary>
		public TRoomControlUnit()
		{
		}

		public TRoomControlUnit(TRcuDetails rcuDetails, TProductDetails productDetails)
		{
			m_RcuDetails = rcuDetails;
			m_ProductDetails = productDetails;
		}

		public TRcuDetails RcuDetails
		{
			get { return m_RcuDetails; }
			set { m_RcuDetails = value; }
		}

		public TProductDetails ProductDetails
		{
			get { return m_ProductDetails; }
			set { m_ProductDetails = value; }
		}
	}
}
