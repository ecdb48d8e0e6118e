using System;
using ZalviRo.D7Sql.Arguments.Execute.Export;
using ZalviRo.TabularData.OrmCache.Indexes;

namespace ZalviRo.TabularData.OrmCache
{
	/// <summary>
	/// Encapsulates Event details for all cache events
	/// </summary>
	public class CacheEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CacheEventArgs()
		{
		}
	}
	
	
	/// <summary>
	/// Encapsulates Event details for 'Data Exported'
	/// </summary>
	public class DataExportedEventArgs : CacheEventArgs
	{
		/// <summary>
		/// The number of rows exported
		/// </summary>
		public long NumberOfExportedRows { get; set; }
		
		/// <summary>
		/// The Sql Server's name
		/// </summary>
		public string SqlServerName { get; set; }
		
		/// <summary>
		/// The table name
		/// </summary>
		public string TargetTable { get; set; }
		
		/// <summary>
		/// The synonym
		/// </summary>
		public string Synonym { get; set; }
		
		/// <summary>
		/// Indexes that were created
		/// </summary>
		public IIndexesDefinition Indexes { get; set; }
		
		/// <summary>
		/// Constructor
		/// </summary>
		public DataExportedEventArgs()
		{
			
		}
	}
}
