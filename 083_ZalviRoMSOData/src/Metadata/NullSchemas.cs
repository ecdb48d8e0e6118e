/*
 * Implements ISchemas as a store that keeps nothing. Both StoreEntity overloads and
 * StoreAssociations return without effect. Both getters return null rather than an empty list, so
 * callers must check for null. RemoveEntity throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using DDIXLib;


namespace ZalviRo.MS.OData.Metadata
{
    public class NullSchemas : ISchemas
    {
        public void StoreEntity(string nameSpace, string entityName, IEntityTypeInfo entityTypeInfo, ColumnsUpdateMode columnsUpdateMode)
        {
        }

        public void StoreEntity(string nameSpace, string entityName, IEntityTypeInfo entityTypeInfo,
            bool ignoreNullableAndKey = true, bool forceUpdateColumns = false)
        {
        }


        public void StoreAssociations(string nameSpace, IEntityTypeInfo entityTypeInfo)
        {
        }


        public IList<IEntityTypeInfo> GetEntitiesTypeInfo(string nameSpace)
        {
            return null;
        }

        public IList<IEntityTypeInfo> GetEntitiesTypeInfoEx(string nameSpace, GetSchemasMode mode)
        {
            return null;
        }


        public void RemoveEntity(string nameSpace, string entityName)
        {
            throw new NotImplementedException();
        }
    }
}
