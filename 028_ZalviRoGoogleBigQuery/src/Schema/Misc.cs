/*
 * Turns BigQuery API metadata into ADO.NET rows and tables: job listings become rows shaped like
 * JobsDataTable, and field lists become a schema table with one row per leaf column, in the layout
 * ColumnsDataTable defines. CreateJobsCatalogDataRow has overloads for list entries and full Job
 * objects, and all of them funnel into one writer that fills columns by position. BuildSchema maps
 * each Google type to an SqlDbType and then to .NET types. RECORD fields are flattened by
 * recursing through addRecordFields and copying the child rows into the parent table. A
 * date-conversion mode is passed by ref, so every conversion in one listing shares and can update
 * the same mode.
 */
using ZalviRo.Google.BigQuery.InfraStructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using G2data = Google.Apis.Bigquery.v2.Data;
using L2misc = ZalviRo.dordelix.Misc;
using ZalviRo.Google.BigQuery.InfraStructure.PageTokens;

namespace ZalviRo.Google.BigQuery.Schema
{
	/// <summary>
	/// Holds the column-name constants shared by the catalog tables, plus the row and schema
	/// builders that write to those columns.
	/// </summary>
	public static class Misc // Misc related to schema and data tables
	{
		#region Constants

		public static readonly string IdColumnName = "Id";
		public static readonly string KindColumnName = "Kind";

		public static readonly string ProjectIdColumnName = "ProjectId";
		/// <summary>
		/// Several constants share a value ("Comment", "Reference", "CreationTime"), so a name is
		/// only unique within a single table, not across the catalog tables.
		/// </summary>
		public static readonly string ProjectCommentColumnName = "Comment";
		public static readonly string ErrorMessageColumnName = "ErrorMessage";

		public static readonly string DataSetNameColumnName = "Dataset";
		public static readonly string DataSetCommentColumnName = "Comment";
		public static readonly string DataSetReferenceColumnName = "Reference";

		public static readonly string TableNameColumnName = "Table";
		public static readonly string TableCommentColumnName = "Comment";
		public static readonly string TableReferenceColumnName = "Reference";
		public static readonly string NumBytesColumnName = "NumBytes";
		public static readonly string NumRowsColumnName = "NumRows";
		public static readonly string CreationTimeColumnName = "CreationTime";
		public static readonly string LastModifiedTimeColumnName = "LastModifiedTime";

		public static readonly string JobIdColumnName = "JobId";
		public static readonly string JobStateColumnName = "State";
		public static readonly string JobCompletedColumnName = "Completed";
		public static readonly string JobCreationTimeColumnName = "CreationTime";
		public static readonly string JobStartTimeColumnName = "StartTime";
		public static readonly string JobEndTimeColumnName = "EndTime";
		public static readonly string JobTotalBytesProcessedColumnName = "TotalBytesProcessed";
		public static readonly string JobCacheHitColumnName = "CacheHit";
		public static readonly string JobInputFilesColumnName = "InputFiles";
		public static readonly string JobInputFileBytesColumnName = "InputFileBytes";
		public static readonly string JobOutputRowsColumnName = "OutputRows";
		public static readonly string JobOutputBytesColumnName = "OutputBytes";
		public static readonly string JobReferenceColumnName = "Reference";
		public static readonly string JobErrorsColumnName = "JobErrors";
		#endregion Constants

