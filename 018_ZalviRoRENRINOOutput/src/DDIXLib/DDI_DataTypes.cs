using System.Runtime.InteropServices;
using System;

namespace DDIXLib
{
	#region Enumerations

	/// <summary>
	/// DDI_DataTypes is an enumerated value to specify the inherent data
	/// type of a data item.
	/// </summary>
	[ComVisible(true), System.Runtime.InteropServices.Guid("FA287801-569F-11D1-A9A8-10005A66EF5A")]
	public enum DDI_DataTypes
	{
		/// <summary>
		/// The writers map only the numeric, date, time and timestamp members; every other member,
		/// including TYP_LONG and TYP_BLOB, is written as a string.
		/// </summary>
		TYP_UNKNOWN,
		TYP_CHAR,  
		TYP_VARCHAR, 
		TYP_SMALLINT,
		TYP_INTEGER,
		TYP_FLOAT,
		TYP_PACK,
		TYP_DATE,     
		TYP_TIME,
		TYP_TIMESTAMP,
		TYP_LONG,
		TYP_NUMERIC,
		TYP_BLOB
	}

	#endregion

}
