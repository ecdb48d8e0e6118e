/*
 * Configures Entity Framework so operations through the System.Data.SqlClient provider use
 * SqlAzureExecutionStrategy, which retries transient SQL failures.
 */
using System.Data.Entity;
using System.Data.Entity.SqlServer;

namespace ZalviRo.TabularData.OrmCache
{
	internal class ZalviRoWebServicesEntitiesConfiguration : DbConfiguration
	{
		public ZalviRoWebServicesEntitiesConfiguration()
		{
			SetExecutionStrategy("System.Data.SqlClient", () => new SqlAzureExecutionStrategy());				
		}
	}
}
