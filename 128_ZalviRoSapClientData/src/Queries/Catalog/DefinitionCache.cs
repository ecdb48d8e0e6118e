/*
 * Keeps ERPConnect query definitions in an Enterprise Library cache, so a user group and query
 * name pair is fetched from SAP only when no entry is stored for it. The constructor passes 60 as
 * the expiration in minutes and 25 as the item limit. GetQuery returns the cached wrapper, or it
 * builds, stores and returns a new one.
 */
using System;
using System.Linq;

using ERPConnect;
using ERPConnect.Queries;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;

namespace ZalviRo.Sap.Client.Data.Queries.Catalog
	{
	public class DefinitionCache
		{
		ICacheManager cache;

		R3Connection cnx;
		public DefinitionCache(R3Connection cnx)
			{
			this.cnx = cnx;

			CustomCacheHelper help = new CustomCacheHelper();

			string PolicyName = "myPolicy";
			int expirationTimeInMin = 60;
			int maxItems = 25;
			int scavengingHeuristicInt = 1;
			string storageName = "myStorage";
			help.CreateCachingConfiguration(PolicyName, expirationTimeInMin, maxItems, scavengingHeuristicInt, storageName);

			cache = help.CreateCache(PolicyName);
			}

		public Query GetQuery(bool globalArea, string userGroup, string queryNname)
			{
			// Both parts are trimmed, so padded names share one entry; the workspace flag is not
			// part of the key.
			var key = userGroup.Trim() + " " + queryNname.Trim();
			if (cache.Contains(key))
				{
				return (Query)cache.GetData(key);
				}
			var query = new Query(cnx.CreateQuery(globalArea ? WorkSpace.GlobalArea : WorkSpace.StandardArea, userGroup, queryNname));
			cache.Add(key, query);
			return query;
			}
		}
	}
