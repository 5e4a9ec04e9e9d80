/*
 * Abstract base for property panels that shares a controller's details and the room it belongs to
 * with derived controls.
 */
using Peldevio.ApplicationBlocks.DocumentView;

namespace Peldevio.Ixtavo.PropertiesControls
{
	/// <summary>
	/// Summary description for TControllerPropertiesControl.
	/// </summary>
	public abstract class TControllerPropertiesControl : TPropertiesControl
	{
        protected TControllerDetails m_controllerDetails;
        protected TRoom m_room;
	}
}
