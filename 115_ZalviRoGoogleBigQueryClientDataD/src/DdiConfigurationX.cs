/*
 * COM entry point that lets a host edit a named configuration. EditConfiguration wraps the raw
 * window handle in an HWNDWrapper and hands over to editConfiguration. That method shows the
 * configuration View modally over a Model built from the configuration name and returns null once
 * the dialog closes.
 */
using System;
using ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config;
using System.Runtime.InteropServices;
using IDdiConfigurationDefinitionLib;
using System.Windows.Forms;
using ZalviRo.dordelix.Gui.Misc;
using System.Configuration.Install;


namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI
{
    [ComVisible(true), Guid("2ACC4B0F-9A71-48EB-849E-1C17E5D62A3E"), ComDefaultInterface(typeof(IDdiConfigurationDefinitionLib.IDdiConfiguration))]
    public class DdiConfigurationX : IDdiConfigurationDefinitionLib.IDdiConfiguration
    {
        /// <summary>
        /// Protected virtual, so a subclass can replace the dialog while the COM-facing
        /// EditConfiguration stays the same.
        /// </summary>
        protected virtual object editConfiguration(string configurationName, IWin32Window hwnd, object extra)
        {
            new ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.Config(configurationName);

            var v = new Config.View(new Model(configurationName));
            v.ShowDialog();

            return null;
        }

        #region IDdiConfiguration Members

        public object EditConfiguration(string ConfigurationName, IntPtr hwnd, object extra)
        {
            var h = new HWNDWrapper(hwnd);
            return editConfiguration(ConfigurationName, h, extra);
        }
        #endregion


    }
}
