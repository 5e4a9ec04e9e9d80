/*
 * Lets the user send a test of one RC5 command, or of a whole command set, through one or more IR
 * translators on a serial port, and then records whether the user says it worked. The constructor
 * checks and stores its inputs and builds one tab per device id, each holding a
 * TDeviceOutputControl. Those check boxes, and the test number box, drive ProcessTestButton. A
 * click on Test makes a TIrTranslator for each tab that has checked outputs and disables the form
 * until that translator's TestCommandSent or CommStatus event arrives, or until an error handler
 * runs. The caller reads TestSuccessful after the Close button, which returns DialogResult.OK,
 * ends the dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Peldevio.Ixtavo.UploadInterfaces;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.SerialIO;

namespace Peldevio.Ixtavo.Extensions
{
    /// <summary>
    /// An extension of the main TestCommandForm to allow testing of an RC5 command
	/// through any KitchenTable IR Translator
    /// </summary>
    public class TRc5TestForm : System.Windows.Forms.Form 
    {
        /// <summary>
        /// False until the user confirms a test as successful.
        /// </summary>
        public bool TestSuccessful
        {
            get	{ return m_testSuccessful; }
        }

        private System.Windows.Forms.Button m_closeButton;
        private System.Windows.Forms.Label m_testNumberLabel;
        private Peldevio.ApplicationBlocks.FormsAndControls.TNumericTextBox m_testNumTextBox;
        private System.Windows.Forms.Button m_testButton;
        private System.Windows.Forms.GroupBox m_statusGroup;
        private System.Windows.Forms.Label m_statusLabel;
        private System.Windows.Forms.Label m_commandNameLabel;
        private System.Windows.Forms.Label m_commandLabel;
        private System.Windows.Forms.GroupBox m_irTranslatorGroup;
        private System.Windows.Forms.TabControl m_irTranslatorTab;
        private System.Windows.Forms.Label m_commandSetLabel;
        private System.Windows.Forms.Label m_cmdSetText;

		/// <summary>
		/// Null means the whole command set is tested. NeedsNumber and the Test click handler both
		/// branch on this.
		/// </summary>
		private TRc5Command m_rc5Command;
		private TCommandSet m_commandSet;
		/// <summary>
		/// Passed unchanged to TIrTranslator.TestCommand. An empty or null list of schemes also
		/// keeps the number box disabled.
		/// </summary>
		private ArrayList m_numberSchemes;
		private ArrayList m_numberDefs;
		/// <summary>
		/// Device ids in the same order as the tab pages, so tab index x and m_irDevices[x] refer
		/// to the same translator.
		/// </summary>
		private ArrayList m_irDevices;
		/// <summary>
		/// Serial port number given to every TIrTranslator this form creates, for both tests and
		/// resets.
		/// </summary>
		private int m_commPort;
        private System.Windows.Forms.GroupBox m_irTranslatorsGroup;
        private System.Windows.Forms.Button m_resetButton;
		/// <summary>
		/// Holds only the user's answer to the last completed test, not any status reported by the
		/// translator.
		/// </summary>
		private bool m_testSuccessful;
        private System.ComponentModel.Container components = null;


		/// <summary>
		/// Test an RC5 command
		/// </summary>
		public TRc5TestForm( TRc5Command cmd, TCommandSet cmdSet, ArrayList numSchemes, ArrayList numberDefs, int commPort, string[] deviceIds ) 
		{
			// A null cmd is allowed and means the whole command set is tested, but the set itself
			// is required.
			if( cmdSet == null )
			{
				throw new System.ArgumentNullException("cmdSet", "Must provide a command set" );
			}

			// At least one device id is required, so the tab control always has a page.
			if( deviceIds == null || deviceIds.Length == 0 )
			{
				throw new System.ArgumentOutOfRangeException("deviceIds", "No IR Translator outputs available" );
			}

			m_rc5Command = cmd;
			m_commandSet = cmdSet;
			m_numberSchemes = numSchemes;
			m_numberDefs = numberDefs;

			m_commPort = commPort;
			// Copies the ids into a list that can be indexed by tab position in
			// m_testButton_Click.
			m_irDevices = new ArrayList();
			m_irDevices.AddRange( deviceIds );

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must run after InitializeComponent creates the tab control and before
			// ProcessTestButton reads its pages.
			SetupDevicesTab();
			// Applies the rules once to the starting state, before the user has touched any
			// control.
			ProcessTestButton();
			ProcessNumberBox();
			
			if( m_rc5Command != null )
			{
				m_commandLabel.Text = m_rc5Command.Name;
			}
			else
			{
				m_commandLabel.Text = "Testing a command set";
			}

			m_statusLabel.Text = "Not Tested";
			m_testSuccessful = false;
			// Shows the set's Number whether a single command or the whole set is being tested.
			m_cmdSetText.Text = m_commandSet.Number;
		}


		/// <summary>
		/// Builds one tab page per id, in list order, and titles it with the id. The reset handler
		/// later reads that title back as the translator's device id.
		/// </summary>
		private void SetupDevicesTab()
		{
			foreach( string id in m_irDevices )
			{
				// Add to the tabbed control
				TabPage t = new TabPage( id );
				TDeviceOutputControl dev = new TDeviceOutputControl();
				dev.Dock = DockStyle.Fill;

				t.Controls.Add( dev );
				m_irTranslatorTab.Controls.Add( t );

				// Every child of a TDeviceOutputControl must be a CheckBox, or this cast throws.
				foreach( CheckBox check in dev.Controls )
				{
					// Each toggle of an output re-runs the enabling rule for the Test button.
					check.Click += new EventHandler( OutputClicked );
				}
			}
		}


		private void ProcessTestButton()
		{
			// Test is enabled only when a needed test number is present and at least one output on
			// any tab is checked.
			m_testButton.Enabled = false; 

			// For example, if the command has a NumberFollows item and the box is empty, Test
			// stays disabled no matter which outputs are checked.
			if( NeedsNumber() && m_testNumTextBox.Text.Length == 0 )
			{
				return;
			}

			foreach( TabPage t in m_irTranslatorTab.TabPages )
			{
				// Relies on SetupDevicesTab putting exactly one TDeviceOutputControl on each page,
				// as the first control.
				TDeviceOutputControl ctrl = (TDeviceOutputControl)t.Controls[0];
				foreach( CheckBox check in ctrl.Controls )
				{
					if( check.Checked )
					{
						m_testButton.Enabled = true;
						// Exits only the inner loop; once enabled, nothing in this method clears
						// it again.
						break;
					}
				}
			}
		}


        /// <summary>
        /// Called only from the constructor. The command and the schemes are not reassigned
        /// afterwards, so the box's state is fixed for the life of the form.
        /// </summary>
        private void ProcessNumberBox()
        {
            // The number box is usable only when number schemes exist and some item in the
            // command's IR sequence has NumberFollows set.
            if( m_numberSchemes != null && m_numberSchemes.Count > 0 && NeedsNumber() )
            {
                m_testNumTextBox.Enabled = true;
            }
            else
            {
                m_testNumTextBox.Enabled = false;
            }
        }


        /// <summary>
        /// Returns true at the first NumberFollows item. Returns false for a whole-set test (null
        /// command) or for a command with no such item.
        /// </summary>
        private bool NeedsNumber()
        {
            if( m_rc5Command != null )
            {
                foreach( TIrSequenceItem item in m_rc5Command.IrSequence )
                {
                    if( item.NumberFollows )
                    {
                        return true;
                    }
                }
            }

            return false;
        }


		private void OutputClicked( object sender, EventArgs e )
		{
			ProcessTestButton();
		}


		/// <summary>
		/// Sends the test on every tab that has at least one checked output. Each send reports back
		/// through its own TestCommandSent or CommStatus handler.
		/// </summary>
		private void m_testButton_Click(object sender, System.EventArgs e)
		{
			m_statusLabel.Text = "Sending ...";
			// The form stays disabled until TestCommandSent, CommStatus or one of the catch blocks
			// below re-enables it.
			Enabled = false;
			Cursor = Cursors.WaitCursor;

			// Tab index x matches m_irDevices[x] because SetupDevicesTab adds the pages in list
			// order.
			for( int x = 0; x < m_irTranslatorTab.TabCount; x++  )
			{
				TabPage t = m_irTranslatorTab.TabPages[x];
				System.Text.StringBuilder outputs = new System.Text.StringBuilder();

				foreach( CheckBox check in t.Controls[0].Controls )
				{
					if( check.Checked ) 
					{
						// Uses the check box's text as the output identifier in the list sent to
						// the translator.
						outputs.Append( check.Text + "," );
					}
				}

				if( outputs.Length > 0 )
				{
					// Drops the trailing comma, so checked outputs 1 and 3 give "1,3" rather than
					// "1,3,".
					outputs.Remove( outputs.Length - 1, 1 );
					// Handlers are attached before the test starts, so a reply that comes at once
					// still reaches this form.
					TIrTranslator translator = new TIrTranslator((string)m_irDevices[x], m_commPort, outputs.ToString() );
                    translator.TestCommandSent += new TIrTranslator.TestCommandDelegate( TestCommandSent );
                    translator.StatusUpdate += new UploadStatusEventHandler( CommStatus );

					try
                    {
						// A non-null command gives a single-command test with the optional number.
						// Otherwise the whole set is sent.
						if( m_rc5Command != null && m_commandSet != null )
						{
							// -1 is passed when no test number was entered.
							int cmdNumber = -1;
							if( m_testNumTextBox.Text.Length > 0 )
							{
								// A bad or out-of-range number throws here and is reported by the
								// general handler below.
								cmdNumber = Convert.ToInt32( m_testNumTextBox.Text );
							}

							// For example, an empty box sends -1, and "12" sends 12.
							translator.TestCommand( m_commandSet, m_rc5Command, m_numberSchemes, m_numberDefs, cmdNumber );
						}
						else if( m_commandSet != null )
						{
							translator.TestCommand( m_commandSet );
						}
						else
						{
							MessageBox.Show( "Must have a command set or RC5 command to test" );
						}
					}
					catch( TPortInUseException )
					{
						// Each serial error restores the form and cursor itself, because no
						// translator event will follow a failed start.
						MessageBox.Show( "The serial port is already in use", "Test Command Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
						Enabled = true;
						Cursor = Cursors.Default;
						// A port failure stops sending to the remaining translators.
						break;
					}
					catch( TInvalidPortNumberException )
					{
						MessageBox.Show( "The serial port specified is invalid for this machine", "Test Command Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
						Enabled = true;
						Cursor = Cursors.Default;
						break;
					}
					catch( TSerialPortException )
					{
						MessageBox.Show( "An error occurred while accssing the serial port", "Test Command Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
						Enabled = true;
						Cursor = Cursors.Default;
						break;
					}
					catch( Exception generalError )
					{
						MessageBox.Show( generalError.Message, "Test Command Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
						Enabled = true;
						Cursor = Cursors.Default;
						break;
					}
				}
			}
		}


		/// <summary>
		/// Handles a status event from the translator: shows its message, marks the send as failed
		/// and unlocks the form.
		/// </summary>
		private void CommStatus( object sender, TUploadStatusEventArgs e )
		{
			// The translator answers on its own thread; Mono, unlike Win32, does not pass window
			// calls over to the window's thread, so the handlers move there themselves.
			if( InvokeRequired )
			{
				Invoke( new UploadStatusEventHandler( CommStatus ), new object[] { sender, e } );
				return;
			}
			// Every status update from the translator is treated as a failed send.
			MessageBox.Show( e.Message, "Error Sending Test Command" );
			m_statusLabel.Text = "Failed to Send";
			Enabled = true;
            Cursor = Cursors.Default;
		}

       
		/// <summary>
		/// Runs when the translator reports that the test was sent. It asks the user to confirm the
		/// result and then unlocks the form.
		/// </summary>
		private void TestCommandSent( object sender, EventArgs e )
		{
			if( InvokeRequired )
			{
				// Re-enters this method on the form's thread, so the dialog and the control
				// updates happen there.
				Invoke( new TIrTranslator.TestCommandDelegate( TestCommandSent ), new object[] { sender, e } );
				return;
			}
			// The user's answer becomes TestSuccessful, replacing any earlier result.
			DialogResult res = MessageBox.Show( this, "Was the test successful?", "Test Result", MessageBoxButtons.YesNo, MessageBoxIcon.Question );

			if( res == DialogResult.Yes )
			{
				m_testSuccessful = true;
			}
			else
			{
				m_testSuccessful = false;
			}

			Enabled = true;
            Cursor = Cursors.Default;
			m_statusLabel.Text = "Test command sent";
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed components are released when disposing. Base Form cleanup always runs.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.m_closeButton = new System.Windows.Forms.Button();
            this.m_testNumberLabel = new System.Windows.Forms.Label();
            this.m_testNumTextBox = new Peldevio.ApplicationBlocks.FormsAndControls.TNumericTextBox();
            this.m_testButton = new System.Windows.Forms.Button();
            this.m_statusGroup = new System.Windows.Forms.GroupBox();
            this.m_statusLabel = new System.Windows.Forms.Label();
            this.m_commandNameLabel = new System.Windows.Forms.Label();
            this.m_commandLabel = new System.Windows.Forms.Label();
            this.m_irTranslatorGroup = new System.Windows.Forms.GroupBox();
            this.m_irTranslatorsGroup = new System.Windows.Forms.GroupBox();
            this.m_irTranslatorTab = new System.Windows.Forms.TabControl();
            this.m_commandSetLabel = new System.Windows.Forms.Label();
            this.m_cmdSetText = new System.Windows.Forms.Label();
            this.m_resetButton = new System.Windows.Forms.Button();
            this.m_statusGroup.SuspendLayout();
            this.m_irTranslatorGroup.SuspendLayout();
            this.m_irTranslatorsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_closeButton
            // 
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_closeButton.Location = new System.Drawing.Point(312, 176);
            this.m_closeButton.Name = "m_closeButton";
            this.m_closeButton.TabIndex = 0;
            this.m_closeButton.Text = "Close";
            // 
            // m_testNumberLabel
            // 
            this.m_testNumberLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_testNumberLabel.Location = new System.Drawing.Point(16, 112);
            this.m_testNumberLabel.Name = "m_testNumberLabel";
            this.m_testNumberLabel.Size = new System.Drawing.Size(80, 23);
            this.m_testNumberLabel.TabIndex = 1;
            this.m_testNumberLabel.Text = "Test Number :";
            this.m_testNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_testNumTextBox
            // 
            this.m_testNumTextBox.Location = new System.Drawing.Point(104, 112);
            this.m_testNumTextBox.Name = "m_testNumTextBox";
            this.m_testNumTextBox.Size = new System.Drawing.Size(56, 20);
            this.m_testNumTextBox.TabIndex = 2;
            this.m_testNumTextBox.Text = "";
            this.m_testNumTextBox.TextChanged += new System.EventHandler(this.m_testNumTextBox_TextChanged);
            // 
            // m_testButton
            // 
            this.m_testButton.Location = new System.Drawing.Point(208, 176);
            this.m_testButton.Name = "m_testButton";
            this.m_testButton.TabIndex = 3;
            this.m_testButton.Text = "&Test";
            this.m_testButton.Click += new System.EventHandler(this.m_testButton_Click);
            // 
            // m_statusGroup
            // 
            this.m_statusGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.m_statusLabel});
            this.m_statusGroup.Location = new System.Drawing.Point(208, 56);
            this.m_statusGroup.Name = "m_statusGroup";
            this.m_statusGroup.Size = new System.Drawing.Size(176, 56);
            this.m_statusGroup.TabIndex = 4;
            this.m_statusGroup.TabStop = false;
            this.m_statusGroup.Text = "Status";
            // 
            // m_statusLabel
            // 
            this.m_statusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_statusLabel.Location = new System.Drawing.Point(3, 16);
            this.m_statusLabel.Name = "m_statusLabel";
            this.m_statusLabel.Size = new System.Drawing.Size(170, 37);
            this.m_statusLabel.TabIndex = 0;
            this.m_statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // m_commandNameLabel
            // 
            this.m_commandNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_commandNameLabel.Location = new System.Drawing.Point(8, 8);
            this.m_commandNameLabel.Name = "m_commandNameLabel";
            this.m_commandNameLabel.TabIndex = 5;
            this.m_commandNameLabel.Text = "Command Name :";
            this.m_commandNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_commandLabel
            // 
            this.m_commandLabel.Location = new System.Drawing.Point(120, 8);
            this.m_commandLabel.Name = "m_commandLabel";
            this.m_commandLabel.Size = new System.Drawing.Size(88, 23);
            this.m_commandLabel.TabIndex = 6;
            this.m_commandLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_irTranslatorGroup
            // 
            this.m_irTranslatorGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                               this.m_irTranslatorsGroup,
                                                                                               this.m_testNumTextBox,
                                                                                               this.m_testNumberLabel});
            this.m_irTranslatorGroup.Location = new System.Drawing.Point(8, 56);
            this.m_irTranslatorGroup.Name = "m_irTranslatorGroup";
            this.m_irTranslatorGroup.Size = new System.Drawing.Size(184, 144);
            this.m_irTranslatorGroup.TabIndex = 7;
            this.m_irTranslatorGroup.TabStop = false;
            this.m_irTranslatorGroup.Text = "Test Settings";
            // 
            // m_irTranslatorsGroup
            // 
            this.m_irTranslatorsGroup.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                               this.m_irTranslatorTab});
            this.m_irTranslatorsGroup.Location = new System.Drawing.Point(3, 32);
            this.m_irTranslatorsGroup.Name = "m_irTranslatorsGroup";
            this.m_irTranslatorsGroup.Size = new System.Drawing.Size(178, 72);
            this.m_irTranslatorsGroup.TabIndex = 3;
            this.m_irTranslatorsGroup.TabStop = false;
            this.m_irTranslatorsGroup.Text = "IR Translator Outputs";
            // 
            // m_irTranslatorTab
            // 
            this.m_irTranslatorTab.Location = new System.Drawing.Point(3, 16);
            this.m_irTranslatorTab.Name = "m_irTranslatorTab";
            this.m_irTranslatorTab.SelectedIndex = 0;
            this.m_irTranslatorTab.Size = new System.Drawing.Size(172, 53);
            this.m_irTranslatorTab.TabIndex = 0;
            // 
            // m_commandSetLabel
            // 
            this.m_commandSetLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_commandSetLabel.Location = new System.Drawing.Point(216, 8);
            this.m_commandSetLabel.Name = "m_commandSetLabel";
            this.m_commandSetLabel.Size = new System.Drawing.Size(88, 23);
            this.m_commandSetLabel.TabIndex = 8;
            this.m_commandSetLabel.Text = "Command Set :";
            this.m_commandSetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_cmdSetText
            // 
            this.m_cmdSetText.Location = new System.Drawing.Point(312, 8);
            this.m_cmdSetText.Name = "m_cmdSetText";
            this.m_cmdSetText.Size = new System.Drawing.Size(72, 23);
            this.m_cmdSetText.TabIndex = 9;
            this.m_cmdSetText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_resetButton
            // 
            this.m_resetButton.Location = new System.Drawing.Point(208, 144);
            this.m_resetButton.Name = "m_resetButton";
            this.m_resetButton.TabIndex = 10;
            this.m_resetButton.Text = "&Reset IRT";
            this.m_resetButton.Click += new System.EventHandler(this.m_resetButton_Click);
            // 
            // TRc5TestForm
            // 
            this.AcceptButton = this.m_closeButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(392, 205);
            this.ControlBox = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_resetButton,
                                                                          this.m_cmdSetText,
                                                                          this.m_commandSetLabel,
                                                                          this.m_irTranslatorGroup,
                                                                          this.m_commandLabel,
                                                                          this.m_commandNameLabel,
                                                                          this.m_statusGroup,
                                                                          this.m_testButton,
                                                                          this.m_closeButton});
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TRc5TestForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "RC5 Command Tester";
            this.m_statusGroup.ResumeLayout(false);
            this.m_irTranslatorGroup.ResumeLayout(false);
            this.m_irTranslatorsGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Every edit re-checks the Test button, so the first digit typed can enable it and
        /// clearing the box disables it again.
        /// </summary>
        private void m_testNumTextBox_TextChanged(object sender, System.EventArgs e)
        {
            ProcessTestButton();
        }

        private void m_resetButton_Click(object sender, System.EventArgs e)
        {
            // Resets the translator named on the selected tab.
            try
            {
                // Uses the selected tab's title as the device id, with "1" as the output string.
                // The reset affects only that one translator, and no status events are subscribed
                // here.
                TIrTranslator translator = new TIrTranslator(m_irTranslatorTab.SelectedTab.Text, m_commPort, "1" );
                translator.ResetDevice();
            }
            catch( TPortInUseException )
            {
                MessageBox.Show( "The serial port is already in use", "Reset Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
            catch( TInvalidPortNumberException )
            {
                MessageBox.Show( "The serial port specified is invalid for this machine", "Reset Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
            catch( TSerialPortException )
            {
                MessageBox.Show( "An error occurred while accssing the serial port", "Reset Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }
    }
}
