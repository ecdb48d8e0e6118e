/*
 * Builds a DataSet from an arbitrary object passed in.
 */
using System.Data;

namespace ZalviRo.Data
{
	public interface IObjectToDataSet
	{
		DataSet GenerateDataSet(object obj);
	}
}
