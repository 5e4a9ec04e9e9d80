using System;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// A specialised decender of TFormattedTextBox that filters out non-numeric characters and
	/// optionally converts the existing text between number systems when switching bases.  There
	/// is support for binary, octal, decimal and hexadecimal number systems.
	/// </summary>
	public class TNumericTextBox : TFormattedTextBox
	{
		// Constants
		private static string BASE_2_EXPR = @"^[01]*$";
		private static string BASE_8_EXPR = @"^[0-7]*$";
		/// <summary>
		/// Only base 10 accepts a leading sign; the other bases allow digits only, and all of them
		/// allow empty text.
		/// </summary>
		private static string BASE_10_EXPR = @"^[+-]?[0-9]*$";
		private static string BASE_16_EXPR = @"^[0-9a-fA-F]*$";

		// Fields
		int m_base;
		/// <summary>
		/// When false, a base change clears the text instead of converting it.
		/// </summary>
		bool m_convertExistingText;

		// Properties
		/// <summary>
		/// Gets or sets the number system of the text in the TNumericTextBox.
		/// </summary>
		public int Base
		{
			get {return m_base;}
			set
			{
				// Setting the same base does nothing, so the text is not cleared or reformatted.
				if (value == m_base)
					return;

				if (IsValidBase(value))
					ChangeBase(value);
				else
					throw new ArgumentOutOfRangeException("Base", "Only numeric bases of 2, 8, 10 and 16 are supported");
			}
		}

		/// <summary>
		/// Returns a strongly-typed int value of the numbers in the TNumericTextBox taking the current base into consideration.
		/// </summary>
		public int NumberAsInt
		{
			get
			{
				// Empty text reads as 0 instead of raising a FormatException from Convert.
				if (this.Text.Length == 0)
					return 0;
				else
					return Convert.ToInt32(this.Text, m_base);
			}
		} // NumberAsInt

		/// <summary>
		/// Returns a strongly-typed unsigned int value of the numbers in the TNumericTextBox taking the current base into consideration.
		/// </summary>
		public uint NumberAsUInt
		{
			get
			{
				if (this.Text.Length == 0)
					return 0;
				else
					return Convert.ToUInt32(this.Text, m_base);
			}
		} // NumberAsUInt

		/// <summary>
		/// Returns a strongly-typed long value of the numbers in the TNumericTextBox taking the current base into consideration.
		/// </summary>
		public long NumberAsLong
		{
			get
			{
				if (this.Text.Length == 0)
					return 0;
				else
					return Convert.ToInt64(this.Text, m_base);
			}
		} // NumberAsLong

		/// <summary>
		/// Returns a strongly-typed unsigned long value of the numbers in the TNumericTextBox taking the current base into consideration.
		/// </summary>
		public ulong NumberAsULong
		{
			get
			{
				if (this.Text.Length == 0)
					return 0;
				else
					return Convert.ToUInt64(this.Text, m_base);
			}
		} // NumberAsULong

		/// <summary>
		/// Returns a strongly-typed byte value of the numbers in the TNumericTextBox taking the current base into consideration.
		/// </summary>
		public byte NumberAsByte
		{
			get
			{
				if (this.Text.Length == 0)
					return 0;
				else
					return Convert.ToByte(this.Text, m_base);
			}
		} // NumberAsByte

		/// <summary>
		/// Gets or sets whether the existing number text should be converted to the new base when it is set.
		/// </summary>
		/// <remarks>If set false, all existing text will be cleared when the base is changed</remarks>
		public bool ConvertExistingText
		{
			get {return m_convertExistingText;}
			set {m_convertExistingText = value;}
		}

		// Constructors
		/// <summary>
		/// Default constructor.
		/// The base is assumed to be 10 and the current text is converted when the base is changed
		/// </summary>
		public TNumericTextBox() : base()
		{
			m_base = 10;
			m_convertExistingText = true;

			// Create the filter expression for the current base
			CreateFilterExpression();
		}

		/// <summary>
		/// Constructor taking a number system/base base
		/// </summary>
		/// <param name="numBase">The number system to work on</param>
		/// <remarks>The current text is converted when the base is changed</remarks>
		public TNumericTextBox(int numBase) : base()
		{
			// The base is not checked here, so an unsupported value gets a null filter from
			// CreateFilterExpression.
			m_base = numBase;
			m_convertExistingText  = true;

			// Create the filter expression for the current base
			CreateFilterExpression();
		}

		/// <summary>
		/// Constructor taking a flag that indicates whether the current text should be converted
		/// to the new base when the base is changed
		/// </summary>
		/// <param name="convertCurrentText">true is the existing text should be converted to the new base when there is a base change</param>
		public TNumericTextBox(bool convertCurrentText) : base()
		{
			m_base = 10;
			m_convertExistingText = convertCurrentText;

			// Create the filter expression for the current base
			CreateFilterExpression();
		}

		/// <summary>
		/// Constructor taking a flag that indicates whether the current text should be converted
		/// to the new base when the base is changed and the default number system/base/
		/// </summary>
		/// <param name="numBase">The number system to work on</param>
		/// <param name="convertCurrentText">true is the existing text should be converted to the new base when there is a base change</param>
		public TNumericTextBox(int numBase, bool convertCurrentText) : base()
		{
			m_base = numBase;
			m_convertExistingText = convertCurrentText;

			// Create the filter expression for the current base
			CreateFilterExpression();
		}

		// Methods
		/// <summary>
		/// Checks if the specified number system is handled by the control.
		/// </summary>
		/// <param name="numBase">The number syetem to verify against the control</param>
		/// <returns>true if the base is supported, otherwise false</returns>
		protected virtual bool IsValidBase(int numBase)
		{
			switch (numBase)
			{
				case 2: 
				case 8:
				case 10:
				case 16:
					return true;
				default:
					return false;
			}
		} // IsValidBase

		/// <summary>
		/// Creates a Regex expression depending on the specified number system.
		/// </summary>
		protected virtual void CreateFilterExpression()
		{
			string expr = null;
			switch (m_base)
			{
				case 2: 
					expr = BASE_2_EXPR;
					break;
				case 8:
					expr = BASE_8_EXPR;
					break;
				case 10:
					expr = BASE_10_EXPR;
					break;
				case 16:
					expr = BASE_16_EXPR;
					break;
				// An unsupported base leaves expr null and passes it to CreateFilter.
				default: break;
			}
			CreateFilter(expr);
		} // CreateFilterExpression

		/// <summary>
		/// Handles the switching of bases and optionally converts the text to the new base.
		/// </summary>
		/// <param name="newBase">The new number system/base to be handled by the control.</param>
		protected virtual void ChangeBase(int newBase)
		{
			// If the old text shouldn't be converted to the new base, then clear the whole TextBox
			if (!m_convertExistingText)
				this.Clear();
			
			// We need to keep the old base temporarily so that we can convert the old number
			int lastBase = m_base;
			
			// Update the current base to be the new base
			m_base = newBase;

			// Create a new Regex expression based on the new base
			CreateFilterExpression();
			
			// Convert the existing number, if there is one
			if (this.Text.Length > 0)
			{
				try
				{
					// Parsing as a 64-bit value in the old base, e.g. "FF" in base 16 becomes 255
					// and then "11111111" in base 2.
					long t = Convert.ToInt64(this.Text, lastBase);
					// Upper-casing keeps hex digits A-F consistent with the text SetDefaultText
					// produces.
					this.Text = Convert.ToString(t, m_base).ToUpper();
				}
				catch (OverflowException ex)
				{
					// The base has already switched to newBase here, so the control stays in the
					// new base with the old text.
					throw new Exception("Overflow while converting current text in base " + lastBase.ToString() + " to base " + newBase.ToString(), ex);
				}
			}
		} // ChangeBase

		/// <summary>
		/// Sets the Text of the TNumericTextBox to all valid values for the base currently
		/// in use, if the string for the base is known.
		/// </summary>
		public override void SetDefaultText()
		{
			switch (m_base)
			{
				case 2:
					this.Text = "01";
					break;
				case 8:
					this.Text = "01234567";
					break;
				case 10:
					this.Text = "0123456789";
					break;
				case 16:
					this.Text = "0123456789ABCDEF";
					break;
				default: 
					break;
			}
		} // SetDefaultText

		/// <summary>
		/// Returns a string array containing all properties that are to be available when
		/// in design-time mode.  These properties are passed through the PropertyChanged event
		/// args object.
		/// </summary>
		/// <returns>Returns a string array containing the properties to expose in design mode.</returns>
		public override string[] DesignModeProperties()
		{
			// Only Base is exposed in design mode; ConvertExistingText is not listed.
			return new string[] {"Base"};
		}
	} // NumericTextBox
} // Peldevio.ApplicationBlocks.FormsAndControls
