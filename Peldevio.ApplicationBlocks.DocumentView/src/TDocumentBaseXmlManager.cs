using System;
using System.Xml.Serialization; 
using System.IO; // Stream
using System.Net; // WebClient
using System.Text; // string to byte
using System.Xml; // for clipboard serilization
using System.Windows.Forms; // for other clipboard stuff

namespace Peldevio.ApplicationBlocks.DocumentView
{
  public class TDocumentBaseXmlManager
  {
    public static TDocumentBaseXml NewDocument(Type documentType)
    {
      return (TDocumentBaseXml)Activator.CreateInstance(documentType);
    }

    public static TDocumentBaseXml NewDocument(Type documentType, bool canBeNonPublic)
    {
      return (TDocumentBaseXml)Activator.CreateInstance(documentType, canBeNonPublic);
    }

    public static TDocumentBaseXml Load(string path, Type documentType)
    {
      WebClient theWebClient = new WebClient();
      TDocumentBaseXml theDocument = null;

      // WebClient lets the path be a file path or a URL; only file paths can later be saved.
      using (Stream theStream = theWebClient.OpenRead(path.ToString()))
      {
        theDocument = LoadWorker(theStream, path, documentType);
      }

      if (theDocument != null)
      {
        // have to do updates around setting the full path etc because deserialize creates a
        // fully valid document object but does not call the constructor which is where we
        // initialise in our document manager
        theDocument.BeginUpdate();
        theDocument.SetFullPath(path);
        // The deserialized state may carry Modified; clearing it inside the update block with
        // ignoreChanges true means loading raises no change notification.
        theDocument.State &= ~TDocumentState.Modified;
        theDocument.EndUpdate(true);
        // Loaded is raised after path and state are set, so handlers see the final document.
        theDocument.OnLoaded(EventArgs.Empty);
      }

      return theDocument;
    }
  
    public static TDocumentBaseXml Load(Stream stream)
    {
      return Load(stream, null);
    }

    public static TDocumentBaseXml Load(System.IO.Stream stream, Type documentType)
    {
      // Stream loads leave FullPath unset, so Name falls back to the default.
      TDocumentBaseXml theDocument = LoadWorker(stream, null, documentType);

      if (theDocument != null)
      {
        theDocument.State &= ~TDocumentState.Modified;
        theDocument.OnLoaded(EventArgs.Empty);
      }

      return theDocument;
    }

    private static TDocumentBaseXml LoadWorker(Stream stream, string path, Type documentType)
    {
      XmlSerializer s = new XmlSerializer(documentType);

      return (TDocumentBaseXml)s.Deserialize(stream);
    }

    public static void Save(TDocumentBaseXml document, string path)
    {
      Uri uri = new Uri(path);
      // Only local file URIs can be written; URLs opened by Load are read-only here.
      if (!uri.IsFile)
        throw new Exception("Not a file - save not supported");

      using (Stream theStream = new FileStream(path, FileMode.Create, FileAccess.Write))
      {
        // The update block merges the path change and the cleared Modified flag into one
        // notification.
        document.BeginUpdate();
        Save(document, theStream);
        document.SetFullPath(path);
        document.EndUpdate(false);
      }

    }

    public static void Save(TDocumentBaseXml document, Stream stream)
    {
      try
      {
        XmlSerializer s = new XmlSerializer(document.GetType());
        s.Serialize(stream, document);
      }

      catch (Exception ex)
      {
        throw ex;
      }

      // Modified is cleared only after serialization succeeded; on failure the document stays
      // dirty.
      document.State &= ~TDocumentState.Modified;
    }
    
