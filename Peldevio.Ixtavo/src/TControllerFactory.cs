using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.Ixtavo.PropertiesControls;
using Peldevio.Ixtavo.UploadInterfaces;

namespace Peldevio.Ixtavo
{
	// TControllerFactory is a singleton class

	public sealed class TControllerFactory
	{
		// member variables
		private static volatile TControllerFactory m_Instance = null;
		private static object syncObject = new object();
		private Hashtable m_Controllers;
		private string m_ControllersDirectory;

		// constructor - Singleton so therefore private
		private TControllerFactory()
		{
			m_Controllers = new Hashtable();

			// set directory for Controllers
			string Directory = TDataStore.Instance.FullPath;
			// FullPath is joined without a separator, so it must already end in a backslash for
			// the folder to sit inside the data store.
			m_ControllersDirectory = Directory + @"Controllers\";
			
			// create controllers directory if it does not exist
			System.IO.Directory.CreateDirectory(m_ControllersDirectory);

			// load all known Controllers
			LoadControllers();
		}


		// Property - returns instance of this singleton class
		public static TControllerFactory Instance
		{
			get
			{
				// lock and create instance if this is first call
				if (m_Instance == null) 
				{
					// Double-checked locking: m_Instance is volatile so a thread outside the lock
					// sees a fully constructed instance.
					lock (syncObject) 
					{
						if (m_Instance == null)
						{
							m_Instance = new TControllerFactory();
						}
					}
				}

				// return instance
				return m_Instance;
			}
		}


		// Method Definitions

		// method to create all known Controllers
		private void LoadControllers ()
		{
			// first get files in Controllers directory
			string [] Controllers = System.IO.Directory.GetFiles(m_ControllersDirectory, "*.xml");

			// loop thorough files adding each Controller into master list
			foreach (string Controller in Controllers)
			{
				// An unreadable or invalid file is ignored so one bad file never stops the rest of
				// the catalogue from loading.
				try
				{
					using (System.IO.FileStream controllerStream = new FileStream(Controller, FileMode.Open, FileAccess.Read))
					{
						TControllerDetails ctrDetails = this.DeserializeControllerDetails(controllerStream);
						// Controllers are keyed by product name, so a second file with the same
						// product name makes Add throw and is skipped by the empty catch below.
						m_Controllers.Add(ctrDetails.ProductName, ctrDetails);
					}
				}
				catch {}
			}
		}


		// method to create instance of a particular Controller
		public TController CreateController(TControllerDetails controllerDetails, TProductDetails productDetails)
		{
			// The details are cloned so that editing one controller does not change the catalogue
			// entry shared by every other controller of that product.
			return(new TController(controllerDetails.Clone(), productDetails));
		}


		// method to create instance of ControllerDetails
		public TControllerDetails CreateControllerDetails(TProductDetails product)
		{
			// Returns the shared catalogue entry itself, not a copy; callers who change it change
			// the catalogue.
			if (m_Controllers.ContainsKey(product.ProductName))
				return (TControllerDetails)m_Controllers[product.ProductName];
				else
				return null;
		}


		// method to create instance of ControllerPropertiesControl object
		public TControllerPropertiesControl CreateControllerProperties(TRoom room, TControllerDetails controllerDetails)
		{
			if (controllerDetails.AdvancedProperties)
			{
				try
				{
					Type t = Type.GetType(controllerDetails.AdvancedPropertiesControlReflectionName);

					//Advanced implementations will derive from TControllerPropertiesControl
					object[] ctorArgs = new object[] {room, controllerDetails};

					// The type is loaded again from its assembly file and built through its public
					// (room, details) constructor; any failure, including an unknown type name,
					// ends in null.
					return (TControllerPropertiesControl)Activator.CreateInstanceFrom(t.Assembly.Location, t.FullName, false, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, ctorArgs, null, null, null).Unwrap();
				}
				catch (Exception)
				{
					// threw exception - return null
				}
			}

			return null;
		}


		// method to create instance of ControllerUploader object
		public TControllerUploader CreateControllerUploader(TControllerDetails controllerDetails)
		{
			// Null is returned when no upload is needed or no uploader type is named.
			if (controllerDetails.NeedsUpload && controllerDetails.ControllerUploaderReflectionName != null)
			{
				try
				{
					Type t = Type.GetType(controllerDetails.ControllerUploaderReflectionName);

					object[] ctorArgs = new object[] {controllerDetails};					

					TControllerUploader uploader = (TControllerUploader)Activator.CreateInstanceFrom(t.Assembly.Location, t.FullName, false, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, ctorArgs, null, null, null).Unwrap();
					// The new uploader is also stored on the details so later code can reach it
					// from there.
					controllerDetails.ControllerUploader = uploader;
					return uploader;
				}
				catch 
				{
					// threw exception - return null
				}
			}

			return null;
		}


		// method to add controller
		public void AddController(TControllerDetails controllerDetails)
		{
			// add to dictionary
			m_Controllers.Add(controllerDetails.ProductName, controllerDetails);

			// write to disk
			this.SerializeControllerDetails (controllerDetails);
		}

		// method to remove a controller
		public void RemoveController(string productName)
		{
			// only delete if it exists
			if (m_Controllers.ContainsKey(productName))
			{
				m_Controllers.Remove(productName);
				// The file name is the product name plus ".xml", matching the name
				// SerializeControllerDetails writes.
				System.IO.File.Delete(m_ControllersDirectory + productName + ".xml");
			}
		}

		public TControllerDetails DeserializeControllerDetails(Stream stream)
		{
			try
			{
				XmlSerializer deserializer = new XmlSerializer(typeof(TControllerDetails));
				return (TControllerDetails)deserializer.Deserialize(stream);
			}
			catch (Exception e)
			{
				// The original error is kept as the inner exception.
				throw new Exception("Unable to deserialize controller from stream", e);
			}
		}


		// method to write Controller details to disk
		public void SerializeControllerDetails(TControllerDetails ctrDetails)
		{
			// FileMode.Create overwrites any existing file for this product.
			using (Stream stream = new FileStream(m_ControllersDirectory + ctrDetails.ProductName + ".xml", FileMode.Create, FileAccess.Write))
			{
				this.SerializeControllerDetails(ctrDetails, stream);
			}
		}


		// method to write Controller details to stream
		public void SerializeControllerDetails(TControllerDetails ctrDetails, Stream stream)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(ctrDetails.GetType());
				serializer.Serialize(stream, ctrDetails);
			}
			catch (Exception)
			{
				// The underlying serializer error is not passed on; only the product name is
				// reported.
				throw new Exception("Unable to serialize source " + ctrDetails.ProductName + " to disk");
			}
		}

		// destruction
		public void Destroy()
		{
			// lock and destroy
			lock (syncObject) 
			{
				// Only clears the reference; the next call to Instance builds a fresh factory and
				// reloads the catalogue from disk.
				m_Instance = null;
			}
		}
	}
}
