/*
 * Holds option data: a serializable set of three toolbar flags and a general options class,
 * derived from TOptions, that carries upload settings. The flags are public properties over
 * private fields, so reads and writes go through the accessors.
 */
using System;
using System.Xml.Serialization;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.UploadInterfaces;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.OptionsForm;
using Peldevio.ApplicationBlocks.LookAndFeel;
using Peldevio.ApplicationBlocks.Toolbars;


namespace Peldevio.Ixtavo.GUI
{
	[Serializable]
	public class TEnabledToolBars
	{
		private bool m_InstallationToolBarInternal;
		public bool m_InstallationToolBar
		{
			get
			{
				return( m_InstallationToolBarInternal );
			}
			set
			{
				m_InstallationToolBarInternal = value;
			}
		}

		private bool m_EditToolBarInternal;
		public bool m_EditToolBar
		{
			get
			{
				return( m_EditToolBarInternal );
			}
			set
			{
				m_EditToolBarInternal = value;
			}
		}

		private bool m_ItemToolBarInternal;
		public bool m_ItemToolBar
		{
			get
			{
				return( m_ItemToolBarInternal );
			}
			set
			{
				m_ItemToolBarInternal = value;
			}
		}

		/// <summary>
		/// Every toolbar starts enabled when no values are given.
		/// </summary>
		public TEnabledToolBars()
		{
			m_InstallationToolBar = true;
			m_EditToolBar = true;
			m_ItemToolBar = true;
		}

		public TEnabledToolBars( bool InstallationToolBar,
			bool EditToolBar,
			bool ItemToolBar )
		{
			m_InstallationToolBar = InstallationToolBar;
			m_EditToolBar = EditToolBar;
			m_ItemToolBar = ItemToolBar;
		}

		/// <summary>
		/// Builds a new instance from the three current values, so later changes to the copy leave
		/// this object unchanged.
		/// </summary>
		public TEnabledToolBars Clone()
		{
			return new TEnabledToolBars( m_InstallationToolBar,
				m_EditToolBar, m_ItemToolBar);
		}
	}

	public class TGeneralOptions : Peldevio.ApplicationBlocks.OptionsForm.TOptions
	{
		/// <summary>
		/// Created up front so the property returns an object before any caller assigns one; the
		/// setter stores whatever it receives, null included.
		/// </summary>
		private TUploadOptions m_UploadOptions = new TUploadOptions();
		public TUploadOptions UploadOptions
		{
			set
			{
				m_UploadOptions = value;
			}
			get
			{
				return( m_UploadOptions );
			}
		}

		public TGeneralOptions()
		{
		}
	}
}
