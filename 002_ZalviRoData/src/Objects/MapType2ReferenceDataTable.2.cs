/*
 * Builds reference tables for child paths by taking a schema copy of the table stored for a type
 * and renaming column 1 to the id column of the parent path.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalviRo.Data.Objects {
	public class MapType2ReferenceDataTable : Dictionary<System.Type, DataTable> {
		public DataTable GetDataTableFromTypeAndTableName(System.Type type, string path) {
			// Clone copies columns and constraints but no rows, so the stored table is left
			// untouched.
			DataTable toRet = this[type].Clone();
			toRet.Columns[1].ColumnName = BuildForeignKeyNameFromChildName(path);
			return toRet;
		}

		/// <summary>
		/// For a path with segments a, b and c, a and b are joined with BuildName and passed to
		/// Helper.BuildIdName. A single-segment path has no parent and gets Helper.NullIdColumn.
		/// </summary>
		public static string BuildForeignKeyNameFromChildName(string path) {
			var parts = ObjectToDataSet.SplitPath(path);
			string parentPath = "";
			for(int i = 0; i < parts.Count() - 1; i++) {
				parentPath = ObjectToDataSet.BuildName(parentPath, parts[i]);
			}
			if(""!=parentPath) {
				parentPath = Helper.BuildIdName(parentPath);
			}
			else {
				parentPath = Helper.NullIdColumn;
			}

			return parentPath;
		}
	}
}
