/*
 * Holds static translation tables between flat permissions and the application's own model. They
 * cover application-level permissions, object type and rights pairs, prerequisite permissions and
 * default rights per object type. The static constructor derives two reverse tables from the
 * hand-written ones, and splits combined rights into single members so that a lookup by one right
 * finds the owning permission. Two helpers convert between FlatAccess and Rights, and everything
 * except an explicit allow collapses to no rights. Each table is exposed only through a read-only
 * view.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure
{
    internal static class FlatAndUnflattenedData
    {
        #region MapObjectAuthorizationToRequiredApplicationAuthorization 

        /// <summary>
        /// Maps object-level permissions to the application-level flat permissions they depend on.
        /// For example, TaskManage, ManageGenericTasks and ManageSQLTasks each map to CreateTask.
        /// </summary>
        private static Dictionary<FlatPermissions, ISet<FlatPermissions>> _mapObjectAuthorizationToRequiredApplicationAuthorization = new Dictionary<FlatPermissions, ISet<FlatPermissions>>()
        {
            {FlatPermissions.TaskManage, new HashSet<FlatPermissions>(){ FlatPermissions.CreateTask } },
            {FlatPermissions.ManageGenericTasks, new HashSet<FlatPermissions>(){ FlatPermissions.CreateTask } },
            {FlatPermissions.ManageSQLTasks, new HashSet<FlatPermissions>(){ FlatPermissions.CreateTask } },
            {FlatPermissions.ScheduleManage, new HashSet<FlatPermissions>(){ FlatPermissions.CreateSchedule } },
        };

        internal static IReadOnlyDictionary<FlatPermissions, ISet<FlatPermissions>> MapObjectAuthorizationToRequiredApplicationAuthorization
        {
            get
            {
                return _mapObjectAuthorizationToRequiredApplicationAuthorization;
            }
        }
        #endregion
        #region MapFlatPermissionsToApplicationPermissions

        /// <summary>
        /// Only application-level permissions appear here, while folder, task and schedule
        /// permissions go through the object type table. Values should be distinct, because the
        /// static constructor inverts this table and a repeated value keeps only the last key.
        /// </summary>
        private static Dictionary<FlatPermissions, ApplicationPermissions> _mapFlatPermissionsToApplicationPermissions = new Dictionary<FlatPermissions, ApplicationPermissions>()
        {
            {FlatPermissions.ChangeUserPassword, ApplicationPermissions.ChangeUserPassword},
            {FlatPermissions.UserManage, ApplicationPermissions.UserManage},
            {FlatPermissions.DashboardCreate, ApplicationPermissions.DashboardCreate},
            {FlatPermissions.PivotCreate, ApplicationPermissions.PivotCreate},
            {FlatPermissions.FlowManage, ApplicationPermissions.FlowManage},
            {FlatPermissions.CreateTask, ApplicationPermissions.TaskCreate},
            {FlatPermissions.CreateSchedule, ApplicationPermissions.ScheduleCreate},
            {FlatPermissions.UseViewUser, ApplicationPermissions.UseViewUser}
        };

        internal static IReadOnlyDictionary<FlatPermissions, ApplicationPermissions> MapFlatPermissionsToApplicationPermissions
        {
            get
            {
                return _mapFlatPermissionsToApplicationPermissions;
            }
        }
        #endregion
        #region MapFlatPermissionsToObjectTypeAndAccess 

        /// <summary>
        /// Pairs an object type with a rights value. The pair serves both as a table value and,
        /// through EqualityComparer, as a dictionary key, because the class itself compares by
        /// reference.
        /// </summary>
        internal class ObjectTypeAndAccess
        {
            public ObjectType ObjectType { get; set; }
            public Rights Rights { get; set; }
            public override string ToString()
            {
                return "[" + this.ObjectType.ToString() + "," + this.Rights.ToString() + "]";
            }

            internal class EqualityComparer : IEqualityComparer<ObjectTypeAndAccess>
            {
                public bool Equals(ObjectTypeAndAccess x, ObjectTypeAndAccess y)
                {
                    // Any null makes the pair unequal, even when both arguments are null.
                    if ((x == null) || (y == null))
                    {
                        return false;
                    }
                    return ((x.ObjectType == y.ObjectType) && (x.Rights == y.Rights));
                }

                public int GetHashCode(ObjectTypeAndAccess obj)
                {
                    if (obj == null)
                    {
                        return 0;
                    }
                    // A negative rights value hashes as 0. The hash uses the same two fields as
                    // Equals, so equal pairs always hash alike. For example, ObjectType 3 with
                    // Rights 4 gives 300004.
                    int i = (int)obj.Rights;
                    if (i < 0)
                    {
                        i = 0;
                    }
                    return i + ((int)obj.ObjectType) * 100000;
                }
            }
        }

        /// <summary>
        /// Several entries combine rights, such as Write|Read|Delete for TaskManage on Task, and
        /// the static constructor splits these into single-right keys for the reverse table.
        /// </summary>
        private static Dictionary<FlatPermissions, ObjectTypeAndAccess> _mapFlatPermissionsToObjectTypeAndAccess = new Dictionary<FlatPermissions, ObjectTypeAndAccess>()
        {
            {FlatPermissions.FolderWrite, new ObjectTypeAndAccess(){ObjectType=ObjectType.SharedFolder, Rights=Rights.Write}},
            {FlatPermissions.FolderDelete, new ObjectTypeAndAccess(){ObjectType=ObjectType.SharedFolder, Rights=Rights.Delete}},
            {FlatPermissions.GroupFolderWrite, new ObjectTypeAndAccess(){ObjectType=ObjectType.GroupSharedFolder, Rights=Rights.Write}},
            {FlatPermissions.GroupFolderDelete, new ObjectTypeAndAccess(){ObjectType=ObjectType.GroupSharedFolder, Rights=Rights.Delete}},
            {FlatPermissions.UserFolderWrite, new ObjectTypeAndAccess(){ObjectType=ObjectType.UserSharedFolder, Rights=Rights.Write}},
            {FlatPermissions.UserFolderDelete, new ObjectTypeAndAccess(){ObjectType=ObjectType.UserSharedFolder, Rights=Rights.Delete}},
            {FlatPermissions.TaskManage, new ObjectTypeAndAccess(){ObjectType=ObjectType.Task, Rights=Rights.Write|Rights.Read|Rights.Delete}},
            {FlatPermissions.ScheduleManage, new ObjectTypeAndAccess(){ObjectType=ObjectType.ScheduledJob, Rights=Rights.Write|Rights.Read|Rights.Delete}},
            {FlatPermissions.ScheduleExecute, new ObjectTypeAndAccess(){ObjectType=ObjectType.ScheduledJob, Rights=Rights.Execute}},
            {FlatPermissions.ManageSQLTasks, new ObjectTypeAndAccess(){ObjectType=ObjectType.SQLTask, Rights=Rights.Write|Rights.Read|Rights.Delete}},
            {FlatPermissions.ManageGenericTasks, new ObjectTypeAndAccess(){ObjectType=ObjectType.GenericTask, Rights=Rights.Write|Rights.Read|Rights.Delete}},
	        
            {FlatPermissions.FolderRead, new ObjectTypeAndAccess(){ObjectType=ObjectType.SharedFolder, Rights=Rights.Read}},
            {FlatPermissions.GroupFolderRead, new ObjectTypeAndAccess(){ObjectType=ObjectType.GroupSharedFolder, Rights=Rights.Read}},
            {FlatPermissions.UserFolderRead, new ObjectTypeAndAccess(){ObjectType=ObjectType.UserSharedFolder, Rights=Rights.Read}},
            {FlatPermissions.MenuRead, new ObjectTypeAndAccess(){ObjectType=ObjectType.MenuAlias, Rights=Rights.Read}}
        
        };

        internal static IReadOnlyDictionary<FlatPermissions, ObjectTypeAndAccess> MapFlatPermissionsToObjectTypeAndAccess 
        {
            get
            {
                return _mapFlatPermissionsToObjectTypeAndAccess;
            }
        }
        #endregion

        #region MapObjectTypeAndAccessToFlatPermissions

        /// <summary>
        /// Filled only by the static constructor. The custom comparer lets a caller's newly built
        /// pair find the entry that holds the same object type and rights.
        /// </summary>
        private static Dictionary<ObjectTypeAndAccess, FlatPermissions> _mapObjectTypeAndAccessToFlatPermissions = new Dictionary<ObjectTypeAndAccess, FlatPermissions>(
                    new ObjectTypeAndAccess.EqualityComparer());

        internal static IReadOnlyDictionary<ObjectTypeAndAccess, FlatPermissions> MapObjectTypeAndAccessToFlatPermissions
        {
            get
            {
                return _mapObjectTypeAndAccessToFlatPermissions;
            }
        }

        #endregion

        #region MapApplicationPermissionsToFlatPermissions 

        /// <summary>
        /// The reverse of the application table, filled by the static constructor.
        /// </summary>
        private static Dictionary<ApplicationPermissions, FlatPermissions> _mapApplicationPermissionsToFlatPermissions = new Dictionary<ApplicationPermissions,FlatPermissions>();

        internal static IReadOnlyDictionary<ApplicationPermissions, FlatPermissions> MapApplicationPermissionsToFlatPermissions
        {
            get
            {
                return _mapApplicationPermissionsToFlatPermissions;
            }
        }

        #endregion

        #region MapObjectTypeToDefaultAccess 

        /// <summary>
        /// Lists the rights each object type carries by default. Only the three folder types and
        /// MenuAlias are listed, each with Read alone.
        /// </summary>
        private static Dictionary<ObjectType, ISet<Rights>> _mapObjectTypeToDefaultAccess = new Dictionary<ObjectType, ISet<Rights>>()
        {
            {ObjectType.SharedFolder, new HashSet<Rights>(){ Rights.Read} },
            {ObjectType.GroupSharedFolder, new HashSet<Rights>(){ Rights.Read} },
            {ObjectType.UserSharedFolder, new HashSet<Rights>(){ Rights.Read} },
            {ObjectType.MenuAlias, new HashSet<Rights>(){ Rights.Read} }
        };

        internal static IReadOnlyDictionary<ObjectType, ISet<Rights>> MapObjectTypeToDefaultAccess
        {
            get
            {
                return _mapObjectTypeToDefaultAccess;
            }
        }
        #endregion

        /// <summary>
        /// Any non-zero rights, even a single member, map to Allowed. Only Rights.Zero maps to
        /// Zero, so this helper never produces Denied.
        /// </summary>
        internal static FlatAccess ApplicationPermissionAccessToFlatAccess(Rights access)
        {
            FlatAccess flatAccess;

            switch (access)
            {
                case Rights.Zero:
                    flatAccess = FlatAccess.Zero;
                    break;
                default:
                    flatAccess = FlatAccess.Allowed;
                    break;
            }
            return flatAccess;
        }

        /// <summary>
        /// Zero and Denied both yield Rights.Zero. Allowed and any other value yield desiredAccess,
        /// which defaults to Rights.All. For example, Allowed with desiredAccess Read returns Read.
        /// </summary>
        internal static Rights FlatAccessToApplicationPermissionAccess(FlatAccess flatAccess, Rights desiredAccess = Rights.All)
        {
            Rights applicationAccess;           

            switch (flatAccess)
            {
                case FlatAccess.Zero:
                case FlatAccess.Denied:
                    applicationAccess = Rights.Zero;
                    break;
                case FlatAccess.Allowed:
                default:
                    applicationAccess = desiredAccess;
                    break;
            }
            
            return applicationAccess;
        }

        static FlatAndUnflattenedData()
        {
            // Inverts the application table. If two flat permissions mapped to the same
            // application permission, the one enumerated last would win.
            foreach (KeyValuePair<FlatPermissions, ApplicationPermissions> entry in _mapFlatPermissionsToApplicationPermissions)
            {
                _mapApplicationPermissionsToFlatPermissions[entry.Value] = entry.Key;
            }

            foreach (KeyValuePair<FlatPermissions, ObjectTypeAndAccess> entry in _mapFlatPermissionsToObjectTypeAndAccess)
            {
                Rights access = entry.Value.Rights;
                // Rights.All and Rights.Zero are stored as they are, without being split.
                if ((access == Rights.All) || (access == Rights.Zero))
                {
                    _mapObjectTypeAndAccessToFlatPermissions[entry.Value] = entry.Key;
                }
                else
                {
                    // Otherwise each enum member that shares a bit with the combined rights gets
                    // its own key, so a request for Read alone on Task still finds TaskManage.
                    // Write|Read|Delete on Task yields keys for Write, Read and Delete, plus any
                    // other member sharing one of their bits.
                    IEnumerable<Rights> accesValues = Enum.GetValues(typeof(Rights)).Cast<Rights>();
                    foreach (Rights value in accesValues)
                    {
                        if (value == Rights.Zero)
                        {
                            continue;
                        }

                        // Enum.GetValues returns members sorted by unsigned value. Once a member
                        // with the top bit set appears, all remaining members have it too, and the
                        // loop stops without adding them.
                        if ((uint)value >= 0x80000000u)
                        {
                            break;
                        }

                        // A later permission with the same object type and member overwrites an
                        // earlier entry.
                        if ((value & access) != 0)
                        {
                            ObjectTypeAndAccess objectTypeAndAccess = new ObjectTypeAndAccess() { ObjectType = entry.Value.ObjectType, Rights = value };
                            _mapObjectTypeAndAccessToFlatPermissions[objectTypeAndAccess] = entry.Key;
                        }
                    }
                }
            }
        }

    }
}
