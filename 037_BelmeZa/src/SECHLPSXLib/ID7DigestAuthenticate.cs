/*
 * Embedded COM interop interface exposing the HA1 hash computed by a digest authentication helper,
 * returned as a BSTR.
 */
using System;
using System.Runtime.InteropServices;
namespace SECHLPSXLib
{
#pragma warning disable 1591

	[ComImport, Guid("3C4AD8A2-3512-4B94-9ADD-D35616732589"), TypeIdentifier]
	public interface ID7DigestAuthenticate
	{
	    [DispId(1)]
	    string HA1
	    {
	        [return: MarshalAs(UnmanagedType.BStr)]
	        [DispId(1)]
	        get;
	    }
	}
#pragma warning restore 1591
}
