/*
 * Builds a DataSet holding one table named table, with one row per element of the array's first
 * dimension. Each element is parsed into groups of values through a ParseValuesEnvironment that
 * shares one ColumnsValueManager on that table. The values then fill the row in order across all
 * groups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalviRo.ggotools.Misc;
using ZalviRo.ggotools.TypesInfo;
using ZalviRo.ggotools.Collections;
using ZalviRo.ggotools.Globalization;

namespace ZalviRo.Data {
	/// <summary>
	/// Converts an array to a DataSet.
	/// </summary>
	/// <remarks>
	/// Each array element is added to the DataSet as a new row.
	/// </remarks>
	public class __TO_REMOVE_ArrayToDataSet : ZalviRo.Data.IObjectToDataSet {

		#region IObjectToDataSet Members

		public DataSet GenerateDataSet(object obj) {

			DataSet retVal = new DataSet();

			DataTable dt = retVal.Tables.Add("table");

			Helper.__TO_REMOVE.ColumnsValueManager columnsInfo = new Helper.__TO_REMOVE.ColumnsValueManager(dt);


			// A null obj throws NullReferenceException here.
			Type objType = obj.GetType();
			Array objArray = (Array)obj;
			int n = objArray.GetLength(0);
			Type objElementType = objType.GetElementType();

			int columnsCount = 0;
			for (int i = 0; i < n; i++) {
				object arrayElement = objArray.GetValue(i);


				Helper.__TO_REMOVE.ParseValuesEnvironment iParseValuesEnv = new Helper.__TO_REMOVE.ParseValuesEnvironment(columnsInfo);

				string basePath = "";
				// Element types that Helper reports as writable are parsed under the path Value
				// instead of an empty path.
				if (ZalviRo.ggotools.Misc.Helper.IsTypeWritable(objElementType)) {
					basePath = "Value";
				}

				List<Helper.__TO_REMOVE.OneValueInfo[]> parsedValues = Helper.__TO_REMOVE.parseObjectValues(iParseValuesEnv, arrayElement, basePath, true, objType);


				DataRow newDataRow = dt.NewRow();
				int globalIndex = 0;
				columnsCount = parsedValues.Count;
				for (int j = 0; j < columnsCount; j++) {
					Helper.__TO_REMOVE.OneValueInfo[] tuple2 = parsedValues[j];

					for (int k = 0; k < tuple2.Count(); k++) {
						Helper.__TO_REMOVE.OneValueInfo tuple = tuple2[k];

						// globalIndex runs across all groups, so the k-th value of group j lands
						// after every value of the earlier groups.
						newDataRow[globalIndex] = Helper.DBNullIfNull(tuple.Value, false);
						globalIndex++;
					}
				}
				dt.Rows.Add(newDataRow);

			}

			return retVal;
		}

		#endregion

	}
}
