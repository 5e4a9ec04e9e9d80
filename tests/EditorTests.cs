/*
 * Tests that drive the product editor much as a user would. They open it from the main window's
 * menu handler, reach its private controls and handlers by name through TestUi, and answer the
 * dialogs it opens through WhenShown callbacks. The tests share the TProducts catalogue, the main
 * form's designer and the TestData folder, so names come from Unique to keep products added by one
 * test from clashing with another's or with an earlier run's. Most tests add their product to the
 * catalogue before calling OpenEditor, so that the editor's tree already contains it, and close
 * the editor at the end.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.Editor;
using Peldevio.Ixtavo.GUI;
using Xunit;

namespace Ixtavo.Tests
{
	/// <summary>
	/// The product editor, opened from the main window's Tools menu and driven through its tree,
	/// its editor control and the dialogs its panels open.
	/// </summary>
	public class EditorTests
	{
		/// <summary>
		/// The reflection name in "type,assembly" form, which the copy test expects the editor to
		/// store and the port test writes directly.
		/// </summary>
		private const string SEKTOR_UPLOADER = "Peldevio.Ixtavo.UploadInterfaces.TSektorUploader,Peldevio.Ixtavo";

		public EditorTests()
		{
			string folder = TestData.Folder;
		}

		[Fact]
		public void ToolsProductEditorOpensOnTheProductsAndSourcesTree()
		{
			// Each path starts at a category node; sources have a type level ("CD") between the
			// category and the model, while drivers and RCUs hang straight under their category.
			TEditorMainForm editor = OpenEditor();

			Assert.NotNull(Node(editor, "Driver", "INTERSEKT 8"));
			Assert.NotNull(Node(editor, "Source", "CD", "Sondek CD12"));
			Assert.NotNull(Node(editor, "RCU", "VEKTO"));
			editor.Close();
		}

		[Fact]
		public void NewSourceWithItsImageAndModeIsStoredAndShownInTheDesigner()
		{
			string name = Unique("Ed new");
			string type = Unique("EdType");
			// The picture is copied to the temp folder so that the editor must bring it into the
			// data folder itself; the assertion on product.ImageName then checks the relative path
			// "Images/<name>.bmp".
			string picture = Path.Combine(Path.GetTempPath(), name + ".bmp");
			File.Copy(TestData.Folder + "Images/RCU.bmp", picture);
			TEditorMainForm editor = OpenEditor();
			TreeView tree = (TreeView)TestUi.Field(editor, "m_productsTreeView");
			// The context menu adds a node labelled "New Source Type", and the label-edit handler
			// then renames it to the unique type, as if the user had typed over the label.
			TestUi.Click(editor, "m_treeContextMenuSource_Click");
			TestUi.Call(editor, "m_productsTreeView_AfterLabelEdit", tree, new NodeLabelEditEventArgs(Node(editor, "Source", "New Source Type"), type));

			TestUi.Click(editor, "m_treeContextMenuAdd_Click");
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");
			((ComboBox)TestUi.Field(control, "m_productTypeComboBox")).SelectedItem = TProductDetails.ItemTypes.Source;
			((TextBox)TestUi.Field(control, "m_productNameTextBox")).Text = name;
			object panel = TestUi.Field(control, "m_additionalInfoControl");
			((ComboBox)TestUi.Field(panel, "m_sourceTypeComboBox")).SelectedItem = type;
			((CheckBox)TestUi.Field(panel, "m_mainRoomCheckBox")).Checked = true;
			// Adding a control puts one row in the controls list, so Items[0] is that new row, and
			// its mode box is filled in.
			TestUi.Click(panel, "m_addControlButton_Click");
			object mode = ((TControlListBox)TestUi.Field(panel, "m_controlsListBox")).Items[0];
			((TextBox)TestUi.Field(mode, "m_modeTextBox")).Text = "Repeat";
			// The browse button opens a file dialog that is answered with the temp picture; any
			// message box shown along the way is confirmed with OK.
			Answering(delegate
			{
				TestUi.WhenShown(TestUi.FileDialogType, delegate(Form dialog) { TestUi.ChooseFile(dialog, picture); },
					delegate { TestUi.Click(control, "m_browseButton_Click"); });
			});
			Assert.NotNull(((PictureBox)TestUi.Field(control, "m_productImagePictureBox")).Image);
			TestUi.Click(control, "m_applyButton_Click");

			TProductDetails product = TProducts.Instance.GetProduct(name, TProductDetails.ItemTypes.Source);
			Assert.Equal("Images/" + name + ".bmp", product.ImageName);
			Assert.True(File.Exists(TestData.Folder + product.ImageName));
			Assert.Equal("Repeat", TSourceFactory.Instance.GetSourceDetails(product).ModesList[0]);
			Assert.NotNull(Node(editor, "Source", type, name));
			// The designer shows one button per source type, so the new type must now appear among
			// the tab captions.
			Assert.True(DesignerTabs().Contains(type));
			editor.Close();
		}

		[Fact]
		public void DeletedProductLeavesTheCatalogueTheTreeAndTheDesigner()
		{
			string name = Unique("Ed gone");
			string type = Unique("EdGone");
			TSourceDetails source = TSourceFactory.Instance.GetSourceDetails(TProducts.Instance.GetProduct("Sondek CD12", TProductDetails.ItemTypes.Source)).Clone();
			source.SourceModel = name;
			source.SourceType = type;
			// The product goes straight into the catalogue inside an update bracket, and the
			// designer tab is checked before the editor opens, so the final assertion shows a
			// removal and not a tab that never existed.
			TProducts.Instance.BeginUpdate();
			TProducts.Instance.Add(new TProductDetails(name, TProductDetails.ItemTypes.Source, "Images/RCU.bmp"), source);
			TProducts.Instance.EndUpdate(false);
			Assert.True(DesignerTabs().Contains(type));
			TEditorMainForm editor = OpenEditor();
			((TreeView)TestUi.Field(editor, "m_productsTreeView")).SelectedNode = Node(editor, "Source", type, name);

			// Deleting asks for confirmation through a message box, which Answering confirms with
			// OK.
			Answering(delegate { TestUi.Click(editor, "m_treeContextMenuDelete_Click"); });

			Assert.Null(TProducts.Instance.GetProduct(name, TProductDetails.ItemTypes.Source));
			Assert.False(File.Exists(TestData.Folder + "Sources/" + name + ".xml"));
			// The type was unique to this product, so deleting its only model must remove the
			// whole type node and not just the model.
			Assert.Null(Node(editor, "Source", type));
			Assert.False(DesignerTabs().Contains(type));
			editor.Close();
		}

		[Fact]
		public void CopiedControllerTakesItsUploaderFromTheBuiltAssembly()
		{
			string name = Unique("Ed copy");
			TEditorMainForm editor = OpenEditor();
			((TreeView)TestUi.Field(editor, "m_productsTreeView")).SelectedNode = Node(editor, "Driver", "INTERSEKT 8");
			TestUi.Click(editor, "m_treeContextMenuCopy_Click");
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");
			((TextBox)TestUi.Field(control, "m_productNameTextBox")).Text = name;
			object panel = TestUi.Field(control, "m_additionalInfoControl");
			// The uploader is picked from the assembly built next to the one holding TProducts,
			// and the test later expects a copy of it in the data folder.
			string assembly = Path.Combine(Path.GetDirectoryName(typeof(TProducts).Assembly.Location), "Peldevio.Ixtavo.dll");

			// The handlers nest in the order the dialogs appear: the uploader button first opens a
			// file dialog for the assembly, and then a form that lists its classes, from which the
			// Sektor uploader is chosen.
			TestUi.WhenShown(typeof(TReflectionNameForm), delegate(Form form)
			{
				Assert.True(((ListBox)TestUi.Field(form, "m_classListBox")).Items.Contains("Peldevio.Ixtavo.UploadInterfaces.TSektorUploader"));
				((ListBox)TestUi.Field(form, "m_classListBox")).SelectedItem = "Peldevio.Ixtavo.UploadInterfaces.TSektorUploader";
				form.DialogResult = DialogResult.OK;
			}, delegate
			{
				Answering(delegate
				{
					TestUi.WhenShown(TestUi.FileDialogType, delegate(Form dialog) { TestUi.ChooseFile(dialog, assembly); },
						delegate { TestUi.Click(panel, "m_uploaderButton_Click"); });
				});
			});
			TestUi.Click(control, "m_applyButton_Click");

			Assert.Equal(SEKTOR_UPLOADER, Controller(name).ControllerUploaderReflectionName);
			// The copy must not write its uploader name back into the product it was copied from.
			Assert.NotEqual(SEKTOR_UPLOADER, Controller("INTERSEKT 8").ControllerUploaderReflectionName);
			Assert.True(File.Exists(TestData.Folder + "Peldevio.Ixtavo.dll"));
			editor.Close();
		}

		[Fact]
		public void NewControllerStartsWithThePortOfItsOneSourceBoxSocket()
		{
			TEditorMainForm editor = OpenEditor();
			TestUi.Click(editor, "m_treeContextMenuAdd_Click");
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");

			((ComboBox)TestUi.Field(control, "m_productTypeComboBox")).SelectedItem = TProductDetails.ItemTypes.Driver;

			// Choosing the Driver type on a new product must create the port list with exactly one
			// row.
			Assert.Equal(1, ((TControlListBox)TestUi.Field(TestUi.Field(control, "m_additionalInfoControl"), "m_controllerPortListControl")).Items.Count);
			editor.Close();
		}

		[Fact]
		public void ControllerPortSourceAndUploadSettingsAreStored()
		{
			string name = Unique("Ed ports");
			TControllerDetails details = Controller("INTERSEKT 8").Clone();
			details.ProductName = name;
			details.ControllerUploaderReflectionName = SEKTOR_UPLOADER;
			// This product is added without an update bracket, unlike the deletion test.
			TProducts.Instance.Add(new TProductDetails(name, TProductDetails.ItemTypes.Driver, "Images/RCU.bmp"), details);
			TEditorMainForm editor = OpenEditor();
			((TreeView)TestUi.Field(editor, "m_productsTreeView")).SelectedNode = Node(editor, "Driver", name);
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");
			object panel = TestUi.Field(control, "m_additionalInfoControl");
			object port = ((TControlListBox)TestUi.Field(panel, "m_controllerPortListControl")).Items[0];
			((TextBox)TestUi.Field(port, "m_nameTextBox")).Text = "Tuner in";

			// In the port's source dialog, the source is marked as attached and the KREMLIN Tuner
			// model is selected from the nodes under each type; the source is then named and
			// flagged as most used before OK is pressed.
			TestUi.WhenShown(typeof(TControllerPortSourceForm), delegate(Form form)
			{
				((CheckBox)TestUi.Field(form, "m_sourceAttachedCheckBox")).Checked = true;
				TreeView sources = (TreeView)TestUi.Field(form, "m_sourceTreeView");
				foreach (TreeNode typeNode in sources.Nodes)
					foreach (TreeNode model in typeNode.Nodes)
						if (model.Text == "KREMLIN Tuner")
							sources.SelectedNode = model;
				((TextBox)TestUi.Field(form, "m_sourceNameTextBox")).Text = "Tuner";
				((RadioButton)TestUi.Field(form, "m_mostUsedRadioBtn")).Checked = true;
				((Button)TestUi.Field(form, "m_OkBtn")).PerformClick();
			}, delegate { TestUi.Click(port, "m_sourceButton_Click"); });
			TestUi.WhenShown(typeof(TUploadControllerDataForm), delegate(Form form)
			{
				// FillUploadData sets the driver data to 12 and the next line replaces it with 13,
				// so the stored value must be the single byte 0x13 and not both bytes.
				FillUploadData(TestUi.Field(form, "m_uploadDataControl"));
				// a valid entry typed over another valid one
				((THexEdit)TestUi.Field(TestUi.Field(form, "m_uploadDataControl"), "m_driverDataHexEdit")).Hex = "13";
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate { TestUi.Click(panel, "m_mainUploadSettingsButton_Click"); });
			TestUi.Click(control, "m_applyButton_Click");

			TControllerPort stored = Controller(name).ControllerPorts[0];
			Assert.Equal("Tuner in", stored.PortName);
			Assert.Equal("KREMLIN Tuner", stored.Source.SourceDetails.SourceModel);
			// A source attached through the port dialog is expected to be stored as embedded in
			// the controller.
			Assert.True(stored.Source.SourceDetails.IsEmbedded);
			Assert.Equal("driver_addr", Controller(name).UploadMainDriverAddr);
			Assert.Equal(new byte[] { 0x13 }, Controller(name).UploadMainDriverData);
			editor.Close();
		}

		[Fact]
		public void ControllerSourceBoxCountIsStoredWithItsPortsAndMaximum()
		{
			string name = Unique("Ed boxes");
			TControllerDetails details = Controller("INTERSEKT 8").Clone();
			details.ProductName = name;
			// The maximum is set to 4 before the editor opens, so the counter can then be lowered
			// to 1 without dropping below any limit.
			details.MaxSourceBoxes = 4;
			TProducts.Instance.Add(new TProductDetails(name, TProductDetails.ItemTypes.Driver, "Images/RCU.bmp"), details);
			TEditorMainForm editor = OpenEditor();
			((TreeView)TestUi.Field(editor, "m_productsTreeView")).SelectedNode = Node(editor, "Driver", name);
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");
			((NumericUpDown)TestUi.Field(TestUi.Field(control, "m_additionalInfoControl"), "m_portsNumericUpDown")).Value = 1;
			TestUi.Click(control, "m_applyButton_Click");

			Assert.Equal(1, Controller(name).SourceBoxes);
			// Lowering the box count to 1 still leaves four ports, one for each box the maximum
			// allows.
			Assert.Equal(4, Controller(name).ControllerPorts.Count);
			Assert.Equal(4, Controller(name).MaxSourceBoxes);
			editor.Close();
		}

		[Fact]
		public void SourceUploadSettingsOfferTheCompilerTablesAndAreStored()
		{
			string name = Unique("Ed upload");
			TSourceDetails source = TSourceFactory.Instance.GetSourceDetails(TProducts.Instance.GetProduct("Sondek CD12", TProductDetails.ItemTypes.Source)).Clone();
			source.SourceModel = name;
			TProducts.Instance.Add(new TProductDetails(name, TProductDetails.ItemTypes.Source, "Images/RCU.bmp"), source);
			TEditorMainForm editor = OpenEditor();
			((TreeView)TestUi.Field(editor, "m_productsTreeView")).SelectedNode = Node(editor, "Source", "CD", name);
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");
			object panel = TestUi.Field(control, "m_additionalInfoControl");

			TestUi.WhenShown(typeof(TUploadSourceDataForm), delegate(Form form)
			{
				object data = TestUi.Field(form, "m_uploadDataControl");
				ComboBox lookup = (ComboBox)TestUi.Field(form, "m_driverDListLookupComboBox");
				// The lookup list offers exactly one table, driver_set, and the address list of
				// the data control must not offer it.
				Assert.Equal(1, lookup.Items.Count);
				Assert.False(((ComboBox)TestUi.Field(data, "m_driverAddrComboBox")).Items.Contains("driver_set"));
				FillUploadData(data);
				((CheckBox)TestUi.Field(form, "m_useLookupCheckBox")).Checked = true;
				lookup.SelectedItem = "driver_set";
				((THexEdit)TestUi.Field(form, "m_typeHexEdit")).Hex = "05";
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate { TestUi.Click(panel, "m_mainUploadSettingsButton_Click"); });
			TestUi.Click(control, "m_applyButton_Click");

			TSourceDetails stored = TSourceFactory.Instance.GetSourceDetails(TProducts.Instance.GetProduct(name, TProductDetails.ItemTypes.Source));
			Assert.Equal("driver_set", stored.UploadMainDriverDListLookup);
			Assert.Equal(5, stored.UploadMainType);
			Assert.Equal("driver_ram", stored.UploadMainDriverRam);
			editor.Close();
		}

		[Fact]
		public void RcuAdvancedPropertyScrolledToInTheListIsStored()
		{
			string name = Unique("Ed rcu");
			TProductDetails standard = TProducts.Instance.GetProduct("RCU", TProductDetails.ItemTypes.RCU);
			TRcuDetails details = TRcuFactory.Instance.CreateRcuDetails(standard).Clone();
			details.ProductName = name;
			TProducts.Instance.Add(new TProductDetails(name, TProductDetails.ItemTypes.RCU, standard.ImageName), details);
			TEditorMainForm editor = OpenEditor();
			((TreeView)TestUi.Field(editor, "m_productsTreeView")).SelectedNode = Node(editor, "RCU", name);
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");

			TestUi.WhenShown(typeof(TEditAdvancedPropertiesListForm), delegate(Form form)
			{
				TControlListBox list = (TControlListBox)TestUi.Field(form, "m_propertyListBox");
				list.Refresh();
				// A wheel delta of -120 is one notch down, which scrolls the property list so that
				// its last row comes into view.
				TestUi.Call(list, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
				list.Update();
				// The row under a point half an item above the list's bottom edge is the last
				// visible row, which the test expects to be the NewHandset property.
				Control lastRow = list.GetChildAtPoint(new System.Drawing.Point(1, list.ClientSize.Height - list.ItemHeight / 2));
				((TextBox)TestUi.Field(lastRow, "m_propertyTextBox")).Text = "True";
				((Button)TestUi.Field(form, "m_okButton")).PerformClick();
			}, delegate { TestUi.Click(TestUi.Field(control, "m_additionalInfoControl"), "m_editButton_Click"); });
			TestUi.Click(control, "m_applyButton_Click");

			// The stored RCU is read back and its advanced properties are searched for NewHandset;
			// the value stays null if the key is missing.
			string newHandset = null;
			foreach (TKeyValuePair pair in TRcuFactory.Instance.CreateRcuDetails(TProducts.Instance.GetProduct(name, TProductDetails.ItemTypes.RCU)).AdvancedPropertiesList)
				if (pair.Key == "NewHandset")
					newHandset = pair.Value;
			Assert.Equal("True", newHandset);
			editor.Close();
		}

		[Fact]
		public void NameOfAnotherProductOfTheSameTypeCannotBeApplied()
		{
			TEditorMainForm editor = OpenEditor();
			((TreeView)TestUi.Field(editor, "m_productsTreeView")).SelectedNode = Node(editor, "RCU", "RCU");
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");
			TextBox nameBox = (TextBox)TestUi.Field(control, "m_productNameTextBox");
			Button apply = (Button)TestUi.Field(control, "m_applyButton");

			// VEKTO already names another RCU product, so the apply button must turn off, and a
			// fresh unique name must turn it back on.
			nameBox.Text = "VEKTO";
			Assert.False(apply.Enabled);
			nameBox.Text = Unique("Ed name");
			Assert.True(apply.Enabled);
			editor.Close();
		}

		[Fact]
		public void SourceBarredFromSecondaryRoomsLeavesThePortsOfLocalControllers()
		{
			string name = Unique("Ed barred");
			string controllerName = Unique("Ed receiver");
			TSourceDetails source = TSourceFactory.Instance.GetSourceDetails(TProducts.Instance.GetProduct("Sondek CD12", TProductDetails.ItemTypes.Source)).Clone();
			source.SourceModel = name;
			TProductDetails sourceProduct = new TProductDetails(name, TProductDetails.ItemTypes.Source, "Images/RCU.bmp");
			TProducts.Instance.Add(sourceProduct, source);
			TControllerDetails receiver = Controller("LINE RECEIVER").Clone();
			receiver.ProductName = controllerName;
			// The receiver's first port holds a source created from a clone of the new source,
			// which ties that port to the product edited below.
			receiver.ControllerPorts[0].Source = TSourceFactory.Instance.CreateSource(source.Clone(), sourceProduct);
			TProducts.Instance.Add(new TProductDetails(controllerName, TProductDetails.ItemTypes.Receiver, "Images/RCU.bmp"), receiver);
			TEditorMainForm editor = OpenEditor();
			((TreeView)TestUi.Field(editor, "m_productsTreeView")).SelectedNode = Node(editor, "Source", "CD", name);
			TEditorControl control = (TEditorControl)TestUi.Field(editor, "m_editorControl");

			((CheckBox)TestUi.Field(TestUi.Field(control, "m_additionalInfoControl"), "m_localRoomCheckBox")).Checked = false;
			TestUi.Click(control, "m_applyButton_Click");

			// Clearing the local-room flag on the source and applying must empty the receiver port
			// that held it.
			Assert.Null(Controller(controllerName).ControllerPorts[0].Source);
			editor.Close();
		}

		private static TEditorMainForm OpenEditor()
		{
			// The open forms are copied into a list first, because closing a form changes
			// Application.OpenForms while it is being walked; closing any earlier editor also
			// makes sure the editor found afterwards is the new one.
			foreach (Form form in new ArrayList(Application.OpenForms))
				if (form is TEditorMainForm)
					form.Close();
			TestUi.Click(TMainForm.Instance, "mnuProductEditor_Click");
			TEditorMainForm editor = null;
			// The last editor in the open forms list is returned, or null when the menu handler
			// opened none.
			foreach (Form form in Application.OpenForms)
				if (form is TEditorMainForm)
					editor = (TEditorMainForm)form;
			return editor;
		}

		/// <summary>
		/// Follows the path one level at a time, keeping the last node at each level whose text
		/// matches; for ("Source", "CD", "Sondek CD12") it goes from the category node to the type
		/// node to the model node, and it returns null as soon as a level has no match.
		/// </summary>
		private static TreeNode Node(TEditorMainForm editor, params string[] path)
		{
			TreeNodeCollection nodes = ((TreeView)TestUi.Field(editor, "m_productsTreeView")).Nodes;
			TreeNode found = null;
			foreach (string text in path)
			{
				found = null;
				foreach (TreeNode node in nodes)
					if (node.Text == text)
						found = node;
				if (found == null)
					return null;
				nodes = found.Nodes;
			}
			return found;
		}

		private static TControllerDetails Controller(string name)
		{
			// Only the first product with that name is used, and null is returned when no product
			// has it.
			foreach (TProductDetails product in TProducts.Instance.GetProductsNamed(name))
				return TControllerFactory.Instance.CreateControllerDetails(product);
			return null;
		}

		/// <summary>Runs the command, answering OK to each message box it shows.</summary>
		private static void Answering(TestUi.Command command)
		{
			TestUi.WhenShown(TestUi.MessageBoxType, delegate(Form box) { box.DialogResult = DialogResult.OK; }, command);
		}

		/// <summary>Fills an upload data control with one byte each and the map file's tables.</summary>
		private static void FillUploadData(object data)
		{
			((THexEdit)TestUi.Field(data, "m_driverDataHexEdit")).Hex = "12";
			((THexEdit)TestUi.Field(data, "m_productInfoHexEdit")).Hex = "34";
			((THexEdit)TestUi.Field(data, "m_driverDListHexEdit")).Hex = "56";
			((ComboBox)TestUi.Field(data, "m_driverAddrComboBox")).SelectedItem = "driver_addr";
			((ComboBox)TestUi.Field(data, "m_driverRamComboBox")).SelectedItem = "driver_ram";
		}

		/// <summary>
		/// Returns the captions of the buttons in the main form's items area, one for each designer
		/// tab.
		/// </summary>
		private static ArrayList DesignerTabs()
		{
			ArrayList tabs = new ArrayList();
			foreach (Control control in TMainForm.Instance.ItemsArea.Controls)
				if (control is Button)
					tabs.Add(control.Text);
			return tabs;
		}

		private static string Unique(string prefix)
		{
			// The first six hex digits of a new GUID make the name unique, for example "Ed new
			// 3f9a1c".
			return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
		}
	}
}
