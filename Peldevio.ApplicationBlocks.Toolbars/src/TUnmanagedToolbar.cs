using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.Toolbars
{
	/// <summary>
	/// Summary description for TUnmanagedToolBar.
	/// </summary>
	public class TUnmanagedToolBar : ToolBar
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public TUnmanagedToolBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed resources are released when disposing is true; the base class always
			// gets its turn.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Overrideable Button Click Event
		/// </summary>
		/// <param name="e">Event Handler Arguments.</param>
		public void OnButtonClick(ToolBarButtonClickEventArgs e)
		{
			//Call original method
			base.OnButtonClick(e);
		}

		/// <summary>
		/// Overrideable Button Drop Down Event
		/// </summary>
		/// <param name="e">Event Handler Arguments.</param>
		public void OnButtonDropDown(ToolBarButtonClickEventArgs e)
		{
			//Call original method
			base.OnButtonDropDown(e);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The toolbar's own buttons, taken when a managed toolbar first shows them; Mono moves a
		/// button out of Buttons when another toolbar adds it.
		/// </summary>
		public System.Collections.ArrayList LogicalButtons
		{
			get
			{
				if (m_logicalButtons == null)
					m_logicalButtons = new System.Collections.ArrayList(Buttons);
				return m_logicalButtons;
			}
		}
		private System.Collections.ArrayList m_logicalButtons;


		/// <summary>
		/// Shows Text of Toolbar.
		/// </summary>
		/// <returns>Text</returns>
		public override string ToString()
		{
			// Returning Text lets lists such as the selector dialog show the toolbar by its
			// caption.
			return Text;
		}

		#endregion
	}
}
