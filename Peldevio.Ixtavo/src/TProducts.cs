using System;
using System.Collections;
using System.IO;

using System.Windows.Forms;

using System.Xml;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.Containers;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.Factories;
using Peldevio.ApplicationBlocks.DocumentView;

namespace Peldevio.Ixtavo
{
    // basically a copy of TProductMaster, but all encapsulated inside a Document class so it can interact
    // properly with the TDataStore system, and is serialized for you
    // other change: Initial implementation of TTreeProducts, used TProductMaster's data slot
    // for tree nodes, can't do that since Document version uses that slot

    /// <summary>
    /// Folders with products for persistence of basic product type, really the product factories keep multiple copies of product inside themselves.
    /// as store things needed for more than one product type (rooms, sources, rcus)
    /// </summary>
	public class TProducts : TDocumentBaseXml
    {
        #region singleton
        // singleton stuff
        private static WeakReference m_instanceInternal = null;

        /// <summary>
        /// You can Dispose of it, and it will create a new one for you, but only one of them per system, unlike TRoomLibrary, this has more than
        /// one distinct list of rooms per instance
        /// </summary>
		public static TProducts Instance
        {
            get
            {
                // The weak reference lets the collector reclaim the instance once no caller holds
                // it, so the next access builds and reloads a fresh one from disk.
                if (m_instanceInternal == null || !m_instanceInternal.IsAlive)
                    m_instanceInternal = new WeakReference(new TProducts());
                // Target is read after the check, so a collection between the two lines could
                // yield null; keep a strong local if that matters.
                return (TProducts)m_instanceInternal.Target;
            }
        }

        #endregion
        #region Types
        private Hashtable m_ProductsByType;
        private string m_ProductsDirectory;

        /// <summary>
        /// List of all products, indexed by type, secondary index product name
        /// </summary>
        [XmlIgnore()]
        public ArrayList ProductsList
        {
            get
            {
                ArrayList allProducts = new ArrayList();
                foreach (Hashtable typedProducts in m_ProductsByType.Values)
                {
                    allProducts.AddRange(typedProducts.Values);
                }
                return allProducts;
            }
        }

        #endregion
        #region Construction and Serialization Initialization, Destruction

        private TProducts()
        {
            m_ProductsByType = new Hashtable();

            string path = TDataStore.Instance.FullPath;
            // FullPath is concatenated directly, so it must already end with a separator or the
            // folder name runs into the last path segment.
            m_ProductsDirectory = path + @"Products\"; // in TDataStore (parent folder of data store item will hold Products folder)

            // just in case we have been cleaned out
            Directory.CreateDirectory(m_ProductsDirectory);

            // Set before loading so the initial load's updates are shown.
            ShowContinuousUpdates = true;

            LoadProducts();
        }
        // mostly copied procedures from old TProductMaster, factories
        // need to load, and save themselves, rather than being done through specific tools
        private void LoadProducts()
        {
            // Loading is bracketed by BeginUpdate/EndUpdate so listeners see one change rather
            // than one per file.
            BeginUpdate();
            // foreach product in folder, attempt to read product xml file and store it, if successful
            string[] files = Directory.GetFiles(m_ProductsDirectory, "*.xml");
            foreach (string file in files)
            {
                try
                {
                    using (FileStream stream = new System.IO.FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        // The item type inside the file decides the factory, not the file name, so
                        // a renamed file still loads under its real type.
                        TProductDetails pdt = DeserializeProductDetails(stream);
                        bool didadd = false;
                        switch (pdt.ItemType)
                        {
                            case TProductDetails.ItemTypes.Driver:
                            case TProductDetails.ItemTypes.DedicatedAmp:
                            case TProductDetails.ItemTypes.Receiver:
                                // A product is listed only when its factory can supply matching
                                // details, so an orphan XML file stays on disk but never appears
                                // in the lists.
                                if (TControllerFactory.Instance.CreateControllerDetails(pdt) != null)
                                    didadd = true;
                                break;
                            case TProductDetails.ItemTypes.Source:
                                if (TSourceFactory.Instance.GetSourceDetails(pdt) != null)
                                    didadd = true;
                                break;
                            case TProductDetails.ItemTypes.RCU:
                                if (TRcuFactory.Instance.CreateRcuDetails(pdt) != null)
                                    didadd = true;
                                break;
                            case TProductDetails.ItemTypes.Room:
                                if (TRoomLibrary.Instance.GetRoom(pdt) != null)
                                    didadd = true;
                                break;
                        }
                        if (didadd)
                        {
                            // Hashtable.Add throws on a duplicate name within a type; the empty
                            // catch below then drops that second file silently.
                            if (m_ProductsByType.ContainsKey(pdt.ItemType))
                                ((Hashtable)m_ProductsByType[pdt.ItemType]).Add(pdt.ProductName, pdt);
                            else
                            {
                                Hashtable typedHashTable = new Hashtable();
                                m_ProductsByType.Add(pdt.ItemType, typedHashTable);
                                typedHashTable.Add(pdt.ProductName, pdt);
                            }
                        }
                    }//using
                }
                catch 
                {
                }
            }
            // now the state is created, so update state and load
            State = TDocumentState.dsLoaded;
            // Any file that fails to open, parse or register is skipped without notice, so a load
            // never fails as a whole.
            EndUpdate(false);
        }

