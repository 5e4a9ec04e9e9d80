/*
 * Carries the item an operation concerns and its position, set once in the constructor and
 * read-only afterwards; Clear passes null and -1.
 */
using System;

namespace Peldevio.ApplicationBlocks.Containers
{
	#region Define the properties that relate to the action on the collection (add, change, remove)

	public class TCollectionWithEventsEventArgs : EventArgs                            
	{
		protected object	m_item;
		protected int		m_index;

		public object Item	{get{return m_item;}}
		public int Index	{get{return m_index;}}

		public TCollectionWithEventsEventArgs(object item, int index)
		{
			m_item = item;
			m_index = index;
		}
	}
	#endregion
}
