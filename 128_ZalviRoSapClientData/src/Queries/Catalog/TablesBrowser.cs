/*
 * Lists the catalog entries under an SAP query path mask: user groups at the top level, a group's
 * queries one level down, and the parameters and variants tables of a single query. A first switch
 * normalises the mask into a level (0, 1, 2 or -1). A second switch fetches that level's entries,
 * calling the remote function RSAQ_REMOTE_QUERY_CALL_CATALOG for the first two levels. Results go
 * into the connection's catalog cache under the caller's mask, and the group list can also be
 * written to a persistent cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.dordelix.Strings;
using ZalviRo.dordelix.Collections;
using ZalviRo.Data.Ddi.Common;

using ERPConnect;
using ERPConnect.Queries;

using ZalviRo.Data;
using ZalviRo.Data.Catalog.Generic;

using ZalviRo.D7Sql.Arguments.Parameters;
using ZalviRo.D7Sql.Arguments.Values;

using ZalviRo.Sap.ERPconnect.Tables;
using ZalviRo.Sap.ERPconnect.Enumerators.RFCStructureCollection;
using ZalviRo.Sap.Client.Data.D7Sql;


namespace ZalviRo.Sap.Client.Data.Queries.Catalog
	{
	class TablesBrowser<TIOneTableDefinition> : ZalviRo.Data.Catalog.Generic.ITablesBrowser
		where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
		{
		R3connectionProvider r3ConnectionProvider;

		R3connection cnx => r3ConnectionProvider.GetCnx();
		ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;
		bool globalArea => (options & ZalviRo.Sap.Client.Data.Catalog.OptionsEnum.GlobalArea) != 0;

		RFCFunction RSAQ_REMOTE_QUERY_CALL_CATALOG;

		IArgumentsHelperImpl argumentHlp = new ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl();

		public TablesBrowser(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
			{
			r3ConnectionProvider = new R3connectionProvider(cnxProvider);
			this.options = options;
			// The RFC function is looked up once per browser and reused; each GetTables call
			// overwrites its WORKSPACE, GENERIC_USERGROUP and GENERIC_QUERYNAME exports before
			// running it.
			RSAQ_REMOTE_QUERY_CALL_CATALOG = ZalviRo.Sap.ERPconnect.RFCPersist.GetRFCFunction(cnx, "RSAQ_REMOTE_QUERY_CALL_CATALOG", cnx.IsUnicode);
			}

		public ITablesList GetTables(string mask)
			{
			if (string.IsNullOrWhiteSpace(mask))
				mask = "*";
			ITablesListImpl ret = new ITablesListImpl();

			// Created before ProcessMask rewrites mask, so the cache reads and the final write use
			// the caller's mask, or "*" if it was blank.
			var cacheHelper = new ZalviRo.Sap.Client.Data.Catalog.Caching.Helper<ITablesList>(cnx.CatalogCache, options, mask);

			string lastSegmentMask;
			string[] parts;
			int nbParts;
			mask = ZalviRo.Data.Catalog.Generic.Helper.ProcessMask(mask, out lastSegmentMask, out parts, out nbParts);

			// Stays "*" unless a two-part mask with wildcards sets it; it is sent as
			// GENERIC_QUERYNAME.
			string queryNameMask = "*";
			switch (nbParts)
				{
				case 0:
					mask = "*";
					lastSegmentMask = parts[0];
					break;
				case 1:
					{
					string userGroupMask = parts[0];
					// A group part containing * or ?, or an empty one, is a mask over groups, so
					// the level drops to 0 and the part becomes the filter; an exact group name
					// keeps level 1 and lists that group's queries.
					if (userGroupMask.Contains('*') || userGroupMask.Contains('?') || userGroupMask == string.Empty)
						{
						if (userGroupMask == string.Empty)
							userGroupMask = "*";

						lastSegmentMask = userGroupMask;
						parts[0] = string.Empty;
						nbParts = 0;
						}
					}
					break;
				case 2:
					string users = parts[0];
					string query = parts[1];
					// Wildcards in either part, or an empty group part, mean a query listing: for
					// parts ["", "AB*"], users becomes "*" and is used as the filter,
					// queryNameMask becomes "AB*", and the level drops to 1.
					if (users.Contains('*') || users.Contains('?') || users == string.Empty || query.Contains('*') || query.Contains('?'))
						{
						if (users == string.Empty)
							users = "*";

						if (query == string.Empty)
							query = "*";

						queryNameMask = query;
						lastSegmentMask = users;

						parts[1] = string.Empty;
						nbParts = 1;
						}
					break;
				case 3:
					{
					string Option = parts[0];
					users = parts[1];
					query = parts[2];
					// Only a third part equal to "parameters", with an exact group and query,
					// keeps level 3; every other mask of three or more parts is set to -1.
					switch (query)
						{
						case "parameters":
							if (Option.Contains('*') || Option.Contains('?') || Option == string.Empty ||
								users.Contains('*') || users.Contains('?'))
								nbParts = -1;
							break;
						default:
							nbParts = -1;
							break;
						}
					}
					break;
				default:
					nbParts = -1;
					break;
				}

			// Levels 3 and -1 reach the default branch, which adds nothing, so the list returned
			// and cached is empty.
			switch (nbParts)
				{
				case 0:
					{
					var c = cacheHelper.GetCachedData(Sap.Client.Data.Catalog.OptionsEnum.CacheQueryGroupsList);
					if (c != null)
						return c;

					ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization.TableDefinitionList persistentList = new ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization.TableDefinitionList();
					RFCFunction RSAQ_REMOTE_QUERY_CALL_CATALOG = this.RSAQ_REMOTE_QUERY_CALL_CATALOG;
					// WORKSPACE is "G" when the GlobalArea option is set, and a single space
					// otherwise.
					if (globalArea)
						RSAQ_REMOTE_QUERY_CALL_CATALOG.Exports["WORKSPACE"].ParamValue = "G";
					else
						RSAQ_REMOTE_QUERY_CALL_CATALOG.Exports["WORKSPACE"].ParamValue = " ";
					// When there is no filter segment, the normalised mask is sent as the group
					// pattern.
					RSAQ_REMOTE_QUERY_CALL_CATALOG.Exports["GENERIC_USERGROUP"].ParamValue = (lastSegmentMask == string.Empty) ? mask : lastSegmentMask;
					RSAQ_REMOTE_QUERY_CALL_CATALOG.Exports["GENERIC_QUERYNAME"].ParamValue = queryNameMask;
					RSAQ_REMOTE_QUERY_CALL_CATALOG.Execute();
					var NUM_QUERY = from data in new ZalviRo.Sap.ERPconnect.Enumerators.RFCStructureCollection.IEnumerableImpl(RSAQ_REMOTE_QUERY_CALL_CATALOG.Tables["QUERYCATALOG"].Rows)
									select new { NUM = data["NUM"], QUERY = data["QUERY"] };

					// Distinct drops repeated group and query pairs before grouping, so each count
					// is the number of different queries in the group.
					var NUM_NBQUERIES = from data in NUM_QUERY.Distinct()
										group data by data.NUM.ToString() into g
										select new { UserGroup = g.Key, Count = g.Count() };

					foreach (var x in NUM_NBQUERIES)
						{
						string UserGroup = x.UserGroup;
						string comment = cnx.UsersGroupsDescriptions.GetDescription(UserGroup);
						// An empty description in the default language falls back to the English
						// one.
						if (string.Empty == comment)
							comment = cnx.UsersGroupsDescriptionsEnglish.GetDescription(UserGroup);
						var count = x.Count;
						UserGroup = UserGroup.AddDelimiter('"');
						// For example, a group with the comment "Sales" and 3 queries gets "Sales
						// (3 queries)", and a group with one query and no comment gets "1 query".
						string description = count.ToString() + " " + ((count > 1) ? "queries" : "query");
						if (comment != string.Empty)
							description = comment + " (" + description + ")";

						// Every group returned goes into the persistent list, whether or not it
						// passes the filter below.
						persistentList.Add(new ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization.TableDefinition() { Path = UserGroup, Comment = description, Type=TableTypeEnum.Level });

						// The filter is tested against the quoted group name.
						if (UserGroup.Like(lastSegmentMask))
							ret.Add(ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(TableTypeEnum.Level, UserGroup, description));
						}
					// The persistent copy is written only when both group-list cache flags are
					// set. It is stored under "$Global$" for the global area or under the user
					// name otherwise, always with the entry key "*".
					if (options.HasFlag(Sap.Client.Data.Catalog.OptionsEnum.CacheQueryGroupsList) && options.HasFlag(Sap.Client.Data.Catalog.OptionsEnum.PersistentCacheQueryGroupsList))
						{
						ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization.PersistentCacheHelper pch;

						if (globalArea)
							pch = new ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization.PersistentCacheHelper(cnx.ConfigurationName, Sap.Client.Data.Catalog.OptionsEnum.CacheQueryGroupsList, "$Global$");
						else
							pch = new ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization.PersistentCacheHelper(cnx.ConfigurationName, Sap.Client.Data.Catalog.OptionsEnum.CacheQueryGroupsList, cnx.UserName);
						pch.UpdateCache("*", persistentList);
						}
					}
					break;
				case 1:
					{
					var c = cacheHelper.GetCachedData(Sap.Client.Data.Catalog.OptionsEnum.CacheSapQueryList);
					if (c != null)
						return c;

					RFCFunction rfcFunction = this.RSAQ_REMOTE_QUERY_CALL_CATALOG;
					if (globalArea)
						rfcFunction.Exports["WORKSPACE"].ParamValue = "G";
					else
						rfcFunction.Exports["WORKSPACE"].ParamValue = " ";
					// parts[0] is sent as the group pattern, and the filter below is tested
					// against the unquoted group number.
					rfcFunction.Exports["GENERIC_USERGROUP"].ParamValue = parts[0];
					rfcFunction.Exports["GENERIC_QUERYNAME"].ParamValue = queryNameMask;
					rfcFunction.Execute();
					RFCTable rfcTable = rfcFunction.Tables["QUERYCATALOG"];

					Dictionary<string, int> alreadyAdded = new Dictionary<string, int>();
					foreach (RFCStructure rfcStructure in rfcTable.Rows)
						{
						var numer = rfcStructure["NUM"].ToString();
						var query = rfcStructure["QUERY"].ToString();

						if (numer.Like(lastSegmentMask))
							{
							numer = numer.AddDelimiter('"');
							query = query.AddDelimiter('"');
							var path = ZalviRo.Data.Helper.BuildPath(numer, query);
							// Rows that repeat a path already added are skipped, so the first such
							// row's QTEXT becomes the comment.
							if (!alreadyAdded.ContainsKey(path))
								{
								var comment = rfcStructure["QTEXT"].ToString();
								ret.Add(ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(TableTypeEnum.Query, path, comment));
								alreadyAdded[path] = 1;
								}
							}
						}
					}
					break;
				case 2:
					{
					// An exact group and query yield two child tables, "parameters" and
					// "variants", which ColumnsBrowser expands into parameter and variant columns.
					string path = ZalviRo.Data.Helper.BuildPath(parts[0].AddDelimiter('"'), parts[1].AddDelimiter('"'));
					addParameters(ret, path);
					addVariant(ret, path);
					}
					break;
				default:
					break;
				}

			// Every level, including an empty result, is written to the cache.
			cacheHelper.SetData(ret);
			return ret;
			}

		public ITablesDefinitionCache DefinitionsCache { get; set; }

		IOneTableDefinition createNewOneTableDefinition(string path, string comment)
			{
			return ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(TableTypeEnum.Zero, path, comment);
			}

		void addParameters(ITablesListImpl lst, string basePath)
			{
			// The table is typed Parameters, so ColumnsBrowser lists its selection parameters plus
			// MaxRows and Variant.
			string path = ZalviRo.Data.Helper.BuildPath(basePath, ("parameters").AddDelimiter('"'));
			lst.Add(ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(TableTypeEnum.Parameters, path, "Parameters for query" + basePath));
			}
		void addVariant(ITablesListImpl lst, string basePath)
			{
			// The table is typed Variant, which ColumnsBrowser describes with the Value and
			// Meaning columns.
			string path = ZalviRo.Data.Helper.BuildPath(basePath, ("variants").AddDelimiter('"'));
			lst.Add(ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.Variant, path, "Predefined Selections Values for query" + basePath));
			}
		}
	}
