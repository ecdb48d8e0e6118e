/*
 * Wraps a caching entities provider so that a project's cached entity list is dropped once the
 * project file's write time moves past the one first seen. GetEntities is the only member with
 * logic of its own; the rest forward to the wrapped provider. Write times are kept per first path
 * segment, case-insensitively, for the life of the instance.
 */
using System;
using System.Collections.Generic;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using ZalviRo.Data;
using ZalviRo.TabularData.Caching.Metadata;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider
{
    /// <summary>
    /// Not thread-safe.
    /// </summary>
    internal class RENRINOCachingEntitiesProvider : IEntitiesProvider, ICachingEntitiesProvider
    {
        private Provider                       _renrinoProvider;
        private IEntitiesProvider              _entitiesProvider;
        /// <summary>
        /// The key is the first segment as Split returns it, delimiter included; the value is the
        /// newest write time seen.
        /// </summary>
        private Dictionary<string, DateTime>   _mapProjectPathToLastKnownModificationTimeUTC = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
        private bool                           _disposed;

        public RENRINOCachingEntitiesProvider(Provider renrinoProvider, IEntitiesProvider entitiesProvider)
        {
            // This check lets GetEntities and RemoveEntitiesListFromCache cast without failing.
            if (!(entitiesProvider is ICachingEntitiesProvider))
            {
                throw new ArgumentException($"The provided {nameof(entitiesProvider)} must be of type ICachingEntitiesProvider", nameof(entitiesProvider));
            }

            _renrinoProvider      = renrinoProvider;
            _entitiesProvider = entitiesProvider;
        }

        /// <inheritdoc/>
        public IEntity FromPath(string path)
        {
            return _entitiesProvider.FromPath(path);
        }

        /// <inheritdoc/>
        public IEnumerable<IEntity> GetEntities(string path)
        {
            string     [] pathSegments       = Split(path);
            string     [] pathSegmentsNoDelim= ZalviRo.Data.Helper.RemoveDelimiter(pathSegments);

            // Only single-segment, non-blank paths that name a project are checked; the root and
            // deeper paths go straight to the wrapped provider.
            if (pathSegmentsNoDelim.Length == 1 && !String.IsNullOrWhiteSpace(pathSegmentsNoDelim[0]))
            {
                //make sure the query folder has at least been visited;
                //this is necessary for us to know the fully qualified path
                //of the .bwp file rather then a relative one
                _renrinoProvider.EntitiesProvider.GetEntities(String.Empty);
                
                //see if the project file has changed
                string   fqProjectPath = _renrinoProvider.MapAliasToProjectPath[pathSegmentsNoDelim[0]];
                // The alias lookup just above throws KeyNotFoundException if visiting the root did
                // not register this alias.
                DateTime currentLastModificationTimeUTC = Projects.Project.GetProjectModificationTimeUTC(fqProjectPath);
                DateTime lastKnownModificationTimeUTC;

                // The first visit records the current time as the baseline, so nothing is evicted
                // on that visit.
                if (!_mapProjectPathToLastKnownModificationTimeUTC.TryGetValue(pathSegments[0], out lastKnownModificationTimeUTC))
                {
                    lastKnownModificationTimeUTC = currentLastModificationTimeUTC;
                    _mapProjectPathToLastKnownModificationTimeUTC[pathSegments[0]] = lastKnownModificationTimeUTC;
                }

                // Example: the baseline is 10:00 and the file is rewritten at 10:05, so the
                // baseline moves to 10:05 and this path's cached list is removed; the wrapped
                // provider below then rebuilds it.
                if (currentLastModificationTimeUTC > lastKnownModificationTimeUTC)
                {
                    _mapProjectPathToLastKnownModificationTimeUTC[pathSegments[0]] = currentLastModificationTimeUTC;
                    ((ICachingEntitiesProvider)_entitiesProvider).RemoveEntitiesListFromCache(path);
                }
            }

            return _entitiesProvider.GetEntities(path);
        }

        /// <inheritdoc/>
        public string [] Split(string path)
        {
            return _entitiesProvider.Split(path);
        }

        /// <inheritdoc/>
        public int MinLevel
        {
            get { return _entitiesProvider.MinLevel; }
        }

        /// <inheritdoc/>
        public int MaxLevel
        {
            get { return _entitiesProvider.MaxLevel; }
        }

        /// <inheritdoc/>
        public void RemoveEntitiesListFromCache(string path)
        {
            ((ICachingEntitiesProvider)_entitiesProvider).RemoveEntitiesListFromCache(path);
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                // Disposes the wrapped provider; the inner Provider is not disposed here.
                _entitiesProvider.Dispose();
            }
        }

    }
}
