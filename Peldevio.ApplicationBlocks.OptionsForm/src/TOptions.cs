/*
 * Empty abstract base for the options object that the dialog passes to each section; only
 * subclasses can construct it.
 */
using System.Windows.Forms;
using System.Security.Permissions;
using System.Security.Policy;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldevio.ApplicationBlocks.OptionsForm
{
	/// <summary>
	/// Summary description for TOptions.
	/// </summary>
	public abstract class TOptions
	{
		protected TOptions()
		{
		}
	}

}
