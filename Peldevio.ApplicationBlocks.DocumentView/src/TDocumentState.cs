/*
 * Bit flags for document state; the extra names are aliases of Modified or Loaded.
 */
namespace Peldevio.ApplicationBlocks.DocumentView
{
  public enum TDocumentState
  {
    Loaded = 2,
    Modified = 4,
    ReadOnly = 8,
    Changed = Modified, Dirty = Modified, Unsaved = Modified, EDITED = Modified, eNewData = Modified, dsLoaded = Loaded
  }
}
