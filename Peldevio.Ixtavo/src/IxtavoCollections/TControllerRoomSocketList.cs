/*
 * Stores TControllerRoomSocket items with a typed indexer and typed add, clear and remove methods.
 * Every mutation first raises the matching TCollectionWithEvents event and then changes the
 * underlying List, so listeners are told about a change before it is visible in the collection.
 */
namespace Peldevio.Ixtavo.IxtavoCollections
{
	using System;
	using Peldevio.ApplicationBlocks.Containers;

	public class TControllerRoomSocketList : TCollectionWithEvents
	{
		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;

		public TControllerRoomSocketList()
		{
		}

		public TControllerRoomSocket this[int index]
		{
			get
			{
				return (TControllerRoomSocket) List[index];
			}
			set
			{
				if (ChangeItemHandler != null) 
					ChangeItemHandler(this,new TCollectionWithEventsEventArgs((TControllerRoomSocket)List[index], index));              
				List[index] = value;
			}
		}

		// public Add/Remove methods, strongly typed! 
		// and the event tirggers for the general EventHandler
		public virtual int Add(TControllerRoomSocket controllerport)
		{
			if (AddItemHandler != null)
				AddItemHandler(this,new TCollectionWithEventsEventArgs(controllerport, Count)); 
			return List.Add(controllerport);
		}

		public virtual void AddRange(TControllerRoomSocket[] controllerports)
		{
			if (controllerports == null)
			{
				throw new ArgumentNullException("controllerports");
			}

			// Each element goes through Add, so adding n sockets raises n separate AddItemHandler
			// events with indices Count, Count+1 and so on.
			for(int i = 0; (i < controllerports.Length); i = (i + 1))
			{
				Add(controllerports[i]);
			}
		}

		public void Clear()
		{
			// Clear sends a null item and index -1 because no single element is affected; handlers
			// must not assume a real socket here.
			if (ClearItemsHandler != null) 
				ClearItemsHandler(this,new TCollectionWithEventsEventArgs(null, -1));
			List.Clear(); 
		}

		public void Remove(TControllerRoomSocket controllerport)
		{
			if (RemoveItemHandler != null)
				RemoveItemHandler(this,new TCollectionWithEventsEventArgs(controllerport, List.IndexOf(controllerport)));
			List.Remove(controllerport);
		}
	}
}
