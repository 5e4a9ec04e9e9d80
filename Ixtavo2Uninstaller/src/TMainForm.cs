/*
 * Removes the application's data folder after asking the user. Main shows a Yes/No prompt only
 * when the folder exists, and runs the form only on Yes. When the form becomes visible, it lists
 * every file depth-first through GetFiles and deletes them one at a time, updating the label and
 * progress bar. It then removes the whole folder tree, reports any failure in a message box, sets
 * the dialog result to OK and closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Peldevio.ApplicationBlocks.DataStore;

namespace Ixtavo2Uninstaller
{
	// Form to uninstall Ixtavo2
	public class TMainForm : System.Windows.Forms.Form
	{
		// C:\Ixtavo2\ unless the data store's setting points elsewhere.
		private static readonly string IXTAVO2DATA_PATHNAME = TDataStore.Instance.FullPath;

		private System.Windows.Forms.Label m_StatusLabel;
		private System.Windows.Forms.ProgressBar m_ProgressBar;
		private System.ComponentModel.Container components = null;

		public TMainForm()
		{
			InitializeComponent();
		}

		private void StartDeletion()
		{
			// The list is built once, before anything is deleted, so files created later are
			// reached only by the recursive Directory.Delete below.
			ArrayList toBeDeleted = GetFiles(IXTAVO2DATA_PATHNAME);

			for(int loop = 0; loop < toBeDeleted.Count; loop++)
			{
				// Computed before each delete, so four files show 0, 25, 50 and 75; 100 is set
				// once the folder's removal was tried.
				m_ProgressBar.Value = (int)(100.0 * (double)loop / (double)toBeDeleted.Count);
				m_StatusLabel.Text = "Deleting " + Path.GetFileName((string)toBeDeleted[loop]) + "...";
				// A locked or read-only file is skipped rather than stopping the loop; the folder
				// removal below meets it again and reports the failure.
				try
				{
					File.Delete((string)toBeDeleted[loop]);
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}

			// recursive directory deletion
			try
			{
				// Also removes the subfolders, which the file loop leaves behind even when they
				// are empty.
				Directory.Delete(IXTAVO2DATA_PATHNAME, true);
			}
			catch (IOException)
			{
				MessageBox.Show(this, "Some Ixtavo 2 data could not be removed.", "Ixtavo 2 Uninstaller");
			}
			catch (UnauthorizedAccessException)
			{
				MessageBox.Show(this, "Some Ixtavo 2 data could not be removed.", "Ixtavo 2 Uninstaller");
			}

			m_ProgressBar.Value = 100;
			this.DialogResult = DialogResult.OK;
			// Closing the form passed to Application.Run ends the message loop, so Main returns
			// and the program exits.
			Close();
		}

		// return files and sub dir files
		private ArrayList GetFiles(string directory)
		{
			ArrayList files = new ArrayList();
			
			files.AddRange(Directory.GetFiles(directory));
			
			string[] dirList = Directory.GetDirectories(directory);  
			
			foreach (string item in dirList)
			{
				// Each subfolder's files follow the folder's own files, depth first.
				files.AddRange(GetFiles(item));  
			}
			return files;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnVisibleChanged(System.EventArgs e)
		{
			// Deletion begins as soon as the form becomes visible.
			if(this.Visible && Directory.Exists(IXTAVO2DATA_PATHNAME))
			{
				StartDeletion();
			}

			// The base call comes after the deletion, so VisibleChanged handlers run only once the
			// form has already been closed.
			base.OnVisibleChanged (e);
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TMainForm));
			this.m_StatusLabel = new System.Windows.Forms.Label();
			this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// m_StatusLabel
			// 
			this.m_StatusLabel.Location = new System.Drawing.Point(16, 16);
			this.m_StatusLabel.Name = "m_StatusLabel";
			this.m_StatusLabel.Size = new System.Drawing.Size(264, 23);
			this.m_StatusLabel.TabIndex = 0;
			this.m_StatusLabel.Text = "Deleting Ixtavo2...";
			// 
			// m_ProgressBar
			// 
			this.m_ProgressBar.Location = new System.Drawing.Point(16, 40);
			this.m_ProgressBar.Name = "m_ProgressBar";
			this.m_ProgressBar.Size = new System.Drawing.Size(264, 23);
			this.m_ProgressBar.TabIndex = 1;
			// 
			// TMainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.ClientSize = new System.Drawing.Size(292, 80);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.m_ProgressBar,
																		  this.m_StatusLabel});
			this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TMainForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Ixtavo 2 Uninstaller";
			this.ResumeLayout(false);
		}

		[STAThread]
		static void Main() 
		{
			// Starts as OK rather than Yes, so when the folder is missing no prompt appears and
			// the form never runs.
			DialogResult response = DialogResult.OK;

			if (Directory.Exists(IXTAVO2DATA_PATHNAME))
			{
				response = MessageBox.Show(null, "Do you want to remove Ixtavo 2 saved data (Including non-Peldevio definitions)", "Ixtavo 2 Uninstaller", MessageBoxButtons.YesNo);
			}

			if (response == DialogResult.Yes)
			{
				Application.Run(new TMainForm());		
			}
		}
	}
}
