/*
 * Edits one product's name, type and image, and hosts a type-specific additional-info control
 * supplied by TAdditionalInfoFactory. Assigning ProductDetails copies the incoming record, records
 * its original name and type, redraws the fields, rebuilds the hosted control and clears the
 * modified flag. Edits to the name box, type combo, image browse or hosted control flow into
 * ChangeName and SetModified, which decide whether Apply is enabled. ApplyChanges lets the hosted
 * control save first, then re-registers every stored product that had the old name under the new
 * one, all between TProducts BeginUpdate and EndUpdate.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peldevio.Ixtavo;
using Peldevio.Ixtavo.Editor;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.DocumentView;
using System.IO;


namespace Peldevio.Ixtavo.Editor
{
	/// <summary>
	/// Summary description for TEditorControl.
	/// </summary>
	public class TEditorControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox m_productGroupBox;
		private System.Windows.Forms.GroupBox m_infoGroupBox;
		private System.Windows.Forms.TextBox m_productNameTextBox;
		private System.Windows.Forms.Label m_productNameLabel;
		private System.Windows.Forms.Label m_productImageLabel;
		private System.Windows.Forms.Button m_browseButton;
		private System.Windows.Forms.Label m_ProductTypeLabel;
		private System.Windows.Forms.ComboBox m_productTypeComboBox;
		private System.Windows.Forms.PictureBox m_productImagePictureBox;
		private System.Windows.Forms.Button m_applyButton;
		/// <summary>
		/// Full path of the image last passed to ChangeImage, set even when loading fails; it also
		/// seeds the Browse dialog's file name.
		/// </summary>
		private string m_imageLocation;
		/// <summary>
		/// Data store root; relative image names are appended to it by plain string concatenation.
		/// </summary>
		private string m_imageStore;
		/// <summary>
		/// The control's own copy of the product being edited; null means nothing is selected and
		/// the product group is disabled.
		/// </summary>
		private TProductDetails m_productDetails;

		/// <summary>
		/// Access to the type of product selected
		/// </summary>
		public TProductDetails ProductDetails
		{
			get {return m_productDetails;}
			set 
			{
				if(value != null)
				{
					// Fields are copied into a new object, so edits in this control change the
					// copy and not the caller's object.
					m_productDetails = new TProductDetails();
					m_productDetails.ProductName = value.ProductName;
					m_productDetails.ItemType = value.ItemType;
					if(value.ImageName != null)
					{
						m_productDetails.ImageName = value.ImageName;
					}
					// The original name and type let ChangeName accept an unchanged name and let
					// ApplyChanges detect a rename.
					m_originalProductName = value.ProductName;
					m_originalProductType = value.ItemType;
				}
				else
				{
					m_productDetails = null;
					m_originalProductName = null;
				}
				// Setting the text box and combo in RefreshProductDetails can fire their change
				// handlers, which mark the control modified, so SetModified(false) must run last
				// to reset the flag and recompute Apply.
				RefreshProductDetails(); 
				SetAdditionalInfoControl(); 
				SetModified(false);
			}
		}

		/// <summary>
		/// The list of objects that can be a source
		/// </summary>
		public ArrayList SourceTypes
		{
			get {return m_sourceTypes;}
			set 
				{
					// The current hosted control gets the list here; SetAdditionalInfoControl
					// passes it to each newly created one.
					m_sourceTypes = value; 
					if(m_additionalInfoControl != null)
					{
						m_additionalInfoControl.SourceTypes = value;
					}
				}
		}

		///////////////////////////////////////////////////////////
		// Specific variables needed for additional info controls
		private TAdditionalInfoControl	m_additionalInfoControl = null;
		private System.Windows.Forms.Panel m_additionalInfoPanel;
		private string m_originalProductName;
		private TProductDetails.ItemTypes m_originalProductType;
		/// <summary>
		/// Set only by ChangeName; while false, SetModified keeps Apply disabled.
		/// </summary>
		private bool m_nameValid = false;
		
		/// <summary>
		/// Read by RefreshProductDetails to decide whether the type combo is editable, so set it
		/// before assigning ProductDetails.
		/// </summary>
		public bool NewProduct = false;
		public bool Modified = false;
		ArrayList m_sourceTypes;
		
		//////////////////////////////////////////////////////////////////////
		// Standard data member
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Default constructor
		/// </summary>
		public TEditorControl()
		{
			InitializeComponent();
			m_imageStore = TDataStore.Instance.FullPath;
			// The combo offers only the types that TAdditionalInfoFactory reports as supported.
			foreach(TProductDetails.ItemTypes itemType in TProducts.Instance.GetAllTypesOfProduct())
			{
				if(TAdditionalInfoFactory.Instance.SupportProductType(itemType))
				{
					m_productTypeComboBox.Items.Add(itemType);
				}
			}
		}

		private void RefreshProductDetails()
		{
			// With no product, every field is cleared and the whole product group is disabled.
			if(m_productDetails == null)
			{
				m_productNameTextBox.Text = "";
				m_productTypeComboBox.SelectedIndex = -1;
				m_productImagePictureBox.Image = null;
				m_productGroupBox.Enabled = false;
			}
			else
			{
				m_productGroupBox.Enabled = true;
				m_productNameTextBox.Text = m_productDetails.ProductName;
				if(m_productDetails.ImageName != null)
				{
					ChangeImage(m_productDetails.ImageName);
				}
				else
				{
					// Clear the image details
					m_productImagePictureBox.Image = null;
				}
				m_productTypeComboBox.Text = m_productDetails.ItemType.ToString();
				// The type can be changed only for a new product.
				m_productTypeComboBox.Enabled = NewProduct;
			}
		}
		
		private void ChangeImage(string imageFile)
		{
			// The path is built from m_productDetails.ImageName, so callers set that first;
			// imageFile appears only in the error message.
			m_imageLocation = m_imageStore + m_productDetails.ImageName;
			try
			{
				Bitmap image = new Bitmap(m_imageLocation);
				// The colour of the top-left pixel becomes transparent.
				image.MakeTransparent(image.GetPixel(0,0));
				int height = image.Height;
				int width = image.Width;
				int newHeight = m_productImagePictureBox.Height;
				int newWidth = m_productImagePictureBox.Width;
				// Scale to the box height, then shrink to the box width if needed; multiplying
				// before dividing keeps integer precision. With the 128x56 box, a 200x100 image
				// gives 112x56, and a 400x100 image gives width 224, which is too wide, so height
				// 56*128/224 = 32 and the result is 128x32.
				width = width * newHeight/height;
				if(width > newWidth)
				{
					height = newHeight * newWidth/width;
					width = newWidth;
				}
				else
				{
					height = newHeight;
				}
				m_productImagePictureBox.Image = new Bitmap(image, width, height);
			}
			catch(Exception)
			{
				// Any failure in loading or scaling clears the picture and reports the file name.
				m_productImagePictureBox.Image = null;
				MessageBox.Show(	this, "The selected image (" + imageFile + ") is not a valid image file.", 		"Failure to open image", MessageBoxButtons.OK, MessageBoxIcon.Error);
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
			this.m_productGroupBox = new System.Windows.Forms.GroupBox();
			this.m_productTypeComboBox = new System.Windows.Forms.ComboBox();
			this.m_ProductTypeLabel = new System.Windows.Forms.Label();
			this.m_browseButton = new System.Windows.Forms.Button();
			this.m_productImageLabel = new System.Windows.Forms.Label();
			this.m_productImagePictureBox = new System.Windows.Forms.PictureBox();
			this.m_productNameLabel = new System.Windows.Forms.Label();
			this.m_productNameTextBox = new System.Windows.Forms.TextBox();
			this.m_infoGroupBox = new System.Windows.Forms.GroupBox();
			this.m_additionalInfoPanel = new System.Windows.Forms.Panel();
			this.m_applyButton = new System.Windows.Forms.Button();
			this.m_productGroupBox.SuspendLayout();
			this.m_infoGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_productGroupBox
			// 
			this.m_productGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_productGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.m_productTypeComboBox,
																							this.m_ProductTypeLabel,
																							this.m_browseButton,
																							this.m_productImageLabel,
																							this.m_productImagePictureBox,
																							this.m_productNameLabel,
																							this.m_productNameTextBox});
			this.m_productGroupBox.Location = new System.Drawing.Point(8, 0);
			this.m_productGroupBox.Name = "m_productGroupBox";
			this.m_productGroupBox.Size = new System.Drawing.Size(256, 120);
			this.m_productGroupBox.TabIndex = 0;
			this.m_productGroupBox.TabStop = false;
			this.m_productGroupBox.Text = "Product Information";
			// 
			// m_productTypeComboBox
			// 
			this.m_productTypeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_productTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_productTypeComboBox.Location = new System.Drawing.Point(16, 80);
			this.m_productTypeComboBox.Name = "m_productTypeComboBox";
			this.m_productTypeComboBox.Size = new System.Drawing.Size(88, 21);
			this.m_productTypeComboBox.TabIndex = 6;
			this.m_productTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.m_productTypeComboBox_SelectedIndexChanged);
			// 
			// m_ProductTypeLabel
			// 
			this.m_ProductTypeLabel.Location = new System.Drawing.Point(16, 64);
			this.m_ProductTypeLabel.Name = "m_ProductTypeLabel";
			this.m_ProductTypeLabel.Size = new System.Drawing.Size(100, 16);
			this.m_ProductTypeLabel.TabIndex = 5;
			this.m_ProductTypeLabel.Text = "Product Type";
			// 
			// m_browseButton
			// 
			this.m_browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_browseButton.Location = new System.Drawing.Point(176, 88);
			this.m_browseButton.Name = "m_browseButton";
			this.m_browseButton.Size = new System.Drawing.Size(72, 24);
			this.m_browseButton.TabIndex = 4;
			this.m_browseButton.Text = "&Browse...";
			this.m_browseButton.Click += new System.EventHandler(this.m_browseButton_Click);
			// 
			// m_productImageLabel
			// 
			this.m_productImageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_productImageLabel.Location = new System.Drawing.Point(120, 16);
			this.m_productImageLabel.Name = "m_productImageLabel";
			this.m_productImageLabel.Size = new System.Drawing.Size(80, 16);
			this.m_productImageLabel.TabIndex = 3;
			this.m_productImageLabel.Text = "Product Image";
			// 
			// m_productImagePictureBox
			// 
			this.m_productImagePictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_productImagePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_productImagePictureBox.Location = new System.Drawing.Point(120, 32);
			this.m_productImagePictureBox.Name = "m_productImagePictureBox";
			this.m_productImagePictureBox.Size = new System.Drawing.Size(128, 56);
			this.m_productImagePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.m_productImagePictureBox.TabIndex = 2;
			this.m_productImagePictureBox.TabStop = false;
			// 
			// m_productNameLabel
			// 
			this.m_productNameLabel.Location = new System.Drawing.Point(16, 16);
			this.m_productNameLabel.Name = "m_productNameLabel";
			this.m_productNameLabel.Size = new System.Drawing.Size(100, 16);
			this.m_productNameLabel.TabIndex = 1;
			this.m_productNameLabel.Text = "Product Name";
			// 
			// m_productNameTextBox
			// 
			this.m_productNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_productNameTextBox.Location = new System.Drawing.Point(16, 32);
			this.m_productNameTextBox.Name = "m_productNameTextBox";
			this.m_productNameTextBox.Size = new System.Drawing.Size(88, 20);
			this.m_productNameTextBox.TabIndex = 0;
			this.m_productNameTextBox.Text = "";
			this.m_productNameTextBox.TextChanged += new System.EventHandler(this.m_productNameTextBox_TextChanged);
			// 
			// m_infoGroupBox
			// 
			this.m_infoGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_infoGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.m_additionalInfoPanel});
			this.m_infoGroupBox.Location = new System.Drawing.Point(8, 128);
			this.m_infoGroupBox.Name = "m_infoGroupBox";
			this.m_infoGroupBox.Size = new System.Drawing.Size(256, 96);
			this.m_infoGroupBox.TabIndex = 1;
			this.m_infoGroupBox.TabStop = false;
			this.m_infoGroupBox.Text = "Additional Information";
			// 
			// m_additionalInfoPanel
			// 
			this.m_additionalInfoPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_additionalInfoPanel.AutoScroll = true;
			this.m_additionalInfoPanel.Location = new System.Drawing.Point(8, 16);
			this.m_additionalInfoPanel.Name = "m_additionalInfoPanel";
			this.m_additionalInfoPanel.Size = new System.Drawing.Size(240, 72);
			this.m_additionalInfoPanel.TabIndex = 0;
			// 
			// m_applyButton
			// 
			this.m_applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_applyButton.Location = new System.Drawing.Point(192, 232);
			this.m_applyButton.Name = "m_applyButton";
			this.m_applyButton.Size = new System.Drawing.Size(72, 23);
			this.m_applyButton.TabIndex = 2;
			this.m_applyButton.Text = "&Apply";
			this.m_applyButton.Click += new System.EventHandler(this.m_applyButton_Click);
			// 
			// TEditorControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_applyButton,
																		  this.m_infoGroupBox,
																		  this.m_productGroupBox});
			this.Name = "TEditorControl";
			this.Size = new System.Drawing.Size(272, 264);
			this.m_productGroupBox.ResumeLayout(false);
			this.m_infoGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handling
		private void m_productNameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Clearing the text while no product is loaded must not reach ChangeName, which
			// dereferences m_productDetails.
			if(m_productDetails != null)
			{
				ChangeName(m_productNameTextBox.Text);
			}
		}

		/// <summary>
		/// Applies the pending changes to the stored products.
		/// </summary>
		public void ApplyChanges()
		{
			TProducts.Instance.BeginUpdate();
			if(m_additionalInfoControl != null)
			{
				// The hosted control applies its own changes first and is given the old name so it
				// can find the stored entry.
				m_additionalInfoControl.ApplyChanges(m_productDetails, m_originalProductName);
			}
			// A rename happens only when there is an original name (not after MakeUnique) and it
			// differs from the current one.
			if(m_originalProductName != null && m_originalProductName != m_productDetails.ProductName)
			{
				string newProductName = m_productDetails.ProductName;
				ArrayList products = TProducts.Instance.GetProductsNamed(m_originalProductName);
				ArrayList types = TProducts.Instance.TypesInFactory(m_productDetails.ItemType);
				// Only products with the old name whose type is among the types TypesInFactory
				// returns for the edited type are renamed.
				ArrayList filteredProducts = new ArrayList();
				foreach(TProductDetails product in products)
				{		
					if(types.Contains(product.ItemType))
					{
						filteredProducts.Add(product);
					}
				}
				foreach(TProductDetails product in filteredProducts)
				{		
					switch(product.ItemType)
					{
						case TProductDetails.ItemTypes.RCU:
							TRcuDetails rcu = TRcuFactory.Instance.CreateRcuDetails(m_productDetails);
							// Remove is keyed by the old name, so it must run before ProductName
							// is overwritten; the entry is then re-added with the freshly fetched
							// type-specific details. Types without a case are left under the old
							// name.
							TProducts.Instance.Remove(product.ProductName, product.ItemType);
							product.ProductName = m_productDetails.ProductName;
							TProducts.Instance.Add(product, rcu);
							break;
						case TProductDetails.ItemTypes.Room:
							TRoom room = TRoomLibrary.Instance.GetRoom(m_productDetails);
							TProducts.Instance.Remove(product.ProductName, product.ItemType);
							product.ProductName = m_productDetails.ProductName;
							TProducts.Instance.Add(product, room);
							break;
						case TProductDetails.ItemTypes.Source:
							TSourceDetails source = TSourceFactory.Instance.GetSourceDetails(m_productDetails);
							TProducts.Instance.Remove(product.ProductName, product.ItemType);
							product.ProductName = m_productDetails.ProductName;
							TProducts.Instance.Add(product, source);
							break;
						case TProductDetails.ItemTypes.Driver:
						case TProductDetails.ItemTypes.DedicatedAmp:
						case TProductDetails.ItemTypes.Receiver:
							TControllerDetails controller = TControllerFactory.Instance.CreateControllerDetails(m_productDetails);
							TProducts.Instance.Remove(product.ProductName, product.ItemType);
							product.ProductName = m_productDetails.ProductName;
							TProducts.Instance.Add(product, controller);
							break;
						
					}
				}
			}

			// The applied values become the baseline for later rename checks.
			m_originalProductName = m_productDetails.ProductName;
			m_originalProductType = m_productDetails.ItemType;
			SetModified(false);
			TProducts.Instance.EndUpdate(false);
		}
		
		private void m_applyButton_Click(object sender, System.EventArgs e)
		{
			// Clicking Apply does nothing unless a change is pending.
			if(Modified == true)
			{
				ApplyChanges();
			}
		}

		private void m_browseButton_Click(object sender, System.EventArgs e)
		{
			// displays a open dialog box to allow the user to choose an image
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.FileName = m_imageLocation;
			DialogResult result = fileDialog.ShowDialog(this);
			if(result == DialogResult.OK)
			{
				string productPath = Path.GetDirectoryName(fileDialog.FileName);
                string imageFileName = Path.GetFileName(fileDialog.FileName);
                // Files from outside the store's Images folder (compared without regard to case)
                // are copied in, overwriting any same-named file.
                string dataStoreImageFolder = m_imageStore + "Images";
                
                // If image is in datastore, no copying necessary
                if (String.Compare(productPath, dataStoreImageFolder, true) != 0)
                {
                    File.Copy(fileDialog.FileName, dataStoreImageFolder + "\\" + imageFileName, true);
                }

				// The stored name is relative to the data store, for example Images/amp.bmp; Mono's
				// bitmap loading does not map a backslash.
				imageFileName = "Images/" + imageFileName;
				// ChangeImage reads ImageName from m_productDetails, so it is set before the call.
				m_productDetails.ImageName = imageFileName;
				ChangeImage(imageFileName);
				SetModified(true);
			}
		}
		#endregion

		#region Event sensitive Methods

		private void SetAdditionalInfoControl()
		{
			if(m_additionalInfoControl != null)
			{
				Focus();

				// The old hosted control is removed from the panel before the replacement is
				// built.
				m_additionalInfoPanel.Controls.Remove(m_additionalInfoControl);
				m_additionalInfoControl = null;
			}

			// The factory is also called with null details when the product is cleared, and its
			// result is used without a null check. A non-null ExistingProductName replaces the
			// rename baseline.
			m_additionalInfoControl = TAdditionalInfoFactory.Instance.GetAdditionalInfoControl(m_productDetails);
			if(m_additionalInfoControl.ExistingProductName != null)
			{
				m_originalProductName = m_additionalInfoControl.ExistingProductName;
			}
			m_additionalInfoControl.ModifiedChanged += new EventHandler(m_additionalInfoControl_ModifiedChanged);
			m_additionalInfoControl.SourceTypes = m_sourceTypes;
			m_additionalInfoPanel.Controls.Add(m_additionalInfoControl);
			// The info group is enabled only when the hosted control asks to show its properties.
			m_infoGroupBox.Enabled = m_additionalInfoControl.ShowAdditionalProperties;
		}
		
		private void m_additionalInfoControl_ModifiedChanged(object sender, System.EventArgs e)
		{
			// Only a change to modified is passed up; the hosted control returning to unmodified
			// does not clear this control's flag.
			if(m_additionalInfoControl.Modified == true)
			{
				SetModified(true);
			}
		}

		/// <summary>
		/// Private method to assign product type and update the local controls so that they are appropriate.
		/// </summary>
		/// 
		private void m_productTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(m_productDetails != null)
			{
				// A new type needs a new hosted control, and the name is checked again because its
				// validity depends on the type.
				m_productDetails.ItemType = (TProductDetails.ItemTypes)(m_productTypeComboBox.SelectedItem);
				SetAdditionalInfoControl();
				ChangeName(m_productNameTextBox.Text);
			}
		}

		/// <summary>
		/// Apply is enabled only when modified and valid. Validity needs the hosted control's Valid
		/// (true if there is none), a valid name, loaded details, an image name, a product name and
		/// a selected type. For example, a new product with no image keeps Apply disabled.
		/// </summary>
		private void SetModified(bool modified)
		{
			Modified = modified;
			bool valid;
			if(m_additionalInfoControl != null)
			{
				valid = m_additionalInfoControl.Valid;
			}
			else
			{
				valid = true;
			}
			if(m_nameValid == false)
			{
				valid = m_nameValid;
			}
			
			if(m_productDetails == null)
			{
				valid = false;
			}
			else if(m_productDetails.ImageName == null || m_productDetails.ProductName == null || m_productTypeComboBox.SelectedIndex == -1)
			{
				valid = false;
			}
			m_applyButton.Enabled = (modified && valid);
			// Clearing the flag also clears the hosted control's flag, so both start clean again.
			if(modified == false && m_additionalInfoControl != null)
			{
				m_additionalInfoControl.Modified = false;
			}
		}

		/// <summary>
		/// Public method to change the product name and update the additional controls
		/// </summary>
		/// <param name="name"></param>
		public void ChangeName(string name)
		{
			m_productDetails.ProductName = name;
			m_productNameTextBox.Text = name;
			m_nameValid = false;
			// Names are checked only when a control is hosted; otherwise m_nameValid stays false
			// and Apply stays disabled. In order: the unchanged original name is accepted; a name
			// already used for this type is rejected; a name NeededByFactory is accepted and
			// rebuilds the hosted control; any other name is accepted.
			if(m_additionalInfoControl != null)
			{
				if(m_originalProductName == name)
				{
					m_nameValid = true;
				}
				else if(TProducts.Instance.GetProduct(name, m_productDetails.ItemType) != null)
				{
					m_nameValid = false;
				}
				else if(TProducts.Instance.NeededByFactory(name, m_productDetails.ItemType))
				{
					m_nameValid = true;
					SetAdditionalInfoControl();
				}
				else if(TProducts.Instance.ProductExists(name))
				{
					m_nameValid = true;
				}
				else 
				{
					m_nameValid = true;
				}
			}
			SetModified(true);
		}

		/// <summary>
		/// Public Method to clear the saved productName and detatch from currently stored Products
		/// </summary>
		public void MakeUnique()
		{
			// With no original name, ApplyChanges renames no stored entries and ChangeName treats
			// the name as new; for example "Amp" becomes "Copy of Amp". A product must be loaded.
			m_originalProductName = null;
			ChangeName("Copy of " + m_productDetails.ProductName);
			if(m_additionalInfoControl != null)
			{
				m_additionalInfoControl.MakeUnique();
			}
		}

		#endregion
	}
}
