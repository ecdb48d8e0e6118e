/*
 * Declares a COM-visible contract for groups within a company. Groups are addressed by a company
 * string plus a group name, carry active and admin flags and a description, and are linked to DDI
 * paths and to menus. Menus are referenced by name or by integer ID. Every member uses strings,
 * ints, bools or arrays of interfaces from ZalviRo.Driver.WCF.Secure, so COM clients see BSTR,
 * VARIANT_BOOL and SAFEARRAY values.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// With no InterfaceType attribute the interface is exported as dual. Its methods fill vtable
    /// slots in declaration order after the seven IUnknown and IDispatch slots: CheckConnection is
    /// slot 7, InitConnection 8 and GetGroups 9. Inserting or reordering members shifts every later
    /// slot for early-bound clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("D52DE11F-C30A-49BE-919E-1908D6EC4BCC")]
    public interface IGroupsManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);

        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        [ComVisible(true)]
        IZalviRoGroup[] GetGroups(string company);

        [ComVisible(true)]
        string[] GetActiveGroups(string company);

        [ComVisible(true)]
        IZalviRoGroup GetGroup(string company, string groupName);

        [ComVisible(true)]
        bool GroupExists(string company, string groupName);

        [ComVisible(true)]
        void AddNewGroup(string company, string groupName, bool bActive, bool bAdmin, string description);

        [ComVisible(true)]
        void UpdateGroup(string company, string groupname, string newGroupname, string description, bool IsActive, bool IsAdmin);

        [ComVisible(true)]
        bool RemoveGroup(string company, string groupName);

        [ComVisible(true)]
        ICnDDDIPath[] GetGroupDDIPaths(string company, string groupName);

        [ComVisible(true)]
        IZalviRoGroupDDIPathLnk[] GetAllGroupDDIPathLinks(string company, bool bIncludeInternalDDIs);

        [ComVisible(true)]
        void AddDDIPathToGroup(string company, string groupName, string DDIAlias, string DDIPath);

        [ComVisible(true)]
        bool RemoveDDIPathFromGroup(string company, string groupName, string DDIAlias, string DDIPath);
        
        [ComVisible(true)]
        void SetGroupDDIPaths(string company, string groupName, ICnDDDIPath[] ddiPaths);

        [ComVisible(true)]
        string[] GetGroupMenus(string company, string groupName);

        [ComVisible(true)]
        string[] GetMenuGroups(string company, int menuID);

        [ComVisible(true)]
        IZalviRoGroupMenuLnk[] GetAllGroupMenuLinks(string company);

        [ComVisible(true)]
        void SetGroupMenus(string company, string groupName, string[] menus);

        [ComVisible(true)]
        void AddMenuToGroup(string company, string groupName, string menuName);

        /// <summary>
        /// COM has no overloading, so the integer form of AddMenuToGroup needs its own name. A
        /// same-named overload would be exported under a decorated name such as AddMenuToGroup_2.
        /// </summary>
        [ComVisible(true)]
        void AddMenuByIDToGroup(string company, string groupName, int menuID);

        [ComVisible(true)]
        void RestoreMenuLink(string company, string groupID, int menuID);

        [ComVisible(true)]
        bool RemoveMenuFromGroup(string company, string groupName, string menuName);

        [ComVisible(true)]
        bool RemoveMenuByIDFromGroup(string company, string groupName, int menuID);

        [ComVisible(true)]
        string[] GetGroupsWithNoDataAccess(string company);

        [ComVisible(true)]
        string[] GetGroupsWithNoUser(string company);
    }
}
