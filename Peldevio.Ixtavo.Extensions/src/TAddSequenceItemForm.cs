/*
 * Builds a dialog that either inserts a new entry into a caller-supplied list of IR sequence items
 * or replaces an existing one. At construction it loads key definitions from SourceKeys.xml under
 * the "wizardcodebase" registry path and appends the caller's learned codes, giving one list of
 * display entries that fills an owner-drawn combo box in the same order. In edit mode the existing
 * item's values are loaded into the controls. On OK the key tab clones the chosen entry's template
 * item and applies the down time and flags, while the delay tab builds a new delay item. In both
 * cases the caller's list is changed in place and DialogResult becomes OK.
 */
using Peldevio.Ixtavo;
using System.IO;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.ApplicationBlocks.SerialIO;
using Peldevio.ApplicationBlocks.DocumentView;
using Peldevio.ApplicationBlocks.InformationExchange;

using System;
using System.Drawing;
using System.Collections;

using System.ComponentModel;
using System.Windows.Forms;

namespace Peldevio.Ixtavo.Extensions
{
	/// <summary>
	/// Summary description for TAddSequenceItemForm.
	/// </summary>
	public class TAddSequenceItemForm : System.Windows.Forms.Form
	{
		// Tab Control
		private System.Windows.Forms.TabPage m_keyTab;
		private System.Windows.Forms.TabPage m_delayTab;

		// Buttons
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		
		// Key Controls
		private System.Windows.Forms.ComboBox m_keysComboBox;
		private System.Windows.Forms.Label m_keyLabel;
		private System.Windows.Forms.TextBox m_downTimeTextBox;
		private System.Windows.Forms.Label m_downTimeLabel;

		// Delay Controls
		private System.Windows.Forms.TextBox m_delayTimeTextBox;
		private System.Windows.Forms.Label m_delayTimeLabel;
		private System.Windows.Forms.Label m_millisecondsLabel;

		private System.Windows.Forms.TabControl m_tabControl;
		private System.Windows.Forms.CheckBox m_repeatableCheckBox;
		private System.Windows.Forms.CheckBox m_numberFollowsCheckbox;
		private System.Windows.Forms.CheckBox m_numberRepeatsCheckbox;
		/// <summary>
		/// Display entries, key definitions first and learned codes after them. Each index here is
		/// also the combo index of the same entry.
		/// </summary>
		private System.Collections.ArrayList m_keys = new ArrayList();

		/// <summary>
		/// Index in m_irSequence used by OK. In add mode Insert accepts 0 through Count. In edit
		/// mode it must name an existing item, because DisplayItemAtPosition reads it.
		/// </summary>
		private int m_position;
		/// <summary>
		/// Every element must be a TIrSequenceCodeItem, because the foreach in Initialise casts
		/// each one.
		/// </summary>
		private System.Collections.ArrayList m_learnedCodes;
		/// <summary>
		/// The caller's list. OK writes into this same ArrayList object, so the caller sees the
		/// change without anything being returned.
		/// </summary>
		private System.Collections.ArrayList m_irSequence;
		
		private TSourceKeys m_sourceKeyDefs;
		private Peldevio.ApplicationBlocks.Factories.TImageCache m_imageFactory;
		private string m_imageDir;
		/// <summary>
		/// True replaces the item at m_position and loads its values into the controls first. False
		/// inserts a new item.
		/// </summary>
		private bool m_editPosition;

		/// <summary>
		/// Holds the item at m_position while DisplayItemAtPosition copies its values into the
		/// controls.
		/// </summary>
		private TIrSequenceItem m_editSequenceItem;
        

			/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Opens in add mode.
        /// </summary>
        public TAddSequenceItemForm(System.Collections.ArrayList irSequence, int position, System.Collections.ArrayList learnedCodes, string imageDir)
		{
			this.Initialise(irSequence, position, learnedCodes, imageDir, false);
		}

