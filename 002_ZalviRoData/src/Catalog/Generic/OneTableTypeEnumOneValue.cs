/*
 * Pairs a Type with one Enum value; both can be changed after construction.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System;

    public class OneTableTypeEnumOneValue
    {
        public Type Type { get; set; }

        public Enum Value { get; set; }

        public OneTableTypeEnumOneValue(Type type, Enum value)
        {
            Type = type;
            Value = value;
        }
    }
}
