/*
 * Binds one row of controls to a controller port: a number label, an Enabled check box, a Source
 * button and a name text box. Edits are written straight into the supplied port object as they
 * happen, and each change raises PortChanged so the owner can react. The Source button opens
 * TControllerPortSourceForm on the same port, passing the controller's main and local permissions.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Provides controls to edit the details of a <see cref="TControllerPort"/> object.
	/// </summary>
	public class TControllerPortControl : System.Windows.Forms.UserControl
	{
		#region Fields and Constructor

		private System.Windows.Forms.Label m_portNumberLabel;
		private System.Windows.Forms.CheckBox m_enabledCheckBox;
		private System.Windows.Forms.TextBox m_nameTextBox;
		private System.Windows.Forms.Button m_sourceButton;
		private System.ComponentModel.Container components = null;

		private TControllerDetails m_controller;
		private TControllerPort m_port;

		/// <summary>
		/// Creates a new instance of <see cref="TControllerPortControl"/> that is attached to the supplied <see cref="TControllerPort"/>.
		/// </summary>
		/// <param name="port">The <see cref="TControllerPort"/> attached to this control.</param>
		/// <param name="controller">The <see cref="TControllerDetails"/> attached to this control.</param>
		public TControllerPortControl(TControllerPort port, TControllerDetails controller)
		{
			InitializeComponent();
			m_port = port;
			m_controller = controller;
			// Setting these values fires the TextChanged and CheckedChanged handlers, which write
			// the same values back; PortChanged has no subscriber yet inside the constructor, so
			// no notification escapes.
			m_nameTextBox.Text = m_port.PortName;
			m_enabledCheckBox.Checked = m_port.Enabled;
			m_portNumberLabel.Text = m_port.PortNumber.ToString();
            
			EnableControls();
		}
		#endregion

		#region Disposer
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
		#endregion
		
		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.m_portNumberLabel = new System.Windows.Forms.Label();
			this.m_enabledCheckBox = new System.Windows.Forms.CheckBox();
			this.m_nameTextBox = new System.Windows.Forms.TextBox();
			this.m_sourceButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_portNumberLabel
			// 
			this.m_portNumberLabel.Name = "m_portNumberLabel";
			this.m_portNumberLabel.Size = new System.Drawing.Size(24, 24);
			this.m_portNumberLabel.TabIndex = 0;
			this.m_portNumberLabel.Text = "256";
			this.m_portNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_enabledCheckBox
			// 
			this.m_enabledCheckBox.Location = new System.Drawing.Point(24, 0);
			this.m_enabledCheckBox.Name = "m_enabledCheckBox";
			this.m_enabledCheckBox.Size = new System.Drawing.Size(72, 24);
			this.m_enabledCheckBox.TabIndex = 1;
			this.m_enabledCheckBox.Text = "Enabled";
			this.m_enabledCheckBox.CheckedChanged += new System.EventHandler(this.m_enabledCheckBox_CheckedChanged);
			// 
			// m_nameTextBox
			// 
			this.m_nameTextBox.Location = new System.Drawing.Point(160, 0);
			this.m_nameTextBox.Name = "m_nameTextBox";
			this.m_nameTextBox.TabIndex = 2;
			this.m_nameTextBox.Text = "";
			this.m_nameTextBox.TextChanged += new System.EventHandler(this.m_nameTextBox_TextChanged);
			// 
			// m_sourceButton
			// 
			this.m_sourceButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_sourceButton.Location = new System.Drawing.Point(96, 4);
			this.m_sourceButton.Name = "m_sourceButton";
			this.m_sourceButton.Size = new System.Drawing.Size(56, 16);
			this.m_sourceButton.TabIndex = 3;
			this.m_sourceButton.Text = "Source ...";
			this.m_sourceButton.Click += new System.EventHandler(this.m_sourceButton_Click);
			// 
			// TControllerPortControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
			                                                          	this.m_sourceButton,
			                                                          	this.m_nameTextBox,
			                                                          	this.m_enabledCheckBox,
			                                                          	this.m_portNumberLabel});
			this.Name = "TControllerPortControl";
			this.Size = new System.Drawing.Size(264, 24);
			this.ResumeLayout(false);
		}
		#endregion

		#region Events

		private void m_nameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Runs on every keystroke, so the port name always matches the box; an empty box
			// stores an empty name.
			m_port.PortName = m_nameTextBox.Text;
			Modified();
		}

		private void m_enabledCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_port.Enabled = m_enabledCheckBox.Checked;
			EnableControls();
			Modified();
		}
	
		private void m_sourceButton_Click(object sender, System.EventArgs e)
		{
			TControllerPortSourceForm confForm = new TControllerPortSourceForm(m_port, m_controller.IsAllowedInMain, m_controller.IsAllowedInLocal);
			// The dialog writes the port's source itself on OK; Cancel leaves the port unchanged
			// and raises no event.
			if (confForm.ShowDialog() == DialogResult.OK)
			{
				Modified();
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// A disabled port greys out its name and source editing, while the Enabled box stays
		/// usable.
		/// </summary>
		private void EnableControls()
		{
			m_nameTextBox.Enabled = m_enabledCheckBox.Checked;
			m_sourceButton.Enabled = m_enabledCheckBox.Checked;
		}

		private void Modified()
		{
			if (PortChanged != null)
			{
				PortChanged(this, new System.EventArgs());
			}

		}
		#endregion

		#region ObserverPattern
		/// <summary>
		/// Event is raised whenever the <see cref="TControllerPort"/> connected to this control is changed.
		/// </summary>
		public event EventHandler PortChanged;
		#endregion
	}
}
