/*
 * Fills the comment column of each row in a columns table for one table path, appending to any
 * comment already there. The helper first classifies the path: at level Zero nothing happens, and
 * at the parameter level each column's comment comes from the tables comment provider. Otherwise
 * it is looked up in an in-memory cache, then in persisted storage, then in the function's
 * interface and table field texts, and the result is persisted and cached. Two virtual hooks set
 * the retry count and decide whether a failure is retried.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using ZalviRo.Data.Ddi.Common;

using ZalviRo.dordelix.Misc;
using ZalviRo.Data;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap
{
	public class ColumnsCommentProviderBase : IColumnsCommentProvider
	{
		private ICommentsProvidersHelper iCommentsProvidersHelper = null;
		private ITablesCommentProvider iTablesCommentProvider = null;
		private ICacheManager cache = null;

		private ICacheItemExpiration expiration = new NeverExpired();

		public ColumnsCommentProviderBase(ICommentsProvidersHelper iCommentsProvidersHelper, ITablesCommentProvider iTablesCommentProvider)
		{
			this.iCommentsProvidersHelper = iCommentsProvidersHelper;
			this.iTablesCommentProvider = iTablesCommentProvider;
		}

		/// <summary>
		/// Created on first use and reused for the instance's lifetime; holds path-to-comment
		/// entries.
		/// </summary>
		private ICacheManager getCache()
		{
			if (null != cache)
				return cache;
			CustomCacheHelper cch = new CustomCacheHelper();
			cch.CreateCachingConfiguration("myPolicy", 10000, 100, 3, "myStorage");
			cache = cch.CreateCache("myPolicy");
			return cache;
		}

		private ICacheManager cacheFunctionInterface = null;
		/// <summary>
		/// Caches interface descriptions per function name, so each function is fetched once while
		/// its entry stays.
		/// </summary>
		private ICacheManager getFunctionInterfaceCache()
		{
			if (null != cacheFunctionInterface)
				return cacheFunctionInterface;
			CustomCacheHelper cch = new CustomCacheHelper();
			cch.CreateCachingConfiguration("myPolicy", 10000, 3, 1, "__RFC_FUNINT_array_cache");
			cacheFunctionInterface = cch.CreateCache("myPolicy");

			return cacheFunctionInterface;
		}

		private ICacheManager cacheTableFields = null;
		/// <summary>
		/// Caches table field lists under the delimiter-free table path.
		/// </summary>
		private ICacheManager getTableFieldsCache()
		{
			if (null != cacheTableFields)
				return cacheTableFields;
			CustomCacheHelper cch = new CustomCacheHelper();
			cch.CreateCachingConfiguration("myPolicy", 10000, 3, 1, "__RFC_FUNINT_array_cache");
			cacheTableFields = cch.CreateCache("myPolicy");

			return cacheTableFields;
		}

		public void UpdateColumnsComment(DataTable columns, string tablePath)
		{
			string tableWithoutDelimiter = ZalviRo.Data.Helper.RemoveDelimitersFromPath(tablePath, '.', '"');

			ICacheManager cache = getCache();
			string functionName;
			string table;
			CommentProviderHelperLevelEnum level = iCommentsProvidersHelper.GetTableLevel(tablePath, out functionName, out table);
			if (level == CommentProviderHelperLevelEnum.Zero)
				return;

			foreach (DataRow row in columns.Rows)
			{
				// Column index 3 is read as the column name; the else branch reads and writes the
				// comment at index 4.
				string colName = row[3].ToString();
				string comment = string.Empty;

				string columnWithoutDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(colName, '"');

				// fetch SAP interface description
				if (CommentProviderHelperLevelEnum.Parameters == level)
				{
					// need to update path for asktab to find CamMapping

					tablePath = iCommentsProvidersHelper.BuildTablePath(functionName, columnWithoutDelimiter);

					// A one-row table holding the built path and an empty comment lets the tables
					// provider fill column 1, which becomes this column's comment.
					DataTable localTable = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();
					localTable.Rows.Add(new object[] { tablePath, "" });
					iTablesCommentProvider.UpdateTablesComment(localTable);
					comment = localTable.Rows[0][1].ToString();

					object previousComment = row[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment];
					if (null == previousComment)
						previousComment = string.Empty;
					else
					{
						try
						{
							previousComment = previousComment.ToString().Trim();
						}
						catch
						{
							previousComment = string.Empty;
						}
					}
					// Example: comment Order with existing text key gives Order; key. An empty or
					// DBNull existing value, whose ToString is empty, leaves just the new comment.
					if (string.Empty != previousComment.ToString())
						previousComment = comment + "; " + previousComment;
					else
						previousComment = comment;
					row[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = ZalviRo.Data.Helper.DBNullIfNull(previousComment, false);

				}
				else
				{
					string path = ZalviRo.Data.Helper.BuildPath(tableWithoutDelimiter, columnWithoutDelimiter, '.');
					// A miss returns null and triggers the full lookup; a cached empty string
					// skips it.
					comment = (string)cache[path];
					if (null == comment)
					{
						// some times FIELDNAME is between "" (ex TABLES select fieldname from DD27L where tabname = 'TVGDT')
						// seems to have to remove ""
						// but it may occurs that we need them !!! -> a appeler 2 fois tant qu'il n'y a pas eu de modif...
						comment = string.Empty;
						try
						{
							int nTries = getDefaultnTries();
							do
							{
								try
								{
									string tableAppToComment = ZalviRo.Data.Helper.RemoveDelimitersFromPath(tablePath, '.', '"');
									// A non-null stored comment, even an empty one, ends the
									// lookup at once.
									comment = iCommentsProvidersHelper.GetColumnComment(path, "E");
									if (null != comment)
									{
										break;
									}

									comment = string.Empty;

									ICacheManager cacheFunctionInterface = getFunctionInterfaceCache();
									IRfc_FunInt[] hier = (IRfc_FunInt[])cacheFunctionInterface[functionName];
									if (null == hier)
									{
										hier = iCommentsProvidersHelper.GetInterfaces(functionName, "E", null);
										cacheFunctionInterface.Add(functionName, hier);
									}
									IEnumerable<IRfc_FunInt> hier2 = hier.Select((data) => data);
									// Matches the interface entry named by table, or by the column
									// itself when the path gave no table.
									IRfc_FunInt h2n = hier2.Where((data) => data.PARAMETER == (null == table ? columnWithoutDelimiter : table)).FirstOrDefault();
									if (null != h2n)
									{
										// Entries flagged u that have a TABNAME take their text
										// from that table's fields; other entries use their own
										// PARAMTEXT.
										if ("u" == Converter.EmptyStringIfNull(h2n.EXID) && null != h2n.TABNAME)
										{
											ICacheManager cacheTableFields = getTableFieldsCache();
											// Keyed by this table path, not by TABNAME.
											IRpy_Fiel[] fieldnames = (IRpy_Fiel[])cacheTableFields[tableWithoutDelimiter];
											if (null == fieldnames)
											{
												fieldnames = iCommentsProvidersHelper.ReadTable(h2n.TABNAME, "E");
												cacheTableFields.Add(tableWithoutDelimiter, fieldnames);
											}
											if (null != fieldnames)
											{
												IRpy_Fiel h2Fix = fieldnames.Where((data) => data.FIELDNAME == columnWithoutDelimiter).FirstOrDefault();
												if (null != h2Fix)
												{
													// Falls back from DDTEXT to the long, medium and
													// short screen texts; if all are empty, the loop
													// ends with an empty comment.
													comment = h2Fix.DDTEXT;
													if (null == comment || string.Empty == comment)
													{
														comment = h2Fix.SCRTEXT_L;
														if (null == comment || string.Empty == comment)
														{
															comment = h2Fix.SCRTEXT_M;
															if (null == comment || string.Empty == comment)
															{
																comment = h2Fix.SCRTEXT_S;
																if (null == comment || string.Empty == comment)
																{
																	comment = string.Empty;
																	break;
																}
															}
														}
													}
												}
											}
										}
										else
										{
											// this description may be more accurate than the actual description for column in table ex itax__jincip_f32/cnt_order_sign
											comment = h2n.PARAMTEXT;
										}
									}

									// Success stops the loop; without this, a positive nTries
									// would repeat the lookup.
									nTries = 0;
								}
								catch (Exception ex)
								{
									comment = string.Empty;

									// The hook returns the remaining tries, and with the base hook
									// 1 becomes 0, so there is no retry. Rethrown errors land in
									// the outer catch, which skips persisting but still caches the
									// empty comment.
									nTries = manageException(ex, nTries);
									if (nTries <= 0)
										throw ex;
								}
							}
							while (nTries > 0);

							// Persists the result, including an empty one, so the storage lookup
							// finds it next time.
							iCommentsProvidersHelper.StoreColumnComment(path, "E", comment);
						}
						catch (Exception)
						{
						}
						// Cached whether found or empty, so a failing path isn't looked up again
						// while the entry stays.
						cache.Add(path, comment, CacheItemPriority.Normal, null, new ICacheItemExpiration[] { expiration });
					}

					object previousComment = row[4];
					if (null == previousComment)
						previousComment = string.Empty;
					else
					{
						try
						{
							previousComment = previousComment.ToString().Trim();
						}
						catch
						{
							previousComment = string.Empty;
						}
					}
					if (string.Empty == previousComment.ToString())
						previousComment = comment;
					else
						previousComment = comment + (string.Empty == comment ? string.Empty : "; ") + previousComment;

					row[4] = ZalviRo.Data.Helper.DBNullIfNull(previousComment, false);

				}
			}
		}

		protected virtual int getDefaultnTries()
		{
			return 1;
		}

		/// <summary>
		/// Base policy removes one try per failure, so with getDefaultnTries of 1 the first error
		/// is rethrown.
		/// </summary>
		protected virtual int manageException(Exception ex, int nTries)
		{
			return nTries - 1;
		}
	}
}
