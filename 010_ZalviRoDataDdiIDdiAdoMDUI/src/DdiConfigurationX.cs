/*
 * Exposes configuration editing to COM clients: EditConfiguration wraps the caller's raw window
 * handle and hands it to the overridable editConfiguration, which opens a modal Config.View over a
 * Model for the named configuration and returns null.
 */
using System;
using ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD.UI
{
  [System.Runtime.InteropServices.Guid("DCDF60A6-3197-4448-8437-A30140BDDBCC")]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.ComDefaultInterface(typeof(IDdiConfigurationDefinitionLib.IDdiConfiguration))]
  public class DdiConfigurationX : IDdiConfigurationDefinitionLib.IDdiConfiguration
  {
    virtual protected object editConfiguration
    ( string configurationName
    , System.Windows.Forms.IWin32Window hwnd
    , object extra
    )
    { IDdi.AdoMD.Config config = new IDdi.AdoMD.Config(configurationName);
      Config.View dialog = new Config.View( new UI.Config.Model(configurationName)
                                          );
      // ShowDialog blocks until the user closes the dialog, so the method returns only after
      // editing ends.
      dialog.ShowDialog();
      return null;
    }

    public object EditConfiguration
    ( string ConfigurationName
    , System.IntPtr hwnd
    , object extra
    )
    { Core.Forms.Win32Window w = new Core.Forms.Win32Window(hwnd);
      return editConfiguration( ConfigurationName, w, extra );
    }
  }
}
