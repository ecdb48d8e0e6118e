/*
 * Holds DdiX's per-instance state in one Members object. This covers the host window handle and
 * quiet flag set through setInfo and setQuietMode, and the configuration name, loaded Config and
 * saved credentials that reconnectIfNeeded replays. It also holds the impersonation context that
 * RevertToSelf undoes, and the connection, command, reader and schema table of the current query,
 * which abortIntegration releases. DatasetColumn pairs a table name and column name with a
 * position.
 */
namespace ZalviRo.Data.Ddi.IDdi.AdoMD
{
    using global::Microsoft.AnalysisServices.AdomdClient;
    using ZalviRo.OAuth2.Client.Common;
    using System;
    using System.Data;
    using System.Security.Principal;

    partial class DdiX
    {
        private class Members : IDisposable
        {
            #region Attributes and accessors

            internal IntPtr _hwnd;
            internal bool quietMode;
            internal bool connected;
            internal string configurationName;
            internal Config config;
            internal string user;
            internal string pass;
            internal WindowsImpersonationContext impersonatedUser;
            internal AdomdConnection conn;
            internal AdomdCommand cmd;
            internal IDataReader adr;
            internal DataTable schema;
            internal bool powerBIMode;
            internal TokenData tokenData;
            internal string lastOAuth2AuthenticationUserTABRefreshToken;

            #endregion Attributes and accessors

            #region Interface implementations : IDisposable

            public virtual void Dispose()
            {
                dispose(true);
            }

            private void dispose(bool disposing)
            {
            }

            #endregion Interface implementations : IDisposable
        }

        public class DatasetColumn
        {
            public string TableName { get; set; }
            public string ColumnName { get; set; }
            public int Position { get; set; }
        }
    }
}
