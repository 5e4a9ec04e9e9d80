/*
 * Keeps an ordered list of Windows Forms buttons and tells subscribers about each add, remove,
 * replace or clear. Each editing member checks its handler field, raises the event with the
 * affected button and index, and only then changes the inner list. Handlers therefore see the list
 * before the change, and a handler that throws stops the change.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Peldevio.ApplicationBlocks.Containers
{
	public class TButtonCollectionWithEvents : TCollectionWithEvents
	{
		private AddItemDelegate m_AddItemHandler = null;
		private RemoveItemDelegate m_RemoveItemHandler = null;
		private ChangeItemDelegate m_ChangeItemHandler = null;
		private ClearItemsDelegate m_ClearItemsHandler = null;

		/// <summary>
		/// Synchronized accessors lock on this instance while subscribing or unsubscribing; a field
		/// stays null until something subscribes, which the null checks below rely on.
		/// </summary>
		public override event AddItemDelegate AddItemHandler	{ [MethodImpl(MethodImplOptions.Synchronized)] add{m_AddItemHandler += value;}		[MethodImpl(MethodImplOptions.Synchronized)] remove{m_AddItemHandler -= value;}		}
		public override event RemoveItemDelegate RemoveItemHandler	{ [MethodImpl(MethodImplOptions.Synchronized)] add{m_RemoveItemHandler += value;}	[MethodImpl(MethodImplOptions.Synchronized)] remove{m_RemoveItemHandler -= value;}	}
		public override event ChangeItemDelegate ChangeItemHandler	{ [MethodImpl(MethodImplOptions.Synchronized)] add{m_ChangeItemHandler += value;}	[MethodImpl(MethodImplOptions.Synchronized)] remove{m_ChangeItemHandler -= value;}	}
		public override event ClearItemsDelegate ClearItemsHandler	{ [MethodImpl(MethodImplOptions.Synchronized)] add{m_ClearItemsHandler += value;}	[MethodImpl(MethodImplOptions.Synchronized)] remove{m_ClearItemsHandler -= value;}	}

		public TButtonCollectionWithEvents(){}

		public Button this[int index]
		{
			get { return (Button)List[index]; }
			set
			{
				if(m_ChangeItemHandler != null)
				{
					// The event carries the button being replaced, not the new one; an
					// out-of-range index throws here before anything changes.
					m_ChangeItemHandler(this, new TCollectionWithEventsEventArgs((Button)List[index], index));
				}
				List[index] = value;
			}
		}

		public virtual int Add(Button btn)
		{
			if(m_AddItemHandler != null)
			{
				// List.Count is the index the button will get: with three buttons the event
				// reports 3 and Add returns 3.
				m_AddItemHandler(this, new TCollectionWithEventsEventArgs(btn, List.Count));
			}
			return List.Add(btn);
		}

		public virtual void AddRange(Button[] btns)
		{
			if(btns == null)
			{
				throw new System.ArgumentNullException("btns");
			}

			// Nothing is raised for an empty array.
			// Each Add raises its own event as it runs.
			foreach(Button btn in btns)
			{
				Add(btn);
			}
		}

		public void Clear()
		{
			if(m_ClearItemsHandler != null)
			{
				// Raised even when the list is already empty; null and -1 mean no single item is
				// involved.
				m_ClearItemsHandler(this, new TCollectionWithEventsEventArgs(null, -1));
			}
			List.Clear();
		}

		public void Remove(Button btn)
		{
			if(m_RemoveItemHandler != null)
			{
				m_RemoveItemHandler(this, new TCollectionWithEventsEventArgs(btn, List.IndexOf(btn)));
			}
			List.Remove(btn);
		}

		public void RemoveAt(int index)
		{
			if(m_RemoveItemHandler != null)
			{
				m_RemoveItemHandler(this, new TCollectionWithEventsEventArgs((Button)List[index], index));
			}
			List.RemoveAt(index);
		}
	}
}
