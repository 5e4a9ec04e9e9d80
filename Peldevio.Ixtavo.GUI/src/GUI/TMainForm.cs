/*
 * The program's main window, built once as a singleton MDI frame. Building it loads the settings
 * file from the data store, registers the window as an information provider, and creates the
 * menus, the docked side panels and the toolbars. Each installation opens in its own maximized
 * draw-area child window. Whenever a child becomes active, whether through MdiChildActivate, a
 * layout of the MDI client or another child closing, Activate records it in m_ActiveDrawAreaForm
 * and points the group list, items area and magnifier at it. Menu items and toolbar buttons share
 * the same handlers, which act on ActiveInstallation and ActiveDrawArea. Settings are written back
 * on close unless a child cancelled it, and after the Options or Toolbars dialog is confirmed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.FormsAndControls.Magnifier;
using Peldevio.ApplicationBlocks.InformationExchange;
using Peldevio.ApplicationBlocks.OptionsForm;
using Peldevio.ApplicationBlocks.Toolbars;
using Peldevio.Ixtavo.Editor;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// The main window: one draw area per open installation, the items area and the docked panels,
	/// the menus and toolbars. It provides the "commport" and "imagecache" information items.
	/// </summary>
	public class TMainForm : TPersistentFrame, IPeldevioInfoProvider
	{
		#region Settings kept between runs
		/// <summary>
		/// What the main window keeps in its settings file.
		/// </summary>
		public class TMainFormSettings
		{
			public TGeneralOptions Options = new TGeneralOptions();
			public TEnabledToolBars EnabledToolBars = new TEnabledToolBars();
			/// <summary>
			/// The stored toolbar layout. It is null in fresh settings, filled by SaveSettings from
			/// the toolbar manager, and handed back to the manager by CreateToolBars at start-up.
			/// </summary>
			public TEnabledToolBarList ToolBars;
		}
		#endregion

		/// <summary>
		/// This name is joined to TDataStore.Instance.FullPath by plain string concatenation in
		/// SettingsPath.
		/// </summary>
		private const string SETTINGS_FILE = "Ixtavo.xml";
		/// <summary>
		/// The open and save dialogs for installations both use this filter.
		/// </summary>
		private const string FILE_FILTER = "Ixtavo installations (*.xml)|*.xml|All files (*.*)|*.*";

		/// <summary>
		/// Created on first use of Instance. Main reaches it only after the splash screen's dialog
		/// has closed.
		/// </summary>
		private static TMainForm m_Instance = null;
		/// <summary>
		/// Loaded first in the constructor, because CreateToolBars, CommPort and the document
		/// commands all read from it.
		/// </summary>
		private TMainFormSettings m_Settings;
		// strong references: both singletons reload from disk once collected
		private TProducts m_Products;
		private TSourceFactory m_SourceFactory;
		/// <summary>
		/// The child that the panels and commands treat as current. Only Activate sets it, and it
		/// is null when no installation is open. It can lag behind ActiveMdiChild until
		/// MdiClient_Layout or DrawAreaForm_Closed brings it up to date.
		/// </summary>
		private TDrawAreaForm m_ActiveDrawAreaForm;

		private TItemsArea m_ItemsArea;
		private TDockPanel m_DockPanel;
		private TMagnifierView m_Magnifier;
		private TGroupListForm m_GroupList;
		private TPresetLibraryForm m_PresetLibrary;
		private TToolBarManager m_ToolBarManager;
		private TUnmanagedToolBar m_InstallationToolBar;
		private TUnmanagedToolBar m_EditToolBar;
		private TUnmanagedToolBar m_ItemToolBar;
		/// <summary>
		/// Kept so that AddRecentFile can update the list and mnuFile_Popup can find its position
		/// in a mirrored File menu.
		/// </summary>
		private TMruMenuItem m_RecentFiles;


		#region Start
		/// <summary>
		/// Windows Forms dialogs and the message loop run on a single-threaded apartment thread.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			// The splash screen is modal, so the main window, and everything its constructor
			// loads, is built only after the splash screen closes.
			new TIxtavoSplashScreen().ShowDialog();
			Application.Run(TMainForm.Instance);
		}

		/// <summary>
		/// The main window, built on first use; building it loads everything the program needs.
		/// </summary>
		public static TMainForm Instance
		{
			get
			{
				// There is no locking, so the first call must come from the UI thread, which is
				// how Main makes it.
				if (m_Instance == null)
				{
					m_Instance = new TMainForm();
				}
				return m_Instance;
			}
		}

		private TMainForm()
		{
			// The default installer details must exist before anything reads them.
			new TInstallerDetails();
			// Settings come before registration and toolbar creation, because the commport item
			// and CreateToolBars read them.
			m_Settings = LoadSettings();
			TPeldevioInfoRegistry.Instance.RegisterItems(this);
			// The products must be held before CreatePanels, which hands them to the items area as
			// its document.
			m_Products = TProducts.Instance;
			m_SourceFactory = TSourceFactory.Instance;

			Name = "TMainForm";
			Text = "Ixtavo";
			ClientSize = new Size(1000, 700);
			Menu = CreateMainMenu();
			CreatePanels();
			CreateToolBars();
			MdiChildActivate += new EventHandler(TMainForm_MdiChildActivate);
			// The constructor hooks Layout on whichever MdiClient is already among the controls.
			// MdiClient_Layout uses it to catch activations that raise no MdiChildActivate.
			foreach (Control control in Controls)
			{
				if (control is MdiClient)
					control.Layout += new LayoutEventHandler(MdiClient_Layout);
			}
			Closing += new System.ComponentModel.CancelEventHandler(TMainForm_Closing);
		}
		#endregion

		#region Members the other windows call
		/// <summary>
		/// The program's options; their type is TGeneralOptions.
		/// </summary>
		public TOptions MainOptions
		{
			// Returns the Options object held in the settings, so SaveSettings writes whatever is
			// stored there.
			get { return m_Settings.Options; }
		}

		/// <summary>
		/// Edits a non-Peldevio source through the product wizard.
		/// </summary>
		public void EditThirdPartySource(TSourceDetails details)
		{
			// Modal and owned by the main window. The wizard type decides how the details are
			// edited.
			TCreateThirdPartySource form = new TCreateThirdPartySource(typeof(Peldevio.Ixtavo.Extensions.TThirdPartyProductWizard), details);
			form.ShowDialog(this);
		}

		/// <summary>
		/// The installation of the active draw area, or null.
		/// </summary>
		public TInstallationDefinition ActiveInstallation
		{
			get
			{
				if (m_ActiveDrawAreaForm == null)
					return null;
				// The draw-area form holds its document as a general document, so the cast assumes
				// that only installations are given to it, as OpenDrawArea and
				// ImportRoomDefinition do.
				return (TInstallationDefinition)m_ActiveDrawAreaForm.m_Document;
			}
		}

		/// <summary>
		/// The draw area of the active installation, or null.
		/// </summary>
		public TDrawArea ActiveDrawArea
		{
			get { return m_ActiveDrawAreaForm == null ? null : m_ActiveDrawAreaForm.DrawAreaControl; }
		}

		public TItemsArea ItemsArea
		{
			get { return m_ItemsArea; }
		}
		#endregion

		#region Information items
		/// <summary>
		/// Read from the upload options on each request, so a port changed in the Options dialog is
		/// seen at once.
		/// </summary>
		[PeldevioInfoItem("commport", false)]
		public int CommPort
		{
			get { return m_Settings.Options.UploadOptions.ComPort; }
		}

		[PeldevioInfoItem("imagecache", true)]
		public TImageCache ImageCache
		{
			get { return TImageCache.Instance; }
		}

		/// <summary>
		/// Both lookups return the same property value here.
		/// </summary>
		public object GetInfoItem(string itemName)
		{
			return GetInfoReference(itemName);
		}

		/// <summary>
		/// Each call scans the public instance properties by reflection and returns the value of
		/// the first one whose attribute name matches exactly; an unknown name gives null. For
		/// example, "commport" finds CommPort and returns the boxed ComPort number, and "CommPort"
		/// finds nothing because the comparison is case-sensitive.
		/// </summary>
		public object GetInfoReference(string itemName)
		{
			foreach (PropertyInfo propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				foreach (PeldevioInfoItemAttribute attribute in propertyInfo.GetCustomAttributes(typeof(PeldevioInfoItemAttribute), false))
				{
					if (attribute.ItemName == itemName)
						return propertyInfo.GetValue(this, null);
				}
			}
			return null;
		}
		#endregion

		#region Settings
		private static string SettingsPath
		{
			get { return TDataStore.Instance.FullPath + SETTINGS_FILE; }
		}

		/// <summary>
		/// A missing file gives default settings. A file that cannot be read or deserialized is
		/// reported through the exception manager and also gives defaults, so start-up goes on and
		/// the next save overwrites the file.
		/// </summary>
		private static TMainFormSettings LoadSettings()
		{
			if (File.Exists(SettingsPath))
			{
				try
				{
					using (Stream stream = File.OpenRead(SettingsPath))
					{
						return (TMainFormSettings)new XmlSerializer(typeof(TMainFormSettings)).Deserialize(stream);
					}
				}
				catch (Exception e)
				{
					Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(e);
				}
			}
			return new TMainFormSettings();
		}

		/// <summary>
		/// Writes the options and the toolbar layout to the settings file.
		/// </summary>
		public void SaveSettings()
		{
			// The toolbar layout is captured first so that the serialized settings carry the
			// current layout. FileMode.Create replaces an existing file. Nothing here catches
			// write errors, so they reach the caller.
			m_Settings.ToolBars = m_ToolBarManager.StoreToolbars();
			using (Stream stream = new FileStream(SettingsPath, FileMode.Create, FileAccess.Write))
			{
				new XmlSerializer(typeof(TMainFormSettings)).Serialize(stream, m_Settings);
			}
		}
		#endregion

		#region Window
		private MainMenu CreateMainMenu()
		{
			MainMenu menu = new MainMenu();

			MenuItem file = menu.MenuItems.Add("&File");
			// Needed for the maximized-child menu copy that mnuFile_Popup keeps up to date.
			file.Popup += new EventHandler(mnuFile_Popup);
			file.MenuItems.Add(new MenuItem("&New", new EventHandler(mnuNew_Click), Shortcut.CtrlN));
			file.MenuItems.Add(new MenuItem("&Open...", new EventHandler(mnuOpen_Click), Shortcut.CtrlO));
			file.MenuItems.Add("&Import room definition...", new EventHandler(mnuImport_Click));
			file.MenuItems.Add(new MenuItem("&Save", new EventHandler(mnuSave_Click), Shortcut.CtrlS));
			file.MenuItems.Add("Save &As...", new EventHandler(mnuSaveAs_Click));
			file.MenuItems.Add("&Close", new EventHandler(mnuClose_Click));
			file.MenuItems.Add("-");
			// Clicking an entry in this submenu calls OpenRecentFile with the stored path.
			m_RecentFiles = new TMruMenuItem("&Recent files", new TMruMenuItem.ClickHandler(OpenRecentFile), 4, @"Software\Peldevio\Ixtavo2\MRU", true);
			file.MenuItems.Add(m_RecentFiles);
			file.MenuItems.Add("-");
			file.MenuItems.Add("E&xit", new EventHandler(mnuExit_Click));

			MenuItem edit = menu.MenuItems.Add("&Edit");
			edit.MenuItems.Add("Cu&t", new EventHandler(mnuCut_Click));
			edit.MenuItems.Add("&Copy", new EventHandler(mnuCopy_Click));
			edit.MenuItems.Add("&Paste", new EventHandler(mnuPaste_Click));
			edit.MenuItems.Add("&Delete", new EventHandler(mnuDelete_Click));

			MenuItem installation = menu.MenuItems.Add("&Installation");
			installation.MenuItems.Add("&Add room...", new EventHandler(mnuAddRoom_Click));
			installation.MenuItems.Add("&Group control...", new EventHandler(mnuGroupControl_Click));
			installation.MenuItems.Add("&Upload...", new EventHandler(mnuUpload_Click));
			installation.MenuItems.Add("-");
			installation.MenuItems.Add("&Properties...", new EventHandler(mnuProperties_Click));

			MenuItem view = menu.MenuItems.Add("&View");
			view.MenuItems.Add("&Toolbars...", new EventHandler(mnuToolBars_Click));
			view.MenuItems.Add("&Customise toolbars...", new EventHandler(mnuCustomiseToolBars_Click));
			view.MenuItems.Add("&Zoom...", new EventHandler(mnuZoom_Click));

			MenuItem tools = menu.MenuItems.Add("&Tools");
			tools.MenuItems.Add("&New non-Peldevio source...", new EventHandler(mnuNewThirdPartySource_Click));
			tools.MenuItems.Add("&Product editor...", new EventHandler(mnuProductEditor_Click));
			tools.MenuItems.Add("&Options...", new EventHandler(mnuOptions_Click));

			MenuItem help = menu.MenuItems.Add("&Help");
			help.MenuItems.Add("&About...", new EventHandler(mnuAbout_Click));
			return menu;
		}

		private void CreatePanels()
		{
			// A left panel with its splitter holds the items area. The right dock panel with its
			// own splitter holds the magnifier, group list and preset library.
			Panel itemsPanel = new Panel();
			itemsPanel.Dock = DockStyle.Left;
			itemsPanel.Width = 260;
			Controls.Add(itemsPanel);
			Splitter itemsSplitter = new Splitter();
			itemsSplitter.Dock = DockStyle.Left;
			Controls.Add(itemsSplitter);

			m_ItemsArea = new TItemsArea();
			m_ItemsArea.Dock = DockStyle.Fill;
			// the items area builds its tabs only once it has a parent
			itemsPanel.Controls.Add(m_ItemsArea);
			// Set only after the items area has been added to its parent, as the comment above
			// requires.
			m_ItemsArea.Document = m_Products;

			m_DockPanel = new TDockPanel();
			m_DockPanel.Dock = DockStyle.Right;
			m_DockPanel.Width = 260;
			Controls.Add(m_DockPanel);
			Splitter dockSplitter = new Splitter();
			dockSplitter.Dock = DockStyle.Right;
			Controls.Add(dockSplitter);

			m_Magnifier = new TMagnifierView("Magnifier");
			m_Magnifier.Name = "Magnifier";
			m_GroupList = new TGroupListForm();
			m_GroupList.Name = "Groups";
			m_PresetLibrary = new TPresetLibraryForm(TPresetLibrary.Instance);
			m_PresetLibrary.Name = "Presets";
			// The names given above are set before each panel is added to the dock panel.
			m_DockPanel.Add(m_Magnifier);
			m_DockPanel.Add(m_GroupList);
			m_DockPanel.Add(m_PresetLibrary);
		}

		private void CreateToolBars()
		{
			m_ToolBarManager = new TToolBarManager(this);
			// Each button text listed here must match a case in ToolBar_ButtonClick, or clicking
			// the button does nothing.
			m_InstallationToolBar = CreateToolBar("Installation", new string[] {"New", "Open", "Save", "Upload"});
			m_EditToolBar = CreateToolBar("Edit", new string[] {"Cut", "Copy", "Paste", "Delete"});
			m_ItemToolBar = CreateToolBar("Item", new string[] {"Add room", "Properties", "Zoom"});
			m_ToolBarManager.AddRange(new TUnmanagedToolBar[] {m_InstallationToolBar, m_EditToolBar, m_ItemToolBar});
			// The saved visibility flags are applied before the manager restores the stored
			// layout.
			ApplyEnabledToolBars();
			m_ToolBarManager.RestoreToolbars(m_Settings.ToolBars);
		}

		private TUnmanagedToolBar CreateToolBar(string text, string[] buttons)
		{
			TUnmanagedToolBar toolBar = new TUnmanagedToolBar();
			toolBar.Text = text;
			toolBar.Dock = DockStyle.Top;
			toolBar.Visible = true;
			toolBar.TextAlign = ToolBarTextAlign.Right;
			toolBar.Appearance = ToolBarAppearance.Flat;
			// The buttons carry only text, because ToolBar_ButtonClick dispatches on that text.
			foreach (string buttonText in buttons)
			{
				TManagedToolBarButton button = new TManagedToolBarButton();
				button.Text = buttonText;
				toolBar.Buttons.Add(button);
			}
			toolBar.ButtonClick += new ToolBarButtonClickEventHandler(ToolBar_ButtonClick);
			return toolBar;
		}

		private void ApplyEnabledToolBars()
		{
			m_InstallationToolBar.Visible = m_Settings.EnabledToolBars.m_InstallationToolBar;
			m_EditToolBar.Visible = m_Settings.EnabledToolBars.m_EditToolBar;
			m_ItemToolBar.Visible = m_Settings.EnabledToolBars.m_ItemToolBar;
		}

		private void ToolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Any text without a case here is ignored. The click arguments are passed on as plain
			// EventArgs to the menu handlers, which do not read them.
			switch (e.Button.Text)
			{
				case "New": mnuNew_Click(sender, e); break;
				case "Open": mnuOpen_Click(sender, e); break;
				case "Save": mnuSave_Click(sender, e); break;
				case "Upload": mnuUpload_Click(sender, e); break;
				case "Cut": mnuCut_Click(sender, e); break;
				case "Copy": mnuCopy_Click(sender, e); break;
				case "Paste": mnuPaste_Click(sender, e); break;
				case "Delete": mnuDelete_Click(sender, e); break;
				case "Add room": mnuAddRoom_Click(sender, e); break;
				case "Properties": mnuProperties_Click(sender, e); break;
				case "Zoom": mnuZoom_Click(sender, e); break;
			}
		}

		/// <summary>
		/// While an installation is maximized, Mono shows a copy of the menu made when it was first
		/// maximized; the copy's recent files are brought up to date as its File menu opens.
		/// </summary>
		private void mnuFile_Popup(object sender, EventArgs e)
		{
			// Looks in the opened menu at the same index as the original recent-files item. If
			// that item is the original, nothing is done. Otherwise the item belongs to a copied
			// menu, and its entries are replaced with clones of the current list. This relies on
			// the copy keeping the File menu's item order.
			MenuItem recentFiles = ((MenuItem)sender).MenuItems[m_RecentFiles.Index];
			if (recentFiles != m_RecentFiles)
			{
				recentFiles.MenuItems.Clear();
				foreach (MenuItem item in m_RecentFiles.MenuItems)
					recentFiles.MenuItems.Add(item.CloneMenu());
			}
		}

		private void TMainForm_MdiChildActivate(object sender, EventArgs e)
		{
			// Any other kind of child, or no child, leaves the recorded draw area as it was.
			if (ActiveMdiChild is TDrawAreaForm)
				Activate((TDrawAreaForm)ActiveMdiChild);
		}

		/// <summary>
		/// Mono brings an installation to the front by a click with its Activated alone, and after a dialog
		/// with no event at all; either way the new order lays out the MDI client again.
		/// </summary>
		private void MdiClient_Layout(object sender, LayoutEventArgs e)
		{
			// The layout is handled only on a mismatch, so ordinary layouts cost a single
			// comparison.
			if (ActiveMdiChild != m_ActiveDrawAreaForm)
				TMainForm_MdiChildActivate(sender, e);
		}

		private void Activate(TDrawAreaForm form)
		{
			// With a null form, ActiveInstallation is null as well: the group list is cleared and
			// the magnifier detached, while the items area keeps its last mode. Switching between
			// installations leaves the magnifier's view as it was.
			m_ActiveDrawAreaForm = form;
			TInstallationDefinition installation = ActiveInstallation;
			m_GroupList.Installation = installation;
			if (installation != null)
			{
				m_ItemsArea.Mode = installation.Ixtavo1Mode;
			}
			else
			{
				m_Magnifier.Detach();
			}
		}

		private void TMainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// each installation has been asked in its own Closing, which a Cancel leaves set here
			if (!e.Cancel)
				SaveSettings();
		}
		#endregion

		#region Documents
		/// <summary>
		/// Starts a new, empty installation in its own draw area.
		/// </summary>
		public TInstallationDefinition NewInstallation()
		{
			// The new installation gets blank customer details, the default installer details, and
			// the upload options held in settings. OpenDrawArea then activates its window, which
			// ImportRoomDefinition relies on.
			TInstallationDefinition installation = (TInstallationDefinition)TDocumentBaseXmlManager.NewDocument(typeof(TInstallationDefinition));
			installation.m_CustomerDetails = new TCustomerDetails();
			installation.m_InstallerDetails = TInstallerDetails.m_DefaultInstallerDetails;
			installation.UploadOptions = m_Settings.Options.UploadOptions;
			OpenDrawArea(installation);
			return installation;
		}

		/// <summary>
		/// Opens a saved installation in its own draw area.
		/// </summary>
		public TInstallationDefinition OpenInstallation(string path)
		{
			// A load failure throws before anything is opened or added to the recent list.
			// OpenRecentFile catches it for both the menu and the Open dialog.
			TInstallationDefinition installation = (TInstallationDefinition)TDocumentBaseXmlManager.Load(Path.GetFullPath(path), typeof(TInstallationDefinition));
			if (installation.CheckAndRepair())
			{
				// A repaired file counts as changed, so the user is asked to save it on close.
				installation.State |= TDocumentState.Modified;
			}
			installation.UploadOptions = m_Settings.Options.UploadOptions;
			AddRecentFile(installation.FullPath);
			OpenDrawArea(installation);
			return installation;
		}

		/// <summary>
		/// Saves the installation to the path.
		/// </summary>
		public void SaveInstallation(TInstallationDefinition installation, string path)
		{
			// If the save throws, the recent list is left untouched. The list gets the
			// installation's FullPath rather than the argument.
			TDocumentBaseXmlManager.Save(installation, Path.GetFullPath(path));
			AddRecentFile(installation.FullPath);
		}

		/// <summary>
		/// Builds a new installation from a room definition file: its customer block, then each
		/// room with its sources and RCUs. Returns null when the file is not a room definition.
		/// </summary>
		public TInstallationDefinition ImportRoomDefinition(string path)
		{
			// The parser is a shared singleton, so it must be reset before each import. A file it
			// rejects returns null before any installation or window is created.
			TRoomDefFileParser parser = TRoomDefFileParser.Instance;
			if (!parser.ValidFile(path))
			{
				return null;
			}
			// setting Complete clears what an earlier import left
			parser.Complete = false;
			parser.SetPath(path);
			// This opens and activates a draw area, so m_ActiveDrawAreaForm is the new
			// installation's form from here on.
			TInstallationDefinition installation = NewInstallation();
			installation.InstallationName = parser.InstName;
			installation.m_Description = parser.InstDescription;
			installation.m_CustomerDetails.m_Name = parser.CustName;
			installation.m_CustomerDetails.m_Street = parser.Street;
			installation.m_CustomerDetails.m_City = parser.City;
			installation.m_CustomerDetails.m_Region = parser.Region;
			installation.m_CustomerDetails.m_PostCode = parser.Code;
			installation.m_CustomerDetails.m_Telephone = parser.Phone;

			// the parser's source list grows room by room
			int sourcesCreated = 0;
			// Rooms are numbered from 1. Each pass makes GetNextRoom read one room, and the loop
			// ends once the parser reports Complete.
			for (int roomNumber = 1; !parser.Complete; roomNumber++)
			{
				parser.GetNextRoom();
				if (!new TRoomCreationForm(installation, installation.Ixtavo1Mode).CreateRoomRemotely(roomNumber))
				{
					// When room creation fails, that room's sources are skipped by moving the
					// index to the end of the list. For example, room 1 adds three sources
					// (indices 0 to 2) and they are created; room 2 fails after two more, so the
					// count is 5 and the index jumps to 5; room 3 adds one source, and only index
					// 5 is created.
					sourcesCreated = parser.Sources.Count;
					continue;
				}
				// The room just created is taken to be the last one in RoomList.
				TRoom room = installation.RoomList[installation.RoomList.Count - 1];
				for (; sourcesCreated < parser.Sources.Count; sourcesCreated++)
				{
					// Sources are matched by model name among the Source products. An unknown
					// model is skipped, but the index still advances, so the number passed on
					// stays the source's position in the parser.
					TProductDetails source = FindProduct(TProductDetails.ItemTypes.Source, ((TRoomDefFileParser.SourceDef)parser.Sources[sourcesCreated]).ModelName);
					if (source != null)
						new TSourceConfigurationForm(room, source, installation, installation.Ixtavo1Mode).CreateSourceRemotely(sourcesCreated);
				}
				// The RCU product is the one whose name is exactly "RCU". When none exists, no
				// RCUs are created.
				TProductDetails rcu = FindProduct(TProductDetails.ItemTypes.RCU, "RCU");
				// each unit made takes its serial number out of the parser's pairs
				int serialNumbers = 0;
				// Every key that begins with "SerialNumber" counts as one RCU to create in this
				// room. For example, two such keys create two RCUs.
				foreach (TKeyValuePair pair in parser.KeyValuePairs)
				{
					if (pair.Key.StartsWith("SerialNumber"))
						serialNumbers++;
				}
				for (; rcu != null && serialNumbers > 0; serialNumbers--)
					new TRcuConfigurationForm(room, TRcuFactory.Instance.CreateRcuDetails(rcu), rcu, installation).CreateRcusRemotely();
			}
			// The groups are read below, after the file is closed, from what the parser has
			// gathered.
			parser.CloseFile();
			// the file's groups go to the main room's controller, as the Groups panel adds them
			TRoom mainRoom = installation.GetMainRoom();
			// Without a main room, or with a controller that does not support groups, the file's
			// groups are dropped.
			if (mainRoom != null && mainRoom.RoomController.ControllerDetails.SupportsGroups)
			{
				foreach (TRoomDefFileParser.Group fileGroup in parser.Groups)
				{
					TGroup group = new TGroup();
					group.Name = fileGroup.Name;
					group.Rooms.AddRange(fileGroup.Rooms);
					mainRoom.RoomController.ControllerDetails.Groups.Add(group);
				}
			}
			// Marked as changed, so closing the window asks whether to save the imported
			// installation.
			installation.State |= TDocumentState.Modified;
			m_ActiveDrawAreaForm.m_Document = installation;
			return installation;
		}

		private TProductDetails FindProduct(TProductDetails.ItemTypes type, string name)
		{
			// A linear search that returns the first product whose name matches exactly, or null
			// when none does.
			foreach (TProductDetails product in m_Products.GetProductsOfType(type).Values)
			{
				if (product.ProductName == name)
					return product;
			}
			return null;
		}

		private void OpenDrawArea(TInstallationDefinition installation)
		{
			TDrawAreaForm form = new TDrawAreaForm();
			form.MdiParent = this;
			form.m_Document = installation;
			TDrawArea drawArea = form.DrawAreaControl;
			// The draw area takes the installation's Ixtavo1Mode, as the items area does in
			// Activate.
			drawArea.Mode = installation.Ixtavo1Mode;
			drawArea.SelRoomChangedEvent += new OnSelectedRoomChangedEvent(DrawArea_SelRoomChanged);
			drawArea.RoomRightClickEvent += new OnRightBtnRoomClickEvent(DrawArea_RoomRightClick);
			installation.DocumentChanged += new TDocumentChangedEventHandler(Installation_DocumentChanged);
			form.Closing += new System.ComponentModel.CancelEventHandler(DrawAreaForm_Closing);
			form.Closed += new EventHandler(DrawAreaForm_Closed);
			// The form is maximized before Show. Activate is then called directly rather than left
			// to MdiChildActivate.
			form.WindowState = FormWindowState.Maximized;
			form.Show();
			Activate(form);
		}

		private void AddRecentFile(string path)
		{
			m_RecentFiles.AddFile(path);
			// Refresh follows AddFile so that the submenu lists the new entry.
			m_RecentFiles.Refresh();
		}

		private void OpenRecentFile(string path)
		{
			try
			{
				OpenInstallation(path);
			}
			catch (Exception e)
			{
				// Any failure leaves nothing opened, and the user sees the path and the message.
				MessageBox.Show(this, "Unable to open " + path + " - " + e.Message, "Ixtavo", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Saves to the document's own path, or asks for one; false if the user cancelled.
		/// </summary>
		private bool Save(TInstallationDefinition installation, bool askForPath)
		{
			string path = installation.FullPath;
			// An installation that has never been saved has no path, so even a plain Save asks for
			// one. The suggested file name is the installation's name.
			if (askForPath || path == null)
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.Filter = FILE_FILTER;
				dialog.FileName = installation.InstallationName;
				// Cancelling the dialog returns false without writing anything. Failures in
				// SaveInstallation are not caught here.
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return false;
				path = dialog.FileName;
			}
			SaveInstallation(installation, path);
			return true;
		}

		private void DrawAreaForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			TInstallationDefinition installation = (TInstallationDefinition)((TDrawAreaForm)sender).m_Document;
			// once one installation is kept open, a closing main window asks no more
			if (!e.Cancel && installation != null && installation.IsDirty)
			{
				DialogResult answer = MessageBox.Show(this, "Save changes to " + installation.InstallationName + "?", "Ixtavo", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				// Cancel keeps the window open. Yes keeps it open too if the save is then
				// cancelled. No closes without saving.
				if (answer == DialogResult.Cancel || (answer == DialogResult.Yes && !Save(installation, false)))
					e.Cancel = true;
			}
		}

		private void DrawAreaForm_Closed(object sender, EventArgs e)
		{
			// Mono raises no MdiChildActivate for the installation it has left in front
			if (m_ActiveDrawAreaForm == sender)
				Activate(ActiveMdiChild as TDrawAreaForm);
		}
		#endregion

		#region Draw area events
		/// <summary>
		/// Keeps the group list on the active installation's main room as its rooms change.
		/// </summary>
		private void Installation_DocumentChanged(object sender, TDocumentChangedEventArgs e)
		{
			// Changes to installations that are not active are ignored. Setting the property again
			// makes the group list take up the active installation's current rooms.
			if (sender == ActiveInstallation)
				m_GroupList.Installation = ActiveInstallation;
		}

		private void DrawArea_SelRoomChanged(object sender, TDrawAreaRoomEventArgs e)
		{
			// A locked magnifier keeps its room, and a selection with no room leaves the view as
			// it was.
			if (!m_Magnifier.ViewLocked && e.m_Room != null)
			{
				m_Magnifier.Attach(new TRoomImageView(e.m_Room), e.m_Room.RoomName);
			}
		}

		private void DrawArea_RoomRightClick(object sender, TDrawAreaRightBtnRoomEventArgs e)
		{
			TDrawArea drawArea = (TDrawArea)sender;
			TInstallationDefinition installation = (TInstallationDefinition)drawArea.Document;
			switch (e.m_MenuOption)
			{
				case "Edit":
					EditItem(drawArea, installation, e);
					break;
				case "Delete":
					DeleteItem(drawArea, installation, e);
					break;
				case "AddToLib":
					AddRoomToLibrary(e.m_Room);
					break;
				case "Lock to Magnifier":
					// The lock is lifted for this Attach and set again afterwards. Later selection
					// changes, which check ViewLocked, then leave this room in view.
					m_Magnifier.ViewLocked = false;
					m_Magnifier.Attach(new TRoomImageView(e.m_Room), e.m_Room.RoomName);
					m_Magnifier.ViewLocked = true;
					break;
			}
		}

		private void EditItem(TDrawArea drawArea, TInstallationDefinition installation, TDrawAreaRightBtnRoomEventArgs e)
		{
			DialogResult result;
			// Only the most specific item in the arguments is edited: a source first, then an RCU,
			// then a room. With none of these, nothing happens.
			if (e.m_Source != null)
			{
				result = new TSourceConfigurationForm(drawArea.HostRoom, e.m_Source, installation, false, installation.Ixtavo1Mode).ShowDialog(this);
			}
			else if (e.m_Rcu != null)
			{
				result = new TRcuConfigurationForm(drawArea.HostRoom, e.m_Rcu, false, installation).ShowDialog(this);
			}
			else if (e.m_Room != null)
			{
				result = new TRoomCreationForm(installation, e.m_Room, false, installation.Ixtavo1Mode).ShowDialog(this);
			}
			else
			{
				return;
			}
			// Only OK marks the installation as changed.
			if (result == DialogResult.OK)
			{
				installation.State |= TDocumentState.Modified;
			}
		}

		/// <summary>
		/// Removes what the draw area asked to delete: a source, an RCU or a room.
		/// </summary>
		public void DeleteItem(TDrawArea drawArea, TInstallationDefinition installation, TDrawAreaRightBtnRoomEventArgs e)
		{
			// Follows the same order as EditItem. Removing a source or an RCU reports the host
			// room as the changed sub-object, while a room is unplugged from the installation.
			if (e.m_Source != null)
			{
				drawArea.HostRoom.DeleteSource(e.m_Source);
				installation.ModifiedSubObject = drawArea.HostRoom;
			}
			else if (e.m_Rcu != null)
			{
				drawArea.HostRoom.RemoveRcu(e.m_Rcu);
				installation.ModifiedSubObject = drawArea.HostRoom;
			}
			else if (e.m_Room != null)
			{
				installation.UnplugRoom(e.m_Room);
			}
			else
			{
				return;
			}
			installation.State |= TDocumentState.Modified;
		}

		/// <summary>
		/// Keeps a copy of the room in the room library, under the room's name. The copy is made
		/// through XML, as the library stores it: TRoom.Clone leaves out the plugged sources.
		/// </summary>
		public void AddRoomToLibrary(TRoom room)
		{
			// The name is checked against the whole catalogue. On a clash the user is warned and
			// nothing is added.
			if (m_Products.ProductExists(room.RoomName))
			{
				MessageBox.Show(this, "A product named " + room.RoomName + " is already in the catalogue.", "Add to room library", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			TProductDetails product = new TProductDetails(room.RoomName, TProductDetails.ItemTypes.Room, null);
			XmlSerializer serializer = new XmlSerializer(typeof(TRoom));
			MemoryStream stream = new MemoryStream();
			serializer.Serialize(stream, room);
			stream.Position = 0;
			// The serialize and deserialize round trip gives a copy that shares no objects with
			// the installation's room.
			TRoom copy = (TRoom)serializer.Deserialize(stream);
			// the copy stands alone: its sockets and groups name none of the installation's other rooms
			foreach (TControllerRoomSocket socket in copy.RoomController.ControllerDetails.RoomSocketsList)
				socket.RoomName = null;
			// Each group keeps at most the copy's own name. For example, in a copy of "Lounge", a
			// group of {"Lounge", "Kitchen"} becomes {"Lounge"}, and a group of {"Kitchen"}
			// becomes empty.
			foreach (TGroup group in copy.RoomController.ControllerDetails.Groups)
			{
				bool ownGroup = group.Rooms.Contains(copy.RoomName);
				group.Rooms.Clear();
				if (ownGroup)
					group.Rooms.Add(copy.RoomName);
			}
			m_Products.Add(product, copy);
			// The catalogue is marked as changed, as the installation is after edits.
			m_Products.State |= TDocumentState.Modified;
		}
		#endregion

		#region Commands
		private void mnuNew_Click(object sender, EventArgs e)
		{
			NewInstallation();
		}

		private void mnuOpen_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = FILE_FILTER;
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// Routed through OpenRecentFile so that a failed load shows its message instead of
				// throwing.
				OpenRecentFile(dialog.FileName);
			}
		}

		private void mnuImport_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Room definitions (*.txt)|*.txt|All files (*.*)|*.*";
			// The import runs only after OK. A null result, meaning a rejected file, shows the
			// error. Exceptions thrown during the import are not caught here.
			if (dialog.ShowDialog(this) == DialogResult.OK && ImportRoomDefinition(dialog.FileName) == null)
			{
				MessageBox.Show(this, dialog.FileName + " is not a room definition file.", "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void mnuSave_Click(object sender, EventArgs e)
		{
			if (ActiveInstallation != null)
				Save(ActiveInstallation, false);
		}

		private void mnuSaveAs_Click(object sender, EventArgs e)
		{
			if (ActiveInstallation != null)
				Save(ActiveInstallation, true);
		}

		private void mnuClose_Click(object sender, EventArgs e)
		{
			if (m_ActiveDrawAreaForm != null)
				m_ActiveDrawAreaForm.Close();
		}

		private void mnuExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void mnuCut_Click(object sender, EventArgs e)
		{
			if (ActiveDrawArea != null)
				ActiveDrawArea.CutMenuItem.PerformClick();
		}

		private void mnuCopy_Click(object sender, EventArgs e)
		{
			if (ActiveDrawArea != null)
				ActiveDrawArea.CopyMenuItem.PerformClick();
		}

		private void mnuPaste_Click(object sender, EventArgs e)
		{
			if (ActiveDrawArea != null)
				ActiveDrawArea.PasteMenuItem.PerformClick();
		}

		private void mnuDelete_Click(object sender, EventArgs e)
		{
			TDrawArea drawArea = ActiveDrawArea;
			// Nothing is deleted while the draw area's selected room is the installation's main
			// room. Otherwise the current selection goes to DeleteItem, where a selected source
			// takes precedence over an RCU and a room.
			if (drawArea != null && ActiveInstallation.GetMainRoom() != drawArea.SelectedRoom)
			{
				DeleteItem(drawArea, ActiveInstallation, new TDrawAreaRightBtnRoomEventArgs(drawArea.SelectedSource, drawArea.SelectedRcu, drawArea.SelectedRoom, "Delete"));
			}
		}

		private void mnuAddRoom_Click(object sender, EventArgs e)
		{
			TInstallationDefinition installation = ActiveInstallation;
			// The room dialog opens only when an installation is active, and only OK marks the
			// installation as changed.
			if (installation != null && new TRoomCreationForm(installation, installation.Ixtavo1Mode).ShowDialog(this) == DialogResult.OK)
			{
				installation.State |= TDocumentState.Modified;
			}
		}

		private void mnuGroupControl_Click(object sender, EventArgs e)
		{
			// Group control acts on a selected room, so it does nothing without one.
			if (ActiveDrawArea != null && ActiveDrawArea.SelectedRoom != null)
			{
				new TGroupControlForm(ActiveDrawArea.SelectedRoom, ActiveInstallation).ShowDialog(this);
			}
		}

		private void mnuUpload_Click(object sender, EventArgs e)
		{
			TInstallationDefinition installation = ActiveInstallation;
			if (installation == null)
				return;
			// The upload options are refreshed from settings, so changes made in the Options
			// dialog since the installation was opened take effect. SelectType runs before the
			// dialog is shown.
			installation.UploadOptions = m_Settings.Options.UploadOptions;
			TUploadForm form = new TUploadForm(installation);
			form.SelectType();
			form.ShowDialog(this);
		}

		private void mnuProperties_Click(object sender, EventArgs e)
		{
			TInstallationDefinition installation = ActiveInstallation;
			if (installation == null)
				return;
			TInstallationDetailsForm form = new TInstallationDetailsForm();
			form.InstallationName = installation.InstallationName;
			form.Description = installation.m_Description;
			// the dialog edits its customer details in place, so it is given a copy that only OK keeps
			TCustomerDetails customer = new TCustomerDetails();
			customer.m_Name = installation.m_CustomerDetails.m_Name;
			customer.m_Street = installation.m_CustomerDetails.m_Street;
			customer.m_City = installation.m_CustomerDetails.m_City;
			customer.m_Region = installation.m_CustomerDetails.m_Region;
			customer.m_PostCode = installation.m_CustomerDetails.m_PostCode;
			customer.m_Telephone = installation.m_CustomerDetails.m_Telephone;
			form.CustomerDetails = customer;
			form.InstallerDetails = installation.m_InstallerDetails;
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				installation.InstallationName = form.InstallationName;
				installation.m_Description = form.Description;
				installation.m_CustomerDetails = form.CustomerDetails;
				installation.State |= TDocumentState.Modified;
				// After the change, the installation is handed back to the active form and to the
				// group list.
				m_ActiveDrawAreaForm.m_Document = installation;
				m_GroupList.Installation = installation;
			}
		}

		private void mnuToolBars_Click(object sender, EventArgs e)
		{
			// the toolbars may have been shown or hidden in Customise toolbars since
			TCustomise form = new TCustomise(new TEnabledToolBars(m_InstallationToolBar.Visible, m_EditToolBar.Visible, m_ItemToolBar.Visible));
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				// The dialog's choice replaces the stored flags, is applied to the toolbars, and
				// is saved at once.
				m_Settings.EnabledToolBars = form.m_EnabledToolBars;
				ApplyEnabledToolBars();
				SaveSettings();
			}
		}

		private void mnuCustomiseToolBars_Click(object sender, EventArgs e)
		{
			m_ToolBarManager.ShowSelectorDialog(false);
		}

		private void mnuZoom_Click(object sender, EventArgs e)
		{
			TDrawArea drawArea = ActiveDrawArea;
			if (drawArea == null)
				return;
			// The dialog opens with the draw area's current zoom and size-to-width setting.
			TZoomForm form = new TZoomForm(drawArea.Zoom, drawArea.SizeToWidth);
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				// The zoom factor is applied only when the dialog is not sizing to width.
				// Size-to-width is set last in either case.
				if (!form.SizeToWidth)
					drawArea.Zoom = form.MagFactor;
				drawArea.SizeToWidth = form.SizeToWidth;
			}
		}

		private void mnuNewThirdPartySource_Click(object sender, EventArgs e)
		{
			new TCreateThirdPartySource(typeof(Peldevio.Ixtavo.Extensions.TThirdPartyProductWizard)).ShowDialog(this);
		}

		private void mnuProductEditor_Click(object sender, EventArgs e)
		{
			// A new, non-modal product editor is opened on every click.
			new TEditorMainForm().Show();
		}

		private void mnuOptions_Click(object sender, EventArgs e)
		{
			// The form works on the options held in settings, and the settings file is written
			// only on OK.
			TOptionsForm form = new TOptionsForm(m_Settings.Options);
			form.m_RootName = "Ixtavo";
			AddOptionsCategory(form, new TInstallerOptionsCategory(), "Installer", false);
			AddOptionsCategory(form, new TUploadOptionsCategory(), "Upload", false);
			// The debug category is added like the others but marked as hidden.
			AddOptionsCategory(form, new TDebugOptionsCategory(), "Debug", true);
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				SaveSettings();
			}
		}

		private static void AddOptionsCategory(TOptionsForm form, TOptionsSection category, string name, bool hidden)
		{
			category.m_CategoryName = name;
			category.Hidden = hidden;
			form.AddCategory(category);
		}

		private void mnuAbout_Click(object sender, EventArgs e)
		{
			TAboutForm form = new TAboutForm();
			// The About box shows the RCU software version stored in the upload options.
			form.RCUVersion = m_Settings.Options.UploadOptions.RCUSoftwareVersion;
			form.ShowDialog(this);
		}
		#endregion
	}
}
