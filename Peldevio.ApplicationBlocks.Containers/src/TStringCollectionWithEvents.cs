/*
 * Keeps an ordered list of strings and raises add, remove, change and clear events around each
 * edit. Each member calls the handler first with the affected string and index and only then
 * updates the inner list. Handlers therefore observe the list before the edit, and one that throws
 * leaves the list unchanged.
 */
using System;
using System.Runtime.CompilerServices;

namespace Peldevio.ApplicationBlocks.Containers
{
	public class TStringCollectionWithEvents : TCollectionWithEvents
	{
		private AddItemDelegate m_AddItemHandler = null;
		private RemoveItemDelegate m_RemoveItemHandler = null;
		private ChangeItemDelegate m_ChangeItemHandler = null;
		private ClearItemsDelegate m_ClearItemsHandler = null;

		/// <summary>
		/// Subscribing and unsubscribing lock on this instance; the fields stay null with no
		/// subscribers.
		/// </summary>
		public override event AddItemDelegate AddItemHandler	{ [MethodImpl(MethodImplOptions.Synchronized)] add{m_AddItemHandler += value;}		[MethodImpl(MethodImplOptions.Synchronized)] remove{m_AddItemHandler -= value;}		}
		public override event RemoveItemDelegate RemoveItemHandler	{ [MethodImpl(MethodImplOptions.Synchronized)] add{m_RemoveItemHandler += value;}	[MethodImpl(MethodImplOptions.Synchronized)] remove{m_RemoveItemHandler -= value;}	}
		public override event ChangeItemDelegate ChangeItemHandler	{ [MethodImpl(MethodImplOptions.Synchronized)] add{m_ChangeItemHandler += value;}	[MethodImpl(MethodImplOptions.Synchronized)] remove{m_ChangeItemHandler -= value;}	}
		public override event ClearItemsDelegate ClearItemsHandler	{ [MethodImpl(MethodImplOptions.Synchronized)] add{m_ClearItemsHandler += value;}	[MethodImpl(MethodImplOptions.Synchronized)] remove{m_ClearItemsHandler -= value;}	}

		public TStringCollectionWithEvents(){}

		public string this[int index]
		{
			get { return (string)List[index]; }
			set
			{
				if(m_ChangeItemHandler != null)
				{
					// Reports the string being overwritten; the incoming value is not passed to
					// handlers.
					m_ChangeItemHandler(this, new TCollectionWithEventsEventArgs((string)List[index], index));
				}
				List[index] = value;
			}
		}

		public virtual int Add(string stringItem)
		{
			if(m_AddItemHandler != null)
			{
				// The reported index is where the string will land: a two-item list reports 2.
				m_AddItemHandler(this, new TCollectionWithEventsEventArgs(stringItem, List.Count));
			}
			return List.Add(stringItem);
		}

		public virtual void AddRange(string[] stringItems)
		{
			if(stringItems == null)
			{
				throw new System.ArgumentNullException("stringItems");
			}

			// An empty array raises nothing.
			// Each item goes through Add, which raises its own event.
			foreach(string str in stringItems)
			{
				Add(str);
			}
		}

		public void Clear()
		{
			if(m_ClearItemsHandler != null)
			{
				// Fires whether or not the list holds anything, with null and -1 as the item and
				// index.
				m_ClearItemsHandler(this, new TCollectionWithEventsEventArgs(null, -1));
			}
			List.Clear();
		}

		public void Remove(string stringItem)
		{
			if(m_RemoveItemHandler != null)
			{
				// IndexOf gives the first matching position, or -1 when the string isn't present;
				// equal strings match by value.
				m_RemoveItemHandler(this, new TCollectionWithEventsEventArgs(stringItem, List.IndexOf(stringItem)));
			}
			List.Remove(stringItem);
		}
	}
}
