/*
 * A row editor for one named mode, made of a check box, a name text box and a delete button. Each
 * edit copies the control's value into a field and raises ModeChanged, while the button raises
 * ModeDeleted. OriginalName keeps the constructor's name, so a caller can compare it with ModeName
 * after edits.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Editor
{
	public class TModeControl : System.Windows.Forms.UserControl
	{
        public event EventHandler ModeChanged;
        public event EventHandler ModeDeleted;

        public string OriginalName
        {
            get { return m_originalName; }
        }

        public string ModeName
        {
            get { return m_modeName; }
        }

        public bool Selected
        {
            get { return m_selected; }
        }
            
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.CheckBox m_selectedCheckBox;
        private System.Windows.Forms.TextBox m_modeTextBox;

        private string m_originalName;
        private string m_modeName;
        private System.Windows.Forms.Button m_deleteButton;
        private bool m_selected;

		public TModeControl( string modeName, bool selected )
		{
			InitializeComponent();

            m_modeName = modeName;
            m_selected = selected;
            m_originalName = modeName;

            // These assignments can run the change handlers, but no caller can have subscribed
            // yet, so no ModeChanged reaches anyone from the constructor.
            m_selectedCheckBox.Checked = m_selected;
            m_modeTextBox.Text = m_modeName;
        }

        protected override void Dispose( bool disposing )
        {
			if( disposing )
				if (components != null)
					components.Dispose();
			base.Dispose( disposing );
        }

        /// <summary>
        /// Shared by both edit handlers, so ModeChanged fires on every keystroke and every check
        /// toggle, not once per finished edit.
        /// </summary>
        private void Modified()
        {
            if (ModeChanged != null)
                ModeChanged(this, new EventArgs());
        }

        private void InitializeComponent()
        {
            this.m_selectedCheckBox = new System.Windows.Forms.CheckBox();
            this.m_modeTextBox = new System.Windows.Forms.TextBox();
            this.m_deleteButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_selectedCheckBox
            // 
            this.m_selectedCheckBox.Location = new System.Drawing.Point(8, 0);
            this.m_selectedCheckBox.Name = "m_selectedCheckBox";
            this.m_selectedCheckBox.Size = new System.Drawing.Size(16, 24);
            this.m_selectedCheckBox.TabIndex = 0;
            this.m_selectedCheckBox.CheckedChanged += new System.EventHandler(this.m_selectedCheckBox_CheckedChanged);
            // 
            // m_modeTextBox
            // 
            this.m_modeTextBox.Location = new System.Drawing.Point(24, 2);
            this.m_modeTextBox.Name = "m_modeTextBox";
            this.m_modeTextBox.TabIndex = 1;
            this.m_modeTextBox.Text = "";
            this.m_modeTextBox.TextChanged += new System.EventHandler(this.m_modeTextBox_TextChanged);
            // 
            // m_deleteButton
            // 
            this.m_deleteButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_deleteButton.Location = new System.Drawing.Point(128, 4);
            this.m_deleteButton.Name = "m_deleteButton";
            this.m_deleteButton.Size = new System.Drawing.Size(40, 16);
            this.m_deleteButton.TabIndex = 2;
            this.m_deleteButton.Text = "Delete";
            this.m_deleteButton.Click += new System.EventHandler(this.m_deleteButton_Click);
            // 
            // TModeControl
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.m_deleteButton,
                                                                          this.m_modeTextBox,
                                                                          this.m_selectedCheckBox});
            this.Name = "TModeControl";
            this.Size = new System.Drawing.Size(176, 24);
            this.ResumeLayout(false);

        }

        private void m_selectedCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            m_selected = m_selectedCheckBox.Checked;
            Modified();
        }

        private void m_modeTextBox_TextChanged(object sender, System.EventArgs e)
        {
            m_modeName = m_modeTextBox.Text;
            Modified();
        }

        private void m_deleteButton_Click(object sender, System.EventArgs e)
        {
            if( ModeDeleted != null )
                ModeDeleted( this, e );
        }
        
        /// <summary>
        /// Only moves keyboard focus to the name box, leaving its text and selection unchanged.
        /// </summary>
        public void BeginEdit()
        {
            m_modeTextBox.Focus();
        }
    }
}
