using System;
using System.IO;
using System.Xml.Serialization;

using Peldevio.ApplicationBlocks.DataStore;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldevio.Ixtavo
{
	[Serializable]
	public class TInstallerDetails {
		private static TInstallerDetails m_DefaultInstallerDetailsInternal;
		private static TDataStore m_DataStore;

		/// <summary>
		/// Loaded lazily from Installer.xml in the data store folder and cached for the whole
		/// process. Any load failure replaces it with an empty instance; only a missing file is
		/// then written back as Installer.xml by the setter.
		/// </summary>
		[XmlIgnore] public static TInstallerDetails m_DefaultInstallerDetails {
			get {
				if (m_DefaultInstallerDetailsInternal == null) {
					FileStream fs = null;
					try {
						// m_DataStore is otherwise only set by the instance constructor, so it is
						// taken here in case no TInstallerDetails has been constructed yet.
						m_DataStore = TDataStore.Instance;
						string sPath = m_DataStore.FullPath;
						// The file name is appended directly, so FullPath is expected to end with
						// a path separator.
						fs = new FileStream(sPath+"Installer.xml", FileMode.Open, FileAccess.Read);
						XmlSerializer ser = new XmlSerializer(typeof(TInstallerDetails));
						m_DefaultInstallerDetailsInternal = (TInstallerDetails)ser.Deserialize(fs);
					}  catch (FileNotFoundException fnfe) {
						// This goes through the property setter, so a missing file is recreated on
						// disk with empty details.
						m_DefaultInstallerDetails = new TInstallerDetails();

						// Publishing is limited to NT-family Windows platforms.
						if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
							ExceptionManager.Publish(fnfe);
						}
					}  catch (Exception e) {
						// catch-all so bad file doesn't crash app
						m_DefaultInstallerDetailsInternal = new TInstallerDetails();

						if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
							ExceptionManager.Publish(e);
						}
					}  finally {
						if (fs != null) {
							fs.Close();
						}
					}
				}

				return m_DefaultInstallerDetailsInternal;
			}

			// A null value is ignored: neither the cache nor the file changes. Otherwise the cache
			// is updated before the write, so the new value is kept even if saving throws.
			set {
				if (value != null) {
					FileStream writer = null;
					string sPath = m_DataStore.FullPath;

					m_DefaultInstallerDetailsInternal = value;
					XmlSerializer ser = new XmlSerializer(typeof(TInstallerDetails));
					writer = new FileStream(sPath+"Installer.xml", FileMode.Create);
					ser.Serialize(writer, m_DefaultInstallerDetailsInternal);
					writer.Close();
				}
			}
		}

		/// <summary>
		/// Every construction, including the one XmlSerializer does while loading, refreshes the
		/// shared data store reference.
		/// </summary>
		public TInstallerDetails() {
			m_DataStore = TDataStore.Instance;
		}

		private string m_NameInternal;
		public string m_Name {
			get {
				return m_NameInternal;
			}

			set {
				m_NameInternal = value;
			}
		}

		private string m_CompanyNameInternal;
		public string m_CompanyName {
			get {
				return m_CompanyNameInternal;
			}

			set {
				m_CompanyNameInternal = value;
			}
		}

		private string m_WebSiteInternal;
		public string m_WebSite {
			get {
				return m_WebSiteInternal;
			}

			set {
				m_WebSiteInternal = value;
			}
		}

		private string m_StreetInternal;
		public string m_Street {
			get {
				return m_StreetInternal;
			}

			set {
				m_StreetInternal = value;
			}
		}

		private string m_CityInternal;
		public string m_City {
			get {
				return m_CityInternal;
			}

			set {
				m_CityInternal = value;
			}
		}

		private string m_RegionInternal;
		public string m_Region {
			get {
				return m_RegionInternal;
			}

			set {
				m_RegionInternal = value;
			}
		}

		private string m_PostCodeInternal;
		public string m_PostCode {
			get {
				return m_PostCodeInternal;
			}

			set {
				m_PostCodeInternal = value;
			}
		}

		private string m_TelephoneInternal;
		public string m_Telephone {
			get {
				return m_TelephoneInternal;
			}

			set {
				m_TelephoneInternal = value;
			}
		}

		private string m_EmailInternal;
		public string m_Email {
			get {
				return m_EmailInternal;
			}

			set {
				m_EmailInternal = value;
			}
		}
	}
}
