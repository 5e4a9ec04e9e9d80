using System;
using System.Collections;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// Helper class for deriving a Most Recently Used List Menu Item
	/// </summary>
	public sealed class TMruMenuItem : MenuItem
    {
		#region Private data members

		 	// Manager for MRU list
 		private TMruListManager m_mruManager;

 		// Back reference for the client's notification routine
        private ClickHandler m_clickHandler;

		#endregion

		#region Construction and destruction routines

            /// <summary>
            /// Default constructor - sets default max number of entries
            /// </summary>
            public TMruMenuItem()
            {

                // No click handler is set here, so clicks on sub-items reach no client. The list
                // manager gets zero entries, a null key and no persistence.
                Initialise(0, null, false);

            }

            /// <summary>
            /// Constructor - sets up MRU management
            /// </summary>
            /// <param name="mruMenuItemName">Name of menu item containing MRU sub-items</param>
            /// <param name="handler">Notification delegate to be called when MRU item selected from list</param>
            /// <param name="maxEntries">Maximum number of entries to be shown in MRU list</param>
            /// <param name="registryKey">Windows Registry key defining top of MRU list</param>
            /// <param name="persist">Save list even after objects are destroyed</param>
            public TMruMenuItem(string mruMenuItemName, ClickHandler handler, int maxEntries, string registryKey, bool persist): base(mruMenuItemName)
            {

                // Trap invalid config
                if (mruMenuItemName == null)
                {

                    // Trap bad input
                    throw new ArgumentNullException("Cannot specify a null mru menu item name");

                }

                // Trap no click handler supplied
                if (handler == null)
                {

                    // Trap bad input
                    throw new ArgumentNullException("handler", "Must specify a handler for menu item clicks");

                }

                // Assign click handler
                m_clickHandler = handler;

                // Initialise
                Initialise(maxEntries, registryKey, persist);

            }

			/// <summary>
			/// Initialise properties of MRU menu item class
			/// </summary>
			/// <param name="maxEntries">Maximum number of entries</param>
			/// <param name="registryKey">Windows registry key under which list is stored</param>
			/// <param name="persist">List is persistent</param>
            private void Initialise(int maxEntries, string registryKey, bool persist)
            {

				// Set up list manager
				m_mruManager = new TMruListManager(maxEntries, registryKey, persist);

                // Read entries from stored files
                CreateSubMenus();

            }

            /// <summary>
            /// Creates, or recreates MRU menu item's sub-menus.
            /// </summary>
            private void CreateSubMenus()
            {

                // Create array list and cycle through menu items
                ArrayList oldItems = new ArrayList();
                // Handlers are detached and the items copied before Clear, so they can be disposed
                // without altering the collection being enumerated.
                foreach (MenuItem item in this.MenuItems)
                {

                    // Remove click event
                    item.Click -= new EventHandler(this.OnFilenameMenuItemClick);

                    // Store for removal
                    oldItems.Add(item);

                }

                // Clear existing items
                this.MenuItems.Clear();

                // Dispose of the removed menu items
                for (int menuIndex = 0; menuIndex < oldItems.Count; menuIndex++)
                {

                    // Get old menu item
                    MenuItem menuItem = (MenuItem)oldItems[menuIndex];

                    // Clean up
                    menuItem.Dispose();

                }
                // End of menu item cleanup

                // Create new menu items
                foreach(string mruFileName in m_mruManager.FileList)
                {

                    // Create new item
                    MenuItem newMruFile = new MenuItem(mruFileName);

                    // Connect event handler
                    newMruFile.Click += new EventHandler(this.OnFilenameMenuItemClick);

                    // Add to menu
                    this.MenuItems.Add(newMruFile);

                }
                // End  of create new menu items

            }
		#endregion

        #region Public interface to class

            /// <summary>
            /// Adds a filename to the MRU sub menu
            /// </summary>
            /// <param name="fileName">Name of the file to be added to the list</param>
            public void AddFile(string fileName)
            {

                // Add to list
                m_mruManager.Add(fileName);

            }

            /// <summary>
            /// Removes a particular filename from the list
            /// </summary>
            /// <param name="fileName">Name of the file to remove from the MRU list</param>
            public void Remove(string fileName)
            {

                // Remove from list
                m_mruManager.Remove(fileName);

                // Reconstruct menus
                CreateSubMenus();

            }

            /// <summary>
            /// Reconstructs list of filenames
            /// </summary>
            public void Refresh()
            {

                // AddFile does not rebuild the sub-menus itself; call this afterwards to show a
                // newly added file.
                CreateSubMenus();

            }
        #endregion

        #region Event handling

            /// <summary>
            /// Convenience function for notifying client that MRU list item was clicked
            /// </summary>
            /// <param name="sender">Object raising the click event</param>
            /// <param name="e">Event arguments</param>
            private void OnFilenameMenuItemClick(object sender, EventArgs e)
            {

                // Every sub-item created here is a MenuItem, so this only throws if the handler is
                // attached to some other sender.
                if ((sender is MenuItem) == false)
                {

                    // Trap bad input
                    throw new ArgumentException("Cannot deal with objects of type " + sender.GetType().Name + ", only MenuItem or derived types");

                }

                // Pass back to container
                MenuItem localMenuItem = (MenuItem)sender;

                // Push back string for location
                if (this.m_clickHandler != null)
                    this.m_clickHandler(localMenuItem.Text);

            }
        #endregion

        /// <summary>
        /// Delegate for client's menu-click confirmation.  Simply allows the client
        /// to be notified when an MRU item is selected from the MRU list.
        /// </summary>
        /// <param name="menuItemName">Name of menu item selected from MRU list</param>
        public delegate void ClickHandler(string menuItemName);
    }
}
