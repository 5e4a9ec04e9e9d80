/*
 * Wraps a list of TGroup items with typed indexing and typed Add, AddRange, Clear and Remove,
 * raising the overridden TCollectionWithEvents events before each change so listeners see the list
 * as it was.
 */
namespace Peldevio.Ixtavo.IxtavoCollections
{
	using System;
	using Peldevio.ApplicationBlocks.Containers;

	public class TGroupList : TCollectionWithEvents
	{
		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;

		public TGroupList()
		{
		}

		public TGroup this[int index]
		{
			get
			{
				return (TGroup) List[index];
			}
			set
			{
				if (ChangeItemHandler != null) 
					ChangeItemHandler(this,new TCollectionWithEventsEventArgs((TGroup)List[index], index));              
				List[index] = value;
			}
		}

		// public Add/Remove methods, strongly typed! 
		// and the event tirggers for the general EventHandler
		public virtual int Add(TGroup group)
		{
			// The event index equals Count, the slot the group will occupy after List.Add appends
			// it.
			if (AddItemHandler != null)
				AddItemHandler(this,new TCollectionWithEventsEventArgs(group, Count)); 
			return List.Add(group);
		}

		public virtual void AddRange(TGroup[] groups)
		{
			if (groups == null)
			{
				throw new ArgumentNullException("groups");
			}

			for(int i = 0; (i < groups.Length); i = (i + 1))
			{
				Add(groups[i]);
			}
		}

		public void Clear()
		{
			if (ClearItemsHandler != null) 
				ClearItemsHandler(this,new TCollectionWithEventsEventArgs(null, -1));
			List.Clear(); 
		}

		public void Remove(TGroup group)
		{
			// The index is looked up before removal, so it still names the group's position; with
			// duplicates, IndexOf reports the first occurrence.
			if (RemoveItemHandler != null)
				RemoveItemHandler(this,new TCollectionWithEventsEventArgs(group, List.IndexOf(group)));
			List.Remove(group);
		}
	}
}
