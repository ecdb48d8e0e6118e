/*
 * Offers a COM-visible entry point that opens the configuration editor for one named
 * configuration. EditConfiguration wraps the caller's raw window handle as an IWin32Window and
 * hands it to the overridable editConfiguration. That method builds a Model for the name, shows
 * the View modally and returns null.
 */
namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using ZalviRo.dordelix.Gui;
	using ZalviRo.dordelix.Gui.Misc;
	using ZalviRo.Sap.Client.Data.Catalog;
	using ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config;
	using ZalviRo.Sap.ERPconnect;
	using IDdiConfigurationDefinitionLib;

	// http://msdn.microsoft.com/en-us/library/bb384179.aspx


	[
		ComVisible(true),
		Guid("6EBACAC3-5EF4-4157-A4DB-9847A55B563C"),
		ComDefaultInterface(typeof(IDdiConfigurationDefinitionLib.IDdiConfiguration))
	]
	public class DdiConfigurationX : IDdiConfigurationDefinitionLib.IDdiConfiguration {

		protected virtual
		object editConfiguration(string configurationName, IWin32Window hwnd, object extra) {
			new Sap.Client.Data.Ddi.IDdi.Config(configurationName);

			var vw = new Sap.Client.Data.Ddi.IDdi.UI.Config.View(
				new Client.Data.Ddi.IDdi.UI.Config.Model(configurationName));

			// ShowDialog blocks, so EditConfiguration returns to the COM caller only after the
			// editor window closes.
			vw.ShowDialog();

			return null;
		}

		#region IDdiConfigurationDefinitionLib.IDdiConfiguration

		public object EditConfiguration(string ConfigurationName, IntPtr hwnd, object extra) {
			// HWNDWrapper adapts the IntPtr so the overridable method can work with the Windows
			// Forms window type.
			var win = new HWNDWrapper(hwnd);
			return editConfiguration(ConfigurationName, win, extra);
		}
		#endregion
	}

}
