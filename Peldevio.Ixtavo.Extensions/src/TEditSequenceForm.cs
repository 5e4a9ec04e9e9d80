/*
 * Shows an editable IR sequence as a row of pictures in a scrolling panel, and lets the user add,
 * edit, learn and remove items in the ArrayList given to the constructor. That list is edited in
 * place, so the caller's list holds every change however the dialog closes. DisplaySequence
 * rebuilds the whole picture row from the list. SequenceItem_Click tracks one selected position
 * and swaps in a highlighted image for it, and ProcessButtons enables the buttons from that
 * position and the list size. Each action that changes the list rebuilds the row and re-runs
 * ProcessButtons. Images come from a shared image cache found in a registry, and are loaded from
 * the image directory with ".bmp" added when a name has no extension.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.Ixtavo;

namespace Peldevio.Ixtavo.Extensions
{
    /// <summary>
    /// This class is used to display an IR sequence in a pictorial mode and to edit it.
    /// </summary>
    public class TEditSequenceForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button m_AddButton;
        private System.Windows.Forms.Button m_RemoveButton;
        private System.Windows.Forms.Button m_LearnButton;
        private System.Windows.Forms.Button m_CloseButton;
        private System.Windows.Forms.Panel m_SequencePanel;
        private System.Windows.Forms.Label m_DescriptionLabel;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip m_ToolTipManager;
        /// <summary>
        /// The caller's list, not a copy; each element is cast to TIrSequenceItem when drawn.
        /// </summary>
        private ArrayList m_irSequence; // of IEncodableIrSequenceItem
        private ArrayList m_learnedCodes; // of TIrCodeNameItem
        /// <summary>
        /// Shared cache taken from the registry in the constructor; every picture in the panel is
        /// loaded through it.
        /// </summary>
        private TImageCache m_imageFactory = null;
        private string m_imageDir;
        private int m_commPort;
        private string[] m_deviceIds;
        private TCommandSet m_commandSet;
        private System.Windows.Forms.Button m_editButton;
        /// <summary>
        /// Selected picture: 0 to Count-1 is an item, Count is the end marker, and -1 means nothing
        /// is selected.
        /// </summary>
        private int m_selectedPosition = -1;
        private int m_initialSequenceItemsCount;
        /// <summary>
        /// When true, ProcessButtons enables Add and Learn only while the sequence is empty.
        /// </summary>
        private bool m_SingleKeySequence = false;

        /// <summary>
        /// Creates a <see cref="TEditSequenceForm"/> object from settings objects.
        /// </summary>
        /// <param name="commandSet">
        /// The <see cref="TCommandSet"/> used to get the default learned code from.
        /// </param>
        /// <param name="deviceIds">
        /// The device IDs for the current group of CD devices.
        /// </param>
        /// <param name="commPort">
        /// The serial port number to use with learning controls.
        /// </param>
        /// <param name="learnedCodes">
        /// An <see cref="ArrayList"/> of learned IR codes.
        /// </param>
        /// <param name="irSequence">An <see cref="ArrayList"/> of Irsequence items</param>
        /// <param name="imageDir">The directory path that contains the image files from which the
        /// images will be loaded.
        /// </param>
        public TEditSequenceForm(
            TCommandSet commandSet,
            string[] deviceIds,
            int commPort,
            ArrayList learnedCodes,
            ArrayList irSequence,
            string imageDir
            )
        {
            // InitializeComponent must run first, because DisplaySequence and ProcessButtons use
            // the panel, tooltip manager and buttons it creates.
            InitializeComponent();

            m_commandSet = commandSet;
            m_deviceIds = deviceIds;
            m_commPort = commPort;
            m_learnedCodes = learnedCodes;
            m_irSequence = irSequence;
            m_imageDir = imageDir;
            m_initialSequenceItemsCount = irSequence.Count;

            // The cache must be set before DisplaySequence, which loads every picture through it;
            // the cast fails if the registry holds an object of another type under this key.
            m_imageFactory = (TImageCache)Peldevio.ApplicationBlocks.InformationExchange.TPeldevioInfoRegistry.Instance.GetItem("imagecache");

            DisplaySequence();
            // Nothing is selected yet, so this leaves every button except Close disabled.
            ProcessButtons();
        }
        /// <summary>
        /// Creates a <see cref="TEditSequenceForm"/> object from settings objects. Also specifies if only one key allowed
        /// </summary>
        /// <param name="commandSet">
        /// The <see cref="TCommandSet"/> used to get the default learned code from.
        /// </param>
        /// <param name="deviceIds">
        /// The device IDs for the current group of CD devices.
        /// </param>
        /// <param name="commPort">
        /// The serial port number to use with learning controls.
        /// </param>
        /// <param name="learnedCodes">
        /// An <see cref="ArrayList"/> of learned IR codes.
        /// </param>
        /// <param name="irSequence">An <see cref="ArrayList"/> of Irsequence items</param>
        /// <param name="imageDir">The directory path that contains the image files from which the
        /// images will be loaded.
        /// </param>
        /// <param name="singleKey">If true then the sequence may hold only one item.
        /// </param>
        public TEditSequenceForm(
            TCommandSet commandSet,
            string[] deviceIds,
            int commPort,
            ArrayList learnedCodes,
            ArrayList irSequence,
            string imageDir,
            bool singleKey
            )
        {
            InitializeComponent();

            m_commandSet = commandSet;
            m_deviceIds = deviceIds;
            m_commPort = commPort;
            m_learnedCodes = learnedCodes;
            m_irSequence = irSequence;
            m_imageDir = imageDir;
            // The flag is set before ProcessButtons runs below, so the first button state already
            // honours the single-key limit.
            m_SingleKeySequence = singleKey;
            m_initialSequenceItemsCount = irSequence.Count;

            m_imageFactory = (TImageCache)Peldevio.ApplicationBlocks.InformationExchange.TPeldevioInfoRegistry.Instance.GetItem("imagecache");

            DisplaySequence();
            ProcessButtons();
        }

        /// <summary>
        /// Disposes of the resources (other than memory) used by the <see cref="TEditSequenceForm"/>.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose( bool disposing )
        {
            // The designer container, which owns the tooltip manager, is disposed only on an
            // explicit Dispose call and not from a finalizer.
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
            this.components = new System.ComponentModel.Container();
            this.m_AddButton = new System.Windows.Forms.Button();
            this.m_RemoveButton = new System.Windows.Forms.Button();
            this.m_LearnButton = new System.Windows.Forms.Button();
            this.m_CloseButton = new System.Windows.Forms.Button();
            this.m_SequencePanel = new System.Windows.Forms.Panel();
            this.m_DescriptionLabel = new System.Windows.Forms.Label();
            this.m_ToolTipManager = new System.Windows.Forms.ToolTip(this.components);
            this.m_editButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_AddButton
            // 
            this.m_AddButton.Location = new System.Drawing.Point(8, 144);
            this.m_AddButton.Name = "m_AddButton";
            this.m_AddButton.TabIndex = 0;
            this.m_AddButton.Text = "&Add";
            this.m_AddButton.Click += new System.EventHandler(this.m_AddButton_Click);
            // 
            // m_RemoveButton
            // 
            this.m_RemoveButton.Location = new System.Drawing.Point(164, 144);
            this.m_RemoveButton.Name = "m_RemoveButton";
            this.m_RemoveButton.TabIndex = 1;
            this.m_RemoveButton.Text = "&Remove";
            this.m_RemoveButton.Click += new System.EventHandler(this.m_RemoveButton_Click);
            // 
            // m_LearnButton
            // 
            this.m_LearnButton.Location = new System.Drawing.Point(242, 144);
            this.m_LearnButton.Name = "m_LearnButton";
            this.m_LearnButton.TabIndex = 2;
            this.m_LearnButton.Text = "&Learn";
            this.m_LearnButton.Click += new System.EventHandler(this.m_LearnButton_Click);
            // 
            // m_CloseButton
            // 
            this.m_CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CloseButton.Location = new System.Drawing.Point(320, 144);
            this.m_CloseButton.Name = "m_CloseButton";
            this.m_CloseButton.TabIndex = 3;
            this.m_CloseButton.Text = "&Close";
            // 
            // m_SequencePanel
            // 
            this.m_SequencePanel.AutoScroll = true;
            this.m_SequencePanel.BackColor = System.Drawing.Color.White;
            this.m_SequencePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_SequencePanel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_SequencePanel.Location = new System.Drawing.Point(16, 64);
            this.m_SequencePanel.Name = "m_SequencePanel";
            this.m_SequencePanel.Size = new System.Drawing.Size(368, 48);
            this.m_SequencePanel.TabIndex = 4;
            // 
            // m_DescriptionLabel
            // 
            this.m_DescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_DescriptionLabel.Location = new System.Drawing.Point(16, 16);
            this.m_DescriptionLabel.Name = "m_DescriptionLabel";
            this.m_DescriptionLabel.Size = new System.Drawing.Size(368, 23);
            this.m_DescriptionLabel.TabIndex = 5;
            this.m_DescriptionLabel.Text = "Current IR Sequence for RC5 Command: ";
            this.m_DescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_editButton
            // 
            this.m_editButton.Location = new System.Drawing.Point(86, 144);
            this.m_editButton.Name = "m_editButton";
            this.m_editButton.TabIndex = 6;
            this.m_editButton.Text = "&Edit";
            this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
            // 
            // TEditSequenceForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_CloseButton;
            this.ClientSize = new System.Drawing.Size(402, 184);
            this.ControlBox = false;
            this.Controls.Add(this.m_editButton);
            this.Controls.Add(this.m_DescriptionLabel);
            this.Controls.Add(this.m_SequencePanel);
            this.Controls.Add(this.m_CloseButton);
            this.Controls.Add(this.m_LearnButton);
            this.Controls.Add(this.m_RemoveButton);
            this.Controls.Add(this.m_AddButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TEditSequenceForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit IR Sequence";
            this.ClientSize = this.ClientSize; // again now that Text has added the title bar; Mono sized the window without it
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Clears the panel and rebuilds it: a start picture at index 0, then each item's picture
        /// followed by a link picture, then the end picture. Item i therefore sits at Controls
        /// index 2*i+1, and the end sits at 2*Count+1. For 2 items the indices are start 0, item0
        /// 1, link 2, item1 3, link 4, end 5. SequenceItem_Click relies on this layout. The
        /// selection field is not touched here.
        /// </summary>
        private void DisplaySequence()
        {
            m_SequencePanel.Controls.Clear();
            // Running x offset, so each picture starts where the previous one ended.
            int left = 0;
            int currentPosition = 0;

            // Now generate the sequence from wide start
            Image currentImage;
            PictureBox currentImageBox;
            // The start picture has no name and no click handler, so it can never be selected.
            currentImage = m_imageFactory.GetOpaqueImage(GetImageName("zlink_start"));
            currentImageBox = new PictureBox();
            currentImageBox.Image = currentImage;
            currentImageBox.Top = 0;
            currentImageBox.Left = left;
            currentImageBox.Width = currentImage.Width;
            currentImageBox.Height = currentImage.Height;
            m_SequencePanel.Controls.Add(currentImageBox);
            left += currentImage.Width;
            currentPosition = 0;
            while (currentPosition < m_irSequence.Count)
            {
                // Each element is cast to the base type, and its subtype then chooses the tooltip
                // text and the image.
                TIrSequenceItem irItem = (TIrSequenceItem)m_irSequence[ currentPosition ];

                string tooltipText = "";

                Image sequenceImage = null;
                if (irItem is TIrSequenceKeyItem)
                {
                    TIrSequenceKeyItem irKeyItem = (TIrSequenceKeyItem)irItem;
                    tooltipText = irKeyItem.Name + " " + irKeyItem.DownTime.ToString() + "ms";
                    // Key and delay items are drawn with an image named after the item; GetImage
                    // falls back to the default image when that file is absent.
                    sequenceImage = GetImage( irItem.Name );
                }
                else if (irItem is TIrSequenceDelayItem)
                {
                    TIrSequenceDelayItem irDelayItem = (TIrSequenceDelayItem)irItem;
                    tooltipText = irDelayItem.Name + " " + irDelayItem.DelayTime.ToString() + "ms";
                    sequenceImage = GetImage( irItem.Name );
                }
                else if (irItem is TIrSequenceCodeItem)
                {
                TIrSequenceCodeItem irCodeItem = (TIrSequenceCodeItem)irItem;
                tooltipText = irCodeItem.Name + " " + irCodeItem.DownTime.ToString() + "ms";
                // Every code item shares the one "ircode" image whatever its name, so only its
                // tooltip tells code items apart.
                sequenceImage = GetImage( "ircode" );
                }
                PictureBox picBox = new PictureBox();
                picBox.Image = sequenceImage;
                // The name stores the list position, which SequenceItem_Click parses back to find
                // the item.
                picBox.Name = currentPosition.ToString();
                m_SequencePanel.Controls.Add( picBox );
                picBox.Top = 0;
                picBox.Left = left;
                picBox.Width = sequenceImage.Width;
                picBox.Height = sequenceImage.Height;
                picBox.Click += new EventHandler( this.SequenceItem_Click );
                m_ToolTipManager.SetToolTip(picBox, tooltipText );
                left += sequenceImage.Width;

                //add the swoop
                Image middleImage = m_imageFactory.GetOpaqueImage(GetImageName("zlink_middle"));
                PictureBox middleImageBox = new PictureBox();
                middleImageBox.Image = middleImage;
                middleImageBox.Top = 0;
                middleImageBox.Left = left;
                middleImageBox.Width = middleImage.Width;
                middleImageBox.Height = middleImage.Height;
                m_SequencePanel.Controls.Add(middleImageBox);
                left += middleImage.Width;
                currentPosition++;
            }
            //add the end
            Image endImage = m_imageFactory.GetOpaqueImage(GetImageName("end"));
            PictureBox picBoxEnd = new PictureBox();
            picBoxEnd.Image = endImage;
            // The end picture is named with Count, one past the last item, so selecting it lets
            // Learn and Add work at the end of the list.
            picBoxEnd.Name = currentPosition.ToString();
            m_SequencePanel.Controls.Add( picBoxEnd );
            picBoxEnd.Top = 0;
            picBoxEnd.Left = left;
            picBoxEnd.Width = endImage.Width;
            picBoxEnd.Height = endImage.Height;
            picBoxEnd.Click += new EventHandler( this.SequenceItem_Click );
            m_ToolTipManager.SetToolTip(picBoxEnd, "End of sequence" );
            // Forces the panel to repaint now with the new controls.
            m_SequencePanel.Refresh();
        }
        /// <summary>
        /// Gets the actual image file name from the base name, given to the editor.
        /// The file extension should be .bmp.
        /// </summary>
        /// <param name="imageBaseName">
        /// The base image name.
        /// </param>
        /// <returns>
        /// The image directory followed by the base image name and its extension.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the <paramref name="imageBaseName"/> string is null or empty.
        /// </exception>
        private string GetImageName( string imageBaseName )
        {
            // Unlike GetImage there is no fallback here; the directory is prefixed unchanged, so
            // it must already end with a separator, e.g. "zlink_start" becomes m_imageDir +
            // "zlink_start.bmp".
            if (imageBaseName == null || imageBaseName.Length == 0)
            {
                throw new ArgumentNullException("imageBaseName", "Parameter is null or empty");
            }

            string ext = Path.GetExtension(imageBaseName);

            if (ext.Length == 0)
            {
                ext = ".bmp";
            }

            return m_imageDir + imageBaseName + ext;
        }

        /// <summary>
        /// Handles clicks on item and end pictures. It first restores the normal image of the old
        /// selection. It then selects the clicked picture with its "_"-prefixed highlighted image,
        /// or clears the selection if the same picture was clicked again. For example, with
        /// position 1 selected, clicking it again restores its normal image and sets -1.
        /// </summary>
        private void SequenceItem_Click(object sender, EventArgs e)
        {
            // Set the previously selected item back to unhighlighted
            if (m_selectedPosition != -1)
            {
                // Uses the 2*position+1 layout built by DisplaySequence, e.g. position 2 maps to
                // control index 5.
                PictureBox oldPicImage = (PictureBox)m_SequencePanel.Controls[m_selectedPosition * 2 +1];
                // A position equal to Count is the end marker, which has no list element.
                if ( m_selectedPosition >= m_irSequence.Count ) 
                {
                    oldPicImage.Image = GetImage("end");
                }
                else
                {
                    TIrSequenceItem irItem = (TIrSequenceItem)m_irSequence[ m_selectedPosition ];
                    if (irItem is TIrSequenceCodeItem)
                    {
                        oldPicImage.Image = GetImage( "ircode" );
                    }
                    else 
                    {
                        oldPicImage.Image = GetImage( irItem.Name );
                    }
                }
            }

            PictureBox picBox = (PictureBox)sender;
            // Recovers the position stored in the picture name by DisplaySequence.
            int position = Convert.ToInt32(picBox.Name );
            if (position != m_selectedPosition )
            {
                m_selectedPosition = position;
                if ( m_selectedPosition >= m_irSequence.Count ) 
                {
                    // Highlighted images use the same names with a "_" prefix; GetImage falls back
                    // to "_default" for these.
                    picBox.Image = GetImage( "_end" );
                }
                else
                {
                    TIrSequenceItem irItem = (TIrSequenceItem)m_irSequence[ m_selectedPosition ];
                    if (irItem is TIrSequenceCodeItem)
                    {
                        picBox.Image = GetImage( "_ircode" );
                    }
                    else 
                    {
                        picBox.Image = GetImage( "_" + irItem.Name );
                    }
                }
            }
            else 
            {
                // Clicking the already selected picture toggles the selection off; its normal
                // image was restored above.
                m_selectedPosition = -1;
            }

            // Button states depend on the new selection, so they are recomputed on every click.
            ProcessButtons();
            m_SequencePanel.Refresh();
        }

        private void m_AddButton_Click(object sender, System.EventArgs e)
        {
            // Add and Edit share one dialog path; false asks it to add rather than edit.
            AddOrEditSequenceItem(false);     
        }

        /// <summary>
        /// ProcessButtons enables Learn only when something is selected, so the position here is
        /// never -1. On OK, the learned code is inserted before the selected item, or appended when
        /// the end marker is selected, since Insert at Count adds at the end.
        /// </summary>
        private void m_LearnButton_Click(object sender, System.EventArgs e)
        {
            TLearnCodeForm learnCodeDlg = new TLearnCodeForm(m_commandSet, m_deviceIds, m_commPort, m_learnedCodes);
            if (learnCodeDlg.ShowDialog(this) == DialogResult.OK)
			{
                if ( learnCodeDlg.LearnedCode != null )
                {
                    m_irSequence.Insert(m_selectedPosition, learnCodeDlg.LearnedCode);
                }
				// The row is rebuilt whenever OK is pressed, even if no code came back; on Cancel
				// the list is unchanged.
				DisplaySequence();								
			}

            // The learn dialog is disposed after use, whatever its result.
            learnCodeDlg.Dispose();
            ProcessButtons();
        }

        private void m_RemoveButton_Click(object sender, System.EventArgs e)
        {
            // Remove is enabled only for an item, never the end marker, so the index is valid. The
            // selection is cleared because the later positions shift down by one.
            m_irSequence.RemoveAt(m_selectedPosition);
            m_selectedPosition = -1;
            DisplaySequence();
            ProcessButtons();
        }

        /// <summary>
        /// Builds the path from the directory, the name and ".bmp" when the name has no extension.
        /// If the cache returns null, it tries "default", or "_default" for highlighted names, e.g.
        /// a missing "_x" loads "_default.bmp". If that is also missing it throws, so a failure
        /// here propagates out of DisplaySequence or the click handler.
        /// </summary>
        private Image GetImage(string imageName)
        {
            string ext = Path.GetExtension(imageName);

            if (ext.Length == 0)
            {
                ext = ".bmp";
            }

            string defImageName = "default";

            if (imageName.StartsWith("_"))
            {
                defImageName = "_" + defImageName;
            }
            Image image = m_imageFactory.GetOpaqueImage(m_imageDir + imageName + ext, false);

            if (image == null)
            {
                image = m_imageFactory.GetOpaqueImage(m_imageDir + defImageName + ext, false);
                if (image == null)
                {
                    throw new Exception("Unable to load image or default image");
                }
            }

            return image;
        }

        /// <summary>
        /// Each button needs a selection. Add also needs the single-key limit to be off or the list
        /// empty. Edit and Remove need an item rather than the end marker. Learn needs what Add
        /// needs, plus a command set, at least one device ID and a port above 0. Example:
        /// single-key with one item and the end selected leaves all four disabled.
        /// </summary>
        private void ProcessButtons()
        {
            if ((m_selectedPosition > -1) && (m_SingleKeySequence==false || (m_SingleKeySequence && m_irSequence.Count<1)))
            {
                m_AddButton.Enabled = true;
            }
            else
            {
                m_AddButton.Enabled = false;
            }
            // When Count is 0 the only selectable picture is the end, so the Count check and the
            // end check both rule Edit out.
            if ( (m_selectedPosition > -1) && m_irSequence.Count > 0 && m_selectedPosition != m_irSequence.Count)
                m_editButton.Enabled = true;
            else
                m_editButton.Enabled = false;

            if ((m_selectedPosition > -1) && m_commandSet != null && m_deviceIds != null &&
                m_deviceIds.Length > 0 && m_commPort > 0 && (m_SingleKeySequence==false || (m_SingleKeySequence && m_irSequence.Count<1)))
            {
                m_LearnButton.Enabled = true;
            }
            else
            {
                m_LearnButton.Enabled = false;
            }

            if ((m_selectedPosition > -1) && (m_selectedPosition < m_irSequence.Count))
            {
                m_RemoveButton.Enabled = true;
            }
            else
            {
                m_RemoveButton.Enabled = false;
            }

        }

        private void m_editButton_Click(object sender, System.EventArgs e)
        {
            // The same dialog is opened for editing the selected item.
            AddOrEditSequenceItem(true);
        }
        /// <summary>
        /// Open Dialog to enable adding or editing of Sequence Item 
        /// </summary>
        private void AddOrEditSequenceItem(bool edit)
        {
            // The dialog receives the live list and the selected position and changes the list
            // itself; its result is not checked, so the row is always rebuilt afterwards.
            TAddSequenceItemForm addItemDlg = new TAddSequenceItemForm(m_irSequence, m_selectedPosition, m_learnedCodes, m_imageDir, edit);
            addItemDlg.ShowDialog(this);
            addItemDlg.Dispose();
            // The rebuilt row shows only normal images, so the selection is cleared to match
            // before the buttons are recomputed.
            m_selectedPosition = -1;
            ProcessButtons();
            DisplaySequence();
        }
    }
}
