/*
 * Builds one DataTable, named by the given name, for a given object type. Columns come from the
 * type through Helper and the optional IUpdateDataColumn hook. Rows come from an object instance,
 * with the IdManager and parent id passed along to the row builder.
 */
using System;
using System.Data;
using ZalviRo.Data.DataColumnExtendedProperties;

namespace ZalviRo.Data
{
	public class ObjectToDataTable : IObjectToDataTable
	{
		#region data
		private string name;

		private Type objType;

		private string idParentName;

		private int? idParent;

		private IdManager idManager;
		#endregion

		#region ctor
		public ObjectToDataTable(string name, Type objType, string idParentName, int? idParent, IdManager idManager)
		{
			this.name = name;
			this.objType = objType;
			if (idParentName != null)
				this.idParentName = idParentName;
			if (idParent != null)
				this.idParent = idParent;
			if (idManager != null)
				this.idManager = idManager;

			TEST();
		}

		public ObjectToDataTable(string name, Type objType)
		{
			this.name = name;
			this.objType = objType;

			TEST();
		}


		void TEST()
        {
		}
		#endregion

		#region IObjectToDataTable
		/// <summary>
		/// Columns are created before rows so the rows have a schema to fill. A null obj gives a
		/// table with columns but no rows.
		/// </summary>
		public DataTable GenerateDataTable(object obj)
		{
			DataTable dataTable = new DataTable(name);
			Helper.UpdateColumnsFromObject(this.idManager, this.idParentName, this.objType, dataTable, IUpdateDataColumn);
			if (obj != null)
			{
				Helper.UpdateRowsFromObject(this.idManager, this.idParent, this.objType, obj, dataTable);
			}

			return dataTable;
		}

		DataTable IObjectToDataTable.GenerateDataTable(object obj)
		{
			return GenerateDataTable(obj);
		}

		public IUpdateDataColumn IUpdateDataColumn { get; set; }
		#endregion
	}
}
