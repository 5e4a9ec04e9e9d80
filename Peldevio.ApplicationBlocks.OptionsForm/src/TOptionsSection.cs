/*
 * Abstract user-control base for one page of the options dialog. Subclasses implement
 * UpdateDisplay to show the values in m_CurrentOptions, and CommitChanges to write edited values
 * back into the options object they are given. Assigning m_CurrentOptions stores the reference and
 * then calls UpdateDisplay, so each assignment refreshes the page. The dialog matches
 * m_CategoryName against tree node text to decide which section to show.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldevio.ApplicationBlocks.OptionsForm
{
	/// <summary>
	/// Summary description for TOptionsSection.
	/// </summary>
	public abstract class TOptionsSection : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private TOptions		m_CurrentOptionsInternal;
		private string			m_CategoryNameInternal;
		private System.ComponentModel.Container components = null;
		private bool m_Hidden = false;

		/// <summary>
		/// The dialog calls this on OK for every registered section, hidden or not, passing its own
		/// current options object.
		/// </summary>
		public abstract void CommitChanges(TOptions currentOptions);
		/// <summary>
		/// Runs after the new reference is stored, so implementations can read m_CurrentOptions.
		/// </summary>
		protected abstract void UpdateDisplay();

		/// <summary>
		/// The dialog reads this only in AddCategory and in the shortcut handler, so changing it
		/// later neither adds nor removes a tree node.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return m_Hidden;
			}
			set
			{
				m_Hidden = value;
			}
		}

		public TOptions m_CurrentOptions
		{
			get
			{
				try
				{
					return m_CurrentOptionsInternal;
				}
				catch(Exception e)
				{
					MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(e);
					}
					Application.Exit();
					return null;
				}
			}
			set
			{
				try
				{
					m_CurrentOptionsInternal = value;
					// If UpdateDisplay throws, the new reference is already stored; the error is
					// shown and published, but the application keeps running.
					UpdateDisplay();
				}
				catch(Exception e)
				{
					MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(e);
					}
				}
			}
		}

        /// <summary>
        /// AddCategory copies this text into the tree node, and selection compares node text with
        /// it, so changing it after adding leaves that node showing no section.
        /// </summary>
        public string	m_CategoryName
		{
			get
			{
				try
				{
					return m_CategoryNameInternal;
				}
				catch(Exception e)
				{
					MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(e);
					}
					Application.Exit();
					return null;
				}
			}
			set
			{
				try
				{
					m_CategoryNameInternal = value;
				}
				catch(Exception e)
				{
					MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(e);
					}
				}
			}
		}

		public TOptionsSection()
		{
			try
			{
				// This call is required by the Windows.Forms Designer.
				InitializeComponent();
			}
			catch(Exception e)
			{
				MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(e);
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			catch(Exception e)
			{
				MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(e);
				}
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// TOptionsSection
			// 
			this.Name = "TOptionsSection";
			this.Size = new System.Drawing.Size(392, 334);
		}
		#endregion

	}
}
