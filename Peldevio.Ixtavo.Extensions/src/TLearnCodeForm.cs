/*
 * Runs a modal dialog that learns one infrared code through a translator on the given comm port
 * and stores it in the caller's list of learned codes under a name forced to start with "L_".
 * Typing a name looks for an existing code with that name; if one is found, its flags are shown
 * and it is marked as the code to replace. Pressing Learn disables the form, and the
 * EnabledChanged handler then creates the translator and starts learning. The CodeLearned callback
 * re-enables the form and either adds a new item or updates the marked one. Only after a
 * successful learn can the Test button resend the code.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Extensions {
    public class TLearnCodeForm:Form {
        private System.Windows.Forms.TextBox m_IRCodeNameTextBox;
        /// <summary>
        /// Result exposed through LearnedCode: null until a learn succeeds, and set back to null
        /// when a later learn fails.
        /// </summary>
        private TIrSequenceCodeItem m_learnedCode;
        private System.Windows.Forms.Label m_IRCodeNameLabel;
        private System.Windows.Forms.GroupBox m_statusGroupBox;
        private System.Windows.Forms.Label m_statusLabel ;
        private System.Windows.Forms.Label m_infoLabel;
        private System.Windows.Forms.Button m_learnButton;
        private System.Windows.Forms.CheckBox m_numberFollowsCheckbox;
        private System.Windows.Forms.CheckBox m_numberRepeatsCheckbox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The caller's own list, not a copy: new codes are added to it directly. Every element
        /// must be a TIrSequenceItem, or the foreach casts throw.
        /// </summary>
        private ArrayList m_learnedCodes;
        private System.Windows.Forms.CheckBox m_repeatableCheckBox;
        private System.Windows.Forms.Button m_CloseButton;
        private int m_commPort;
        private string[] m_deviceIds;
        private System.Windows.Forms.Button m_testButton;
        private TCommandSet m_commandSet;
        /// <summary>
        /// True only between hooking EnabledChanged and setting Enabled to false, so the handler
        /// starts learning once for each Learn click.
        /// </summary>
        private bool m_learning = false;
        private System.Windows.Forms.Label m_deviceLabel;
        private System.Windows.Forms.ComboBox m_deviceCombo;
        private TIrTranslator m_irTranslator;
        /// <summary>
        /// Existing item that the next successful learn updates in place; when null, a new item is
        /// created and added instead.
        /// </summary>
        private TIrSequenceCodeItem m_overrideCode;

        public TIrSequenceCodeItem LearnedCode {
            get{
                return m_learnedCode;
            }
        }

        public TLearnCodeForm(TCommandSet commandSet, string[] deviceIds, int commPort, 
                                    ArrayList learnedCodes)
        {
            // The device list must be non-empty because AddDevices selects index 0, and a comm
            // port of 0 is rejected. learnedCodes is not checked, but it must be non-null before
            // any name is typed.
            if(commandSet == null) {
                throw new ArgumentNullException("commandSet", "Must provide a command set");
            }
            if(deviceIds == null || deviceIds.Length == 0) {
                throw new ArgumentException("No devices specified", "deviceIds");
            }
            if(commPort == 0) {
                throw new ArgumentException("Invalid comm port specified", "commPort");
            }
            InitializeComponent();
            m_commandSet = commandSet;
            m_deviceIds = deviceIds;
            m_commPort = commPort;
            m_learnButton.Enabled = false;  // no name yet.
            m_learnedCodes = learnedCodes;
            AddDevices();
            // Runs while Number Follows is still unchecked, so Number Repeats starts cleared and
            // disabled.
            ProcessNumberChecks();
            m_IRCodeNameTextBox.Focus(); // for quicker use of tabbing through screens
        }

        /// <summary>
        /// Fills deviceCombo with the devices the user can learn a code for
        /// and sets the combo to the first device in the list.
        /// </summary>
        private void AddDevices() {
            m_deviceCombo.Items.AddRange(m_deviceIds);
            m_deviceCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.m_IRCodeNameTextBox = new System.Windows.Forms.TextBox();
            this.m_IRCodeNameLabel = new System.Windows.Forms.Label();
            this.m_statusGroupBox = new System.Windows.Forms.GroupBox();
            this.m_statusLabel = new System.Windows.Forms.Label();
            this.m_infoLabel = new System.Windows.Forms.Label();
            this.m_learnButton = new System.Windows.Forms.Button();
            this.m_CloseButton = new System.Windows.Forms.Button();
            this.m_repeatableCheckBox = new System.Windows.Forms.CheckBox();
            this.m_testButton = new System.Windows.Forms.Button();
            this.m_deviceLabel = new System.Windows.Forms.Label();
            this.m_deviceCombo = new System.Windows.Forms.ComboBox();
            this.m_numberFollowsCheckbox = new System.Windows.Forms.CheckBox();
            this.m_numberRepeatsCheckbox = new System.Windows.Forms.CheckBox();
            this.m_statusGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_IRCodeNameTextBox
            // 
            this.m_IRCodeNameTextBox.Location = new System.Drawing.Point(144, 16);
            this.m_IRCodeNameTextBox.Name = "m_IRCodeNameTextBox";
            this.m_IRCodeNameTextBox.Size = new System.Drawing.Size(120, 20);
            this.m_IRCodeNameTextBox.TabIndex = 0;
            this.m_IRCodeNameTextBox.Text = "";
            this.m_IRCodeNameTextBox.TextChanged += new System.EventHandler(this.m_IRCodeNameTextBox_TextChanged);
            // 
            // m_IRCodeNameLabel
            // 
            this.m_IRCodeNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_IRCodeNameLabel.Location = new System.Drawing.Point(40, 16);
            this.m_IRCodeNameLabel.Name = "m_IRCodeNameLabel";
            this.m_IRCodeNameLabel.Size = new System.Drawing.Size(104, 23);
            this.m_IRCodeNameLabel.TabIndex = 4;
            this.m_IRCodeNameLabel.Text = "IR Code Name:";
            // 
            // m_statusGroupBox
            // 
            this.m_statusGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                           this.m_statusLabel});
            this.m_statusGroupBox.Location = new System.Drawing.Point(8, 200);
            this.m_statusGroupBox.Name = "m_statusGroupBox";
            this.m_statusGroupBox.Size = new System.Drawing.Size(184, 56);
            this.m_statusGroupBox.TabIndex = 6;
            this.m_statusGroupBox.TabStop = false;
            this.m_statusGroupBox.Text = "Status";
            // 
            // m_statusLabel
            // 
            this.m_statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_statusLabel.Location = new System.Drawing.Point(16, 24);
            this.m_statusLabel.Name = "m_statusLabel";
            this.m_statusLabel.Size = new System.Drawing.Size(152, 24);
            this.m_statusLabel.TabIndex = 7;
            this.m_statusLabel.Text = "Waiting...";
            this.m_statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // m_infoLabel
            // 
            this.m_infoLabel.Location = new System.Drawing.Point(16, 144);
            this.m_infoLabel.Name = "m_infoLabel";
            this.m_infoLabel.Size = new System.Drawing.Size(256, 40);
            this.m_infoLabel.TabIndex = 7;
            this.m_infoLabel.Text = "Press the Learn button, point the remote control at the IR device and press the k" +
                "ey to be learned. It may take 10-15 seconds to learn the code";
            // 
            // m_learnButton
            // 
            this.m_learnButton.Location = new System.Drawing.Point(296, 112);
            this.m_learnButton.Name = "m_learnButton";
            this.m_learnButton.TabIndex = 8;
            this.m_learnButton.Text = "Learn";
            this.m_learnButton.Click += new System.EventHandler(this.m_learnButton_Click);
            // 
            // m_CloseButton
            // 
            this.m_CloseButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_CloseButton.Location = new System.Drawing.Point(296, 232);
            this.m_CloseButton.Name = "m_CloseButton";
            this.m_CloseButton.TabIndex = 9;
            this.m_CloseButton.Text = "Close";
            this.m_CloseButton.Click += new System.EventHandler(this.m_CloseButton_Click);
            // 
            // m_repeatableCheckBox
            // 
            this.m_repeatableCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_repeatableCheckBox.Location = new System.Drawing.Point(28, 48);
            this.m_repeatableCheckBox.Name = "m_repeatableCheckBox";
            this.m_repeatableCheckBox.Size = new System.Drawing.Size(88, 24);
            this.m_repeatableCheckBox.TabIndex = 10;
            this.m_repeatableCheckBox.Text = "Repeatable";
            // 
            // m_testButton
            // 
            this.m_testButton.Enabled = false;
            this.m_testButton.Location = new System.Drawing.Point(296, 152);
            this.m_testButton.Name = "m_testButton";
            this.m_testButton.TabIndex = 11;
            this.m_testButton.Text = "Test Code";
            this.m_testButton.Click += new System.EventHandler(this.m_testButton_Click);
            // 
            // m_deviceLabel
            // 
            this.m_deviceLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_deviceLabel.Location = new System.Drawing.Point(64, 88);
            this.m_deviceLabel.Name = "m_deviceLabel";
            this.m_deviceLabel.Size = new System.Drawing.Size(72, 23);
            this.m_deviceLabel.TabIndex = 12;
            this.m_deviceLabel.Text = "IR Device :";
            this.m_deviceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_deviceCombo
            // 
            this.m_deviceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_deviceCombo.Location = new System.Drawing.Point(144, 89);
            this.m_deviceCombo.Name = "m_deviceCombo";
            this.m_deviceCombo.Size = new System.Drawing.Size(121, 21);
            this.m_deviceCombo.TabIndex = 13;
            // 
            // m_numberFollowsCheckbox
            // 
            this.m_numberFollowsCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_numberFollowsCheckbox.Location = new System.Drawing.Point(124, 48);
            this.m_numberFollowsCheckbox.Name = "m_numberFollowsCheckbox";
            this.m_numberFollowsCheckbox.Size = new System.Drawing.Size(112, 24);
            this.m_numberFollowsCheckbox.TabIndex = 14;
            this.m_numberFollowsCheckbox.Text = "Number Follows";
            this.m_numberFollowsCheckbox.CheckedChanged += new System.EventHandler(this.m_numberFollowsCheckbox_CheckedChanged);
            // 
            // m_numberRepeatsCheckbox
            // 
            this.m_numberRepeatsCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_numberRepeatsCheckbox.Location = new System.Drawing.Point(244, 48);
            this.m_numberRepeatsCheckbox.Name = "m_numberRepeatsCheckbox";
            this.m_numberRepeatsCheckbox.Size = new System.Drawing.Size(112, 24);
            this.m_numberRepeatsCheckbox.TabIndex = 15;
            this.m_numberRepeatsCheckbox.Text = "Number Repeats";
            // 
            // TLearnCodeForm
            // 
            this.AcceptButton = this.m_CloseButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(384, 266);
            this.ControlBox = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_numberRepeatsCheckbox,
                                                                          this.m_numberFollowsCheckbox,
                                                                          this.m_deviceCombo,
                                                                          this.m_deviceLabel,
                                                                          this.m_testButton,
                                                                          this.m_repeatableCheckBox,
                                                                          this.m_CloseButton,
                                                                          this.m_learnButton,
                                                                          this.m_infoLabel,
                                                                          this.m_statusGroupBox,
                                                                          this.m_IRCodeNameLabel,
                                                                          this.m_IRCodeNameTextBox});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TLearnCodeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Learn IR Code";
            this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
            this.m_statusGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #region UI Event Code

        private void m_CloseButton_Click(object sender, System.EventArgs e) {
            Close();
        }
        /// <summary> Checks that the proposed name of the learned code is
        /// valid and doesn't already exist as a learned code
        /// </summary>
        /// <param name="codeName"> Proposed name</param>
        /// <returns> true if name is acceptable </returns>
        private bool CodeNameValid(string codeName) {
            // Compares names ignoring case and skips list entries that are not code items; "l_TV"
            // clashes with "L_tv".
            foreach(TIrSequenceItem obj in m_learnedCodes) {
                if(obj is TIrSequenceCodeItem) {
                    TIrSequenceCodeItem codeItem = (TIrSequenceCodeItem)obj;
                    if(string.Compare(codeItem.Name, codeName, true) == 0) {
                        return false;
                    }
                }
            }
            return true;
        }

        private void m_learnButton_Click(object sender, System.EventArgs e) {
            // see if we are overwriting an existing code
            if(m_overrideCode != null) {
                DialogResult result = MessageBox.Show(this, "Do you wish to replace this learned code?",
                    "Replace Learned Code", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if(result != DialogResult.Yes) {
                    return;
                }
            }
            m_statusLabel.Text = "Learning...";
            // Refresh repaints the label at once, so "Learning..." is visible before the form is
            // disabled.
            m_statusLabel.Refresh();
            try {
                // Setting Enabled to false raises EnabledChanged right away, so
                // DisableFormAndLearnCode runs inside this try. The finally block then unhooks the
                // handler, which keeps later enable changes from starting another learn.
                this.EnabledChanged += new EventHandler(this.DisableFormAndLearnCode);
                m_learning = true;
                Enabled = false;
            }catch(Exception ex) {
                m_testButton.Enabled = false;
                m_statusLabel.Text = "Learning failed";
                MessageBox.Show(ex.Message, "Unknown Error");
                Enabled = true;
            }finally {
                m_learning = false;
                this.EnabledChanged -= new EventHandler(this.DisableFormAndLearnCode);
            }
        }

        private void DisableFormAndLearnCode(object sender, EventArgs e) {
            // The flag ignores EnabledChanged events that Learn did not cause, such as the
            // re-enable in CodeLearned.
            if(m_learning) {
                m_learning = false;
                m_irTranslator = 
                    new TIrTranslator((string)(m_deviceCombo.SelectedItem), m_commPort,  "1");
                // The handler is hooked before LearnCode is called, so a result that arrives
                // straight away is not lost.
                m_irTranslator.CodeLearned += new TIrTranslator.LearnCodeDelegate(this.CodeLearned);
                m_irTranslator.LearnCode();
            }
        }

        private void CodeLearned(object sender, TLearnCodeEventArgs e) {
            // The translator answers on its own thread; Mono, unlike Win32, does not pass window
            // calls over to the window's thread, so the handler moves there itself.
            if(InvokeRequired) {
                Invoke(new TIrTranslator.LearnCodeDelegate(CodeLearned), new object[] {sender, e});
                return;
            }
            this.Enabled = true;
            // Empty or null data counts as a failed learn.
            if(e.Data != null && e.Data.Length > 0) {
                m_statusLabel.Text = "Learning complete";
                if(m_overrideCode == null) {
                    // The typed name is normalised again here, so it matches the key used by
                    // GetExistingLearnedCode.
                    m_learnedCode = new TIrSequenceCodeItem(GetFormattedName(m_IRCodeNameTextBox.Text),
                        e.Data, (long)300, m_repeatableCheckBox.Checked);
                    m_learnedCode.NumberFollows = this.m_numberFollowsCheckbox.Checked;
                    m_learnedCode.NumberRepeats = this.m_numberRepeatsCheckbox.Checked;
                    m_learnedCodes.Add(m_learnedCode);
                    // The new item becomes the override, so a second Learn under the same name
                    // asks to replace it and updates it instead of adding a duplicate.
                    m_overrideCode = m_learnedCode;
                }else {
                    m_overrideCode.Repeat = m_repeatableCheckBox.Checked;
                    m_overrideCode.NumberFollows = this.m_numberFollowsCheckbox.Checked;
                    m_overrideCode.NumberRepeats = this.m_numberRepeatsCheckbox.Checked;
                    m_overrideCode.Data = e.Data;
                }
                m_learnedCode = m_overrideCode;
                m_testButton.Enabled = true;
            }else {
                m_learnedCode = null;
                m_testButton.Enabled = false;
                m_statusLabel.Text = "Learning failed";
            }
        }

        private void m_IRCodeNameTextBox_TextChanged(object sender, System.EventArgs e) {
            // reset override code
            m_overrideCode = null;
            if(m_IRCodeNameTextBox.Text != null && m_IRCodeNameTextBox.Text.Length > 0) {
                // see if an existing learned code exists, in which case it would have been 
                // overwritten
                TIrSequenceCodeItem learnedCode = GetExistingLearnedCode
                    (GetFormattedName(m_IRCodeNameTextBox.Text));
                if(learnedCode != null) {
                    DisplayCodeData(learnedCode);
                    m_overrideCode = learnedCode;
                }else {
                    // With no match, the checkboxes fall back to the values of a freshly
                    // constructed item.
                    DisplayCodeData(new TIrSequenceCodeItem());
                }
                m_learnButton.Enabled = true;
            }else {
                m_learnButton.Enabled = false;
            }
        }

        private void DisplayCodeData(TIrSequenceCodeItem seqItem) {
            // Number Follows is set before Number Repeats. Its CheckedChanged handler may enable
            // or clear the Repeats box before the Repeats value is written.
            m_repeatableCheckBox.Checked = seqItem.Repeat;
            m_numberFollowsCheckbox.Checked = seqItem.NumberFollows;
            m_numberRepeatsCheckbox.Checked = seqItem.NumberRepeats;
        }

        private string GetFormattedName(string name) {
            // Adds "L_" exactly once, ignoring case. "tv" and "l_tv" both become "L_tv", and "L_"
            // alone stays "L_". A one-character name is returned unchanged.
            if(name.Length >= 2) {
                string prefix = name.Substring(0, 2);
                if(String.Compare(prefix, "L_", true) == 0) {
                    name = name.Substring(2);
                }
                return "L_" + name;
            }
            return name;
        }

        /// <summary>
        /// Uses the same case-insensitive match as CodeNameValid but returns the first matching
        /// code item, or null.
        /// </summary>
        private TIrSequenceCodeItem GetExistingLearnedCode(string name) {
            foreach(TIrSequenceItem obj in m_learnedCodes) {
                if(obj is TIrSequenceCodeItem) {
                    TIrSequenceCodeItem codeItem = (TIrSequenceCodeItem)obj;
                    if(string.Compare(codeItem.Name, name, true) == 0) {
                        return codeItem;
                    }
                }
            }
            return null;
        }

        private void m_testButton_Click(object sender, System.EventArgs e) {
            // The translator exists only after a learn has started; the button itself is enabled
            // only after a successful learn.
            if(m_irTranslator != null) {
                m_irTranslator.SendLastLearnedCode(300);
                MessageBox.Show("IR device instructed to send last learned command." +
                    System.Environment.NewLine + "Check the third party source for visual confirmation",
                    "Test Learned Code", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion

        private void m_numberFollowsCheckbox_CheckedChanged(object sender, EventArgs e) {
            ProcessNumberChecks();
        }

        /// <summary>
        /// The number repeats checkbox is disabled if the number follows checkbox is unchecked
        /// </summary>
        private void ProcessNumberChecks() {
            // Unchecking Number Follows also clears Number Repeats, so a code never keeps Repeats
            // set without Follows.
            if(this.m_numberFollowsCheckbox.Checked) {
                this.m_numberRepeatsCheckbox.Enabled = true;
            }else {
                m_numberRepeatsCheckbox.Checked = false;
                m_numberRepeatsCheckbox.Enabled = false;
            }
        }
    }
}
