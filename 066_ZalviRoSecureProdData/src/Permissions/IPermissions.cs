/*
 * Defines the COM-visible permission model, in which a provider builds an IPermissions for one
 * user that answers application, object and flat permission checks. Object and application checks
 * work with Rights bit flags, while flat checks use FlatPermissions codes and a three-state
 * FlatAccess result. Get methods return the access found, given a default access and in most cases
 * a desired one. Each Request method takes similar arguments but returns nothing. Flat permission
 * rules can be inspected through IFlatPermissionInfo, which pairs a permission with a who, an
 * access and a menu.
 */
using ZalviRo.Secure.ProdData.Properties;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Text;
using ZalviRo.Secure.ProdData.Permissions.Exceptions;
using ZalviRo.Secure.UserManagement;

namespace ZalviRo.Secure.ProdData.Permissions
{
    [ComVisible(true)]
    [Guid("675EB6C1-D5E9-4581-A444-75DDAC827A13")]
    public interface IFlatPermissionInfo
    {
        FlatPermissions Permission { get; }
        IWhoBase Who { get; }
        FlatAccess Access { get; }
        string Menu { get; }

        /// <summary>
        /// Returns FlatAccess rather than bool, so the answer can be Zero as well as Allowed or
        /// Denied.
        /// </summary>
        FlatAccess Matches(string user, string[] groups, string menu, FlatPermissions permission);

        string ToString();
        string ToString(bool formatted);
    }

    [ComVisible(true)]
    [Guid("4397AA42-7ADB-42A4-91FA-BDB357037964")]
    public interface IGetFlatPermissionsFilter
    {
        bool IncludeThisPermission(string name);
    }

    [ComVisible(true)]
    [Guid("78A62F89-8288-4AEE-BBDF-569887FF507B")]
    public interface IPermissions : ZalviRo.Secure.ProdData.Properties.IProperties
    {
        string[] Groups { get; }
        string[] MenuAliases { get; }
        bool IsAdmin { get; }

        /// <summary>
        /// Application and object checks default to Rights.Zero when no defaultAccess is given,
        /// whereas the flat methods default to FlatAccess.Denied.
        /// </summary>
        void RequestApplicationPermissionAccess(ApplicationPermissions requestedPermission, string involvedUser, string[] involvedGroups, Rights defaultAccess = Rights.Zero);

        /// <summary>
        /// The two overloads select the object either by ObjectType alone or by an ISecuredObject
        /// instance, and involvedMenu is optional and defaults to null.
        /// </summary>
        void RequestObjectPermissionAccess(ObjectType objectType, Rights desiredAccess, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights defaultAccess = Rights.Zero);

        void RequestObjectPermissionAccess(ISecuredObject obj, Rights desiredAccess, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights defaultAccess = Rights.Zero);

        Rights GetApplicationPermissionAccess(ApplicationPermissions requestedPermission, string involvedUser, string[] involvedGroups, Rights defaultAccess = Rights.Zero);
        Rights GetObjectPermissionAccess(ObjectType objectType, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
        Rights GetObjectPermissionAccess(ISecuredObject obj, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);

        void RequestFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser, string[] involvedGroups, FlatAccess defaultAccess = FlatAccess.Denied);

        FlatAccess GetFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser, string[] involvedGroups, FlatAccess desiredAccess = FlatAccess.Zero, FlatAccess defaultAccess = FlatAccess.Denied);

        FlatPermissions[] GetDefinedFlatPermissions();

        IFlatPermissionInfo[] GetFlatPermissionsInfo(FlatPermissions permission);

