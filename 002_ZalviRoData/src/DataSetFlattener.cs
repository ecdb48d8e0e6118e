/*
 * Flattens a DataSet into one table by following its relations from a master table. Each child
 * table is copied, its columns are prefixed with its table name, it is flattened recursively, and
 * it is left-outer-joined onto the master on the relation's first parent and child columns.
 * simpleJoin builds the joined table with de-duplicated column names and fills unmatched master
 * rows with an empty child row. CreateAndFillFlatDataSet runs this from a copy of the first table
 * and returns it alone in a new DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalviRo.Data {
	public class DataSetFlattener {
		private static List<DataRow> insertDataRowInListOfDataRow(List<DataRow> l, DataRow newRow) {
			l.Insert(0, newRow);
			return l;
		}

		/// <summary>
		/// Appends the shared counter to the original name until the name is free: with Id and Id1
		/// already taken, Id becomes Id2 and the counter moves on for later clashes.
		/// </summary>
		private static void checkColName(DataTable dt, ref string name, ref int fieldSuffix) {
			string backup = name;
			while (dt.Columns.Contains(name)) {
				name = String.Format("{0}{1}", backup, fieldSuffix++);
			}
		}


		private static void AddDtColumnsToDt(DataTable src, DataTable dst, ref int fieldSuffix) {
			foreach (DataColumn dc in src.Columns) {
				string name = dc.ColumnName;
				checkColName(dst, ref name, ref fieldSuffix);

				DataColumn newDc = new DataColumn(name, dc.DataType);

				dst.Columns.Add(newDc);
			}
		}

		private static void addTableNamePrefixToColumnsName(DataTable dt) {
			foreach (DataColumn dc in dt.Columns) {
				dc.ColumnName = Helper.BuildColumnHeader(dt.TableName, dc.ColumnName);
			}
		}


		/// <summary>
		/// Left outer join by column index; if either table is null, a copy of the other table is
		/// returned.
		/// </summary>
		private static DataTable simpleJoin(DataTable dt1, DataTable dt2, int keyDT1, int foreignKeyDT2) {
			if (dt1 == null) {
				return dt2.Copy();
			}
			if (dt2 == null) {
				return dt1.Copy();
			}

			DataTable retVal = new DataTable();
			int indexField = 1;
			AddDtColumnsToDt(dt1, retVal, ref indexField);
			AddDtColumnsToDt(dt2, retVal, ref indexField);


			var query = from t1 in dt1.AsEnumerable()
							join joinResult in dt2.AsEnumerable() on t1[keyDT1] equals joinResult[foreignKeyDT2] into joins
							from j in joins.DefaultIfEmpty()
							select new { t1, joinResult = j};

			foreach (var jj in query) {
				DataRow newRow = retVal.NewRow();
				List<object> allRowColumns = new List<object>();
				allRowColumns.AddRange(jj.t1.ItemArray);
				if (jj.joinResult != null) {
					allRowColumns.AddRange(jj.joinResult.ItemArray);
				}
				else {
					// A fresh row of dt2 supplies that table's default values, so every result row
					// still fills every column.
					DataRow newDR = dt2.NewRow();
					allRowColumns.AddRange(newDR.ItemArray);
				}


				newRow.ItemArray = allRowColumns.ToArray();
				retVal.Rows.Add(newRow);
			}

			return retVal;
		}


		private static DataTable simpleJoin(DataTable dt1, DataTable dt2, string keyDT1, string foreignKeyDT2) {
			int indexKeyDT1 = dt1.Columns.IndexOf(keyDT1);
			int indexForeignKeyDT2 = dt2.Columns.IndexOf(foreignKeyDT2);
			return simpleJoin(dt1, dt2, indexKeyDT1, indexForeignKeyDT2);
		}

		private static DataTable joinAllUsingRelations(DataTable masterDT, DataSet ds, int level) {
			// Relations that lead back to an earlier table would recurse without end; past 100
			// levels an exception stops the recursion.
			if (level > 100) {
				throw new Exception("stack overflow");
			}
			DataTable retVal = masterDT;


			foreach (DataRow dr in masterDT.Rows) {
				DataTable curDT = masterDT;

				foreach (DataRelation dataRelation in ds.Relations) {
					if (dataRelation.ParentTable.TableName == masterDT.TableName) {

						DataTable relDT = dataRelation.ChildTable.Copy();
						addTableNamePrefixToColumnsName(relDT);

						DataTable small = joinAllUsingRelations(relDT, ds, level + 1);
						small.TableName = relDT.TableName;

						string whatIsKeyForMasterTable;
						// At the top level the master columns still have their own names; below it
						// the master is a prefixed copy, so its key name gets the prefix too.
						if (level == 0) {
							whatIsKeyForMasterTable = dataRelation.ParentColumns[0].ColumnName;
						}

						else {
							whatIsKeyForMasterTable = Helper.BuildColumnHeader(masterDT.TableName,
								dataRelation.ParentColumns[0].ColumnName);
						}

						string whatIsKeyForSmallTable = Helper.BuildColumnHeader(small.TableName,
							dataRelation.ChildColumns[0].ColumnName);

						curDT = simpleJoin(curDT, small, whatIsKeyForMasterTable, whatIsKeyForSmallTable);

						retVal = curDT;
					}
				}
			}

			return retVal;
		}


		public static DataTable joinAllUsingRelations(DataTable masterDT, DataSet ds) {
			return joinAllUsingRelations(masterDT, ds, 0);
		}

		public DataSet CreateAndFillFlatDataSet(DataSet ds, String tableName) {
			DataSet retVal = new DataSet();

			DataTable dtFlat = DataSetFlattener.joinAllUsingRelations(
				ds.Tables[0].Copy(),
				ds
				);

			dtFlat.TableName = tableName;
			retVal.Tables.Add(dtFlat);

			return retVal;
		}

	}
}
