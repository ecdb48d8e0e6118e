using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace ZalviRo.Core.Forms.Web
{
    /// <summary>
    /// Use this class to pass User-Agent string to browser,
    /// change rendering engine mode, etc.
    /// more details here:
    /// http://blogs.msdn.com/b/patricka/archive/2010/03/18/controlling-webbrowser-emulation.aspx
    /// 
    /// 
    ///11000 - Internet Explorer 11. Webpages are displayed in IE11 Standards mode, regardless of the !DOCTYPE directive.
    ///10001 - Internet Explorer 10. Webpages are displayed in IE10 Standards mode, regardless of the !DOCTYPE directive.
    ///10000 - Internet Explorer 10. Webpages containing standards-based !DOCTYPE directives are displayed in IE10 Standards mode.
    /// 9999 - Internet Explorer 9. Webpages are displayed in IE9 Standards mode, regardless of the !DOCTYPE directive.
    /// 9000 - Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.
    /// 8888 - Webpages are displayed in IE8 Standards mode, regardless of the !DOCTYPE directive.
    /// 8000 - Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode.
    /// 7000 - Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode. Default value for applications hosting the WebBrowser Control.
    /// 
    /// </summary>
    public class WebBrowserFeaturesManager
    {
        /// <summary>
        /// Sets the BROWSER_EMULATION feature control key for the current application, specified
        /// by the given process file name.
        /// </summary>
        /// <param name="processFileName">The given process file name.</param>
        /// <param name="value">The value to set.</param>
        public static void SetBrowserEmulationFeature(string processFileName, uint value = 11000)
        {
            const string feature_profile = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
            // CreateSubKey also opens the key if it already exists; the value is overwritten on
            // each call.
            global::Microsoft.Win32.Registry.CurrentUser.CreateSubKey(feature_profile)
                .SetValue(processFileName, value, 
                RegistryValueKind.DWord);
        }

        /// <summary>
        /// Sets the BROWSER_EMULATION feature control key for the current application.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public static void SetBrowserEmulationFeature(uint value = 11000)
        {
            // Uses only the file name of the entry executable, for example app.exe. This throws
            // when there is no managed entry assembly.
            SetBrowserEmulationFeature(Path.GetFileName(Assembly.GetEntryAssembly().Location), value);
        }
    }
}
