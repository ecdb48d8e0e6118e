/*
 * Enumerates the flat permissions as uint codes grouped by range: 1 to 8 for application
 * functions, the 1000s for folder write and delete, the 2000s for task and schedule management,
 * the 3000s for folder reads and 4000 for menu reads.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    /// <summary>
    /// Specific permissions that can be granted.
    /// </summary>
    [ComVisible(true)]
    [Guid("670F6AFD-C5C8-4D87-8E10-C084F6EF9590")]
    public enum FlatPermissions : uint {

        Zero = 0,

        /// <summary>
        /// Values 1 to 8 follow ApplicationPermissions in the same order, each one higher than its
        /// counterpart there.
        /// </summary>
        ChangeUserPassword = 1,

        UserManage = 2,

        DashboardCreate = 3,

        PivotCreate = 4,

        FlowManage = 5,

        CreateTask = 6,

        CreateSchedule = 7,

        UseViewUser = 8,

        FolderWrite = 1000,

        FolderDelete = 1001,

        GroupFolderWrite = 1002,

        GroupFolderDelete = 1003,

        UserFolderWrite = 1004,

        UserFolderDelete = 1005,

        TaskManage = 2000,

        ScheduleManage = 2001,

        ScheduleExecute = 2002,

        ManageSQLTasks = 2003,

        ManageGenericTasks = 2004,

        FolderRead = 3000,

        GroupFolderRead = 3001,

        UserFolderRead = 3002,

        MenuRead = 4000,
    }

}
