using System;

namespace ZalviRo.Linq.Dynamic
{
    /// <summary>
    /// A field definition defines a field with a given name and type
    /// </summary>
    public interface IFieldDefinition
    {
        /// <summary>
        /// Name of the field as it appears in the source data.
        /// </summary>
        string FieldName { get; }

        /// <summary>
        /// Value type that members generated for this field will carry.
        /// </summary>
        Type FieldType { get; }

        string ToString();
    }
}
