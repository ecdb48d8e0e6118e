using System;
using System.IO;
using System.Web;

namespace DVBLL
{
    /// <summary>Where the outputs of the engine are found on the site.</summary>
    public static class DVDocHelper
    {
        /// <summary>The answer for an output whose file is gone.</summary>
        public const string doc_error_file_not_found = "The file was not found.";

        /// <summary>
        /// The path, under the site's root and with '/', of an output folder inside the site, for a
        /// link to the files in it. keepLast is how many output folders the purge keeps.
        /// </summary>
        public static string SetPath2(HttpContext context, string folder, int keepLast)
        {
            string root = Path.GetFullPath(context.Request.PhysicalApplicationPath).TrimEnd(Path.DirectorySeparatorChar);
            string full = Path.GetFullPath(folder);
            if (!full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("the output folder is not inside the site: " + folder, "folder");
            return full.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
        }

        /// <summary>
        /// The file name of a path or URL with its query string, if any ("a/b/c.png?v=2" gives "c.png?v=2"),
        /// whichever separator ('/' or '\\') the path uses.
        /// </summary>
        public static string GetFilenameAndQueryStringFromPath(string path)
        {
            int query = path.IndexOf('?');
            string file = query < 0 ? path : path.Substring(0, query);
            return file.Substring(file.LastIndexOfAny(new[] { '/', '\\' }) + 1) + (query < 0 ? string.Empty : path.Substring(query));
        }
    }
}
