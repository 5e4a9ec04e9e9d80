/*
 * A typed wrapper over the base collection's List that stores TPreset items and raises the
 * overridden add, remove, change and clear events after each mutation; TPresetTable listens to
 * these.
 */
using System;

using Peldevio.ApplicationBlocks.Containers;

namespace Peldevio.Ixtavo
{
	/// <summary>
	/// Summary description for TPresetCollectionWithEvents.
	/// </summary>
	public class TPresetCollectionWithEvents : TCollectionWithEvents
	{
		public TPresetCollectionWithEvents()
		{
		}
		public TPreset this[int index] 
		{
			get { return (TPreset)List[index]; }
			set 
			{ 
				// The event fires after the replacement and carries the new preset with its index.
				List[index] = value;
				if(ChangeItemHandler != null)
					ChangeItemHandler(this, new TCollectionWithEventsEventArgs((TPreset)List[index], index));
			}
		}

		public virtual int Add(TPreset preset)
		{
			// The event gets List.Count after the add, so adding the first preset returns 0 while
			// the event carries 1.
			int i = List.Add(preset);
			if(AddItemHandler != null)
				AddItemHandler(this, new TCollectionWithEventsEventArgs(preset, List.Count));
			return i;
		}

		public virtual void AddRange(TPreset[] presets)
		{
			if(presets == null) 
			{
				throw new ArgumentNullException("presets");
			}
			else
			{
				foreach(TPreset preset in presets) 
				{
					this.Add(preset);
				}
			}		
		}

		public void Clear()
		{
			List.Clear();
			if(ClearItemsHandler != null)
				ClearItemsHandler(this, new TCollectionWithEventsEventArgs(null, -1));
		}

		public void Remove(TPreset preset)
		{
			// The index is read before removal because the preset cannot be found in the list
			// afterwards.
			int index = List.IndexOf(preset);
			List.Remove(preset);
			if(RemoveItemHandler != null)
				RemoveItemHandler(this, new TCollectionWithEventsEventArgs(preset, index));
		}

		public void RemoveAt(int index)
		{
			// The preset is read before it is removed so that the event can report it.
			TPreset removedPreset = (TPreset)List[index];
			List.RemoveAt(index);
			if(RemoveItemHandler != null)
				RemoveItemHandler(this, new TCollectionWithEventsEventArgs(removedPreset, index));
		}

		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;
	}
}
