/*
 * Secured object identified by a menu alias. Legacy access is granted when the permissions' menu
 * alias list contains this alias, ignoring case. A single static comparer treats two objects as
 * equal when the base comparer agrees and their aliases match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Secure.ProdData.Permissions.InfraStructure;

namespace ZalviRo.Secure.ProdData.Permissions
{
    public class MenuAliasObject : SecuredObject, IMenuAliasObject
    {
        public MenuAliasObject()
        {
            ObjectType = ObjectType.MenuAlias;
        }

        /// <summary>
        /// Matching ignores case, so "Reports" matches "REPORTS" in the list.
        /// </summary>
        public override bool HasLegacyAccess(IPermissions permissions)
        {
            return permissions.MenuAliases.Contains(MenuAlias, StringComparer.InvariantCultureIgnoreCase);
        }

        internal class EqualityComparerImpl : SecuredObject.EqualityComparerImpl, IEqualityComparer<ISecuredObject>
        {
            public override bool Equals(ISecuredObject x, ISecuredObject y)
            {
                if (!base.Equals(x, y))
                {
                    return false;
                }

                IMenuAliasObject secObj1 = x as IMenuAliasObject;
                if (secObj1 == null)
                {
                    return false;
                }

                IMenuAliasObject secObj2 = y as IMenuAliasObject;
                if (secObj2 == null)
                {
                    return false;
                }

                // Alias equality here is an ordinary string comparison, so it is case-sensitive.
                return secObj1.MenuAlias == secObj2.MenuAlias;
            }
            public override int GetHashCode(ISecuredObject obj)
            {
                int baseHashCode = base.GetHashCode(obj);

                IMenuAliasObject secObj = obj as IMenuAliasObject;
                // Combines the base hash with the alias hash by XOR. The cast result is used
                // without a check, so obj must be an IMenuAliasObject with a non-null alias.
                return baseHashCode ^ secObj.MenuAlias.GetHashCode();
            }
        }

        public IEqualityComparer<ISecuredObject> EqualityComparer
        {
            get { return _equalityComparer; }
        }
        public string MenuAlias { get; set; }

        /// <summary>
        /// One comparer instance is shared by every MenuAliasObject.
        /// </summary>
        private static IEqualityComparer<ISecuredObject> _equalityComparer = new EqualityComparerImpl();

    }
}
