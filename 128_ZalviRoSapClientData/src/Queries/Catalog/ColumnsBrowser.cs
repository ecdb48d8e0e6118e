/*
 * Builds the column list for a catalog table that stands for an SAP query, its selection
 * parameters or its variants, choosing the columns by the table's type. Query and parameter
 * definitions come from the connection's SapQueryDefinitionCache, looked up by the user group and
 * query name taken from the table path. Finished lists go into the connection's catalog cache
 * under that path. ColumnsBrowserFactory creates instances, and the paths and types handled here
 * are the ones TablesBrowser produces.
 */
using System;

using ZalviRo.dordelix.Strings;
using ZalviRo.dordelix.Collections;

using System.Data;
using ERPConnect;
using ERPConnect.Queries;

using ZalviRo.Data;
using ZalviRo.Data.Ddi;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Ddi.Common;

using ZalviRo.D7Sql.Arguments.Parameters;
using ZalviRo.D7Sql.Arguments.Values;

using ZalviRo.Sap.ERPconnect.Tables;
using ZalviRo.Sap.ERPconnect.Enumerators.RFCStructureCollection;
using ZalviRo.Sap.Client.Data.D7Sql;

namespace ZalviRo.Sap.Client.Data.Queries.Catalog
	{
	class ColumnsBrowser<TIOneColumnDefinition> : ZalviRo.Data.Catalog.Generic.IColumnsBrowser
		where TIOneColumnDefinition : IOneColumnDefinitionImplBase, new()
		{
		R3connectionProvider r3ConnectionProvider;

		R3connection cnx => r3ConnectionProvider.GetCnx();
		ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;
		bool globalArea => (options & ZalviRo.Sap.Client.Data.Catalog.OptionsEnum.GlobalArea) != 0;

		IArgumentsHelperImpl argumentHlp = new ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl();

		/********************************************************************************/
		public ColumnsBrowser(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
			{
			r3ConnectionProvider = new R3connectionProvider(cnxProvider);
			this.options = options;
			}

		/********************************************************************************/
		public IColumnsList GetColumns(IOneTableDefinition table)
			{
			IColumnsListImpl ret = new IColumnsListImpl();
			IColumnsList cacheableRet = ret;

			// The helper is bound to the catalog cache, the options and the table path; each
			// branch below reads it first, and the end of the method writes to it.
			var cacheHelper = new ZalviRo.Sap.Client.Data.Catalog.Caching.Helper<IColumnsList>(cnx.CatalogCache, options, table.Path);
			var path = ZalviRo.Data.Helper.SplitPath(table.Path, '.', '"');
			// Element 0 is used as the user group and element 1 as the query name; a third element
			// in parameter or variant paths is not read here.
			var pathRemovedQuotes = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(path, '"');

			// Converts whichever enum type table.Type has to its integer value, so members of the
			// different TableTypeEnum types can be matched in one switch.
			int tableType = (int)Enum.ToObject(table.Type.GetType(), table.Type);
			switch (tableType)
				{
				case (int)TableTypeEnum.Query :
					{
					// A non-null cached list is returned at once; all three branches read the
					// cache under the same CacheSapQueryColumnsList option.
					IColumnsList c = cacheHelper.GetCachedData(Sap.Client.Data.Catalog.OptionsEnum.CacheSapQueryColumnsList);
					if (c != null)
						return c;

					var q = cnx.SapQueryDefinitionCache.GetQuery(globalArea, pathRemovedQuotes[0], pathRemovedQuotes[1]);
					// Columns come from OriginalFields, the copies taken when the query wrapper
					// was built, not from the live Fields that Execute can change.
					foreach (QueryField f in q.OriginalFields)
						{
						int columnLength;
						int columnPrecision;
						// The ABAP type, length and decimals give the SQL type, and the column
						// length and precision come back through the out arguments.
						System.Data.SqlDbType t = Helper.ABAPType2SqlDbType(f.ABAPType, f.Length, f.Decimals, out columnLength, out columnPrecision);
						var column = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ZalviRo.Data.Catalog.Generic.ColumnTypeEnum.Field, t, columnLength, columnPrecision, ZalviRo.Data.Helper.AddDelimiter(f.Name, '"'), f.Description);
						ret.Add(column);
						}
					// Descriptions are copied onto OriginalFields only after the query has run
					// once; until then the list is returned but kept out of the cache, so a later
					// call can pick up the descriptions.
					if (!q.OriginalFieldsCommentUpdated)
						cacheableRet = null;
					}
					break;
				case (int)TableTypeEnum.Parameters:
					{
					IColumnsList c = cacheHelper.GetCachedData(Sap.Client.Data.Catalog.OptionsEnum.CacheSapQueryColumnsList);
					if (c != null)
						return c;

					foreach (QuerySelectionParameter selParam in cnx.SapQueryDefinitionCache.GetQuery(globalArea, pathRemovedQuotes[0], pathRemovedQuotes[1]).SelectionParameters)
						{
						SelectionParameterInformation elementInformation = new SelectionParameterInformation();

						elementInformation.Ranges = selParam.Ranges;
						elementInformation.AbapType = selParam.ABAPType;
						elementInformation.Kind = selParam.Kind;
						elementInformation.Obligatory = selParam.Obligatory;
						elementInformation.NoDisplay = selParam.NoDisplay;

						// The column description joins the parameter's text, kind and field name
						// with "; ".
						string desc = selParam.DescriptionText + "; " + selParam.Kind.ToString() + "; " + selParam.FieldName;

						int columnLength;
						int columnPrecision;
						// Decimals are passed as 0 for parameters, so their precision depends only
						// on the ABAP type and length.
						System.Data.SqlDbType t = Helper.ABAPType2SqlDbType(selParam.ABAPType, selParam.Length, 0, out columnLength, out columnPrecision);
						var column = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ZalviRo.Data.Catalog.Generic.ColumnTypeEnum.Parameter, t, columnLength, columnPrecision, ZalviRo.Data.Helper.AddDelimiter(selParam.Name, '"'), desc);
						// The ABAP type, kind, flags and ranges travel with the column under the
						// "ElementInfo" key.
						column.Extra["ElementInfo"] = elementInformation;
						ret.Add(column);
						}

					// Every parameter list ends with two Field-type columns: MaxRows as a 4-byte
					// Int and Variant as VarChar(255), the same names as the Query wrapper's
					// MaxRows and Variant properties.
					var columnMaxRows = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ZalviRo.Data.Catalog.Generic.ColumnTypeEnum.Field, System.Data.SqlDbType.Int, 4, 0, ZalviRo.Data.Helper.AddDelimiter("MaxRows", '"'), "Maximum number of rows to retrieve for [" + pathRemovedQuotes[0] + "/" + pathRemovedQuotes[1] + "]");
					ret.Add(columnMaxRows);
					var columnVariants = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ZalviRo.Data.Catalog.Generic.ColumnTypeEnum.Field, System.Data.SqlDbType.VarChar, 255, 0, ZalviRo.Data.Helper.AddDelimiter("Variant", '"'), "Predefined Selection Values for [" + pathRemovedQuotes[0] + "/" + pathRemovedQuotes[1] + "]");
					ret.Add(columnVariants);
					}
					break;
				case (int)Sap.Client.Data.Catalog.TableTypeEnum.Variant:
					{
					IColumnsList c = cacheHelper.GetCachedData(Sap.Client.Data.Catalog.OptionsEnum.CacheSapQueryColumnsList);
					if (c != null)
						return c;

					// A variant table always gets exactly these two VarChar(255) columns, Value
					// and Meaning, without calling SAP.
					var columnValue = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ZalviRo.Data.Catalog.Generic.ColumnTypeEnum.Field, System.Data.SqlDbType.VarChar, 255, 0, ZalviRo.Data.Helper.AddDelimiter("Value", '"'), "Variant value for [" + pathRemovedQuotes[0] + "/" + pathRemovedQuotes[1] + "]");
					ret.Add(columnValue);
					columnValue = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ZalviRo.Data.Catalog.Generic.ColumnTypeEnum.Field, System.Data.SqlDbType.VarChar, 255, 0, ZalviRo.Data.Helper.AddDelimiter("Meaning", '"'), "Meaning of variant value for [" + pathRemovedQuotes[0] + "/" + pathRemovedQuotes[1] + "]");
					ret.Add(columnValue);
					}
					break;
				}

			// A table type not matched above leaves ret empty, and that empty list is cached as
			// well.
			if (cacheableRet != null)
				cacheHelper.SetData(cacheableRet);
			return ret;
			}
		}
	}
