using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;



using Peldevio.ApplicationBlocks.Containers;
using Peldevio.ApplicationBlocks.DocumentView;

using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldevio.ApplicationBlocks.FormsAndControls
{

	public abstract class TPeldevioBaseWizardForm :	System.Windows.Forms.Form, IPeldevioAppExtension, IPeldevioWizardForm
	{

		public delegate void DataChangedHandler(object sender, TDataEventArgs e);
		public abstract event   DataChangedHandler DataChanged;

		protected ArrayList		m_typeCache; 
		protected int		    m_currentPageIndex = -1;
		protected int           m_previousPageIndex = -1;

		protected bool          m_fatalError = false;


		protected bool                         m_allowNextPage;

		protected string                       m_wizardName;

		protected ArrayList		               m_returnObjects;

		protected bool                         m_successfulCompletion;


		protected TWizardPageConfiguration     m_pageConfigDoc;


		protected Panel                        m_pagePanel = null;

		protected ArrayList                    m_pageList;

		private System.ComponentModel.Container components = null;


		protected TPeldevioWizardPageBase          m_displayedPage;

		protected Hashtable                    m_createdPages;

		protected abstract string GetWizardName();


		//this is the whole point of the wizard, it places whatever controls you like on
		//the form, it gets told before each page is displayed
		protected abstract void PlacePage(IPeldevioWizardPage page);

		protected abstract void DisplayPagePurpose();

		public TPeldevioBaseWizardForm()
		{
			InitializeComponent(); 

			m_returnObjects = new ArrayList();
			m_createdPages = new Hashtable();
		}

		public string WizardName
		{
			get
			{
				return(m_wizardName);
			}

			set
			{
				m_wizardName = value;
			}
		}


		public string ExtensionName
		{
			get
			{
				return(WizardName);
			}
		}

		public object[] ReturnObjects
		{
			get
			{
				// Returns a new array and stays empty until GatherReturnObjects runs.
				return((object[])m_returnObjects.ToArray(typeof(object)));
			}
		}

		public bool SuccessfulCompletion
		{
			get
			{
				return(m_successfulCompletion);
			}
		}


		//if one of the wizard pages hits a fatal error, this method is called, the error is
		//shown, published and the wizard is closed
		public void FatalPageError( Exception e, string pageName )
		{
			MessageBox.Show(e.Message,"Fatal Error With "+pageName,MessageBoxButtons.OK,MessageBoxIcon.Error);	

			// On other platforms the error is only shown, not published.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				ExceptionManager.Publish(e);
			}

			
			// Set before Close, which raises the closing events.
			m_fatalError = true;

			this.Close();
		}


		protected virtual void InitialiseWizard( string wizardName )
		{
			
			m_wizardName = wizardName;
			this.Text = wizardName;
			//retrieve the dynamic page loading instructions
			LoadWizardConfiguration();
			// The config is loaded before the lists are created, so a failed load throws while
			// both are still unset. InitialiseWizard must run before LoadPages.
			m_pageList = new ArrayList();
			m_typeCache = new ArrayList();		
		}


		//store the pages so they can be jumped to on the fly
		protected virtual void LoadPages()
		{
			PopulatePageList();
		}


		//once all the pages are stored, display the first page
		protected virtual void DisplayFirstPage()
		{
			DisplayPage(0);
			
		}

		protected virtual void DisplayPage( int pageIndex )
		{

			for ( int i = 0 ; i < m_pageList.Count ; i++ )
			{

				if ( i == pageIndex )
				{
					IPeldevioWizardPage page = null;

					//if we havent created it before, create it
					if (m_createdPages.ContainsKey(m_pageList[i]) == false)
					{
						// Pages are created on first display and then kept, so data entered on a
						// page survives moving back and forth.
						page = CreatePage(GetTypeFromCache((string)m_pageList[i]));
						//check the page is correct
						if (!page.GetType().IsSubclassOf(typeof(UserControl)))
						{
							//control is not derived from usercontrol
							throw new Exception("Don't know how to display page "+page.PageName+" ( not derived from System.Windows.Forms.UserControl )");
						}
						//add it to the list of created pages
						m_createdPages[m_pageList[i]]=page;
						//stick it on the form
						m_pagePanel.Controls.Add((UserControl)page);

						//tell it where to place itself
						PlacePage(page);
					}
					else
					{
						//the control should be there with a reference to it in the m_createdPages
						//hashtable
						page = (IPeldevioWizardPage)m_createdPages[m_pageList[i]];
					}

					//populate the page with any data it requires
					//if all goes well then display it
					if (this.LoadWizardPageData(page))
					{
						// The index bookkeeping below runs only after a successful load, so a
						// failed load leaves the current and previous indexes unchanged. The page
						// must derive from TPeldevioWizardPageBase, not just implement the
						// interface.
						ForcePageDisplay(page,true);

						//store it so we can access it from other members
						m_displayedPage = (TPeldevioWizardPageBase)page;

						//display the purpose on the form
						DisplayPagePurpose();
	
						//remember the page we are displaying
						if (m_currentPageIndex != pageIndex)
						{
							//store current index as the previous, so we can return to it when
							//doing a previous page operation
							m_previousPageIndex = m_currentPageIndex;

							//update current page index
							m_currentPageIndex = pageIndex;
						}
					}

				}//not the page we want to display, ensure its not being displayed
				else if (m_createdPages.ContainsKey(m_pageList[i]))
				{
					ForcePageDisplay((IPeldevioWizardPage)m_createdPages[m_pageList[i]],false);
				}

			}
		}


		//initialise the page if it has not been initialised yet

		//return false if the data has not been loaded

		protected virtual bool LoadWizardPageData(IPeldevioWizardPage page)
		{
			
			//page has already been initialised... so dont initialise again
			if (!page.Initialised)
			{
				page.Initialise();
			}

			return(true);
			
		}

		//make the control visible or not
		protected void ForcePageDisplay(IPeldevioWizardPage page,bool displayed)
		{
			UserControl userPage = (UserControl)page;
			userPage.Visible = displayed;

			if (displayed)
			{
				// SetInitialFocus runs after Select, so the page's own focus choice wins.
				userPage.Select();
				page.SetInitialFocus();
			}
		}

		protected virtual void LoadWizardConfiguration()
		{
			string xmlDocumentName = this.GetWizardName() + ".xml";
			try
			{
				m_pageConfigDoc = (TWizardPageConfiguration)TDocumentBaseXmlManager.Load(xmlDocumentName,typeof(TWizardPageConfiguration));
			}
			catch (Exception ex)
			{
				MessageBox.Show(this,ex.Message,"Unable to Load Wizard Configuration", MessageBoxButtons.OK,MessageBoxIcon.Error);		
				throw ex;
			}
		}

		protected virtual void PopulatePageList()
		{

			// Pages are searched for in the folder of the assembly whose code called this method.
			string currentDir = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
			PopulatePageList(currentDir);

		}

		//retrieve a list of all page classes by exploring the page directory

		protected virtual void PopulatePageList( string pageDir )
		{
			string[] fileList = Directory.GetFiles(pageDir, "*.dll");
			
			//store the page numbers so we can display them in the right order later.
			Hashtable hashPage = new Hashtable();

			foreach (string fileName in fileList)
			{
				// Every dll in the folder is loaded. A file that fails to load, or whose types
				// cannot be read, is skipped.
				Type[] assemblyTypes;
				try
				{
					Assembly currentAssembly = Assembly.LoadFrom(fileName);
					assemblyTypes = currentAssembly.GetTypes();
				}
				catch (BadImageFormatException)
				{
					continue;
				}
				catch (ReflectionTypeLoadException)
				{
					continue;
				}

				foreach (Type typeCheck in assemblyTypes)
				{
						
					//find just the pages whose type is in the page configuration file
					//we are parsing PageName from xml configuration so match using that
					Type theInterface = typeCheck.GetInterface( typeof(IPeldevioWizardPage).FullName );
					// A type qualifies only if it implements IPeldevioWizardPage, is concrete, and
					// is listed by full name. The cache check keeps a type met again in another
					// file from being stored twice.
					if ( theInterface != null && 
						!typeCheck.IsAbstract		&&
						theInterface.Name != null &&
						m_pageConfigDoc.Pages.Contains(typeCheck.FullName) &&
						!m_typeCache.Contains(typeCheck) )

					{

						// Pages are later looked up by short Name, ignoring case, so the first
						// cached type with a given name wins.
						m_typeCache.Add(typeCheck);
						//the index of the page name in the configuration corresponds to the page we can display
						//at a particular position in the list. so page 0 is the first page, 1 the second page etc.
						hashPage[m_pageConfigDoc.Pages.IndexOf(typeCheck.FullName)] = typeCheck.Name;
					}
				}


			}

				//store the pages in the correct order
				for ( int i = 0 ; i < m_pageConfigDoc.Pages.Count ; i++)
				{

					// This pass runs once, after every file has been searched. The
					// Contains check stops a page name from being added
					// again.
					if ( 
						hashPage.ContainsKey(i) &&
						!m_pageList.Contains((string)hashPage[i])  )
					{
						//once found store this is a string, recall with DisplayPage(index)
						m_pageList.Add((string)hashPage[i]);
					}

				}
					

			//the number of pages we have stored doesnt match the number that the configuration
			//says where there, so we havent got the right pages.
			if ( m_pageList.Count != m_pageConfigDoc.Pages.Count )
			{
				// Fails when a listed page is found in no file. It also fails when a name is
				// listed twice in the configuration, or when two listed types share a short Name,
				// because each adds one entry fewer.
				throw new Exception("The number of detected pages does not match the number of specified pages "+this.WizardName);
			}
		}
		
		protected virtual IPeldevioWizardPage CreatePage( Type type )
		{
			return((IPeldevioWizardPage)(Activator.CreateInstance(type))); 
		}

		/// <summary>
		/// m_displayedPage is set only once a page has been shown, so these calls need
		/// DisplayFirstPage to have run.
		/// </summary>
		protected virtual bool PageLocked()
		{
			return(m_displayedPage.PageLocked);
		}

		protected virtual bool ProcessOnNext()
		{
			return(m_displayedPage.ProcessOnNext);
		}

		protected virtual bool ProcessData()
		{
			return(m_displayedPage.ProcessData());
		}

		protected virtual bool ContinueOnMissing()
		{
			return(m_displayedPage.AllowContinueOnMissingData);
		}

		/// <summary>
		/// Every page must have been displayed at least once, because pages never shown have no
		/// entry in m_createdPages. Processing stops at the first page that fails.
		/// </summary>
		protected virtual bool ProcessAllPageData()
		{
			foreach (string page in m_pageList)
			{
				IPeldevioWizardPage thePage = (IPeldevioWizardPage)m_createdPages[page];
				//we are just worried about data at this point, not about who should process it
				if (!thePage.ProcessData())
				{
					return(false);
				}
			}

			return(true);
		}

		protected virtual bool ProcessNext()
		{	
			// A true result means the wizard may complete. Other pages always return false, even
			// when their data is accepted.
			bool lastPage = m_currentPageIndex == m_pageList.Count - 1;
			
			//if the page wants to process data when the user clicks 'Next'
			//and the data is missing and the page does not allow to continue
			if (ProcessOnNext() && 
				!ProcessData()	&&
				!ContinueOnMissing()) 
			{
				// Only this path sets m_allowNextPage; nothing here sets it back to true.
				m_allowNextPage = false;
				return(m_allowNextPage);
			}

			//at the last page, so the user is ready to complete the wizard...
			//look through all pages, if data processed okay, then complete the wizard.
			//if any info is still missing then don't allow it to complete
			if (lastPage)
			{
				if (ProcessAllPageData())
				{
					return(true);
				}
				else
				{
					return(false); 
				}
			}
					
			return(false);
		}

		
		protected virtual void DisplayNextPage()
		{
			if (m_currentPageIndex + 1 == m_pageList.Count)
				return;

			//keep track of our movements
			m_previousPageIndex = m_currentPageIndex++;
			// The index is advanced before DisplayPage, so DisplayPage sees no change and keeps
			// the previous index set here.
			DisplayPage(m_currentPageIndex);
		}

		protected virtual bool ProcessPrevious()
		{
			//dont allow the user to go to –1
			if (m_currentPageIndex > 0)
			{
				//keep track of our movements
				m_previousPageIndex = m_currentPageIndex--;
				DisplayPage(m_currentPageIndex);
				return(true);
			}
			return(false);
		}


		protected virtual void GatherReturnObjects()
		{		
			foreach (string page in this.m_pageList)
			{
				// Same rule as ProcessAllPageData: every page must have been created. Each call
				// appends, so calling twice doubles the results.
				IPeldevioWizardPage thePage = (IPeldevioWizardPage)m_createdPages[page];
				m_returnObjects.Add(thePage.CompletionObject);
			}			
		}


		protected Type GetTypeFromCache( string typeName )
		{
			for ( int i = 0 ; i < m_typeCache.Count ; i++ )
			{
				Type t = (Type)m_typeCache[i];
				// The third argument makes the match ignore case. Returns null when no cached type
				// matches.
				if (String.Compare(t.Name,typeName,true) == 0)
				{
					return(t);
				}
			}

			return(null);
		}


		protected virtual void ProcessWizardData()
		{
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TPeldevioBaseWizardForm";
			this.ShowInTaskbar = false;

		}
		#endregion
	}
}
