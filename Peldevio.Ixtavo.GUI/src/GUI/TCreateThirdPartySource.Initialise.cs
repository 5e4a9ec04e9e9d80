using System;
using System.Drawing;
using System.Collections;

namespace Peldevio.Ixtavo.GUI
{
	public partial class TCreateThirdPartySource
	{
		/// <summary>
		/// Common set-up for both constructors, run after InitializeComponent. The mode check
		/// boxes are placed inside the "Operation Modes" group. The form opens in its small size,
		/// showing only the definition details and the buttons; "Additional Details" expands it to
		/// the designed size (both sizes are taken on Load). In edit mode the existing source's
		/// controls, modes and driver data are loaded, and the form starts with no unsaved changes.
		/// </summary>
		private void Initialise()
		{
			m_dynamicControls = new ArrayList();

			Rectangle controlsRectangle = new Rectangle(m_dynamicControlsGroupBox.DisplayRectangle.Left, m_dynamicControlsGroupBox.DisplayRectangle.Top,
				m_dynamicControlsGroupBox.DisplayRectangle.Width, m_dynamicControlsGroupBox.DisplayRectangle.Height);
			AttachControl = m_dynamicControlsGroupBox;
			ControlDrawArea = controlsRectangle;
			ControlDrawAreaAnchor = m_dynamicControlsGroupBox.Anchor;

			m_additionalDetailsDisplayed = false;
			m_divider.Visible = false;
			Load += new EventHandler(TCreateThirdPartySource_Load);

			if( m_editMode )
			{
				LoadExistingSourceDetails();
				m_editButton.Enabled = ( m_3ppDef != null );
			}

			m_textWithLabel1.TextBox.TextChanged += new EventHandler(TextWithLabelTextChanged);
			m_textWithLabel2.TextBox.TextChanged += new EventHandler(TextWithLabelTextChanged);
			m_textWithLabel3.TextBox.TextChanged += new EventHandler(TextWithLabelTextChanged);

			// Loading the existing details sets the boxes, which counts as a change; the form
			// starts clean, so Save stays disabled until the user changes something.
			SetDataDirty( false );
		}

		/// <summary>
		/// The two sizes are taken once the form has loaded, after any scaling of the form to its
		/// font (Mono's default font is wider than Windows', so Mono scales the form). The small
		/// size ends just below the divider's top edge, under the bottom row of buttons.
		/// </summary>
		private void TCreateThirdPartySource_Load(object sender, EventArgs e)
		{
			m_expandedSize = Size;
			m_smallSize = new Size(m_expandedSize.Width, m_expandedSize.Height - ClientSize.Height + m_divider.Top + 8);
			Size = m_smallSize;
		}
	}
}
