/*
 * Keeps an ordered list of TControllerPort items with typed access, and announces every add,
 * replace, clear and remove through the overridden TCollectionWithEvents events. Handlers run
 * before the list is modified, so they observe the state as it was before the change. AddRange
 * feeds each array element through Add, so a range produces one add event per port.
 */
namespace Peldevio.Ixtavo.IxtavoCollections
{
	using System;
	using Peldevio.ApplicationBlocks.Containers;

	public class TControllerPortList : TCollectionWithEvents
	{
		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;

		public TControllerPortList()
		{
		}

		public TControllerPort this[int index]
		{
			get
			{
				return (TControllerPort) List[index];
			}
			set
			{
				if (ChangeItemHandler != null) 
					ChangeItemHandler(this,new TCollectionWithEventsEventArgs((TControllerPort)List[index], index));              
				List[index] = value;
			}
		}

		// public Add/Remove methods, strongly typed! 
		// and the event tirggers for the general EventHandler
		public virtual int Add(TControllerPort controllerport)
		{
			if (AddItemHandler != null)
				AddItemHandler(this,new TCollectionWithEventsEventArgs(controllerport, Count)); 
			return List.Add(controllerport);
		}

		public virtual void AddRange(TControllerPort[] controllerports)
		{
			// A null array is rejected before any event fires; null elements inside a non-null
			// array are still handed to Add.
			if (controllerports == null)
			{
				throw new ArgumentNullException("controllerports");
			}

			for(int i = 0; (i < controllerports.Length); i = (i + 1))
			{
				Add(controllerports[i]);
			}
		}

		public void Clear()
		{
			if (ClearItemsHandler != null) 
				ClearItemsHandler(this,new TCollectionWithEventsEventArgs(null, -1));
			List.Clear(); 
		}

		public void Remove(TControllerPort controllerport)
		{
			// IndexOf gives -1 when the port is not in the list, and the event is raised with that
			// -1 before the removal is attempted.
			if (RemoveItemHandler != null)
				RemoveItemHandler(this,new TCollectionWithEventsEventArgs(controllerport, List.IndexOf(controllerport)));
			List.Remove(controllerport);
		}
	}
}
