/*
 * Supplies the field list for a path's entity by reading it from the live project. For a query, it
 * opens the project, fetches the query's data quietly and turns each result column into a field.
 * For a parameters entity, it reads the query's parameter list instead, and any other entity, such
 * as a project, has no fields. Each COM object taken from the project is released in finally
 * blocks, innermost first, before the project itself is disposed by its using block.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZalviRo.TabularData.Metadata;
using ZalviRo.Data;
using System.Linq;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
    internal class FieldInfoProvider : ZalviRo.TabularData.Metadata.IFieldInfoProvider
    {
        private bool _disposed;

        internal Provider Provider { get; set; }

        public FieldInfoProvider()
        {
        }

        public FieldInfoProvider(Provider provider)
        {
            Provider = provider;
        }

        public IEnumerable<IFieldInfo> GetFields(string path)
        {
            // Each call resolves the path to a fresh entity through Entity.FromPath and returns
            // that entity's Fields.
            return Entity.FromPath(provider: Provider,
                                                     path: path).Fields;
        }

        public IFieldInfo[] InternalGetFields(IEntity entity)
        {
            // An IEntity of another type gives null here and falls through to the empty result.
            // The entity itself must not be null, because its Path is read first.
            var tdpDataEntity = entity as Entity;

            // The path must have at least two components, because cleanedComponents[1] is the
            // query name.
            var cleanedComponents = Helper.RemoveDelimiter(Helper.SplitPath(entity.Path,
                                                                                         '.',
                                                                                         '"'));
            if (tdpDataEntity is QueryEntity)
            {
                var queryEntity = tdpDataEntity as QueryEntity;

                using (var project = Provider.ProjectProvider.GetProject(queryEntity.ProjectPath))
                {
                    var queries = project.Queries;
                    try
                    {
                        // The query is looked up by its name without quotes; for example, a path
                        // of Sales and Q1 uses the key Q1.
                        var query = queries[cleanedComponents[1]];

                        // The query's data is fetched only to read its columns, with
                        // ensureQuietMode set to true.
                        var source = query.GetData2(ensureQuietMode: true);
                        var data = source.Data;
                        var columns = data.Columns;

                        try
                        {
                            var fields = new List<IFieldInfo>();

                            // Starts as null; FromIZalviRoColumn creates the set and shares it
                            // through ref, so duplicate headings get numbered suffixes across the
                            // whole query.
                            ISet<string> existingFieldNames = null;

                            for (int i = 0; i < columns.Count; i++)
                            {
                                var column = columns[i];

                                var field = FieldInfo.FromIZalviRoColumn(entity,
                                                                     column: column,
                                                                     existingFieldNames: ref existingFieldNames);
                                fields.Add(field);

                                // Each column is released right after its field is built, since
                                // the field keeps only copied values.
                                if (System.Runtime.InteropServices.Marshal.IsComObject(column)) Marshal.FinalReleaseComObject(column);
                                column = null;
                            }

                            // The finally block below still runs after this return, releasing the
                            // data objects before the array reaches the caller.
                            return fields.ToArray();
                        }
                        finally
                        {
                            if (System.Runtime.InteropServices.Marshal.IsComObject(columns)) Marshal.FinalReleaseComObject(columns);
                            columns = null;
                            if (System.Runtime.InteropServices.Marshal.IsComObject(data)) Marshal.FinalReleaseComObject(data);
                            data = null;
                            if (System.Runtime.InteropServices.Marshal.IsComObject(source)) Marshal.FinalReleaseComObject(source);
                            source = null;
                            if (System.Runtime.InteropServices.Marshal.IsComObject(query)) Marshal.FinalReleaseComObject(query);
                            query = null;
                        }
                    }
                    finally
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(queries)) Marshal.FinalReleaseComObject(queries);
                        queries = null;
                    }
                }
            }
            else if (tdpDataEntity is ParametersEntity)
            {
                var parametersEntity = tdpDataEntity as ParametersEntity;

                using (var project = Provider.ProjectProvider.GetProject(parametersEntity.ProjectPath))
                {
                    var queries = project.Queries;
                    try
                    {
                        var query = queries[cleanedComponents[1]];

                        var parameters = query[0];
                        try
                        {
                            var fields = new List<IFieldInfo>();

                            for (int i = 0; i < parameters.Count; i++)
                            {
                                var parameter = parameters[i];

                                var field = FieldInfo.FromIZalviRoParameter(entity,
                                                                        parameter: parameter);
                                fields.Add(field);

                                if (System.Runtime.InteropServices.Marshal.IsComObject(parameter)) Marshal.FinalReleaseComObject(parameter);
                                parameter = null;
                            }

                            return fields.ToArray();
                        }
                        finally
                        {
                            if (System.Runtime.InteropServices.Marshal.IsComObject(parameters)) Marshal.FinalReleaseComObject(parameters);
                            parameters = null;
                            if (System.Runtime.InteropServices.Marshal.IsComObject(query)) Marshal.FinalReleaseComObject(query);
                            query = null;
                        }
                    }
                    finally
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(queries)) Marshal.FinalReleaseComObject(queries);
                        queries = null;
                    }
                }
            }

            // Reached for project entities and for any entity that is neither a query nor a
            // parameters entity.
            return new FieldInfo[0];
        }

        /// <summary>
        /// This class holds no resources of its own, so disposing only sets the flag.
        /// </summary>
        public virtual void Dispose()
        {
            if
            (
                !_disposed
            )
            {
                _disposed = true;
            }
        }
    }
}
