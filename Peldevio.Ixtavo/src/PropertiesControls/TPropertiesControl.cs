/*
 * Abstract user control base for property editors: it tracks whether its settings are valid,
 * reports changes to that flag through SettingsValidChanged, and requires subclasses to implement
 * CommitChanges.
 */
namespace Peldevio.Ixtavo.PropertiesControls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public abstract class TPropertiesControl : UserControl
	{
		public event SettingsEventHandler SettingsValidChanged;
		/// <summary>
		/// Subclasses fill this; ControlSize exposes it read-only.
		/// </summary>
		protected Size m_controlSize;

		private bool m_settingsValid;
		public bool SettingsValid
		{
			get
			{
				return m_settingsValid;
			}
			set
			{
				// The event fires only on a real transition, so setting the same value twice
				// raises it once.
				if(m_settingsValid != value)
				{
					m_settingsValid = value;
					if(SettingsValidChanged!=null)
						SettingsValidChanged(this,new SettingsEventArgs(value));
				}
			}
		}

		public Size ControlSize
		{
			get
			{
				return m_controlSize;
			}
		}

		public abstract TRuleResult CommitChanges(bool forceChanges);

		public class SettingsEventArgs : EventArgs
		{
			public bool SettingsValid;
			public SettingsEventArgs(bool settings) 
				: base ()
			{
				SettingsValid = settings;
			}
			SettingsEventArgs() : base()
			{}
	
		}
		// Define the corresponding Delegate type.
		public delegate void SettingsEventHandler(Object sender, SettingsEventArgs e);
	}


}
