/*
 * Dialog that asks for one of three media types and exposes the choice through SourceType once it
 * is closed with OK or Cancel, whose DialogResult settings end the modal loop. Each radio button's
 * CheckedChanged handler recomputes the value from whichever button is checked.
 */
namespace Peldevio.Ixtavo.GUI {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class TMiscSourceTypeSelection : System.Windows.Forms.Form {
        private MiscSourceTypes m_sourceType;
        public MiscSourceTypes SourceType {
            get { return m_sourceType; }
        }


        private System.Windows.Forms.Label m_sourcTypeLabel;
        private System.Windows.Forms.RadioButton m_datRadioButton;
        private System.Windows.Forms.RadioButton m_tapeRadioButton;
        private System.Windows.Forms.RadioButton m_miniDiscRadionButton;
        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_cancelButton;
        private System.ComponentModel.Container components = null;


        public TMiscSourceTypeSelection() {
            InitializeComponent();

            // Checking DAT here raises CheckedChanged, so SourceType already holds DAT if the user
            // changes nothing.
            m_datRadioButton.Checked = true;
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.m_sourcTypeLabel = new System.Windows.Forms.Label();
            this.m_datRadioButton = new System.Windows.Forms.RadioButton();
            this.m_tapeRadioButton = new System.Windows.Forms.RadioButton();
            this.m_miniDiscRadionButton = new System.Windows.Forms.RadioButton();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_sourcTypeLabel
            // 
            this.m_sourcTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_sourcTypeLabel.Location = new System.Drawing.Point(52, 32);
            this.m_sourcTypeLabel.Name = "m_sourcTypeLabel";
            this.m_sourcTypeLabel.Size = new System.Drawing.Size(168, 23);
            this.m_sourcTypeLabel.TabIndex = 0;
            this.m_sourcTypeLabel.Text = "Select Specific Source Type :";
            this.m_sourcTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_datRadioButton
            // 
            this.m_datRadioButton.Location = new System.Drawing.Point(84, 72);
            this.m_datRadioButton.Name = "m_datRadioButton";
            this.m_datRadioButton.TabIndex = 1;
            this.m_datRadioButton.Text = "DAT";
            this.m_datRadioButton.CheckedChanged += new System.EventHandler(this.m_datRadioButton_CheckedChanged);
            // 
            // m_tapeRadioButton
            // 
            this.m_tapeRadioButton.Location = new System.Drawing.Point(84, 104);
            this.m_tapeRadioButton.Name = "m_tapeRadioButton";
            this.m_tapeRadioButton.TabIndex = 2;
            this.m_tapeRadioButton.Text = "Tape";
            this.m_tapeRadioButton.CheckedChanged += new System.EventHandler(this.m_tapeRadioButton_CheckedChanged);
            // 
            // m_miniDiscRadionButton
            // 
            this.m_miniDiscRadionButton.Location = new System.Drawing.Point(84, 136);
            this.m_miniDiscRadionButton.Name = "m_miniDiscRadionButton";
            this.m_miniDiscRadionButton.TabIndex = 3;
            this.m_miniDiscRadionButton.Text = "Mini Disc";
            this.m_miniDiscRadionButton.CheckedChanged += new System.EventHandler(this.m_miniDiscRadionButton_CheckedChanged);
            // 
            // m_okButton
            // 
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Location = new System.Drawing.Point(47, 208);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.TabIndex = 4;
            this.m_okButton.Text = "OK";
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Location = new System.Drawing.Point(151, 208);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.TabIndex = 5;
            this.m_cancelButton.Text = "Cancel";
            // 
            // TMiscSourceTypeSelection
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(272, 245);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_miniDiscRadionButton);
            this.Controls.Add(this.m_tapeRadioButton);
            this.Controls.Add(this.m_datRadioButton);
            this.Controls.Add(this.m_sourcTypeLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TMiscSourceTypeSelection";
            this.Text = "Source Type Selection";
            this.ResumeLayout(false);

        }

        private void m_datRadioButton_CheckedChanged(object sender, System.EventArgs e) {
            ProcessChecks();
        }

        private void m_tapeRadioButton_CheckedChanged(object sender, System.EventArgs e) {
            ProcessChecks();
        }

        private void m_miniDiscRadionButton_CheckedChanged(object sender, System.EventArgs e) {
            ProcessChecks();
        }


        //
        // M E T H O D S
        //

        private void ProcessChecks() {
            // Switching buttons fires CheckedChanged on both the old and the new button; reading
            // the current checked state rather than the sender gives the same result either way.
            // If none is checked, the previous value stays.
            if(m_datRadioButton.Checked) {
                m_sourceType = MiscSourceTypes.DAT;
            }
            else if(m_tapeRadioButton.Checked) {
                m_sourceType = MiscSourceTypes.Tape;
            }
            else if(m_miniDiscRadionButton.Checked) {
                m_sourceType = MiscSourceTypes.MiniDisc;
            }
        }
    }
}
