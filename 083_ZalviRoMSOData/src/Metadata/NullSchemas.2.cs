/*
 * Implements ISchemas with no storage. Every store and remove call returns at once, and both
 * lookup methods return null rather than an empty list, so callers must handle null as "no
 * entities".
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Metadata
{
	/// <summary>
	/// Class will be useful for early test/dev when there is no persistence at all
	/// </summary>
	public class NullSchemas : ISchemas
	{
		public void StoreEntity(string nameSpace, string entityName, IEntityTypeInfo entityTypeInfo, ColumnsUpdateMode columnsUpdateMode)
		{
		}

		public void StoreEntity(string nameSpace, string entityName, IEntityTypeInfo entityTypeInfo, bool ignoreNullableAndKey = true, bool forceUpdateColumns = false)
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
		}
	}
}
