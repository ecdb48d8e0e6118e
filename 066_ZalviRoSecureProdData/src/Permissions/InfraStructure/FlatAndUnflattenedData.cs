using ZalviRo.Secure.ProdData.Permissions.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure
{
    /// <summary>
    /// This object provides intertransformation function for FlatPermissionRule / FlatPermissions to and from
    /// ObjectTypeAndAccess / ApplicationPermissions types.
    /// </summary>
    internal static class FlatAndUnflattenedData
    {
        /// <summary>
        /// Lookup for the access denied condition for flat permissions i.e. maps a required object permission to a required application level permission
        /// which will also be denied if the object permission is denied..
        /// </summary>
        private static Dictionary<FlatPermissions, ISet<FlatPermissions>> _mapObjectAuthorizationToRequiredApplicationAuthorization = new Dictionary<FlatPermissions, ISet<FlatPermissions>>
        {
            // TaskManageP, CreateTaskP
            {FlatPermissions.TaskManage, new HashSet<FlatPermissions>{ FlatPermissions.CreateTask} },
            {FlatPermissions.ManageGenericTasks, new HashSet<FlatPermissions>{ FlatPermissions.CreateTask} },
            {FlatPermissions.ManageSQLTasks, new HashSet<FlatPermissions>{ FlatPermissions.CreateTask} },
            
            // ScheduleManageP, ScheduleCreateP
            {FlatPermissions.ScheduleManage, new HashSet<FlatPermissions>{ FlatPermissions.CreateSchedule} },
        };

        /// <summary>
        /// Lookup for the access denied condition for flat permissions i.e. maps a required object permission to a required application level permission
        /// which will also be denied if the object permission is denied..
        /// </summary>
        internal static IReadOnlyDictionary<FlatPermissions, ISet<FlatPermissions>> MapObjectAuthorizationToRequiredApplicationAuthorization
        {
            get
            {
                // Only four object permissions have a required application permission, and each of
                // them points to either CreateTask or CreateSchedule.
                return _mapObjectAuthorizationToRequiredApplicationAuthorization;
            }
        }

        /// <summary>
        /// Object which provides the mapping between a given flat permission and its corresponding ApplicationPermission.
        /// </summary>
        private static Dictionary<FlatPermissions, ApplicationPermissions> _mapFlatPermissionsToApplicationPermissions = new Dictionary<FlatPermissions, ApplicationPermissions>
        {
            { FlatPermissions.ChangeUserPassword,       ApplicationPermissions.ChangeUserPassword },
            { FlatPermissions.UserManage,               ApplicationPermissions.UserManage },
            { FlatPermissions.DashboardCreate,          ApplicationPermissions.DashboardCreate },
            { FlatPermissions.PivotCreate,              ApplicationPermissions.PivotCreate},
            { FlatPermissions.FlowManage,               ApplicationPermissions.FlowManage },
            { FlatPermissions.CreateTask,               ApplicationPermissions.TaskCreate },
            { FlatPermissions.CreateSchedule,           ApplicationPermissions.ScheduleCreate },
            { FlatPermissions.UseViewUser,              ApplicationPermissions.UseViewUser },
        };

        /// <summary>
        /// Object which provides the mapping between a given flat permission and its corresponding ApplicationPermission.
        /// </summary>
        internal static IReadOnlyDictionary<FlatPermissions, ApplicationPermissions> MapFlatPermissionsToApplicationPermissions
        {
            get
            {
                // The static constructor builds the reverse of this map. A value added here is
                // therefore also found by MapApplicationPermissionsToFlatPermissions.
                return _mapFlatPermissionsToApplicationPermissions;
            }
        }

        /// <summary>
        /// Object which provides the mapping between a given flat permission and its corresponding ObjectName and Access.
        /// </summary>
        private static Dictionary<FlatPermissions, ObjectTypeAndAccess> _mapFlatPermissionsToObjectTypeAndAccess = new Dictionary<FlatPermissions, ObjectTypeAndAccess>
        {
            // file permissions
            { FlatPermissions.FolderWrite,          new ObjectTypeAndAccess { ObjectType = ObjectType.SharedFolder, Rights = Rights.Write } },
            { FlatPermissions.FolderDelete,         new ObjectTypeAndAccess { ObjectType = ObjectType.SharedFolder, Rights = Rights.Delete } },
            
            
            // file permissions
            { FlatPermissions.GroupFolderWrite,     new ObjectTypeAndAccess { ObjectType = ObjectType.GroupSharedFolder, Rights = Rights.Write } },
            { FlatPermissions.GroupFolderDelete,    new ObjectTypeAndAccess { ObjectType = ObjectType.GroupSharedFolder, Rights = Rights.Delete } },
            
            // file permissions
            { FlatPermissions.UserFolderWrite,      new ObjectTypeAndAccess { ObjectType = ObjectType.UserSharedFolder, Rights = Rights.Write } },
            { FlatPermissions.UserFolderDelete,     new ObjectTypeAndAccess { ObjectType = ObjectType.UserSharedFolder, Rights = Rights.Delete } },
            
            // task permissions
            { FlatPermissions.TaskManage,           new ObjectTypeAndAccess { ObjectType = ObjectType.Task, Rights = Rights.Write | Rights.Read | Rights.Delete } },
            { FlatPermissions.ScheduleManage,       new ObjectTypeAndAccess { ObjectType = ObjectType.ScheduledJob, Rights = Rights.Write | Rights.Read | Rights.Delete } },
            { FlatPermissions.ScheduleExecute,      new ObjectTypeAndAccess { ObjectType = ObjectType.ScheduledJob, Rights = Rights.Execute } },
            { FlatPermissions.ManageSQLTasks,       new ObjectTypeAndAccess { ObjectType = ObjectType.SQLTask, Rights = Rights.Write | Rights.Read | Rights.Delete } },
            { FlatPermissions.ManageGenericTasks,   new ObjectTypeAndAccess { ObjectType = ObjectType.GenericTask, Rights = Rights.Write | Rights.Read | Rights.Delete } },
            
            // default artifact read permissions
            { FlatPermissions.FolderRead,               new ObjectTypeAndAccess { ObjectType = ObjectType.SharedFolder, Rights = Rights.Read } },
            { FlatPermissions.GroupFolderRead,          new ObjectTypeAndAccess { ObjectType = ObjectType.GroupSharedFolder, Rights = Rights.Read } },
            { FlatPermissions.UserFolderRead,           new ObjectTypeAndAccess { ObjectType = ObjectType.UserSharedFolder, Rights = Rights.Read } },
            { FlatPermissions.MenuRead,                 new ObjectTypeAndAccess { ObjectType = ObjectType.MenuAlias, Rights = Rights.Read } }
        };

        /// <summary>
        /// Object which provides the mapping between a given flat permission and its corresponding ObjectName and Access.
        /// </summary>
        internal static IReadOnlyDictionary<FlatPermissions, ObjectTypeAndAccess> MapFlatPermissionsToObjectTypeAndAccess
        {
            get
            {
                // One object type can appear under several flat permissions that differ only in
                // rights, for example SharedFolder with Read, Write and Delete.
                return _mapFlatPermissionsToObjectTypeAndAccess;
            }
        }

        // map [ObjType,Access] pair to FlatPermission
        /// <summary>
        /// Reverse mapping of _mapFlatPermissionsToObjectTypeAndAccess. This
        /// map is built in the static constructor.
        /// </summary>
        private static Dictionary<ObjectTypeAndAccess, FlatPermissions> _mapObjectTypeAndAccessToFlatPermissions;

        /// <summary>
        /// Reverse mapping of _mapFlatPermissionsToObjectTypeAndAccess. This
        /// map is built in the static constructor.
        /// </summary>
        internal static IReadOnlyDictionary<ObjectTypeAndAccess, FlatPermissions> MapObjectTypeAndAccessToFlatPermissions
        {
            get
            {
                // The static constructor fills this map before any read, so it is never null. Keys
                // compare by value through ObjectTypeAndAccess.EqualityComparer, so a freshly
                // built key finds its entry.
                return _mapObjectTypeAndAccessToFlatPermissions;
            }
        }

        // map [ApplicationPermissions] to FlatPermission
        /// <summary>
        /// Reverse mapping of _mapFlatPermissionsToApplicationPermissions. This
        /// map is built in the static constructor.
        /// </summary>
        private static Dictionary<ApplicationPermissions, FlatPermissions> _mapApplicationPermissionsToFlatPermissions;

        /// <summary>
        /// Reverse mapping of _mapFlatPermissionsToApplicationPermissions. This
        /// map is built in the static constructor.
        /// </summary>
        internal static IReadOnlyDictionary<ApplicationPermissions, FlatPermissions> MapApplicationPermissionsToFlatPermissions
        {
            get
            {
                return _mapApplicationPermissionsToFlatPermissions;
            }
        }

        /// <summary>
        /// This map is used to determine the default object permission for object types (used by the GetDefaultObjectPermission member function).
        /// </summary>
        private static Dictionary<ObjectType, ISet<Rights>> _mapObjectTypeToDefaultAccess = new Dictionary<ObjectType, ISet<Rights>>
        {
            // file permissions
            { ObjectType.SharedFolder,                  new HashSet<Rights> {Rights.Read} },
            { ObjectType.GroupSharedFolder,             new HashSet<Rights> {Rights.Read} },
            { ObjectType.UserSharedFolder,              new HashSet<Rights> {Rights.Read} },
            // menu alias
            { ObjectType.MenuAlias,                     new HashSet<Rights> {Rights.Read} }
        };

        /// <summary>
        /// This map is used to determine the default object permission for object types (used by the GetDefaultObjectPermission member function).
        /// </summary>
        internal static IReadOnlyDictionary<ObjectType, ISet<Rights>> MapObjectTypeToDefaultAccess
        {
            get
            {
                // Only the three folder types and MenuAlias have default rights. Any other object
                // type has no entry, so callers must handle the key being absent.
                return _mapObjectTypeToDefaultAccess;
            }
        }

        /// <summary>
        /// Sets up the unflatten mapping, based on the _mapFlatPermissionsToObjectTypeAndAccess object.
        /// </summary>
        static FlatAndUnflattenedData()
        {
            // setup the reverse maps for two easy lookups

            // create reverse map
            _mapApplicationPermissionsToFlatPermissions = new Dictionary<ApplicationPermissions, FlatPermissions>();

            // iterate and setup line
            foreach (var kvp in _mapFlatPermissionsToApplicationPermissions)
            {
                // The indexer overwrites instead of throwing. If two flat permissions mapped to
                // the same application permission, only one of them would survive in the reverse
                // map.
                _mapApplicationPermissionsToFlatPermissions[kvp.Value] = kvp.Key;
            }

            // create reverse map
            _mapObjectTypeAndAccessToFlatPermissions = new Dictionary<ObjectTypeAndAccess, FlatPermissions>(new ObjectTypeAndAccess.EqualityComparer());

            // iterate and setup core
            foreach (var kvp in _mapFlatPermissionsToObjectTypeAndAccess)
            {
                // write the same permissions forward for the combinations
                // since the admin may assign permissions either with one right set or
                // individually to simplify the screen work involved. Both cases need
                // to be handled.

                var rights = kvp.Value.Rights;
                // Rights.All and Rights.Zero are stored as a single combined key. Any other
                // combination is split into one key per enum member it overlaps. For example,
                // TaskManage (Write, Read and Delete on Task) yields the keys [Task,Write],
                // [Task,Read] and [Task,Delete], each mapping back to TaskManage.
                if (Rights.All == rights || Rights.Zero == rights)
                {
                    _mapObjectTypeAndAccessToFlatPermissions[kvp.Value] = kvp.Key;
                }
                else
                {
                    // low level object permission, both permission values needed
                    foreach (Rights right in Enum.GetValues(typeof(Rights)))
                    {
                        if (Rights.Zero == right)
                        {
                            // Zero never becomes a key of its own inside a split.
                            continue;
                        }

                        // Enum.GetValues returns values sorted by unsigned magnitude. After the
                        // first value with the top bit set, every later value has it too, so the
                        // loop stops there.
                        if (0 != (int)(0x80000000 & (UInt32)right)) break;

                        // A member counts as soon as it shares any bit with the combination. A
                        // multi-bit member is therefore also keyed, under its own combined value.
                        if (0 != (right & rights))
                        {
                            // A new key instance is created for each pair; the value comparer
                            // makes it findable by any equal pair.
                            ObjectTypeAndAccess o = new ObjectTypeAndAccess
                            {
                                ObjectType = kvp.Value.ObjectType,
                                Rights = right
                            };

                            // If two flat permissions produce the same [type,right] pair, the one
                            // iterated last wins.
                            _mapObjectTypeAndAccessToFlatPermissions[o] = kvp.Key;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// This class overrides neither Equals nor GetHashCode. Dictionaries keyed by it need the
        /// nested EqualityComparer, as the reverse map uses.
        /// </summary>
        internal class ObjectTypeAndAccess
        {
            public ObjectType ObjectType { get; set; }

            public Rights Rights { get; set; }

            public override string ToString()
            {
                // For example, "[Task,Read]".
                return "[" + this.ObjectType.ToString() + "," + this.Rights.ToString() + "]";
            }

            internal class EqualityComparer : IEqualityComparer<ObjectTypeAndAccess>
            {
                public bool Equals(ObjectTypeAndAccess x, ObjectTypeAndAccess y)
                {
                    if (x == null || y == null)
                    {
                        // A null never equals anything, not even another null.
                        return false;
                    }

                    return x.ObjectType == y.ObjectType && x.Rights == y.Rights;
                }

                public int GetHashCode(ObjectTypeAndAccess obj)
                {
                    if (obj == null)
                    {
                        return 0;
                    }

                    // Packs both hashes into one int as ObjectType hash times 100000 plus Rights
                    // hash. For example, a type hash of 3 and a rights hash of 2 give 300002.
                    var x = 100000;
                    var y = obj.Rights.GetHashCode();
                    if (y < 0)
                    {
                        // A negative rights hash is clamped to 0. Equal keys still hash alike;
                        // they just share a bucket more often.
                        y = 0;
                    }

                    // A large type hash makes the product wrap in an unchecked context. This loses
                    // spread, but equal keys still produce equal hashes.
                    var z = x * obj.ObjectType.GetHashCode();

                    return y + z;
                }
            }
        }

        /// <summary>
        /// Any right other than Zero, even a single bit, becomes Allowed. This method never
        /// produces Denied.
        /// </summary>
        internal static FlatAccess ApplicationPermissionAccessToFlatAccess(Rights access)
        {
            FlatAccess flatAccess;

            if (Rights.Zero == access)
            {
                flatAccess = FlatAccess.Zero;
            }
            else
            {
                flatAccess = FlatAccess.Allowed;
            }

            return flatAccess;
        }

        internal static Rights FlatAccessToApplicationPermissionAccess(FlatAccess flatAccess, Rights desiredAccess = Rights.All)
        {
            Rights right;

            // Zero and Denied both mean no rights at all.
            if (FlatAccess.Zero == flatAccess || FlatAccess.Denied == flatAccess)
            {
                // no access permitted at all - return it
                right = Rights.Zero;
            }
            else
            {
                // The flat layer has no finer grain than allowed, so the caller's requested rights
                // are returned whole. The default request is Rights.All.
                right = desiredAccess;
            }

            return right;
        }
    }

}
