using System;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// The relayout half of TDynamicControlsForm.
	/// </summary>
	public abstract partial class TDynamicControlsForm
	{
		/// <summary>
		/// Places every current control again, in the order it was added, by the rules AddToForm
		/// uses for the form's layout type.
		/// </summary>
		protected void UpdateControlLocations()
		{
			// Moving the controls may resize the panel, which comes back here.
			if (m_updatingLocations || m_currentControls == null || m_currentControls.Count == 0)
			{
				return;
			}

			m_updatingLocations = true;
			try
			{
				System.Collections.ArrayList controls = m_currentControls;
				m_currentControls = new System.Collections.ArrayList();
				m_lastControlLocation = System.Drawing.Point.Empty;
				m_lastControlDimensions = System.Drawing.Size.Empty;
				m_displayAreaPanel.AutoScrollPosition = new System.Drawing.Point(0, 0);

				foreach (System.Windows.Forms.Control control in controls)
				{
					m_createdControl = control;
					control.Location = new System.Drawing.Point(GetNextXlocation(-1), GetNextYlocation());
					ControlFitsWidth();
					m_currentControls.Add(control);
					m_lastControlLocation = control.Location;
					m_lastControlDimensions = control.Size;
				}
			}
			finally
			{
				m_updatingLocations = false;
			}
		}
	}
}
