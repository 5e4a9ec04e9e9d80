/*
 * Abstract base for documents saved with XmlSerializer, holding state flags, path, name and change
 * notifications that views subscribe to. BeginUpdate and EndUpdate nest by a counter. While any
 * update is open, NotifyDocumentChanged only records that a change is pending, so a batch of edits
 * produces one notification when the last EndUpdate is reached.
 */
using System;
using System.Xml.Serialization;

namespace Peldevio.ApplicationBlocks.DocumentView
{
  [Serializable()]
  public abstract class TDocumentBaseXml
  {
    private bool m_showContinuousUpdates = false;
    [NonSerialized()]
    private TDocumentState m_state;
    [NonSerialized()]
    private string m_fullPath;						// full path to the document, e.g. "D:\Programs\Linnwin\Linnwin.config"
    [NonSerialized()]
    private TDocumentChangedEventHandler m_documentChangedHandler = null;
    [NonSerialized()]
    private EventHandler m_loaded = null;
    [NonSerialized()]
    private bool m_notificationPending = false;
    [NonSerialized()]
    private int m_updateCount = 0;

    private string m_documentName;
    private object m_modifiedSubObject;
    public object ModifiedSubObject {get {return m_modifiedSubObject;} set{m_modifiedSubObject = value;}}
    [XmlIgnore()]
    public bool ShowContinuousUpdates { get { return m_showContinuousUpdates; } set { m_showContinuousUpdates = value; } }
    [XmlIgnore()]
    public string FullPath
    {
      get
      {
        return m_fullPath;
      }
    }
    [XmlIgnore()]
    public TDocumentState State
    {
      get 
      {
        return m_state;
      }
      set
      {
        // An equal value notifies only when ShowContinuousUpdates is set; the notification carries
        // ModifiedSubObject, which is then cleared so the next change starts empty.
        if (m_state != value || m_showContinuousUpdates)
        {
          m_state = value;
          NotifyDocumentChanged(new TDocumentChangedEventArgs(null, m_modifiedSubObject));
          m_modifiedSubObject = null;
        }
      }
    }

    [XmlIgnore()]
    public bool IsDirty
    {
      get
      {
        // Tests the Modified bit alone; for example Loaded plus Modified is 6, and 6 & 4 gives 4,
        // so the document is dirty.
        return (m_state & TDocumentState.Modified) == TDocumentState.Modified;
      }
    }

    public virtual string Name
    {
      get
      {
        // With no stored name, a file path such as C:\data\report.xml gives "report.xml", a
        // non-file URI is returned whole, and a null path gives DefaultDocumentName.
        if (m_documentName == null || m_documentName.Length == 0)
          if (FullPath == null)
            return DefaultDocumentName;
          else
          {
            Uri uri = new Uri(FullPath);
            if (uri.IsFile)
              return System.IO.Path.GetFileName(FullPath);
            else
              return FullPath;
          }
        else
          return m_documentName;
      }
    }

    protected virtual string DefaultDocumentName
    {
      get
      {
        return "Untitled";
      }
    }

    public event TDocumentChangedEventHandler DocumentChanged
    {
      add
      {
        m_documentChangedHandler += value;
      }

      remove
      {
        m_documentChangedHandler -= value;
      }
    }

    public event EventHandler Loaded
    {
      add
      {
        m_loaded += value;
      }

      remove
      {
        m_loaded -= value;
      }
    }

    public void BeginUpdate()
    {
      m_updateCount++;
    }

    public void EndUpdate(bool ignoreChanges)
    {
      m_updateCount--;
      // An inner pair only decrements; the single deferred notification fires at zero unless
      // ignoreChanges is passed, and it names no view or object.
      if (m_updateCount == 0 && m_notificationPending && !ignoreChanges)
      {
        NotifyDocumentChanged(new TDocumentChangedEventArgs(null, null));
      }
    }

    protected virtual void OnDocumentChanged(TDocumentChangedEventArgs e)
    {
      if (m_documentChangedHandler != null)
        m_documentChangedHandler(this, e);
    }

    protected internal virtual void OnLoaded(EventArgs e)
    {
      if (m_loaded != null)
        m_loaded(this, e);
    }

    protected internal void SetFullPath(string value)
    {
      m_fullPath = value;
      NotifyDocumentChanged(new TDocumentChangedEventArgs(null, null));
    }

    protected void SetName(string value)
    {
      m_documentName = value;
      NotifyDocumentChanged(new TDocumentChangedEventArgs(null, null));
    }

    protected void NotifyDocumentChanged(TDocumentChangedEventArgs e)
    {
      // While the count is above zero the arguments of this call are dropped; only a null-argument
      // notification is raised later by EndUpdate.
      if (m_updateCount > 0)
      {
        m_notificationPending = true;
        return;
      }
      OnDocumentChanged(e);
    }
  }
}
