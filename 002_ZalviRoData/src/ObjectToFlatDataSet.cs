/*
 * Turns an object of a given type into one flattened DataSet. ObjectToDataSet first produces the
 * full data set for the type, and empty tables are dropped if the RemoveEmptyDataTable flag is
 * set. DataSetFlattener then merges the result into a data set that carries the configured name.
 */
using System;
using System.Data;

namespace ZalviRo.Data
{
	public class ObjectToFlatDataSet : IObjectToDataSet
	{
		#region private datas
		private string name;

		private Type objType;

		private GenerateBehavior generateBehavior;


		/// <summary>
		/// This is a Flags enum, so options combine bitwise; Default sets no option.
		/// </summary>
		[Flags]
		public enum GenerateBehavior
		{
			Default=0,
			RemoveEmptyDataTable=1,
		}
		#endregion

		#region ctor
		public ObjectToFlatDataSet(string name, Type objType,GenerateBehavior generateBehavior)
		{
			this.name = name;
			this.objType = objType;
			this.generateBehavior = generateBehavior;
		}

		/// <summary>
		/// Without an explicit name, the type's short name becomes the name of the flattened data
		/// set.
		/// </summary>
		public ObjectToFlatDataSet(Type objType, GenerateBehavior generateBehavior)
		{
			this.name = objType.Name;
			this.objType = objType;
			this.generateBehavior = generateBehavior;
		}

		public ObjectToFlatDataSet(string name, Type objType)
		{
			this.name = name;
			this.objType = objType;
			this.generateBehavior = GenerateBehavior.Default;
		}

		public ObjectToFlatDataSet(Type objType)
		{
			this.name = objType.Name;
			this.objType = objType;
			this.generateBehavior = GenerateBehavior.Default;
		}
		#endregion

		#region IObjectToDataSet
		public DataSet GenerateDataSet(object obj)
		{
			// The configured name is not passed to ObjectToDataSet; it is applied only to the
			// flattened result.
			DataSet originalDataSet = ((IObjectToDataSet)new ObjectToDataSet(objType)).GenerateDataSet(obj);
			if ((generateBehavior & GenerateBehavior.RemoveEmptyDataTable) == GenerateBehavior.RemoveEmptyDataTable)
				Helper.RemoteEmptyDataTables(originalDataSet);
			DataSetFlattener dataSetFlattener = new DataSetFlattener();
			return dataSetFlattener.CreateAndFillFlatDataSet(originalDataSet, name);
		}
		#endregion
	}
}
