/*
 * Checks that the uninstaller deletes a data folder holding an installer file and a product file.
 * The test points IXTAVO2_DATA at a temporary folder and runs the uninstaller's main form in a
 * separate application domain. The form's progress and status text come back as domain data, and
 * the folder is checked once the domain is unloaded and the variable restored.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Ixtavo.Tests
{
	public class UninstallerTests
	{
		[Fact]
		public void DataFolderIsDeletedWithProgress()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ixtavo-uninstall-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "Products"));
			File.WriteAllText(Path.Combine(folder, "Installer.xml"), "<TInstallerDetails/>");
			File.WriteAllText(Path.Combine(folder, "Products", "CD1_Source.xml"), "<TProductDetails/>");

			// The uninstaller reads the data store's folder once, so it runs in a domain of its own.
			string previous = Environment.GetEnvironmentVariable("IXTAVO2_DATA");
			Environment.SetEnvironmentVariable("IXTAVO2_DATA", folder + Path.DirectorySeparatorChar);
			AppDomain domain = AppDomain.CreateDomain("uninstaller", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.DoCallBack(new CrossAppDomainDelegate(RunUninstaller));
				// The expected values are a full bar and the status line naming the product file,
				// read right after Show returns.
				Assert.Equal(100, (int)domain.GetData("progress"));
				Assert.Equal("Deleting CD1_Source.xml...", (string)domain.GetData("status"));
			}
			finally
			{
				AppDomain.Unload(domain);
				// If the variable was unset before, previous is null, and this removes it again.
				Environment.SetEnvironmentVariable("IXTAVO2_DATA", previous);
			}
			Assert.False(Directory.Exists(folder));
		}

		private static void RunUninstaller()
		{
			Form form = (Form)Activator.CreateInstance(typeof(Ixtavo2Uninstaller.TMainForm));
			form.Show();
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			// Only the int and string values are stored, so the test's domain can read them with
			// GetData.
			AppDomain.CurrentDomain.SetData("progress", ((ProgressBar)typeof(Ixtavo2Uninstaller.TMainForm).GetField("m_ProgressBar", flags).GetValue(form)).Value);
			AppDomain.CurrentDomain.SetData("status", ((Label)typeof(Ixtavo2Uninstaller.TMainForm).GetField("m_StatusLabel", flags).GetValue(form)).Text);
		}
	}
}
