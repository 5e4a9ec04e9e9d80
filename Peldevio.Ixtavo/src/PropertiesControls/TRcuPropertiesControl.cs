/*
 * Abstract base for property panels over an RCU's details and the current installation; each
 * derived panel supplies its own RCU validation.
 */
using System.Collections;
using Peldevio.ApplicationBlocks.DocumentView;

namespace Peldevio.Ixtavo.PropertiesControls
{
	/// <summary>
	/// Summary description for TRCUPropertiesControl.
	/// </summary>
	public abstract class TRcuPropertiesControl : TPropertiesControl
	{
        protected TRcuDetails m_rcuDetails;
        protected TInstallationDefinition m_CurrentInstallation;
		public abstract ArrayList ValidateRcu(TRoomControlUnit rcu);
	}
}
