/*
 * Wraps the ToString() text of any object in a DataSet holding one table with a single string
 * column "Result" and exactly one row; obj must not be null.
 */
using System.Data;

using ZalviRo.Data;


namespace ZalviRo.Data
{
	public class SimpleStringToDataSet : IObjectToDataSet
	{
		#region IObjectToDataSet Members

		public DataSet GenerateDataSet(object obj)
		{
			string text = obj.ToString();

			DataSet dataSet = new DataSet();
			DataTable dataTable = dataSet.Tables.Add("table");

			dataTable.Columns.Add("Result", typeof(string)).MaxLength = -1;

			DataRow row = dataTable.NewRow();
			row[0] =Helper.DBNullIfNull(text, false);
			dataTable.Rows.Add(row);

			return dataSet;
		}

		DataSet IObjectToDataSet.GenerateDataSet(object obj)
		{
			return GenerateDataSet(obj);
		}
		#endregion
	}
}