		/// <summary>
		/// Passing true for editPosition opens the dialog on the existing item at position.
		/// </summary>
		public TAddSequenceItemForm(System.Collections.ArrayList irSequence, int position, System.Collections.ArrayList learnedCodes, string imageDir, bool editPosition)
		{
			this.Initialise(irSequence, position, learnedCodes, imageDir, editPosition);
		}

		/// <summary>
		/// InitializeComponent has to run first, because every later step uses the control fields.
		/// The image cache and directory also have to be set before the loops below call GetImage.
		/// </summary>
		private void Initialise(System.Collections.ArrayList irSequence, int position, System.Collections.ArrayList learnedCodes, string imageDir, bool editPosition)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.m_irSequence = irSequence;
			this.m_position = position;
			this.m_learnedCodes = learnedCodes;
			this.m_imageFactory = (TImageCache)TPeldevioInfoRegistry.Instance.GetItem("imagecache");
			this.m_imageDir = imageDir;
			// GetImage appends file names directly to this path, so it must end in a separator.
			if (!this.m_imageDir.EndsWith("\\"))
			{
				this.m_imageDir = this.m_imageDir + "\\";
			}
			this.m_editPosition = editPosition;
					
			// The file path is the registry value with "\SourceKeys.xml" appended.
			this.m_sourceKeyDefs = (TSourceKeys)TDocumentBaseXmlManager.Load((string)TPeldevioInfoRegistry.Instance.GetItem("wizardcodebase")+"\\SourceKeys.xml", typeof(TSourceKeys));
			if (this.m_sourceKeyDefs == null)
			{
				throw new Exception("Unable to load source key definitions");
			}

			// Each definition gets a template key item with a down time of 0 and command set "0".
			// The down time the user sees comes from the text box on OK.
			for(int index = 0; index < this.m_sourceKeyDefs.KeyDefs.Count; index++)
			{
				TKeyDef def = (TKeyDef)this.m_sourceKeyDefs.KeyDefs[index];
				TKeyDisplayItem keyDisplayItem = new TKeyDisplayItem();
				keyDisplayItem.m_Name = def.KeyName;
				// A leading underscore selects the off image. GetImage falls back to "_default" or
				// "default" to match.
				keyDisplayItem.m_ImageOff = this.GetImage("_" + def.KeyName);
				keyDisplayItem.m_ImageOn = this.GetImage(def.KeyName);
				// The Repeat flag is read before any edit data is loaded, so it holds the designer
				// default. OK overwrites it anyway.
				keyDisplayItem.m_Item = new TIrSequenceKeyItem(keyDisplayItem.m_Name, def.Command, (long)0, new TCommandSet("0"), this.m_repeatableCheckBox.Checked);

				this.m_keys.Add(keyDisplayItem);
			}

			// All learned codes share the ircode images. m_Item is the caller's own instance,
			// which is why OK clones it.
			foreach(TIrSequenceCodeItem codeItem in this.m_learnedCodes)
			{
				TKeyDisplayItem keyDisplayItem = new TKeyDisplayItem();
				keyDisplayItem.m_Name = codeItem.Name;
				keyDisplayItem.m_Item = codeItem;
				keyDisplayItem.m_ImageOff = this.GetImage(("_ircode"));
				keyDisplayItem.m_ImageOn = this.GetImage(("ircode"));

				this.m_keys.Add(keyDisplayItem);
			}

			// Combo items must stay in the same order as m_keys, because DrawItem and OK look
			// items up in m_keys by combo index.
			for(int index = 0; index < this.m_keys.Count; index++)
			{
				this.m_keysComboBox.Items.Add(this.m_keys[index]);
			}
			// If there are no entries at all, nothing is selected.
			if (this.m_keys.Count > 0)
			{
				this.m_keysComboBox.SelectedIndex = 0;
			}

			if (this.m_editPosition == true)
			{
				// Edit mode changes the title from the designer default and loads the item's
				// values.
				this.Text = "Edit IR Sequence Item";
				this.DisplayItemAtPosition();
			}

