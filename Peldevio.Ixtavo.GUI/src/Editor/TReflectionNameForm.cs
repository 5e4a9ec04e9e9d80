/*
 * Lets the user choose a DLL, lists the concrete classes in it that derive from or implement a
 * base type given by name, and returns the chosen class as "ClassName,AssemblyName".
 * GetReflectionName drives the flow. It resolves the base type with GetType, filters the DLL's
 * types through GetSubclasses or GetImplementers, and shows this form with the matches. After OK
 * it copies the DLL into the data store folder if it was picked from somewhere else. The form
 * keeps the pick in SelectedClass, which the list box handler sets. An empty string comes back on
 * cancel, no matches, a declined overwrite or a failed copy.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using Peldevio.ApplicationBlocks.DataStore;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Modal list of candidate class names; the caller reads SelectedClass only after ShowDialog
	/// returns OK.
	/// </summary>
	public class TReflectionNameForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_promptLabel;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_okButton;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListBox m_classListBox;

		public static string GetReflectionName ( IWin32Window owner, string superClassName, 
												 string superClassDescription, string reflectionProduct, 
												 bool superClassIsInterface ) 
		{
			string sName = "";
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.InitialDirectory = TDataStore.Instance.FullPath;
			fileDialog.Filter = "DLL files (*.dll)|*.dll|All files (*.*)|*.*";
			fileDialog.RestoreDirectory = true;
			fileDialog.Title = superClassDescription + " " + reflectionProduct;

			if ( fileDialog.ShowDialog() == DialogResult.OK ) 
			{
				string sDLLLocation = fileDialog.FileName;

				ArrayList subClasses = null;
				// If the base type name cannot be resolved, both filters return an empty list, so
				// the "does not contain any classes" message is shown.
				if ( !superClassIsInterface )
					subClasses = GetSubclasses( sDLLLocation ,GetType ( superClassName ) );
				else
					subClasses = GetImplementers( sDLLLocation , GetType ( superClassName ) );

				if ( subClasses.Count == 0 ) 
					MessageBox.Show ( owner, "The DLL " + Path.GetFileNameWithoutExtension( sDLLLocation ) + " does not contain any classes which implement " + superClassDescription + ".",
						superClassDescription + " " + reflectionProduct, MessageBoxButtons.OK, MessageBoxIcon.Information);
				else 
				{
					string sFileName = Path.GetFileNameWithoutExtension( sDLLLocation );

					TReflectionNameForm nameForm = new TReflectionNameForm ( superClassDescription, reflectionProduct, subClasses );

					if ( nameForm.ShowDialog() == DialogResult.OK ) 
					{
						// The comparison below ignores case, so a DLL picked from the data folder
						// itself is not copied onto itself.
						string sDLLLocalLocation = TDataStore.Instance.FullPath + @"\" + Path.GetFileName( sDLLLocation ) ;
						if ( String.Compare(sDLLLocation, sDLLLocalLocation, true) != 0 )
						{

							if ( File.Exists ( sDLLLocalLocation ) ) 
							{
								DialogResult result = MessageBox.Show ( owner, "The DLL "+ Path.GetFileNameWithoutExtension( sDLLLocation ) + " already exists locally.  Continuing will overwrite this DLL.", "File Exists", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning );
								if ( result != DialogResult.OK ) 
									return "";

								// Clears only the read-only flag, so that the overwriting
								// File.Copy below is not refused on a read-only target.
								File.SetAttributes ( sDLLLocalLocation, File.GetAttributes ( sDLLLocalLocation ) & (~System.IO.FileAttributes.ReadOnly ) );
							}

							try 
							{
								File.Copy ( sDLLLocation, sDLLLocalLocation, true );
							}
							catch ( System.Exception ) 
							{
								MessageBox.Show( owner, "The DLL " + Path.GetFileNameWithoutExtension( sDLLLocation ) + " could not be copied locally.", "Error Copying File", MessageBoxButtons.OK, MessageBoxIcon.Error );
								return "";
							}
						}
						
						// For example, picking "A.B.Widget" from "C:\libs\A.B.dll" returns
						// "A.B.Widget,A.B"; the assembly part is the file name without its
						// extension.
						sName = nameForm.SelectedClass + "," + sFileName;
					}
				}
			}

			return sName;
		}

		/// <summary>
		/// Given a class name, retrieve the type
		/// </summary>
		/// <param name="className"></param>
		/// <returns></returns>
		private static Type GetType ( string className ) 
		{
			// Each pass trims the last dotted segment and tries the rest as a DLL name in the data
			// folder, so "A.B.C" tries A.B.dll, then A.dll. A load or GetTypes failure is ignored
			// and the next shorter prefix is tried.
			string testName = className;
			Type resultType = null;
			while (true) 
			{	
				// remove the class name from subclass, to load the DLL name
				int pos = testName.LastIndexOf('.');
				if (pos == -1) 
					break;
				testName = testName.Substring(0, pos);
				try 
				{
					string sDLLPath = TDataStore.Instance.FullPath + @"\" + testName + ".dll";
					Assembly asm = Assembly.LoadFrom( sDLLPath );
					foreach (Type type in asm.GetTypes())
					{
						if (type.FullName == className) 
						{
							resultType = type;
							break;
						}
					}
					if (resultType != null) 
						break;
				} 
				catch(Exception ) 
				{
				}
			}

			if (resultType == null) 
			{
				// This is used only when no DLL in the data folder held the type. Type.GetType alone
				// searches only this assembly and mscorlib, so the loaded assemblies (those beside
				// the program) are searched one by one.
				foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
					if (resultType == null)
						resultType = loaded.GetType(className);
			}
			return resultType;
		}

		/// <summary>
		/// Return the non-abstract classes implementing an interface
		/// </summary>
		/// <param name="DllName"></param>
		/// <param name="interfaceType"></param>
		/// <returns></returns>
		private static ArrayList GetImplementers(string DllName, Type interfaceType) 
		{
			ArrayList subclasses = new ArrayList();
			if (interfaceType != null) 
			{
				Type[] types;
				try
				{
					Assembly _assembly = Assembly.LoadFrom(DllName);
					types = _assembly.GetTypes();
				}
				catch (Exception)
				{
					// A DLL that cannot be loaded, or whose types fail to load, gives an empty
					// list rather than an exception.
					return subclasses;
				}
				foreach(Type type in types) 
				{
					// Module.FilterTypeName compares against the interface's short Name only, so
					// an interface with the same simple name in another namespace also counts.
					if ( type.FindInterfaces ( Module.FilterTypeName, interfaceType.Name ).GetLength(0) > 0 )
						if ( !type.IsAbstract )
							subclasses.Add(type.FullName);
				}
			}

			return subclasses;
		}
		
		private static ArrayList GetSubclasses(string DllName, Type superClass) 
		{
			ArrayList subclasses = new ArrayList();
			if (superClass != null) 
			{
				Type[] types;
				try
				{
					Assembly _assembly = Assembly.LoadFrom(DllName);
					types = _assembly.GetTypes();
				}
				catch (Exception)
				{
					// Same as in GetImplementers: a load failure yields no candidates.
					return subclasses;
				}
				foreach(Type type in types) 
				{
					if (IsSubclassOf(type, superClass))
						if ( !type.IsAbstract )
							subclasses.Add(type.FullName);
				}
			}
			return subclasses;
		}
		
		/// <summary>
		/// Walks the BaseType chain and compares FullName strings rather than Type objects, so a
		/// base type loaded from another copy of its assembly still matches. The recursion stops at
		/// a type with no base, such as Object or an interface.
		/// </summary>
		private static bool IsSubclassOf(Type subclass, Type superclass) 
		{
			if (subclass.BaseType == null)
				return false;
			if (subclass.BaseType.FullName == superclass.FullName)
				return true;
			return IsSubclassOf(subclass.BaseType, superclass);
		}		
		/// <summary>
		/// Null until the user selects an item; it is set only by the list box selection handler.
		/// </summary>
		public string SelectedClass = null;
	
		public TReflectionNameForm( string superclassDescription, string reflectionProduct, ArrayList classes )
		{
			InitializeComponent();

			this.Text = superclassDescription + " " + reflectionProduct;
			this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
			m_promptLabel.Text = "Select the class which implements " + superclassDescription + " for " + reflectionProduct + ".";
			foreach ( string sName in classes )
				m_classListBox.Items.Add( sName );

			// OK stays disabled until a selection exists, so accepting the dialog always follows a
			// selection.
			m_okButton.Enabled = false;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_classListBox = new System.Windows.Forms.ListBox();
			this.m_promptLabel = new System.Windows.Forms.Label();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_classListBox
			// 
			this.m_classListBox.Location = new System.Drawing.Point(8, 48);
			this.m_classListBox.Name = "m_classListBox";
			this.m_classListBox.Size = new System.Drawing.Size(456, 173);
			this.m_classListBox.TabIndex = 0;
			this.m_classListBox.SelectedIndexChanged += new System.EventHandler(this.m_classListBox_SelectedIndexChanged);
			// 
			// m_promptLabel
			// 
			this.m_promptLabel.Location = new System.Drawing.Point(16, 8);
			this.m_promptLabel.Name = "m_promptLabel";
			this.m_promptLabel.Size = new System.Drawing.Size(448, 32);
			this.m_promptLabel.TabIndex = 1;
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(392, 240);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.TabIndex = 2;
			this.m_cancelButton.Text = "&Cancel";
			// 
			// m_okButton
			// 
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Location = new System.Drawing.Point(312, 240);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.TabIndex = 3;
			this.m_okButton.Text = "&OK";
			// 
			// TReflectionNameForm
			// 
			this.AcceptButton = this.m_okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(474, 272);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.m_okButton,
																		  this.m_cancelButton,
																		  this.m_promptLabel,
																		  this.m_classListBox});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TReflectionNameForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Each selection change stores the selected item's text and enables OK.
		/// </summary>
		private void m_classListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_okButton.Enabled = true;
			SelectedClass = (string) m_classListBox.SelectedItem;
		}
	}
}
