using System;
using System.Collections.Generic;

namespace ZalviRo.Data.Catalog.Generic
{
	/// <summary>
	/// A column of a catalog table. DataType follows the mapping in the table below, where a Length
	/// of -1 selects image or unbounded nvarchar.
	/// </summary>
	public interface IOneColumnDefinition : IOneObjectDefinition
	{
		IOneTableDefinition Table { get; }
		Enum Type { get; }
//C#								System.Data.DbType			System.Data.DataSetDateTime					System.Data.SqlDbType				SqlColType
//	byte[]							Binary
//	bool							Boolean
//	bool							Boolean
//	byte							Byte						Unspecified DateTime						Image (if Length == -1) 			image
//	byte							Byte						Unspecified DateTime						TinyInt								tinyint
//	char							StringFixedLength			Unspecified DateTime						Char								char
//																DateTime									DateTime									
//	DateTime						DateTime					Unspecified									DateTime							datetime
	System.Data.SqlDbType DataType { get; }
//																Unspecified DateTime						Date								
//	decimal							Decimal						Unspecified DateTime						Decimal	 							decimal
//	double							Double						Unspecified DateTime						Float								
//	xmlTypeUndefinedInC#		Guid						Unspecified DateTime						UniqueIdentifier					
//	short							Int16						Unspecified DateTime						SmallInt							
//	int								Int32						Unspecified DateTime						Int									
//	long							Int64						Unspecified DateTime						BigInt								
//	xmlTypeUndefinedInC#		Object						Unspecified DateTime						Variant								
//																DateTime									SmallDateTime						
//										StringFixedLength			Unspecified								NChar								
//	string							String						Unspecified DateTime						NVarChar (if Length != -1)			nvarchar
//	TimeSpan						Time						Unspecified DateTime						Time								
//	DateTime						DateTimeOffset				Unspecified DateTime						DateTimeOffset							// never gets mapped
	int Len { get; }



	int Dec { get; }
	string Comment { get; }
	IDictionary<object, object> Extra { get; }
	}
}
