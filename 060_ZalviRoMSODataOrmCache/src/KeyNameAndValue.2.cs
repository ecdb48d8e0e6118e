/*
 * Name/value pair used to describe the lookup keys in not-found errors, optionally tagged with the
 * entity type the key belongs to. The generic subclass sets that type from its type argument.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq.Expressions;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.OrmCache
{
    internal class KeyNameAndValue
    {
        public Type EntityType { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }

        public override string ToString()
        {
            string result;
            if (null == EntityType)
            {
                result = string.Empty;
            }
            else
            {
                result = EntityType.Name + ".";
            }
            
            // For example, a Machine key Name with value "HOST" gives "Machine.Name=HOST"; without
            // a type the prefix is dropped, and a null value prints as "<null>".
            return result + Name + "=" + (Value == null ? "<null>" : Value.ToString());
        }
    }

    internal class KeyNameAndValue<T> : KeyNameAndValue 
    {
        public KeyNameAndValue()
        {
            EntityType = typeof(T);
        }
    }
}