		#region Jobs
		/// <summary>
		/// Writes columns by position, so dt must have JobsDataTable's column order: Id, ProjectId,
		/// JobId, State, Completed, ErrorMessage, three times, two query stats, four load stats,
		/// Kind, Reference, then JobErrors. The row is returned without being added to dt.
		/// </summary>
		internal static DataRow CreateJobsCatalogDataRow(DataTable dt, string id, string state, string errorMessage,
			G2data.JobStatistics stats, string kind, G2data.JobReference jobReference, IList<G2data.ErrorProto> errors, ref GoogleDT2DotNetDTMode dateMode)
		{
			// Query and load statistics are optional parts of stats. Either one left null makes
			// its group of columns be skipped further down.
			G2data.JobStatistics2 statistics = null;
			G2data.JobStatistics3 load = null;

			if (stats != null)
			{
				statistics = stats.Query;
				load = stats.Load;
			}


			// NewRow fills every column with its default, DBNull here, so any column skipped by
			// advancing c stays DBNull.
			DataRow nrow = dt.NewRow();

			int c = 0;
			nrow[c++] = Data.Helper.DBNullIfNull(id, false);

			// Index 0 of the split goes to ProjectId and index 1 to JobId, so the id is assumed to
			// split into at least two parts.
			string[] lst = ZalviRo.Google.BigQuery.InfraStructure.Ids.SplitPath(id);
			nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(lst[0], false);
			nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(lst[1], false);
			nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(state, false);

			// This fills the Completed slot for now. It is overwritten by name once the rest of
			// the row is filled in.
			nrow[c++] = DBNull.Value;

			nrow[c++] = Data.Helper.DBNullIfNull(errorMessage, false);

			DateTime? dt2;
			DateTime? st;
			DateTime? et;
			if (stats != null)
			{
				// All three conversions share dateMode by ref, so a mode change made while
				// converting one timestamp applies to the next ones and to later rows.
				dt2 = InfraStructure.Misc.GoogleDT2DotNetDT(stats.CreationTime, ref dateMode);
				st = InfraStructure.Misc.GoogleDT2DotNetDT(stats.StartTime, ref dateMode);
				et = InfraStructure.Misc.GoogleDT2DotNetDT(stats.EndTime, ref dateMode);

				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(dt2, false);
				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(st, false);
				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(et, false);
			} else
			{
				// Skips CreationTime, StartTime and EndTime, so the columns after them keep their
				// positions.
				c += 3;
			}

			if (statistics != null)
			{
				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(statistics.TotalBytesProcessed, false);
				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(statistics.CacheHit, false);
			} else
			{
				// Skips TotalBytesProcessed and CacheHit when there are no query statistics.
				c += 2;
			}

			if (load != null)
			{
				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(load.InputFiles, false);
				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(load.InputFileBytes, false);
				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(load.OutputRows, false);
				nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(load.OutputBytes, false);
			} else
			{
				// Skips the four load columns (InputFiles through OutputBytes) when there are no
				// load statistics.
				c += 4;
			}
			nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(kind, false);
			nrow[c++] = ZalviRo.Data.Helper.DBNullIfNull(jobReference, false);

			string reason;
			// Computed only after every positional column is written, so IsJobCompleted sees the
			// finished row. The reason it gives back is not stored.
			nrow[JobCompletedColumnName] = ZalviRo.Google.BigQuery.Jobs.Misc.IsJobCompleted(nrow, out reason);

			// With no error list, JobErrors holds DBNull. Otherwise it holds the object built by
			// FromErrorProtoList, since the column is typed object.
			if (errors == null)
			{
				nrow[JobErrorsColumnName] = DBNull.Value;
			} else
			{
				nrow[JobErrorsColumnName] = ZalviRo.Google.BigQuery.Jobs.JobErrors.FromErrorProtoList(errors);
				nrow[JobErrorsColumnName].ToString();
			}
			return nrow;
		}

		/// <summary>
		/// Adapts a job-list entry. A null Status gives a null error list and so a DBNull JobErrors
		/// cell.
		/// </summary>
		internal static DataRow CreateJobsCatalogDataRow(DataTable dt, G2data.JobList.JobsData jd, ref GoogleDT2DotNetDTMode dateMode)
		{
			string errorMessage = getJobErrorMessage(jd.ErrorResult);

			return Misc.CreateJobsCatalogDataRow(dt, jd.Id, jd.State, errorMessage, jd.Statistics, jd.Kind, jd.JobReference, jd.Status == null? null: jd.Status.Errors, ref dateMode);
		}

		/// <summary>
		/// Adapts a full Job and reads its state, error result and errors from Status.
		/// </summary>
		internal static DataRow CreateJobsCatalogDataRow(DataTable dt, G2data.Job job, ref GoogleDT2DotNetDTMode dateMode)
		{
			string errorMessage = getJobErrorMessage(job.Status.ErrorResult);

			return Misc.CreateJobsCatalogDataRow(dt, job.Id, job.Status.State, errorMessage, job.Statistics, job.Kind, job.JobReference, job.Status.Errors == null ? null : job.Status.Errors, ref dateMode);
		}
		internal static DataRow CreateJobsCatalogDataRow(DataTable dt, G2data.Job job)
		{
			// A single job has no shared listing mode, so it starts from Zero and the updated mode
			// is thrown away.
			GoogleDT2DotNetDTMode dateMode = GoogleDT2DotNetDTMode.Zero;
			return CreateJobsCatalogDataRow(dt, job, ref dateMode);
		}

