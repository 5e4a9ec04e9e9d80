using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.LookAndFeel
{
    /// <summary>
    /// Button with the Peldevio look and feel
    /// </summary>
    public class TPeldevioButton : UserControl
    {
        /// <summary>
        /// Private component container.
        /// </summary>
        private Container components = null;
        /// <summary>
        /// Backing store for the BorderColor property.
        /// </summary>
        private Color m_BorderColor = TPeldevioColors.PeldevioBlue;
        /// <summary>
        /// Backing store for the BorderDisabledColor property.
        /// </summary>
        private Color m_BorderDisabledColor = TPeldevioColors.DisabledItem;
        /// <summary>
        /// Backing store for the ButtonColor property.
        /// </summary>
        private Color m_ButtonColor = Color.White;
        /// <summary>
        /// Backing store for the ButtonDisabledColor property.
        /// </summary>
        private Color m_ButtonDisabledColor = TPeldevioColors.DisabledItemLight;
        /// <summary>
        /// Backing store for the MouseOverColor property.
        /// </summary>
        private Color m_MouseOverColor = TPeldevioColors.MouseOver;
        /// <summary>
        /// Backing store for the BorderMouseOverColor property.
        /// </summary>
        private Color m_BorderMouseOverColor = TPeldevioColors.PeldevioBlue;
        /// <summary>
        /// Backing store for the MouseClickColor property.
        /// </summary>
        private Color m_MouseClickColor = TPeldevioColors.MouseClick;
        /// <summary>
        /// Backing store for the BorderMouseClickColor property.
        /// </summary>
        private Color m_BorderMouseClickColor = TPeldevioColors.PeldevioBlue;
        /// <summary>
        /// Backing store for the BorderSize property.
        /// </summary>
        private int m_BorderSize = 2;
        /// <summary>
        /// The internal button that is used to display the button face.
        /// </summary>
        private Label m_InternalButton;
        /// <summary>
        /// Cached mouse over state.
        /// </summary>
        private bool m_MouseOver = false;
        /// <summary>
        /// Cached mouse clicked state.
        /// </summary>
        private bool m_MouseClicked = false;

        /// <summary>
        /// Gets and sets the color of the button border
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return m_BorderColor;
            }
            set
            {
                m_BorderColor = value;
                // Every colour setter redraws at once, so a change shows without waiting for a
                // mouse or enable event.
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the color to use for the border when the button is disabled.
        /// </summary>
        public Color BorderDisabledColor
        {
            get
            {
                return m_BorderDisabledColor;
            }
            set
            {
                m_BorderDisabledColor = value;
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the color of the button when not moused over or clicked.
        /// </summary>
        public Color ButtonColor
        {
            get
            {
                return m_ButtonColor;
            }
            set
            {
                m_ButtonColor = value;
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the color to use for the button face when the button is disabled.
        /// </summary>
        public Color ButtonDisabledColor
        {
            get
            {
                return m_ButtonDisabledColor;
            }
            set
            {
                m_ButtonDisabledColor = value;
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the Color to use for the button when mousing over.
        /// </summary>
        public Color MouseOverColor
        {
            get
            {
                return m_MouseOverColor;
            }
            set
            {
                m_MouseOverColor = value;
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the color of the button border when the mouse is over.
        /// </summary>
        public Color BorderMouseOverColor
        {
            get
            {
                return m_BorderMouseOverColor;
            }
            set
            {
                m_BorderMouseOverColor = value;
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the colour of the button face when the mouse button is down.
        /// </summary>
        public Color MouseClickColor
        {
            get
            {
                return m_MouseClickColor;
            }
            set
            {
                m_MouseClickColor = value;
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the colour of the button border when the mouse button is down.
        /// </summary>
        public Color BorderMouseClickColor
        {
            get
            {
                return m_BorderMouseClickColor;
            }
            set
            {
                m_BorderMouseClickColor = value;
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the overall border size.
        /// </summary>
        public int BorderSize
        {
            get
            {
                return m_BorderSize;
            }
            set
            {
                m_BorderSize = value;
                // BorderSize changes the face's position and size as well as the colours, so a
                // redraw is needed after every change.
                RedrawButton();
            }
        }
        /// <summary>
        /// Gets and sets the displayed text of the button.
        /// </summary>
        public string ButtonText
        {
            get
            {
                return m_InternalButton.Text;
            }
            set
            {
                // Only the label's text changes here; the colours and layout stay the same, so no
                // redraw is needed.
                m_InternalButton.Text = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the TPeldevioButton class.
        /// </summary>
        public TPeldevioButton()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because RedrawButton uses m_InternalButton. It
            // also replaces the designer's fixed white face and blue border with the configured
            // colours. Because RedrawButton is virtual, an override runs here before the derived
            // constructor body has run.
            RedrawButton();
        }

        /// <summary>
        /// Implements the IDisposable.Dispose method.
        /// </summary>
        /// <param name="disposing">TRUE if release managed and unmanaged resources.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            // The base call also disposes the child controls, including m_InternalButton.
            base.Dispose( disposing );
        }

		#region Component Designer generated code

		/// <summary>
		/// Initialises the button control component.
		/// </summary>
		private void InitializeComponent()
		{
            m_InternalButton = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // Setup the internal button.
            m_InternalButton.BackColor = System.Drawing.Color.White;
            m_InternalButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            m_InternalButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            m_InternalButton.Location = new System.Drawing.Point(2, 2);
            m_InternalButton.Name = "m_InternalButton";
            m_InternalButton.Size = new System.Drawing.Size(71, 20);
            m_InternalButton.TabIndex = 0;
            m_InternalButton.Text = "BUTTON";
            m_InternalButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // Hook up to the internal button's events.
            m_InternalButton.Click += new EventHandler(m_InternalButton_Click);
            m_InternalButton.MouseEnter += new EventHandler(TPeldevioButton_MouseEnter);
            m_InternalButton.MouseUp += new MouseEventHandler(TPeldevioButton_MouseUp);
            m_InternalButton.MouseLeave += new EventHandler(TPeldevioButton_MouseLeave);
            m_InternalButton.MouseDown += new MouseEventHandler(TPeldevioButton_MouseDown);

            // Setup the parent control.
            this.BackColor = Color.FromArgb(0, 162, 232);
            this.Controls.AddRange( new System.Windows.Forms.Control[] {m_InternalButton});
            this.Name = "TPeldevioButton";
            this.Size = new System.Drawing.Size(75, 24);

            // Hook up to the parent's events
            this.EnabledChanged += new EventHandler(TPeldevioButton_EnabledChanged);
            this.Resize += new EventHandler(TPeldevioButton_Resize);
            this.MouseUp += new MouseEventHandler(TPeldevioButton_MouseUp);
            this.MouseEnter += new System.EventHandler(TPeldevioButton_MouseEnter);
            this.MouseLeave += new System.EventHandler(TPeldevioButton_MouseLeave);
            this.MouseDown += new MouseEventHandler(TPeldevioButton_MouseDown);

			this.ResumeLayout(false);
		}

		#endregion

        /// <summary>
        /// Calls RedrawButton when the button is resized.
        /// </summary>
        /// <param name="sender">The object that raised the resize event.</param>
        /// <param name="e">Additional event information.</param>
        private void TPeldevioButton_Resize(object sender, EventArgs e)
        {
            // Keeps the face filling the control inside the border whenever the control changes
            // size.
            this.RedrawButton();
        }
        /// <summary>
        /// Redraws the button
        /// </summary>
        protected virtual void RedrawButton()
        {
            // Update the internal button's size to match the parent control's size minus the
            // border size.
            m_InternalButton.Location = new Point(this.BorderSize,this.BorderSize);
            // The face is inset by BorderSize on every side, and the exposed strip of this
            // control's BackColor forms the border. For example, the default 75x24 control with
            // BorderSize 2 gives a 71x20 face at (2,2), which matches the designer values. The
            // face only has room while BorderSize is less than half of Width and Height.
            m_InternalButton.Width = this.Width - 2*this.BorderSize;
            m_InternalButton.Height = this.Height - 2*this.BorderSize;

            // Colour the button.
            if (this.Enabled)
            {
                // Pressed takes priority over mouse-over, and mouse-over over normal. The Enabled
                // check above outranks all three.
                if (m_MouseClicked)
                {
                    m_InternalButton.BackColor = this.MouseClickColor;
                    this.BackColor = this.BorderMouseClickColor;
                }
                else if (m_MouseOver)
                {
                    m_InternalButton.BackColor = this.MouseOverColor;
                    this.BackColor = this.BorderMouseOverColor;
                }
                else
                {
                    m_InternalButton.BackColor = this.ButtonColor;
                    this.BackColor = this.BorderColor;
                }
            }
            else
            {
                // The mouse flags are left as they are while disabled, so re-enabling the button
                // restores whatever pressed or hover colours they still select.
                m_InternalButton.BackColor = this.ButtonDisabledColor;
                this.BackColor = this.BorderDisabledColor;
            }
        }
        /// <summary>
        /// Handles the MouseDown event that may occur on the panel border or the
        /// internal button.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Additional event information.</param>
        private void TPeldevioButton_MouseDown(object sender, MouseEventArgs e)
        {
            // The label and this control both use this handler, so a press on either the border or
            // the face shows the pressed colours.
            m_MouseClicked = true;
            this.RedrawButton();
        }
        /// <summary>
        /// Handles the MouseUp event that may occur on the panel border or the
        /// internal button.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Additional event information.</param>
        private void TPeldevioButton_MouseUp(object sender, MouseEventArgs e)
        {
            m_MouseClicked = false;
            this.RedrawButton();
        }
        /// <summary>
        /// Handles the MouseEnter event. This may occur on either the panel border or the
        /// internal button.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Additional event information.</param>
        private void TPeldevioButton_MouseEnter(object sender, EventArgs e)
        {
            m_MouseOver = true;
            this.RedrawButton();
        }
        /// <summary>
        /// Handles the MouseLeave event. This may occur on either the panel border or the
        /// internal button.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Additional event information.</param>
        private void TPeldevioButton_MouseLeave(object sender, EventArgs e)
        {
            // The label and this control share one hover flag, so the last Enter or Leave raised
            // by either of them decides the colour.
            m_MouseOver = false;
            this.RedrawButton();
        }
        /// <summary>
        /// Handles the Click event that may occur on the panel border or the
        /// internal button.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Additional event information.</param>
        private void m_InternalButton_Click(object sender, EventArgs e)
        {
            // A click on the face is raised as this control's own Click, so subscribers see this
            // control as the sender. A click on the border raises Click directly, without this
            // handler.
            OnClick(e);
        }
        /// <summary>
        /// Handles the EnableChanged event.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Additional event information.</param>
        private void TPeldevioButton_EnabledChanged(object sender, EventArgs e)
        {
            // Switches between the disabled and enabled colour sets whenever Enabled changes.
            this.RedrawButton();
        }
    }
}
