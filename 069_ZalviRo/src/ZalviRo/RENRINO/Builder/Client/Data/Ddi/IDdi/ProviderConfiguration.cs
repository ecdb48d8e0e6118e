/*
 * This provider configuration is bound to an INI file and section through the base constructor.
 * Its only change from the base is that NewIni creates a ZalviRo.Data.Ddi.Ini, which the base
 * class then uses for INI access.
 */
using ZalviRo.TabularData.Config;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Config;
using ZalviRo.Core.Win32;
using ZalviRo.Data.Ddi;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi
{
	public class ProviderConfiguration : ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Config.Configuration
	{
		#region constructors, destructor
		public ProviderConfiguration()
		{
		}

		public ProviderConfiguration(string iniFile, string section)
			: base(iniFile, section)
		{
		}

		#endregion

		#region protected virtual methods
		protected override ZalviRo.Core.Win32.Ini NewIni()
		{
			var newIni = new ZalviRo.Data.Ddi.Ini();
			return newIni;
		}
		#endregion
	}
}
