/*
 * Cache key combining a flat permission, a user, a menu and a set of groups. Groups are stored
 * through CaseInsensitiveDistinctStringList, so their order, duplicates and case do not affect
 * equality, while user and menu compare exactly. The nested EqualityComparer requires both keys to
 * have the same runtime type before it delegates to Equals, and it builds the hash by XOR of the
 * four parts, so equal keys hash alike.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching
{
    internal class FlatPermissionUserGroups : IEquatable<FlatPermissionUserGroups>
    {
        public FlatPermissions FlatPermission { get; set; }
        public string InvolvedUser { get; set; }
        private CaseInsensitiveDistinctStringList _involvedGroups;
        /// <summary>
        /// Every assignment, including null, wraps the value in a new normalized list, and reads
        /// return the normalized array, e.g. setting {"Sales", "admin", "sales"} reads back
        /// ["admin", "Sales"].
        /// </summary>
        public string[] InvolvedGroups
        {
            get
            {
                if (_involvedGroups == null)
                {
                    return new string[0];
                }
                else
                {
                    return _involvedGroups.Data;
                }
            }
            set
            {
                _involvedGroups = new CaseInsensitiveDistinctStringList() { Data = value };
            }
        }
        public string InvolvedMenu { get; set; }
        /// <summary>
        /// True when both are null or both are non-null, false when only one is null.
        /// </summary>
        private bool CheckForBothNullOrBothNotNull(object x, object y)
        {
            bool result = true;

            if (x != null || y != null)
            {
                if (x == null || y == null)
                {
                    result = false;
                }
            }
            return result;
        }

        #region IEquatable<FlatPermissionUserGroups> Members

        /// <summary>
        /// User and menu comparisons are case-sensitive while groups compare ignoring case.
        /// </summary>
        public virtual bool Equals(FlatPermissionUserGroups other)
        {
            bool equals = false;

            if (other != null)
            {
                // Groups are compared through the private lists, and the list comparer treats null
                // lists as unequal, so two keys can only be equal once InvolvedGroups has been
                // assigned on both.
                if (CheckForBothNullOrBothNotNull(this.InvolvedGroups, other.InvolvedGroups)
                    && CheckForBothNullOrBothNotNull(this.InvolvedMenu, other.InvolvedMenu)
                    && this.FlatPermission == other.FlatPermission
                    && this.InvolvedUser == other.InvolvedUser
                    && this.InvolvedMenu == other.InvolvedMenu
                    && CaseInsensitiveDistinctStringList.EqualityComparer.Equals(this._involvedGroups, other._involvedGroups)
                    )
                {
                    equals = true;
                }
            }

            return equals;
        }

        #endregion

        public class EqualityComparer : IEqualityComparer<FlatPermissionUserGroups>
        {
            #region IEqualityComparer<FlatPermissionUserGroups> Members

            public virtual bool Equals(FlatPermissionUserGroups x, FlatPermissionUserGroups y)
            {
                bool equals = false;
                // Both keys must be non-null and of the same runtime type, so a derived key never
                // equals a base key even when all fields match.
                if (x != null && y != null && x.GetType() == y.GetType())
                {
                    equals = x.Equals(y);
                }

                return equals;
            }

            public virtual int GetHashCode(FlatPermissionUserGroups obj)
            {
                if (null == obj)
                {
                    return 0;
                }

                int hashCodeFlatPermission, hashCodeInvolvedUser, hashCodInvolvedMenu, hashCodeInvolvedGroups;
                int hashCodeDataCombined;
                hashCodeFlatPermission = obj.FlatPermission.GetHashCode();
                // InvolvedUser is hashed without a null check, while a null menu contributes 0.
                hashCodeInvolvedUser = obj.InvolvedUser.GetHashCode();

                if (obj.InvolvedMenu == null)
                {
                    hashCodInvolvedMenu = 0;
                }
                else
                {
                    hashCodInvolvedMenu = obj.InvolvedMenu.GetHashCode();
                }

                // The group hash ignores order and is built from lower-cased names, which fits the
                // case-insensitive group equality; groups that were never assigned give 0.
                hashCodeInvolvedGroups = CaseInsensitiveDistinctStringList.EqualityComparer.GetHashCode(obj._involvedGroups);
                // Equal keys produce equal part hashes, so their XOR is equal as well.
                hashCodeDataCombined = hashCodeFlatPermission ^ hashCodeInvolvedUser ^ hashCodInvolvedMenu ^ hashCodeInvolvedGroups;

                return hashCodeDataCombined;

            }

            #endregion
        }
    }
}
