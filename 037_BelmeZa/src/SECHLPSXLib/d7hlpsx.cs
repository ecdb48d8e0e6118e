/*
 * Declares three COM interfaces imported by GUID. One exposes a shared folder item's physical
 * path. One checks an authorization header against a context object and then exposes the user
 * name, the password and a Digest qop flag. One exposes an HA1 value. DispId fixes each member's
 * dispatch id, and strings are marshalled as BSTR.
 */
namespace SECHLPSXLib
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Runtime.InteropServices.CustomMarshalers;

  [ComImport, Guid("77CB3CAB-2F30-41DD-9B08-4D37D20A3A6A")]
  public interface ID7MenuSharedFolderItemData
  {
    string PhysicalPath { [DispId(6)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(6)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
  }

  [ComImport, Guid("BFDD495D-895F-4657-A301-FF78D20ECF21")]
  public interface ID7AuthenticateHlp
  {
    [DispId(1)]
    bool Authenticate([In, MarshalAs(UnmanagedType.IUnknown)] object iContextProps, [In, MarshalAs(UnmanagedType.BStr)] string authHeader);

    string UserName { [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }

    string Password { [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }

    bool DigestQopAuthRequired { [DispId(4)] [param: In] set; [DispId(4)] get; }
  }

  [ComImport, Guid("3C4AD8A2-3512-4B94-9ADD-D35616732589")]
  public interface ID7DigestAuthenticate
  {
    string HA1 { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
  }
}
