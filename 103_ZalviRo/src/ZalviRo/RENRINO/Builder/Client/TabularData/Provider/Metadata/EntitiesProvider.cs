/*
 * Lists metadata entities in a hierarchy of projects, queries and query parameters. An empty path
 * enumerates every configured project and rebuilds the provider's alias-to-project-path map as it
 * goes; a configured directory expands into one entity per .wfv file in it. A non-empty path is
 * resolved through Entity.FromPath, and that entity's children are listed. Because the method is
 * an iterator, the alias map is complete only once the caller has enumerated to the end, which
 * Entity.FromPath relies on when it materializes the list.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Config;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using ZalviRo.Data;
using ZalviRo.TabularData.Metadata;
using d7vnrtEXLib;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
    internal class EntitiesProvider : ZalviRo.TabularData.Metadata.EntitiesProvider
    {
        private bool _disposed;

        public Provider Provider { get; internal set; }

        public EntitiesProvider()
        {
        }

        public EntitiesProvider(Provider provider)
        {
            Provider = provider;
        }

        ~EntitiesProvider()
        {
            Dispose();
        }

        public override IEntity FromPath(string path)
        {
            return Entity.FromPath(Provider, path);
        }

        public override IEnumerable<IEntity> GetEntities(string path)
        {
            if
            (
                string.IsNullOrWhiteSpace(path)
            )
            {
                // Clearing first drops aliases of projects that are no longer configured. The map
                // then fills lazily as each entity is yielded.
                Provider.MapAliasToProjectPath.Clear();

                var configuration = Provider.Config as Config.Configuration;
                var projects = configuration.Projects;
                foreach
                (
                    var kvp in projects
                )
                {
                    var projectPath = kvp.Value;
                    // File.GetAttributes throws for a configured path that does not exist, which
                    // ends the enumeration at that project.
                    if
                    (
                        (File.GetAttributes(projectPath) & FileAttributes.Directory) == FileAttributes.Directory
                    )
                    {
                        // Directory.GetFiles is called without a search option, so only .wfv files
                        // directly inside the directory are listed.
                        var files = Directory.GetFiles(projectPath,
                                                       "*.wfv");
                        foreach (var file in files)
                        {
                            // Entities from a directory are named by the project's cached display
                            // name, not by the configuration key. Two files with the same display
                            // name therefore share one alias, and the later file overwrites the
                            // earlier one in the map.
                            var entity = Entity.FromProjectPath(provider: Provider,
                                                                            projectPath: file);
                            Provider.MapAliasToProjectPath[Helper.RemoveDelimiter(entity.Path)] = file;

                            yield return entity;
                        }
                    }
                    else
                    {
                        // A configured single file is named by its configuration key instead.
                        var entity = Entity.FromProjectPath(provider: Provider,
                                                                        kvp: kvp);
                        Provider.MapAliasToProjectPath[Helper.RemoveDelimiter(entity.Path)] = projectPath;

                        yield return entity;
                    }
                }
            }
            else
            {
                var components = Helper.SplitPath(path);
                var componentsWithoutDelimiters = Helper.RemoveDelimiter(components);
                var entity = FromPath(path);
                // Final entities, such as parameters, yield nothing.
                if
                (
                    !entity.IsFinal
                )
                {
                    if
                    (
                        entity is ProjectEntity
                    )
                    {
                        var projectEntity = entity as ProjectEntity;
                        using (var project = Provider.ProjectProvider.GetProject(projectEntity.ProjectPath))
                        {
                            var queries = project.Queries;
                            try
                            {
                                foreach
                                (
                                    object item in queries
                                )
                                {
                                    // Each query becomes a QueryEntity holding only copied strings
                                    // before its COM object is released, so the yielded entity
                                    // keeps no reference to it.
                                    var query = item as IZalviRoPrjItemQueryBase;
                                    var entity2 = Entity.FromQuery(provider: Provider,
                                                                   projectEntity: projectEntity,
                                                                   project: project,
                                                                   query: query);

                                    if (System.Runtime.InteropServices.Marshal.IsComObject(query)) Marshal.FinalReleaseComObject(query);
                                    query = null;

                                    yield return entity2;
                                }
                            }
                            finally
                            {
                                // This runs when enumeration ends and also when the caller stops
                                // early (for example FirstOrDefault in Entity.FromPath), because
                                // disposing the iterator runs pending finally blocks. The project
                                // itself is disposed by the using block afterwards.
                                if (System.Runtime.InteropServices.Marshal.IsComObject(queries)) Marshal.FinalReleaseComObject(queries);
                                queries = null;
                            }
                        }
                    }
                    else if
                    (
                        entity is QueryEntity
                    )
                    {
                        // A query has exactly one child, its parameters entity, which is reached
                        // by appending the quoted "parameters" component to the path.
                        var entity2 = FromPath(path + ".\"parameters\"");

                        yield return entity2;
                    }
                }
            }
        }

        public override int MinLevel => 2;

        public override int MaxLevel => 3;

        /// <summary>
        /// Repeated calls only set the flag again, and every call still reaches base.Dispose.
        /// </summary>
        public override void Dispose()
        {
            if
            (
                !_disposed
            )
            {
                _disposed = true;
            }

            base.Dispose();
        }
    }
}
