/*
 * Abstract base for looking up entities by path. Split breaks a path apart with the shared helper,
 * and Dispose is an empty hook for subclasses.
 */
using System.Collections.Generic;

namespace ZalviRo.TabularData.Metadata
{
    public abstract class EntitiesProvider : IEntitiesProvider
    {
        public abstract int MinLevel { get; }
        public abstract int MaxLevel { get; }
        public abstract IEntity FromPath(string path);
        public abstract IEnumerable<IEntity> GetEntities(string path);

        public virtual string[] Split(string path)
        {
            return ZalviRo.Data.Helper.SplitPath(path);
        }

        public virtual void Dispose()
        {
        }
    }
}
