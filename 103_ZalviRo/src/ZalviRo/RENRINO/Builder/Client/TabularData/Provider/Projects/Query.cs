/*
 * Wraps one named query of an open project, fills its parameters from a name-to-value map and
 * hands itself to a data reader. Expiry is delegated to the owning project's modification check,
 * so a query goes stale once the project file is rewritten. Other members forward to the COM
 * query. Dispose releases only the query and leaves the project to its owner.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects
{
    internal class Query : IQuery
    {
        private IProject                        _project;
        private d7vnrtEXLib.IZalviRoPrjItemQueryBase _query;
        private bool                            _disposed;

        internal Query(IProject project, string queryName)
        {
            _project = project;
            // The name is resolved once, through the project's query collection.
            _query = project.Queries[queryName];
        }

        public bool HasExpired()
        {
            return _project.WasModifiedSinceLoaded();
        }

        public DbDataReader CreateDataReader(IDictionary<string, string> mapParamValue)
        {
            // A null map skips parameter assignment entirely; the reader is still created and sees
            // the query's current values.
            if (mapParamValue != null)
            {
                // Index 0 is passed to the indexer to get the parameter collection.
                d7vnrtEXLib.IZalviRoParameters parameters = _query[0];
                if (parameters != null)
                {
                    try
                    {
                        for (int parametersNdx = 0; parametersNdx < parameters.Count; parametersNdx++)
                        {
                            d7vnrtEXLib.IZalviRoParameter parameter = parameters[parametersNdx];
                            // Parameters absent from the map keep their existing values, and names
                            // are matched with the dictionary's own comparer. Example: the map
                            // {Region: North} sets only the parameter named Region.
                            if (mapParamValue.TryGetValue(parameter.Name, out string value))
                            {
                                try
                                {
                                    parameter.Value = value;
                                }
                                catch (Exception)
                                {
                                    // The parameter is released before the rethrow, and the outer
                                    // finally still releases the collection.
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(parameter)) Marshal.FinalReleaseComObject(parameter);
                                    throw;
                                }
                            }

                            // Each parameter wrapper is released after use, whether or not it was
                            // assigned.
                            if (System.Runtime.InteropServices.Marshal.IsComObject(parameter)) Marshal.FinalReleaseComObject(parameter);
                            parameter = null;
                        }
                    }
                    finally
                    {
                        if (System.Runtime.InteropServices.Marshal.IsComObject(parameters)) Marshal.FinalReleaseComObject(parameters);
                        parameters = null;
                    }
                }
            }

            return new QueryDataReader(this);
        }

        public d7vnrtEXLib.IZalviRoSqlBase Data => _query.Data;

        public string DefaultDestination => _query.DefaultDestination;

        public string Details => _query.Details;

        public d7vnrtEXLib.IZalviRoSqlBase GetData2(bool ensureQuietMode)
        {
            return _query.GetData2(ensureQuietMode);
        }

        public string GetXML()
        {
            return _query.GetXML();
        }

        public string Name => _query.Name;

        public string NameOut => _query.NameOut;

        public void SaveXML(string FileName)
        {
            _query.SaveXML(FileName);
        }

        public d7vnrtEXLib.tagZalviRoProjectItemType Type => _query.Type;

        public bool Visible => _query.Visible;

        public d7vnrtEXLib.ZalviRoParametersXO this[int WndParent] => _query[WndParent];

        // ReSharper disable once InconsistentNaming
        public int ODataCacheDelay => _query.ODataCacheDelay;

        // ReSharper disable once InconsistentNaming
        public int ODataCacheDelayUnit => _query.ODataCacheDelayUnit;

        // ReSharper disable once InconsistentNaming
        public int ODataCacheMode => _query.ODataCacheMode;

        // ReSharper disable once InconsistentNaming
        public bool ODataEnabled => _query.ODataEnabled;

        // ReSharper disable once InconsistentNaming
        public bool ODataGlobalCache => _query.ODataGlobalCache;

        public void Dispose()
        {
            if (!_disposed)
            {
                // Idempotent; the project is not disposed here because it is shared with its
                // owner.
                _disposed = true;

                if (_query != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(_query)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_query);
                    _query = null;
                }
            }
        }
    }
}
