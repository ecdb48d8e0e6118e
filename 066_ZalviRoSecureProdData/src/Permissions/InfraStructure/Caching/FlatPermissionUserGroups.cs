using System;
using System.Collections.Generic;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching
{
    /// <summary>
    /// This object is a complex key used in the cache which
    /// stores the per FlatPermissions and per User and Group
    /// access data.
    /// </summary>
    internal class FlatPermissionUserGroups : IEquatable<FlatPermissionUserGroups>
    {
        /// <summary>
        /// Flat permission requested.
        /// </summary>
        public FlatPermissions FlatPermission
        {
            get;
            set;
        }

        /// <summary>
        /// User name requested.
        /// </summary>
        public string InvolvedUser
        {
            get;
            set;
        }

        /// <summary>
        /// GetAllGroups for the user performing the Permissions.GetPermissions operation - this
        /// is sorted.
        /// </summary>
        public string[] InvolvedGroups
        {
            get
            {
                if (_involvedGroups == null)
                {
                    // Before the groups are first assigned, reads return an empty array, never
                    // null.
                    return new string[0];
                }

                return _involvedGroups.Data;
            }
            set
            {
                // Assigning normalizes the value: null becomes empty, case-insensitive duplicates
                // are dropped, and the rest is sorted. A read may therefore differ from what was
                // assigned.
                _involvedGroups = new CaseInsensitiveDistinctStringList { Data = value };
            }
        }

        /// <summary>
        /// The menu which was specified, or null.
        /// </summary>
        public string InvolvedMenu
        {
            get;
            set;
        }

        private bool CheckForBothNullOrBothNotNull (object x, object y)
        {
            bool bOk = true;
            // True when both are null or both are non-null.
            if (x != null || y != null )
            {
                if (x == null || y == null)
                {
                    bOk = false;
                }
            }
            return bOk;
        }

        /// <summary>
        /// The sorted list of group names.
        /// </summary>
        private CaseInsensitiveDistinctStringList _involvedGroups = null;

        /// <summary>
        /// Returns true if two FlatPermissionUserGroups structures are equal (or are identical instance). The
        /// check is for deepvalue equality
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public virtual bool Equals(FlatPermissionUserGroups other)
        {
            bool result = false;
            if (other != null)
            {
                // The InvolvedGroups getter never returns null, so that check always passes. Only
                // InvolvedMenu's nullness can fail here.
                var miscWorkNeeded = 
                        CheckForBothNullOrBothNotNull(InvolvedGroups, other.InvolvedGroups)
                        && CheckForBothNullOrBothNotNull(InvolvedMenu, other.InvolvedMenu);

                if (miscWorkNeeded)
                {
                    if (FlatPermission == other.FlatPermission)
                    {
                        // User names compare case-sensitively with ==, unlike the groups.
                        if (InvolvedUser == other.InvolvedUser && InvolvedMenu == other.InvolvedMenu)
                        {
                            // The backing lists are compared directly. InvolvedGroups must have
                            // been assigned on both keys, even with null, for them to match.
                            if (CaseInsensitiveDistinctStringList.EqualityComparer.Equals(_involvedGroups, other._involvedGroups))
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Comparer for this type.
        /// </summary>
        public class EqualityComparer : IEqualityComparer<FlatPermissionUserGroups>
        {
            public virtual bool Equals(FlatPermissionUserGroups x, FlatPermissionUserGroups y)
            {
                bool result = false;

                if (x != null && y != null)
                {
                    // The exact runtime types must match, so a subclass instance never equals a
                    // base instance.
                    if (x.GetType() == y.GetType())
                    {
                        result = x.Equals(y);
                    }
                }
                return result;
            }

            public virtual int GetHashCode(FlatPermissionUserGroups obj)
            {
                if (obj == null)
                {
                    return 0;
                }
                // InvolvedUser must not be null, since its GetHashCode is called unconditionally.
                // The hash is case-sensitive, matching the == compare in Equals.
                var a = obj.FlatPermission.GetHashCode() ^ obj.InvolvedUser.GetHashCode();
                if (obj.InvolvedMenu != null)
                {
                    a ^= obj.InvolvedMenu.GetHashCode();
                }

                // The group hash ignores order and case, matching the list comparer used in
                // Equals.
                a ^= CaseInsensitiveDistinctStringList.EqualityComparer.GetHashCode(obj._involvedGroups);

                return a;
            }

        }

    }

}
