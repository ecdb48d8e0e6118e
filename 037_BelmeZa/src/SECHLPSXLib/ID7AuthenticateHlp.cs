/*
 * Embedded COM interop interface for an authentication helper. Authenticate checks a raw
 * authorization header against context properties, and the helper then exposes the resolved user
 * name and password. A settable flag holds the digest qop requirement.
 */
using System;
using System.Runtime.InteropServices;
namespace SECHLPSXLib
{
#pragma warning disable 1591

	[ComImport, Guid("BFDD495D-895F-4657-A301-FF78D20ECF21"), TypeIdentifier]
	public interface ID7AuthenticateHlp
	{
	    [DispId(1)]
	    bool Authenticate([In, MarshalAs(UnmanagedType.IUnknown)] object iContextProps, [In, MarshalAs(UnmanagedType.BStr)] string authHeader);
	    [DispId(2)]
	    string UserName
	    {
	        [return: MarshalAs(UnmanagedType.BStr)]
	        [DispId(2)]
	        get;
	    }

	    [DispId(3)]
	    string Password
	    {
	        [return: MarshalAs(UnmanagedType.BStr)]
	        [DispId(3)]
	        get;
	    }

	    [DispId(4)]
	    bool DigestQopAuthRequired
	    {
	        [DispId(4)]
	        get;
	        [DispId(4)]
	        [param: In]
	        set;
	    }
	}
#pragma warning restore 1591
}
