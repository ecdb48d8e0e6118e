using System;
using System.Collections.Generic;
using DDIXLib;
using System.Data.OleDb;
using System.Data;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security.Principal;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.Common;

using ZalviRo.Data.Ddi.IDdi.OleDb;
using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.AssemblyResolver;
using ZalviRo.dordelix.Strings;
using ZalviRo.dordelix.Security.Principal;
using ZalviRo.dordelix.Environment;
using ZalviRo.dordelix.Xml;

namespace ZalviRo.Data.Ddi.IDdi.OleDb
{    
    [ComVisible(true)]
    [Guid("A2FE803A-38EF-4091-89EA-C96D13AA75B2")]
    [ComDefaultInterface(typeof(DDIXLib.IDdi))]
    public class DdiX : DdiXImplHelper, DDIXLib.IDdi
    {
        #region Private members
        private class Members : IDisposable
        {
            public bool quietMode;

            public string configurationName;
            public Config config;
            public string user;
            public string pass;

            public System.Security.Principal.WindowsImpersonationContext impersonatedUser;

            public System.Data.OleDb.OleDbConnection conn;
            public System.Data.OleDb.OleDbCommand cmd;
            public System.Data.OleDb.OleDbDataReader adr;

            public DataTable schema;

            #region IDisposable Members

            public virtual void Dispose()
            {
                dispose(true);
            }

            private void dispose(bool disposing)
            {
            }

            #endregion
            public bool connected = true;
        }

        private Members m = new Members();

        #endregion

        #region constructors
        public DdiX()
        {
        }
        #endregion

        #region implementations of the generic parts of this driver

        protected override void abortIntegration()
        {
            if (m.schema != null)
            {
                m.schema.Dispose();
                m.schema = null;
            }

            if (m.adr != null)
            {
                m.adr.Close();
                m.adr.Dispose();
                m.adr = null;
            }

            if (m.cmd != null)
            {
                m.cmd.Dispose();
                m.cmd = null;
            }
        }

        protected override DataTable buildCurrentSelectSchema()
        {
            return m.schema;
        }

        protected override void connect(string ConfigurationName, string User, string Password)
        {
            // reset the locale to the user standard.
            using (new SetResetCultureInfo())
            {

                if (m.configurationName != ConfigurationName)
                    this.m.config = null;
                m.configurationName = ConfigurationName;
                m.user = ZalviRo.dordelix.Strings.Helper.EmptyIfNull(User).Trim();
                m.pass = ZalviRo.dordelix.Strings.Helper.EmptyIfNull(Password);

                loadConfig();

                // Build connectionstring
                var connectionString = this.m.config.ConnectionString;
                var parser = new ConnectionStringParser(connectionString);
                if (m.user == string.Empty && m.pass == string.Empty && this.m.config.RememberPassword)
                {
                    parser.CurrentUser = this.m.config.DefaultUser;
                    parser.CurrentPassword = this.m.config.DefaultPass;
                }
                else
                {
                    parser.CurrentUser = User;
                    parser.CurrentPassword = Password;
                }
                connectionString = parser.CurrentConnectionString;

                if (!string.IsNullOrEmpty(User) && this.m.config.ImpersonateUser)
                {
                    this.Impersonate(User, Password);
                }

                m.conn = new System.Data.OleDb.OleDbConnection(connectionString);
                m.conn.Open();
            }
        }

        protected override void disconnect()
        {
            if (m.conn != null)
            {
                m.conn.Dispose();
                m.conn = null;
            }

            this.RevertToSelf();
        }

