/*
 * Keeps wizard pages in an ordered list and raises an event before each add, replace, remove or
 * clear. Each event fires before the list changes, so handlers see the old contents.
 */
using System;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.Containers;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Summary description for WizardPageList.
	/// </summary>
	public class TWizardPageList : TCollectionWithEvents
	{
		public override event AddItemDelegate AddItemHandler;
		public override event RemoveItemDelegate RemoveItemHandler;
		public override event ChangeItemDelegate ChangeItemHandler;
		public override event ClearItemsDelegate ClearItemsHandler;

		public TWizardPageList()
		{
		}

		public IPeldevioWizardPage this[int index]  
		{													
			get { return ((IPeldevioWizardPage)List[index]); }
			set 
			{ 
				// The event carries the page being replaced and its index, not the new value.
				if (ChangeItemHandler != null)
					ChangeItemHandler(this, new TCollectionWithEventsEventArgs((IPeldevioWizardPage)List[index], index));
				List[index] = value; 
			}
		}

		public virtual int Add(IPeldevioWizardPage page)
		{
			if (null!=AddItemHandler)
				AddItemHandler(this, new TCollectionWithEventsEventArgs(page, this.List.Count));
			return (List.Add(page));
		}

		public virtual void AddRange(IPeldevioWizardPage[] pages)
		{
			if (null == pages) 
				throw new ArgumentNullException("pages");

			// Each page goes through Add, so every page raises its own add event.
			foreach (IPeldevioWizardPage page in pages)
				Add(page);
		}
	
		public void Clear()
		{
			if (ClearItemsHandler != null)
				ClearItemsHandler(this, new TCollectionWithEventsEventArgs(null, -1));
			List.Clear();
		}

		public void Remove(IPeldevioWizardPage page)
		{
			if (null!=RemoveItemHandler)
				RemoveItemHandler(this, new TCollectionWithEventsEventArgs(page, List.IndexOf(page)));
			List.Remove(page);
		}

		public void RemoveAt(int index)
		{
			if (null!=RemoveItemHandler)
				RemoveItemHandler(this, new TCollectionWithEventsEventArgs((IPeldevioWizardPage)List[index], index));
			List.RemoveAt(index);
		}
	}
}
