/*
 * Defines the literal name of each flat permission as a fixed prefix followed by a name, and two
 * lookup tables between FlatPermissions values and those literals. The forward table is written
 * out by hand. The static constructor fills the reverse table from it, so a permission added to
 * the forward table can be looked up in both directions. The reverse table compares literals
 * case-insensitively, so a literal is found whatever its casing.
 */
using System.Collections.Generic;
using System;

namespace ZalviRo.Secure.ProdData.Permissions
{
    public static class FlatPermissionNames
    {
        /// <summary>
        /// Every literal starts with this prefix. The filters in GetPermissionsFilter use it to
        /// tell permission entries apart from other parameters.
        /// </summary>
        public static readonly string PermissionStartString = "_P ";
        public static readonly string ChangeUserPassword = PermissionStartString + "Change_Password";
        public static readonly string DashboardCreate = PermissionStartString + "Dashboard_Create";
        public static readonly string UserManage = PermissionStartString + "User_Manage";
        public static readonly string PivotCreate = PermissionStartString + "Pivot_Create";
        public static readonly string FlowManage = PermissionStartString + "Flow_Manage";
        public static readonly string CreateTask = PermissionStartString + "Create_Task";
        public static readonly string CreateSchedule = PermissionStartString + "Create_Schedule";
        public static readonly string UseViewUser = PermissionStartString + "UseViewUser";
        
        //Management of Shared Folders
        public static readonly string FolderWrite = PermissionStartString + "Folder_Write";
        public static readonly string FolderDelete = PermissionStartString + "Folder_Delete";
        public static readonly string GroupFolderWrite = PermissionStartString + "Group_Folder_Write";
        public static readonly string GroupFolderDelete = PermissionStartString + "Group_Folder_Delete";
        public static readonly string UserFolderWrite = PermissionStartString + "User_Folder_Write";
        public static readonly string UserFolderDelete = PermissionStartString + "User_Folder_Delete";

        //Tasks Management Permissions        
        public static readonly string TaskManage = PermissionStartString + "Task_Manage";
        
        //Scheduling              
        public static readonly string ScheduleManage = PermissionStartString + "Schedule_Manage";
        public static readonly string ScheduleExecute = PermissionStartString + "Schedule_Execute";

        #region MapPermissionsToLiteral

        /// <summary>
        /// Runs after all static field initializers, so _mapPermissionsToLiteral is already filled
        /// even though it is declared below. If two permissions shared a literal, the one
        /// enumerated last would win.
        /// </summary>
        static FlatPermissionNames()
        {
            foreach (KeyValuePair<FlatPermissions, string> entry in _mapPermissionsToLiteral)
            {
                _mapLiteralToPermissions[entry.Value] = entry.Key;
            }
        }

        /// <summary>
        /// The initializer reads the string fields above. This works because static field
        /// initializers run in textual order, so those fields are already set when the dictionary
        /// is built.
        /// </summary>
        private static Dictionary<FlatPermissions, string> _mapPermissionsToLiteral = new Dictionary<FlatPermissions, string>()
        {
            {FlatPermissions.ChangeUserPassword, ChangeUserPassword},
            {FlatPermissions.UserManage, UserManage},
            {FlatPermissions.DashboardCreate, DashboardCreate},
            {FlatPermissions.PivotCreate, PivotCreate},
            {FlatPermissions.FlowManage, FlowManage},
            {FlatPermissions.CreateTask, CreateTask},
            {FlatPermissions.CreateSchedule, CreateSchedule},
            {FlatPermissions.UseViewUser, UseViewUser},
            
            {FlatPermissions.FolderWrite, FolderWrite},
            {FlatPermissions.FolderDelete, FolderDelete},
            {FlatPermissions.GroupFolderWrite, GroupFolderWrite},
            {FlatPermissions.GroupFolderDelete, GroupFolderDelete},
            {FlatPermissions.UserFolderWrite, UserFolderWrite},
            {FlatPermissions.UserFolderDelete, UserFolderDelete},
            
            {FlatPermissions.TaskManage, TaskManage},
            {FlatPermissions.ScheduleManage, ScheduleManage},
            {FlatPermissions.ScheduleExecute, ScheduleExecute},
        };

        /// <summary>
        /// Exposed through a read-only interface over the same dictionary instance.
        /// </summary>
        internal static IReadOnlyDictionary<FlatPermissions, string> MapPermissionsToLiteral
        {
            get
            {
                return _mapPermissionsToLiteral;
            }
        }
        #endregion

        #region MapLiteralToPermissions
        /// <summary>
        /// Stays empty until the static constructor fills it. Its invariant-culture,
        /// case-insensitive comparer makes "_p change_password" find the same entry as the declared
        /// literal.
        /// </summary>
        private static Dictionary<string, FlatPermissions> _mapLiteralToPermissions = new Dictionary<string, FlatPermissions>(StringComparer.InvariantCultureIgnoreCase);

        internal static IReadOnlyDictionary<string, FlatPermissions> MapLiteralToPermissions
        {
            get
            {
                return _mapLiteralToPermissions;
            }
        }
        #endregion
    }
}
