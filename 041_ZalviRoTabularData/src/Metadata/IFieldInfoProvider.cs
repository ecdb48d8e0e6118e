/*
 * Supplies field metadata, either for an entity object or looked up by path.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.TabularData.Metadata
{
    public interface IFieldInfoProvider : IDisposable
    {
        IFieldInfo[] InternalGetFields(IEntity entity);
        IEnumerable<IFieldInfo> GetFields(string path);
    }
}
