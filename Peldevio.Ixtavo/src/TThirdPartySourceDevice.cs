/*
 * A serializable source device that stores two string settings and exposes the third-party product
 * definition reached through its source details.
 */
namespace Peldevio.Ixtavo
{
	using System;
	using System.Xml.Serialization;

	[Serializable]
	public class TThirdPartySourceDevice : TSourceDevice
	{
		private string m_irTranslatorId;
		private string m_flasherIds;

		/// <summary>
		/// Derived from SourceDetails on every read, so XML serialization skips it; yields null
		/// when SourceDetails is null.
		/// </summary>
		[XmlIgnore] 
		public TThirdPartyProductDefinition ThirdPartyProductDef
		{
			get
			{
				if ( SourceDetails != null )
				{
					return SourceDetails.ThirdPartyProductDefinition;
				}
				return ( null );
			}
		}

		public string IrTranslatorId
		{
			get
			{
				return ( m_irTranslatorId );
			}
			set
			{
				m_irTranslatorId = value;
			}
		}

		public string FlasherIds
		{
			get
			{
				return ( m_flasherIds );
			}
			set
			{
				m_flasherIds = value;
			}
		}

		
		public TThirdPartySourceDevice( TSourceDetails details, TProductDetails productDetails ) : base( details, productDetails )
		{
		}

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; both string fields stay null
		/// here.
		/// </summary>
		public TThirdPartySourceDevice()
		{
		}

	}
}
