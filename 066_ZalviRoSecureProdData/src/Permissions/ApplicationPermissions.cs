/*
 * Enumerates the application-level permissions as uint values 0 to 7.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    /// <summary>
    /// Specific permissions that can be granted.
    /// </summary>
    [Guid("23797442-B313-49A9-B0A2-F977A8C3BB12")]
    [ComVisible(true)]
    public enum ApplicationPermissions : uint {

        /// <summary>
        /// A direct cast to FlatPermissions lands one step lower: 0 here becomes
        /// FlatPermissions.Zero, not FlatPermissions.ChangeUserPassword (1).
        /// </summary>
        ChangeUserPassword = 0,
        UserManage = 1,
        DashboardCreate = 2,
        PivotCreate = 3,
        FlowManage = 4,
        TaskCreate = 5,
        ScheduleCreate = 6,
        UseViewUser = 7,
    }
}
