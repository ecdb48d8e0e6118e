/*
 * Exposes configuration editing to COM. The interface method wraps the caller's raw window handle
 * and passes it to an overridable method. That method builds a model for the named configuration
 * and shows the editing view as a modal dialog, and the call returns null once the dialog closes.
 */
using ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config;
using ZalviRo.Core.Forms;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI
{
    #region RENRINO Builder Tabular Data Ddi Configuration Tooling

    [
    ComVisible(true),
        Guid("44D83B79-6094-4FBF-B50F-92FC00D5599D"),
        ComDefaultInterface(typeof(IDdiConfigurationDefinitionLib.IDdiConfiguration))
    ]
    public class DdiConfigurationX : IDdiConfigurationDefinitionLib.IDdiConfiguration
    {

        /// <summary>
        /// Protected and virtual, so a derived class can change how the dialog is built and shown.
        /// </summary>
        protected virtual Object editConfiguration(String configurationName, IWin32Window hwnd, Object extra)
        {
            View form = new View(new Model(configurationName));

            form.ShowDialog();

            return null;
        }

        #region IDdiConfiguration Members

        public object EditConfiguration(string ConfigurationName, IntPtr hwnd, object extra)
        {
            Win32Window hwndWrapper = new Win32Window(hwnd);

            return editConfiguration(ConfigurationName, hwndWrapper, extra);
        }


        #endregion

    }

    #endregion

}
