/*
 * Keeps an in-memory table of source details keyed by model name, filled from XML files in a
 * Sources folder under the data store path and kept in step with that folder. AddSource and
 * SerializeSourceDetails write a model's file, and RemoveSource deletes it. Lookups match a
 * product's name against the model keys, so a product is found only when its name equals a model.
 * The instance is held only weakly, so once it is collected the next Instance call builds a new
 * one that rereads every file.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Peldevio.ApplicationBlocks.DataStore;
using Peldevio.ApplicationBlocks.DocumentView;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldevio.Ixtavo
{
    /// <summary>
    /// Summary description for TSourceFactory.
    /// Singleton factory for creation of the specific note device
    /// objects located in the source configuration file.
    /// </summary>
    public class TSourceFactory
    {
        /// <summary>
        /// A weak reference lets the factory be collected when no caller holds it; only written
        /// changes survive, because a rebuilt instance reloads from disk.
        /// </summary>
        static private WeakReference m_instanceInternal;

        /// <summary>
        /// Model name to TSourceDetails; Hashtable.Add throws on a model that is already present.
        /// </summary>
        private Hashtable m_Sources;
        private string m_SourcesDirectory = "";

        static public TSourceFactory Instance
        {
            get
            {
                if(m_instanceInternal == null || m_instanceInternal.IsAlive == false)
                {
                    m_instanceInternal = new WeakReference(new TSourceFactory());
                }
                return (TSourceFactory) m_instanceInternal.Target;
            }
        }


        private TSourceFactory()
        {
            m_Sources = new Hashtable();
            string dataDir = TDataStore.Instance.FullPath;
            // FullPath is joined without a separator, so it must end with one: a FullPath of X\
            // gives X\Sources\.
            m_SourcesDirectory = dataDir + @"Sources\";
            // CreateDirectory does nothing if the folder exists, and it stops GetFiles from
            // throwing on a first run.
            Directory.CreateDirectory(m_SourcesDirectory);

            LoadSources();            
        }

        private void LoadSources()
        {
            string[] files = Directory.GetFiles(m_SourcesDirectory, "*.xml");

            foreach(string file in files)
            {
                try
                {
                    using(FileStream srcStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        TSourceDetails srcDetails = DeserializeSourceDetails(srcStream);
                        // The key comes from the model inside the file, not the file name.
                        m_Sources.Add(srcDetails.SourceModel, srcDetails);
                    }
                }
                catch
                {
                }
            }
        }

        public void AddSource(TSourceDetails source)
        {
            // Add throws on a duplicate model before anything is written, so this never replaces
            // an entry; updates go through SerializeSourceDetails.
            m_Sources.Add(source.SourceModel, source);
            SerializeSourceDetails(source);
        }

        public void RemoveSource(string model)
        {
            if(m_Sources.ContainsKey(model))
            {
                m_Sources.Remove(model);
                // The path matches the one SerializeSourceDetails writes, and File.Delete does not
                // throw if the file is absent.
                File.Delete(m_SourcesDirectory + model + ".xml");
            }
        }

        public TSourceDetails GetSourceDetails(TProductDetails product)
        {
            if(m_Sources.ContainsKey(product.ProductName))
            {
                // This returns the stored object itself, so a caller's edits change the table;
                // LoadSourceDetails returns a clone instead.
                return (TSourceDetails)m_Sources[product.ProductName];
            }

            return null;
        }

        public ArrayList GetSourceTypes(bool includeEmbedded)
        {
            ArrayList list = new ArrayList();

            foreach(TSourceDetails src in m_Sources.Values)
            {
                //try and keep the source types unique
                if(!src.IsEmbedded || includeEmbedded)
                {
                    if(IsNewType(list, src.SourceType))
                    {
                        list.Add(src.SourceType);
                    }
                }
            }

            list.Sort();
            return list;
        }

        public Array GetSourceNamesOfType(string type)
        {
            ArrayList list = new ArrayList();

            foreach(TSourceDetails src in m_Sources.Values)
            {
                // The type match is exact and case-sensitive. The result is not sorted and follows
                // hashtable order.
                if(type == src.SourceType)
                {
                    list.Add(src.SourceModel);
                }
            }

            return list.ToArray();
        }

        public Hashtable GetSourcesOfType(string type)
        {
            Hashtable sources = new Hashtable();

            foreach(TSourceDetails src in m_Sources.Values)
            {
                if(type == src.SourceType)
                {
                    // The values are the shared stored objects, not copies.
                    sources.Add(src.SourceModel, src);
                }
            }

            return sources;
        }

        private bool IsNewType(ArrayList list, string element)
        {
            //assume the type hasn't already been added
            bool newType = true;

            // The loop scans the whole list without stopping early; any equal string marks the
            // type as already present.
            foreach(string existingType in list)
            {
                if(existingType == element)
                {
                    newType = false;
                }
            }

            return newType;
        }


        public TSourceDevice CreateSource(TSourceDetails srcDetails, TProductDetails productDetails)
        {
            if((srcDetails == null) || (productDetails == null))
            {
                throw new Exception("Unable to create a TSourceDevice object - null TSourceDetails object parameter");
            }
            // Any exception from the device constructors is rethrown wrapped, with the original as
            // the inner exception.
            try
            {
				bool isPeldevioSource = srcDetails.PeldevioSource;
                // A false PeldevioSource selects the third-party device, and a true one selects
                // the Peldevio device.
                if (isPeldevioSource == false)
                {
                    // A false PeldevioSource gives a third-party device, and a true one gives an
                    // Peldevio device.
                    return new TThirdPartySourceDevice(srcDetails, productDetails);
                }
                else if(isPeldevioSource == true)
                {
                    return new TPeldevioSourceDevice(srcDetails, productDetails);
                }
                else
                {
                    return null;
                }
            }
            catch(Exception e)
            {
                throw new Exception("Unable to create a TSourceDevice object", e);
            }
        }

        public TSourceDetails LoadSourceDetails(TProductDetails prodDetails)
        {
            if(m_Sources.ContainsKey(prodDetails.ProductName))
            {
                // The clone lets callers edit the details without touching the table; null means
                // no model matches the product name.
                return((TSourceDetails)m_Sources[prodDetails.ProductName]).Clone();
            }

            return null;
        }


        /// <summary>
        /// Serializes the data contained in a <see cref="TSourceDetails"/> object stream 
        /// to an xml document
        /// </summary>
        /// <param name="srcDetails">The source object to serialize</param>
        public void SerializeSourceDetails(TSourceDetails srcDetails)
        {
            if(srcDetails == null)
            {
                throw new ArgumentNullException("srcDetails", "Cannot serialize without source details");
            }

            // FileMode.Create truncates an existing file for the model, and the using block closes
            // the stream even if serialization throws.
            using(Stream stream = new FileStream(m_SourcesDirectory + srcDetails.SourceModel + ".xml", FileMode.Create, FileAccess.Write))
            {
                SerializeSourceDetails(srcDetails, stream);
            }
        }

        /// <summary>
        /// Deserializes a <see cref="TSourceDetails"/> object from a stream
        /// </summary>
        /// <param name="stream">The stream to deserialize from</param>
        /// <returns>The object created from the serialized stream</returns>
        public TSourceDetails DeserializeSourceDetails(Stream stream)
        {
            if(stream == null)
            {
                throw new ArgumentNullException("stream", "Must provide a valid stream for deserialization");
            }
            try
            {
                XmlSerializer srcDetailsSerializer = new XmlSerializer( typeof(TSourceDetails) );
                // Any failure, including malformed XML, comes out as a wrapped Exception, which
                // LoadSources catches to skip that file.
                return (TSourceDetails)srcDetailsSerializer.Deserialize( stream );
            }
            catch(Exception e)
            {
                throw new Exception("Unable to deserialize source from stream", e);
            }
        }

        /// <summary>
        /// Serializes the data contained in a <see cref="TSourceDetails"/> object stream 
        /// to an xml document stream passed in
        /// </summary>
        /// <param name="srcDetails">The source object to serialize</param>
        /// <param name="stream">The document stream to serialize on</param>
        public void SerializeSourceDetails(TSourceDetails srcDetails, Stream stream)
        {
            if(srcDetails == null)
            {
                throw new ArgumentNullException("srcDetails", "Cannot serialize without source details");
            }
            if(stream == null)
            {
                throw new ArgumentNullException("stream", "Must provide a valid stream for serialization");
            }

            try
            {
                // The serializer is built from the runtime type, so a derived class's members are
                // written too.
                XmlSerializer srcDetailsSerializer = new XmlSerializer(srcDetails.GetType());
                srcDetailsSerializer.Serialize(stream, srcDetails);

                // The table is refreshed only for models it already holds, so serializing an
                // unknown model writes the XML but does not register it. AddSource adds to the
                // table first for that reason.
                if(m_Sources.ContainsKey(srcDetails.SourceModel))
                {
                    //overwrite existing data with updated details
                    m_Sources[srcDetails.SourceModel] = srcDetails;
                }
            }
            catch(XmlException)
            {
                //rethrow the exception to the correct exception hierarchy
                throw new Exception("Unable to serialize source " + srcDetails.SourceModel + " to disk");
            }
        }


        public void Destroy()
        {
            // This only forces a garbage collection; it does not clear the table or the weak
            // reference.
            GC.Collect();
        }
    }
}
