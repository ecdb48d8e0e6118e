using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using ZalviRo.Configuration.Common;

namespace ZalviRo.Interop
{
    /// <summary>
    /// This class wraps miscellaneous functions.
    /// </summary>
    [ComVisible(true)]
    [Guid("05A30733-8019-4561-92A5-E798C342D90F")]
    public class DVMisc : IDVMisc
    {

        /// <summary>
        /// This is the Win32 INI reader. The StringBuilder passed in receives the value, cut off at
        /// the size given.
        /// </summary>
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Wraps the DLL to obtain the value of the UseNTUserForWebLogin key from
        /// the ddi.aliases.ini configuration file.
        /// </summary>
        /// <returns>Returns an integer value read from the INI file, or -1 if the
        /// parameter could not be found in the INI file or if the INI file could not be accessed.</returns>
        [ComVisible(true)]
        public int GetUseNTUserForWebLogin()
        {
            // Every failure, including a missing setting, an unreadable path or text that is not a
            // number, ends up as -1.
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(255);
                ISettingProperty configSettings = new Settings();
                // Passing "-1" as the default makes a missing key or file parse to -1, matching
                // the catch result.
                GetPrivateProfileString("Web", "UseNTUserForWebLogin", "-1", sb, sb.Capacity, configSettings.GetProperty("zalviro.data.ddi.aliases.ini"));
                // Parsing a value such as "1" gives 1. Text that is not a number throws here and
                // is caught, which gives -1.
                return int.Parse(sb.ToString());
            }
            catch { return -1; }
        }

        /// <summary>
        /// Wraps the .NET ToLowerInvariant function call on a string object.
        /// </summary>
        /// <param name="s">The string object.</param>
        /// <returns>The string object in lowercase.</returns>
        [ComVisible(true)]
        public String ToLowerInvariant(String s)
        {
            // A null input throws NullReferenceException, which the COM caller sees as a failure.
            return s.ToLowerInvariant();
        }

        /// <summary>
        /// Wraps the .NET CultureInfo().LCID function call.
        /// </summary>
        /// <param name="s">The culture ID.</param>
        /// <returns>The LCID.</returns>
        [ComVisible(true)]
        public int LocalNameToLCID(String s)
        {
            // An unknown culture name throws CultureNotFoundException. For example, "en-US" gives
            // 1033.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(s);

            return ci.LCID;
        }

        /// <summary>
        /// Wraps the .NET CultureInfo().Name function call.
        /// </summary>
        /// <param name="lcid">THe LCID.</param>
        /// <returns>The local name.</returns>
        [ComVisible(true)]
        public String LCIDToLocalName(int lcid)
        {
            // The reverse mapping of LocalNameToLCID: 1033 gives "en-US". An unknown LCID throws.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(lcid);

            return ci.Name;
        }

        /// <summary>
        /// This just passes through. The function was removed from the significately restructure data.xsl file.
        /// </summary>
        /// <param name="s">An XHTML string</param>
        /// <returns>The unchanged string</returns>
        [ComVisible(true)]
        public String AddTags(String s)
        {
            // Kept so existing COM callers still bind; the input comes back unchanged, including
            // null.
            return s;
        }

        /// <summary>
        /// This just passes through. The function was removed from the significately restructure data.xsl file.
        /// </summary>
        /// <param name="s">An XHTML string</param>
        /// <returns>The unchanged string</returns>
        [ComVisible(true)]
        public String TrimTags(String s)
        {
            return s;
        }

        /// <summary>
        /// The MIME type of a file, by its extension (ZalviRo.Web's mapping file, then the framework's).
        /// </summary>
        [ComVisible(true)]
        public String GetMimeType(String filePath)
        {
            return ZalviRo.Web.MimeMapping.GetMimeType(System.IO.Path.GetExtension(filePath));
        }
    }
}
