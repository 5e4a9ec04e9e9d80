/*
 * Event signature and arguments for document change notifications, carrying the view that made the
 * change and the changed object; both are null for name, path and batched update notifications.
 */
using System;

namespace Peldevio.ApplicationBlocks.DocumentView
{
  public delegate void TDocumentChangedEventHandler(object sender, TDocumentChangedEventArgs e);

  public class TDocumentChangedEventArgs : EventArgs
  {
    private IView m_viewSource;
    private object m_modifiedObject;

    public TDocumentChangedEventArgs(IView viewSource, object modifiedObject)
    {
      m_viewSource = viewSource;
      m_modifiedObject = modifiedObject;
    }

    public IView ViewSource
    {
      get
      {
        return m_viewSource;
      }
    }

    public object ModifiedObject
    {
      get
      {
        return m_modifiedObject;
      }
    }
  }
}
