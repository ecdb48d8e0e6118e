using ZalviRo.Core.Win32;

using ZalviRo.Data.Ddi.Common;

using ZalviRo.M3.MI.TabularData.Provider.Config;
using ZalviRo.M3.MI.TabularData.Provider.Metadata;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi
{
  /// <summary>
  /// provider configuration
  /// </summary>
  public class ProviderConfiguration :
    ZalviRo.M3.MI.TabularData.Provider.Config.Configuration
  {
    #region construction

    /// <summary>
    /// parameterless constructor
    /// </summary>
    public ProviderConfiguration()
      : base()
    {
    }

    #endregion

    #region responsibilities

    /// <summary>
    /// INI file
    /// </summary>
    /// <param name="iniFile"></param>
    /// <param name="section"></param>
    public ProviderConfiguration(string iniFile, string section)
      : base(iniFile, section)
    {
    }

    /// <summary>
    /// provider's INI file
    /// </summary>
    /// <returns></returns>
    protected override Ini NewIni()
    {
      // Uses the DDI INI implementation so that provider settings are read from and written to the
      // same INI handling as the rest of the component.
      return new ZalviRo.Data.Ddi.Ini();
    }

    #endregion
  }
}
