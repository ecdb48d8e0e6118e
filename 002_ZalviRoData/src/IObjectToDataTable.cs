/*
 * Builds a DataTable from an arbitrary object passed in.
 */
using System.Data;

namespace ZalviRo.Data
{
	public interface IObjectToDataTable
	{
		DataTable GenerateDataTable(object obj);
	}
}
