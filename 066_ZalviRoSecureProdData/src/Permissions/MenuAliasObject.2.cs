/*
 * Secured object identified by a menu alias. Legacy access is granted when the permissions' menu
 * alias list contains this alias, ignoring case. The nested comparer adds a case-sensitive alias
 * comparison on top of the base object-type check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Secure.ProdData.Permissions.Exceptions;

namespace ZalviRo.Secure.ProdData.Permissions
{
    public class MenuAliasObject : SecuredObject, IMenuAliasObject
    {
        public MenuAliasObject()
        {
            // Sets the object type that the base comparer checks first.
            this.ObjectType = ZalviRo.Secure.ProdData.Permissions.ObjectType.MenuAlias;
        }

        /// <summary>
        /// Chekcs wether the use has access to "menu alias" and/or "dataset"
        /// </summary>
        /// <param name="permissions">Permissions instance</param>
        /// <returns>true or false</returns>
        public override bool HasLegacyAccess(IPermissions permissions)
        {
            return permissions.MenuAliases.Contains(this.MenuAlias, StringComparer.InvariantCultureIgnoreCase);
        }

        #region IMenuAliasObject Members

        internal new class EqualityComparerImpl : SecuredObject.EqualityComparerImpl, IEqualityComparer<ISecuredObject>
        {
            #region IEqualityComparer<ISecuredObject> Members

            public override bool Equals(ISecuredObject x, ISecuredObject y)
            {
                // The base check rejects nulls and differing object types, and both arguments must
                // then also implement IMenuAliasObject.
                if (!base.Equals(x, y))
                {
                    return false;
                }

                IMenuAliasObject mx, my;

                mx = x as IMenuAliasObject;
                if (mx == null)
                {
                    return false;
                }

                my = y as IMenuAliasObject;
                if (my == null)
                {
                    return false;
                }

                // The alias is compared with ordinal, case-sensitive equality, unlike
                // HasLegacyAccess, so "Main" and "main" count as different keys.
                return mx.MenuAlias == my.MenuAlias;
            }

            public override int GetHashCode(ISecuredObject obj)
            {
                int hashCode = base.GetHashCode(obj);

                // Expects obj to implement IMenuAliasObject with a non-null alias; its hash is
                // XORed into the base object-type hash.
                IMenuAliasObject mobj = obj as IMenuAliasObject;
                hashCode ^= mobj.MenuAlias.GetHashCode();

                return hashCode;
            }

            #endregion

        }

        private static IEqualityComparer<ISecuredObject> _equalityComparer = new EqualityComparerImpl();
        /// <summary>
        /// The new modifier hides the base property, so the comparer returned depends on the static
        /// type the property is reached through.
        /// </summary>
        public new IEqualityComparer<ISecuredObject> EqualityComparer
        {
            get
            {
                return _equalityComparer;
            }
        }

        public string MenuAlias { get; set; }

        #endregion
    }
}
