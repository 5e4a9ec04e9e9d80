/*
 * Declares a serializable TSourceDevice subtype with no members of its own, passing both
 * constructors straight to the base.
 */
using System;

namespace Peldevio.Ixtavo
{
	[Serializable()]
	public class TPeldevioSourceDevice : TSourceDevice
	{
		/// <param name="details"></param>
		/// <param name="productDetails"></param>
		public TPeldevioSourceDevice(TSourceDetails details, TProductDetails productDetails) : base(details, productDetails)
		{
		}

		/// <summary>
		/// Leaves all setup to the base type's parameterless constructor.
		/// </summary>
		public TPeldevioSourceDevice() : base()
		{
		}
	}
}