    public static void SerializeToClipboard(object serObj)
    {
      // Only [Serializable] types are accepted, although XmlSerializer itself does the work.
      if (!serObj.GetType().IsSerializable)
      {
        throw new Exception("Type " + serObj.GetType().Name + " is not serializable");
      }
      XmlDocument sstXmlDoc = new XmlDocument();
      Stream sstStream = new MemoryStream();
      XmlSerializer ser = new XmlSerializer(serObj.GetType());
      try
      {
        ser.Serialize(sstStream, serObj);
        // We will now put these bytes into the
        // clipboard. First, create a byte array, 
        // initialized with the length of our
        // serialized stream following which
        // serialize the stream into a byte array
        StringBuilder sxBuilder = new StringBuilder();
        // ToArray returns only the bytes actually written to the stream.
        foreach (byte b in ((MemoryStream)sstStream).ToArray())
          sxBuilder.Append(System.Convert.ToChar(b));
        // Load and reformat the streamed XML into
        // a valid text-based XML string of 
        // serialized structure
        sstXmlDoc.LoadXml(sxBuilder.ToString());

        // The XML goes out as a string under this library's own clipboard format, so other
        // applications' data is not confused with it.
        IDataObject sodSerializeData = new DataObject(TSerializeToClipboardFormat.GetFormat().Name, sstXmlDoc.OuterXml);
        // True keeps the data on the clipboard after the application exits.
        Clipboard.SetDataObject(sodSerializeData, true);
      }
      catch (Exception ex)
      {
        throw new Exception("Unable to serialize object of type " + serObj.GetType().Name + " to the clipboard", ex);
      }

    }

    public static object DeserializeFromClipboard(Type[] requestedTypes)
    {
      IDataObject ido = Clipboard.GetDataObject();
      // Mono gives no data object for an empty clipboard.
      string sstXmlString = ido == null ? null : (string)ido.GetData(TSerializeToClipboardFormat.GetFormat().Name);
      if (sstXmlString == null)
        return null;
      // read it into the stream
      byte[] buff = new byte[sstXmlString.Length];
      for (int iCount = 0; iCount < sstXmlString.Length; iCount++)
      {
        // For some goddamned reason
        // the GetBytes family of functions in the
        // Encoding class don't actually work, so we
        // do it manually.  Ironic, no?
        char uc = sstXmlString[iCount];
        buff[iCount] = Convert.ToByte(uc);
      }
      // Now Deserialize the SST Stream
      XmlTextReader xmlReader = new XmlTextReader(new MemoryStream(buff));
      // No resolver, so no external resources are fetched while reading clipboard XML.
      xmlReader.XmlResolver = null;
      // The first requested type whose serializer accepts the root element wins, so order the list
      // by preference.
      foreach (Type t in requestedTypes)
      {
        if (t.IsSerializable)
        {
          XmlSerializer serializerToTry = new XmlSerializer(t);
          if (serializerToTry.CanDeserialize(xmlReader))
          {
            return serializerToTry.Deserialize(xmlReader);
          }
        }
      }
      // If return hasn't been called by now, we couldn't deserialize the data, so return null
      return null;
    }

    public static bool ClipboardHasData()
    {
      IDataObject ido = Clipboard.GetDataObject();
      return ido != null && ido.GetDataPresent(TSerializeToClipboardFormat.GetFormat().Name);
    }

    /// <summary>
    /// Makes the same checks as DeserializeFromClipboard without building the object, so both agree
    /// on what can be pasted.
    /// </summary>
    public static bool ClipboardHasData(Type[] requestedTypes)
    {
      IDataObject ido = Clipboard.GetDataObject();
      // Mono gives no data object for an empty clipboard.
      string sstXmlString = ido == null ? null : (string)ido.GetData(TSerializeToClipboardFormat.GetFormat().Name);
      if(sstXmlString == null)
        return false;
      // read it into the stream
      byte[] buff = new byte[sstXmlString.Length];
      for (int iCount = 0; iCount < sstXmlString.Length; iCount++)
      {
        // For some goddamned reason
        // the GetBytes family of functions in the
        // Encoding class don't actually work, so we
        // do it manually.  Ironic, no?
        char uc = sstXmlString[iCount];
        buff[iCount] = Convert.ToByte(uc);
      }
      // Now Deserialize the SST Stream
      XmlTextReader xmlReader = new XmlTextReader(new MemoryStream(buff));
      xmlReader.XmlResolver = null;
      foreach (Type t in requestedTypes)
      {
        if (t.IsSerializable)
        {
          XmlSerializer serializerToTry = new XmlSerializer(t);
          if (serializerToTry.CanDeserialize(xmlReader))
          {
            return true;
          }
        }
      }
      // If return hasn't been called by now, we couldn't deserialize the data, so return false
      return false;
    }
  }
}
