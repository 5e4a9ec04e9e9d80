/*
 * Declares the event contract for typed collections built on CollectionBase: four delegate types
 * with the same sender and event-args signature, and one abstract event per operation (add,
 * remove, change, clear).
 */
using System.Collections;

namespace Peldevio.ApplicationBlocks.Containers
{
	#region Create payload collection class with events

	public abstract class TCollectionWithEvents : CollectionBase
	{
		#region Constructor
		protected TCollectionWithEvents(){}
		#endregion

		#region Add
		public delegate void AddItemDelegate(object sender, TCollectionWithEventsEventArgs e); 
		#endregion

		#region Remove
		public delegate void RemoveItemDelegate(object sender, TCollectionWithEventsEventArgs e); 
		#endregion

		#region Change
		public delegate void ChangeItemDelegate(object sender, TCollectionWithEventsEventArgs e); 
		#endregion
    
		#region Clear
		public delegate void ClearItemsDelegate(object sender, TCollectionWithEventsEventArgs e); 
		#endregion

		#region Event Handlers - children are required to implement them
		/// <summary>
		/// Abstract so each subclass keeps its own handler fields and raises them from its typed
		/// members.
		/// </summary>
		public abstract event AddItemDelegate AddItemHandler;
		public abstract event RemoveItemDelegate RemoveItemHandler;
		public abstract event ChangeItemDelegate ChangeItemHandler;
		public abstract event ClearItemsDelegate ClearItemsHandler;
		#endregion

	}
	#endregion
}
