/*
 * Holds an empty configuration class with only a public parameterless constructor.
 */
namespace ZalviRo.OData.Server.Configuration
{
	using ZalviRo.Configuration.Common;

	public class ConfigurationPlaceholder  
	{
		public ConfigurationPlaceholder() { }
	}

}
