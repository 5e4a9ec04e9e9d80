/*
 * Saves and restores a form's window placement as XML in the data store directory, one file per
 * form, named from the form's Name plus "_PersistenceInfo.xml". Restore returns null when the file
 * is missing or cannot be read. Store skips minimized forms and, for maximized ones, records only
 * the maximized flag with zero location and size.
 */
using System;
using System.Windows.Forms; // Form
using System.IO; // Stream
using System.Xml.Serialization; // XmlSerializer
using Peldevio.ApplicationBlocks.DataStore; // FileLocation
using Microsoft.ApplicationBlocks.ExceptionManagement; // Exception Manger etc

namespace Peldevio.ApplicationBlocks.DocumentView
{
  [Serializable]
  public class TPersistantFrameState
  {
    // never use a form default
    private System.Drawing.Point m_location;
    private System.Drawing.Size m_size;
    private bool m_isMaximized;

    public System.Drawing.Point Location {get{return m_location;} set{m_location = value;}}
    public System.Drawing.Size Size {get{return m_size;} set{m_size = value;}}
    public bool IsMaximized {get{return m_isMaximized;} set{m_isMaximized = value;}}

    public TPersistantFrameState()
    {
    }

    public static TPersistantFrameState Restore(Form theForm)
    {
      string prefsDir = TDataStore.Instance.FullPath;
      prefsDir += "\\";

      //now restore the forms size
      XmlSerializer s = new XmlSerializer(typeof(TPersistantFrameState));
      // For a form named MainFrame and a store path of C:\prefs this gives
      // C:\prefs\MainFrame_PersistenceInfo.xml, since a backslash separator is always appended.
      string thePath = prefsDir + theForm.Name + "_PersistenceInfo.xml";
      Stream stream = null;
      TPersistantFrameState settings = null;

      try
      {
        stream = new FileStream(thePath, FileMode.Open, FileAccess.Read);
        settings = (TPersistantFrameState)s.Deserialize(stream);
      }
      catch (FileNotFoundException ex)
      {
        // ignore
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        	ExceptionManager.Publish(ex);
        // A missing file shows no message; the exception is published only on Windows NT
        // platforms, and null is returned.
        return null;
      }
      catch (Exception ex)
      {
        // any other problem is an error
        MessageBox.Show(theForm, ex.Message, "Error loading window state information");
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        	ExceptionManager.Publish(ex);
        // Other failures, such as malformed XML, are shown to the user in a message box before
        // null is returned.
        return null;
      }
      finally
      {
        // Closes the file whichever path is taken, including both early returns.
        if (stream != null)
          stream.Close();
      }

      return settings;
    }

    public static void Store(Form theForm)
    {
      // A minimized form leaves the previously saved file untouched.
      if (theForm.WindowState == FormWindowState.Minimized)
        return; // ignore forms that are minimised

      string prefsDir = TDataStore.Instance.FullPath;
      prefsDir += "\\";

      TPersistantFrameState settings = new TPersistantFrameState();

      //persist the forms size
      if (theForm.WindowState == FormWindowState.Maximized)
      {
        settings.IsMaximized = true;
        // A maximized form is stored with zero location and size, since restoring reads only
        // IsMaximized for it.
        settings.Location = new System.Drawing.Point(0, 0);
        settings.Size = new System.Drawing.Size(0, 0);
      }
      else
      {
        settings.IsMaximized = false;
        settings.Location = theForm.Location;
        settings.Size = theForm.Size;
      }

      Stream stream = null;
      try
      {
        stream = new FileStream(prefsDir + theForm.Name + "_PersistenceInfo.xml", FileMode.Create, FileAccess.Write);
        XmlSerializer s = new XmlSerializer(settings.GetType());
        s.Serialize(stream, settings);
      }

      catch (Exception ex)
      {
        // Save failures are shown and published but not rethrown, so the caller carries on as
        // normal.
        MessageBox.Show(theForm, ex.Message, "Error saving window state information");
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        	ExceptionManager.Publish(ex);
      }

      finally
      {
        if (stream != null)
          stream.Close();
      }
    }
  }
}
