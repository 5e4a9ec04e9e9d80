using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.Ixtavo.PropertiesControls;
using Peldevio.Ixtavo.UploadInterfaces;

namespace Peldevio.Ixtavo
{
	// TRcuFactory is a singleton class; the RCU catalogue, kept like the controller catalogue

	public sealed class TRcuFactory
	{
		// member variables
		private static volatile TRcuFactory m_Instance = null;
		private static object syncObject = new object();
		private Hashtable m_Rcus;
		private string m_RcusDirectory;

		// constructor - Singleton so therefore private
		private TRcuFactory()
		{
			m_Rcus = new Hashtable();

			// set directory for Rcus; FullPath ends in a separator
			m_RcusDirectory = TDataStore.Instance.FullPath + @"Rcus\";

			// create Rcus directory if it does not exist
			System.IO.Directory.CreateDirectory(m_RcusDirectory);

			// load all known Rcus
			LoadRcus();
		}


		// Property - returns instance of this singleton class
		public static TRcuFactory Instance
		{
			get
			{
				// lock and create instance if this is first call
				if (m_Instance == null) 
				{
					lock (syncObject) 
					{
						if (m_Instance == null)
						{
							m_Instance = new TRcuFactory();
						}
					}
				}

				// return instance
				return m_Instance;
			}
		}


		// Method Definitions

		// method to load all known Rcus
		private void LoadRcus ()
		{
			// first get files in Rcus directory
			string [] Rcus = System.IO.Directory.GetFiles(m_RcusDirectory, "*.xml");

			// loop through files adding each Rcu into master list; an unreadable file, or a second
			// file with the same product name, is skipped
			foreach (string Rcu in Rcus)
			{
				try
				{
					using (System.IO.FileStream rcuStream = new FileStream(Rcu, FileMode.Open, FileAccess.Read))
					{
						TRcuDetails rcuDetails = this.DeserializeRcuDetails(rcuStream);
						m_Rcus.Add(rcuDetails.ProductName, rcuDetails);
					}
				}
				catch {}
			}
		}


		// method to create instance of a particular Rcu
		public TRoomControlUnit CreateRcu(TRcuDetails rcuDetails, TProductDetails productDetails)
		{
			return(new TRoomControlUnit(rcuDetails, productDetails));
		}


		// method to create instance of RcuDetails
		public TRcuDetails CreateRcuDetails(TProductDetails product)
		{
			// Returns the catalogue entry itself, as the controller factory does; callers clone it
			// before changing it. Null when the product is unknown.
			if (m_Rcus.ContainsKey(product.ProductName))
				return (TRcuDetails)m_Rcus[product.ProductName];
			else
				return null;
		}


		// method to create instance of RcuPropertiesControl object
		public TRcuPropertiesControl CreateRcuProperties(TRcuDetails rcuDetails, TInstallationDefinition installation)
		{
			if (rcuDetails.AdvancedProperties)
			{
				try
				{
					Type t = Type.GetType(rcuDetails.AdvancedPropertiesControlReflectionName);

					//Advanced implementations will derive from TRcuPropertiesControl
					object[] ctorArgs = new object[] {rcuDetails, installation};

					// Built through its public (details, installation) constructor and kept on the
					// details, where the RCU forms look for it; any failure, including an unknown
					// type name, ends in null.
					TRcuPropertiesControl control = (TRcuPropertiesControl)Activator.CreateInstanceFrom(t.Assembly.Location, t.FullName, false, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, ctorArgs, null, null, null).Unwrap();
					rcuDetails.AdvancedPropertiesControl = control;
					return control;
				}
				catch (Exception)
				{
					// threw exception - return null
				}
			}

			return null;
		}


		// method to create instance of RcuUploader object
		public TRcuUploader CreateRcuUploader(TRcuDetails rcuDetails)
		{
			// Null is returned when no upload is needed or no uploader type is named.
			if (rcuDetails.NeedsUpload && rcuDetails.RcuUploaderReflectionName != null)
			{
				try
				{
					Type t = Type.GetType(rcuDetails.RcuUploaderReflectionName);

					object[] ctorArgs = new object[] {rcuDetails};

					TRcuUploader uploader = (TRcuUploader)Activator.CreateInstanceFrom(t.Assembly.Location, t.FullName, false, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, ctorArgs, null, null, null).Unwrap();
					// Callers read the new uploader back from the details.
					rcuDetails.RcuUploader = uploader;
					return uploader;
				}
				catch 
				{
					// threw exception - return null
				}
			}

			return null;
		}


		// method to add rcu
		public void AddRcu(TRcuDetails rcuDetails)
		{
			// add to dictionary
			m_Rcus.Add(rcuDetails.ProductName, rcuDetails);

			// write to disk
			this.SerializeRcuDetails (rcuDetails);
		}

		// method to remove an rcu
		public void RemoveRcu(string productName)
		{
			// only delete if it exists
			if (m_Rcus.ContainsKey(productName))
			{
				m_Rcus.Remove(productName);
				System.IO.File.Delete(m_RcusDirectory + productName + ".xml");
			}
		}

		public TRcuDetails DeserializeRcuDetails(Stream stream)
		{
			try
			{
				XmlSerializer deserializer = new XmlSerializer(typeof(TRcuDetails));
				return (TRcuDetails)deserializer.Deserialize(stream);
			}
			catch (Exception e)
			{
				throw new Exception("Unable to deserialize rcu from stream", e);
			}
		}


		// method to write Rcu details to disk, as <product name>.xml
		public void SerializeRcuDetails(TRcuDetails rcuDetails)
		{
			using (Stream stream = new FileStream(m_RcusDirectory + rcuDetails.ProductName + ".xml", FileMode.Create, FileAccess.Write))
			{
				try
				{
					XmlSerializer serializer = new XmlSerializer(rcuDetails.GetType());
					serializer.Serialize(stream, rcuDetails);
				}
				catch (Exception)
				{
					throw new Exception("Unable to serialize rcu " + rcuDetails.ProductName + " to disk");
				}
			}
		}
	}
}
