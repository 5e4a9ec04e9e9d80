/*
 * A serializable value holder for a product's name, item type and image name, with Clone making a
 * new instance that holds the same three values.
 */
namespace Peldevio.Ixtavo
{
	using System;
	
	/// <summary>
	/// Summary description for TProductDetails.
	/// </summary>
	[Serializable]
	public class TProductDetails
	{
		
		#region Types ...
		public enum ItemTypes {RCU, Driver, DedicatedAmp, Receiver, Source, Room};

		string m_ProductNameInternal;
		ItemTypes m_ItemTypeInternal;
		string m_ImageNameInternal;
		#endregion

		#region ctor
		/// <summary>
		/// ItemType stays at RCU, the enum's first member, and both strings stay null.
		/// </summary>
		public TProductDetails()
		{
		}

		public TProductDetails(string name, ItemTypes type, string imageName)
		{
			m_ProductNameInternal =	name;
			m_ItemTypeInternal =	type;
			ImageName =				imageName;
		}
		#endregion

		#region Properties
		public string ProductName
		{
			get { return m_ProductNameInternal;  }
			set {  m_ProductNameInternal = value; }
		}

		public ItemTypes ItemType
		{
			get { return  m_ItemTypeInternal; }
			set { m_ItemTypeInternal = value;}
		}

		public string ImageName
		{
			get { return m_ImageNameInternal; }
			set { m_ImageNameInternal = value; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Clones the object
		/// </summary>
		public TProductDetails Clone()
		{
		   // The copy goes through the three-argument constructor, so it is a separate object that
		   // shares the same string references.
		   return new TProductDetails(ProductName,ItemType,ImageName);
		}

		#endregion

	}
}
