/*
 * Event data carrying a deleted entity path and an optional numeric path type.
 */
using System;

namespace ZalviRo.MS.OData.OrmCache
{
    public class EntityPathDeletedArgs : EventArgs
    {
        public string Path { get; set; }

        public int? PathType { get; set; }
    }
}
