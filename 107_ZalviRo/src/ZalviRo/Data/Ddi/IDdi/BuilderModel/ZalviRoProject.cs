using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using ZalviRo.dordelix.Strings;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel
{
    /// <summary>
    /// The builder model: a report project opened through the report engine, whose queries are
    /// exposed as tables. The model is reopened when its file changes.
    /// </summary>
    internal class ZalviRoProject
    {
        private readonly string _user;
        private readonly SecureString _pwd;
        private readonly string _externallyAuth;
        private string _file;
        private DateTime _lastWrite;
        private d7vnrtEXLib.IZalviRoProject _project;

        public ZalviRoProject(string file, string user, SecureString pwd, string externallyAuth, string userId, uint clientProcessID, uint clientThreadID)
        {
            _user = user;
            _pwd = pwd;
            _externallyAuth = externallyAuth;
            _project = new d7vnrtEXLib.CnDvnrtEXO().GetProject();
            _project.GetSetOption(d7vnrtEXLib.tagZalviRoProjectGetSetOptions.SetClientProcessAndThreadIDs, new[] { clientProcessID, clientThreadID }, null);
            Load(file);
        }

        private void Load(string file)
        {
            _project.Open(file);
            string pwd = _pwd == null ? string.Empty : _pwd.ToNonSecureString();
            if (_externallyAuth != null)
                _project.SetLoginEx(string.Empty, _user, pwd, _externallyAuth);
            else
                _project.SetLogin(string.Empty, _user, pwd);
            _file = file;
            _lastWrite = File.GetLastWriteTimeUtc(file);
        }

        /// <summary>Reopens the model when another file is configured or the file was written since; true when reloaded.</summary>
        public bool CheckReloadModel(string file)
        {
            if (file == _file && File.GetLastWriteTimeUtc(file) == _lastWrite)
                return false;
            _project.Close();
            Load(file);
            return true;
        }

        private d7vnrtEXLib.IZalviRoPrjItemQueryBase2 GetQuery(string queryName)
        {
            return (d7vnrtEXLib.IZalviRoPrjItemQueryBase2)_project.Queries[queryName];
        }

        /// <summary>The queries that run on the given data source (their native SQL's alias).</summary>
        public IEnumerable<ZalviRoQuery> GetProjectQueries(string datasource)
        {
            var queries = new List<ZalviRoQuery>();
            foreach (d7vnrtEXLib.IZalviRoPrjItemQueryBase2 query in _project.Queries)
            {
                object alias;
                query.GetNativeSQL(out alias, null);
                if (string.Equals(alias as string, datasource, StringComparison.OrdinalIgnoreCase))
                    queries.Add(new ZalviRoQuery { Name = query.Name, Description = query.Details });
            }
            return queries;
        }

        public IEnumerable<ZalviRoColumn> GetQueryColumns(string queryName)
        {
            var columns = new List<ZalviRoColumn>();
            foreach (d7vnrtEXLib.IZalviRoColumn column in GetQuery(queryName).Data.Data.Columns)
                columns.Add(new ZalviRoColumn { Name = column.Name, Description = column.Description, FieldType = (int)column.Type, FieldLen = column.Length, FieldDec = column.Decimal });
            return columns;
        }

        public string GetQueryNativeSQL(string queryName)
        {
            object alias;
            return GetQuery(queryName).GetNativeSQL(out alias, null);
        }

        /// <summary>The names of the model's queries.</summary>
        public IEnumerable<string> GetQueryNames()
        {
            foreach (d7vnrtEXLib.IZalviRoPrjItemQueryBase query in _project.Queries)
                yield return query.Name;
        }
    }
}
