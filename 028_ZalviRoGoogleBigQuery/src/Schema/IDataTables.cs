using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.BigQuery.InfraStructure.PageTokens;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using GB2 = Google.Apis.Bigquery.v2;


namespace ZalviRo.Google.BigQuery.Schema
{
	/// <summary>
	/// Schema table in the shape returned by DbDataReader.GetSchemaTable, one row per leaf column.
	/// BuildSchema looks every column up by name, so the order of the Add calls below only sets the
	/// order callers see.
	/// </summary>
	public class ColumnsDataTable : DataTable
	{
		public ColumnsDataTable()
		{
			TableName = "SchemaTable";

			#region Define table columns

			// Name of the column.
			DataColumn clmColumnName = new DataColumn(SchemaTableColumn.ColumnName, typeof(string));

			// Can be System.DBNull.Value.
			DataColumn clmColumnOrdinal = new DataColumn(SchemaTableColumn.ColumnOrdinal, typeof(int));
			// Rows that never set an ordinal read 0 instead of DBNull.
			clmColumnOrdinal.DefaultValue = 0;

			// Maximum length of the column. Can be System.DBNull.Value.
			DataColumn clmColumnSize = new DataColumn(SchemaTableColumn.ColumnSize, typeof(int));

			// For columns with numeric data, this is the maximum number of digits.
			DataColumn clmNumericPrecision = new DataColumn(SchemaTableColumn.NumericPrecision, typeof(short));

			// For columns with numeric data, this is the maximum number of digits to the right of the decimal.
			// The value of this column depends on the data type of the column.
			// DataTypeName, DataType, ProviderType, DataType, and ProviderDataType
			// do not change based on the value of this column.
			DataColumn clmNumericScale = new DataColumn(SchemaTableColumn.NumericScale, typeof(short));

			// true if the consumer can set the column to System.DBNull.Value, otherwise false. Cannot be System.DBNull.Value.
			DataColumn clmAllowDBNull = new DataColumn(SchemaTableColumn.AllowDBNull, typeof(bool));

			// Provider-specific type code of the column.
			DataColumn clmProviderType = new DataColumn(SchemaTableColumn.ProviderType, typeof(int));

			// .NET Framework type of the column.
			DataColumn clmDataType = new DataColumn(SchemaTableColumn.DataType, typeof(Type));

			// Provider-specific type and type code of the column.
			DataColumn clmProviderSpecificDataType = new DataColumn(SchemaTableOptionalColumn.ProviderSpecificDataType, typeof(Type));
			// Always holds the same value as ProviderType; BuildSchema writes both from one
			// computed code.
			DataColumn clmNonVersionedProviderType = new DataColumn(SchemaTableColumn.NonVersionedProviderType, typeof(int));

			// Name of the source data type.
			DataColumn clmDataTypeName = new DataColumn("DataTypeName", typeof(string));

			// True if the column contains a long value.
			DataColumn clmIsLong = new DataColumn(SchemaTableColumn.IsLong, typeof(bool));
			clmIsLong.DefaultValue = false;

			// true if the column is uniquely identified.
			DataColumn clmIsUnique = new DataColumn(SchemaTableColumn.IsUnique, typeof(bool));

			// When true and specified as an optional column, indicates that the column is the row identification column.
			DataColumn clmIsRowGuid = new DataColumn(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));

			// True if the column is hidden.
			DataColumn clmIsHidden = new DataColumn(SchemaTableOptionalColumn.IsHidden, typeof(bool));

			// When specified as an optional column and the consumer implemented a provider-specific data type for this column,
			// indicates that the column is read only.
			DataColumn clmIsReadOnly = new DataColumn(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));

			// Original database schema and table definitions
			DataColumn clmBaseSchemaName = new DataColumn(SchemaTableColumn.BaseSchemaName, typeof(string));
			DataColumn clmBaseTableName = new DataColumn(SchemaTableColumn.BaseTableName, typeof(string));

			DataColumn clmBaseColumnName = new DataColumn(SchemaTableColumn.BaseColumnName, typeof(string));

			DataColumn clmBaseServerName = new DataColumn(SchemaTableOptionalColumn.BaseServerName, typeof(string));
			DataColumn clmBaseCatalogName = new DataColumn(SchemaTableOptionalColumn.BaseCatalogName, typeof(string));

			// True if the column is an alias. False otherwise or -System.DBNull.Value.
			DataColumn clmIsAliased = new DataColumn(SchemaTableColumn.IsAliased, typeof(bool));

			// True if the column is an expression.
			DataColumn clmIsExpression = new DataColumn(SchemaTableColumn.IsExpression, typeof(bool));

			// Assigned to the column that represents the key.
			DataColumn clmIsKey = new DataColumn(SchemaTableColumn.IsKey, typeof(bool));

			// True if the column contains persistent identity values.
			DataColumn clmIsIdentity = new DataColumn("IsIdentity", typeof(bool));