        protected override bool firstData(string SQL)
        {
            // abort any select, if any.
            abortIntegration();

            // reset the locale to the user standard.
            using (new SetResetCultureInfo())
            {
                // reconnect if needed...
                reconnectIfNeeded();

                // Trace?
                if (this.m.config.TraceMDX)
                {
                    ZalviRo.dordelix.Misc.Helper.OutputDebugString(SQL + System.Environment.NewLine);
                }

                // execute a new command.
                m.cmd = new System.Data.OleDb.OleDbCommand(SQL, m.conn);
                try
                {
                    m.adr = m.cmd.ExecuteReader();
                }
                catch (NullReferenceException)
                {
                    return false;
                }

                // copy the schema table
                DataTable schema = m.adr.GetSchemaTable();

                // Make the columns of schema writable, in order to modify the schema later.
                for (int i = 0; i < schema.Columns.Count; i++)
                {
                    schema.Columns[i].ReadOnly = false;
                }

                m.schema = schema;
                // modify the schema with more appropriate types.
                for (int i = 0; i < this.getFieldCount(); i++)
                {
                    var row = m.schema.Rows[i];
                    object olddbType = row["ProviderType"];
                    if (System.DBNull.Value != olddbType)
                    {
                        var oleDbType = (OleDbType)olddbType;
                        if (oleDbType == OleDbType.Variant && m.config.TreatObjectDataAsFloat)
                        {
                            row["ProviderType"] = System.Data.SqlDbType.Float;
                            row["ColumnSize"] = 15;
                        }
                        else
                        {
                            System.Data.SqlDbType newDbType;
                            try
                            {
                                newDbType = ZalviRo.dordelix.Misc.Converter.OleDbTypeToSqlDbType(oleDbType, SqlDbType.VarChar);
                            }
                            catch(Exception)
                            {
                                newDbType = SqlDbType.VarChar;
                            }
                            row["ProviderType"] = newDbType;
                            row["ColumnSize"] = 250;
                        }
                    }
                }

                updateCurrentSelectSchema();

                // read the first...

                bool succ = m.adr.Read();

                return succ;


            }
        }

        protected override int execDirect(string SQL)
        {
            reconnectIfNeeded();
            using (var cmd = new System.Data.OleDb.OleDbCommand(SQL, m.conn))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The names of a path: '.' between them, '"' around them (as getConnectionInfos says).
        /// </summary>
        protected override string[] splitPath(string path)
        {
            return ZalviRo.Data.Helper.SplitPath(path, '.', new[] { '"' });
        }

        /// <summary>
        /// The tables of the provider's ANSI catalog: name, then type as the comment.
        /// </summary>
        protected override string getTablesQuery(string path)
        {
            return "SELECT TABLE_NAME, TABLE_TYPE FROM INFORMATION_SCHEMA.TABLES";
        }

        protected override DateTime? getDataAsDateTime(int index)
        {
            object o = m.adr[index - 1];
            return o == null || o == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(o);
        }

        protected override bool getConnected()
        {
            return this.m.connected && m.conn != null;
        }

        protected override ZalviRo.Data.Ddi.Common.DdiConnectionInfos getConnectionInfos()
        {
            var dci = new ZalviRo.Data.Ddi.Common.DdiConnectionInfos();

            dci.DDIId = ZalviRo.Data.Ddi.Common.DdiConnectionInfos.DdiIds.TM1_9;
            dci.MinLevel = 1;
            dci.MaxLevel = 100;

            dci.Separators = new char[dci.MaxLevel];
            for (int i = 0; i < dci.MaxLevel; i++)
            {
                dci.Separators[i] = '.';
            }

            dci.ParserRules.Delimiters = new char[] { '"' };
            dci.ParserRules.Forms = new List<ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm>();
            dci.ParserRules.FormsLevel = new List<int>();

            var form1 = new ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm();
            form1.Add(ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE);  // maximum of the characters before the text, after non-whitespace
            ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm prevForm = form1;

            for (int i = 0; i < dci.MaxLevel; i++)
            {
                dci.ParserRules.FormsLevel.Add(i + 1);

                var ofName = new ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm(prevForm);
                ofName.RemoveAt(ofName.Count - 1);

                if (i != 0)
                {
                    //Ignore the separator "."
                    ofName.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_POINT);
                }

                ofName.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_ID);
                ofName.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE);  // trailing whitespace and end of text
                dci.ParserRules.Forms.Add(ofName);

                prevForm = ofName;
            }

