/*
 * Defines the base of the provider's entities and the factories that build project, query and
 * parameters entities from a dotted path or from project data. FromPath splits the path at '.'
 * with '"' as the delimiter and chooses the entity by the number of components: one names a
 * project alias, two a query in that project, three the parameters of a query. The two-component
 * case goes back through EntitiesProvider.GetEntities, and the three-component case recurses into
 * FromPath for the query, so each deeper level is resolved through the one above it. Each entity
 * records a modification time, which its IsDirty compares against later.
 */
using System;
using System.Collections.Generic;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Config;
using ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects;
using ZalviRo.Data;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.Provider;
using d7vnrtEXLib;
using System.Linq;
using System.IO;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
    internal abstract class Entity : ZalviRo.TabularData.Metadata.Entity
    {
        public override abstract bool ContainsData { get; }
        public override abstract bool IsFinal { get; }
        public override abstract string ParametersPath { get; }

        public Entity(ZalviRo.TabularData.Provider.IProvider provider) : base(provider)
        {
        }

        #region Factory Methods

        public static Entity FromPath(ZalviRo.TabularData.Provider.IProvider provider, string path)
        {
            var components = Helper.SplitPath(path,
                                              '.',
                                              '"');
            var componentsWithoutDelimiters = Helper.RemoveDelimiter(components);
            var tdpProvider = provider as Provider;
            var configuration = (Config.Configuration)tdpProvider.Config;
            Entity result;

            switch (componentsWithoutDelimiters.Length)
            {
                case 3:
                    {
                        // Only "parameters" is accepted as a third component; any other third part
                        // throws.
                        if (componentsWithoutDelimiters[componentsWithoutDelimiters.Length - 1] != "parameters")
                        {
                            throw new Exception("Invalid path [" + path + "]");
                        }

                        // Rebuilds the query's path from the first two unquoted components and
                        // resolves it, so the parameters entity inherits the query's project path
                        // and modification time. For example, a path of Sales, Q1, parameters
                        // first resolves the query path built from Sales and Q1.
                        var newQueryPath = Helper.BuildPath(true,
                                                            new[] { componentsWithoutDelimiters[0],
                                                                    componentsWithoutDelimiters[1] });
                        var queryEntity = (QueryEntity)FromPath(provider: provider,
                                                                          path: newQueryPath);
                        result = new ParametersEntity(provider,
                                                                  queryEntity.ProjectPath,
                                                                  queryEntity.LastKnownModificationTimeUTC)
                        {
                            Path = Helper.BuildPath(true, componentsWithoutDelimiters),
                            Name = Helper.AddDelimiter("parameters"),
                            Comment = "Parameters for query " + Helper.BuildPath(components, 0, components.Length - 1)
                        };
                    }
                    break;
                case 2:
                    // The project's queries are listed lazily. FirstOrDefault stops at the first
                    // match, so queries after it are never read from the project.
                    var projectEntities = provider.EntitiesProvider.GetEntities(components[0]);
                    // Names are compared after stripping quotes, using ordinal string equality, so
                    // case must match.
                    var queryEntity2 = projectEntities
                        .Where
                        (
                            data => Helper.RemoveDelimiterIfNeeded(data.Name,
                                                                   '"') == componentsWithoutDelimiters[1]
                        )
                        .FirstOrDefault();
                    if
                    (
                        null == queryEntity2
                    )
                    {
                        throw new Exception("Query [" + componentsWithoutDelimiters[1] + "] was not found in Project [" + componentsWithoutDelimiters[0] + "]");
                    }

                    result = queryEntity2 as QueryEntity;
                    break;
                case 1:
                    // An alias missing from the map may only mean the map has not been filled yet,
                    // since it is cleared and refilled by a full listing. One full listing is
                    // therefore forced before giving up.
                    if
                    (
                        !tdpProvider.MapAliasToProjectPath.TryGetValue(key: componentsWithoutDelimiters[0],
                                                                         value: out var projectPath)
                    )
                    {
                        // ToList runs the iterator to its end, and that full run is what fills
                        // MapAliasToProjectPath for the retry below.
                        tdpProvider.EntitiesProvider.GetEntities(String.Empty)
                                   .ToList();  // Materialize all entities
                        if
                        (
                            !tdpProvider.MapAliasToProjectPath.TryGetValue(key: componentsWithoutDelimiters[0],
                                                                             value: out projectPath)
                        )
                        {
                            throw new Exception("Project [" + componentsWithoutDelimiters[0] + "] was not found (was this project renamed, moved or deleted?)");
                        }
                    }

                    // Path keeps the caller's text exactly as given, while Name is the last
                    // component without delimiters.
                    result = new ProjectEntity(provider,
                                                           projectPath,
                                                           Projects.Project.GetProjectModificationTimeUTC(componentsWithoutDelimiters[0]))
                    {
                        Path = path,
                        Name = componentsWithoutDelimiters[componentsWithoutDelimiters.Length - 1]
                    };
                    break;
                default:
                    throw new Exception("Invalid path [" + path + "]");
            }

            return result;
        }

        /// <summary>
        /// Builds the entity for a configured single-file project. Its path and name come from the
        /// configuration key, and its comment pairs the file name with the project's NameOut, which
        /// is why the project is opened here.
        /// </summary>
        public static Entity FromProjectPath(ZalviRo.TabularData.Provider.IProvider provider,
                                                         KeyValuePair<string, string> kvp)
        {
            var projectPath = kvp.Value;
            using (var project = ((Provider)provider).ProjectProvider.GetProject(projectPath))
            {
                return new ProjectEntity(provider,
                                                     projectPath,
                                                     Projects.Project.GetProjectModificationTimeUTC(projectPath))
                {
                    Path = Helper.AddDelimiter(kvp.Key),
                    Name = Helper.AddDelimiter(kvp.Key),
                    Comment = System.IO.Path.GetFileName(projectPath) + ", " + project.NameOut
                };
            }
        }

        /// <summary>
        /// Builds the entity for one .wfv file found in a configured directory. The name comes from
        /// the display-name cache, so the project is opened only on a cache miss or after its entry
        /// expires, and that display name becomes the alias used in paths.
        /// </summary>
        public static Entity FromProjectPath(ZalviRo.TabularData.Provider.IProvider provider,
                                                         string projectPath)
        {
            Provider tdpProvider = (Provider)provider;
            var projectProvider = tdpProvider.ProjectProvider;

            var cacheWFVToDisplayName = tdpProvider.CacheWFVToDisplayName;

            string displayName = cacheWFVToDisplayName.GetProjectDisplayName(projectProvider, projectPath);


            return new ProjectEntity(provider,
                                     projectPath,
                                     Projects.Project.GetProjectModificationTimeUTC(projectPath))
            {
                Path = Helper.AddDelimiter(displayName),
                Name = Helper.AddDelimiter(displayName),
                Comment = System.IO.Path.GetFileName(projectPath)
            };
        }

        /// <summary>
        /// Builds a query entity from an open project and a live query object. The query's name and
        /// details are copied into strings, so the caller can release the query immediately
        /// afterwards.
        /// </summary>
        public static Entity FromQuery(ZalviRo.TabularData.Provider.IProvider provider,
                                                   ProjectEntity projectEntity,
                                                   IProject project,
                                                   IZalviRoPrjItemQueryBase query)
        {
            var projectName = project.Name;
            // The project name is unquoted before being passed to BuildPath together with the
            // query name, matching the unquoted components that FromPath passes to it.
            var cleanedPath = Helper.RemoveDelimiterIfNeeded(projectEntity.Name,
                                                                    '"');
            var queryEntity = new QueryEntity(provider,
                                                          projectName,
                                                          project.LastModificationTimeUTC)
            {
                Path = Helper.BuildPath(true, new[] { cleanedPath, query.Name }),
                Name = Helper.AddDelimiter(query.Name),
                Comment = query.Details
            };

            return queryEntity;
        }

        #endregion
    }
}
