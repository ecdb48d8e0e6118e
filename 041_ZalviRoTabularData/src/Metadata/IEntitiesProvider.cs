using System;
using System.Collections.Generic;

namespace ZalviRo.TabularData.Metadata
{
    /// <summary>
    /// Resolves entity paths into entities and describes how paths are split into levels.
    /// </summary>
    public interface IEntitiesProvider : IDisposable
    {
        /// <summary>
        /// Gets an entity from a path. Property must not be negative.
        /// Properties can be null excepted MinLevel (if any property is null then the whole path is null).
        /// </summary>
        IEntity FromPath(string path);

        /// <summary>
        /// Gets a list of entities that match the specified criteria.
        /// </summary>
        /// <param name="path">Partial definition of an entity.</param>
        /// <returns>A list of entities that match the partial definition specified by the
        /// path parameter. An empty array is returned if no entity match the specified criteria.
        /// <see cref="IEntity"/>
        /// As a convention a provider should return a list of entities including parameters and key values, which is
        /// important for the RowsProvider because we need a fully qualified entity in order to access the data.
        /// </returns>
        IEnumerable<IEntity> GetEntities(string path);

        /// <summary>
        /// Splits a path into its parts.
        /// </summary>
        string[] Split(String path);

        /// <summary>
        /// Number of dots used to define an entity, including the parameters part.
        /// </summary>
        int MinLevel { get; }

        /// <summary>
        /// Maximum number of dots or levels in an entity name.
        /// </summary>
        int MaxLevel { get; }
    }
}
