/*
 * Event data naming a deleted cache path and its optional path type.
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
