using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.FormsAndControls.Magnifier;

namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	/// <summary>
	/// User control that performs elementary magnification.
	/// </summary>
	public sealed class TMagnifierView : System.Windows.Forms.UserControl
	{
		// Components
		private System.Windows.Forms.Label m_headerLabel;
		private System.Windows.Forms.Panel m_backPanel;
		private System.Windows.Forms.Label m_titleLabel;
		private System.Windows.Forms.ContextMenu m_contextMenu;
		private System.Windows.Forms.MenuItem m_lockMenuItem;
		private System.Windows.Forms.MenuItem m_zoom1X;
		private System.Windows.Forms.MenuItem m_zoom2X;
		private System.Windows.Forms.MenuItem m_zoom4X;

		// State information
		private bool m_viewLocked;
		private IMagnifiable m_magnifiee;
		private uint m_currentMagnification;

        /// <summary>
        /// Read/write access to the magnification factor.
        /// </summary>
		public uint CurrentMagnification
		{
			get {return m_currentMagnification;}
			set
			{
				// Any factor other than 1, 2 or 4 is ignored. Zoom also does nothing while no
				// magnifiee is attached, so the stored factor stays the same then.
				if (value == 1u || value == 2u || value == 4u)
				{
					Zoom(value);
				}
			}
		}

        /// <summary>
        /// Read/write access of the state of the lock.
        /// </summary>
		public bool ViewLocked
		{
			get {return m_viewLocked;}
			// Lock also updates the menu check and the header suffix, not only the flag.
			set {Lock(value);}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Magnifier construction

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="title"></param>
            public TMagnifierView(string title)
            {

                // The designer controls must exist before the menu items are built, and the menu
                // items must exist before SetDefaultContextMenuState runs.
                InitializeComponent();

                m_lockMenuItem = new MenuItem("Lock View", new EventHandler(this.LockClicked));
                m_lockMenuItem.Enabled = true;
                m_lockMenuItem.Checked = false;

                m_zoom1X = new MenuItem("x1", new EventHandler(this.ZoomClicked));
                m_zoom2X = new MenuItem("x2", new EventHandler(this.ZoomClicked));
                // All three zoom items share ZoomClicked, which tells them apart by reference.
                m_zoom4X = new MenuItem("x4", new EventHandler(this.ZoomClicked));

                // Build popup menu
                this.m_contextMenu = new ContextMenu(new MenuItem[] {m_lockMenuItem, m_zoom1X, m_zoom2X, m_zoom4X});

			    //Fire popup event - set event handler for context menu popup
			    m_contextMenu.Popup += new EventHandler(this.m_contextMenu_Popup);

                // Assign control's context menu
                this.ContextMenu = this.m_contextMenu;

                // Setup title text
                this.m_titleLabel.Text = title;

                // Setup magnification state
                m_currentMagnification = 1u;

                // Set default check and enable states for context menu
                SetDefaultContextMenuState();

            }
		#endregion

		#region Magnifier management

            /// <summary>
            /// Attach the magnifier to an IMagnifiable object
            /// </summary>
            /// <param name="magnifiee">Object supporting IMagnifiable interface</param>
            /// <param name="header">Title for magnifier box</param>
            public void Attach(IMagnifiable magnifiee, string header)
            {
                // Attempt to attach viewable object
                if (magnifiee == null)
                {

                    // Trap bad parameter argument
                    throw new System.ArgumentNullException("magnifiee");

                }

                // Trap bad IMagnifiable implementation
                if (magnifiee.DisplayControl == null)
                {

                    // Trap bad implementation
                    throw new System.ArgumentException("Magnifiable object must contain a displayable control", "magnifiee");

                }

                // Prevent attach if already locked
                if (m_viewLocked && (m_magnifiee != null))
                    return;

                // Clear magnifiee
                ClearMagnifiee();

                // Join the data together
                m_magnifiee = magnifiee;
                // The header text is replaced, so any earlier " [LOCKED]" suffix is dropped here.
                m_headerLabel.Text = header;

                // Add control to hosting panel and size to fit
                m_magnifiee.DisplayControl.Enabled = false;
                // The control stays disabled while it is reparented and first drawn. If Magnify or
                // Draw throws, it remains attached and disabled.
                m_backPanel.Controls.Add(m_magnifiee.DisplayControl);
                m_magnifiee.DisplayControl.Dock = DockStyle.Fill;

                // Apply current magnification
                if (m_currentMagnification != 1u)
                {

                    // Magnify is relative to the control's current scale, and a freshly attached
                    // control starts at 1x. A stored 4x factor therefore gives Magnify(4.0).
                    m_magnifiee.Magnify(Convert.ToDouble(m_currentMagnification));

                }
                else
                {

                    // At 1x no scaling is needed, so a plain draw is enough.
                    m_magnifiee.Draw();

                }

                // Join details changed event
                m_magnifiee.DetailsChanged += new DetailsChangedDelegate(this.ViewControlChanged);

                // Reenable control
                m_magnifiee.DisplayControl.Enabled = true;

            }

            /// <summary>
            /// Detach the magnifier from the currently attached data
            /// </summary>
            public void Detach()
            {

                // Clear current object
                ClearMagnifiee();

            }

            /// <summary>
            /// Recreates view after view source control's detail changed
            /// </summary>
            /// <param name="sender"></param>
            private void ViewControlChanged(object sender)
            {

                // Recreate bitmap after view control details changed (size, layout, etc)
                m_magnifiee.Recreate(m_currentMagnification);

            }

            /// <summary>
            /// Removes any existing magnifiee from the control
            /// </summary>
            private void ClearMagnifiee()
            {

                // Proceed only if we have established the current state
                // of the viewable object
                if ((this.m_magnifiee != null) && (this.m_magnifiee.DisplayControl != null))
                {

                    // Clear state
                    this.m_magnifiee.DetailsChanged -= new DetailsChangedDelegate(this.ViewControlChanged);
                    // The display control is only removed, not disposed; it stays owned by the
                    // magnifiable object.
                    this.m_backPanel.Controls.Remove(m_magnifiee.DisplayControl);
                    this.m_magnifiee = null;

                    // Remove lock status and clear header
                    this.m_viewLocked = false;
                    // Clearing the header matches the reset lock flag, but the lock menu check is
                    // left as it was.
                    this.m_headerLabel.Text = String.Empty;

                }

            }
		#endregion

		#region Context menu functionality

            /// <summary>
            /// Sets default zoom state for context menu
            /// </summary>
            private void SetDefaultContextMenuState()
            {

                // Set item state
                m_zoom1X.Enabled = true;
                m_zoom2X.Enabled = true;
                m_zoom4X.Enabled = true;

                // The initial check state matches the starting factor of 1.
                m_zoom1X.Checked = true;
                m_zoom2X.Checked = false;
                m_zoom4X.Checked = false;

            }
		#endregion

		#region Event handling

			/// <summary>
			/// Control size or state changed; redraw
			/// </summary>
			private void TMagnifierView_Resize(object sender, System.EventArgs e)
			{

				// Request redraw
				RequestRedraw();

			}
		    
			/// <summary>
			/// Requests viewable object be redrawn
			/// </summary>
			private void RequestRedraw()
			{

				// Pass on request
				if (m_magnifiee != null)
				{
					// Only a redraw is requested here; Recreate runs only when the source reports
					// changed details.
					m_magnifiee.Draw();
				}

			}

			/// <summary>
			/// Requests the viewable object be locked
			/// </summary>
			private void LockClicked(object sender, System.EventArgs e)
			{

				// Toggle lock
				Lock(!m_lockMenuItem.Checked);

			}

			/// <summary>
			/// Requests zoom be changed
			/// </summary>
			private void ZoomClicked(object sender, System.EventArgs e)
			{

				// Set zoom value
				uint magValue = 0;

				// Proceed based on selected menu item
				MenuItem selectedMenuItem = (MenuItem)sender;
				// The sender is compared by reference, and any sender other than the 1x and 2x
				// items is treated as 4x.
				if (selectedMenuItem.Equals(m_zoom1X))
				{

					// Set required zoom
					magValue = 1u;

				}
				else if(selectedMenuItem.Equals(m_zoom2X))
				{
					magValue = 2u;
				}
				else
				{
					magValue = 4u;
				}

				// Apply zoom
				Zoom(magValue);

				// Set menu item check states
				SetMagChecks(magValue);

			}
		#endregion

		#region Functional routines

            /// <summary>
            /// Zooms the viewcontrol by a specified amount, where the current magnification
            /// is defined as 1.
            /// </summary>
            /// <param name="mag">New magnification factor (1, 2 or 4)</param>
            private void Zoom(uint mag)
            {
                // Trap data missing
                if (m_magnifiee == null)
                    return;

                // Cumulatively zoom requested amount using the GDI+ control
                this.m_magnifiee.Magnify((double) mag / (double) m_currentMagnification);

                // Record new magnification
                this.m_currentMagnification = mag;

                // Set the menu item check states
                SetMagChecks(mag);

            }

            /// <summary>
            /// Sets context menu item check states to reflect zoom selection
            /// </summary>
            private void SetMagChecks(uint magValue)
            {

                // Set zoom items as appropriate
                switch (magValue)
                {
                    // Factors other than 1, 2 or 4 leave every check state untouched.
                    case 1u:
                        m_zoom1X.Checked = true;
                        m_zoom2X.Checked = false;
                        m_zoom4X.Checked = false;
                        break;
                    case 2u:
                        m_zoom1X.Checked = false;
                        m_zoom2X.Checked = true;
                        m_zoom4X.Checked = false;
                        break;
                    case 4u:
                        m_zoom1X.Checked = false;
                        m_zoom2X.Checked = false;
                        m_zoom4X.Checked = true;
                        break;
                }

            }

            /// <summary>
            /// Applies a lock or unlock (depending on input) to the viewed object.
            /// </summary>
            /// <param name="lockView">True when lock to be applied; false if unlock</param>
            private void Lock(bool lockView)
            {

                // Constant for locked label
                string lockedLabel = " [LOCKED]";

                // Check current state
                if(!lockView)
                {

                    // Unlock viewer and header control
                    m_lockMenuItem.Checked = false;
                    // The suffix is only stripped when present, so unlocking an unlocked view
                    // leaves the header intact.
                    if (this.m_headerLabel.Text.EndsWith(lockedLabel))
                    {
                        this.m_headerLabel.Text = this.m_headerLabel.Text.Substring(0, this.m_headerLabel.Text.Length - lockedLabel.Length);
                    }

                }
                else
                {

                    // Lock and add locked label to header
                    m_lockMenuItem.Checked = true;
                    // The suffix lives in the header text, which Attach replaces and
                    // ClearMagnifiee empties.
                    m_headerLabel.Text = this.m_headerLabel.Text + lockedLabel;

                }

                // Set lock status
                this.m_viewLocked = lockView;

            }

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            protected override void Dispose( bool disposing )
            {
                if(disposing)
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
			this.m_headerLabel = new System.Windows.Forms.Label();
			this.m_backPanel = new System.Windows.Forms.Panel();
			this.m_titleLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_headerLabel
			// 
			this.m_headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_headerLabel.Location = new System.Drawing.Point(0, 24);
			this.m_headerLabel.Name = "m_headerLabel";
			this.m_headerLabel.Size = new System.Drawing.Size(292, 16);
			this.m_headerLabel.TabIndex = 7;
			// 
			// m_backPanel
			// 
			this.m_backPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_backPanel.BackColor = System.Drawing.SystemColors.Window;
			this.m_backPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_backPanel.Location = new System.Drawing.Point(0, 40);
			this.m_backPanel.Name = "m_backPanel";
			this.m_backPanel.Size = new System.Drawing.Size(296, 232);
			this.m_backPanel.TabIndex = 8;
			// 
			// m_titleLabel
			// 
			this.m_titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_titleLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_titleLabel.Name = "m_titleLabel";
			this.m_titleLabel.Size = new System.Drawing.Size(292, 16);
			this.m_titleLabel.TabIndex = 9;
			this.m_titleLabel.Text = "Magnifier";
			// 
			// TMagnifierView
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.m_titleLabel,
																		   this.m_backPanel,
																		   this.m_headerLabel});
			this.Name = "TMagnifierView";
			this.Size = new System.Drawing.Size(292, 273);
			this.Resize += new System.EventHandler(this.TMagnifierView_Resize);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Enables/disables menu items based on presence of attached magnifier
        /// </summary>
        private void m_contextMenu_Popup(object sender, System.EventArgs e)
        {
            // With nothing attached, lock and zoom cannot be chosen from the menu. Zoom would
            // otherwise ignore the request and leave the checks unchanged.
            bool enableContextMenu = (this.m_magnifiee != null);

            // Set enabled status of component items
            this.m_lockMenuItem.Enabled = enableContextMenu;
            this.m_zoom1X.Enabled = enableContextMenu;
            this.m_zoom2X.Enabled = enableContextMenu;
            this.m_zoom4X.Enabled = enableContextMenu;

        }
	#endregion
	}
}
