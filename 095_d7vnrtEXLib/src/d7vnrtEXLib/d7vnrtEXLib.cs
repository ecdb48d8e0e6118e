/*
 * Declares .NET views of COM interfaces and enums so managed code can call a COM library. Each
 * interface is matched to its COM counterpart by its Guid, and each member by its DispId.
 * TypeIdentifier marks them as embeddable equivalent types, matched across assemblies by GUID and
 * name. From a project, code reaches queries, reports and metadata. A query's GetData2 returns an
 * IZalviRoSqlBase, whose Data property yields IZalviRoData.
 */
namespace d7vnrtEXLib
{
	using System.Runtime.InteropServices;
	using System;
	using System.Collections;
	using System.Reflection;
	
	
	[Guid("460E2405-0F23-4C26-89D1-39B336596D4B")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IZalviRoParameter
	{
		
		string Name
		{
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
		
		object Value
		{
			// The getter and setter share DispId 3, and UnmanagedType.Struct marshals the object
			// as a COM VARIANT in both directions.
			[DispId(3)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(3)]
			[param: In()]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
	}
	
	[Guid("B047BE3C-F30A-49CA-89A1-C9F8E6DBB5CF")]
	[TypeIdentifier()]
	[DefaultMember("Item")]
	[ComImport()]
	public interface IZalviRoParameters : System.Collections.IEnumerable
	{
		
		/// <summary>
		/// DispId -4 is the standard COM new-enum id; the custom marshaler wraps the returned
		/// IEnumVARIANT as an IEnumerator so foreach works on the collection.
		/// </summary>
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, Cust" +
			"omMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new System.Collections.IEnumerator GetEnumerator();
	}
	
	[Guid("BF47F811-B245-4DFD-B907-EF157187D695")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IZalviRoPrjItemQueryBase
	{
		
		string Name
		{
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
		
		/// <summary>
		/// IndexerName exposes this indexer to COM and other languages as Parameters, taking an int
		/// argument, while C# still uses this[...] syntax.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Parameters")]
		ZalviRoParametersXO this[[In()]
		int WndParent]
		{
			[DispId(8)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(11)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IZalviRoSqlBase GetData2([In()]
		bool ensureQuietMode);

		int ODataCacheMode
		{
			[DispId(14)]
			get;
		}

		int ODataCacheDelay
		{
			[DispId(15)]
			get;
		}

		int ODataCacheDelayUnit
		{
			[DispId(16)]
			get;
		}
	}
	
	[Guid("D385434C-3277-4860-B727-3E8C799778DE")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IZalviRoPrjItemReport
	{
		
		string Name
		{
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
	
	[Guid("AA97C9F3-9F45-47F2-B449-F75DBFCD86EC")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IZalviRoProject
	{
		
		ZalviRoQueryItemsXO Queries
		{
			[DispId(7)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		
		ZalviRoReportItemsXO Reports
		{
			[DispId(13)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(20)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ZalviRoMetaDataXO GetMetaData();
	}
	
	[Guid("7FD1C702-01DC-4609-8C73-72CAB89153E1")]
	[TypeIdentifier()]
	[ComImport()]
	public interface IZalviRoSqlBase
	{
		
		IZalviRoData Data
		{
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
	
	/// <summary>
	/// The values have gaps and cross to COM as plain integers, so they must not be renumbered.
	/// </summary>
	[TypeIdentifier("87CB882D-792A-44F4-B9A2-56B5418670E1", "d7vnrtEXLib.tagZalviRoDataType")]
	public enum tagZalviRoDataType
	{

		d7tUnknown = 0,

		d7tString = 2,

		d7tLong = 4,

		d7tDouble = 5,

		d7tDate = 7,

		d7tTime = 8,

		d7tTimeStamp = 9
	}

	/// <summary>
	/// Members are listed out of numeric order, so the explicit values, not their position, define
	/// each one.
	/// </summary>
	[TypeIdentifier("87CB882D-792A-44F4-B9A2-56B5418670E1", "d7vnrtEXLib.tagZalviRoProjectItemType")]
	public enum tagZalviRoProjectItemType
	{

		ZalviRoPrjItemUnknown = 0,

		ZalviRoPrjItemQuery = 1,

		ZalviRoPrjItemDDISql = 5,

		ZalviRoPrjItemReport = 2,

		ZalviRoPrjItemReportbook = 6,

		ZalviRoPrjItemPivot = 3,

		ZalviRoPrjItemCube = 4,

		ZalviRoPrjItemCubeConnect = 7
	}
}
