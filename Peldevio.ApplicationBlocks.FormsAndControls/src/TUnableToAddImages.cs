/*
 * Defines an application exception with no members of its own; both constructors hand their
 * arguments straight to ApplicationException.
 */
using System;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Summary description for TUnableToAddImages.
	/// </summary>
	public class TUnableToAddImages : ApplicationException
	{
		/// <summary>
		/// The nested exception goes to the base constructor, which exposes it as InnerException.
		/// </summary>
		public TUnableToAddImages(string Message, Exception NestedException):base(Message, NestedException)
		{
		}

		public TUnableToAddImages(string Message):base(Message)
		{
		}
	}
}
