using System;
using System.Collections;
using System.Xml.Serialization;
using System.Xml.Schema;
using Peldevio.ApplicationBlocks.DocumentView;

namespace Peldevio.Ixtavo
{
    /// <summary>
    /// This class stores the information from a third-party product definition file.
    /// </summary>
	[XmlIncludeAttribute(typeof(TIrSequenceCodeItem)), XmlIncludeAttribute(typeof(TIrSequenceDelayItem)),
	XmlIncludeAttribute(typeof(TIrSequenceKeyItem))]	
	public sealed class TThirdPartyProductDefinition : TDocumentBaseXml, ICloneable
    {
        private string m_sourceType;	
        private string m_sourceSubType;	
        private string m_sourceModel;	

        private ArrayList m_numberingSchemes;
        private TCommandSet m_commandSet;
        private ArrayList m_rc5Commands;
        /// <summary>
        ///  Holds the RC5 number keys (TRc5Command) that apear in the number scheme.
        ///  They are separate from the number generated commands.
        /// </summary>
        private ArrayList m_numberKeys;

        #region public accessors    
        public string SourceType
        {
            get{ return m_sourceType; }
            set{ m_sourceType = value; }
        }
        
        public string SourceSubType
        {
            get{ return m_sourceSubType; }
            set{ m_sourceSubType = value; }
        }
        
        public string SourceModel
        {
            get{ return m_sourceModel; }
            set{ m_sourceModel = value; }
        }
        
        /// <summary>
        /// Type TNumberingScheme
        /// Serialised to XML as NumberingSchemes
        /// </summary>
	    [XmlArrayItem(typeof(TNumberingScheme))]
	    public ArrayList NumberingSchemes
        {
			get{ return m_numberingSchemes; }
            set{ m_numberingSchemes = value; }
        }

		/// <summary>
		/// Type TCommandSet
		/// Serialised to XML as CommandSet
		/// </summary>
        public TCommandSet CommandSet
        {
			get{ return m_commandSet; }
            set{ m_commandSet = value; }
        }
        
        /// <summary>
        /// Type TRc5Command
        /// Serialised to XML as Rc5Commands
        /// </summary>
	    [XmlArrayItem(typeof(TRc5Command))]
	    public ArrayList Rc5Commands
        {
            get{ return m_rc5Commands; }
            set{ m_rc5Commands = value; }
        }
        /// <summary>
        ///  Holds the RC5 number keys (TRc5Command) that appear in the number scheme.
        ///  They are separate from the number generated commands.
        /// </summary>
        [XmlArrayItem(typeof(TRc5Command))]
        public ArrayList NumberKeys
        {
            get { return m_numberKeys; }
            set { m_numberKeys = value; }
        }
        #endregion public accessors

		/// <summary>
		/// The lists start out empty rather than null, so Clone can enumerate them even on a
		/// freshly built object.
		/// </summary>
		public TThirdPartyProductDefinition()
		{
			m_rc5Commands = new ArrayList();
			m_numberKeys = new ArrayList();
            m_numberingSchemes = new ArrayList();
		}

		#region Implementation of ICloneable

		/// <summary>
		/// Custom clone method to deep copy this class
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			TThirdPartyProductDefinition clone = new TThirdPartyProductDefinition();
			// copy the stings across
            if (SourceType == null)
            {
                clone.SourceType = null;
            }
            else
            {
                // Null strings stay null, because String.Copy throws on null.
                clone.SourceType = String.Copy(SourceType);
            }
            if (SourceSubType == null)
            {
                clone.SourceSubType = null;
            }
            else
            {
                clone.SourceSubType = String.Copy(SourceSubType);
            }
            if (SourceModel == null)
            {
                clone.SourceModel = null;
            }
            else
            {
                clone.SourceModel = String.Copy(SourceModel);
            }
			// copy the vectors across
			foreach (TNumberingScheme scheme in NumberingSchemes)
			{
				// Each scheme is rebuilt field by field; its name and description are passed to
				// String.Copy, which throws on null.
				TNumberingScheme clonedScheme = new TNumberingScheme(
                    scheme.SchemeId, String.Copy(scheme.SchemeName),
                    String.Copy(scheme.SchemeDescription),
                    scheme.HoldTime, scheme.DelayTime, scheme.NeedsHoldTime);
				clone.NumberingSchemes.Add(clonedScheme);
			}
			// this is not true copy but, commands are not altered by installer
			clone.CommandSet = new TCommandSet(CommandSet.Number);
			clone.Rc5Commands = new ArrayList();
			foreach (TRc5Command command in Rc5Commands)
			{
				// Each RC5 command is cloned through its own Clone, so both lists are copied
				// element by element.
				clone.Rc5Commands.Add(command.Clone());
			}
            clone.NumberKeys = new ArrayList();
            foreach (TRc5Command command in NumberKeys)
            {
                clone.NumberKeys.Add(command.Clone());
            }

			return clone;
		}
		#endregion
    }
}
