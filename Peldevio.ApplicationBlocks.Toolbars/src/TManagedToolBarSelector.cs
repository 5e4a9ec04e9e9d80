/*
 * Lists the manager's toolbars in a checked list box, each one checked when it is visible. On OK,
 * every toolbar's visibility is set from its box; Cancel leaves every toolbar as it was.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.Toolbars
{
	/// <summary>
	/// Dialog that lists the manager's toolbars and shows or hides each one.
	/// </summary>
	public class TManagedToolBarSelector : Form
	{
		private TToolBarManager m_manager;
		private ArrayList m_toolbars = new ArrayList();
		private CheckedListBox m_toolBarListBox;
		private Button m_okButton;
		private Button m_cancelButton;

		public TManagedToolBarSelector(TToolBarManager manager)
		{
			m_manager = manager;
			InitializeComponent();

			// The list is taken first: showing or hiding a toolbar moves it between the
			// manager's groups, which changes its index.
			for (int i = 0; i < m_manager.Count; i++)
			{
				TUnmanagedToolBar toolbar = m_manager[i];
				m_toolbars.Add(toolbar);
				m_toolBarListBox.Items.Add(toolbar.Text, toolbar.Visible);
			}
		}

		private void InitializeComponent()
		{
			m_toolBarListBox = new CheckedListBox();
			m_okButton = new Button();
			m_cancelButton = new Button();
			SuspendLayout();

			m_toolBarListBox.CheckOnClick = true;
			m_toolBarListBox.Location = new Point(8, 8);
			m_toolBarListBox.Size = new Size(180, 94);
			m_toolBarListBox.Name = "m_toolBarListBox";

			m_okButton.Text = "OK";
			m_okButton.Location = new Point(196, 8);
			m_okButton.Name = "m_okButton";
			m_okButton.DialogResult = DialogResult.OK;
			m_okButton.Click += new EventHandler(m_okButton_Click);

			m_cancelButton.Text = "Cancel";
			m_cancelButton.Location = new Point(196, 38);
			m_cancelButton.Name = "m_cancelButton";
			m_cancelButton.DialogResult = DialogResult.Cancel;

			AcceptButton = m_okButton;
			CancelButton = m_cancelButton;
			ClientSize = new Size(280, 110);
			Controls.Add(m_toolBarListBox);
			Controls.Add(m_okButton);
			Controls.Add(m_cancelButton);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Name = "TManagedToolBarSelector";
			Text = "Toolbars";
			ResumeLayout(false);
		}

		private void m_okButton_Click(object sender, EventArgs e)
		{
			// Item i of the list box is toolbar i of m_toolbars, since the constructor filled both
			// in one loop.
			for (int i = 0; i < m_toolbars.Count; i++)
			{
				((TUnmanagedToolBar)m_toolbars[i]).Visible = m_toolBarListBox.GetItemChecked(i);
			}
		}
	}
}
