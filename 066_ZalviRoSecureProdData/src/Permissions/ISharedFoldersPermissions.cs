/*
 * Resolves the Rights a user holds on shared folders in three scopes: a menu's shared folders, a
 * group's shared folders and the user's own folders, each with desired and default access
 * defaulting to Rights.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    [GuidAttribute("DFF6996C-576C-481D-B9B7-CBE69C737D6E")]
    [ComVisible(true)]
    public interface ISharedFoldersPermissions {

        Rights GetSharedFolderPermissions(String involvedUser, String involvedMenu, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);

        Rights GetGroupSharedFolderPermissions(String involvedUser, String involvedGroup, String involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);

        Rights GetUserSharedFolderPermissions(String involvedUser, String involvedMenu= null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
    }

}