			// Must run after DisplayItemAtPosition so a loaded NumberRepeats is cleared when
			// NumberFollows is off. In add mode no CheckedChanged fires, so this call is what
			// first disables the Number Repeats box.
			this.ProcessNumberChecks();
		}

		/// <summary>
		/// Delay items switch to the delay tab and fill its time box. Any other item selects its
		/// combo entry and fills the down time. The three flags are loaded for both kinds.
		/// </summary>
		private void DisplayItemAtPosition()
		{
			this.m_editSequenceItem = (TIrSequenceItem)this.m_irSequence[this.m_position];
			if (this.m_editSequenceItem is TIrSequenceDelayItem)
			{
				TIrSequenceDelayItem delayItem = (TIrSequenceDelayItem)this.m_editSequenceItem;
				this.m_tabControl.SelectedTab = this.m_delayTab;
				// Writes the time in decimal, for example 250 becomes "250", which TryReadTime can
				// read back.
				this.m_delayTimeTextBox.Text = Convert.ToString(delayItem.DelayTime, 10);
			}
			else
			{
				foreach(TKeyDisplayItem keyItem in this.m_keys)
				{
					// Names match case-insensitively and the first match wins. With no match, the
					// combo keeps its first entry.
					if (string.Compare(keyItem.m_Name, this.m_editSequenceItem.Name, true) == 0)
					{
						this.m_keysComboBox.SelectedItem = keyItem;
						break;
					}
				}

				// Items that are neither key nor code items show a down time of 0.
				long downTime = 0;
				if (this.m_editSequenceItem is TIrSequenceKeyItem)
				{
					TIrSequenceKeyItem keyItem = (TIrSequenceKeyItem)this.m_editSequenceItem;
					downTime = keyItem.DownTime;
				}
				else if (this.m_editSequenceItem is TIrSequenceCodeItem)
				{
					TIrSequenceCodeItem codeItem = (TIrSequenceCodeItem)this.m_editSequenceItem;
					downTime = codeItem.DownTime;
				}
				this.m_downTimeTextBox.Text = Convert.ToString(downTime, 10);
			}

			this.m_repeatableCheckBox.Checked = this.m_editSequenceItem.Repeat;
			// Setting this fires CheckedChanged only when the value changes. The call to
			// ProcessNumberChecks at the end of Initialise covers the case where it does not.
			this.m_numberFollowsCheckbox.Checked = this.m_editSequenceItem.NumberFollows;
			this.m_numberRepeatsCheckbox.Checked = this.m_editSequenceItem.NumberRepeats;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer's components container is disposed. The images come from the
			// shared cache and are not disposed here.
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
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_keyTab = new System.Windows.Forms.TabPage();
            this.m_downTimeTextBox = new System.Windows.Forms.TextBox();
            this.m_keyLabel = new System.Windows.Forms.Label();
            this.m_keysComboBox = new System.Windows.Forms.ComboBox();
            this.m_downTimeLabel = new System.Windows.Forms.Label();
            this.m_delayTab = new System.Windows.Forms.TabPage();
            this.m_millisecondsLabel = new System.Windows.Forms.Label();
            this.m_delayTimeLabel = new System.Windows.Forms.Label();
            this.m_delayTimeTextBox = new System.Windows.Forms.TextBox();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_repeatableCheckBox = new System.Windows.Forms.CheckBox();
            this.m_numberFollowsCheckbox = new System.Windows.Forms.CheckBox();
            this.m_numberRepeatsCheckbox = new System.Windows.Forms.CheckBox();
            this.m_tabControl.SuspendLayout();
            this.m_keyTab.SuspendLayout();
            this.m_delayTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_keyTab);
            this.m_tabControl.Controls.Add(this.m_delayTab);
            this.m_tabControl.Location = new System.Drawing.Point(16, 16);
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            this.m_tabControl.Size = new System.Drawing.Size(336, 160);
            this.m_tabControl.TabIndex = 0;
            // 
            // m_keyTab
            // 
            this.m_keyTab.Controls.Add(this.m_downTimeTextBox);
            this.m_keyTab.Controls.Add(this.m_keyLabel);
            this.m_keyTab.Controls.Add(this.m_keysComboBox);
            this.m_keyTab.Controls.Add(this.m_downTimeLabel);
            this.m_keyTab.Location = new System.Drawing.Point(4, 22);
            this.m_keyTab.Name = "m_keyTab";
            this.m_keyTab.Size = new System.Drawing.Size(328, 134);
            this.m_keyTab.TabIndex = 0;
            this.m_keyTab.Text = "Key";
            // 
            // m_downTimeTextBox
            // 
            this.m_downTimeTextBox.Location = new System.Drawing.Point(112, 80);
            this.m_downTimeTextBox.Name = "m_downTimeTextBox";
            this.m_downTimeTextBox.Size = new System.Drawing.Size(184, 20);
            this.m_downTimeTextBox.TabIndex = 2;
            this.m_downTimeTextBox.Text = "50";
            // 
            // m_keyLabel
            // 
            this.m_keyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_keyLabel.Location = new System.Drawing.Point(72, 32);
            this.m_keyLabel.Name = "m_keyLabel";
            this.m_keyLabel.Size = new System.Drawing.Size(40, 23);
            this.m_keyLabel.TabIndex = 1;
            this.m_keyLabel.Text = "Key:";
            // 
            // m_keysComboBox
            // 
            this.m_keysComboBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_keysComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_keysComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_keysComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_keysComboBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.m_keysComboBox.ItemHeight = 34;
            this.m_keysComboBox.Location = new System.Drawing.Point(112, 16);
            this.m_keysComboBox.Name = "m_keysComboBox";
            this.m_keysComboBox.Size = new System.Drawing.Size(184, 40);
            this.m_keysComboBox.TabIndex = 0;
            this.m_keysComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.m_keysComboBox_DrawItem);
            // 
            // m_downTimeLabel
            // 
            this.m_downTimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_downTimeLabel.Location = new System.Drawing.Point(32, 80);
            this.m_downTimeLabel.Name = "m_downTimeLabel";
            this.m_downTimeLabel.Size = new System.Drawing.Size(80, 23);
            this.m_downTimeLabel.TabIndex = 3;
            this.m_downTimeLabel.Text = "Downtime:";
            // 
            // m_delayTab
            // 
            this.m_delayTab.Controls.Add(this.m_millisecondsLabel);
            this.m_delayTab.Controls.Add(this.m_delayTimeLabel);
            this.m_delayTab.Controls.Add(this.m_delayTimeTextBox);
            this.m_delayTab.Location = new System.Drawing.Point(4, 22);
            this.m_delayTab.Name = "m_delayTab";
            this.m_delayTab.Size = new System.Drawing.Size(328, 134);
            this.m_delayTab.TabIndex = 1;
            this.m_delayTab.Text = "Delay";
            // 
            // m_millisecondsLabel
            // 
            this.m_millisecondsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_millisecondsLabel.Location = new System.Drawing.Point(244, 56);
            this.m_millisecondsLabel.Name = "m_millisecondsLabel";
            this.m_millisecondsLabel.Size = new System.Drawing.Size(32, 23);
            this.m_millisecondsLabel.TabIndex = 3;
            this.m_millisecondsLabel.Text = "ms";
            // 
            // m_delayTimeLabel
            // 
            this.m_delayTimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_delayTimeLabel.Location = new System.Drawing.Point(52, 56);
            this.m_delayTimeLabel.Name = "m_delayTimeLabel";
            this.m_delayTimeLabel.Size = new System.Drawing.Size(80, 23);
            this.m_delayTimeLabel.TabIndex = 2;
            this.m_delayTimeLabel.Text = "Delay Time:";
            // 
            // m_delayTimeTextBox
            // 
            this.m_delayTimeTextBox.Location = new System.Drawing.Point(140, 56);
            this.m_delayTimeTextBox.Name = "m_delayTimeTextBox";
            this.m_delayTimeTextBox.TabIndex = 0;
            this.m_delayTimeTextBox.Text = "10";
            // 
            // m_okButton
            // 
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.m_okButton.Location = new System.Drawing.Point(192, 224);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.TabIndex = 1;
            this.m_okButton.Text = "OK";
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Location = new System.Drawing.Point(280, 224);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.TabIndex = 2;
            this.m_cancelButton.Text = "Cancel";
            // 
            // m_repeatableCheckBox
            // 
            this.m_repeatableCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_repeatableCheckBox.Location = new System.Drawing.Point(18, 184);
            this.m_repeatableCheckBox.Name = "m_repeatableCheckBox";
            this.m_repeatableCheckBox.Size = new System.Drawing.Size(84, 24);
            this.m_repeatableCheckBox.TabIndex = 3;
            this.m_repeatableCheckBox.Text = "Repeatable";
            // 
            // m_numberFollowsCheckbox
            // 
            this.m_numberFollowsCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_numberFollowsCheckbox.Location = new System.Drawing.Point(114, 184);
            this.m_numberFollowsCheckbox.Name = "m_numberFollowsCheckbox";
            this.m_numberFollowsCheckbox.Size = new System.Drawing.Size(108, 24);
            this.m_numberFollowsCheckbox.TabIndex = 4;
            this.m_numberFollowsCheckbox.Text = "Number Follows";
            this.m_numberFollowsCheckbox.CheckedChanged += new System.EventHandler(this.m_numberFollowsCheckbox_CheckedChanged);
            // 
            // m_numberRepeatsCheckbox
            // 
            this.m_numberRepeatsCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_numberRepeatsCheckbox.Location = new System.Drawing.Point(234, 184);
            this.m_numberRepeatsCheckbox.Name = "m_numberRepeatsCheckbox";
            this.m_numberRepeatsCheckbox.Size = new System.Drawing.Size(116, 24);
            this.m_numberRepeatsCheckbox.TabIndex = 5;
            this.m_numberRepeatsCheckbox.Text = "Number Repeats";
            // 
            // TAddSequenceItemForm
            // 
            this.AcceptButton = this.m_okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(368, 254);
            this.ControlBox = false;
            this.Controls.Add(this.m_numberRepeatsCheckbox);
            this.Controls.Add(this.m_numberFollowsCheckbox);
            this.Controls.Add(this.m_repeatableCheckBox);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TAddSequenceItemForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add IR Sequence Item";
            this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
            this.TopMost = true;
            this.m_tabControl.ResumeLayout(false);
            this.m_keyTab.ResumeLayout(false);
            this.m_delayTab.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
		/// <summary>
		/// Draws each entry as a start cap, the key image, the name and an end cap. The off image
		/// is used when the entry is not selected and the on image when it is. Index -1, which
		/// means no item, draws nothing.
		/// </summary>
		private void m_keysComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			if (e.Index != -1)
			{
				TKeyDisplayItem keyDisplayItem = (TKeyDisplayItem)this.m_keys[e.Index];
				// The start and end caps are requested from the cache on every draw rather than
				// stored in fields.
				Image zlinkStartImage = GetImage("zlink_start");

				// Clears the item's bounds with the back colour supplied by the event arguments,
				// which changes with the selection state.
				e.Graphics.FillRectangle(new SolidBrush(e.BackColor), e.Bounds);
				e.Graphics.DrawImage(zlinkStartImage, new Point(e.Bounds.X + 2, e.Bounds.Y + 2));


				if ((e.State & System.Windows.Forms.DrawItemState.Selected) == 0)
				{
					// Text x is twice the image width, measured from zero rather than Bounds.X.
					// Text y centres the font in the item. Example: item height 34 and font height
					// 15 give Y+17-7.5, which truncates to Y+9.
					e.Graphics.DrawString(keyDisplayItem.m_Name, e.Font, new SolidBrush(e.ForeColor), new Point(keyDisplayItem.m_ImageOff.Width * 2, (int)(e.Bounds.Y + (e.Bounds.Height/2 - e.Font.GetHeight(e.Graphics)/2))));
					e.Graphics.DrawImage(keyDisplayItem.m_ImageOff, new Point(e.Bounds.X + zlinkStartImage.Width + 2, e.Bounds.Y + 2));
				}
				else
				{
					e.Graphics.DrawString(keyDisplayItem.m_Name, e.Font, new SolidBrush(e.ForeColor), new Point(keyDisplayItem.m_ImageOn.Width * 2, (int)(e.Bounds.Y + (e.Bounds.Height/2 - e.Font.GetHeight(e.Graphics)/2))));
					e.Graphics.DrawImage(keyDisplayItem.m_ImageOn, new Point(e.Bounds.X + zlinkStartImage.Width + 2, e.Bounds.Y + 2));
				}

				Image zlinkEndImage = GetImage("zlink_end");
				// The end cap is placed using the off image's width even when the on image is
				// drawn, so both images need the same width. Example: a start image 10 wide and a
				// key image 30 wide put the key at X+12 and the end cap at X+42.
				e.Graphics.DrawImage(zlinkEndImage, new Point(e.Bounds.X + zlinkStartImage.Width + keyDisplayItem.m_ImageOff.Width + 2, e.Bounds.Y + 2));

				
			}
		}

		/// <summary>
		/// The selected tab decides the kind of item. Because the OK button's DialogResult is None,
		/// the form stays open until the assignment at the end of this method.
		/// </summary>
		private void m_okButton_Click(object sender, System.EventArgs e)
		{
			if (this.m_tabControl.SelectedTab.Equals(this.m_keyTab) == true)
			{
				// A copy of the instance held in m_keys, so a learned code's entry in learnedCodes
				// and earlier sequence entries keep their own down time and flags.
				TIrSequenceItem seqItem = (TIrSequenceItem)((TKeyDisplayItem)this.m_keys[this.m_keysComboBox.SelectedIndex]).m_Item.Clone();
				long downTime;
				if (!this.TryReadTime(this.m_downTimeTextBox, out downTime))
				{
					return;
				}
				// Items that are neither key nor code items keep the down time they were cloned
				// with.
				if (seqItem is TIrSequenceKeyItem)
				{
					((TIrSequenceKeyItem)seqItem).DownTime = downTime;
				}
				else if (seqItem is TIrSequenceCodeItem)
				{
					((TIrSequenceCodeItem)seqItem).DownTime = downTime;
				}
				// The flags are applied to the clone, not to the template held in m_keys.
				seqItem.Repeat = m_repeatableCheckBox.Checked;
				seqItem.NumberFollows = this.m_numberFollowsCheckbox.Checked;
				seqItem.NumberRepeats = this.m_numberRepeatsCheckbox.Checked;
				this.AddOrReplaceItem(seqItem);
			}
			else if (this.m_tabControl.SelectedTab.Equals(this.m_delayTab) == true)
			{
				// A delay is always created as a new item named "Delay", even when editing.
				long delayTime;
				if (!this.TryReadTime(this.m_delayTimeTextBox, out delayTime))
				{
					return;
				}
				TIrSequenceDelayItem delayItem = new TIrSequenceDelayItem("Delay", delayTime, this.m_repeatableCheckBox.Checked);
				delayItem.NumberFollows = this.m_numberFollowsCheckbox.Checked;
				delayItem.NumberRepeats = this.m_numberRepeatsCheckbox.Checked;
				this.AddOrReplaceItem(delayItem);
			}
			// The dialog closes only once the entry was read.
			this.DialogResult = DialogResult.OK;
        }

		/// <summary>
		/// Returns false and shows a message, owned by this form, when the text is not a 64-bit
		/// integer. For example, "50" gives 50, while "5.5", an empty box or "99999999999999999999"
		/// all fail. Other exceptions are not caught here and still propagate.
		/// </summary>
		private bool TryReadTime(TextBox textBox, out long value)
		{
			try
			{
				value = Convert.ToInt64(textBox.Text);
				return true;
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}
			// An out parameter must be assigned on every return path, so it is set to 0 before the
			// failure return.
			value = 0;
			MessageBox.Show(this, "Please enter a whole number.", this.Text);
			return false;
		}

		/// <summary>
		/// In edit mode the item at m_position is replaced. Otherwise the item is inserted there
		/// and later items shift up by one.
		/// </summary>
		private void AddOrReplaceItem(TIrSequenceItem seqItem)
		{
			if (this.m_editPosition == true)
			{
				this.m_irSequence[this.m_position] = seqItem;
			}
			else
			{
				this.m_irSequence.Insert(this.m_position, seqItem);
			}
		}

		private Image GetImage(string imageName)
		{
			// Example: "_play" has no extension, so it tries m_imageDir + "_play.bmp" and then
			// m_imageDir + "_default.bmp".
			string extension = Path.GetExtension(imageName);
			// Names without an extension are loaded as .bmp. If neither the image nor the matching
			// default loads, this throws.
			if (extension.Length == 0)
			{
				extension = ".bmp";
			}
			string defaultImageName = "default";
			// An off-image name gets the off default, so a missing "_x" falls back to "_default"
			// and not to "default".
			if (imageName.StartsWith("_"))
			{
				defaultImageName = "_" + defaultImageName;
			}
			// The second argument is passed as false for both the requested image and the default.
			Image img = this.m_imageFactory.GetOpaqueImage(this.m_imageDir+imageName+extension, false);
			if (img == null)
			{
				img = this.m_imageFactory.GetOpaqueImage(this.m_imageDir+defaultImageName+extension, false);
				if (img == null)
				{
					throw new Exception("Unable to load image or default image");
				}
			}
			return img;
		}

		/// <summary>
		/// Number Repeats only applies when Number Follows is set. Clearing Number Follows also
		/// unchecks and disables it.
		/// </summary>
		private void ProcessNumberChecks()
		{
			if (this.m_numberFollowsCheckbox.Checked)
			{
				this.m_numberRepeatsCheckbox.Enabled = true;
			}
			else
			{
				this.m_numberRepeatsCheckbox.Checked = false;
				this.m_numberRepeatsCheckbox.Enabled = false;
			}
		}

		/// <summary>
		/// Runs whenever the user or code changes Number Follows, so Number Repeats is enabled or
		/// cleared at the same moment.
		/// </summary>
		private void m_numberFollowsCheckbox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.ProcessNumberChecks();
		}
    }
    
        /// <summary>
        /// One combo entry: a display name, off and on images, and the sequence item that OK
        /// inserts.
        /// </summary>
        public class TKeyDisplayItem
	    {
			private Image m_ImageOffInternal;
			private Image m_ImageOnInternal;
			private string m_NameInternal;
			private TIrSequenceItem m_ItemInternal;

			public Image m_ImageOff
			{
				get
				{
					return m_ImageOffInternal;
				}
				set
				{
					m_ImageOffInternal = value;
				}
			}
			public Image m_ImageOn
			{
				get
				{
					return m_ImageOnInternal;
				}
				set
				{
					m_ImageOnInternal = value;
				}
			}
			public string m_Name
			{
				get
				{
					return m_NameInternal;
				}
				set
				{
					m_NameInternal = value;
				}
			}
			/// <summary>
			/// For a key definition this is a template with a down time of 0. For a learned code it
			/// is the caller's item itself. OK clones it in both cases, so this object is never
			/// inserted directly.
			/// </summary>
			public TIrSequenceItem m_Item
			{
				get
				{
					return m_ItemInternal;
				}
				set
				{
					m_ItemInternal = value;
				}
			}
	    }
}
