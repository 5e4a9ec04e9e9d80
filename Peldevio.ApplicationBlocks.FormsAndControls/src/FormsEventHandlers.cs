/*
 * Declares a set of list-change kinds and a handler signature for a changed IP address.
 */
using System.Net;
namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	public enum ItemModificationTypes {
		IMT_REMOVE,
		IMT_INSERT,
		IMT_ADD,
		IMT_CLEAR,
	};

	public delegate void IPAddressChangedHandler(object sender, IPAddress newIPAddress);
}
