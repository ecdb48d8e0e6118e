/*
 * Describes one entity field: name, encoded name, DDI type, length, scale, nullability, key status
 * and EDM type, with comparison and cloning.
 */
using DDIXLib;
using Microsoft.Data.Edm;
using System;

namespace ZalviRo.MS.OData.Metadata

{
    public interface IFieldInfo : IEquatable<IFieldInfo>, ICloneable
    {
        string EncodedName { get; }
        string Name { get; set; }
        DDI_DataTypes DdiType { get; set; }
        int Length { get; set; }
        int Scale { get; set; }
        bool Nullable { get; set; }
        bool IsKey();
        IEdmTypeReference Type { get; }
        /// <summary>
        /// By default, length and scale are ignored and a lazy type match is allowed.
        /// </summary>
        bool Equals(IFieldInfo other, bool ignoreNullable, bool ignoreKey, bool ignoreLengthAndScale = true, bool lazyTypeMatch = true);
        string ToString();
    }
}
