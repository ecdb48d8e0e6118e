using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace DVWEB
{
    /// <summary>What the menu builder (/Secure/MenuBuilder.aspx) asks of the application.</summary>
    public partial class Global
    {
        /// <summary>
        /// The type of each file extension (".pdf" -> "application/pdf") the machine knows, for a menu's file links:
        /// /etc/mime.types where it is (Linux), else the registry's MIME database (Windows).
        /// </summary>
        public static Dictionary<string, string> GetMapMimeTypeByExt()
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists("/etc/mime.types"))
            {
                foreach (string line in File.ReadAllLines("/etc/mime.types").Where(l => !l.StartsWith("#")))
                {
                    string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string ext in parts.Skip(1))
                        if (!map.ContainsKey("." + ext)) map["." + ext] = parts[0];
                }
                return map;
            }
            using (RegistryKey types = Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type"))
            {
                foreach (string type in types == null ? new string[0] : types.GetSubKeyNames())
                    using (RegistryKey key = types.OpenSubKey(type))
                    {
                        string ext = key.GetValue("Extension") as string;
                        if (!string.IsNullOrEmpty(ext) && !map.ContainsKey(ext)) map[ext] = type;
                    }
            }
            return map;
        }

        public static List<string> GetListMimeTypes()
        {
            return GetMapMimeTypeByExt().Values.Distinct().OrderBy(t => t).ToList();
        }
    }
}
