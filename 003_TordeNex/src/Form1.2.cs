/*
 * Loads a project through an external manager process and a COM project object, then compares its
 * items with the OData entities stored for this machine in the CnDOData database. Queries on that
 * database's entity, column and relation views return DataTables.
 * AddAndUpdateODataSchemaFlagColumn marks each matching project item with a schema flag, a caching
 * behaviour and a global-cache flag, and sorts the result for the grid. The caching cell of
 * flagged rows opens a caching editor. The form shares _project, _tempWfv and the login fields
 * across these steps: GetProject calls Cleanup(true) before it creates a new project, and closing
 * the form calls Cleanup(false), which also deletes the temp file. Holding Ctrl relabels two
 * buttons, and a timer restores the labels once the key is released.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gui = ZalviRo.dordelix.Gui;
using Diag = System.Diagnostics;
using System.Data;
using System.Data.SqlClient;

using ZalviRo.Core;
using ZalviRo.Core.Configuration;
using ZalviRo.Core.Metadata;
using ZalviRo.Core.Strings;

using ZalviRo.dordelix;
using ZalviRo.dordelix.Gui;
using ZalviRo.dordelix.Gui.FormFont;
using ZalviRo.dordelix.Gui.Misc;

using ZalviRo.Configuration.Common;

using ZalviRo.MS.OData;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Provider.RENRINO;
using ZalviRo.MS.OData.ORM;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.OData.Server.Configuration;

using Microsoft.Win32;
using d7vnrtEXLib;
using ZalviRo.MS.OData.Metadata;

namespace TordeNex
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// These initial values are replaced in the constructor, where ConfigureOrm stores the DSN
        /// and catalog taken from the settings file.
        /// </summary>
        private String _ddiConfiguration = "Local SQL Server";
        private String _catalog = "CnDOData";
        private DataSet _ds;
        private IZalviRoProject _project;
        /// <summary>
        /// GetTempFileName already creates an empty file on disk. Its path is passed to the manager
        /// process and to project.Open, and Cleanup(false) deletes it and sets the field to null.
        /// </summary>
        private String _tempWfv = Path.GetTempFileName();
        private DataTable _projectItems;
        private DataTable _projectItemsCurrentlyInODataDB;
        /// <summary>
        /// Each grid form built by CreateFormDataTableGridView is added to this list.
        /// </summary>
        private List<FormDataTableGridView> _createdFormDataTableGridView = new List<FormDataTableGridView>();
        /// <summary>
        /// When true, SetLogin returns without prompting and without calling project.SetLogin.
        /// </summary>
        private Boolean _windowsAuthenticationMode;
        /// <summary>
        /// Null means no login has been asked for yet; after a cancelled dialog it is an empty
        /// string, so the automatic prompt is not repeated.
        /// </summary>
        private String _zalviroUser;
        /// <summary>
        /// The password stays in a SecureString and is turned into a plain string only for the
        /// duration of the project.SetLogin call.
        /// </summary>
        private System.Security.SecureString _password;
        /// <summary>
        /// The original captions are kept so that RestoreDefaultButtonText can undo the labels
        /// shown while Ctrl is held.
        /// </summary>
        private String _thisFormTitle;
        private String _loadProjectTitle;
        private String _viewMetadataTitle;
        private Boolean _enableAssociations;

        public Form1()
        {
            InitializeComponent();

            var ffm = new FormFontModifier(this, true, true);
            ffm.OnFontChanged += new OnFontChangedEventHandler(ffm_OnFontChanged);

            Ini ini = new Ini();
            // GetProfileInt falls back to 0 when the key is absent, so any nonzero value turns on
            // Windows authentication; for example, 1 gives true and the login dialog is never
            // shown.
            this._windowsAuthenticationMode = ini.GetProfileInt("Web", "UseNTUserForWebLogin", 0, "aliases.ini") != 0;

            //===
            var cnDODataServerConfig = this.ConfigureOrm();
            // ConfigureOrm runs here in the constructor, before any of the query methods in this
            // class call Common.GetContext.
            this._enableAssociations = cnDODataServerConfig.GeneralSettings.EnableAssociations;
            if(false == this._enableAssociations)
            {
                // The relations button is hidden when associations are disabled in the server
                // configuration.
                this.PB_DISPLAY_ASSOCIATIONS.Visible = false;
            }

            this._thisFormTitle = this.Text;
            this._loadProjectTitle = this.PB_LOAD_PROJECT.Text;
            this._viewMetadataTitle = this.PB_VIEW_METADATA.Text;
            // KeyPreview makes the form receive KeyDown and KeyUp before the focused child
            // control, so the Ctrl relabelling works wherever focus is.
            this.KeyPreview = true;
            this.dataGridView1.CellDoubleClick += new DataGridViewCellEventHandler(dataGridView1_CellDoubleClick);
            this.dataGridView1.CellClick += new DataGridViewCellEventHandler(dataGridView1_CellClick);
        }

        /// <summary>
        /// Reads the settings file path from the application settings, opens that file as a
        /// CnDODataServerConfig section and passes its Connection to SetConnectionSettings. The
        /// namespace prefix that call returns is not kept; only the DSN and the catalog are stored
        /// in fields.
        /// </summary>
        private CnDODataServerConfig ConfigureOrm()
        {
            Settings settings = new Settings();

            //--- get the path from app.config
            String zalviroODataSettingsFilePath = settings.GetProperty("zalviro.cndodata.settings.filepath");
            CustomConfigSection<CnDODataServerConfig>.SetType(zalviroODataSettingsFilePath);
            var cnDODataServerConfig = CustomConfigSection<CnDODataServerConfig>.Open(zalviroODataSettingsFilePath);

            String NameSpaceForEntityOlPrefix;
            String catalog;
            ZalviRo.MS.OData.OrmCache.Common.SetConnectionSettings(cnDODataServerConfig.Connection, out NameSpaceForEntityOlPrefix, out catalog);
            this._ddiConfiguration = cnDODataServerConfig.Connection.DdiDsn;
            this._catalog = catalog;

            return cnDODataServerConfig;
        }

        /// <summary>
        /// A single click in column index 3 is forwarded to the double-click handler, so one click
        /// is enough to open the caching editor.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            //--- simulate a double-click on the caching cell
            if (3 == e.ColumnIndex)
            {
                this.dataGridView1_CellDoubleClick(sender, e);
            }
        }

        /// <summary>
        /// Opens the caching editor only for data rows, because the header row has index -1, and
        /// only where the row's ODataSchema cell holds true. A null or DBNull flag counts as not
        /// stored and returns at once. A cell value that is not a CachingBehavior is replaced by
        /// the default. The cell is updated only when the dialog returns OK, so Cancel leaves the
        /// old value in place.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if((3 == e.ColumnIndex) && (0 <= e.RowIndex))
            {
                var flagNullable = this.dataGridView1["ODataSchema", e.RowIndex].Value as Boolean?;
                if ((null == flagNullable) || (false == flagNullable.Value))
                {
                    return;
                }

                var value = this.dataGridView1[e.ColumnIndex, e.RowIndex].Value as ICachingBehavior;
                if (null == value)
                {
                    value = CachingBehavior.DefaultCachingBehavior;
                }
                value.GetType();
                var cachingBehavior = value as CachingBehavior;
                if (null == cachingBehavior)
                {
                    cachingBehavior = CachingBehavior.DefaultCachingBehavior;
                }

                var formCachingBehavior = new FormCachingBehavior(cachingBehavior);
                if (formCachingBehavior.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.dataGridView1[e.ColumnIndex, e.RowIndex].Value = formCachingBehavior.CachingBehavior;
                }
            }
        }

        /// <summary>
        /// Only font changes on this form count; the grid columns are then resized to fit every
        /// cell at the new font size.
        /// </summary>
        private void ffm_OnFontChanged(object sender, FontChangedEventArgs args)
        {
            if (args.Form == this)
            {
                this.dataGridView1.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            }
        }

        /// <summary>
        /// With closeProjectOnly set to true, only the project is released and the temp file is
        /// kept so it can be reused for the next project. With false, the file is also deleted.
        /// Errors from Close or Delete are shown as warnings and do not stop the rest of the
        /// cleanup.
        /// </summary>
        private void Cleanup(Boolean closeProjectOnly = false)
        {
            //--- close and release project
            if (_project != null)
            {
                try
                {
                    _project.Close();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(ZalviRo.Core.ExceptionBase.GetMessage(exception, ZalviRo.Core.ExceptionBase.eReportingLevel.Full), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // The project is dropped even when Close threw, so a failed close is not retried
                // on the next cleanup.
                _project = null;
            }

            //--- delete temp file
            if (_tempWfv != null)
            {
                if (closeProjectOnly != true)
                {
                    try
                    {
                        File.Delete(_tempWfv);
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(ZalviRo.Core.ExceptionBase.GetMessage(exception, ZalviRo.Core.ExceptionBase.eReportingLevel.Full), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    // Setting the path to null makes later Cleanup calls skip the delete step.
                    _tempWfv = null;
                }
            }
        }

        /// <summary>
        /// When no project is open, DoLoadProject(true) is called before any action that needs one.
        /// </summary>
        private void CheckProjectLoaded()
        {
            if (_project == null)
            {
                //--- force LoadProject
                DoLoadProject(true);
            }
        }

        private void PB_LOAD_PROJECT_Click(object sender, EventArgs e)
        {
            this.DoLoadProject(false);
        }

        /// <summary>
        /// Passing true to SetLogin always shows the login dialog here, even when a user was
        /// entered before. Any failure, including one while loading the project, is reported as a
        /// warning.
        /// </summary>
        private void PB_SETLOGIN_Click(object sender, EventArgs e)
        {
            using (var cursor = new WaitCursor(this))
            {
                try
                {
                    this.CheckProjectLoaded();

                    this.SetLogin(_project, true);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(ZalviRo.Core.ExceptionBase.GetMessage(exception, ZalviRo.Core.ExceptionBase.eReportingLevel.Full), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            //--- add tooltips to buttons
            this.toolTip1.AutoPopDelay = 145000;//--- => ms, ok 2 minutes

            // The tooltips stay visible for 145000 ms before they disappear.
            this.toolTip1.SetToolTip(this.PB_LOAD_PROJECT, "Load a RENRINO Project from Shared Folder in the ZalviRo Web Portal.");
            this.toolTip1.SetToolTip(this.PB_STORE_SCHEMA, "Read Queries, and update the OData Schema in the CnDOData Database.");
            this.toolTip1.SetToolTip(this.PB_DISPLAY_FIELDS, "Display the Columns defined for the current Project in the CnDOData Database.");
            this.toolTip1.SetToolTip(this.PB_DISPLAY_ASSOCIATIONS, "Display the Associations defined for the current Project in the CnDOData Database.");
            this.toolTip1.SetToolTip(this.PB_SETLOGIN, "Set the Login to get the parameters value in the selected Queries when updating the OData Schema.");
            this.toolTip1.SetToolTip(this.PB_VIEW_METADATA, "View Service document / Metadata in default Web Browser.");
            this.toolTip1.SetToolTip(this.IDCANCEL, "Quit this app.");
        }

        /// <summary>
        /// Cleanup(false) releases the project and deletes the temp file. Any exception that still
        /// escapes is swallowed so that it cannot block closing the form.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                Cleanup(false);
            }
            catch (Exception)
            {
                ;
            }
        }

        /// <summary>
        /// Wraps the table in the read-only grid form, gives it this form's icon and records it in
        /// _createdFormDataTableGridView.
        /// </summary>
        private FormDataTableGridView CreateFormDataTableGridView(DataTable dt)
        {
            var frm = new FormDataTableGridViewRO(dt);
            frm.Icon = this.Icon;
            _createdFormDataTableGridView.Add(frm);
            return frm;
        }

        /// <summary>
        /// The finally block passes the dialog's plain password to Wipe, whether or not ShowDialog
        /// throws.
        /// </summary>
        private void GetLogin()
        {
            var lb = new LoginBox();
            try
            {
                var dialogResult = lb.ShowDialog(this);
                // Cancel stores an empty user and password, so _zalviroUser is no longer null and
                // the dialog is not shown again on the next automatic login.
                if (System.Windows.Forms.DialogResult.Cancel == dialogResult)
                {
                    _zalviroUser = String.Empty;
                    _password = String.Empty.ToSecureString();
                }
                else
                {
                    _zalviroUser = lb.User;
                    _password = lb.Pass.ToSecureString();
                }
            }
            finally
            {
                lb.Pass.Wipe();
            }
        }

        /// <summary>
        /// In Windows authentication mode nothing happens. Otherwise the dialog appears when no
        /// user is known yet or when showLoginDialogAlways is true. The first argument to
        /// project.SetLogin is always an empty string, and a null _password passes null as the
        /// password.
        /// </summary>
        private void SetLogin(d7vnrtEXLib.IZalviRoProject project, Boolean showLoginDialogAlways = false)
        {
            if (!this._windowsAuthenticationMode)
            {
                if ((this._zalviroUser == null) || (showLoginDialogAlways == true))
                {
                    this.GetLogin();
                }

                String password = null;
                try
                {
                    if (_password != null)
                    {
                        password = _password.ToNonSecureString();
                    }
                    project.SetLogin("", _zalviroUser, password);
                }
                finally
                {
                    // The temporary plain copy of the password is wiped even when project.SetLogin
                    // throws.
                    if (password != null)
                    {
                        password.Wipe();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the manager executable with OPEN and the temp file path and waits for it to exit. A
        /// nonzero exit code throws "Unable to load project." Otherwise a new project is taken from
        /// the COM object, opened on the same file and given the stored login without forcing the
        /// dialog.
        /// </summary>
        private IZalviRoProject GetProject(String tempWfv, Boolean reloadLast = false)
        {
            IZalviRoProject project = null;

            //--- wfvManager.exe <full path to .wfv file> /s<url to Portal> /p<physical path to shared project folder>
            String wfvManagerFilePath = Environment.ExpandEnvironmentVariables(@"""%D7VISION_PATH%\ZalviRo\ZalviRo.Builder.WFVManager.exe""");
            String arguments = "OPEN \"" + tempWfv + "\"";
            // For a reload the portal URL and path come from the current project's metadata. They
            // must be read here, because Cleanup(true) below sets _project to null.
            if((reloadLast != false) && (this._project != null))
            {
                var metaData = this._project.GetMetaData();
                var webPortalUrl= metaData.Get("WebPortalURL");
                var webPortalPath = metaData.Get("WebPortalPath");
                // For example, the arguments become OPEN "C:\Temp\x.tmp" /s "url" /p "path", with
                // each value quoted.
                arguments = arguments + " /s \"" + webPortalUrl + "\" /p \"" + webPortalPath + "\"";
            }

            // The old project is closed before the new one is created, but the temp file is kept
            // because the manager process is given the same path.
            this.Cleanup(true);//--- To free the old project and let a new one be created on new .wfv file

            using (var cursor = new WaitCursor(this))
            {
                using (Process process = Process.Start(wfvManagerFilePath, arguments))
                {
                    // WaitForExit blocks the UI thread until the manager quits; the WaitCursor
                    // shows the user that the form is busy.
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        var message = "Unable to load project.";
                        throw new Exception(message);
                    }
                    else
                    {
                        var CnDvnrtEX = new CnDvnrtEXO();
                        project = CnDvnrtEX.GetProject();
                    }
                }
            }

            // The file is opened only after the manager process has exited with code 0.
            project.Open(tempWfv);
            this.SetLogin(project, false);

            return project;
        }

        /// <summary>
        /// Returns the entity rows stored for this machine whose NameSpace starts with the given
        /// prefix, including their flags and caching columns. LIKE with a trailing % is a plain
        /// prefix match, so the prefix "A" matches both "A.2" and "AB.2". Both values are sent as
        /// parameters.
        /// </summary>
        private DataTable GetExistingEntitiesForODataNameSpace(String oDataStartNameSpace)
        {
            using (var db = ZalviRo.MS.OData.OrmCache.Common.GetContext())
            {
                db.Database.Connection.Open();
                var conn = (SqlConnection)db.Database.Connection;
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select NameSpace, EntityName, EntityFlags, Caching, CachingAssembly, CachingType, CachingParameters, Caching_ID from dbo.EntitiesView" +
                                      "\r\n where MachineName = @machineName" +
                                      "\r\n and NameSpace like @nameSpace + '%'" +
                                      "\r\n ";
                    cmd.Parameters.AddWithValue("@machineName", Environment.MachineName);
                    cmd.Parameters.AddWithValue("@nameSpace", oDataStartNameSpace);

                    var reader = cmd.ExecuteReader();

                    DataTable dt = new DataTable("ExistingSchemasForODataNameSpace");
                    dt.Load(reader);
                    return dt;
                }
            }
        }

        /// <summary>
        /// Same machine and prefix filter as the entity query, applied to every column of
        /// ColumnsView and ordered by namespace, entity and column number.
        /// </summary>
        private DataTable GetExistingFieldsForODataNameSpace(String oDataStartNameSpace)
        {
            using (var db = ZalviRo.MS.OData.OrmCache.Common.GetContext())
            {
                db.Database.Connection.Open();
                var conn = (SqlConnection)db.Database.Connection;
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select * from dbo.ColumnsView" +
                                      "\r\n where MachineName = @machineName" +
                                      "\r\n and NameSpace like @nameSpace + '%'" +
                                      "\r\n order by NameSpace, EntityName, ColNo";
                    cmd.Parameters.AddWithValue("@machineName", Environment.MachineName);
                    cmd.Parameters.AddWithValue("@nameSpace", oDataStartNameSpace);

                    var reader = cmd.ExecuteReader();

                    DataTable dt = new DataTable("ExistingSchemasForODataNameSpace");
                    dt.Load(reader);
                    return dt;
                }
            }
        }

        /// <summary>
        /// Same machine and prefix filter, applied to RelationsView and ordered by namespace,
        /// source entity, name and ID.
        /// </summary>
        private DataTable GetAssociationsForODataNameSpace(String oDataStartNameSpace)
        {
            using (var db = ZalviRo.MS.OData.OrmCache.Common.GetContext())
            {
                db.Database.Connection.Open();
                var conn = (SqlConnection)db.Database.Connection;
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select * from [dbo].[RelationsView]" +
                                      "\r\n where MachineName = @machineName" +
                                      "\r\n and NameSpace like @nameSpace + '%'" +
                                      "\r\n order by NameSpace, SourceEntityName, Name, ID";
                    cmd.Parameters.AddWithValue("@machineName", Environment.MachineName);
                    cmd.Parameters.AddWithValue("@nameSpace", oDataStartNameSpace);

                    var reader = cmd.ExecuteReader();

                    DataTable dt = new DataTable("ExistingSchemasForODataNameSpace");
                    dt.Load(reader);
                    return dt;
                }
            }
        }

        /// <summary>
        /// Works on a copy of projectItems; the input table is disposed only when the caller asks
        /// for it. The three new columns stay DBNull on rows without a matching entity, which is
        /// why the caching editor treats a null ODataSchema as not stored. The result is a new
        /// table returned by Sort.
        /// </summary>
        private DataTable AddAndUpdateODataSchemaFlagColumn(String oDataStartNameSpace, DataTable projectItems, DataTable entitiesWithODataSchema, Boolean disposeProjectItems = false)
        {
            var projectItemsWithODataSchemaFlag = projectItems.Copy();
            if (disposeProjectItems)
            {
                projectItems.Dispose();
            }

            projectItemsWithODataSchemaFlag.Columns.Add("ODataSchema", typeof(Boolean));
            projectItemsWithODataSchemaFlag.Columns.Add("ODataCaching", typeof(Object));
            projectItemsWithODataSchemaFlag.Columns.Add("ODataGlobalCache", typeof(Boolean));

            //-----
            var matches = from projectItem in projectItemsWithODataSchemaFlag.AsEnumerable()
                          join entity in entitiesWithODataSchema.AsEnumerable()
                          //--- on the left side collection
                          //--- get the same "NameSpace".NET Type id, Entity Name attributes
                          on new
                          {
                              // The key is the prefix, a dot and the numeric value of the item
                              // type. For example, prefix "N" with type value 2 and name "Orders"
                              // matches an entity row whose NameSpace is "N.2" and whose
                              // EntityName is "Orders".
                              NameSpace = BuildNameSpace(oDataStartNameSpace, (tagZalviRoProjectItemType)projectItem["Type"]),
                              Name = projectItem["Name"].ToString(),
                          }
                          //--- on the right side collection
                          //--- get the same "NameSpace".Entity.Name attributes
                          equals new
                          {
                              NameSpace = entity["NameSpace"].ToString(),
                              Name = entity["EntityName"].ToString(),
                          }
                          select new
                          {
                              ProjectItem = projectItem,
                              Entity = entity
                          };

            // The join yields one pair for each matching item-entity combination. If several
            // entity rows match the same item, the last one processed sets the item's values.
            foreach (var match in matches)
            {
                match.ProjectItem["ODataSchema"] = true;

                var objectCachingId = match.Entity["Caching_ID"];
                ICachingBehavior iCachingBehavior;
                if (objectCachingId == System.DBNull.Value || objectCachingId == null)
                {
                    iCachingBehavior = CachingBehavior.DefaultCachingBehavior;
                }
                else
                {
                    // A non-null Caching_ID means the behaviour is rebuilt from the stored
                    // assembly name, type name and parameters.
                    iCachingBehavior = CachingBehavior.FromAssemblyAndTypeName(match.Entity["CachingAssembly"].ToString(), match.Entity["CachingType"].ToString(), match.Entity["CachingParameters"].ToString());
                }
                match.ProjectItem["ODataCaching"] = iCachingBehavior;

                var objectEntityFlags = match.Entity["EntityFlags"];
                if (objectEntityFlags == System.DBNull.Value || objectEntityFlags == null)
                {
                    objectEntityFlags = (Int32)0;
                }
                // A missing EntityFlags value counts as 0, which gives false. Any value with the
                // GlobalCache bit set gives true, whatever other bits it carries.
                if (((Int32)((EntityFlags)objectEntityFlags) & (Int32)EntityFlags.GlobalCache) != 0)
                {
                    match.ProjectItem["ODataGlobalCache"] = true;
                }
                else
                {
                    match.ProjectItem["ODataGlobalCache"] = false;
                }
            }

            projectItemsWithODataSchemaFlag = Sort(projectItemsWithODataSchemaFlag, false);

            return projectItemsWithODataSchemaFlag;
        }

        /// <summary>
        /// Changes the sort order of the given table's DefaultView and returns a new table copied
        /// from that view. DataView sorts DBNull below any value, so "ODataSchema desc" puts rows
        /// marked true first and unmatched rows after them, each group ordered by Type and then
        /// Name.
        /// </summary>
        private DataTable Sort(DataTable projectItemsWithODataSchemaFlag, Boolean disposeProjectItemsWithODataSchemaFlag = false)
        {
            projectItemsWithODataSchemaFlag.DefaultView.Sort = "ODataSchema desc, Type, Name";
            projectItemsWithODataSchemaFlag = projectItemsWithODataSchemaFlag.DefaultView.ToTable();

            return projectItemsWithODataSchemaFlag;
        }

        /// <summary>
        /// For example, prefix "N" with an item type whose numeric value is 3 gives "N.3".
        /// </summary>
        private String BuildNameSpace(String oDataStartNameSpace, tagZalviRoProjectItemType projectItemType)
        {
            return oDataStartNameSpace + "." + ((Int32)projectItemType).ToString();
        }

        /// <summary>
        /// While Ctrl is held, the buttons show their alternate labels, and the one-second timer is
        /// started to detect the key's release.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if(this._project != null)
                {
                    this.PB_LOAD_PROJECT.Text = "Reload last project...";
                }
                else
                {
                    this.PB_LOAD_PROJECT.Text = "no current project to reload";
                }

                this.PB_VIEW_METADATA.Text = "View Metadata Document...";

                if(false == this.timer1.Enabled)
                {
                    this.timer1.Start();
                }
            }
        }

        /// <summary>
        /// Restores the labels as soon as a key is released without Ctrl among the modifiers.
        /// </summary>
        private void Form1_KeyUp(object sender, KeyEventArgs e)
        {
            if (false == e.Control)
            {
                this.RestoreDefaultButtonText();
            }
        }

        /// <summary>
        /// The timer also checks whether Ctrl is still pressed, so the labels are restored even
        /// when the key was released while another window had focus and KeyUp never reached this
        /// form.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (false == KeyStateInfo.GetKeyState(Keys.ControlKey).IsPressed)
            {
                timer1.Stop();

                this.RestoreDefaultButtonText();
            }
        }

        private void RestoreDefaultButtonText()
        {
            this.PB_LOAD_PROJECT.Text = this._loadProjectTitle;
            this.PB_VIEW_METADATA.Text = this._viewMetadataTitle;
        }

        private void IDCANCEL_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Two instances are equal only when Type, Name and ODataSchema are all equal; the strings
        /// are compared with ==, which is ordinal and case-sensitive.
        /// </summary>
        private class TypeAndName : IEqualityComparer<TypeAndName>, IEquatable<TypeAndName>
        {
            public String Type { get; set; }

            public String Name { get; set; }

            public Boolean? ODataSchema { get; set; }

            public Boolean Equals(TypeAndName x, TypeAndName y)
            {
                if ((x.Type == y.Type) && (x.Name == y.Name))
                {
                    return x.ODataSchema == y.ODataSchema;
                }
                return false;
            }

            public Int32 GetHashCode(TypeAndName obj)
            {
                Int32 hash = (this.Type == null) ? 0 : this.Type.GetHashCode();
                hash ^= (this.Name == null) ? 0 : this.Name.GetHashCode();
                return hash;
            }

            public Boolean Equals(TypeAndName other)
            {
                if ((other == null) && (this == null))
                {
                    return true;
                }
                return this.Equals(this, other);
            }
        }
    }
}
