/*
 * A typed wrapper over the base collection's List for TPresetTable items that raises the
 * overridden add, remove, change and clear events after each mutation. TPresetLibrary saves on
 * each of these events and uses the add event's item to subscribe to the new table's changes.
 */
using System;

using Peldevio.ApplicationBlocks.Containers;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Summary description for TPresetTableCollectionWithEvents.
	/// </summary>
	public class TPresetTableCollectionWithEvents : TCollectionWithEvents
	{
		public TPresetTableCollectionWithEvents()
		{
		}

		public TPresetTable this[int index] 
		{
			get { return (TPresetTable)List[index]; }
			set 
			{ 
				List[index] = value;
				if(ChangeItemHandler != null)
					ChangeItemHandler(this, new TCollectionWithEventsEventArgs((TPresetTable)List[index], index));
			}
		}

		public virtual int Add(TPresetTable presetTable)
		{
			// The returned i is the new table's index, while the event carries List.Count, which
			// is one more; for example, the third table returns 2 and the event carries 3.
			int i = List.Add(presetTable);
			if(AddItemHandler != null)
				AddItemHandler(this, new TCollectionWithEventsEventArgs(presetTable, List.Count));
			return i;
		}

		public virtual void AddRange(TPresetTable[] presetTables)
		{
			// A null array throws before anything is added; otherwise each table goes through Add,
			// so each one raises its own event.
			if(presetTables == null) 
			{
				throw new ArgumentNullException("presetTables");
			}
			else
			{
				foreach(TPresetTable presetTable in presetTables) 
				{
					this.Add(presetTable);
				}
			}		
		}

		public void Clear()
		{
			List.Clear();
			// Clear reports a null item and index -1, since no single table is involved.
			if(ClearItemsHandler != null)
				ClearItemsHandler(this, new TCollectionWithEventsEventArgs(null, -1));
		}

		public void Remove(TPresetTable presetTable)
		{
			int index = List.IndexOf(presetTable);
			List.Remove(presetTable);
			if(RemoveItemHandler != null)
				RemoveItemHandler(this, new TCollectionWithEventsEventArgs(presetTable, index));
		}

		public void RemoveAt(int index)
		{
			TPresetTable removedTable = (TPresetTable)List[index];
			List.RemoveAt(index);
			if(RemoveItemHandler != null)
				RemoveItemHandler(this, new TCollectionWithEventsEventArgs(removedTable, index));
		}

		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;
	}
}
