using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Summary description for AdditionalInfoControl.
	/// </summary>
	public class TAdditionalInfoControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Base panel for extra product settings. A new instance is neither valid nor modified
		/// until a subclass changes that.
		/// </summary>
		protected string m_existingProductName = null;
		protected bool m_valid = false;
		bool m_modified = false;
		protected System.Collections.ArrayList m_sourceTypes = null;
		protected bool m_showAdditionalProperties = false;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//============USER INTERFACE MODIFIED FUNCTIONS================
		public event System.EventHandler ModifiedChanged;
		//=============================================================
		
		public TAdditionalInfoControl(TProductDetails productDetails):this()
		{
			// The parameterless constructor runs first and sets m_productDetails to null, and then
			// this line replaces it.
			m_productDetails = productDetails;
		}

		public TAdditionalInfoControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			m_productDetails = null;
		}

		protected TProductDetails m_productDetails;
	
		//additional info panel properties

		public string ExistingProductName
		{
			get
			{
				return (m_existingProductName);
			}
		}

		public bool Valid
		{
			get
			{
				return m_valid;
			}
		}

		public bool Modified
		{
			get
			{
				return m_modified;
			}
			set
			{
				// Validity is rechecked before the event fires, so handlers see an up-to-date
				// Valid. Clearing the flag skips the check.
				if(value == true)
				{
					CheckValidity();
				}
				m_modified = value;
				// Raised on every assignment, even when the value is unchanged.
				if (ModifiedChanged != null)
					ModifiedChanged(this, new EventArgs());
			}
		}

		public ArrayList SourceTypes
		{
			get
			{
				return m_sourceTypes;
			}
			set
			{
				m_sourceTypes = value;
				// Runs on every assignment, including null. Overrides must handle a null list.
				ChangeSourceTypes();
			}
		}

		/// <summary>
		/// Nothing in this class sets this flag, so it stays false unless a subclass sets it.
		/// </summary>
		public bool ShowAdditionalProperties
		{
			get
			{
				return m_showAdditionalProperties;
			}
		}
		
		protected virtual void ChangeSourceTypes()
		{
		}

		
		protected virtual void CheckValidity()
		{
			// The base class never reports valid. Subclasses must override this for Valid to
			// become true.
			m_valid = false;
		}

		public virtual void ApplyChanges(TProductDetails productDetails, string originalProductName)
		{
		}

		public virtual void MakeUnique()
		{
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
