using System;
using System.Collections;
using System.Text;
using Microsoft.Win32;

//
// Most Recently Used List Manager Class
//
// Function		:	Maintains a list of Most Recently Used files
// Return		:	n/a
// Parameters	:	n/a
// Notes		:	n/a
//
namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// A class that manages a list of Most Recenly Used files or documents.
	/// </summary>
	/// <remarks>
	/// An object of this type maintains a list of MRU entries.  The list of MRU entries is 
	/// optionally persisted to configuration in the registry, under the registry key that is 
	/// passed to the constructor.
	/// </remarks>
	internal sealed class TMruListManager
	{
		// Fields
		internal const int DEFAULT_MAX_ENTRIES = 1;

		/// <summary>
		/// Always at least 1; the constructors replace zero or negative values with
		/// DEFAULT_MAX_ENTRIES.
		/// </summary>
		private int		m_maxEntries;	
		private ArrayList m_mruList;
		/// <summary>
		/// Stays null when no registry key name is given, so nothing is loaded and Persist cannot
		/// write.
		/// </summary>
		private RegistryKey m_regKey;
		private bool	m_persist;

		/// <summary>
		/// Returns the list of files stored by this TMruListManager
		/// </summary>
		internal string []FileList
		{
			get
			{
				// Returns a copy of the entries, most recent first; callers cannot change the list
				// through it.
				return ((m_mruList != null) ? (string [])m_mruList.ToArray(typeof(string)) : null);
			}
		}

		//
		// Constructors
		//

		/// <summary>
		/// Creates a transient MRU list manager.  The MRU entries are not stored between sessions.
		/// </summary>
		internal TMruListManager()
		{
			// No registry key is created here, so LoadExisting finds nothing and the list starts
			// empty.
			m_persist = false;
			this.Initialise();
		}
	
		/// <summary>
		/// Creates an MRU list manager that persists its values between sessions, to the registry
		/// key 'registryKey' (under HKEY_CURRENT_USER unless a root key is given).
		/// </summary>
		/// <param name="maxEntries">The maximum number of entries that are to be maintained in the list</param>
		/// <param name="registryKey">The registry key that will contain the persisted
		/// values.</param>
		/// <param name="persist">A flag that indicates whether to persist MRU entries in configuration or not</param>
        /// <exception cref="ArgumentNullException">The registry key is a null reference and the persist argument is true.</exception>
        /// <exception cref="ArgumentException">The registry key is an emtpy string and the persist argument is true.</exception>
        internal TMruListManager(int maxEntries, string registryKey, bool persist)
		{
			// Zero or negative sizes fall back to a single-entry list rather than being rejected.
			if (maxEntries <= 0)
				m_maxEntries = DEFAULT_MAX_ENTRIES;
			else
				m_maxEntries = maxEntries;

			// A null or empty key name is allowed when persist is false; the list is then purely
			// in memory.
			if(registryKey == null)
				if(persist)
					throw new ArgumentNullException("registryKey", "Cannot have a null registry key name and specify persistence");
			if(registryKey != null && registryKey.Length == 0)
				if(persist)
					throw new ArgumentException("Cannot have an emtpy registry key name and specify persistence");

			m_persist = persist;
			
			// The key is opened or created even when persist is false, so earlier entries are
			// still loaded; they are just never rewritten.
			if(registryKey != null && registryKey.Length > 0)
				this.CreateRegistryKey(registryKey);

			// Must run after CreateRegistryKey so that LoadExisting can read from m_regKey.
			this.Initialise();
		}

		//
		// Methods
		//

		/// <summary>
		/// Adds a new entry to list of MRU entries.
		/// </summary>
		/// <param name="fileName">The name of the MRU file to add to the list.</param>
		internal void Add(string fileName)
		{
			// Remove any existing appearances of this filename from the list
			m_mruList.Remove(fileName);

			// Only keep N number of MRU entries in the list so if the list is already 
			// maxed out then just delete the last one
			if ((m_mruList.Count == m_maxEntries) && (m_mruList.Count > 0)) 
				m_mruList.RemoveAt(m_mruList.Count - 1);

			// Now add the MRU shortcut to the beginning of the ArrayList
			if (m_mruList.Count > 0)
				m_mruList.Insert(0, fileName);
			else
				m_mruList.Add(fileName);
			
			// Save the MRU list to the registry
			this.Persist();
		} // Add

		/// <summary>
		/// Removes the specified file name from the MRU list
		/// </summary>
		/// <param name="fileName">The name of the file to remove</param>
		internal void Remove(string fileName)
		{
			// Removing a name that is not in the list still rewrites the registry when persisting.
			m_mruList.Remove(fileName);
			this.Persist();
		}		
		/// <summary>
		/// Loads existing "File MRUs" into the m_mruList collection
		/// </summary>
		private void LoadExisting()
		{
			// Values are added by their position names as Persist writes them, most recent first
			// (the registry may report the names in any order), and anything beyond m_maxEntries is
			// dropped.
			if(m_regKey != null)
				for(int position = 0; position < m_regKey.ValueCount; position++)
					if(m_mruList.Count < m_maxEntries)
						m_mruList.Add(m_regKey.GetValue(position.ToString()));
		} // LoadExisting

		/// <summary>
		/// Initialises the class.  This is always called from the constructor
		/// </summary>
		private void Initialise()
		{
			m_mruList = new ArrayList();
		
			this.LoadExisting();

		} // Initialise

		/// <summary>
		/// Persists the entries to the m_regKey registry key
		/// </summary>
		private void Persist()
		{
			// All values under the key are deleted before writing, so any other values stored
			// under it are lost.
			if(m_persist)
			{
				// Remove any existing MRU values that are already in RegistryKey.  
				foreach (string valueName in m_regKey.GetValueNames())
                    m_regKey.DeleteValue(valueName);

				// Write out all MRU files to the registry
				for (int i = 0; i < m_mruList.Count; ++i)
				{
					// Value names are the positions "0", "1", ..., so index 0 always holds the
					// most recent file.
					m_regKey.SetValue(i.ToString(), (string)m_mruList[i]);
				}
			}
		} // Persist

		/// <summary>
		/// Creates the registry key named by keyName, optionally starting with the name of a root key
		/// </summary>
		/// <param name="keyName">The registry key name to create</param>
		private void CreateRegistryKey(string keyName)
		{
			RegistryKey rootKey = null;
			String [] parsedPathStr = keyName.Split('\\');

			// If there is a root key specified at the beginning of the string then we ignore it 
			// and start the string building after it
			int keyStartPos = 1;
	
			// A recognised root name is dropped from the path; any other first segment is treated
			// as part of a path under HKEY_CURRENT_USER.
			switch (parsedPathStr[0])
			{
				case "HKEY_CLASSES_ROOT":
					rootKey = Registry.ClassesRoot;
					break;
				case "HKEY_CURRENT_USER":
					rootKey = Registry.CurrentUser;
					break;
				case "HKEY_LOCAL_MACHINE":
					rootKey = Registry.LocalMachine;
					break;
				case "HKEY_USERS":
					rootKey = Registry.Users;
					break;
				case "HKEY_CURRENT_CONFIG":
					rootKey = Registry.CurrentConfig;
					break;
				default:
					rootKey = Registry.CurrentUser;
					// The first segment is kept, e.g. "Software\App\Mru" becomes the subkey
					// "Software\App\Mru" under HKEY_CURRENT_USER.
					keyStartPos = 0;
					break;
			}
		
			StringBuilder subKey = new StringBuilder();

			// Put together the individual registry key sections back together
			for(int i = keyStartPos; i < parsedPathStr.Length; ++i)
				subKey.Append(parsedPathStr[i] + '\\');

			// Trim any leading or trailing '\' characters in the string
			if(subKey[0] == '\\')
				subKey.Remove(0, 1);

			// Each segment is appended with a trailing '\', so only this last one needs removing;
			// "HKEY_CURRENT_USER\A\B" gives "A\B".
			if(subKey[subKey.Length - 1] == '\\')
				subKey.Remove(subKey.Length - 1, 1);
		
			// See if the registry key already exists and build it out if it doesn't
			m_regKey = rootKey.CreateSubKey(subKey.ToString());
		
		} // CreateRegistryKey
	} // TMruListManager
} // Peldevio.ApplicationBlocks.FormsAndControls
