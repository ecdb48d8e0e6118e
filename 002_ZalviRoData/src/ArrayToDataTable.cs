/*
 * Turns an array into a DataTable whose columns come from the array's element type and whose rows
 * come from its elements, both built by Helper with the optional IdManager, parent id name and
 * parent id. GenerateDataTable builds the columns before it checks for null, so a null input still
 * yields a table with its schema. An IUpdateDataColumn set on the property before the call is
 * handed to the column step.
 */
using System;
using System.Data;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Globalization;
using ZalviRo.Data.DataColumnExtendedProperties;

namespace ZalviRo.Data {
	/// <summary>
	/// Converts an array to a DataTable.
	/// </summary>
	/// <remarks>
	/// Each array element is added to the DataTable as a new row.
	/// </remarks>
	public class ArrayToDataTable : ZalviRo.Data.IObjectToDataTable {
		private string name;
		private Type objType;
		private string idParentName;
		private int? idParent;
		private IdManager idManager;

		public ArrayToDataTable(
			string name,
			Type objType,
			string idParentName,
			int? idParent,
			IdManager idManager) {

			this.IUpdateDataColumn = null;
			this.name = name;
			this.objType = objType;
			this.idParentName = idParentName;
			this.idParent = idParent;
			this.idManager = idManager;
		}


		/// <summary>
		/// Leaves idParentName, idParent and idManager null, so Helper receives null for each of
		/// them.
		/// </summary>
		public ArrayToDataTable(string name, Type objType) {
			this.IUpdateDataColumn = null;
			this.name = name;
			this.objType = objType;
			this.idParentName = null;
			this.idParent = null;
			this.idManager = null;
		}


		public DataTable GenerateDataTable(object obj) {
			DataTable retVal = new DataTable(name);

			Type elementType = objType.GetElementType();
			Helper.UpdateColumnsFromObject(
				idManager, idParentName,
				elementType,
				retVal,
				IUpdateDataColumn
				);

			if (obj == null) {
				return retVal;
			}

			Array array = (Array)obj;

			// For an array of arrays, the outer length is passed as a single int value instead of
			// walking the elements.
			if (elementType.IsArray) {
				int l = array.GetLength(0);

				Helper.UpdateRowsFromObject(
					idManager,
					idParent,
					typeof(int),
					l,
					retVal
					);
			} else {
				foreach (object e in array) {
					Helper.UpdateRowsFromObject(
						idManager,
						idParent,
						elementType,
						e,
						retVal
						);
				}
			}

			return retVal;
		}

		#region ICustomDataTable Members


		DataTable IObjectToDataTable.GenerateDataTable(object obj) {
			return GenerateDataTable(obj);
		}



		public IUpdateDataColumn IUpdateDataColumn {
			get;
			set;
		}

		#endregion
	}

}
