/*
 * Stores, lists and removes entity type metadata per namespace, with GetSchemasMode flags
 * narrowing what the Ex listing returns.
 */
using ZalviRo.MS.OData.Data.Caching;
using System;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Metadata
{
    /// <summary>
    /// Bits combine with OR; Zero, Default and All share value 0, so no filter bit is set.
    /// </summary>
    [Flags]
    public enum GetSchemasMode
    {
        Zero = 0,
        Default = Zero,
        All = Zero,
        ExcludeEntityFields=1,
        OnlyUsingCachingRules = 2,
        OnlyDbEnabled = 4
    }

    public interface ISchemas
    {
        void StoreEntity(string nameSpace, string entityName,
            IEntityTypeInfo entityTypeInfo, ColumnsUpdateMode columnsUpdateMode);

        /// <summary>
        /// In this overload, nullability and keys are ignored by default and column updates are not
        /// forced.
        /// </summary>
        void StoreEntity(string nameSpace, string entityName,
            IEntityTypeInfo entityTypeInfo, bool ignoreNullableAndKey = true, bool forceUpdateColumns = false);

        void StoreAssociations(string nameSpace, IEntityTypeInfo entityTypeInfo);
        IList<IEntityTypeInfo> GetEntitiesTypeInfo(string nameSpace);

        IList<IEntityTypeInfo> GetEntitiesTypeInfoEx(string nameSpace, GetSchemasMode mode);
        void RemoveEntity(string nameSpace, string entityName);
    }
}
