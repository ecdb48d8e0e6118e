/*
 * Declares an empty class with only a public parameterless constructor and no state.
 */
using System.Collections.Generic;
using System.Security;
using List = System.Collections.Generic.List<string>;

using ZalviRo.Configuration.Common;

namespace ZalviRo.OData.Server.Configuration
{
	public class EmptyServerConfig
	{
		public EmptyServerConfig() { }
	}
}
