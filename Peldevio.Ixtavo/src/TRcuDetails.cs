/*
 * Holds the settings for one RCU product: a subzone flag, advanced-property key/value pairs, an
 * upload flag, and the names of a properties control and an uploader. XML serialization stores
 * only the plain values and the two reflection names, because the control and uploader objects are
 * marked XmlIgnore. The uploader is created on first read through TRcuFactory.Instance, which
 * receives this object. Clone copies the key/value pairs one by one but shares the uploader object
 * and leaves the properties control unset.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;

using Peldevio.Ixtavo;
using Peldevio.Ixtavo.PropertiesControls;
using Peldevio.Ixtavo.UploadInterfaces;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Summary description for TRcuDetails.
	/// </summary>
	[Serializable()]
	public class TRcuDetails
	{
		private bool			m_Subzone						= false;
		private bool			m_AdvancedProperties			= false;
		/// <summary>
		/// Starts as an empty list rather than null, so Clone can iterate it even when nothing was
		/// loaded.
		/// </summary>
		private TKeyValuePairList	m_AdvancedPropertiesList		= new TKeyValuePairList();
		private bool			m_NeedsUpload					= false;
		private string			m_productName					= null;

		private	string						m_AdvancedPropertiesControlReflectionName		= null;
		private TRcuPropertiesControl	m_AdvancedPropertiesControl						= null;

		private	string				m_RcuUploaderReflectionName					= null;
		private	TRcuUploader		m_RcuUploader								= null;

		public TRcuDetails()
		{
		}


		public string ProductName
		{
			get { return m_productName; }
			set { m_productName = value; }
		}

		public bool InSubzone
		{
			get { return m_Subzone; }
			set { m_Subzone = value; }
		}

		public bool AdvancedProperties
		{
			get { return m_AdvancedProperties; }
			set { m_AdvancedProperties = value; }
		}

		[XmlArrayItem(Type = typeof(TKeyValuePair))]
		public TKeyValuePairList AdvancedPropertiesList
		{
			get { return m_AdvancedPropertiesList; }
			set { m_AdvancedPropertiesList = value; }
		}

		public string AdvancedPropertiesControlReflectionName
		{
			get { return m_AdvancedPropertiesControlReflectionName; }
			set { m_AdvancedPropertiesControlReflectionName = value; }
		}

		[XmlIgnore()]
		public TRcuPropertiesControl AdvancedPropertiesControl
		{
			get { return m_AdvancedPropertiesControl; }
			set { m_AdvancedPropertiesControl = value; }
		}


		public bool NeedsUpload
		{
			get { return m_NeedsUpload; }
			set { m_NeedsUpload = value; }
		}

		public string RcuUploaderReflectionName
		{
			get {return m_RcuUploaderReflectionName;}
			set {m_RcuUploaderReflectionName = value;}
		}

		[XmlIgnore()] 
		public TRcuUploader RcuUploader
		{
			get
			{
				// Caches the factory result; if the factory returns null, the next read asks the
				// factory again.
				if(m_RcuUploader == null)
				{
					m_RcuUploader = TRcuFactory.Instance.CreateRcuUploader(this);
				}
				return m_RcuUploader;
			}
			set {m_RcuUploader = value;}
		}

		/// <summary>
		/// My very own clone function
		/// </summary>
		/// <returns></returns>
		public TRcuDetails Clone()
		{
			TRcuDetails clone = new TRcuDetails();

			clone.AdvancedProperties = this.AdvancedProperties;
			// Each pair is cloned into a new list, so editing the clone's properties never changes
			// the source's pairs.
			clone.AdvancedPropertiesList = new TKeyValuePairList();
			foreach (TKeyValuePair item in AdvancedPropertiesList)
			{
				clone.AdvancedPropertiesList.Add(item.Clone());
			}

			clone.ProductName = this.ProductName;

			clone.AdvancedPropertiesControlReflectionName = this.AdvancedPropertiesControlReflectionName;

			clone.InSubzone = this.InSubzone;

			clone.NeedsUpload = this.NeedsUpload;

			clone.RcuUploaderReflectionName = this.RcuUploaderReflectionName;

			// Reading this.RcuUploader may make the source create its uploader first. If that
			// throws, the error is swallowed and the clone's uploader stays null until its own
			// first read.
			try{clone.RcuUploader = this.RcuUploader;}
			catch(Exception) {}

			return clone;

		}
	}
}
