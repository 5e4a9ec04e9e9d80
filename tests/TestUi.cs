using System;
using System.Reflection;
using System.Windows.Forms;

namespace Ixtavo.Tests
{
	/// <summary>
	/// Drives the program's modal dialogs: while a command shows one, a timer finds it and hands it
	/// to the test, which fills it in and closes it as a user would.
	/// </summary>
	public static class TestUi
	{
		public delegate void DialogHandler(Form dialog);
		public delegate void Command();

		private const BindingFlags ANY_MEMBER = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>Runs the command; each dialog of the given type it shows goes to the handler.</summary>
		public static void WhenShown(Type dialogType, DialogHandler handler, Command command)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (dialogType.IsInstanceOfType(form) && form.Visible && form.Tag == null)
					{
						form.Tag = "handled";
						handler(form);
						return;
					}
				}
			};
			timer.Start();
			try
			{
				command();
			}
			finally
			{
				timer.Stop();
			}
		}

		/// <summary>The windows of Mono's message box and file dialogs.</summary>
		public static readonly Type MessageBoxType = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");
		public static readonly Type FileDialogType = typeof(Form).Assembly.GetType("System.Windows.Forms.CommonDialog+DialogForm");

		/// <summary>Clicks the message box's button for the answer.</summary>
		public static void Answer(Form messageBox, DialogResult answer)
		{
			foreach (Control control in messageBox.Controls)
			{
				if (control is Button && control.Text == answer.ToString())
					((Button)control).PerformClick();
			}
		}

		/// <summary>Types the path into the file dialog and presses its Open or Save button.</summary>
		public static void ChooseFile(Form dialog, string path)
		{
			object fileDialog = Field(dialog, "owner");
			((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", ANY_MEMBER).GetValue(fileDialog)).Text = path;
			((Button)typeof(FileDialog).GetField("openSaveButton", ANY_MEMBER).GetValue(fileDialog)).PerformClick();
		}

		/// <summary>Reads a private field of the program's class.</summary>
		public static object Field(object target, string name)
		{
			return target.GetType().GetField(name, ANY_MEMBER).GetValue(target);
		}

		/// <summary>Calls a private handler or method of the program's class.</summary>
		public static object Call(object target, string name, params object[] arguments)
		{
			return FindMethod(target.GetType(), name).Invoke(target, arguments);
		}

		private static MethodInfo FindMethod(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(name, ANY_MEMBER | BindingFlags.DeclaredOnly);
				if (method != null)
					return method;
			}
			throw new MissingMethodException(name);
		}

		/// <summary>Clicks a menu item of the program's handlers, as a user's click would.</summary>
		public static void Click(object target, string handlerName)
		{
			Call(target, handlerName, target, EventArgs.Empty);
		}
	}
}
