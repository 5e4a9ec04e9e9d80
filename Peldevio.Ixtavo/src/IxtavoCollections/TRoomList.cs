/*
 * Stores TRoom items with typed indexing and mutation methods that raise the TCollectionWithEvents
 * events before changing the list, and the class is marked serializable. It also supplies
 * TRoomListEnumerator so that foreach over a TRoomList yields TRoom values directly; the
 * enumerator wraps the collection's untyped enumerator and forwards MoveNext, Reset and Current to
 * it.
 */
namespace Peldevio.Ixtavo.IxtavoCollections
{
	using System;
	using System.Collections;
	using Peldevio.ApplicationBlocks.Containers;

	[Serializable()]
	public class TRoomList : TCollectionWithEvents
	{
		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;

		public TRoomList()
		{
		}

		/// <summary>
		/// foreach binds to this public method, so loops over a TRoomList get the typed enumerator.
		/// </summary>
		public TRoomListEnumerator GetEnumerator()
		{
			return new TRoomListEnumerator(this);
		}

		public TRoom this[int index]
		{
			get
			{
				return (TRoom) List[index];
			}
			set
			{
				if (ChangeItemHandler != null) 
					ChangeItemHandler(this,new TCollectionWithEventsEventArgs((TRoom)List[index], index));              
				List[index] = value;
			}
		}

		// public Add/Remove methods, strongly typed! 
		// and the event tirggers for the general EventHandler
		public virtual int Add(TRoom room)
		{
			if (AddItemHandler != null)
				AddItemHandler(this,new TCollectionWithEventsEventArgs(room, Count)); 
			return List.Add(room);
		}

		public virtual void AddRange(TRoom[] rooms)
		{
			if (rooms == null)
			{
				throw new ArgumentNullException("rooms");
			}

			for(int i = 0; (i < rooms.Length); i = (i + 1))
			{
				Add(rooms[i]);
			}
		}

		public void Clear()
		{
			if (ClearItemsHandler != null) 
				ClearItemsHandler(this,new TCollectionWithEventsEventArgs(null, -1));
			List.Clear(); 
		}

		public void Remove(TRoom room)
		{
			if (RemoveItemHandler != null)
				RemoveItemHandler(this,new TCollectionWithEventsEventArgs(room, List.IndexOf(room)));
			List.Remove(room);
		}
	}

	public class TRoomListEnumerator : IEnumerator
	{
		IEnumerator baseEnumerator;
		IEnumerable temp;

		public TRoomListEnumerator(TRoomList mappings) 
		{
			// The cast makes GetEnumerator resolve through the IEnumerable interface
			// implementation rather than the typed method on TRoomList, which would build another
			// TRoomListEnumerator.
			temp = (IEnumerable) (mappings);
			baseEnumerator = temp.GetEnumerator();
		}

		public TRoom Current
		{
			get
			{
				// Typed view of the same element that the explicit IEnumerator.Current returns
				// untyped.
				return (TRoom) (baseEnumerator.Current);
			}
		}
		object IEnumerator.Current { get { return baseEnumerator.Current; } }

		public bool MoveNext()
		{
			return baseEnumerator.MoveNext();
		}
		bool IEnumerator.MoveNext()
		{
			return baseEnumerator.MoveNext();
		}
    
		public void Reset()
		{
			baseEnumerator.Reset();
		}
		void IEnumerator.Reset()
		{
			baseEnumerator.Reset();
		}
	}
}
