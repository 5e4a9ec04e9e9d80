/*
 * Keeps TRoomControlUnit items in the inherited list and exposes typed access plus add, clear and
 * remove operations. Each operation raises its TCollectionWithEvents event before modifying the
 * list, so a handler sees the previous contents and an exception in a handler leaves the list
 * unchanged.
 */
namespace Peldevio.Ixtavo.IxtavoCollections
{
	using System;
	using Peldevio.ApplicationBlocks.Containers;

	public class TRcuList : TCollectionWithEvents
	{
		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;

		public TRcuList()
		{
		}

		public TRoomControlUnit this[int index]
		{
			get
			{
				return (TRoomControlUnit) List[index];
			}
			set
			{
				// Handlers receive the unit being replaced and its index; the new value appears
				// only after the setter finishes.
				if (ChangeItemHandler != null) 
					ChangeItemHandler(this,new TCollectionWithEventsEventArgs((TRoomControlUnit)List[index], index));              
				List[index] = value;
			}
		}

		// public Add/Remove methods, strongly typed! 
		// and the event tirggers for the general EventHandler
		public virtual int Add(TRoomControlUnit rcu)
		{
			if (AddItemHandler != null)
				AddItemHandler(this,new TCollectionWithEventsEventArgs(rcu, Count)); 
			return List.Add(rcu);
		}

		public virtual void AddRange(TRoomControlUnit[] rcus)
		{
			// AddRange fails fast on a null array; an empty array adds nothing and raises no
			// events.
			if (rcus == null)
			{
				throw new ArgumentNullException("rcus");
			}

			for(int i = 0; (i < rcus.Length); i = (i + 1))
			{
				Add(rcus[i]);
			}
		}

		public void Clear()
		{
			if (ClearItemsHandler != null) 
				ClearItemsHandler(this,new TCollectionWithEventsEventArgs(null, -1));
			List.Clear(); 
		}

		public void Remove(TRoomControlUnit rcu)
		{
			if (RemoveItemHandler != null)
				RemoveItemHandler(this,new TCollectionWithEventsEventArgs(rcu, List.IndexOf(rcu)));
			List.Remove(rcu);
		}
	}
}