        /// <summary>
        /// Product details from a steam
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public TProductDetails DeserializeProductDetails(System.IO.Stream stream)
        {
            try
            {
                XmlSerializer x = new XmlSerializer(typeof (TProductDetails));
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are refused and no resolver is set, so a product file cannot pull in
                // external entities or other files.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    return (TProductDetails) x.Deserialize(reader);
                }
            }
            catch(Exception e)
            {
                // Every failure, including a null stream or malformed XML, surfaces as this one
                // exception type with the cause kept as the inner exception.
                throw new Exception("Unable to deserialize product from stream",e);
            }
        }
        /// <summary>
        /// product details to a stream
        /// </summary>
        /// <param name="pdtDetails"></param>
        public void SerializeProductDetails(TProductDetails pdtDetails)
        {
            // The file name is name_type.xml, e.g. "Amp1" of type Receiver gives
            // "Amp1_Receiver.xml"; RemoveProduct builds the same name, so both must change
            // together. FileMode.Create overwrites an existing file.
            Stream s = new FileStream(m_ProductsDirectory + pdtDetails.ProductName + "_" + pdtDetails.ItemType + ".xml", FileMode.Create, FileAccess.Write);
            try
            {
                SerializeProductDetails(pdtDetails, s);
            }
            finally
            {
                if (s!=null) s.Dispose();
            }
        }
        /// <summary>
        /// product details to a steam
        /// </summary>
        /// <param name="pdtDetails"></param>
        /// <param name="stream"></param>
        public void SerializeProductDetails(TProductDetails pdtDetails, System.IO.Stream stream)
        {
            try
            {
                // The runtime type is used, so a subclass of TProductDetails is written with its
                // own members.
                XmlSerializer x = new XmlSerializer(pdtDetails.GetType());
                x.Serialize(stream, pdtDetails);
            }
            catch (XmlException)
            {
                // Only XmlException is wrapped here; other serializer errors, such as
                // InvalidOperationException, pass through unchanged.
                throw new Exception("Unable to serialize product " + pdtDetails.ProductName + " to disk");
            }
        }

        /// <summary>
        /// Destruct me, also frees up instance
        /// </summary>
        public void Destroy()
        {
            // This only forces a collection; the weak singleton is freed only if no caller still
            // references it.
            GC.Collect();
        }
        #endregion
        #region Add, for rooms and sources
        /// <summary>
        /// Adds a source, along with product
        /// </summary>
        /// <param name="productDetails"></param>
        /// <param name="sourceDetails"></param>
		public void Add(TProductDetails productDetails, TSourceDetails sourceDetails)
        {
            TSourceFactory.Instance.AddSource(sourceDetails);
            AddProduct(productDetails.ProductName, productDetails.ItemType, productDetails.ImageName);
        }
        /// <summary>
        /// Adds an rcu, along with product
        /// </summary>
        /// <param name="productDetails"></param>
        /// <param name="rcuDetails"></param>
        public void Add(TProductDetails productDetails, TRcuDetails rcuDetails)
        {
            TRcuFactory.Instance.AddRcu(rcuDetails);
            AddProduct(productDetails.ProductName, productDetails.ItemType, productDetails.ImageName);
        }
        /// <summary>
        /// Adds a controller, along with product
        /// </summary>
        /// <param name="productDetails"></param>
        /// <param name="controllerDetails"></param>
		public void Add(TProductDetails productDetails, TControllerDetails controllerDetails)
        {
            // overwrite any old controllers and delete all configurations!!
            if (TControllerFactory.Instance.CreateControllerDetails(productDetails) != null)
                TControllerFactory.Instance.RemoveController(productDetails.ProductName);
            
            TControllerFactory.Instance.AddController(controllerDetails);
            // AddProduct throws if the same name and type is already listed, after the factory has
            // already taken the new details.
            AddProduct(productDetails.ProductName, productDetails.ItemType, productDetails.ImageName);
        }
        /// <summary>
        /// Adds a room, along with product
        /// </summary>
        public void Add(TProductDetails productDetails, TRoom room)
        {
            TRoomLibrary.Instance.AddRoom(room);
            AddProduct(productDetails.ProductName, productDetails.ItemType, productDetails.ImageName);
        }
        #endregion
        #region Add and Remove for products