            // clear the set operations 0x1000 to 0x400000, then enable 0x2000 again.
            dci.Capabilities.set_ops &= ~(ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops)0x7FF000;
            dci.Capabilities.set_ops |= (ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops)0x2000;
            return dci;
        }

        protected override string getData(short Index)
        {
            // reset the locale to the user standard.
            using (new SetResetCultureInfo())
            {
                object o = m.adr[Index - 1];
                if (o == null)
                    return null;
                else
                    return o.ToString();
            }
        }

        protected override short getFieldCount()
        {
            return (short)m.schema.Rows.Count;
        }

        protected override string getSourceFunctions()
        {
            return "";
        }

        protected override bool nextData()
        {
            // reset the locale to the user standard.
            using (new SetResetCultureInfo())
            {
                return m.adr.Read();
            }
        }

        protected override void setQuietMode(bool bQuietMode)
        {
            m.quietMode = bQuietMode;
        }
        #endregion

        #region editConfiguration

#if !NET48
        protected override object editConfiguration(string configurationName, IntPtr hwnd, object extra)
        {
            var ddiSmallConfigType = Type.GetTypeFromProgID("ZalviRo.Data.Ddi.IDdi.OleDb.UI.DdiConfigurationX");

            if (null == ddiSmallConfigType)
            {
                throw new System.Runtime.InteropServices.COMException("Progid not found: ZalviRo.Data.Ddi.IDdi.OleDb.UI.DdiConfigurationX");
            }

            var ddiSmallConfig = (IDdiConfigurationDefinitionLib.IDdiConfiguration)Activator.CreateInstance(ddiSmallConfigType);
            ddiSmallConfig.EditConfiguration(configurationName, hwnd, extra);
            return null;
        }
#endif

        #endregion

        #region private helpers

        #region configuration

        /// <summary>
        /// Reconnects, if Configuration was changed.
        /// </summary>
        private void reconnectIfNeeded()
        {
            if (m.configurationName == null)
                return;

            if (!this.m.config.MatchesSavedConfig(this.m.configurationName))
            {
                this.m.config = null;
                loadConfig();
                connect(this.m.configurationName, this.m.user, this.m.pass);
            }
        }

        /// <summary>
        /// Loads the configuration, if not loaded yet.
        /// </summary>
        private void loadConfig()
        {
            if (this.m.config == null)
                this.m.config = new Config(this.m.configurationName);
        }
        #endregion

        #region support

        /// <summary>
        /// Stops the impersonation and disposes allocated resources for this.
        /// </summary>
        private void RevertToSelf()
        {
            if (this.m.impersonatedUser != null)
            {
                this.m.impersonatedUser.Undo();
                this.m.impersonatedUser.Dispose();
                this.m.impersonatedUser = null;
            }
        }

        /// <summary>
        /// Impersonates a user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        private void Impersonate(string user, string password)
        {
            this.RevertToSelf();

            string domain = string.Empty;
            string[] perhaps_domain_username = user.Split('\\');
            if (perhaps_domain_username.Length > 1)
            {
                domain = perhaps_domain_username[0];
                user = perhaps_domain_username[1];
            }

            this.m.impersonatedUser = ZalviRo.dordelix.Security.Principal.Helper.ImpersonateUser(user, domain,
                                        password,
                                        ZalviRo.dordelix.Security.Principal.Helper.LOGON32_LOGON_NEW_CREDENTIALS,
                                        ZalviRo.dordelix.Security.Principal.Helper.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation);

        }
        #endregion

        #endregion

        // path...not too smart but it works...
        private static ZalviRo.dordelix.Environment.AddPathIfNotPresent addVisionPathIfNotPresent = new ZalviRo.dordelix.Environment.AddPathIfNotPresent(ZalviRo.dordelix.Environment.Helper.GetEnvironmentVariable("D7VISION_PATH"));
        private static ZalviRo.dordelix.Environment.AddPathIfNotPresent addVisionPathIfNotPresent2 = new ZalviRo.dordelix.Environment.AddPathIfNotPresent(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location), true);
        private static SimpleCurrentDomainAssemblyResolver assemblyResolver = new SimpleCurrentDomainAssemblyResolver(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location), "zalviro.*.dll", "zalviro.");

    }
}
