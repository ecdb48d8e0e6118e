using ZalviRo.TabularData.Config;
using System.Collections.Generic;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Config
{
	/// <summary>
	/// Encapsulates all the configuration parameters for this provider kind.
	/// </summary>
	public interface IConfiguration : ZalviRo.TabularData.Config.IConfiguration
	{
		/// <summary>
		/// Maps each project key to a value, and a bare key maps to itself.
		/// </summary>
		IDictionary<string, string> Projects { get; set; }
	}
}