        /// <summary>
        /// Simple encapsulation, so that other code appears cleaner
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="imageName"></param>
        private void AddProduct(string name, TProductDetails.ItemTypes type, string imageName)
        {
            TProductDetails pdtDetails = new TProductDetails(name, type, imageName);
            // The in-memory list is updated before the file is written, so a failed write leaves a
            // listed product with no file on disk.
            AddToProductsByType(pdtDetails);

            // ensure that we have an image in cache
            TImageCache.Instance.GetOpaqueImage(imageName, false);

            SerializeProductDetails(pdtDetails);
        }

        /// <summary>
        /// Simple encapsulation, so that other code appears cleaner
        /// No overwriting of a product
        /// </summary>
        /// <param name="product"></param>
        private void AddToProductsByType(TProductDetails product)
        {
            Hashtable typeSpecificProducts = (Hashtable)m_ProductsByType[product.ItemType];
            if (typeSpecificProducts==null)
            {
                typeSpecificProducts = new Hashtable();
                m_ProductsByType.Add(product.ItemType, typeSpecificProducts);
            }

            typeSpecificProducts.Add(product.ProductName, product);
        }

        /// <summary>
        /// Encapsulation, so that other code appears cleaner
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool Remove(string name, TProductDetails.ItemTypes type)
        {
            bool didremove = false;
            // always remove the product details
            didremove = RemoveProduct(name, type);
            // remove from factories if needed
            if (NeededByFactory(name, type) == false)
            {
                switch(type)
                {
                    case TProductDetails.ItemTypes.Driver:
                    case TProductDetails.ItemTypes.DedicatedAmp:
                    case TProductDetails.ItemTypes.Receiver:
                        TControllerFactory.Instance.RemoveController(name);
                        break;
                    case TProductDetails.ItemTypes.Source:
                        TSourceFactory.Instance.RemoveSource(name);
                        break;
                    case TProductDetails.ItemTypes.RCU:
                        TRcuFactory.Instance.RemoveRcu(name);
                        break;
                    case TProductDetails.ItemTypes.Room:
                        TRoomLibrary.Instance.RemoveRoom(name);
                        break;
                }
            }

            return didremove;
        }
        #endregion
        #region For TTreeProducts

        ///<summary>
        /// Used for the tree project manager, is a reference to an existing product, so only for reading info.
        /// Null system: this version doesn't have the product node&amp;product data system
        /// Now went missing in the TProductDetails-use switch have to go through product details now thats all we have
        ///</summary>
        public TProductDetails GetProduct(string name, TProductDetails.ItemTypes type)
        {
            TProductDetails pdtDetails = null;
            // An unknown type yields an empty table rather than null, so this returns null for a
            // missing product either way.
            Hashtable typeProducts = GetProductsOfType(type);
            if (typeProducts!=null)
            {
                pdtDetails = (TProductDetails)typeProducts[name];
            }
            return pdtDetails;
        }

        /// <summary>
        /// Checks to see if any type of product has this name, will return true if it does, sample
        /// use is when adding a new product to tree project manager, to ensure that there are not duplicate product
        /// names inside the same project (which might screw up the DB directories or whatever), even if the system allows
        /// it to be created
        /// </summary>
        public bool ProductExists(string name)
        {
            bool exists = false;
            // A name counts as taken across all six types, not just within one.
            if (GetProduct(name, TProductDetails.ItemTypes.DedicatedAmp) != null ||
                GetProduct(name, TProductDetails.ItemTypes.Receiver) != null ||
                GetProduct(name, TProductDetails.ItemTypes.Driver) != null ||
                GetProduct(name, TProductDetails.ItemTypes.Room) != null ||
                GetProduct(name, TProductDetails.ItemTypes.Source) != null ||
                GetProduct(name, TProductDetails.ItemTypes.RCU) != null)
                
                exists = true;

            return exists;
        }

        /// <summary>
        /// Get the list of product types that need to be created in the factories
        /// </summary>
        public ArrayList TypesInFactory(TProductDetails.ItemTypes type)
        {
		    ArrayList types=new ArrayList();

            // Driver, DedicatedAmp and Receiver all map to the controller factory, so they are
            // returned together; other types map only to themselves.
            switch(type)
            {
                case TProductDetails.ItemTypes.Driver:
                case TProductDetails.ItemTypes.DedicatedAmp:
                case TProductDetails.ItemTypes.Receiver:
                    types.Add(TProductDetails.ItemTypes.DedicatedAmp);
                    types.Add(TProductDetails.ItemTypes.Driver);
                    types.Add(TProductDetails.ItemTypes.Receiver);
                    break;
                case TProductDetails.ItemTypes.Room:
                    types.Add(TProductDetails.ItemTypes.Room);
                    break;
                case TProductDetails.ItemTypes.Source:
                    types.Add(TProductDetails.ItemTypes.Source);
                    break;
                case TProductDetails.ItemTypes.RCU:
                    types.Add(TProductDetails.ItemTypes.RCU);
                    break;
            }

            return types;
        }

