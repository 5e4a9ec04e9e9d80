/*
 * An event-argument type with no fields of its own; its parameterless constructor sets nothing.
 */
namespace Peldevio.Ixtavo.GUI
{
	#region Using Directives
	using System;
	using System.Windows.Forms;
	using Peldevio.ApplicationBlocks.FormsAndControls;
	#endregion
    public class TInstallationPropertiesEventArgs : System.EventArgs
    {
        public TInstallationPropertiesEventArgs()
        {}
    }
}
