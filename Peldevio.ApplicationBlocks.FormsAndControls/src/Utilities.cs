using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

namespace Peldevio.ApplicationBlocks.FormsAndControls{
    //Contains all the definitions of user controls that should not
	//appear in the Visual Studio Toolbox
	
	#region TFormattedTextBoxControlDesigner Description

	/// <summary>
	/// Summary description for TFormattedTextBoxControlDesigner.
	/// </summary>
	internal class TFormattedTextBoxControlDesigner:System.Windows.Forms.Design.ControlDesigner
	{
		#region COnstructors and other member functions

		/// <summary>
		/// Constructous
		/// </summary>
		public TFormattedTextBoxControlDesigner()
		{
		}
		/// <summary>
		/// Called when the component is added to a designer surface
		/// This sets the component change event hander and also sets
		/// the default text values
		/// </summary>
		public override void OnSetComponentDefaults()
		{
			IComponentChangeService cs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			if ( cs != null )
			{
				// Removing the handler before adding it keeps it from being attached twice when
				// this method runs again.
				cs.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
				cs.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
			}
			if ( Control != null)
			{
				// The designer is attached only through the Designer attribute on
				// TFormattedTextBox, so Control is always of that type here.
				TFormattedTextBox c = (TFormattedTextBox)Control;
				c.SetDefaultText();
			}
		}
		/// <summary>
		/// Called whenever any of the design mode properties change
		/// We need to update the default text here
		/// </summary>
		/// <param name="sender">Ignored</param>
		/// <param name="ce">Change event args</param>
		private void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
			if ( Control != null && ce.Component == Control && ce.Member != null)
			{
				TFormattedTextBox c = (TFormattedTextBox)Control;
				string[] props = c.DesignModeProperties();
				if ( props.Length > 0 )	//execute only if any design mode properties are exposed
				{
					foreach ( string s in props )
					{
						//if this is one of the properties we export to design mode
						//set the default text and return
						if ( s.CompareTo(ce.Member.Name) == 0 )
						{
							c.SetDefaultText();
							break;
						}
					}
				}
			}
		}
		#endregion
	}
	#endregion


    #region TControlListBox Class Description
	
	public class TControlListBox : System.Windows.Forms.ListBox
    {
        private System.ComponentModel.IContainer components = null;
		
        public TControlListBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

       
        private void InitializeComponent()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.ItemHeight = 24;
            this.DrawItem +=new DrawItemEventHandler(TControlListBox_DrawItem);
        }

        /// <summary>
        /// Add a control to the listbox
        /// This automatically adds the control as a child onto this listbox
        /// </summary>
        /// <param name="item">Control to add</param>
        new public void Add(Control item)
        {
            // Each control is added both as a child, so that it is shown, and as an item, so that
            // it receives a row; the draw handler then places it over that row.
            this.Controls.Add(item);
            this.Items.Add(item);
            foreach(Control c in this.Controls)
            {
                c.Invalidate();
            }
            this.Invalidate();
        }

        /// <summary>
        /// Remove an item from the listbox
        /// </summary>
        /// <param name="item">Control to remove</param>
        new public void Remove(Control item)
        {
            // set the focus on a control that is not a child of the list box
            // eg - the page set that contains the list box
            this.Parent.Focus();
            
            // remove the item
            this.Items.Remove(item);
            this.Controls.Remove(item);
            foreach(Control c in this.Controls)
            {
                c.Invalidate();
            }
            this.Invalidate();
        }

        /// <summary>
        /// Clear all items from the list box
        /// </summary>
        new public void Clear()
        {
            // set the focus on a control that is not a child of the list box
            // eg - the page set that contains the list box
            this.Parent.Focus();

            // clear the items
            this.Items.Clear();
            // Controls.Clear removes and does not dispose the children, and the loop after it has
            // nothing left to visit.
            this.Controls.Clear();
            foreach(Control c in this.Controls)
            {
                c.Invalidate();
            }
            this.Invalidate();
        }

        /// <summary>
        /// Draw the item specified onto the container
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">DrawItem event args</param>
        private void TControlListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if(e.Index !=-1)
            {
                try
                {
                    Control c = (Control)(this.Items[e.Index]);

                    // In owner-draw mode the list box only paints the row background; the hosted
                    // control is moved and sized to cover the row bounds each time the row is
                    // drawn.
                    c.Location = new Point(e.Bounds.Left,e.Bounds.Top);
                    c.Size= new Size(e.Bounds.Width,e.Bounds.Height);
                    c.Invalidate();
                    // Mono scrolls the rows without the controls on them and draws only the rows that
                    // come into view, so every control is moved to its own row, counted from this one.
                    for (int index = 0; index < this.Items.Count; index++)
                        ((Control)this.Items[index]).Top = e.Bounds.Top + (index - e.Index) * this.ItemHeight;
                }
                catch(Exception)
                {
                    //Could not cast to Control
                    //The item assigned to the list box is not a control
                }
            }
            e.DrawFocusRectangle();
        }
    }

    #endregion

   
    #region TDataEventArgs

    /// <summary>
    /// This is a generic hold all for any data that a user control wants to pass onto a 
    /// consumer through an event
    /// </summary>
    public class TDataEventArgs:EventArgs
    {
        #region private data

		//holds the data object passed by the user control
        private object m_objectData;
		
		//holds the name of the object passed
        private string m_objectName;

        #endregion
		
		#region Properties
		
		/// <summary>
		/// Returns a handle to the object passed by the event
		/// </summary>
		public object ObjectData
        {
            get{return m_objectData;}
        }
		
		
		/// <summary>
		/// A user view of the objectData object
		/// </summary>
        public string ObjectName
        {
            get{return m_objectName;}
        }
		
		#endregion
		
		
		#region Constructor
		
		/// <summary>
		/// A simple constructor that initializes the class
		/// </summary>
		/// <param name="objName">A descriptive name for the data that is being passed</param>
		/// <param name="objData">Data object to pass to the consumer</param>
		public TDataEventArgs(string objName, object objData)
        {
            this.m_objectName = objName;
            this.m_objectData = objData;
        }
		
		#endregion
    }
	#endregion

	#region TFormattedTextBox Class Description

	/// <summary>
	/// Summary description for TFormattedTextBox.
	/// </summary>
	[ System.ComponentModel.Designer(typeof(TFormattedTextBoxControlDesigner),typeof(System.ComponentModel.Design.IDesigner))]
	public abstract class TFormattedTextBox : System.Windows.Forms.TextBox
	{
		#region Data members

		//used for filtering
		protected System.Text.RegularExpressions.Regex m_filter = null;

		//used to set value when user enters invalid data
		protected System.Windows.Forms.ErrorProvider m_errorProvider = null;

		//Shoud we use the error provider
		protected bool m_useErrorProvider = false;

		//Error provider error message
		protected string m_errorProviderMessage = "Invalid input";

		//handy constants
		private const int WM_CUT = 0x300;
		private const int WM_PASTE = 0x302;

		//Cut = CTRL-X, Paste = CTRL-V
		private static char CTRL_V = (char)22;
		private static char CTRL_X = (char)24;

		#endregion

		#region Constructors and overrides

		public TFormattedTextBox()
		{
		}
		/// <summary>
		/// Creates an instance of a format controller
		/// </summary>
		/// <param name="filterExpression">A regular expression text to use for filtering</param>
		public TFormattedTextBox(string filterExpression)
		{
			CreateFilter(filterExpression);
		}

		/// <summary>
		/// Creates an instance of the format controller
		/// </summary>
		/// <param name="filter">Regular expression to use for filtering</param>
		public TFormattedTextBox(System.Text.RegularExpressions.Regex filter)
		{
			CreateFilter(filter);
		}
		#endregion

		#region Virtual member functions

		/// <summary>
		/// Creates a filter
		/// </summary>
		/// <param name="expressionText">Regular expression to use</param>
		/// <remarks>	
		///Will create a compiled regular expression
		/// </remarks>
		protected virtual void CreateFilter(string expressionText)
		{
			m_filter = new System.Text.RegularExpressions.Regex(expressionText,System.Text.RegularExpressions.RegexOptions.Compiled);
		}

		/// <summary>
		/// Creates a filter 
		/// </summary>
		/// <param name="regEx">Regular expression object to copy from</param>
		/// <remarks>
		/// Will create a compiled regular expression with all the
		/// specifications in the regular expression object copied
		/// </remarks>
		protected virtual void CreateFilter(System.Text.RegularExpressions.Regex regEx)
		{
			// The pattern and options are taken from the given Regex, and Compiled is added to
			// them.
			m_filter = new System.Text.RegularExpressions.Regex(regEx.ToString(), regEx.Options|System.Text.RegularExpressions.RegexOptions.Compiled );
		}

		
		/// <summary>
		/// Prevent user from entering invalid values
		/// Pasting text is also controlled here
		/// </summary>
		/// <param name="e"></param>
		/// <remarks>
		/// The pasting is controlled within this function, since we have no way of
		/// knowing when a paste operation is to be performed
		/// </remarks>
		/// <remarks>
		/// Preventing user from entering invalid values
		/// </remarks>
		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			if ( m_filter == null )
			{
				ShowError("No filter to validate input");
			}
            
			// Ordinary characters are checked along with Ctrl+V and Ctrl+X; Backspace and other
			// control keys pass through unchecked.
			if ( !Char.IsControl(e.KeyChar) || (e.KeyChar == CTRL_V) || (e.KeyChar == CTRL_X))
				//This key is from the keyboard or a Ctrl-V (paste) or Ctrl-X (cut)
				//so we should validate it
			{
				// Text is tested as it would look after the key, and the key is refused by marking
				// it handled before the base class processes it.
				if (!IsValidText(LookAheadText(e.KeyChar)))
				{
					e.Handled = true;
				}
			}
            
			base.OnKeyPress(e);
		}

		/// <summary>
		/// Returns a string that would result in the box as if the indicated key were
		/// added. The actual text in the box is not changed
		/// </summary>
		/// <param name="oneChar">The key to build with</param>
		/// <returns>Look ahead buffer</returns>
		/// <remarks>
		/// This is a temporary buffer created to determine the format of the input
		/// data string
		/// </remarks>
		private string LookAheadText(char oneChar)
		{
			System.Text.StringBuilder textAhead = null;
            
			if ( !Char.IsControl(oneChar) )		//this is not a control key
			{
				// TextBuilder returns a new copy each time, so changing it leaves the text box
				// untouched.
				textAhead = TextBuilder;

				//there is something selected, so remove it since we are replacing it with
				//this key
				if ( this.SelectionLength > 0 )
					textAhead.Remove(this.SelectionStart, this.SelectionLength);

				//add this character at the selection start point, since if there
				//were any selections, we have already removed them
				textAhead.Insert(this.SelectionStart, oneChar);
			}
			else				//this is either a CTRL-C, CTRL-X
			{
				if ( oneChar == CTRL_V )
				{
					textAhead = BuildStringFromPasteAction();
				}
				else if ( oneChar == CTRL_X )
				{
					textAhead = BuildStringFromCutAction();
				}
				else
					ShowError("Cannot process control characters");
			}
            
			// With any other control character textAhead stays null here. OnKeyPress lets only
			// Ctrl+V and Ctrl+X reach this point.
			return textAhead.ToString();
		}

		/// <summary>
		/// Returns a string as it would appear after a cut operation
		/// </summary>
		/// <returns>
		/// Buffer that contains the state of the constrol after a cut
		/// </returns>
		/// <remarks>
		/// This is a temporary buffer created to determine the format of the input
		/// data string
		/// </remarks>
		private System.Text.StringBuilder BuildStringFromCutAction()
		{
			System.Text.StringBuilder ret = TextBuilder;

			if ( this.SelectionLength > 0 )
				ret.Remove(this.SelectionStart, this.SelectionLength);

			return ret;
		}

		/// <summary>
		/// Returns a string as it would appear after a paste operation
		/// </summary>
		/// <returns>
		/// Buffer that contains the state of the constrol after a paste
		/// </returns>
		/// <remarks>
		/// This is a temporary buffer created to determine the format of the input
		/// data string
		/// </remarks>
		private System.Text.StringBuilder BuildStringFromPasteAction()
		{
			System.Text.StringBuilder ret = TextBuilder;

			IDataObject iData = Clipboard.GetDataObject();
			// Clipboard data that is not plain text leaves the buffer as the current text, so the
			// paste is checked against the unchanged text.
			if ( iData.GetDataPresent(DataFormats.Text) )	//we only handle pastes of simple text format
			{
				//remove existing text
				if ( this.SelectionLength > 0 )
					ret.Remove(this.SelectionStart, this.SelectionLength);

				//insert pasted text
				ret.Insert(this.SelectionStart, iData.GetData(DataFormats.Text).ToString());
			}

			return ret;
		}

		/// <summary>
		/// Additional message processors are here
		/// </summary>
		/// <param name="m">Message strucutre to process</param>
		/// 
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			//the windows messages we are concerned with are
			//WM_CUT and WM_PASTE
			switch ( m.Msg )
			{
				case WM_CUT:
					// Returning before base.WndProc drops the message, so a cut or paste that
					// would leave text the filter rejects never takes place.
					if (!IsValidText(BuildStringFromCutAction().ToString()))
						return;
					break;
				case WM_PASTE:
					if (!IsValidText(BuildStringFromPasteAction().ToString() ))
						return;
					break;
			}		
			base.WndProc (ref m);
		}

		/// <summary>
		/// Give the regular expression object a change to validate the string
		/// </summary>
		/// <param name="text">Text to test</param>
		/// <returns> true is string is valid false otherwise</returns> 
		/// <remarks>
		/// This is a central entry to all the methods that
		/// require validation
		/// </remarks>
		protected virtual bool IsValidText(string text)
		{
			// Throws NullReferenceException if no filter has been created; the parameterless
			// constructor leaves it to the derived class.
			if (m_filter.IsMatch(text) )
			{
				ClearError();
				return true;
			}
			else
			{
				ShowError(m_errorProviderMessage);
				return false;
			}
		}

		/// <summary>
		/// Show an error provider with the message on this control
		/// </summary>
		/// <param name="msg">Message to display</param>
		protected virtual void ShowError(string msg)
		{
			// The ErrorProvider exists once UseErrorProvider has been set to true, because that
			// setter creates it.
			if ( m_useErrorProvider )
				m_errorProvider.SetError(this, msg);
		}

		/// <summary>
		/// Clear any error provider messages
		/// </summary>
		protected virtual void ClearError()
		{
			// Checked against the provider instead of the flag, so an error shown before the
			// provider was turned off can still be cleared.
			if ( m_errorProvider != null )
				m_errorProvider.SetError(this,string.Empty);

		}


		#endregion

		#region Abstract member functions
		
		/// <summary>
		/// Derived class sets the default text for the box
		/// </summary>
		public abstract void SetDefaultText();
		
		/// <summary>
		/// Derived class returns the names of any properties of elements that we would like to
		/// to emulate in design mode
		/// </summary>
		/// <returns>A list of property names</returns>
		public abstract string[] DesignModeProperties();
		
		#endregion

		#region Public Properties
		/// <summary>
		/// User can validate the control text through this property
		/// </summary>
		public override string Text 
		{ 
			get {return base.Text; }
			set 
			{ 
				// ShowError only reports the missing filter, and IsMatch below is still called on
				// it.
				if ( m_filter == null )
				{
					ShowError("No filter to validate input");
				}
				// A value the filter rejects is ignored without any error, and the previous text
				// stays.
				if (m_filter.IsMatch(value))
					base.Text = value;
			}
		}

		/// <summary>
		/// Should and error provider be created and used?
		/// </summary>
		public bool UseErrorProvider
		{
			get { return m_useErrorProvider; }
			set 
			{ 
				m_useErrorProvider = value;
				if ( m_useErrorProvider )
				{
					if (m_errorProvider == null)	//create error provider on demand
						m_errorProvider = new ErrorProvider();
				}

			}
		}

		/// <summary>
		/// Allows you to set or read the error message if the error provider is being used.
		/// </summary>
		public string ErrorProviderMessage
		{
			get { return m_errorProviderMessage; }
			set { m_errorProviderMessage = value; }
		}


		/// <summary>
		/// Get a string builder copy of the current text in the box
		/// </summary>
		protected System.Text.StringBuilder TextBuilder
		{
			get 
			{
				//A StringBuilder object wraps a mutable string
				//unlike the string object, which is immutable. This improves performance and also
				//gives the user some ease of use
				//In this case, we need to be able to manipulate the string data in the control
				//without affecting the final value of Text, hence we need this
				//string builder value.
				return (new System.Text.StringBuilder(this.Text));
			}
		}

		#endregion

	}
	#endregion

	#region TDecimalTextBox Class Description

	/// <summary>
	/// This is a user control wrapper class for a decimal number format
	/// </summary>
	/// <remarks>
	/// The object allows only decimal number to be entered and the
	/// user can control the number of decimal places in the number
	/// </remarks>
	public class TDecimalTextBox:TFormattedTextBox
	{	
		#region Private data

		//signed decimal value
		//with any length of digits
		private static string NO_DECIMAL_PLACE_LIMIT_EXPR = @"^[+-]?[0-9]*(\.[0-9]*)?$";

		//signed decimal value
		//with a predefined limit of digits after the decimal point
		private static string DECIMAL_PLACE_LIMIT_EXPR =  @"^[+-]?[0-9]*(\.[0-9](?#INSERT DECIMAL RANGE))?$";
	
		//Number of decimal places to accept
		int m_decimalPlaces;

		#endregion

		#region Constructors and overrided member functions

		/// <summary>
		/// Construct a decimal space filter, with unlimited number of decimals please
		/// </summary>
		public TDecimalTextBox()
		{
			ValidateDecimalPlaces(-1);	//Ask for no constraints, please!!
			CreateFilterExpression();
		}

		/// <summary>
		/// Construct a decimal space filter
		/// </summary>
		/// <param name="decimalPlaces">number of digits allowed after the "." character</param>
		/// <remarks>
		/// if decimalPlaces = -1, then don't apply any restrictions
		/// </remarks>
		public TDecimalTextBox(int decimalPlaces)
		{
			ValidateDecimalPlaces(decimalPlaces);
			CreateFilterExpression();
		}

		/// <summary>
		/// Validate the user's request
		/// </summary>
		/// <param name="decimalPlaces">The number of decimal places to validate</param>
		private void ValidateDecimalPlaces(int decimalPlaces)
		{
			//we don't allow negative values
			//accept only -1 (unrestricted)
			//or >= 0 (positive)
			if ( decimalPlaces < -1 )
			{
				throw new ArgumentException("Invalid decimal places");
			}
			m_decimalPlaces = decimalPlaces;
		}

		/// <summary>
		/// Create an appropriate filter, based on the decimal places specified
		/// </summary>
		protected virtual void CreateFilterExpression()
		{
			string dExp = null;
			// -1 means no limit, and any other value of 0 or more becomes the upper count in the
			// pattern. ValidateDecimalPlaces must run first, because this reads m_decimalPlaces.
			if ( m_decimalPlaces == -1 )	//user requested unlimited decimal places
			{		
				dExp = NO_DECIMAL_PLACE_LIMIT_EXPR;
			}
			else
			{
				// With 2 places the pattern becomes ^[+-]?[0-9]*(\.[0-9]{0,2})?$. The fixed [0-9]
				// before the quantifier means a point must be followed by at least one digit, so
				// "1." is refused while it is being typed; with 0 places only one decimal digit is
				// accepted.
				string rep = "{0,"+m_decimalPlaces.ToString()+"}";
				dExp = DECIMAL_PLACE_LIMIT_EXPR.Replace("(?#INSERT DECIMAL RANGE)",rep);
			}
			
			CreateFilter(dExp);
		}

		/// <summary>
		/// Take action when number of decimals places has been increased
		/// or decreased
		/// </summary>
		/// <param name="newDecimalPlaces">New value for decimal places</param>
		protected virtual void ChangeDecimalPlaces(int newDecimalPlaces)
		{
			int oldDPlaces = this.m_decimalPlaces;

			//validate and save the new value
			ValidateDecimalPlaces(newDecimalPlaces);

			//create a new filtering mechanism
			CreateFilterExpression();

			//see if the user has entered more than the allowed number of decimal places
			//if so, adjust the text for them as if they entered the correct number of 
			//decimal places
			if ( Text.IndexOf(".") != -1 && (oldDPlaces == -1 ||
				((m_decimalPlaces < oldDPlaces) && m_decimalPlaces != -1)) )
			{
				string cvtString = Text.Substring((Text.IndexOf(".") + 1));
				if ( m_decimalPlaces < cvtString.Length )
					cvtString = cvtString.Substring(0, this.m_decimalPlaces);
				// Text is set after the new filter is built, so the shortened value is checked
				// against the new pattern by the Text setter.
				Text = Text.Substring(0, Text.IndexOf(".") + 1) + cvtString;
			}

		}

		public override void SetDefaultText()
		{
			// Without a limit the design-time default shows 10 decimals; e.g. a limit of 3 shows
			// "0.000".
			int dPlaces = 10;
			if ( m_decimalPlaces != -1 )
				dPlaces = m_decimalPlaces;

			this.Text = "0."+("".PadLeft(dPlaces,'0'));
		}

		public override string[] DesignModeProperties()
		{
			//decimal places property is the only which is exposed
			//in design mode
			string[] ret = new string[1];
			ret[0] = "DecimalPlaces";
			return ret;
		}

	#endregion


	#region Public Properties
		
		/// <summary>
		/// Call a user to get or set the decimal places allow
		/// </summary>
		public int DecimalPlaces
		{
			get { return m_decimalPlaces; }
			set 
				{ 
					//only change stuff if the user is sending in a new value
					if ( value != m_decimalPlaces )
						ChangeDecimalPlaces(value);
				}
		}

		/// <summary>
		/// Return the number as a decimal
		/// </summary>
		public decimal NumberAsDecimal
		{
			get 
				{ 
					// Empty text, or text such as "-" or "." that passes the filter but holds no
					// digits, reads as zero.
					if ( Text.IndexOfAny("0123456789".ToCharArray()) == -1 )
						return 0;
					return decimal.Parse(Text, NumberStyles.Number, CultureInfo.InvariantCulture);
				}
		}

		/// <summary>
		/// Return the number as a double
		/// </summary>
		public double NumberAsDouble
		{
			get 
				{ 
					if ( Text.IndexOfAny("0123456789".ToCharArray()) == -1 )
						return 0;
					return double.Parse(Text, NumberStyles.Number, CultureInfo.InvariantCulture);
				}
		}

	#endregion
	
	}
	#endregion



	#region TDeviceOutputControl Class Description

	/// <summary>
	///Defines an interface to a control that supports the output mechanism of a
	/// device
	/// </summary>
	public sealed class TDeviceOutputControl : System.Windows.Forms.UserControl
	{
		#region Control variables
		/// <summary>
		/// Check box state holder - output 1
		/// </summary>
		private System.Windows.Forms.CheckBox m_out1Check;
		
		/// <summary>
		/// Check box state holder - output 2
		/// </summary>
		private System.Windows.Forms.CheckBox m_out2Check;
		
		/// <summary>
		/// Check box state holder - output 3
		/// </summary>
		private System.Windows.Forms.CheckBox m_out3Check;
		
		/// <summary>
		/// Check box state holder - output 4
		/// </summary>
		private System.Windows.Forms.CheckBox m_out4Check;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructors and overrides
		/// <summary>
		/// Contructor
		/// </summary>
		public TDeviceOutputControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_out1Check = new System.Windows.Forms.CheckBox();
			this.m_out2Check = new System.Windows.Forms.CheckBox();
			this.m_out3Check = new System.Windows.Forms.CheckBox();
			this.m_out4Check = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_out1Check
			// 
			this.m_out1Check.Location = new System.Drawing.Point(4, 0);
			this.m_out1Check.Name = "m_out1Check";
			this.m_out1Check.Size = new System.Drawing.Size(32, 24);
			this.m_out1Check.TabIndex = 0;
			this.m_out1Check.Text = "1";
			// 
			// m_out2Check
			// 
			this.m_out2Check.Location = new System.Drawing.Point(36, 0);
			this.m_out2Check.Name = "m_out2Check";
			this.m_out2Check.Size = new System.Drawing.Size(32, 24);
			this.m_out2Check.TabIndex = 1;
			this.m_out2Check.Text = "2";
			// 
			// m_out3Check
			// 
			this.m_out3Check.Location = new System.Drawing.Point(68, 0);
			this.m_out3Check.Name = "m_out3Check";
			this.m_out3Check.Size = new System.Drawing.Size(32, 24);
			this.m_out3Check.TabIndex = 2;
			this.m_out3Check.Text = "3";
			// 
			// m_out4Check
			// 
			this.m_out4Check.Location = new System.Drawing.Point(100, 0);
			this.m_out4Check.Name = "m_out4Check";
			this.m_out4Check.Size = new System.Drawing.Size(32, 24);
			this.m_out4Check.TabIndex = 3;
			this.m_out4Check.Text = "4";
			// 
			// TDeviceOutputControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_out4Check,
                                                                          this.m_out3Check,
                                                                          this.m_out2Check,
                                                                          this.m_out1Check});
			this.Name = "TDeviceOutpuPage";
			this.Size = new System.Drawing.Size(128, 24);
			this.ResumeLayout(false);

		}
		#endregion
	}
	#endregion

	public class TDockPanel : System.Windows.Forms.Panel
	{
		[Serializable]
		//for serialization
		public class TDockPanelState
		{
            /// <summary>
            /// The item type is named so XmlSerializer can write and read the elements of the
            /// untyped ArrayList.
            /// </summary>
            [System.Xml.Serialization.XmlArrayItem(Type=typeof(DockPanelInfo))]
			public ArrayList State;
			
			public TDockPanelState()
			{
				State = new ArrayList();
			}
			
			public class DockPanelInfo
			{
				public string Name;

				public bool Enabled;

				public int Height;

			}
		}
		
		//data

		int m_lastWidth;
		
		ArrayList m_controls;

		System.Drawing.Size m_lastSize;
	
		
		public  TDockPanel()
		{
			m_controls = new ArrayList();
			this.InitializeComponent();
			m_lastWidth = this.Width;
			m_lastSize = this.ClientSize;
		}

		public TDockPanelState State
		{
			get
			{
				TDockPanelState tDockState = new TDockPanelState();
				TDockPanelState.DockPanelInfo pInfo;
				
				//save the state of the controls


				foreach (Control c in this.m_controls)
				{
					pInfo = new TDockPanelState.DockPanelInfo();
					pInfo.Enabled = c.Enabled;
					pInfo.Name = c.Name;
					// Heights are saved as a whole percentage of the client height last recorded;
					// e.g. a 150 px pane in a 400 px client is stored as 37. Throws
					// DivideByZeroException if that recorded height is 0.
					pInfo.Height = c.Height*100/m_lastSize.Height;
				
					tDockState.State.Add(pInfo);
				}
				return tDockState;
			}
			set
			{
				if (value != null)
				{
					bool tEnable=false;
					int tHeight=-1;
					// get the kast saved state of each control setting
					foreach (Control c in this.m_controls)
					{
						// Reset for each pane, so a pane missing from the saved state is disabled
						// rather than keeping the previous pane's values.
						tEnable = false;
						tHeight = -1;
						foreach (TDockPanelState.DockPanelInfo pInfo in value.State)
						{
							// Panes are matched by Name, so panes need distinct names for each to
							// get its own saved settings.
							if (c.Name== pInfo.Name)
							{
								tEnable = pInfo.Enabled;
								// Converts the saved percentage back to pixels against the current
								// recorded height; e.g. 37 in a 400 px client gives 148 px.
								tHeight = pInfo.Height*m_lastSize.Height/100;
								break;
							}
						}
						c.Enabled = tEnable;
						// A restored height under 25 px, one taller than the client, or a pane not
						// found in the saved state falls back to 25 px.
						if (tHeight >= 25)
						{
							if (tHeight <= m_lastSize.Height)
								c.Height = tHeight;
							else
								c.Height = 25;
						}
						else
							c.Height = 25;
					}
				}
			}
		}

		public void Add(Control control)
		{
			m_controls.Add(control);
			control.EnabledChanged += new System.EventHandler(ControlEnableChanged);
			// A disabled control is only recorded; it is laid out once EnabledChanged fires.
			if (control.Enabled)
			{
				RelayControls();
				TestHidePanel();
			}
		}

		public void Remove(Control control)
		{
			control.EnabledChanged-= new System.EventHandler(ControlEnableChanged);
			m_controls.Remove(control);
			// A relayout is needed only if the removed control was on display, that is, if it was
			// enabled.
			if (this.Controls.Contains(control))
			{
				RelayControls();
				TestHidePanel();
			}
		}

		
		public  void ControlEnableChanged(object sender,System.EventArgs e)
		{
			// Mono disables the whole window while a dialog is shown, which reaches every pane;
			// the layout is kept until the window is enabled again.
			if (!this.Enabled)
				return;
			RelayControls();
			TestHidePanel();
		}

		private void RelayControls()
		{  

			bool tFirst = false;
			int tDockedControlCount=0;
			Splitter tSplitter ;
			int tTotalHeight;
			int tTempHeight;
			System.Drawing.Size tSize;
		
			tSize = this.ClientSize;
			tTempHeight = tSize.Height;
			// Focus moves to the panel first, presumably so a focused pane is not removed from
			// Controls while it holds focus.
			this.Focus();
			// Every child, splitters included, is dropped and rebuilt from m_controls on each
			// relayout, so m_controls is the only lasting record of the panes and their order.
			this.Controls.Clear();
			tTotalHeight = 0;
			foreach (Control control in this.m_controls)
			{
			

				if (control.Enabled)
				{
					tSplitter = null;
					// A splitter is added before each enabled pane except the first, so panes and
					// splitters alternate and no splitter is left at either end.
					if (tFirst)
					{
						tSplitter = new Splitter();
						tSplitter.Cursor = Cursors.HSplit;
						tSplitter.Dock = DockStyle.Top;				
						tSplitter.TabIndex = 0;
						tSplitter.TabStop = false;
						this.Controls.Add(tSplitter);
					}

					control.Dock = DockStyle.Top;
					this.Controls.Add(control);
					tTotalHeight += control.Height;
					tDockedControlCount++;
					tFirst = true;
					if (tSplitter != null)
					{
						tTotalHeight += tSplitter.Height;
						tTempHeight-= tSplitter.Height;
					}

				}
			}
		
			//stretch the first control to fill up the remaining space
			if (this.Controls.Count>0)
			{
				// With DockStyle.Top, the last control added sits at the top, so Controls[0] is
				// the last enabled pane in m_controls and takes the space the others leave.
				this.Controls[0].Dock = DockStyle.Fill;
				// The fill pane's own height is dropped from the total and 25 px is counted in its
				// place as its minimum, so the overflow test below measures only the fixed panes.
				tTotalHeight-=this.Controls[0].Height;
				tTotalHeight += 25;
				// Shares the client height, less splitter heights, evenly among the enabled panes;
				// e.g. 300 px with three panes and two 3 px splitters gives (300-6)/3 = 98 px
				// each. Throws DivideByZeroException if Controls holds items but no pane was
				// docked.
				tTempHeight= tTempHeight/tDockedControlCount;

				//if the sum of the controls is greater than our total height, then adjust 
				//size if the controls
				if (tTotalHeight > this.ClientSize.Height)
				{
					foreach (Control c in Controls)
					{
						if (c.GetType()!= typeof(System.Windows.Forms.Splitter))
							c.Height = tTempHeight;
					}
				}
			}
		}

		private void TestHidePanel()
		{
			if (this.Controls.Count> 0)
			{
				// Restores the width saved on collapse.
				if (this.Width==0)
					this.Width = m_lastWidth;
			}
			else
			{
				if (this.Parent != null)
					this.Parent.Focus();

				m_lastWidth = this.Width;
				// With no panes showing, the panel collapses to zero width and remembers its width
				// so the next pane can restore it.
				this.Width = 0;
			}
		}

		/// <summary>
		/// resets the height of all the controlls relative to the last size of this
		/// control - called when control is resized
		/// </summary>
		private void RepositionSplitters()
		{
			// A zero height is skipped so that m_lastSize never records 0, which would make the
			// next division here and in State fail.
			if (this.ClientSize.Height !=0)
			{
				// fix the size of each control relative to the last size of the control
				foreach (Control c in this.Controls)
				{	
					if (c.GetType()!= typeof(Splitter))
							c.Height = c.Height*this.ClientSize.Height/m_lastSize.Height;
				}
				
				// save the current size of the control
				m_lastSize = this.ClientSize;
			}
		}

			#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Resize += new System.EventHandler(this.TDockPanel_Resize);
		}
		#endregion
		
		private void TDockPanel_Resize(object sender, System.EventArgs e)
		{
			// Collapsing to zero width raises Resize as well; it is ignored so the panes keep
			// their heights while hidden.
			if (Width != 0)
				// repostion the controls inside the panel
				this.RepositionSplitters();
		}
		
	}

}
