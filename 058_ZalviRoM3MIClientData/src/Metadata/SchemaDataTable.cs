/*
 * Loads MI metadata listings into a DataTable subclass by calling one MRS001MI transaction once
 * per parameter set and merging the rows. Field definitions are fetched once per transaction and
 * server and kept in a static, lock-guarded map. The finished table's columns are made read-only.
 */
using ZalviRo.Data.Reader;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalviRo.M3.MI.Client.Data.Metadata {
	public class SchemaDataTable:DataTable {
		private static Dictionary<string,IField[]> _mapTransactionNameToFields=new Dictionary<string,IField[]>();

		public static T GetSchema<T>(IConnectionProvider connectionProvider,string transaction,IDictionary<string,string>[] mapParamValues,int maxRec=0)
			where T:DataTable,new() {
			var table=new T();
			using(var cnx=connectionProvider.GetConnection("MRS001MI")) {
				cnx.SetLstMaxRec(maxRec);
				bool first=true;
				foreach(var mapParamValue in mapParamValues) {
					var fields=GetFields(cnx,transaction);
					IDataReader reader=null;
					try {
						reader=cnx.CreateDataReader(transaction,fields,mapParamValue);
					} catch(M3MIException m3e) {
						// A no-data error only skips this parameter set; any other MI error
						// propagates.
						if(!m3e.IsM3MRS001MI_NoDataError()) {
							throw;
						}
					}
					if(reader!=null) {
						var dataReaderWithId=new DataReaderWithAutomaticID(reader,"<ID>");
						// The first reader defines the columns via Load; later sets go through a
						// scratch table and are imported row by row. If the first set had no data,
						// first stays true and the next reader builds the columns.
						if(first) {
							first=false;
							table.Load(dataReaderWithId);
						} else {
							var anotherTable=new DataTable();
							anotherTable.Load(dataReaderWithId);
							foreach(DataRow row in anotherTable.Rows) {
								table.ImportRow(row);
							}
						}
					}
				}
			}
			foreach(DataColumn column in table.Columns) {
				column.ReadOnly=true;
			}
			return table;
		}

		public static T GetSchema<T>(IConnectionProvider connectionProvider,string transaction,IDictionary<string,string> mapParamValue,int maxRec=0)
			where T:DataTable,new() {
			return GetSchema<T>(connectionProvider,transaction,new[] { mapParamValue },maxRec);
		}

		private static IField[] GetFields(IConnection cnx,string transaction) {
			IField[] fields;
			// Example: LstFields on host h, port 1234, key K gives "LstFields:h:1234/K", so each
			// server and key gets its own field list.
			var key=transaction+":"+cnx.ConnectionParameters.Host+":"+cnx.ConnectionParameters.Port+"/"+cnx.ConnectionParameters.Key;
			lock(_mapTransactionNameToFields) {
				if(!_mapTransactionNameToFields.TryGetValue(key,out fields)) {
					fields=MetadataReader.LstFields(cnx,"MRS001MI",transaction,false).ToArray();
					_mapTransactionNameToFields[key]=fields;
				}
			}
			return fields;
		}
	}
}
