using System;
using System.Collections;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Keeps the nodes of a tree view in order of their text, ignoring case, at every level. The
	/// constructor attaches the sorter to the tree: the nodes already there are sorted, and nodes
	/// added later are inserted in order.
	/// </summary>
	public class TTreeViewSorter : IComparer
	{
		public TTreeViewSorter(TreeView treeView)
		{
			treeView.TreeViewNodeSorter = this;
			treeView.Sorted = true;
		}

		/// <summary>
		/// Compares two TreeNodes by their text, ignoring case.
		/// </summary>
		public int Compare(object x, object y)
		{
			return String.Compare(((TreeNode)x).Text, ((TreeNode)y).Text, true);
		}
	}
}
