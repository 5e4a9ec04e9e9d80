using System;
using System.IO;

namespace Peldevio.ApplicationBlocks.DataStore
{
	/// <summary>
	/// The application's data folder. Its place comes from the IXTAVO2_DATA setting (an environment
	/// variable); without it the folder is C:\Ixtavo2\. FullPath always ends in a separator, since
	/// callers append file and folder names to it directly.
	/// </summary>
	public sealed class TDataStore
	{
		/// <summary>The name of the setting that points the data folder elsewhere.</summary>
		public const string DATA_FOLDER_SETTING = "IXTAVO2_DATA";
		private const string DEFAULT_FOLDER = @"C:\Ixtavo2\";

		private static volatile TDataStore m_Instance = null;
		private static object syncObject = new object();
		private string m_FullPath;

		private TDataStore()
		{
			string folder = Environment.GetEnvironmentVariable(DATA_FOLDER_SETTING);
			if (folder == null || folder.Length == 0)
				folder = DEFAULT_FOLDER;
			if (!folder.EndsWith("\\") && !folder.EndsWith("/"))
				folder += Path.DirectorySeparatorChar;
			m_FullPath = folder;
		}

		/// <summary>
		/// Returns the single instance of the data store.
		/// </summary>
		public static TDataStore Instance
		{
			get
			{
				if (m_Instance == null)
				{
					lock (syncObject)
					{
						if (m_Instance == null)
							m_Instance = new TDataStore();
					}
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// The data folder, ending in a separator.
		/// </summary>
		public string FullPath
		{
			get { return m_FullPath; }
		}
	}
}
