/*
 * A toolbar button that keeps its own enabled flag and shows it by switching ImageIndex between an
 * enabled and a disabled image, while base Enabled stays true. Each index setter changes
 * ImageIndex only when its state is the current one.
 */
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.Toolbars
{
	public class TManagedToolBarButton : ToolBarButton
	{
		public int EnabledImageIndex
		{
			get
			{
				return m_enabledImageIndex;
			}
			set
			{
				m_enabledImageIndex = value;
				if (m_enabled)
					this.ImageIndex = value;
			}

		}
		public int DisabledImageIndex
		{
			get
			{
				return m_disabledImageIndex;
			}
			set
			{
				m_disabledImageIndex = value;
				if (!m_enabled)
					this.ImageIndex = value;
			}

		}
		public bool Enabled
		{
			get
			{
				return m_enabled;
			}
			set
			{
				m_enabled = value;
				if (value)
					this.ImageIndex = m_enabledImageIndex;
				else
					this.ImageIndex = m_disabledImageIndex;
			}

		}

		private int m_enabledImageIndex = -1;
		private int m_disabledImageIndex = -1;
		private bool m_enabled = true;
		/// <summary>
		/// -1 means no image until an index is set.
		/// </summary>
		public TManagedToolBarButton()
		{
			base.Enabled = true;
			base.ImageIndex = -1;
		}
	}
}
