/*
 * Provides a view over ObjectToDatasetGeneratedInfos: GetTables passes straight through, and
 * GetColumns returns the actual column objects of the reference table behind a path.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ZalviRo.Data.Objects {
	public class ViewObjectToDatasetGeneratedInfosAsTables {
		private string rootName;

		private ObjectToDatasetGeneratedInfos objectGeneratedInfos;

		public ViewObjectToDatasetGeneratedInfosAsTables(ObjectToDatasetGeneratedInfos objectGeneratedInfos) {
			// The root name is copied once, so later changes to RootName on the source object are
			// not seen here.
			this.rootName = objectGeneratedInfos.RootName;

			this.objectGeneratedInfos = objectGeneratedInfos;
		}

		public virtual List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment> GetTables(string path) {
			return this.objectGeneratedInfos.GetTables(path);
		}

		public virtual List<DataColumn> GetColumns(string path) {
			List<DataColumn> toRet = new List<DataColumn>();

			System.Data.DataTable dt;
			if(this.objectGeneratedInfos.RootType == typeof(System.Data.DataSet)) {
				string path2 = Helper.RemoveDelimitersFromPath(path, '.', '"');
				// The DataSet root itself has no columns, so an empty list comes back.
				if(this.objectGeneratedInfos.MapTableName2Type[path2] == typeof(System.Data.DataSet)) {
					return toRet;
				}
				dt = this.objectGeneratedInfos.MapTableName2ReferenceDataTable[path2];
			}
			else {
				path = Helper.RemoveDelimitersFromPath(path, '.', '"');
				this.objectGeneratedInfos.MapTableName2Type.ParsePathAndUpdateMap(path, this.objectGeneratedInfos.TypesInfosHolder);

				Type type = null;
				type = this.objectGeneratedInfos.MapTableName2Type[path];

				// The table stored for the type is used directly, with no copy. Renaming column 1
				// therefore changes the shared table, and the name reflects the last path asked
				// for that type. GetDataTableFromTypeAndTableName clones the table instead.
				dt = this.objectGeneratedInfos.MapType2ReferenceDataTable[type];
				string fkName = MapType2ReferenceDataTable.BuildForeignKeyNameFromChildName(path);

				dt.Columns[1].ColumnName = fkName;
			}

			foreach(DataColumn c in dt.Columns) {
				toRet.Add(c);
			}

			return toRet;
		}

		public string RootName {
			get {
				return this.rootName;
			}
		}

	}
}
