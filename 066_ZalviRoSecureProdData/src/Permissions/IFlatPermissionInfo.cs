using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    /// <summary>
    /// Class holding information about a flat permission. A flat permission extends a the standard permission
    /// (explained in Permissions class) composing it with a WHO clause and a degree of access (rights, can be
    /// not only a Deny or Allow but denied or allowed only for a particular resource).
    /// </summary>
    [ComVisibleAttribute(true)]
    [GuidAttribute("675EB6C1-D5E9-4581-A444-75DDAC827A13")]
    public interface IFlatPermissionInfo {
        /// <summary>
        /// Returns the type of permission.
        /// </summary>
        FlatPermissions Permission { get; }

        /// <summary>
        /// Returns the who clause the permission is applied to.
        /// </summary>
        IWhoBase Who { get; }

        /// <summary>
        /// Returns the degree of access to the permission (deny, allow, not defined).
        /// </summary>
        FlatAccess Access { get; }

        /// <summary>
        /// Returns the menu the permission is applied to.
        /// </summary>
        string Menu { get; }

        /// <summary>
        /// The rights that match with the ones specified by a combination of user-groups-menu-permission.
        /// </summary>
        /// <param name="user">The user requesting the permission.</param>
        /// <param name="groups">The groups the user belongs to.</param>
        /// <param name="menu">The application menu that holds the object to access.</param>
        /// <param name="permission">The requested permission.</param>
        FlatAccess Matches(string user, string[] groups, string menu, FlatPermissions permission);

        /// <summary>
        /// Returns a string representation of this permission in SECURITY syntax.
        /// </summary>
        /// <returns>The SECURITY string representation of this FlatPermission.</returns>
        string ToString();

        /// <summary>
        /// Returns a string representation of this permission in SECURITY syntax, optionally formatted with comments
        /// and longer lines.
        /// </summary>
        /// <param name="formatted">If <c>true</c> the string returned will be fine to be displayed, if
        /// <c>false</c> it will be precise when exported to a SECURITY file.</param>
        /// <returns>A string representation of the object in SECURITY syntax.</returns>
        string ToString(Boolean formatted);
    }

}
