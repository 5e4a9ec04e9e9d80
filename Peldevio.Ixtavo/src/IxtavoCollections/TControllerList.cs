/*
 * Holds TController items in the list inherited from TCollectionWithEvents and offers typed
 * indexing, Add, AddRange, Clear and Remove. Each change raises its matching event before the
 * underlying List is touched, so handlers see the old contents, and a handler that throws stops
 * the change.
 */
namespace Peldevio.Ixtavo.IxtavoCollections
{
	using System;
	using Peldevio.ApplicationBlocks.Containers;

	public class TControllerList : TCollectionWithEvents
	{
		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;

		public TControllerList()
		{
		}

		public TController this[int index]
		{
			get
			{
				return (TController) List[index];
			}
			set
			{
				// The event carries the controller being replaced and its index; the incoming
				// value is not passed to handlers.
				if (ChangeItemHandler != null) 
					ChangeItemHandler(this,new TCollectionWithEventsEventArgs((TController)List[index], index));              
				List[index] = value;
			}
		}

		// public Add/Remove methods, strongly typed! 
		// and the event tirggers for the general EventHandler
		public virtual int Add(TController controller)
		{
			// Count is sent as the index the controller will take once appended, e.g. 3 when the
			// list already holds three.
			if (AddItemHandler != null)
				AddItemHandler(this,new TCollectionWithEventsEventArgs(controller, Count)); 
			return List.Add(controller);
		}

		public virtual void AddRange(TController[] controllers)
		{
			if (controllers == null)
			{
				throw new ArgumentNullException("controllers");
			}

			for(int i = 0; (i < controllers.Length); i = (i + 1))
			{
				Add(controllers[i]);
			}
		}

		public void Clear()
		{
			if (ClearItemsHandler != null) 
				ClearItemsHandler(this,new TCollectionWithEventsEventArgs(null, -1));
			List.Clear(); 
		}

		public void Remove(TController controller)
		{
			if (RemoveItemHandler != null)
				RemoveItemHandler(this,new TCollectionWithEventsEventArgs(controller, List.IndexOf(controller)));
			List.Remove(controller);
		}
	}
}
