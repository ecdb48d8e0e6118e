using System;
using System.Runtime.InteropServices;
using IDdiConfigurationDefinitionLib;
using ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Interfaces;
using System.Windows.Forms;

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI
{
    /// <summary>
    /// This is the DDI configuration object.
    /// </summary>
    [ComVisible(true)]
    [Guid("82166C7E-E7CF-4D64-9C53-F238F450435A")]
    [ComDefaultInterface(typeof(IDdiConfigurationDefinitionLib.IDdiConfiguration))]
    public class DdiConfigurationX : IDdiConfigurationDefinitionLib.IDdiConfiguration
    {
        /// <summary>
        /// Shows the settings dialog modally and always returns null; the hwnd and extra arguments
        /// are not used to parent the dialog.
        /// </summary>
        protected virtual Object editConfiguration(string configurationName, IWin32Window hwnd, Object extra)
        {
            IDdi.Config configDefinition = new IDdi.Config(configurationName);
            // The model loads its own configuration by name, so the dialog edits that copy rather
            // than configDefinition.
            Config.View configUI = new Config.View(new Config.Model(configurationName));
            configUI.ShowDialog();

            return null;
        }


        //===========
        #region Wrapper methods that match the DDI interface
        // Note: These methods convert the hwnd argument into an IWin32Window and then
        // call the implementation above.

        public Object EditConfiguration(string ConfigurationName, IntPtr hwnd, object extra)
        {
            // translate the IntPtr object into a Windows object
            dordelix.Gui.Misc.HWNDWrapper hwndWrapper = new dordelix.Gui.Misc.HWNDWrapper(hwnd);
            // The wrapped handle is passed on but the dialog is not given it as owner, so the
            // window is not parented to the host.
            return editConfiguration(ConfigurationName, hwndWrapper, extra);
        }

        #endregion
    }
}
