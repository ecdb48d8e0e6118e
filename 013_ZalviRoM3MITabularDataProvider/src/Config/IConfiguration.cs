/*
 * Exposes the provider's host, port and key settings through the shared configuration contract.
 */
using ZalviRo.TabularData.Config;

namespace ZalviRo.M3.MI.TabularData.Provider.Config
{
	public interface IConfiguration : ZalviRo.TabularData.Config.IConfiguration
	{
		string Host { get; set; }
		int Port { get; set; }
		string Key { get; set; }
	}
}