		/// <summary>
		/// Returns the message of a ZalviRoGoogleApiException built from the error. When there is
		/// no error it returns null, which becomes DBNull in ErrorMessage.
		/// </summary>
		private static string getJobErrorMessage(G2data.ErrorProto error)
		{
			string eMg = null;
			if (error != null)
			{
				ZalviRoGoogleApiException e = new ZalviRoGoogleApiException(error);
				eMg = e.Message;
			}
			return eMg;
		}
		#endregion Jobs

		/// <summary>
		/// Builds one schema row per leaf field in field order. A RECORD becomes its flattened
		/// leaves in place, so the table can have more rows than fields has entries. dateTimeFlags
		/// gets one entry per row, in the same order. depthInRecord is 0 for top-level calls, and
		/// addRecordFields raises it by one for each level of nesting.
		/// </summary>
		internal static ColumnsDataTable BuildSchema(IList<G2data.TableFieldSchema> fields, IIdsHelper idsHelper, out bool[] dateTimeFlags, bool treatDateTimeAsVarChar = false, int depthInRecord = 0)
		{
			int fieldCount = fields.Count;
			ColumnsDataTable schemaTable = new ColumnsDataTable();
			schemaTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
			// MinimumCapacity is only a hint; records can add more rows than fieldCount.
			schemaTable.MinimumCapacity = fieldCount;

			#region Define columns of temp query table

			List<bool> dateTimeFlagsList = new List<bool>();

			DataColumnCollection colSchemaTable = schemaTable.Columns;

			DataColumn colColumnName = colSchemaTable[SchemaTableColumn.ColumnName];
			DataColumn colColumnOrdinal = colSchemaTable[SchemaTableColumn.ColumnOrdinal];
			DataColumn colColumnSize = colSchemaTable[SchemaTableColumn.ColumnSize];
			DataColumn colDataPrecision = colSchemaTable[SchemaTableColumn.NumericPrecision];
			DataColumn colDataScale = colSchemaTable[SchemaTableColumn.NumericScale];
			DataColumn colDataType = colSchemaTable[SchemaTableColumn.DataType];
			DataColumn colProviderSpecificDataType = colSchemaTable[SchemaTableOptionalColumn.ProviderSpecificDataType];
			DataColumn colNonVersionedProviderType = colSchemaTable[SchemaTableColumn.NonVersionedProviderType];
			DataColumn colProviderType = colSchemaTable[SchemaTableColumn.ProviderType];
			DataColumn colIsLong = colSchemaTable[SchemaTableColumn.IsLong];
			DataColumn colAllowDBNull = colSchemaTable[SchemaTableColumn.AllowDBNull];
			DataColumn colIsReadOnly = colSchemaTable[SchemaTableOptionalColumn.IsReadOnly];
			DataColumn colIsRowVersion = colSchemaTable[SchemaTableOptionalColumn.IsRowVersion];
			DataColumn colIsUnique = colSchemaTable[SchemaTableColumn.IsUnique];
			DataColumn colIsKey = colSchemaTable[SchemaTableColumn.IsKey];
			DataColumn colIsAutoIncrement = colSchemaTable[SchemaTableOptionalColumn.IsAutoIncrement];
			DataColumn colIsHidden = colSchemaTable[SchemaTableOptionalColumn.IsHidden];
			DataColumn colBaseCatalogName = colSchemaTable[SchemaTableOptionalColumn.BaseCatalogName];
			DataColumn colBaseSchemaName = colSchemaTable[SchemaTableColumn.BaseSchemaName];
			DataColumn colBaseTableName = colSchemaTable[SchemaTableColumn.BaseTableName];
			DataColumn colBaseColumnName = colSchemaTable[SchemaTableColumn.BaseColumnName];
			DataColumn colBaseServerName = colSchemaTable[SchemaTableOptionalColumn.BaseServerName];
			DataColumn colIsAliased = colSchemaTable[SchemaTableColumn.IsAliased];
			DataColumn colIsExpression = colSchemaTable[SchemaTableColumn.IsExpression];
			DataColumn colIsIdentity = colSchemaTable["IsIdentity"];
			DataColumn colDataTypeName = colSchemaTable["DataTypeName"];
			DataColumn colUdtAssemblyQualifiedName = colSchemaTable["UdtAssemblyQualifiedName"];
			DataColumn colXmlSchemaCollectionDatabase = colSchemaTable["XmlSchemaCollectionDatabase"];
			DataColumn colXmlSchemaCollectionOwningSchema = colSchemaTable["XmlSchemaCollectionOwningSchema"];
			DataColumn colXmlSchemaCollectionName = colSchemaTable["XmlSchemaCollectionName"];
			DataColumn colIsColumnSet = colSchemaTable["IsColumnSet"]; ;
			DataColumn colDotNetType = colSchemaTable["DotNetType"];

			#endregion Define columns of temp query table

			// Counts the leaf rows added so far, record leaves included. Rows imported from a
			// record are renumbered to their position in this table.
			int colDataTypeOrdinal = 0;
			foreach (var fld in fields)
			{
				SqlDbType dataType = GetSqlDbTypeFromGoogleType(fld.Type);

				Type dataDotNetProviderType = L2misc.Converter.SqlDbTypeToSqlType(dataType);
				Type dataDotNetNativeType = L2misc.Converter.SqlTypeToSystemType(dataDotNetProviderType);

				int lastTableSize;
				short lastTableScale = 0;

				bool lastTableIsVarLen = true;
				string colName = fld.Name;

				bool isDateTime;

				// Variant only comes from a RECORD type. Its child rows are appended by
				// addRecordFields, and the ordinal counter then jumps to the new row count so that
				// the next leaf keeps numbering in order.
				if (dataType == SqlDbType.Variant)
				{
					IList<G2data.TableFieldSchema> subFields = fld.Fields;
					addRecordFields(schemaTable, colName, subFields, idsHelper, dateTimeFlagsList, treatDateTimeAsVarChar, depthInRecord);
					colDataTypeOrdinal = schemaTable.Rows.Count;
				} else
				{
					switch (dataType)
					{
					case SqlDbType.BigInt:
						lastTableSize = 8;
						break;
					case SqlDbType.Float:
						lastTableSize = 8;
						break;
					// With treatDateTimeAsVarChar set, a TIMESTAMP is exposed as NVarChar of size
					// 128, with its types recomputed. Its flag below is then false, and
					// GetPrecisionFromType gives 255 instead of 19.
					case SqlDbType.DateTime:
						if (treatDateTimeAsVarChar)
						{
							dataType = SqlDbType.NVarChar;
							dataDotNetProviderType = L2misc.Converter.SqlDbTypeToSqlType(dataType);
							dataDotNetNativeType = L2misc.Converter.SqlTypeToSystemType(dataDotNetProviderType);
							lastTableSize = 128;
						} else
						{
							lastTableSize = 19;
						}
						break;
					default:
						// Everything else, including Bit and NVarChar, gets size 255.
						lastTableSize = 255;
						break;
					}

					bool isString = dataType == SqlDbType.VarChar
					                || dataType == SqlDbType.NVarChar
					                || dataType == SqlDbType.Char
					                || dataType == SqlDbType.NChar;

					bool isNumeric =
						dataType == SqlDbType.BigInt
						|| dataType == SqlDbType.Decimal
						|| dataType == SqlDbType.Int
						|| dataType == SqlDbType.Real
						|| dataType == SqlDbType.SmallInt
						|| dataType == SqlDbType.SmallMoney
						|| dataType == SqlDbType.TinyInt
						|| dataType == SqlDbType.Float;

					bool isFloat =
						dataType == SqlDbType.Float
						|| dataType == SqlDbType.Real
						|| dataType == SqlDbType.SmallMoney;

					isDateTime = dataType == SqlDbType.DateTime
					             || dataType == SqlDbType.Date
					             || dataType == SqlDbType.Time
					             || dataType == SqlDbType.DateTime2
					             || dataType == SqlDbType.SmallDateTime;

					// Added before the row, in the same order, so dateTimeFlags[i] describes
					// schema row i.
					dateTimeFlagsList.Add(isDateTime);

					#region Create new DataRow and fill with new columns

					DataRow nrow = schemaTable.NewRow();
					// Nested leaves get only a closing bracket here. addRecordFields adds the
					// prefixes, so a field city inside a top-level RECORD addr ends up as
					// "[addr.city]".
					if (depthInRecord > 0)
					{
						nrow[colColumnName] = colName + "]";
					} else if (idsHelper.IsAKnownReservedWord(colName))
					{
						nrow[colColumnName] = "[" + colName + "]";
					} else
					{
						nrow[colColumnName] = colName;
					}

					nrow[colColumnOrdinal] = colDataTypeOrdinal;
					nrow[colColumnSize] = lastTableSize;

					nrow[colDotNetType] = dataDotNetNativeType;
					nrow[colDataType] = dataDotNetNativeType;

					nrow[colProviderSpecificDataType] = dataDotNetProviderType;

					// The provider-type code is the SqlDbType's integer value, written to both
					// ProviderType and NonVersionedProviderType.
					int providerType = (int) L2misc.Converter.ChangeObjectType(typeof(int), dataType);
					nrow[colNonVersionedProviderType] = providerType;
					nrow[colProviderType] = providerType;

					nrow[colDataTypeName] = fld.Type;

					nrow[colDataPrecision] = GetPrecisionFromType(dataType, lastTableSize);
					nrow[colDataScale] = GetScaleFromType(dataType, lastTableScale);

					// lastTableIsVarLen is never changed, so every column reports AllowDBNull
					// true.
					nrow[colAllowDBNull] = lastTableIsVarLen;

					nrow[colIsLong] = false;
					nrow[colIsUnique] = false;

					nrow[colIsRowVersion] = false;
					nrow[colIsReadOnly] = false;

					nrow[colIsColumnSet] = false;

					if (depthInRecord > 0)
					{
						nrow[colBaseColumnName] = colName + "]";
					} else if (idsHelper.IsAKnownReservedWord(colName))
					{
						nrow[colBaseColumnName] = "[" + colName + "]";
					} else
					{
						nrow[colBaseColumnName] = colName;
					}

					schemaTable.Rows.Add(nrow);
					// Marks the row Unchanged so the finished schema table has no pending changes.
					nrow.AcceptChanges();

					colDataTypeOrdinal++;
					#endregion Create new DataRow and fill with new columns
				}
			}

			// Locking all columns makes the result read-only to consumers. This is also why
			// addRecordFields has to unlock the columns it rewrites.
			foreach (DataColumn column in colSchemaTable)
				column.ReadOnly = true;

			dateTimeFlags = dateTimeFlagsList.ToArray();
			return schemaTable;
		}

