using System.Collections.Generic;

namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// Base class for objects which determine if a user has permissions to retrieve them from the database.
    /// </summary>
    public class SecuredObject : ISecuredObject, IInternalSecuredObject
    {
        /// <summary>
        /// Secured object type.
        /// </summary>
        public ObjectType ObjectType
        {
            // Only code inside this assembly can set the type; external callers see it as
            // read-only.
            get;
            internal set;
        }

        /// <summary>
        /// Permisions are only able to determine if an item has read access. In other cases this function
        /// returns true and the particular object manages determenining if a user can see the item.
        /// </summary>
        /// <param name="permissions">permission to check.</param>
        /// <returns></returns>
        public virtual bool HasLegacyAccess(IPermissions permissions)
        {
            // The base type always grants. Types that can decide read access themselves override
            // this.
            return true;
        }

        /// <summary>
        /// Equality comparer.
        /// </summary>
        public IEqualityComparer<ISecuredObject> EqualityComparer
        {
            get
            {
                return _equalityComparer;
            }
        }

        /// <summary>
        /// Internal implementation of equality comparer for objects of this type.
        /// </summary>
        internal class EqualityComparerImpl : IEqualityComparer<ISecuredObject>
        {
            /// <summary>
            /// Returns true if two objects are the same object.
            /// </summary>
            /// <param name="x">first object.</param>
            /// <param name="y">second object.</param>
            /// <returns></returns>
            public virtual bool Equals(ISecuredObject x, ISecuredObject y)
            {
                // A null on either side never compares equal, not even two nulls.
                if (x == null || y == null)
                {
                    return false;
                }

                // Equality looks at ObjectType only. Any two secured objects of the same type are
                // interchangeable as set or dictionary keys.
                return x.ObjectType == y.ObjectType;
            }

            /// <summary>
            /// Returns a hash code for an object.
            /// </summary>
            /// <param name="obj">object to return hash code for.</param>
            /// <returns></returns>
            public virtual int GetHashCode(ISecuredObject obj)
            {
                if (obj == null)
                {
                    // Null hashes to 0. This is harmless because Equals never treats null as equal
                    // to anything.
                    return 0;
                }

                // The hash comes from ObjectType alone, which keeps it consistent with Equals
                // above.
                return obj.ObjectType.GetHashCode();
            }
        }

        /// <summary>
        /// Equality comparer member which can be used to compare instances of object types together.
        /// </summary>
        private static IEqualityComparer<ISecuredObject> _equalityComparer = new EqualityComparerImpl();
    }
}
