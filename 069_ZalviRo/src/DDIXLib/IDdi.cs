/*
 * Declares the COM dispatch interface that DdiX in Config.cs implements as its default interface.
 * Each member has a fixed DispId, and strings cross the boundary as BSTRs. FirstData takes a
 * SELECT statement, GetData reads a field by index and NextData advances.
 */
using System;
using System.Runtime.InteropServices;

namespace DDIXLib
{
	/// <summary>
	/// ComImport binds this interface to the IID in the Guid, so changing the GUID or any DispId
	/// breaks existing COM clients.
	/// </summary>
	[
	ComImport,
	Guid("35568bc1-56C7-11D1-A9A8-10005A66EF5A")
	]
	public interface IDdi
	{
		[DispId(1)]
		void Connect([In,MarshalAs(UnmanagedType.BStr)] string ConfigurationName,
			[In,MarshalAs(UnmanagedType.BStr)] string User,
			[In,MarshalAs(UnmanagedType.BStr)] string Password);

		/// <summary>
		/// A SELECT statement. 
		/// </summary>
		[DispId(2)]
		bool FirstData([In,MarshalAs(UnmanagedType.BStr)] string SQL);

		[DispId(3)]
		[return:MarshalAs(UnmanagedType.BStr)]
		string GetData([In] Int16 Index);

		[DispId(4)]
		bool NextData();

		[DispId(5)]
		Int16 GetFieldCount();

		[DispId(6)]
		void SetQuietMode([In] bool bQuietMode);

		[DispId(7)]
		int FirstTable([In,MarshalAs(UnmanagedType.BStr)] string Mask);

		[DispId(8)]
		void AbortIntegration();

		[DispId(9)]
		int FirstColumn([In,MarshalAs(UnmanagedType.BStr)] string Name);

		[DispId(10)]
		int ExecDirect([In,MarshalAs(UnmanagedType.BStr)] string SQL);

		[DispId(11)]
		[return:MarshalAs(UnmanagedType.BStr)]
		string Describe([In] Int16 nField,out int Type,out int Len, out Int16 Dec, out int Null);

		/// <summary>
		/// Marshalling object as Struct passes the value as a VARIANT.
		/// </summary>
		[DispId(12)]
		[return:MarshalAs(UnmanagedType.Struct)]
		object GetInfo([In] Int16 Info, [In] UInt32 dwReserved);

		[DispId(13)]
		void SetInfo([In] Int16 Info, [In,MarshalAs(UnmanagedType.Struct)] object data);

		[DispId(14)]
		void Disconnect();
	}
}
