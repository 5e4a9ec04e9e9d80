using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.ApplicationBlocks.OptionsForm;
using Peldevio.ApplicationBlocks.Toolbars;
using Xunit;

namespace Ixtavo.Tests
{
	public class TNoteDocument : TDocumentBaseXml
	{
		public string Text;
	}

	public class TCountOptions : TOptions
	{
		public int Count;
	}

	public class TCountSection : TOptionsSection
	{
		public int NewCount;

		public override void CommitChanges(TOptions currentOptions)
		{
			((TCountOptions)currentOptions).Count = NewCount;
		}

		protected override void UpdateDisplay()
		{
		}
	}

	public class TAnswerProvider : IPeldevioInfoProvider
	{
		[PeldevioInfoItem("answer", false)]
		public int Answer
		{
			get { return 42; }
		}

		public object GetInfoItem(string itemName) { return itemName == "answer" ? (object)Answer : null; }
		public object GetInfoReference(string itemName) { return GetInfoItem(itemName); }
	}

	public class TLayoutForm : TDynamicControlsForm
	{
		public TLayoutForm(LayoutType type) : base(type, new Rectangle(0, 0, 292, 250))
		{
		}
	}

	public class ApplicationBlocksTests
	{
		[Fact]
		public void DocumentIsSavedAndLoadedBack()
		{
			TNoteDocument document = (TNoteDocument)TDocumentBaseXmlManager.NewDocument(typeof(TNoteDocument));
			document.Text = "kitchen";
			document.State |= TDocumentState.Modified;
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

			TDocumentBaseXmlManager.Save(document, path);
			TNoteDocument loaded = (TNoteDocument)TDocumentBaseXmlManager.Load(path, typeof(TNoteDocument));

			Assert.False(document.IsDirty);
			Assert.Equal("kitchen", loaded.Text);
			Assert.Equal(path, loaded.FullPath);
			Assert.False(loaded.IsDirty);
		}

		[Fact]
		public void OptionsFormCommitsItsSectionsOnOk()
		{
			TCountOptions options = new TCountOptions();
			TOptionsForm form = new TOptionsForm(options);
			form.m_RootName = "Ixtavo";
			TCountSection section = new TCountSection();
			section.m_CategoryName = "Count";
			section.NewCount = 7;
			form.AddCategory(section);

			typeof(TOptionsForm).GetMethod("m_OKButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });

			Assert.Equal(7, options.Count);
			Assert.Equal(DialogResult.OK, form.DialogResult);
		}

		[Fact]
		public void ToolbarStateIsStoredAndRestored()
		{
			Form host = new Form();
			TToolBarManager manager = new TToolBarManager(host);
			TUnmanagedToolBar edit = NewToolBar("Edit");
			TUnmanagedToolBar item = NewToolBar("Item");
			manager.AddRange(new TUnmanagedToolBar[] { edit, item });
			host.Show();
			item.Visible = false;
			TEnabledToolBarList stored = manager.StoreToolbars();
			host.Close();

			Form nextHost = new Form();
			TToolBarManager nextManager = new TToolBarManager(nextHost);
			TUnmanagedToolBar nextEdit = NewToolBar("Edit");
			TUnmanagedToolBar nextItem = NewToolBar("Item");
			nextManager.AddRange(new TUnmanagedToolBar[] { nextEdit, nextItem });
			nextHost.Show();
			nextManager.RestoreToolbars(stored);

			Assert.True(nextEdit.Visible);
			Assert.False(nextItem.Visible);
			nextHost.Close();
		}

		private static TUnmanagedToolBar NewToolBar(string text)
		{
			TUnmanagedToolBar toolBar = new TUnmanagedToolBar();
			toolBar.Text = text;
			toolBar.Dock = DockStyle.Top;
			toolBar.Buttons.Add(new TManagedToolBarButton());
			return toolBar;
		}

		[Fact]
		public void RegistryAnswersFromProviderAndRefusesUnknownNames()
		{
			TAnswerProvider provider = new TAnswerProvider();
			TPeldevioInfoRegistry.Instance.RegisterItems(provider);

			Assert.Equal(42, (int)TPeldevioInfoRegistry.Instance.GetItem("answer"));
			Assert.ThrowsAny<Exception>(delegate { TPeldevioInfoRegistry.Instance.GetItem("unknown"); });

			TPeldevioInfoRegistry.Instance.UnregisterItems(provider);
			Assert.ThrowsAny<Exception>(delegate { TPeldevioInfoRegistry.Instance.GetReference("answer"); });
		}

		[Fact]
		public void DynamicControlsArePlacedForTheirLayout()
		{
			TLayoutForm multiColumn = new TLayoutForm(TDynamicControlsForm.LayoutType.MultiColumn);
			Control first = multiColumn.AddControl(NewBox());
			Control second = multiColumn.AddControl(NewBox());
			Control third = multiColumn.AddControl(NewBox());
			Assert.Equal(new Point(0, 0), first.Location);
			Assert.Equal(new Point(0, 103), second.Location);
			Assert.Equal(new Point(105, 0), third.Location);

			TLayoutForm singleColumn = new TLayoutForm(TDynamicControlsForm.LayoutType.SingleColumnWithScroll);
			singleColumn.AddControl(NewBox());
			Control lower = singleColumn.AddControl(NewBox());
			Assert.Equal(new Point(0, 103), lower.Location);

			singleColumn.VerticalControlSpacing = 10;
			Assert.Equal(new Point(0, 110), lower.Location);
		}

		private static Control NewBox()
		{
			Button box = new Button();
			box.Size = new Size(100, 100);
			return box;
		}
	}
}