			// True if the column value is incremented in fixed increments after a new value is inserted.
			DataColumn clmIsAutoIncrement = new DataColumn(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));

			// Can be set to either System.DBNull.Value or Assembly Qualified Name.
			DataColumn clmUdtAssemblyQualifiedName = new DataColumn("UdtAssemblyQualifiedName", typeof(string));

			// XML schema collection that is attached to an xml column.
			DataColumn clmXmlSchemaCollectionDatabase = new DataColumn("XmlSchemaCollectionDatabase", typeof(string));
			DataColumn clmXmlSchemaCollectionOwningSchema = new DataColumn("XmlSchemaCollectionOwningSchema", typeof(string));
			DataColumn clmXmlSchemaCollectionName = new DataColumn("XmlSchemaCollectionName", typeof(string));

			// True is the Column is a ColumnSet
			DataColumn clmIsColumnSet = new DataColumn("IsColumnSet", typeof(bool));

			// The resulting .NET Framework type of SqlDataReader.GetFieldType.
			// This column cannot be null.
			DataColumn clmDotNetType = new DataColumn("DotNetType", typeof(Type));
			#endregion Define table columns

			#region Add table columns
			// Column names must stay unique here. BuildSchema fetches each column by name and
			// would get null for any renamed one.
			DataColumnCollection clms = Columns;
			clms.Add(clmColumnName);
			clms.Add(clmColumnOrdinal);
			clms.Add(clmColumnSize);
			clms.Add(clmNumericPrecision);
			clms.Add(clmNumericScale);
			clms.Add(clmIsUnique);
			clms.Add(clmIsKey);
			clms.Add(clmBaseServerName);
			clms.Add(clmBaseCatalogName);
			clms.Add(clmBaseColumnName);
			clms.Add(clmBaseSchemaName);
			clms.Add(clmBaseTableName);
			clms.Add(clmDataType);
			clms.Add(clmAllowDBNull);
			clms.Add(clmProviderType);
			clms.Add(clmIsAliased);
			clms.Add(clmIsExpression);
			clms.Add(clmIsIdentity);
			clms.Add(clmIsAutoIncrement);
			clms.Add(clmIsRowGuid);
			clms.Add(clmIsHidden);
			clms.Add(clmIsLong);
			clms.Add(clmIsReadOnly);
			clms.Add(clmProviderSpecificDataType);
			clms.Add(clmDataTypeName);
			clms.Add(clmXmlSchemaCollectionDatabase);
			clms.Add(clmXmlSchemaCollectionOwningSchema);
			clms.Add(clmXmlSchemaCollectionName);
			clms.Add(clmUdtAssemblyQualifiedName);
			clms.Add(clmNonVersionedProviderType);
			clms.Add(clmIsColumnSet);
			clms.Add(clmDotNetType);
			#endregion Add table columns
		}

		/// <summary>
		/// Filled only by the BuildSchema overload that takes a whole table. NumBytes and NumRows
		/// are -1 when the service sent no value, and the two times are DateTime.MinValue.
		/// </summary>
		public string ProjectId { get; internal set; }
		public string DatasetId { get; internal set; }
		public string TableId { get; internal set; }
		public long NumBytes { get; internal set; }
		public long NumRows { get; internal set; }
		public DateTime CreationTime { get; internal set; }
		public DateTime LastModifiedTime { get; internal set; }
	}

	/// <summary>
	/// One row per dataset in a project, fetched page by page.
	/// </summary>
	public class DatasetsDataTable : DataTable
	{
		public DatasetsDataTable()
		{
			Columns.Add(Misc.IdColumnName, typeof(string));
			Columns.Add(Misc.ProjectIdColumnName, typeof(string));
			Columns.Add(Misc.DataSetNameColumnName, typeof(string));
			Columns.Add(Misc.DataSetCommentColumnName, typeof(string));
			Columns.Add(Misc.KindColumnName, typeof(string));
			Columns.Add(Misc.DataSetReferenceColumnName, typeof(object));
		}

		/// <summary>
		/// Runs the listing immediately and adds every row before the constructor returns. An empty
		/// project gives an empty table.
		/// </summary>
		internal DatasetsDataTable(IBQService bqService, string projectId, int maxRows) : this()
		{
			GB2.BigqueryService bqs = bqService.BigqueryServiceProvider.GetBigQuery();

			// Both null and empty fall back to the service's default project.
			if (string.IsNullOrEmpty(projectId))
			{
				projectId = bqService.ProjectId;
			}


			PageTokenWrapperHlp<GB2.Data.DatasetList, GB2.Data.DatasetList.DatasetsData> pagerTokenWrapper =
				new PageTokenWrapperHlp<GB2.Data.DatasetList, GB2.Data.DatasetList.DatasetsData>(new DatasetsRequest(bqs.Datasets.List(projectId)), maxRows);

			// The writes below go by position, so they depend on the column order set in the
			// parameterless constructor: Id, ProjectId, Dataset, Comment, Kind, Reference.
			foreach (var jd in pagerTokenWrapper.AsEnumerable())
			{
				DataRow nrow = NewRow();
				nrow[0] = Data.Helper.DBNullIfNull(jd.Id, false);
				// The first two parts of the split id fill the project and dataset columns.
				string[] arr = Ids.SplitPath(jd.Id);
				nrow[1] = Data.Helper.DBNullIfNull(arr[0], false);
				nrow[2] = Data.Helper.DBNullIfNull(arr[1], false);
				nrow[3] = Data.Helper.DBNullIfNull(jd.FriendlyName, false);
				nrow[4] = Data.Helper.DBNullIfNull(jd.Kind, false);
				nrow[5] = Data.Helper.DBNullIfNull(jd.DatasetReference, false);
				Rows.Add(nrow);
			}
		}
	}

	/// <summary>
	/// One row per job, with the columns in the exact order that Misc.CreateJobsCatalogDataRow
	/// fills by position.
	/// </summary>
	public class JobsDataTable : DataTable
	{
		public JobsDataTable()
		{
			TableName = "JobsTable";

			Columns.Add(Misc.IdColumnName, typeof(string));
			Columns.Add(Misc.ProjectIdColumnName, typeof(string));
			Columns.Add(Misc.JobIdColumnName, typeof(string));
			Columns.Add(Misc.JobStateColumnName, typeof(object));
			Columns.Add(Misc.JobCompletedColumnName, typeof(bool));
			Columns.Add(Misc.ErrorMessageColumnName, typeof(string));
			Columns.Add(Misc.JobCreationTimeColumnName, typeof(DateTime));
			Columns.Add(Misc.JobStartTimeColumnName, typeof(DateTime));
			Columns.Add(Misc.JobEndTimeColumnName, typeof(DateTime));
			Columns.Add(Misc.JobTotalBytesProcessedColumnName, typeof(long));
			Columns.Add(Misc.JobCacheHitColumnName, typeof(bool));
			Columns.Add(Misc.JobInputFilesColumnName, typeof(string));
			Columns.Add(Misc.JobInputFileBytesColumnName, typeof(long));
			Columns.Add(Misc.JobOutputRowsColumnName, typeof(long));
			Columns.Add(Misc.JobOutputBytesColumnName, typeof(long));
			Columns.Add(Misc.KindColumnName, typeof(string));
			Columns.Add(Misc.JobReferenceColumnName, typeof(object));
			Columns.Add(Misc.JobErrorsColumnName, typeof(object));
		}

		/// <summary>
		/// The rows from GetJobs belong to another table, and a DataRow cannot join a second table.
		/// Their values are therefore copied by position into fresh rows. This works only because
		/// both tables come from the same parameterless constructor.
		/// </summary>
		internal JobsDataTable(IBQService bqService, string projectId, int maxRows) : this()
		{
			int colId = Columns.Count;

			foreach (var d in internalGetJobs(bqService, projectId, maxRows))
			{
				DataRow nrow = NewRow();
				// The loop is bounded by this table's column count, so a longer source row is cut
				// off rather than failing.
				for (int c = 0; c < colId; c++)
				{
					nrow[c] = d[c];
				}
				Rows.Add(nrow);
			}
		}

		private IEnumerable<DataRow> internalGetJobs(IBQService bqService, string projectId, int maxRows)
		{
			foreach (var row in GetJobs(bqService, projectId, maxRows))
			{
				yield return row;
			}
			yield break;
		}

		/// <summary>
		/// Lazy: no request is sent until the result is enumerated, and every enumeration lists the
		/// jobs again. Each row belongs to a private JobsDataTable and is never added to it.
		/// </summary>
		internal static IEnumerable<DataRow> GetJobs(IBQService bqService, string projectId, int maxRows)
		{
			GB2.BigqueryService bqs = bqService.BigqueryServiceProvider.GetBigQuery();
			// Only null falls back to the service project; an empty string is passed on to the
			// request as is.
			if (projectId == null)
			{
				projectId = bqService.ProjectId;
			}


			PageTokenWrapperHlp<GB2.Data.JobList, GB2.Data.JobList.JobsData> pagerTokenWrapper = new PageTokenWrapperHlp<GB2.Data.JobList, GB2.Data.JobList.JobsData>(
				new JobsRequest(bqs.Jobs.List(projectId)), maxRows);
			
			DataRow nrow;
			// One mode value is passed by ref through every row, so whatever the converter settles
			// on for one timestamp carries over to the later rows.
			GoogleDT2DotNetDTMode dateMode = GoogleDT2DotNetDTMode.Zero;

			JobsDataTable dt2 = new JobsDataTable();


			foreach (var jobsData in pagerTokenWrapper.AsEnumerable())
			{
				nrow = Misc.CreateJobsCatalogDataRow(dt2, jobsData, ref dateMode);
				yield return nrow;
			}
			yield break;
		}
	}
}
