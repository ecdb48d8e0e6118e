/*
 * A COM entry point that opens the configuration editor. EditConfiguration wraps the raw window
 * handle and passes it to the overridable editConfiguration. That method builds a model for the
 * named configuration, shows its view modally and returns null.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using IDdiConfigurationDefinitionLib;


namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI
{
    [ComVisible(true)]
    [Guid("1ABA04E3-9EB8-4F83-A930-FBB7804EF02E")]
    [ComDefaultInterface(typeof(IDdiConfigurationDefinitionLib.IDdiConfiguration))]
    public class DdiConfigurationX : IDdiConfiguration
    {

        protected virtual Object editConfiguration(string configurationName, IWin32Window hwnd, object extra)
        {
            ZalviRo.M3.MI.Client.Data.Ddi.IDdi.Config newConfig = new ZalviRo.M3.MI.Client.Data.Ddi.IDdi.Config(configurationName);

            Config.View view = new Config.View(new Config.Model(configurationName));

            // Blocks until the view closes. The model writes to storage only when its SaveConfig
            // is called.
            view.ShowDialog();

            return null;
        }

        public object EditConfiguration(string ConfigurationName, IntPtr hwnd, object extra)
        {
            ZalviRo.Core.Forms.Win32Window hWND = new ZalviRo.Core.Forms.Win32Window(hwnd);

            return editConfiguration(ConfigurationName, hWND, extra);
        }
    }
}
