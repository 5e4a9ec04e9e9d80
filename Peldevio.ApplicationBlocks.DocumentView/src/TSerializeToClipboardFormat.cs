/*
 * Supplies the single named clipboard format that the document manager uses for XML-serialized
 * objects.
 */
using System.Windows.Forms;

namespace Peldevio.ApplicationBlocks.DocumentView
{
  public sealed class TSerializeToClipboardFormat
  {
    private const string ClipboardFormatName = "PeldevioSerializeToClipboardFormat";

    public static DataFormats.Format GetFormat()
    {
      return DataFormats.GetFormat(ClipboardFormatName);
    }

    private TSerializeToClipboardFormat()
    {
    }
  }
}
