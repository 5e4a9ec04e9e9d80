/*
 * Holds each toolbar's saved position, visibility, name and dock in an XML-serializable list, plus
 * an enumerator that walks a TToolBarManager by index.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.Toolbars
{
	[System.Serializable]
	public class TToolBarState 
	{
		public int X;
		public int Y;
		public bool Visible;
		public string Text;
		public DockStyle Dock;
		public TToolBarState()
		{
			X = 0;
			Y = 0;
			Visible =false;
			Text = "";
			Dock = DockStyle.None;
		}
	}

	[System.Serializable]
	public class TEnabledToolBarList 
	{
		/// <summary>
		/// Tells XmlSerializer which type the untyped ArrayList holds.
		/// </summary>
		[XmlArrayItem(Type = typeof(TToolBarState))]
		public System.Collections.ArrayList ToolBarList;
		public TEnabledToolBarList()
		{
			ToolBarList = new ArrayList();
		}
	}



	public class TToolBarManagerEnumerator:System.Collections.IEnumerator
	{
		private int m_currentIndex;
		private TToolBarManager m_manager;


		public TToolBarManagerEnumerator(TToolBarManager data)
		{
			m_manager = data;
			Reset();
		}
		public object Current
		{
			get
			{
				return m_manager[m_currentIndex];
			}
		}
		public void Reset()
		{
			m_currentIndex=-1;
		}
		/// <summary>
		/// Stops at Count, so calls after the end keep returning false; Current is valid only after
		/// MoveNext returns true.
		/// </summary>
		public bool MoveNext()
		{
			bool result = false;
			if (m_currentIndex<m_manager.Count)
			{
				m_currentIndex++;
				if (m_currentIndex<m_manager.Count)
					result = true;
			}
			return result;
		}
	}

}
