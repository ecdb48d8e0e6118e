/*
 * Identifies an execution by user, namespace, entity and the text of its parameter values, and
 * supplies the comparer that makes such keys equal by content rather than by reference.
 */
using System.Collections.Generic;
using ZalviRo.MS.OData.Data.Caching;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions
{
    class PendingExecutionsKey
    {
        private static PendingExecutionsKeyEqualityComparer _equalityComparer = new PendingExecutionsKeyEqualityComparer();

        public static IEqualityComparer<PendingExecutionsKey> EqualityComparer
        {
            get { return PendingExecutionsKey._equalityComparer; }
        }

        public string User { get; set; }
        public string NameSpace { get; set; }
        public string Entity { get; set; }
        public string Parameters { get; set; }

        public PendingExecutionsKey(string user, string nameSpace, string entity, string parameters)
        {
            this.User = user;
            this.NameSpace = nameSpace;
            this.Entity = entity;
            this.Parameters = parameters;
        }

        public PendingExecutionsKey(string user, string nameSpace, string entity, IEntityParametersValues entityParametersValues)
        {
            this.User = user;
            this.NameSpace = nameSpace;
            this.Entity = entity;
            // Parameter values are captured as text once, at construction, so the key does not
            // change if the provider's values change later.
            this.Parameters = entityParametersValues.ToString();
        }

        private class PendingExecutionsKeyEqualityComparer : IEqualityComparer<PendingExecutionsKey>
        {
            public bool Equals(PendingExecutionsKey x, PendingExecutionsKey y)
            {
                // Compares all four strings ordinally; a null field matches only null.
                return
                    x.User == y.User &&
                    x.NameSpace == y.NameSpace &&
                    x.Entity == y.Entity &&
                    x.Parameters == y.Parameters;
            }

            public int GetHashCode(PendingExecutionsKey obj)
            {
                // Nulls hash as empty strings, so equal keys always hash alike. Because the fields
                // are combined with XOR, swapping values between fields gives the same hash, which
                // Equals still tells apart.
                return
                    (obj.User ?? string.Empty).GetHashCode() ^
                    (obj.NameSpace ?? string.Empty).GetHashCode() ^
                    (obj.Entity ?? string.Empty).GetHashCode() ^
                    (obj.Parameters ?? string.Empty).GetHashCode();
            }
        }
    }
}
