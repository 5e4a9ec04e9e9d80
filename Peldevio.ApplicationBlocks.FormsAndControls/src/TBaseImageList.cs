/*
 * Defines an abstract image collection on CollectionBase that raises events, plus the
 * event-argument type it sends. Concrete subclasses store items in List themselves and then call
 * the base Add or Insert, which only raises the matching event. Remove and Clear change the list
 * here and raise their events afterwards. TImageListBox subscribes to all four events to keep its
 * rows in step with the collection. Enumeration goes through the abstract Item(int), so each
 * subclass decides what an element is.
 */
using System;
using System.Collections;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	#region TBaseImageListItemEventArgs
	/// <summary>
	/// Carries the position affected by a change and the kind of change; Clear reports index -1.
	/// </summary>
	public class TBaseImageListItemEventArgs : System.EventArgs
	{
		protected int m_ItemIndex;
		protected ItemModificationTypes m_ModificationType;

		public int ItemIndex { get { return m_ItemIndex; } }
		public ItemModificationTypes ModificationType { get { return m_ModificationType; } }
		public TBaseImageListItemEventArgs(int Index, ItemModificationTypes ModType)
		{
			m_ItemIndex = Index;
			m_ModificationType = ModType;
		}
	}
	#endregion

	#region TBaseImageList
	public abstract class TBaseImageList : CollectionBase, IEnumerable
	{
		/// <summary>
		/// Starts before the first element, so MoveNext must be called before Current is read;
		/// Current fetches through the abstract Item, so the subclass's own bounds handling
		/// applies.
		/// </summary>
		public class TBaseImageListEnumerator : IEnumerator 
		{
			private int m_Index;
			private TBaseImageList m_BaseImageList;
	
			public TBaseImageListEnumerator(TBaseImageList BaseImageList)
			{
				m_Index = -1;
				m_BaseImageList = BaseImageList;
			}
	
			public void Reset()
			{
				m_Index = -1;
			}
	
			public bool MoveNext()
			{
				m_Index ++;
				return ( m_Index < m_BaseImageList.Count );
			}
	
			public object Current
			{ get { return m_BaseImageList.Item(m_Index); }}

			object IEnumerator.Current
			{ get{  return this.Current;  } }
		}


		// Event handling for adding an item
		public delegate void AddItemDelegate(object sender, TBaseImageListItemEventArgs e);
		public event AddItemDelegate AddItemHandler = null;

		// Event handling for removing an item
		public delegate void RemoveItemDelegate(object sender, TBaseImageListItemEventArgs e);
		public event RemoveItemDelegate RemoveItemHandler = null;

		// Event handling for inserting an item
		public delegate void InsertItemDelegate(object sender, TBaseImageListItemEventArgs e);
		public event InsertItemDelegate InsertItemHandler = null;

		// Event handling for clearing the list
		public delegate void ClearItemsDelegate(object sender, TBaseImageListItemEventArgs e);
		public event ClearItemsDelegate ClearItemsHandler = null;

		public TBaseImageList() {}



		public abstract int IndexOf(object OneObj);
		public abstract bool Contains(object OneObj);
		
		public abstract object Item(int Index);
		
		/// <summary>
		/// Hides CollectionBase.Clear so the clear event can be raised; a call made through a
		/// CollectionBase-typed reference binds to the hidden method and raises no event.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			// The event is raised after the items are removed, when it has a subscriber.
			if (ClearItemsHandler != null)
				ClearItemsHandler(this, new TBaseImageListItemEventArgs(-1, ItemModificationTypes.IMT_CLEAR));
		}
		
		/// <summary>
		/// Only raises the add event, reporting Count - 1, so a subclass must append to List before
		/// calling this for the index to name the new element; the -1 return leaves the real index
		/// to the override.
		/// </summary>
		public virtual int Add(object OneObj)
		{
			if (AddItemHandler != null)
				AddItemHandler(this, new TBaseImageListItemEventArgs(base.Count - 1, ItemModificationTypes.IMT_ADD));
			return -1;
		}

		public virtual void Insert(int Index, object OneObj)
		{
			if (InsertItemHandler != null)
				InsertItemHandler(this, new TBaseImageListItemEventArgs(Index, ItemModificationTypes.IMT_INSERT));
		}
		
		public virtual void Remove(int Index)
		{
			if (Index < 0 || Index >= List.Count) 
			{
				throw new ArgumentOutOfRangeException("Index", Index, "No object at supplied index");
			}
			
			// The element is removed before the event is raised, so handlers already see the
			// shortened list.
			List.RemoveAt(Index);	
			if (RemoveItemHandler != null)
				RemoveItemHandler(this, new TBaseImageListItemEventArgs(Index, ItemModificationTypes.IMT_REMOVE));
		}
		
		public TBaseImageListEnumerator GetEnumerator()
		{
			return new TBaseImageListEnumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
	#endregion
}
