/*
 * A modal options dialog with a category tree on the left and a panel on the right that shows one
 * section control at a time. Callers construct it with the current options, then set m_RootName to
 * create the tree's root node. After that they call AddCategory for each section, which gives the
 * section the same options object and docks it, hidden, into the panel. Selecting the root shows
 * the description label, and selecting any other node shows only the section whose category name
 * equals the node text. OK commits every registered section into the options object in the order
 * they were added, then sets DialogResult and disposes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Security.Policy;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldevio.ApplicationBlocks.OptionsForm
{
	/// <summary>
	/// Summary description for TOptionsForm.
	/// </summary>
	/// 
	public class TOptionsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Panel m_BottomPanel;
		private System.Windows.Forms.Panel m_TopPanel;
		private System.Windows.Forms.Panel m_OptionsPanel;
		private System.Windows.Forms.TreeView m_CategoryTree;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.Label m_OptionsDescription;

		/// <summary>
		/// The options object handed to each section in AddCategory and passed to every
		/// CommitChanges on OK.
		/// </summary>
		private TOptions						m_OptionsInternal;
		/// <summary>
		/// Root of the category tree, created by the first m_RootName assignment and null until
		/// then; AddCategory and the shortcut handler add child nodes under it, so m_RootName must
		/// be set before either runs.
		/// </summary>
		private TreeNode						m_RootNameNode;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Starting capacity of m_Categories; because AddCategory grows the array, this is not a
		/// limit on how many sections can be added.
		/// </summary>
		private static int						m_MaxCategoriesInternal = 5;
		/// <summary>
		/// Initial capacity of five; AddCategory enlarges the array when more room is needed.
		/// </summary>
		private TOptionsSection[]				m_Categories =	new TOptionsSection[m_MaxCategoriesInternal];
		/// <summary>
		/// Number of filled slots in m_Categories; slots at or beyond it are null, so both loops
		/// stop here rather than at the array length.
		/// </summary>
		private int								m_NumberOfCategories = 0;

		/// <summary>
		/// Sections already added keep the reference they were given in AddCategory, while OK
		/// passes whatever this holds at click time.
		/// </summary>
		public TOptions	m_Options
		{
			get
			{
				try
				{
					return m_OptionsInternal;
				}
				catch(Exception e)
				{
					MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
					// Publishing through the Exception Management block happens only on NT-family
					// platforms; on others the error is only shown before the application exits.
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
					m_OptionsInternal = value;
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
		/// Reads the root node's text, or null before any root exists.
		/// </summary>
		public string	m_RootName
		{
			get
			{
				try
				{
					if (m_RootNameNode == null)
					{
						return null;
					}
					else
					{
						return (m_RootNameNode.Text);
					}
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
					// The first assignment creates the root and adds it to the tree; later
					// assignments only rename it, so the identity check in AfterSelect still
					// holds.
					if (m_RootNameNode == null)
					{
						m_RootNameNode = new TreeNode();
						m_CategoryTree.Nodes.Add(m_RootNameNode);
					}
					m_RootNameNode.Text = value;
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
		/// Text of the label shown in the options panel while the root node is selected.
		/// </summary>
		public string m_Description
		{
			get
			{
				try
				{
					return m_OptionsDescription.Text;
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
					m_OptionsDescription.Text = value;
				}
				catch(Exception e)
				{
					MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(e);
					}
					Application.Exit();
				}
			}
		}

		/// <summary>
		/// Reports the initial capacity, which stays 5 even after an instance's array has grown.
		/// </summary>
		public static int m_MaxCategories
		{
			get
			{
				try
				{
					return m_MaxCategoriesInternal;
				}
				catch(Exception e)
				{
					MessageBox.Show("Unexpected Error - " + e.Message,"Error from Ixtavo");
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						ExceptionManager.Publish(e);
					}
					Application.Exit();
					return 0;
				}
			}
		}

		public TOptionsForm(TOptions currentOptions)
		{
			try
			{
				InitializeComponent();
				m_OptionsInternal = currentOptions;
				m_CategoryTree.ExpandAll();
				// Nothing is selected yet and every section starts hidden, so the description is
				// what the panel shows first.
				m_OptionsDescription.Visible = true;
			}
			catch(Exception e)
			{
				MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(e);
				}
				Application.Exit();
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
				Application.Exit();
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_BottomPanel = new System.Windows.Forms.Panel();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_TopPanel = new System.Windows.Forms.Panel();
			this.m_OptionsPanel = new System.Windows.Forms.Panel();
			this.m_OptionsDescription = new System.Windows.Forms.Label();
			this.m_CategoryTree = new System.Windows.Forms.TreeView();
			this.m_BottomPanel.SuspendLayout();
			this.m_TopPanel.SuspendLayout();
			this.m_OptionsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// BottomPanel
			// 
			this.m_BottomPanel.BackColor = System.Drawing.SystemColors.Control;
			this.m_BottomPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.m_CancelButton,
																						this.m_OKButton});
			this.m_BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_BottomPanel.Location = new System.Drawing.Point(0, 336);
			this.m_BottomPanel.Name = "m_BottomPanel";
			this.m_BottomPanel.Size = new System.Drawing.Size(570, 56);
			this.m_BottomPanel.TabIndex = 1;
			// 
			// CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(480, 16);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.TabIndex = 1;
			this.m_CancelButton.Text = "Cancel";
			// 
			// OKButton
			// 
			this.m_OKButton.Location = new System.Drawing.Point(392, 16);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.TabIndex = 0;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// TopPanel
			// 
			this.m_TopPanel.BackColor = System.Drawing.Color.White;
			this.m_TopPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_TopPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.m_OptionsPanel,
																					  this.m_CategoryTree});
			this.m_TopPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TopPanel.Name = "m_TopPanel";
			this.m_TopPanel.Size = new System.Drawing.Size(570, 336);
			this.m_TopPanel.TabIndex = 2;
			// 
			// OptionsPanel
			// 
			this.m_OptionsPanel.BackColor = System.Drawing.SystemColors.Control;
			this.m_OptionsPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_OptionsPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.m_OptionsDescription});
			this.m_OptionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_OptionsPanel.Location = new System.Drawing.Point(176, 0);
			this.m_OptionsPanel.Name = "m_OptionsPanel";
			this.m_OptionsPanel.Size = new System.Drawing.Size(392, 334);
			this.m_OptionsPanel.TabIndex = 1;
			// 
			// OptionsDescription
			// 
			this.m_OptionsDescription.Location = new System.Drawing.Point(32, 16);
			this.m_OptionsDescription.Name = "m_OptionsDescription";
			this.m_OptionsDescription.Size = new System.Drawing.Size(328, 72);
			this.m_OptionsDescription.TabIndex = 0;
			// 
			// CategoryTree
			// 
			this.m_CategoryTree.Dock = System.Windows.Forms.DockStyle.Left;
			this.m_CategoryTree.ImageIndex = -1;
			this.m_CategoryTree.Name = "m_CategoryTree";
			this.m_CategoryTree.Scrollable = false;
			this.m_CategoryTree.SelectedImageIndex = -1;
			this.m_CategoryTree.Size = new System.Drawing.Size(176, 334);
			this.m_CategoryTree.TabIndex = 0;
			this.m_CategoryTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_CategoryTree_AfterSelect);
			// 
			// TOptionsForm
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.ClientSize = new System.Drawing.Size(570, 392);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_TopPanel,
																		  this.m_BottomPanel});
			this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.Name = "TOptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TOptionsForm_KeyUp);
			this.m_BottomPanel.ResumeLayout(false);
			this.m_TopPanel.ResumeLayout(false);
			this.m_OptionsPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_CategoryTree_AfterSelect(object	sender,
												TreeViewEventArgs e)
		{
			try
			{
				// The root is recognised by reference, not by text, so a section whose category
				// name equals the root text is still hidden here.
				if (e.Node == m_RootNameNode)
				{
					m_OptionsDescription.Visible = true;
					foreach(Control c in m_OptionsPanel.Controls)
					{
						if (c is TOptionsSection)
						{
							c.Visible = false;
						}
					}
				}
				else
				{
					m_OptionsDescription.Visible = false;
					// The type check skips the description label; for example, selecting node
					// "Display" shows each section named "Display" (more than one if names repeat)
					// and hides the rest.
					foreach(Control c in m_OptionsPanel.Controls)
					{
						if (c is TOptionsSection)
						{
							if (((TOptionsSection) c).m_CategoryName ==
								e.Node.Text)
							{
								c.Visible = true;
							}
							else
							{
								c.Visible = false;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this,"Unexpected Error - " + ex.Message,"Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(ex);
				}
				Application.Exit();
			}
		}

		private void m_OKButton_Click(object	sender,
									  EventArgs e)
		{
			try
			{
				TOptionsSection optionsSection;
				// Commits hidden sections too; if one CommitChanges throws, the later sections are
				// skipped and the catch block exits the application.
				for(int i = 0; i < m_NumberOfCategories; i++)
				{
					optionsSection = m_Categories[i];
					optionsSection.CommitChanges(m_Options);
				}
				// Cancel never reaches this handler, because its button closes the dialog through
				// its own DialogResult without committing anything.
				this.DialogResult = DialogResult.OK;
				this.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(this,"Unexpected Error - " + ex.Message,"Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(ex);
				}
				Application.Exit();
			}
		}

		public void AddCategory(TOptionsSection newCategory)
		{
			try
			{
				// Doubles the array when it is full; with the initial five slots filled, the sixth
				// call copies those five into a ten-slot array before storing.
				if (m_NumberOfCategories == m_Categories.Length)
				{
					TOptionsSection[] grown = new TOptionsSection[m_Categories.Length * 2];
					Array.Copy(m_Categories, grown, m_NumberOfCategories);
					m_Categories = grown;
				}
				m_Categories[m_NumberOfCategories] = newCategory;
				// Hidden sections are registered and committed but get no tree node until the
				// keyboard shortcut adds one.
				if(!newCategory.Hidden)
				{
					m_RootNameNode.Nodes.Add(new 
						TreeNode(newCategory.m_CategoryName));
				}
				// The section's setter calls UpdateDisplay, so the section shows the current
				// values from this point.
				newCategory.m_CurrentOptions = m_Options;
				m_NumberOfCategories++;
				newCategory.Dock = System.Windows.Forms.DockStyle.Fill;
				m_OptionsPanel.Controls.Add(newCategory);
				// Starts hidden so that only AfterSelect reveals it, keeping one section visible
				// at a time.
				newCategory.Visible = false;
				m_CategoryTree.ExpandAll();
			}
			catch(Exception e)
			{
				MessageBox.Show(this,"Unexpected Error - " + e.Message,"Error from Ixtavo");
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					ExceptionManager.Publish(e);
				}
				Application.Exit();
			}

		}

		/// <summary>
		/// KeyPreview is set, so this receives key releases even when a child control has focus.
		/// </summary>
		private void TOptionsForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Ctrl+Alt+Shift+F12 appends a node for each hidden section after the existing ones;
			// clearing Hidden means a second press adds no duplicates.
			if(e.Control && e.Alt && e.Shift && e.KeyCode == Keys.F12)
			{
				for(int i = 0; i < m_NumberOfCategories; i++)
				{
					TOptionsSection section = m_Categories[i];
					if(section.Hidden)
					{
						m_RootNameNode.Nodes.Add(new 
							TreeNode(section.m_CategoryName));
						section.Hidden = false;
					}
				}
			}
		}

	}
}
