/*
 * Shows one editable name/value row: a borderless text box for the name, a text box for the value
 * and a Delete button. Both text boxes copy their text into cached fields as it changes and raise
 * PropertyChanged, with the row as sender. Delete only raises PropertyDeleted, so the owner
 * decides what to remove.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Summary description for AdvancedPropertyControl.
	/// </summary>
	public class TAdvancedPropertyControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox m_propertyTextBox;
		private System.Windows.Forms.Button m_deleteButton;
		private System.Windows.Forms.TextBox m_propertyLabel;

		/// <summary>
		/// Cached copies of the two boxes, updated on every TextChanged, so PropertyName and
		/// PropertyValue never read the controls.
		/// </summary>
		string m_propertyName, m_propertyValue;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TAdvancedPropertyControl(string propertyName, string propertyValue)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_propertyName = propertyName;
			m_propertyValue = propertyValue;

			// These assignments fire the TextChanged handlers, but nothing can have subscribed
			// yet, so no PropertyChanged is raised while constructing.
			m_propertyLabel.Text = m_propertyName;
			m_propertyTextBox.Text = m_propertyValue;
		}

		//property change events
		public event System.EventHandler PropertyChanged;
		/// <summary>
		/// The row does not remove itself; a subscriber must take it out of its container.
		/// </summary>
		public event System.EventHandler PropertyDeleted;
		
		public string PropertyName
		{
			get
			{
				return(m_propertyName);
			}
		}

		public string PropertyValue
		{
			get
			{
				return(m_propertyValue);
			}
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
			this.m_propertyTextBox = new System.Windows.Forms.TextBox();
			this.m_deleteButton = new System.Windows.Forms.Button();
			this.m_propertyLabel = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// m_propertyTextBox
			// 
			this.m_propertyTextBox.Location = new System.Drawing.Point(176, 0);
			this.m_propertyTextBox.Name = "m_propertyTextBox";
			this.m_propertyTextBox.Size = new System.Drawing.Size(136, 20);
			this.m_propertyTextBox.TabIndex = 1;
			this.m_propertyTextBox.Text = "";
			this.m_propertyTextBox.TextChanged += new System.EventHandler(this.m_propertyTextBox_TextChanged);
			// 
			// m_deleteButton
			// 
			this.m_deleteButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_deleteButton.Location = new System.Drawing.Point(320, 4);
			this.m_deleteButton.Name = "m_deleteButton";
			this.m_deleteButton.Size = new System.Drawing.Size(48, 16);
			this.m_deleteButton.TabIndex = 2;
			this.m_deleteButton.Text = "Delete";
			this.m_deleteButton.Click += new System.EventHandler(this.m_deleteButton_Click);
			// 
			// m_propertyLabel
			// 
			this.m_propertyLabel.BackColor = System.Drawing.SystemColors.Control;
			this.m_propertyLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_propertyLabel.Location = new System.Drawing.Point(8, 4);
			this.m_propertyLabel.Name = "m_propertyLabel";
			this.m_propertyLabel.Size = new System.Drawing.Size(160, 13);
			this.m_propertyLabel.TabIndex = 3;
			this.m_propertyLabel.Text = "";
			this.m_propertyLabel.TextChanged += new System.EventHandler(this.m_propertyLabel_TextChanged);
			// 
			// TAdvancedPropertyControl
			// 
			this.Controls.Add(this.m_propertyLabel);
			this.Controls.Add(this.m_deleteButton);
			this.Controls.Add(this.m_propertyTextBox);
			this.Name = "TAdvancedPropertyControl";
			this.Size = new System.Drawing.Size(376, 24);
			this.ResumeLayout(false);
		}
		#endregion

		#region  --EVENT HANDLER METHODS--  

		/// <summary>
		/// Fires on every keystroke, so listeners see each intermediate value.
		/// </summary>
		private void m_propertyTextBox_TextChanged(object sender, System.EventArgs e)
		{
			m_propertyValue = m_propertyTextBox.Text;
			if(PropertyChanged != null)
				PropertyChanged(this, new EventArgs());
		}

		private void m_deleteButton_Click(object sender, System.EventArgs e)
		{
			if(PropertyDeleted != null)
				PropertyDeleted(this, new EventArgs());
		}

		private void m_propertyLabel_TextChanged(object sender, System.EventArgs e)
		{
			m_propertyName = m_propertyLabel.Text;
			if(PropertyChanged != null)
				PropertyChanged(this, new EventArgs());
		}
		#endregion
		
		/// <summary>
		/// Puts the cursor in the name box so a new row can be named at once.
		/// </summary>
		public void BeginEdit()
		{
			this.m_propertyLabel.Focus();
		}
	}
}
