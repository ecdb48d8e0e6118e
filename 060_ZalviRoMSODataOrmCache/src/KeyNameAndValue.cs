/*
 * Holds one key name and value, optionally tagged with an entity type, used by Schemas to describe
 * not-found lookups.
 */
using System;

namespace ZalviRo.MS.OData.OrmCache
{
    internal class KeyNameAndValue
    {
        public Type EntityType { get; set; }

        public string Name { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            // This yields e.g. "NameSpace.Name=Sales", or "Name=<null>" when neither a type nor a
            // value is set.
            string toString = EntityType == null ? String.Empty : EntityType.Name + ".";
            toString += Name + "=" + (Value == null ? "<null>" : Value.ToString());
            return toString;
        }
    }

    internal class KeyNameAndValue<T> : KeyNameAndValue
    {
        public KeyNameAndValue()
        {
            // The generic form fixes EntityType from its type argument at construction.
            EntityType = typeof(T);
        }
    }
}
