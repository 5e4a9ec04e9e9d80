using System;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	#region TPeldevioWizardPageBase
	/// <summary>
	/// Supports common behaviour for wizard pages - makes sure data is in the
	/// correct state and pre-set requirements are met before moving to the next page etc.
	/// </summary>
	public abstract class TPeldevioWizardPageBase : System.Windows.Forms.UserControl, IPeldevioWizardPage
	{
		#region Protected data members

		/// <summary>
		/// Set when the page has initialised its resources
		/// </summary>
		protected bool m_initialised;

		/// <summary>
		/// Page title
		/// </summary>
		protected string m_pageName;

		/// <summary>
		/// Page purpose
		/// </summary>
		protected string m_purpose;

		/// <summary>
		/// Backing field for ProcessOnNext
		/// </summary>
		protected bool m_processOnNext;

		/// <summary>
		/// Backing field for AllowContinueOnMissingData
		/// </summary>
		protected bool m_allowContinueOnMissingData;

		/// <summary>
		/// Backing field for PageLocked
		/// </summary>
		protected bool m_pageLocked;

		/// <summary>
		/// Object necessary for wizard completion
		/// </summary>
		protected object m_completionObject;

		/// <summary>
		/// Wizard hosting this page
		/// </summary>
		protected IPeldevioWizardForm m_parentWizard;

		#endregion

		#region Page operations

		/// <summary>
		/// Sets the focus to the page's first control
		/// </summary>
		public abstract void SetInitialFocus();

		/// <summary>
		/// Processes the page's data
		/// </summary>
		/// <returns>True if the data was processed successfully</returns>
		public abstract bool ProcessData();

		/// <summary>
		/// Initialises the page's resources
		/// </summary>
		public abstract void Initialise();

		/// <summary>
		/// Returns the help text for the page
		/// </summary>
		public abstract string GetHelpString();

		#endregion

		#region Property Accessors

		/// <summary>
		/// Flag for page initialisation.  Use this to determine if a page has initialised required resources
		/// yet or not.
		/// </summary>
		public bool Initialised
		{
			// The base class never sets m_initialised; derived pages are responsible for setting
			// it, typically from Initialise.
			get	{ return m_initialised; }
		}

		/// <summary>
		/// Represents the page title
		/// </summary>
		public string PageName 
		{
			get	{ return m_pageName; }
		}

		/// <summary>
		/// Represents the page purpose
		/// </summary>
		public string Purpose
		{
			get { return m_purpose; }
		}

		/// <summary>
		/// Determines if cancel button vetoes page transition
		/// </summary>
		public bool ProcessOnNext
		{
			// The flag is only exposed here; the base class never reads it, so its effect rests
			// with the hosting wizard.
			get { return m_processOnNext; }
		}

		/// <summary>
		/// Determines if page is exited in mandatory status, without input being required.
		/// </summary>
		public bool AllowContinueOnMissingData
		{
			get { return m_allowContinueOnMissingData; }
		}

		/// <summary>
		/// Flag for page lock - set when there is no visible field to lock.
		/// </summary>
		public bool PageLocked
		{
			// Derived pages set m_pageLocked; the base class only reports it.
			get { return m_pageLocked; }
		}

		/// <summary>
		/// Returns object necessary for wizard completion
		/// </summary>
		public object CompletionObject
		{
			// This may be null until a derived page assigns m_completionObject.
			get { return m_completionObject; }
		}
		#endregion

		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parentWizard">Wizard hosting this page</param>
		public TPeldevioWizardPageBase(IPeldevioWizardForm parentWizard)
		{
			// The parent wizard is stored as given, without a null check.
			m_parentWizard = parentWizard;
		}
		#endregion
	}
	#endregion
}
