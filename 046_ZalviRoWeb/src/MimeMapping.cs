/*
 * Looks up MIME types by file extension, first in a table loaded once from an XML file named in
 * settings, then in the framework's built-in mapping. One lock guards both the load and the
 * lookup.
 */
using System.Collections.Generic;
using System.Xml;
using ZalviRo.Configuration.Common;
using Web = System.Web;

namespace ZalviRo.Web
{
  public static class MimeMapping
  {
    private static Dictionary<string, string> _DicoMimeTypes = new Dictionary<string, string>();
    private static object _LockMimeTypes = new object();
    public static string GetMimeType(string ext)
    {
      lock (_LockMimeTypes)
      {
        // Lazy load of file
        if (0 == _DicoMimeTypes.Keys.Count)
        {
          ISettingProperty sp = new Settings();
          var xd = new XmlDocument();
          // With no resolver, external DTDs and entities referenced by the file are not fetched.
          xd.XmlResolver = null;
          xd.Load(sp.GetProperty("zalviro.web.mimemapping.definitionsfilepath"));
          foreach (XmlNode n in xd.SelectNodes("mimeTypes/mimeMap"))
          {
            // Add throws on a duplicate fileExtension; keys are stored as written, while lookups
            // lowercase the extension.
            _DicoMimeTypes.Add(n.Attributes["fileExtension"].Value, n.Attributes["mimeType"].Value);
          }
        }
        // Try to get value from dico otherwise use default framework value
        string mimeType;
        if (!_DicoMimeTypes.TryGetValue(ext.ToLower(), out mimeType))
        {
          mimeType = global::System.Web.MimeMapping.GetMimeMapping(ext.ToLower());
        }
        return mimeType;
      }
    }
  }
}
