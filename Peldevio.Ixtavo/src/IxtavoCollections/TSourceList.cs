/*
 * Manages a list of TSourceDevice items with typed indexing and typed Add, AddRange, Clear and
 * Remove. Every mutation raises the matching TCollectionWithEvents event first and only then
 * updates the list, so listeners react to a pending change while the old contents are still in
 * place.
 */
namespace Peldevio.Ixtavo.IxtavoCollections
{
	using System;
	using Peldevio.ApplicationBlocks.Containers;

	public class TSourceList : TCollectionWithEvents
	{
		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;

		public TSourceList()
		{
		}

		public TSourceDevice this[int index]
		{
			get
			{
				return (TSourceDevice) List[index];
			}
			set
			{
				if (ChangeItemHandler != null) 
					ChangeItemHandler(this,new TCollectionWithEventsEventArgs((TSourceDevice)List[index], index));              
				List[index] = value;
			}
		}

		// public Add/Remove methods, strongly typed! 
		// and the event tirggers for the general EventHandler
		public virtual int Add(TSourceDevice source)
		{
			// The index is Count before the append, e.g. 0 for the first device added to an empty
			// list.
			if (AddItemHandler != null)
				AddItemHandler(this,new TCollectionWithEventsEventArgs(source, Count)); 
			return List.Add(source);
		}

		public virtual void AddRange(TSourceDevice[] sources)
		{
			if (sources == null)
			{
				throw new ArgumentNullException("sources");
			}

			for(int i = 0; (i < sources.Length); i = (i + 1))
			{
				Add(sources[i]);
			}
		}

		public void Clear()
		{
			if (ClearItemsHandler != null) 
				ClearItemsHandler(this,new TCollectionWithEventsEventArgs(null, -1));
			List.Clear(); 
		}

		public void Remove(TSourceDevice source)
		{
			// Handlers get the device and its current index, or -1 if it is not in the list.
			if (RemoveItemHandler != null)
				RemoveItemHandler(this,new TCollectionWithEventsEventArgs(source, List.IndexOf(source)));
			List.Remove(source);
		}
	}
}
