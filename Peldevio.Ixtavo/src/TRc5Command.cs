using System;
using System.Collections;
using System.Xml.Serialization;

namespace Peldevio.Ixtavo
{
	/// <summary>
	///	IrSequence information.
	/// </summary>
	public sealed class TRc5Command : ICloneable
	{
        /// <summary>
        /// Name of product the message is associated with
        /// </summary>
        private string m_name;
        /// <summary>
        /// Name of rc5 command
        /// </summary>
        private string m_command;
        /// <summary>
        /// Byte sequence that transmits this command
        /// </summary>
        private ArrayList m_irSequence;
        
        /// <summary>
        /// Numberscheme associated with this message (0..n)
        /// </summary>
        private int m_numberSchemeId;

        /// <summary>
        /// Name of product the message is associated with
        /// </summary>
        public string Name
        {
            get {return m_name;}
            set {m_name = value;}
        }

        /// <summary>
        /// Rc5 command
        /// </summary>
        public string Command
        {
            get {return m_command;}
            set {m_command = value;}
        }
        
        /// <summary>
        /// List of sIrSequence byte pairs to be transmitted
        /// </summary>
        [XmlArrayItem(Type = typeof(TIrSequenceItem))]
        public ArrayList IrSequence
        {
            get	{return m_irSequence;}
            set	{m_irSequence = value;}
        }


        /// <summary>
        /// Numberscheme associated with this message (0..n)
        /// </summary>
        public int NumberSchemeId
        {
            get {return m_numberSchemeId;}
            set {m_numberSchemeId = value;}
        }


        /// <summary>
        /// Initialise att params to blank
        /// </summary>
        public TRc5Command()
        {
            m_irSequence = new ArrayList();
            // The parameterless constructor starts at scheme 1, while the named one starts at 0;
            // Clone overwrites this with the source value.
            m_numberSchemeId = 1;//CC3 only for now..
        }

        /// <summary>
        /// Initialise params and command name only
        /// </summary>
        /// <param name="cmdName"></param>
        public TRc5Command(string cmdName)
        {
            m_name = cmdName;
            m_irSequence = new ArrayList();
            m_numberSchemeId = 0;//CC3 only for now..
        }

		/// <summary>
		/// Deep copies this message
		/// </summary>
        public object Clone()
        {
            // Strings are copied explicitly, and each sequence item is cloned, so editing the
            // clone never touches the original's list.
            TRc5Command clone = new TRc5Command();
            if (Name != null) clone.Name = String.Copy(Name);
            if (Command != null) clone.Command = String.Copy(Command);
            clone.NumberSchemeId = m_numberSchemeId;
            clone.IrSequence = new ArrayList();
            // This throws if IrSequence was set to null, or if it holds anything that is not a
            // TIrSequenceItem.
            foreach (TIrSequenceItem item in IrSequence)
            {
                clone.IrSequence.Add(item.Clone());
            }
            return clone;
        }
    }
}
