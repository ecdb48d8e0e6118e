using System.Collections.Generic;

namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// Base for secured objects; equality is by ObjectType alone.
    /// </summary>
    public class SecuredObject : ISecuredObject, IInternalSecuredObject
    {
        public ObjectType ObjectType { get; internal set; }

        /// <summary>
        /// Checks the access on the (synctatically) legacy security. IE "menu alias" and "datasets".
        /// By default it returns always true, and then only the actual "folder" object checks the access that "normally" depends on userid, usergroups and/or menu alias
        /// </summary>
        /// <param name="permissions">Permissions instance</param>
        /// <returns>It's implented on the derived classes. By default returns true.</returns>
        /// 
        public virtual bool HasLegacyAccess(IPermissions permissions)
        {
            return true;
        }

        internal class EqualityComparerImpl : IEqualityComparer<ISecuredObject>
        {
            #region IEqualityComparer<ISecuredObject> Members

            public virtual bool Equals(ISecuredObject x, ISecuredObject y)
            {
                // Any null operand, including both null, compares unequal.
                if (null == x || null == y)
                {
                    return false;
                }
                return x.ObjectType == y.ObjectType;
            }

            public virtual int GetHashCode(ISecuredObject obj)
            {
                if (null == obj)
                {
                    return 0;
                }

                int hashCode;

                hashCode = obj.ObjectType.GetHashCode();
                return hashCode;
            }

            #endregion

        }

        private static IEqualityComparer<ISecuredObject> _equalityComparer = new EqualityComparerImpl();
        /// <summary>
        /// Instance property returning a shared static comparer, the same object for every
        /// instance.
        /// </summary>
        public IEqualityComparer<ISecuredObject> EqualityComparer
        {
            get
            {
                return _equalityComparer;
            }
        }

    }
}
