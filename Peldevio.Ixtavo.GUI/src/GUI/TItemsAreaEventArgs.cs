/*
 * Wraps a TProductDetails so event handlers can read it from the public prodDetails field.
 */
using System;

namespace Peldevio.Ixtavo.GUI
{
    public class TItemsAreaEventArgs : EventArgs
    {
        public TProductDetails prodDetails;
        public TItemsAreaEventArgs(TProductDetails details)
        {
            prodDetails = details;
        }
    }
}
