/*
 * Contract for a view that holds a document and reports its own changes.
 */
using System;

namespace Peldevio.ApplicationBlocks.DocumentView
{
  public interface IView
  {
    event EventHandler ViewChanged;
    TDocumentBaseXml Document {get; set;}
  }
}
