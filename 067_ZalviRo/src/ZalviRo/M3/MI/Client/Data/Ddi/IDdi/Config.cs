using System;
using System.Linq;

using ZalviRo.TabularData.Config;

using ZalviRo.Data.Ddi.Common;
using ZalviRo.TabularData.Ddi.IDdi;
using ZalviRo.Data;
using ZalviRo.TabularData.Ddi;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi
{
  /// <summary>
  /// configuration
  /// </summary>
  public class Config : ZalviRo.TabularData.Ddi.IDdi.Config, ICloneable
  {
    #region constants

    /// <summary>
    /// Single INI file shared by the base settings, the provider configuration and the filter and
    /// cache keys.
    /// </summary>
    public const string INI = "ddiM3.ini";

    #endregion

    #region properties

    /// <summary>
    /// provider configuration
    /// </summary>
    public ProviderConfiguration ProviderConfiguration { get; set; }

    /// <summary>
    /// transaction filter
    /// </summary>
    public string TransactionFilter { get; set; }

    /// <summary>
    /// disables the connection cache
    /// </summary>
    public bool DisableConnectionCache { get; set; }

    /// <summary>
    /// add local read-only parameters into provider providerConfiguration
    /// </summary>
    /// <param name="providerConfiguration"></param>
    protected override void AddProviderReadOnlyParameters(IConfiguration providerConfiguration)
    {
      base.AddProviderReadOnlyParameters(providerConfiguration);

      // Marks the key as read-only for the provider configuration; Config itself reads and writes
      // it through its own INI access.
      providerConfiguration.ReadOnlyParameters.Add("DisableConnectionCache");
    }

    #endregion

    #region construction

    /// <summary>
    /// constructor
    /// </summary>
    public Config()
      : base()
    {
    }

    /// <summary>
    /// parameterized constructor
    /// </summary>
    /// <param name="configurationName"></param>
    public Config(
      string configurationName)
      : base(configurationName)
    {
    }

    /// <summary>
    /// add specific parameters to configuration
    /// </summary>
    private void AddLocalParameters()
    {
    }

    #endregion

    #region services

    /// <summary>
    /// provider INI file name
    /// </summary>
    /// <returns></returns>
    protected override string GetINI()
    {
      return INI;
    }

    /// <summary>
    /// read
    /// </summary>
    /// <param name="configurationName"></param>
    public override void ReadConfig(
      string configurationName)
    {
      base.ReadConfig(configurationName);

      // Built after the base read so that ConfigurationName is already set and names the INI
      // section.
      ProviderConfiguration = new ProviderConfiguration(INI, ConfigurationName);

      // Read-only names must be registered before Load so that the load sees them.
      AddProviderReadOnlyParameters(ProviderConfiguration);

      ProviderConfiguration.Load();

      IReadWriteConfig ini = new ReadWriteConfigWithIni(INI);

      // A missing "Filter" key defaults to "*", which ExtractFiltersFromTransactionFilter turns
      // into null, meaning all transactions.
      TransactionFilter = ini.GetProfileString(configurationName, "Filter", "*");

      // Any nonzero integer in the INI turns the cache off; a missing key reads as 0, keeping it
      // on.
      DisableConnectionCache = 0 != ini.GetProfileInt(configurationName, "DisableConnectionCache", 0);
    }

    /// <summary>
    /// write
    /// </summary>
    /// <param name="configurationName"></param>
    public override void WriteConfig(
      string configurationName)
    {
      base.WriteConfig(configurationName);

      // ProviderConfiguration must already exist, as it is set by ReadConfig; otherwise this call
      // fails on null.
      ProviderConfiguration.Save();

      IReadWriteConfig ini = new ReadWriteConfigWithIni(INI);

      ini.WriteProfileString(configurationName, "Filter", TransactionFilter);

      ini.WriteProfileInt(configurationName, "DisableConnectionCache", DisableConnectionCache ? 1 : 0);
    }

    /// <summary>
    /// <see cref="ZalviRo.TabularData.Ddi.IDdi.Config.getIniFileName"/>
    /// </summary>
    /// <returns></returns>
    protected override string getIniFileName()
    {
      return Config.INI;
    }

    #endregion

    #region helpers

    /// <summary>
    /// returns result of splitting TransactionFilter property
    /// null is returned when TransactionFilter is empty or there is single asterisk item
    /// otherwise array of strings will present names of transactions that needs to be loaded
    /// </summary>
    /// <returns></returns>
    public string[] ExtractFiltersFromTransactionFilter()
    {
      // Empty or whitespace-only filter means no restriction, so null is returned and every
      // transaction is listed.
      if (String.IsNullOrWhiteSpace(TransactionFilter))
      {
        return null;
      }

      // Commas, semicolons, spaces and tabs all separate names, so "A,B;C D" yields three entries;
      // empty pieces are dropped.
      string[] filters = TransactionFilter.Split(new char[4] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

      bool isAllAsterisks = false;

      for (int i = 0; i < filters.Length; i++)
      {
        string filter = filters[i].Trim();

        // Collapses runs of asterisks, so "***" becomes "*" and is then treated as the match-all
        // item.
        while (filter.Contains("**"))
        {
          filter = filter.Replace("**", "*");
        }

        // A single match-all item anywhere wins over every other entry: the whole result becomes
        // null, even for "ABC, *".
        if (String.IsNullOrWhiteSpace(filter) || "*" == filter)
        {
          isAllAsterisks = true;
          break;
        }

        // Only items before a match-all item get their trimmed, collapsed form written back; the
        // loop stops there.
        filters[i] = filter;
      }

      if (isAllAsterisks)
      {
        filters = null;
      }

      return filters;
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// <see cref="ICloneable.Clone"/>
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      Config configuration = new Config(ConfigurationName);
      CopyTo(configuration);

      // The provider configuration is cloned rather than shared, so edits to the copy leave the
      // source untouched.
      configuration.ProviderConfiguration = ProviderConfiguration.Clone<ProviderConfiguration>();
      // DisableConnectionCache is copied explicitly so the clone keeps the source's cache setting.
      configuration.DisableConnectionCache = DisableConnectionCache;
      configuration.TransactionFilter = TransactionFilter;
      return configuration;
    }

    #endregion
  }
}
