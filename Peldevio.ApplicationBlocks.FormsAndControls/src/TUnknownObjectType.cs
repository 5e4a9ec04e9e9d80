/*
 * Defines an application exception that adds no state, carrying only a message and, optionally, a
 * wrapped cause.
 */
using System;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Summary description for TUnknownObjectType.
	/// </summary>
	public class TUnknownObjectType : ApplicationException
	{
		public TUnknownObjectType(string Message, Exception NestedException):base(Message, NestedException)
		{
		}

		/// <summary>
		/// Without a nested exception, InnerException stays null.
		/// </summary>
		public TUnknownObjectType(string Message):base(Message)
		{
		}
	}
}
