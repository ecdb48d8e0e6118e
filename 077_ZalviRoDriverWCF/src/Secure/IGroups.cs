/*
 * Declares a WCF service contract that manages a company's groups and their links to DDI paths and
 * menus. Menus can be linked by name or by ID. Groups come back in several shapes: as
 * ZalviRoGroup_wcf records, as plain name arrays, or through GetGroupsDescriptions as
 * ZalviRoGroupExt records. Each ZalviRoGroupExt carries the group's DDI paths, menus and users in
 * one reply, and any of those lists can arrive null.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    //Gestion des groupes
    
    [ServiceContract]
    public interface IGroups
    {
        [OperationContract]
        ZalviRoGroup_wcf[] GetGroups(string company);

        [OperationContract]
        string[] GetActiveGroups(string company);

        /// <summary>
        /// The reply is a struct, so an unknown group still yields a value with null strings and
        /// false flags; GroupExists is the presence check.
        /// </summary>
        [OperationContract]
        ZalviRoGroup_wcf GetGroup(string company, string groupName);

        [OperationContract]
        bool GroupExists(string company, string groupName);

        [OperationContract]
        void AddNewGroup(string company, string groupName, bool bActive, bool bAdmin, string description);

        [OperationContract]
        bool RemoveGroup(string company, string groupName);

        [OperationContract]
        void AddDDIPathToGroup(string company, string groupName, string DDIAlias, string DDIPath);

        [OperationContract]
        CnDDDIPath_wcf[] GetGroupDDIPaths(string company, string groupName);

        [OperationContract]
        CnDDDIPath_wcf[] GetAllGroupDDIPathLnks(string company, bool bIncludeInternalDDIs);

        [OperationContract]
        bool RemoveDDIPathFromGroup(string company, string groupName, string DDIAlias, string DDIPath);

        /// <summary>
        /// The array travels as a whole, and a null array and an empty one are distinct on the
        /// wire.
        /// </summary>
        [OperationContract]
        void SetGroupDDIPaths(string company, string groupName, CnDDDIPath_wcf[] ddiPaths);

        [OperationContract]
        void AddMenuToGroup(string company, string groupName, string menuName);

        [OperationContract]
        void AddMenuByIDToGroup(string company, string groupName, int menuID);

        [OperationContract]
        bool RemoveMenuFromGroup(string company, string groupName, string menuName);

        [OperationContract]
        bool RemoveMenuByIDFromGroup(string company, string groupName, int menuID);

        [OperationContract]
        string[] GetGroupMenus(string company, string groupName);

        [OperationContract]
        string[] GetMenuGroups(string company, int menuID);

        [OperationContract]
        ZalviRoGroupMenuLnk_wcf[] GetAllGroupMenuLnks(string company);

        [OperationContract]
        void SetGroupMenus(string company, string groupName, string[] menus);

        /// <summary>
        /// zalviroGroup also carries GroupCompany and GroupName, so the group is named twice in one
        /// call, and nothing in the contract keeps company and groupname equal to those members.
        /// </summary>
        [OperationContract]
        void UpdateGroup(string company, string groupname, ZalviRoGroup_wcf zalviroGroup);

        /// <summary>
        /// Takes groupID where its siblings take groupName; parameter names are the element names
        /// of the request message, so renaming one changes the contract.
        /// </summary>
        [OperationContract]
        void RestoreMenuLink(string company, string groupID, int menuID);

        [OperationContract]
        string[] GetGroupsWithNoDataAccess(string company);

        [OperationContract] 
        string[] GetGroupsWithNoUser(string company);

        //general informations

        [OperationContract]
        List<ZalviRoGroupExt> GetGroupsDescriptions(string company);

        [OperationContract]
        string[] GetGroupsAliases(string company, string[] groups);
    }
}
