/*
 * Scrollable Windows Forms control that shows one document, binding its attribute-marked
 * properties to that document and turning document change notifications into its own ViewChanged
 * event. Assigning Document removes the bindings and the handler from the old document before
 * attaching both to the new one. Disposal clears the document by assigning null.
 */
using System;
using System.ComponentModel; // TypeDescriptor
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.DocumentView
{
  public class TDefaultView : ScrollableControl, IView
  {
    private TDocumentBaseXml m_document = null;

    public TDefaultView()
    {
    }

    public TDocumentBaseXml Document
    {
      get
      {
        return m_document;
      }

      set
      {
        if (m_document != null)
        {
          Unbind(); // unbind from previous document
          m_document.DocumentChanged -= new TDocumentChangedEventHandler(DocumentChanged); // stop receiving document change notifications
        }

        m_document = value;

        if (m_document != null)
        {
          m_document.DocumentChanged += new TDocumentChangedEventHandler(DocumentChanged); // start receiving document change notifications
          Bind(); // bind to new document
        }

        // Runs even when the new document is null, so ViewChanged listeners always hear about a
        // document swap.
        DocumentChanged(m_document, new TDocumentChangedEventArgs(null, null)); // document may have changed so update page
      }
    }

    private void Bind()
    {
      // Only properties carrying DocumentBoundAttribute with a non-empty name get a binding, from
      // the view property to the document property of that name.
      foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this)) // for all properties on this object
      {
        DocumentBoundAttribute theBindAttribute = pd.Attributes[typeof(DocumentBoundAttribute)] as DocumentBoundAttribute;

        if (theBindAttribute != null)
          if (theBindAttribute.PropertyName.Length > 0)
            DataBindings.Add(pd.Name, Document, theBindAttribute.PropertyName); // bind with that name if possible
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing == true)
      {
        Document = null;
      }
    }

    private void DocumentChanged(object sender, TDocumentChangedEventArgs e)
    {
      // A change whose ViewSource is this view is not echoed back out as ViewChanged; the
      // forwarded arguments carry no view source.
      if (e.ViewSource != this)
      {
        OnViewChanged(new TDocumentChangedEventArgs(null, e.ModifiedObject));
      }
    }

    private EventHandler m_viewChangedHandler = null;

    public event EventHandler ViewChanged
    {
      add
      {
        m_viewChangedHandler += value;
      }

      remove
      {
        m_viewChangedHandler -= value;
      }
    }

    protected virtual void OnViewChanged(TDocumentChangedEventArgs e)
    {
      if (m_viewChangedHandler != null)
        m_viewChangedHandler(this, e);
    }

    private void Unbind()
    {
      DataBindings.Clear();
    }
  }
}
