using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixtavo.Tests
{
	/// <summary>
	/// The test run's own copy of the shipped data folder; the data store is pointed at it before
	/// anything reads its path.
	/// </summary>
	public static class TestData
	{
		private static string m_folder;

		public static string Folder
		{
			get
			{
				if (m_folder == null)
				{
					string shipped = Path.Combine(Path.GetDirectoryName(typeof(TestData).Assembly.Location), "..", "data");
					m_folder = Path.Combine(Path.GetTempPath(), "ixtavo-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
					Copy(shipped, m_folder);
					Environment.SetEnvironmentVariable("IXTAVO2_DATA", m_folder);
				}
				return m_folder;
			}
		}

		private static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			if (!Directory.Exists(from))
				return;
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string folder in Directory.GetDirectories(from))
				Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
		}
	}
}
