// Stand-in for the outside exception-management block, which no package registry serves.
// Only the member the project calls is here: Publish writes the exception to the trace log.
using System;
using System.Diagnostics;

namespace Microsoft.ApplicationBlocks.ExceptionManagement
{
	/// <summary>
	/// Publishes caught exceptions to the trace listeners (standard error when none is set up).
	/// </summary>
	public sealed class ExceptionManager
	{
		private ExceptionManager()
		{
		}

		/// <summary>
		/// Publishes the exception with its stack trace and inner exceptions.
		/// </summary>
		public static void Publish(Exception exception)
		{
			string text = DateTime.Now.ToString("s") + " " + exception.ToString();
			if (Trace.Listeners.Count <= 1)
				Console.Error.WriteLine(text);
			Trace.WriteLine(text, "Error");
		}
	}
}
