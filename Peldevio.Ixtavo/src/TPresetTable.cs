/*
 * Groups presets under a name and funnels every change into its own ChangeItemHandler. The Presets
 * collection's add, change, clear and remove events, each added preset's change event and renames
 * all pass through TableChanged. TableChanged re-raises the original event arguments with the
 * table as sender.
 */
using System.Xml;
using System.Xml.Serialization;

using Peldevio.ApplicationBlocks.Containers;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Summary description for TPresetTable.
	/// </summary>
	public class TPresetTable
	{
		#region Data Members
		private string				  m_name;
		[System.Xml.Serialization.XmlArrayItemAttribute(Type=typeof(TPreset))]
		public TPresetCollectionWithEvents	  Presets;

		public event TCollectionWithEvents.ChangeItemDelegate ChangeItemHandler;
		#endregion

		#region Properties
		public string Name
		{
			get {return m_name;}
			set 
			{
				m_name = value;
				TableHasChanged();
			}
		}
		#endregion

		#region Constructors and dtor
		/// <summary>
		/// Both constructors wire the same four handlers; without them, edits to Presets would not
		/// reach the table's subscribers.
		/// </summary>
		public TPresetTable()
		{
			Presets = new TPresetCollectionWithEvents();

			Presets.AddItemHandler += new TCollectionWithEvents.AddItemDelegate(TableAddedTo);
			Presets.ChangeItemHandler += new TCollectionWithEvents.ChangeItemDelegate(TableChanged);
			Presets.ClearItemsHandler += new TCollectionWithEvents.ClearItemsDelegate(TableChanged);
			Presets.RemoveItemHandler += new TCollectionWithEvents.RemoveItemDelegate(TableChanged);
		}

		public TPresetTable(string name)
		{
			// Name is set before any subscriber can exist, so TableHasChanged raises nothing here.
			Name = name;
			Presets = new TPresetCollectionWithEvents();

			Presets.AddItemHandler += new TCollectionWithEvents.AddItemDelegate(TableAddedTo);
			Presets.ChangeItemHandler += new TCollectionWithEvents.ChangeItemDelegate(TableChanged);
			Presets.ClearItemsHandler += new TCollectionWithEvents.ClearItemsDelegate(TableChanged);
			Presets.RemoveItemHandler += new TCollectionWithEvents.RemoveItemDelegate(TableChanged);
		}

		public TPresetTable Clone()
		{
			// Presets are copied through Add, so TableAddedTo wires each cloned preset to the new
			// table.
			TPresetTable newTable = new TPresetTable();
			newTable.Name = Name;
			foreach(TPreset preset in Presets)
			{
				newTable.Presets.Add(preset.Clone());
			}

			return newTable;
		}
		#endregion

		#region Handlers
		private void TableHasChanged()
		{
			// A rename reports the table itself as the item, with index 0.
			TableChanged(this, new TCollectionWithEventsEventArgs(this, 0));
		}
		
		public void TableChanged(object sender, TCollectionWithEventsEventArgs e)
		{
			if(ChangeItemHandler != null)
				ChangeItemHandler(this, e);
		}

		public void TableAddedTo(object sender, TCollectionWithEventsEventArgs e)
		{
			// Subscribing to the added preset makes its later property edits bubble up through
			// this table.
			TableChanged(sender, e);
			((TPreset)e.Item).ChangeItemHandler += new TCollectionWithEvents.ChangeItemDelegate(TableChanged);
		}
		#endregion
	}
}
