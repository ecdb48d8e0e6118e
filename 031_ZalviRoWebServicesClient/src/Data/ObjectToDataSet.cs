using System;

using System.Xml.Serialization;

namespace ZalviRo.Web.Services.Client.Data
{
	public class ObjectToDataSet : ZalviRo.Data.ObjectToDataSet
	{
		public ObjectToDataSet(ZalviRo.Data.DataColumnExtendedProperties.IUpdateDataColumn iUpdateDataColumn,
			string name, Type objType)
			: base(name, objType)
		{
			this.IUpdateDataColumn = iUpdateDataColumn;
		}

	}
}
