using System;

using Peldevio.ApplicationBlocks.Containers;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.DocumentView;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Summary description for TPresetLibrary.
	/// </summary>
	public sealed class TPresetLibrary  : TDocumentBaseXml
	{
		#region Data Members
		public TPresetTableCollectionWithEvents PresetTables;

		private static TDataStore m_DataStore;
		private string			  m_presetPath;
		#endregion

		#region Constructors and dtor
		private static volatile TPresetLibrary m_instance = null;
		private static object syncObject = new Object();
		private static string m_filePath = "PresetLibrary.xml";

		private TPresetLibrary ()
		{
			// Stored in a static field although set per instance; the library is a singleton, so
			// this runs once.
			m_DataStore = TDataStore.Instance;
			
			PresetTables = new TPresetTableCollectionWithEvents();

			// Loading happens before the collection handlers are hooked, and LoadPresets may
			// replace PresetTables, so the handlers below attach to whichever collection survives
			// loading.
			LoadPresets();

			PresetTables.AddItemHandler += new TCollectionWithEvents.AddItemDelegate(TableAddedTo);
			PresetTables.ChangeItemHandler += new TCollectionWithEvents.ChangeItemDelegate(TableChanged);
			PresetTables.ClearItemsHandler += new TCollectionWithEvents.ClearItemsDelegate(TableChanged);
			PresetTables.RemoveItemHandler += new TCollectionWithEvents.RemoveItemDelegate(TableChanged);

			// Set last so that nothing done during construction leaves the document marked dirty.
			State = TDocumentState.Loaded;
		}

		/// <summary>
		/// Every change to any table or preset saves the whole file at once; bulk edits therefore
		/// write the file once per change.
		/// </summary>
		public void TableChanged(object sender, TCollectionWithEventsEventArgs e)
		{
			State = TDocumentState.Dirty;
			SavePresets();
		}

		public void TableAddedTo(object sender, TCollectionWithEventsEventArgs e)
		{
			((TPresetTable)e.Item).ChangeItemHandler += new TCollectionWithEvents.ChangeItemDelegate(TableChanged);
			// The new table's change handler is attached before saving so later edits inside it
			// also persist.
			TableChanged(sender, e);
		}



		public static TPresetLibrary Instance
		{
			get
			{
				// Double-checked locking; the field is volatile so the second thread sees a fully
				// built instance.
				if (m_instance == null) 
				{
					lock (syncObject) 
					{
						if (m_instance == null)
						{
							m_instance = new TPresetLibrary();
						}
					}
				}
				return m_instance;
			}
		}
		#endregion

		#region Private Methods
		private void LoadPresets()
		{
			// build the path to the product presets directory
			m_presetPath = m_DataStore.FullPath;
			// Plain string concatenation, so FullPath must already end with a directory separator.
			m_presetPath += m_filePath;
			
			try
			{
				// A missing file falls to the catch and is created with the current, empty,
				// library; an existing file that cannot be read is not overwritten here.
				TPresetLibrarySerializationHelper lib = TPresetLibrarySerializationHelper.Deserialize(m_presetPath);
				PresetTables = lib.PresetTables;	
			}
			catch(Exception)
			{
				// couldn't load the file - meaning it's either corrupt or doesn't exist.
				// only save an empty library when there is no file yet, so existing presets are kept
				if (!System.IO.File.Exists(m_presetPath))
					Save(m_presetPath);
			}
			// attach our change handlers to the tables
			foreach(TPresetTable table in PresetTables)
			{
				// Loaded tables raise no add event, so their change handlers must be attached here
				// by hand.
				table.ChangeItemHandler += new TCollectionWithEvents.ChangeItemDelegate(TableChanged);
			}

			
		}

		public void SavePresets()
		{
			Save(m_presetPath);
			// Save leaves the document clean again after the dirty mark set by TableChanged.
			State = TDocumentState.Loaded;
		}

		private void Save(string path)
		{
			// A separate helper object is serialised so the singleton itself is never created by
			// the XML loader.
			TPresetLibrarySerializationHelper lib = (TPresetLibrarySerializationHelper)TDocumentBaseXmlManager.NewDocument(typeof(TPresetLibrarySerializationHelper), false);
			lib.PresetTables = PresetTables;
			lib.Serialize(path);
		}
		#endregion

		#region XML Serialization Helper
		/// <summary>
		/// XML serialiser/deserialiser helper for the preset library
		/// </summary>
		public sealed class TPresetLibrarySerializationHelper : TDocumentBaseXml
		{
			[System.Xml.Serialization.XmlArrayItemAttribute(Type=typeof(TPresetTable))]
			public TPresetTableCollectionWithEvents PresetTables;

			/// <summary>
			/// Constructor
			/// </summary>
			public TPresetLibrarySerializationHelper()
			{
				PresetTables = new TPresetTableCollectionWithEvents();
			}

			//Serialize
			public void Serialize(string path)
			{
				TDocumentBaseXmlManager.Save(this, path);
			}

			//Deserialize
			public static TPresetLibrarySerializationHelper Deserialize(string path)
			{
				return (TPresetLibrarySerializationHelper)TDocumentBaseXmlManager.Load(path, typeof(TPresetLibrarySerializationHelper));
			}
		}
		#endregion
	}
}