		internal static ColumnsDataTable BuildSchema(IList<G2data.TableFieldSchema> fields, IIdsHelper idsHelper, bool treatDateTimeAsVarChar = false)
		{
			// For callers that don't need the date/time flags; the build starts at depth 0.
			return BuildSchema(fields, idsHelper, out bool[] l, treatDateTimeAsVarChar, 0);
		}

		internal static ColumnsDataTable BuildSchema(G2data.Table table, IIdsHelper idsHelper, bool treatDateTimeAsVarChar = false)
		{
			bool[] l;
			// Besides the field schema, this copies the table reference and table statistics onto
			// the ColumnsDataTable properties.
			ColumnsDataTable ctable = BuildSchema(table.Schema.Fields, idsHelper, out l, treatDateTimeAsVarChar);

			ctable.ProjectId = table.TableReference.ProjectId;
			ctable.DatasetId = table.TableReference.DatasetId;
			ctable.TableId = table.TableReference.TableId;
			ctable.NumBytes = toInt64(table.NumBytes);
			ctable.NumRows = toInt64(table.NumRows);
			ctable.CreationTime = toDateTime(table.CreationTime);
			ctable.LastModifiedTime = toDateTime(table.LastModifiedTime);
			return ctable;
		}

		private static long toInt64(string s)
		{
			// A missing count becomes -1. Any non-numeric text makes long.Parse throw.
			if (s == null)
				return -1;
			return long.Parse(s);
		}
		private static DateTime toDateTime(string s)
		{
			// A missing time becomes default(DateTime). Otherwise the conversion uses Zero mode
			// and .Value, which throws if the conversion returns null.
			if (s == null)
				return new DateTime();
			return InfraStructure.Misc.GoogleDT2DotNetDT(s, GoogleDT2DotNetDTMode.Zero).Value;
		}

