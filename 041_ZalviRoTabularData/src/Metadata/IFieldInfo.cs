using System;

namespace ZalviRo.TabularData.Metadata
{
    /// <summary>
    /// A column, attribut, property ... of an entity. Describes the type of the data.
    /// </summary>
    public interface IFieldInfo
    {
        /// <summary>
        /// The entity this field belongs to.
        /// </summary>
        IEntity Entity { get; }

        string Name { get; }
        string Comment { get; }

        /// <summary>
        /// The .NET type of the column.
        /// </summary>
        Type Type { get; }
        /// <summary>
        /// Length and Scale follow the source system's column definition.
        /// </summary>
        int Length { get; }
        int Scale { get; }

        /// <summary>
        /// Column flags as reported by the source system.
        /// </summary>
        bool Nullable { get; }
        bool IsKey { get; }
        bool IsNumeric { get; }
        bool IsDateTime { get; }
        bool IsDate { get; }
        bool IsTime { get; }

        /// <summary>
        /// Native type name (ie as the other system sees it or as a string that makes sens on the system)
        /// </summary>
        string TypeName { get; }
        /// <summary>
        /// .Net System.Type equivalent.
        /// </summary>
        string NativeTypeName { get; }

        /// <summary>
        /// Creates a copy of the underlying object.
        /// </summary>
        T Clone<T>() where T : FieldInfo, new();

        /// <summary>
        /// Text form of the field.
        /// </summary>
        string ToString();
    }
}
