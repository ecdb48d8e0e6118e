/*
 * Entry point to a project over COM. Queries gives the query items, Reports the report items, and
 * GetMetaData a metadata object. Schema uses Queries to fetch each association's source and target
 * query by name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[Guid("AA97C9F3-9F45-47F2-B449-F75DBFCD86EC"), ComImport, TypeIdentifier]
	public interface IZalviRoProject
	{
		[DispId(7)]
		ZalviRoQueryItemsXO Queries { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }

		[DispId(13)]
		ZalviRoReportItemsXO Reports { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall), DispId(13)] get; }

		[DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ZalviRoMetaDataXO GetMetaData();
	}
}
