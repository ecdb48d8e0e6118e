/*
 * Identifies an entity by namespace and name, and nests a comparer so instances can serve as
 * dictionary or cache keys compared by value.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Common
{
    public class EntityNameSpaceAndName
    {
        public string NameSpace { get; set; }
        public string Name { get; set; }

        public class EntityNameSpaceAndNameEqualityComparer : IEqualityComparer<EntityNameSpaceAndName>
        {
            public bool Equals(EntityNameSpaceAndName x, EntityNameSpaceAndName y)
            {
                // Null and empty strings count as equal for both Name and NameSpace.
                if ((x.Name ?? string.Empty) == (y.Name ?? string.Empty))
                {
                    return (x.NameSpace ?? string.Empty) == (y.NameSpace ?? string.Empty);
                }

                return false;
            }

            public int GetHashCode(EntityNameSpaceAndName obj)
            {
                // XORs the two hashes; this agrees with Equals because nulls become empty strings
                // before hashing.
                return (obj.Name ?? string.Empty).GetHashCode() ^ (obj.NameSpace ?? string.Empty).GetHashCode();
            }
        }
    }
}