		private static void addRecordFields(DataTable table, string colName, IList<G2data.TableFieldSchema> fields, IIdsHelper idsHelper, List<bool> dateTimeFlagsList
			, bool treatDateTimeAsVarChar, int depthInRecord)
		{
			bool[] dateTimeFlagsFileds;

			// Builds the child fields one level deeper. Example: record a holds record b, which
			// holds leaf c; c starts as "c]", becomes "b.c]" one level up, and ends as "[a.b.c]"
			// at the top.
			ColumnsDataTable schemaTable = BuildSchema(fields, idsHelper, out dateTimeFlagsFileds, treatDateTimeAsVarChar, depthInRecord + 1);
			DataColumn colColumnName = schemaTable.Columns[SchemaTableColumn.ColumnName];
			DataColumn colBaseColumnName = schemaTable.Columns[SchemaTableColumn.BaseColumnName];
			DataColumn colColumnOrdinal = schemaTable.Columns[SchemaTableColumn.ColumnOrdinal];

			// The nested build locked every column; only the two name columns and the ordinal are
			// reopened, since those are the only ones rewritten.
			colColumnName.ReadOnly = false;
			colBaseColumnName.ReadOnly = false;
			colColumnOrdinal.ReadOnly = false;

			foreach (DataRow row in schemaTable.Rows)
			{
				// Only the outermost record adds the opening bracket, so each full path has
				// exactly one pair of brackets.
				if (depthInRecord == 0)
				{
					row[colColumnName] = "[" + colName + "." + row[colColumnName].ToString();
					row[colBaseColumnName] = "[" + colName + "." + row[colBaseColumnName].ToString();
				} else
				{
					row[colColumnName] = colName + "." + row[colColumnName].ToString();
					row[colBaseColumnName] = colName + "." + row[colBaseColumnName].ToString();
				}
				// Renumbered to the position the row will take in the parent, so ordinals run on
				// from the parent's earlier rows.
				row[colColumnOrdinal] = table.Rows.Count;
				// ImportRow copies the row, so the temporary table can be disposed after the loop.
				table.ImportRow(row);
			}

			schemaTable.Dispose();

			// Appended after the rows, matching the order in which they were imported.
			dateTimeFlagsList.AddRange(dateTimeFlagsFileds);
		}

