/*
 * Marks a view property for data binding to a named document property; the parameterless form
 * stores an empty name, which view binding skips.
 */
using System;

namespace Peldevio.ApplicationBlocks.DocumentView
{
  [AttributeUsage(AttributeTargets.Property)]
  public class DocumentBoundAttribute : Attribute
  {
    private string m_propertyName;

    public DocumentBoundAttribute()
    {
      m_propertyName = "";
    }
    public DocumentBoundAttribute(string propertyName)
    {
      m_propertyName = propertyName;
    }

    public string PropertyName
    {
      get
      {
        return m_propertyName;
      }
    }
  }
}
