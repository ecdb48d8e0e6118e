/*
 * Declares COM interop types for reading a user's properties: GetUserProperties returns a store
 * for a user name, whose GetAt returns a value for a property name and flags.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace SECHLPSXLib
{
    [ComImport]
    [Guid("DDD23769-2B32-4BE1-A1A2-9C8545B8FF3C")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface IGenericPropertiesStore
    {
        /// <summary>
        /// Marshaled as a VARIANT, so callers get a boxed object to cast.
        /// </summary>
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetAt([MarshalAs(UnmanagedType.BStr), In] string name, [In] int flags);
    }

    [ComImport]
    [Guid("DC1C21C5-CE41-413A-8D12-5F5C9900FDB1")]
    [TypeIdentifier]
    public interface IGetUserProperties
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IGenericPropertiesStore GetUserProperties([MarshalAs(UnmanagedType.BStr), In] string User);
    }

    [TypeIdentifier("1DC9D0F1-E4E4-11D1-BF9C-400000000113", "SECHLPSXLib.UserPropertiesEnum")]
    public enum UserPropertiesEnum
    {
        UserProp_IsAdministrator = 1,
        /// <summary>
        /// Implicitly 2, following the explicit 1.
        /// </summary>
        UserProp_ApplicationPermissions,
    }
}