        /// <summary>
        /// has the type already been created in a factory by another product that maps to it
        /// </summary>
        public bool NeededByFactory(string name, TProductDetails.ItemTypes type)
        {
            bool exists = false;
            ArrayList types=TypesInFactory(type);

            foreach(TProductDetails.ItemTypes itype in types)
            {
                if (GetProduct(name, itype)!=null)
                {
                    exists=true;
                    break;
                }
            }

            return exists;
        }
        #endregion
        #region For tree project manager

        /// <summary>
        /// From TProductMaster
        /// Returns False if the product was not found, or if the serial number the Tprogram
        /// being removed references can't be deleted (ie it's the MAX SERIAL number, unable to
        /// use it this way because of tProductMaster
        /// Does not set TProject to dirty, implemented in the tree project manager when this returns true
        /// </summary>
        ///<param name="name">Name of the product to remove</param>
        ///<param name="sType">Type of the product to remove</param>
        private bool RemoveProduct(string name, TProductDetails.ItemTypes sType)
        {
            // false is returned if the product is not found
            bool removedproduct = false;

            if (m_ProductsByType.ContainsKey(sType))
            {
                Hashtable typeProducts = (Hashtable)m_ProductsByType[sType];

                TProductDetails pdt = (TProductDetails)typeProducts[name];
                if (pdt != null)
                {
                    try
                    {
                        // A missing or locked file is ignored; the entry is still dropped from
                        // memory and counted as removed.
                        File.Delete(m_ProductsDirectory + pdt.ProductName + "_" + pdt.ItemType + ".xml");
                    }
                    catch
                    {
                    }
                    typeProducts.Remove(name);
                    // Empty type tables are dropped so GetTypesOfProduct lists only types that
                    // still have products.
                    if (typeProducts.Count == 0)
                        m_ProductsByType.Remove(sType);
                    removedproduct = true;
                }
            }
            return removedproduct;
        }

        /// <summary>
        /// All the available product types (ie, what do I need to include in the drooping list, or what
        /// product types to search for serial numbers and stuff, since this system provides the same info that
        /// tProductMaster did in this area
        /// </summary>
        public ArrayList GetTypesOfProduct()
        {
            ArrayList types = new ArrayList();
            ICollection keys = m_ProductsByType.Keys;
            // Order follows the hashtable and is not stable.
            foreach (TProductDetails.ItemTypes s in keys)
            {
                types.Add(s);
            }
            return types;
        }
        /// <summary>
        /// Returns all types the factory can provide
        /// </summary>
        public ArrayList GetAllTypesOfProduct()
        {
            ArrayList types = new ArrayList();
            types.Add(TProductDetails.ItemTypes.DedicatedAmp);
            types.Add(TProductDetails.ItemTypes.Driver);
            types.Add(TProductDetails.ItemTypes.RCU);
            types.Add(TProductDetails.ItemTypes.Receiver);
            types.Add(TProductDetails.ItemTypes.Room);
            types.Add(TProductDetails.ItemTypes.Source);

            return types;
        }

        /// <summary>
        /// Allows hashtable enumeration of products of a certain type listed in this class
        /// </summary>
        public Hashtable GetProductsOfType(TProductDetails.ItemTypes type)
        {
            // allows reading of products, but not editing of them
            Hashtable productsOfType = new Hashtable();
            // Each inner table holds a single type, so the first matching item identifies it. The
            // live table is returned, not a copy, so callers can change the stored products
            // through it.
            ICollection productsCategories = m_ProductsByType.Values;
            ICollection productsCategory;

            foreach (Hashtable productsDetails in productsCategories)
            {
                productsCategory = productsDetails.Values;
                foreach (TProductDetails productDetails in productsCategory)
                {
                    if (productDetails.ItemType == type)
                    {
                        productsOfType = productsDetails;
                        break;
                    }
                }
            }
            return productsOfType;
        }
        /// <summary>
        /// Finds products with this name
        /// </summary>
        public ArrayList GetProductsNamed(string name) 
        {
            // allows reading of products, but not editing of them
            ArrayList products = new ArrayList();
            ICollection productCategories = m_ProductsByType.Values;
            foreach (Hashtable productsByType in productCategories)
            {
                // A name can match once per type, e.g. a Receiver and a Driver of the same name
                // give two results.
                TProductDetails product = (TProductDetails)productsByType[name];
                if (product != null)
                {
                    products.Add(product);
                }
            }

            return products;
        }
        #endregion
    }
}