		/// <summary>
		/// Maps an SqlDbType back to a Google type. Only BigInt, Float, DateTime, Bit and Variant
		/// have their own names; every other type becomes STRING. So a Google type that
		/// GetSqlDbTypeFromGoogleType doesn't recognise maps to NVarChar and then to STRING.
		/// </summary>
		public static string GetGoogleTypeFromSqlDbType(SqlDbType sqldbType)
		{
			switch (sqldbType)
			{
			case SqlDbType.BigInt:
				return  "INTEGER";
			case SqlDbType.Float:
				return  "FLOAT";
			case SqlDbType.DateTime:
				return  "TIMESTAMP";
			case SqlDbType.Bit:
				return  "BOOLEAN";
			case SqlDbType.Binary:
			case SqlDbType.Char:
			case SqlDbType.Decimal:
			default:
				if (sqldbType == SqlDbType.Variant)
					return    "RECORD";
				else
					return    "STRING";
			}
		}

		internal static SqlDbType GetSqlDbTypeFromGoogleType(string googleTYpe, int dec = 0)
		{
			// Lower-casing makes the match case-insensitive: "INTEGER", "Integer" and "integer"
			// all give BigInt.
			googleTYpe = googleTYpe.ToLower();
			if ("integer" == googleTYpe)
			{
				return SqlDbType.BigInt;
			} else if ("float" == googleTYpe)
			{
				return SqlDbType.Float;
			} else if ("boolean" == googleTYpe)
			{
				return SqlDbType.Bit;
			} else if ("timestamp" == googleTYpe)
			{
				return SqlDbType.DateTime;
			} else if ("record" == googleTYpe)
			{
				return SqlDbType.Variant;
			} else
			{
				// Any unmatched type name, and any unmatched case of a name, comes back as
				// NVarChar.
				return SqlDbType.NVarChar;
			}
		}

		/// <summary>
		/// Returns 0 for every type, whatever dec is.
		/// </summary>
		internal static int GetScaleFromType(SqlDbType sqldbtype, int dec = 0)
		{
			switch (sqldbtype)
			{
			default:
				return 0;
			}
		}
		/// <summary>
		/// len does not change the result. Any type not listed, NVarChar included, gets 255.
		/// </summary>
		internal static int GetPrecisionFromType(SqlDbType sqldbtype, int len = 0)
		{
			switch (sqldbtype)
			{

			case SqlDbType.BigInt:
				return 20;
			case SqlDbType.Float:
				return 15;
			case SqlDbType.Bit:
				return 1;
			case SqlDbType.DateTime:
				return 19;
			default:
				return 255;
			}
		}
	}
}