        ApplicationPermissions[] GetApplicationPermissions();
    }

    [ComVisible(true)]
    [Guid("7BCF04CF-CD78-41EB-903D-749BDDC00A7B")]
    public interface IPermissionsProvider
    {
        /// <summary>
        /// InternalGetPermissions takes the admin flag from the caller, while GetPermissions has no
        /// such argument; both accept an optional flat-permission name filter.
        /// </summary>
        IPermissions GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null);

        IPermissions InternalGetPermissions(string userOrExternallyAuthenticatedString, bool bUserIsAdmin, IGetFlatPermissionsFilter filter = null);
    }

    /// <summary>
    /// Rights is a Flags bit set, so grants combine with bitwise OR: Read | Write is 4 + 2 = 6, and
    /// a check for Write tests bit 0x2. All sets all 32 bits, including LastPossible, the top bit
    /// 0x80000000.
    /// </summary>
    [ComVisible(true)]
    [Guid("EC317CA3-19B7-44D1-886C-D9B791F78B8F")]
    [Flags]
    public enum Rights : uint
    {
        Zero = 0,
        Execute = 0x00000001,          // To launch/run
        Write = 0x00000002,            // To change/modify/edit/update/insert/paste
        Read = 0x00000004,             // Can see
        Delete = 0x00000008,           // To delete/remove
        LastPossible = 0x80000000,

        All = 0xFFFFFFFF,
    }

    [ComVisible(true)]
    [Guid("C1A2FF37-2333-4E44-A690-E225C0DEF779")]
    public interface ISecuredObject : IInternalSecuredObject
    {
        ObjectType ObjectType { get; }

        bool HasLegacyAccess(IPermissions permissions);
    }

    /// <summary>
    /// Zero is the default for an unset object type, and the remaining members name the object
    /// kinds taken by the ObjectType-based permission overloads.
    /// </summary>
    [ComVisible(true)]
    [Guid("AA6EE5DD-34EB-4F72-B8DC-7588C6D6458A")]
    public enum ObjectType
    {
        Zero,
        SharedFolder,
        GroupSharedFolder,
        UserSharedFolder,
        Task,
        ScheduledJob,
        SQLTask,
        GenericTask,
        MenuAlias,
    }

    [ComVisible(true)]
    [Guid("1640D6B1-2B6E-41D9-A707-A65E5176A3CA")]
    public interface IRights
    {
        Rights Rights { get; set; }
    }

    [ComVisible(true)]
    [Guid("DFF6996C-576C-481D-B9B7-CBE69C737D6E")]
    public interface ISharedFoldersPermissions
    {
        Rights GetSharedFolderPermissions(string involvedUser, string involvedMenu, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
        Rights GetGroupSharedFolderPermissions(string involvedUser, string involvedGroup, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
        Rights GetUserSharedFolderPermissions(string involvedUser, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
    }

    [ComVisible(true)]
    [Guid("4119C778-8ADC-4AE2-8C0B-E2DA39BF17D9")]
    public interface ITasksPermissions
    {
        Rights GetExportTaskPermissions(string taskOwner, string menuAlias, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
        Rights GetSQLTaskPermissions(string taskOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
        Rights GetGenericTaskPermissions(string taskOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);

        Rights GetScheduledJobPermissions(string scheduledJobOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
    }

    /// <summary>
    /// Unlike most types in this file, this interface and IInternalSecuredObject, IWho, IWhoBase
    /// and PermissionsWho carry no ComVisible or Guid attribute.
    /// </summary>
    public interface IMenuAliasObject : ISecuredObject, IInternalSecuredObject
    {
        string MenuAlias { get; set; }
    }

    /// <summary>
    /// Has three states; Zero is the enum's default and stays separate from an explicit Allowed or
    /// Denied.
    /// </summary>
    [ComVisible(true)]
    [Guid("E9127E1D-45DB-407E-8AE9-7A5EE23F4ED3")]
    public enum FlatAccess : uint
    {
        Zero = 0,
        Allowed = 1,
        Denied = 2
    }

    public interface IInternalSecuredObject
    {
        /// <summary>
        /// An equality comparer for ISecuredObject values, supplied by the secured object itself.
        /// </summary>
        IEqualityComparer<ISecuredObject> EqualityComparer { get; }
    }

    public interface IWho : IWhoBase
    {
        string Name { get; }
    }

    public interface IWhoBase
    {
        PermissionsWho Kind { get; set; }

        /// <summary>
        /// Compares this who with another IWhoBase, each described by a PermissionsWho kind of
        /// Group, User or All.
        /// </summary>
        bool Matches(IWhoBase a);
    }

    public enum PermissionsWho
    {
        Zero,
        Group,
        User,
        All
    }

    /// <summary>
    /// Application permission numbers start at 0 and FlatPermissions shifts each one up by one, so
    /// a member added here has no flat code until one is declared there.
    /// </summary>
    [ComVisible(true)]
    [Guid("23797442-B313-49A9-B0A2-F977A8C3BB12")]
    public enum ApplicationPermissions : uint
    {
        ChangeUserPassword = 0,
        UserManage = 1,
        DashboardCreate = 2,
        PivotCreate = 3,
        FlowManage = 4,
        TaskCreate = 5,
        ScheduleCreate = 6,
        UseViewUser = 7,
    }

    /// <summary>
    /// Flat codes reserve 0 for Zero and give each application permission its value plus one:
    /// ChangeUserPassword 0 becomes 1, UseViewUser 7 becomes 8, and TaskCreate 5 appears as
    /// CreateTask 6. Shared-folder write and delete start at 1000, tasks at 2000, folder read at
    /// 3000 and menu read at 4000. These ranges cannot collide with the shifted application codes
    /// while those stay below 1000.
    /// </summary>
    [ComVisible(true)]
    [Guid("670F6AFD-C5C8-4D87-8E10-C084F6EF9590")]
    public enum FlatPermissions : uint
    {
        Zero = 0,

        // Application permissions:

        ChangeUserPassword = (uint)ApplicationPermissions.ChangeUserPassword + 1,
        UserManage = (uint)ApplicationPermissions.UserManage + 1,
        DashboardCreate = (uint)ApplicationPermissions.DashboardCreate + 1,
        PivotCreate = (uint)ApplicationPermissions.PivotCreate + 1,
        FlowManage = (uint)ApplicationPermissions.FlowManage + 1,
        CreateTask = (uint)ApplicationPermissions.TaskCreate + 1,
        CreateSchedule = (uint)ApplicationPermissions.ScheduleCreate + 1,
        UseViewUser = (uint)ApplicationPermissions.UseViewUser + 1,

        // Shared Folders permissions:

        FolderWrite = 1000,
        FolderDelete = 1001,

        GroupFolderWrite = 1002,
        GroupFolderDelete = 1003,

        UserFolderWrite = 1004,
        UserFolderDelete = 1005,

        // Tasks permissions:

        TaskManage = 2000,
        ScheduleManage = 2001,
        ScheduleExecute = 2002,

        ManageSQLTasks = 2003,
        ManageGenericTasks = 2004,

        FolderRead = 3000,
        GroupFolderRead = 3001,
        UserFolderRead = 3002,

        // Menu permissions:
        MenuRead = 4000,
    }
}
