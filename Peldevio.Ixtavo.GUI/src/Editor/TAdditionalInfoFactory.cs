using System;
using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Gives the editor the panel for the extra settings of each product type: controllers
	/// (drivers, dedicated amplifiers and receivers), remote control units and sources. Rooms
	/// have no panel, so the editor does not offer them.
	/// </summary>
	public class TAdditionalInfoFactory
	{
		private static TAdditionalInfoFactory m_instance = null;

		private TAdditionalInfoFactory()
		{
		}

		/// <summary>
		/// The one factory, created on first use.
		/// </summary>
		public static TAdditionalInfoFactory Instance
		{
			get
			{
				if(m_instance == null)
				{
					m_instance = new TAdditionalInfoFactory();
				}
				return m_instance;
			}
		}

		/// <summary>
		/// True when GetAdditionalInfoControl has a panel for products of this type.
		/// </summary>
		public bool SupportProductType(TProductDetails.ItemTypes itemType)
		{
			switch(itemType)
			{
				case TProductDetails.ItemTypes.RCU:
				case TProductDetails.ItemTypes.Driver:
				case TProductDetails.ItemTypes.DedicatedAmp:
				case TProductDetails.ItemTypes.Receiver:
				case TProductDetails.ItemTypes.Source:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// A new panel for the product's type, bound to the product; an empty panel, which shows
		/// no additional properties, for no product or a type that SupportProductType rejects.
		/// </summary>
		public TAdditionalInfoControl GetAdditionalInfoControl(TProductDetails productDetails)
		{
			if(productDetails == null)
				return new TAdditionalInfoControl();
			switch(productDetails.ItemType)
			{
				case TProductDetails.ItemTypes.RCU:
					return new TRcuAdditionalInfoControl(productDetails);
				case TProductDetails.ItemTypes.Driver:
				case TProductDetails.ItemTypes.DedicatedAmp:
				case TProductDetails.ItemTypes.Receiver:
					return new TControllerAdditionalInfoControl(productDetails);
				case TProductDetails.ItemTypes.Source:
					return new TSourceAdditionalInfoControl(productDetails);
				default:
					return new TAdditionalInfoControl(productDetails);
			}
		}
	}
}
