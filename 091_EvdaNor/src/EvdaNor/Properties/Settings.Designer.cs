using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace EvdaNor.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)(object)ApplicationSettingsBase.Synchronized((SettingsBase)new Settings());

		public static Settings Default => defaultInstance;

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("ClickNDecide")]
		public string Title => (string)((ApplicationSettingsBase)this)["Title"];

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[SpecialSetting(SpecialSetting.ConnectionString)]
		public string Setting
		{
			get
			{
				return (string)((ApplicationSettingsBase)this)["Setting"];
			}
		}
	}
}
