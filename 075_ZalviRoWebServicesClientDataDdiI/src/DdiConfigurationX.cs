using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI
{
	/// <summary>
	/// The web-service driver's configuration object: the driver's editConfiguration creates it
	/// by its ProgID and the engine's call opens the dialog, modal, over the named configuration.
	/// </summary>
	[ComVisible(true)]
	[Guid("5A10F82A-3EFB-4A62-8501-331E287A1E62")]
	[ComDefaultInterface(typeof(IDdiConfigurationDefinitionLib.IDdiConfiguration))]
	public class DdiConfigurationX : IDdiConfigurationDefinitionLib.IDdiConfiguration
	{
		protected virtual object editConfiguration(string configurationName, IWin32Window hwnd, object extra)
		{
			using (var view = new Config.View(new Config.Model(configurationName), new ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap.CommentsProvidersStorageHelper()))
			{
				view.ShowDialog();
			}
			return null;
		}

		public object EditConfiguration(string ConfigurationName, IntPtr hwnd, object extra)
		{
			return editConfiguration(ConfigurationName, new dordelix.Gui.Misc.HWNDWrapper(hwnd), extra);
		}
	}
}
