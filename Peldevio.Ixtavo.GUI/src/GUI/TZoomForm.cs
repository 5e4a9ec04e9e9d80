/*
 * Shows a dialog of five radio buttons for picking a zoom of 200%, 150%, 100%, 75% or
 * size-to-width, and reports the choice through MagFactor and SizeToWidth. A caller can preselect
 * a choice through the two-argument constructor, which maps the scale onto a button via
 * SetZoomValue. On OK, btnOK_Click writes the chosen factor into static fields, so the values are
 * shared by every instance and remain readable after the form closes. The parameterless
 * constructor resets them to 1.0 and false.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.GUI
{
	/// <summary>
	/// Dialog for choosing the view magnification.
	/// </summary>
	public class TZoomForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rad75;
		private System.Windows.Forms.RadioButton rad100;
		private System.Windows.Forms.RadioButton rad200;
		private System.Windows.Forms.RadioButton rad150;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.RadioButton radWidth;
		private static double m_MagFactor;
		private static bool m_SizeToWidth;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TZoomForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_MagFactor = 1.0;
			m_SizeToWidth = false;
		}

		public TZoomForm( double scale, bool sizeToWidth )
		{
			InitializeComponent();
			
			// Size-to-width wins over scale, and scale is then ignored, so m_MagFactor keeps
			// whatever value it already held.
			if( sizeToWidth )
				radWidth.Checked = true;
			else
				SetZoomValue( scale );

			m_SizeToWidth = sizeToWidth;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radWidth = new System.Windows.Forms.RadioButton();
			this.rad150 = new System.Windows.Forms.RadioButton();
			this.rad75 = new System.Windows.Forms.RadioButton();
			this.rad100 = new System.Windows.Forms.RadioButton();
			this.rad200 = new System.Windows.Forms.RadioButton();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.radWidth,
																					this.rad150,
																					this.rad75,
																					this.rad100,
																					this.rad200});
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(120, 152);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = " Magnification";
			// 
			// radWidth
			// 
			this.radWidth.Location = new System.Drawing.Point(16, 128);
			this.radWidth.Name = "radWidth";
			this.radWidth.Size = new System.Drawing.Size(96, 16);
			this.radWidth.TabIndex = 4;
			this.radWidth.Text = "Size to Width";
			// 
			// rad150
			// 
			this.rad150.Location = new System.Drawing.Point(16, 49);
			this.rad150.Name = "rad150";
			this.rad150.Size = new System.Drawing.Size(56, 14);
			this.rad150.TabIndex = 1;
			this.rad150.Text = "150%";
			// 
			// rad75
			// 
			this.rad75.Location = new System.Drawing.Point(16, 99);
			this.rad75.Name = "rad75";
			this.rad75.Size = new System.Drawing.Size(48, 20);
			this.rad75.TabIndex = 3;
			this.rad75.Text = "75%";
			// 
			// rad100
			// 
			this.rad100.Location = new System.Drawing.Point(16, 72);
			this.rad100.Name = "rad100";
			this.rad100.Size = new System.Drawing.Size(64, 18);
			this.rad100.TabIndex = 2;
			this.rad100.Text = "100%";
			// 
			// rad200
			// 
			this.rad200.Location = new System.Drawing.Point(16, 24);
			this.rad200.Name = "rad200";
			this.rad200.Size = new System.Drawing.Size(56, 16);
			this.rad200.TabIndex = 0;
			this.rad200.Text = "200%";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(8, 168);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(48, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(80, 168);
			this.btnCancel.Name = "button1";
			this.btnCancel.Size = new System.Drawing.Size(48, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// TZoomForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(136, 193);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.groupBox1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TZoomForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Scale";
			this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Cleared first so that only radWidth sets it back to true; if no button is checked,
			// MagFactor keeps its previous value.
			m_SizeToWidth = false;

			if( rad200.Checked )
			{
				MagFactor = 2.0;
			}

			if( rad150.Checked )
			{
				MagFactor = 1.5;
			}

			if( rad100.Checked )
			{
				MagFactor = 1.0;
			}

			if( rad75.Checked )
			{
				MagFactor = 0.75;
			}

			if( radWidth.Checked )
			{
				// Size to width reports a factor of 1.0 alongside the flag.
				MagFactor = 1.0;
				m_SizeToWidth = true;
			}

			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		public double MagFactor
		{
			set
			{
				m_MagFactor = value;
			}
			get
			{
				return m_MagFactor;
			}
		}

		public bool SizeToWidth
		{
			set
			{
				m_SizeToWidth = value;
			}
			get
			{
				return m_SizeToWidth;
			}
		}

		public void SetZoomValue( double dZoom )
		{
			// Only exact floating-point matches select a percentage; any other value, such as
			// 1.25, falls through to checking Size to Width.
			if( dZoom == 2.0 )
			{
				rad200.Checked = true;
			}
			else if( dZoom == 1.5 )
			{
				rad150.Checked = true;
			}
			else if( dZoom == 1.0 )
			{
				rad100.Checked = true;
			}
			else if( dZoom == 0.75 )
			{
				rad75.Checked = true;
			}
			else
				radWidth.Checked = true;
		}
	}
}  // namespace Peldevio.Ixtavo.GUI
