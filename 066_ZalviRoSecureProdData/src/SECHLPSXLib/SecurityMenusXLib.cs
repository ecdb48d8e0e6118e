/*
 * Declares COM interfaces of the security helper library for reading user groups, secure menus and
 * menu item data; sechlpSXHelpers calls the group and menu lookups. Each interface is ComImport
 * with TypeIdentifier, so the runtime treats it as equivalent to the interface with the same GUID
 * in other assemblies, and each member is reached through its DispId, which must stay equal to the
 * server's. Strings cross as BSTR and object values as VARIANT.
 */
using System;
using System.Runtime.InteropServices;
namespace SECHLPSXLib {

    [ComImport]
    [TypeIdentifier]
    [GuidAttribute("2923B073-04EF-11D2-BFDE-400000000113")]
    public interface ID7GetSecureUserMenus {
        /// <summary>
        /// UID is sent as a BSTR and the result comes back as a VARIANT unwrapped into an object
        /// whose shape the caller must know.
        /// </summary>
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetSecureUserMenusEx([In, MarshalAs(UnmanagedType.BStr)] string UID, [In] int Type, [In] bool bManagePermissions);
    }

    [ComImport]
    [TypeIdentifier]
    [GuidAttribute("98496011-2A34-11D3-8794-0000B45E9E36")]
    public interface ID7GetUserGroups {
        /// <summary>
        /// UserAndGroups casts this result to String[] with as, so any VARIANT that does not unwrap
        /// to a string array reaches it as null.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetUserGroups([In, MarshalAs(UnmanagedType.BStr)] string User);
    }

    [ComImport]
    [GuidAttribute("37AB65B1-60FB-480B-B54D-81265D0EF26C")]
    [TypeIdentifier]
    public interface ID7MenuFolderItemData {
        /// <summary>
        /// Getter and setter share DispId 1, so both address the same property on the COM object.
        /// </summary>
        string Text {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        int Id {
            [DispId(3)]
            get;
            [DispId(3)]
            [param: In]
            set;
        }

        int PreferredId {
            [DispId(4)]
            get;
            [DispId(4)]
            [param: In]
            set;
        }
    }

    [ComImport]
    [TypeIdentifier]
    [GuidAttribute("DDC2AB41-99FE-4BE3-8C18-8C9C422A9982")]
    public interface ID7SecureUserMenuItemsDatas {
        int Type {
            [DispId(1)]
            get;
            [DispId(1)]
            [param: In]
            set;
        }

        /// <summary>
        /// Item and Right are VARIANT-typed, so any value assigned must be one the interop
        /// marshaler can convert to a VARIANT.
        /// </summary>
        object Item {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(2)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        object Right {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(3)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }

    /// <summary>
    /// Describes one menu entry by description, path and alias on DispIds 1 to 3; the order of
    /// attributes on the setters does not affect binding.
    /// </summary>
    [ComImport]
    [GuidAttribute("16C86971-0526-11D2-BFDE-400000000113")]
    [TypeIdentifier]
    public interface ID7SecureUserMenusDatas {
        string MenuDescription {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            set;
        }

        string MenuPath {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            [DispId(2)]
            set;
        }

        string MenuAlias {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            [DispId(3)]
            set;
        }
    }
}
