/*
 * Provides a window for choosing which queries of a project go into an OData schema database and
 * how each one is cached. Loading runs an external manager executable that writes the project to a
 * temp file, and then opens that file. It then joins the project items with the entity rows stored
 * for this machine, so each grid row shows whether it is in the schema, its caching behavior and
 * its global-cache flag. A copy of that table is kept from load time and compared with the edited
 * grid when storing, so queries that changed are removed before the checked ones are stored. The
 * other buttons list stored fields or relations, set the login or open the service document, and
 * each one loads a project first if none is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Web;
using System.Windows.Forms;
using ZalviRo.dordelix.Gui.FormFont;
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.MS.OData.Provider.RENRINO;
using ZalviRo.MS.OData.Provider.RENRINO.Metadata;
using static ZalviRo.Configuration.Common.Settings;
using static ZalviRo.Configuration.Common.Ini;
using static ZalviRo.Core.Win32.Ini;
using static ZalviRo.dordelix.Gui.Misc.KeyStateInfo;
using WaitCursor = ZalviRo.Core.Forms.WaitCursor;
using KeyStateInfo = ZalviRo.Core.Win32.KeyStateInfo;
using Keys = System.Windows.Forms.Keys;
using ZalviRo.Core.Exceptions;
using static ZalviRo.MS.OData.Provider.RENRINO.Extensions;
using static ZalviRo.MS.OData.OrmCache.Common;
using static ZalviRo.Core.Strings.Extensions;
using static System.Data.EnumerableRowCollectionExtensions;
using static System.Data.DataTableExtensions;
using static System.Diagnostics.Process;
using static System.Environment;
using Typen = d7vnrtEXLib.tagZalviRoProjectItemType;
using ZalviRo.Core.Win32;
using d7vnrtEXLib;
using ZalviRo.Core.Strings;
using System.Runtime.CompilerServices;
using ZalviRo.OData.Server.Configuration;
using ZalviRo.Core.Configuration;
using ZalviRo.Core;
using ZalviRo.Configuration.Common;

namespace TordeNex
{
    /// <summary>
    /// Main window. It keeps the loaded project, the grid's bound table and a load-time snapshot of
    /// that table as shared state for all the button handlers.
    /// </summary>
    public class Form1 : Form
    {
        #region Private Fields

        /// <summary>
        /// Starts with a default and is replaced by the configured DSN in ConfigureOrm.
        /// </summary>
        private string _ddiConfiguration = "Local SQL Server";

        /// <summary>
        /// Starts with a default and is replaced by the catalog that SetConnectionSettings reports
        /// in ConfigureOrm.
        /// </summary>
        private string _catalog = "CnDOData";

        /// <summary>
        /// One temp file path, created when the form is built and reused by every load. Cleanup
        /// deletes it and sets it to null only when the form closes.
        /// </summary>
        private string _tempWfv = Path.GetTempFileName();

        /// <summary>
        /// Holds _projectItems so the grid can bind by DataMember. It is rebuilt whenever
        /// _projectItems is replaced.
        /// </summary>
        private DataSet _ds;

        /// <summary>
        /// Null until a load succeeds. A failed load also leaves it null, because GetProject closes
        /// the previous project before it starts the new one.
        /// </summary>
        private IZalviRoProject _project;

        /// <summary>
        /// The table bound to the grid, so checkbox and caching edits land here. Store reads the
        /// user's selection from it.
        /// </summary>
        private DataTable _projectItems;

        /// <summary>
        /// Copy of _projectItems taken right after load. Store compares it with the edited table to
        /// find queries that must be removed from the schema.
        /// </summary>
        private DataTable _projectItemsCurrentlyInODataDB;

        /// <summary>
        /// Set from a nonzero profile value in the constructor. When true, SetLogin does nothing
        /// and no credentials are sent.
        /// </summary>
        private bool _windowsAuthenticationMode;

        /// <summary>
        /// Null means no prompt has been shown yet. A cancelled prompt sets it to an empty string,
        /// so later non-forced SetLogin calls do not prompt again.
        /// </summary>
        private string _zalviroUser;

        /// <summary>
        /// Password kept as a SecureString between prompts. It is turned into a plain string only
        /// for the SetLogin call.
        /// </summary>
        private SecureString _password;

        /// <summary>
        /// Read-only result windows created by the Display buttons. The list is cleared on each
        /// project load.
        /// </summary>
        private readonly List<FormDataTableGridView> _createdFormDataTableGridView = new List<FormDataTableGridView>();

        /// <summary>
        /// Base window title captured before DoLoadProject appends the namespace to it.
        /// </summary>
        private string _thisFormTitle;

        /// <summary>
        /// Original button label. The Ctrl-key handlers change it and RestoreDefaultButtonText puts
        /// it back.
        /// </summary>
        private string _loadProjectTitle;

        /// <summary>
        /// Original metadata button label, restored after Ctrl is released.
        /// </summary>
        private string _viewMetadataTitle;

        /// <summary>
        /// Comes from the ORM configuration. It hides the relations button and is passed to the
        /// schema writer in Store.
        /// </summary>
        private bool _enableAssociations;

        #endregion Private Fields

        /// <summary>
        /// The order of steps matters here. Controls must exist before the font modifier and the
        /// visibility change. The button labels are captured before any Ctrl handling can change
        /// them.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            // The font modifier raises OnFontChanged. The handler resizes the grid columns only
            // when the change belongs to this form.
            var ffm = new FormFontModifier(this, true, true);
            ffm.OnFontChanged += ffm_OnFontChanged;

            var ini = new ZalviRo.Configuration.Common.Ini();
            // Any nonzero value of the profile entry turns on Windows authentication mode. A
            // missing entry defaults to 0, which means explicit logins are used.
            _windowsAuthenticationMode = 0 != ini.GetProfileInt("Web", "UseNTUserForWebLogin", 0, "aliases.ini");

            // Loads the configuration and sets _ddiConfiguration and _catalog as side effects. The
            // returned object is used only to read EnableAssociations.
            var config = ConfigureOrm();
            _enableAssociations = config.GeneralSettings.EnableAssociations;
            if (!_enableAssociations)
            {
                PB_DISPLAY_ASSOCIATIONS.Visible = false;
            }

            _thisFormTitle = Text;
            _loadProjectTitle = PB_LOAD_PROJECT.Text;
            _viewMetadataTitle = PB_VIEW_METADATA.Text;

            // KeyPreview lets the form's KeyDown and KeyUp see Ctrl presses even while a child
            // control such as the grid has focus.
            KeyPreview = true;

            // These grid events are wired here rather than in InitializeComponent, which wires
            // only the buttons and the form events.
            dataGridView1.CellDoubleClick += dataGridView1_CellDoubleClick;
            dataGridView1.CellClick += dataGridView1_CellClick;
        }
        
        /// <summary>
        /// Reads the configuration file path from settings, registers the section type for that
        /// path, and opens it without creating a missing file. SetType is called before Open. If
        /// the file is absent, Open's behavior decides the outcome, and the constructor then reads
        /// config.GeneralSettings.
        /// </summary>
        private CnDODataServerConfig ConfigureOrm()
        {
            var configPath = new Settings().GetProperty("zalviro.cndodata.settings.filepath");
            CustomConfigSection<CnDODataServerConfig>.SetType(configPath);
            var config = CustomConfigSection<CnDODataServerConfig>.Open(configPath, createIfNotPresent: false);
            SetConnectionSettings(config.Connection, out string _, out var catalog);

            _ddiConfiguration = config.Connection.DdiDsn;
            _catalog = catalog;
            return config;
        }

        /// <summary>
        /// A single click on column 3 opens the same caching editor as a double click. The
        /// ODataCaching column is read-only, so the dialog is the only way to change that value.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (3 == e.ColumnIndex)
            {
                dataGridView1_CellDoubleClick(sender, e);
            }
        }

        /// <summary>
        /// Opens the caching dialog for column 3 only. RowIndex must be 0 or more, which excludes
        /// the header row. Rows whose ODataSchema is null or false are ignored, so caching can be
        /// set only for items already in the schema.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (3 == e.ColumnIndex
             && e.RowIndex >= 0)
            {
                var schemaFlag = dataGridView1["ODataSchema", e.RowIndex].Value as bool?;
                if (schemaFlag == null
                 || !schemaFlag.Value)
                {
                    return;
                }

                // An empty cell, or a value that is not an ICachingBehavior, falls back to the
                // default behavior.
                var dv = dataGridView1[e.ColumnIndex, e.RowIndex].Value as ICachingBehavior;
                if (dv == null)
                {
                    dv = CachingBehavior.DefaultCachingBehavior;
                }

                // The dialog takes a concrete CachingBehavior. Another ICachingBehavior
                // implementation is also replaced by the default.
                var cb = dv as CachingBehavior;
                if (cb == null)
                {
                    cb = CachingBehavior.DefaultCachingBehavior;
                }

                var f = new FormCachingBehavior(cb);
                // Only OK writes back. The new value goes into the bound DataTable, and Store
                // later reads it from the ODataCaching column.
                if (DialogResult.OK == f.ShowDialog(this))
                {
                    dataGridView1[e.ColumnIndex, e.RowIndex].Value = f.CachingBehavior;
                }
            }
        }

        private void ffm_OnFontChanged(object sender, FontChangedEventArgs args)
        {
            if (args.Form == this)
            {
                dataGridView1.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            }
        }

        /// <summary>
        /// Closes the current project and, unless closeProjectOnly is set, deletes the temp file.
        /// GetProject passes true because it reuses the same temp file for the next load. Each
        /// failure is shown as a warning, and the field is still set to null afterwards.
        /// </summary>
        private void Cleanup(bool closeProjectOnly = false)
        {
            if (_project != null)
            {
                try
                {
                    _project.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.GetMessage(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                _project = null;
            }
            if (_tempWfv != null
             && !closeProjectOnly)
            {
                try
                {
                    File.Delete(_tempWfv);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.GetMessage(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                _tempWfv = null;
            }
        }

        /// <summary>
        /// Loads a project with throwExceptions set to true, so a load failure reaches the calling
        /// button's catch. That handler then shows the message and skips its own action.
        /// </summary>
        private void CheckProjectLoaded()
        {
            if (_project == null)
            {
                DoLoadProject(true);
            }
        }

        private void PB_LOAD_PROJECT_Click(object sender, EventArgs e)
        {
            DoLoadProject(false);
        }

        /// <summary>
        /// Ctrl held at click time reloads the last project. On success the grid is rebound and the
        /// title is updated. Errors are either rethrown or shown, depending on throwExceptions.
        /// </summary>
        private void DoLoadProject(bool throwExceptions)
        {
            try
            {
                var reloadLast = KeyStateInfo.GetKeyState(Keys.ControlKey).IsPressed;

                _project = GetProject(_tempWfv, reloadLast);

                // Every database lookup and generated namespace starts from this value.
                var oDataStartNameSpace = _project.GetODataStartNameSpace();

                _createdFormDataTableGridView.Clear();

                var entitiesWithODataSchema = GetExistingEntitiesForODataNameSpace(oDataStartNameSpace: oDataStartNameSpace);

                // Builds the grid table from the project, then adds the three OData columns filled
                // from the stored entities.
                _projectItems = _project.ToDataTable();

                _projectItems = AddAndUpdateODataSchemaFlagColumn(oDataStartNameSpace, _projectItems, entitiesWithODataSchema);
                // The snapshot must be taken before any user edit, because PB_STORE_SCHEMA_Click
                // compares it with the edited table.
                _projectItemsCurrentlyInODataDB = _projectItems.Copy();

                var metadata = _project.GetMetaData();
                var url = metadata.Get("WebPortalURL");
                var path = metadata.Get("WebPortalPath");
                var webPortalDisplay = metadata.Get("WebPortalDisplay");

                // Joins the portal URL and path stored in the project metadata. A pair that does
                // not form an absolute URI throws here, and the load then fails.
                var uri = new Uri(url + path);
                var query = HttpUtility.ParseQueryString(uri.Query);
                _ds = new DataSet();
                _ds.Tables.Add(_projectItems);

                dataGridView1.DataSource = _ds;
                dataGridView1.DataMember = _projectItems.TableName;

                // Make the Caching cell read-only
                dataGridView1.Columns["ODataCaching"].ReadOnly = true;

                dataGridView1.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

                dataGridView1.Focus();

                // Example: a start namespace "Ns" and a query type whose enum value is 5 give the
                // title "Base title (Ns.5)".
                Text = $"{_thisFormTitle} ({BuildNameSpace(oDataStartNameSpace, Typen.ZalviRoPrjItemQuery)})";
            }
            catch (Exception ex)
            {
                if (throwExceptions)
                {
                    throw;
                }
                else
                {
                    MessageBox.Show(ex.GetMessage(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Saves the grid's query selection to the schema database. It removes queries whose row
        /// differs from the load-time snapshot, stores every query that is now checked together
        /// with its flags and caching, and then re-sorts the grid.
        /// </summary>
        private void PB_STORE_SCHEMA_Click(object sender, EventArgs e)
        {
            using (new WaitCursor(this))
            {
                try
                {
                    CheckProjectLoaded();

                    var oDataStartNameSpace = _project.GetODataStartNameSpace();

                    // Keeps rows whose third column reads as true. Null, DBNull and false all
                    // count as not selected.
                    var selectedInUI = from data in _projectItems.AsEnumerable()
                                       where data[2] as bool? ?? false
                                       select data;

                    // Snapshot rows whose Type, Name and ODataSchema triple no longer appears in
                    // the current table. Contains compares them through TypeAndName's IEquatable
                    // Equals. Example: a query stored as true and now unchecked (false) no longer
                    // matches, so it is listed here.
                    var itemsCurrentlyInODataDBButNowNotSelected = from data in _projectItemsCurrentlyInODataDB.AsEnumerable()
                                                                   where !_projectItems.AsEnumerable().Select(newData => new TypeAndName
                                                                   {
                                                                       Type = newData["Type"].ToString(),
                                                                       Name = newData["Name"].ToString(),
                                                                       ODataSchema = newData["ODataSchema"] as bool?

                                                                   }).Contains(new TypeAndName
                                                                   {
                                                                       Type = data["Type"].ToString(),
                                                                       Name = data["Name"].ToString(),
                                                                       ODataSchema = data["ODataSchema"] as bool?
                                                                   })
                                                                   select data;
                    // Only query items are written. Column 0 holds the item type, and a non-int
                    // value maps to int.MinValue, so that row never matches.
                    var queriesSelectedInUI = from data in selectedInUI
                                              where (data[0] as int?
                                                  ?? int.MinValue)
                                              == (int)Typen.ZalviRoPrjItemQuery
                                              select data;

                    // queryNamesSelectedInUI, values and caching are all built by enumerating
                    // queriesSelectedInUI in the same order. Index i of each array therefore
                    // describes the same query, which Store relies on.
                    var queryNamesSelectedInUI = queriesSelectedInUI.Select(data => data[1].ToString()).ToArray();

                    var globalCache = queriesSelectedInUI.Select(data => data["ODataGlobalCache"]);
                    var values = new List<EntityFlags>();
                    // DBNull or false maps to flag 0, and true maps to GloballyCachedData.
                    // Example: the three cells DBNull, true and false give the flags 0,
                    // GloballyCachedData and 0.
                    foreach (var val in globalCache)
                    {
                        if (DBNull.Value == val)
                        {
                            values.Add(0);
                            continue;
                        }
                        if ((bool?)val == true)
                        {
                            values.Add(EntityFlags.GloballyCachedData);
                            continue;
                        }
                        values.Add(0);
                    }

                    // An uncommitted or non-ICachingBehavior cell yields a null entry in the
                    // array. The array keeps its position so it stays aligned with the names.
                    var caching = queriesSelectedInUI.Select(data => (data["ODataCaching"] as ICachingBehavior)).ToArray();

                    // Names of query rows taken from the changed-or-removed set above. A query
                    // whose flag went from unset to checked is also listed here.
                    var names = (from data in
                                 (from data in itemsCurrentlyInODataDBButNowNotSelected
                                  where (data[0] as int?
                                      ?? int.MinValue)
                                  == (int)Typen.ZalviRoPrjItemQuery
                                  select data)
                                  select data[1].ToString()).ToList();

                    var schemas = new Schemas();

                    // Updates the schema data model to reflect the new selection in the UI.
                    ISchema constantRetrievalMode = new Schema { EnableAssociations = _enableAssociations };
                    // Remove runs before Store. A query that appears in both lists is therefore
                    // removed first and then stored again with its current values.
                    constantRetrievalMode.Remove(schemas, _project, Typen.ZalviRoPrjItemQuery, names.ToArray(), null);

                    // Stores schema in the OData table that mirrors what the UI has selected
                    constantRetrievalMode.Store(schemas, _project, Typen.ZalviRoPrjItemQuery, queryNamesSelectedInUI, values.ToArray(), caching, null);


                    // Re-sorting moves checked rows to the top. The grid is rebound to a new
                    // DataSet because Sort returns a new table.
                    var sortedProjectItemsWithODataSchemaFlag = Sort(_ds.Tables[0]);

                    _ds = new DataSet();
                    _projectItems = sortedProjectItemsWithODataSchemaFlag;
                    _ds.Tables.Add(_projectItems);

                    dataGridView1.DataSource = _ds;
                    dataGridView1.DataMember = _projectItems.TableName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.GetMessage(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

        }

        /// <summary>
        /// Loads a project if needed, then shows the stored relations for its namespace in a
        /// read-only window. The button is hidden when associations are disabled.
        /// </summary>
        private void PB_DISPLAY_ASSOCIATIONS_Click(object sender, EventArgs e)
        {
            using (new WaitCursor(this))
            {
                try
                {
                    CheckProjectLoaded();

                    var oDataStartNameSpace = _project.GetODataStartNameSpace();

                    var associationsWithODataSchema = GetAssociationsForODataNameSpace(oDataStartNameSpace);


                    var f = CreateFormDataTableGridView(associationsWithODataSchema);
                    f.Text = $"Relations in [{oDataStartNameSpace}]";
                    f.Show();
                    f.GetDataGridView().AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.GetMessage(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Loads a project if needed, then shows the stored columns for its namespace in a
        /// read-only window.
        /// </summary>
        private void PB_DISPLAY_FIELDS_Click(object sender, EventArgs e)
        {
            using (new WaitCursor(this))
            {
                try
                {
                    CheckProjectLoaded();

                    var oDataStartNameSpace = _project.GetODataStartNameSpace();

                    var entitiesWithODataSchema = GetExistingFieldsForODataNameSpace(oDataStartNameSpace);


                    var f = CreateFormDataTableGridView(entitiesWithODataSchema);
                    f.Text = $"Fields in [{oDataStartNameSpace}]";
                    f.Show();
                    f.GetDataGridView().AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.GetMessage(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Loads a project if needed, then always prompts for credentials and applies them to the
        /// project.
        /// </summary>
        private void PB_SETLOGIN_Click(object sender, EventArgs e)
        {
            using (new WaitCursor(this))
            {
                try
                {
                    CheckProjectLoaded();

                    SetLogin(_project, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.GetMessage(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Builds the service URI for queries and opens it. Ctrl appends "/$metadata", the OData
        /// metadata document path. Process.Start with a URL relies on shell execution to open the
        /// default browser.
        /// </summary>
        private void PB_VIEW_METADATA_Click(object sender, EventArgs e)
        {
            using (new WaitCursor(this))
            {
                try
                {
                    CheckProjectLoaded();

                    var uri = _project.BuildODataURI(Typen.ZalviRoPrjItemQuery,
                        "CnDOData").ToString();

                    if (KeyStateInfo.GetKeyState(Keys.ControlKey).IsPressed)
                    {
                        uri += "/$metadata";
                    }

                    Start(uri);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.GetMessage(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // AutoPopDelay is in milliseconds, so each tooltip stays visible for 145 seconds.
            toolTip1.AutoPopDelay = 145000;
            toolTip1.SetToolTip(PB_LOAD_PROJECT,
                "Load a RENRINO Project from Shared Folder in the ZalviRo Web Portal.");

            toolTip1.SetToolTip(PB_STORE_SCHEMA, "Read Queries, and update the OData Schema in the CnDOData Database.");
            toolTip1.SetToolTip(PB_DISPLAY_FIELDS, "Display the Columns defined for the current Project in the CnDOData Database.");
            toolTip1.SetToolTip(PB_DISPLAY_ASSOCIATIONS, "Display the Associations defined for the current Project in the CnDOData Database.");
            toolTip1.SetToolTip(PB_SETLOGIN, "Set the Login to get the parameters value in the selected Queries when updating the OData Schema.");
            toolTip1.SetToolTip(PB_VIEW_METADATA, "View Service document / Metadata in default Web Browser.");
            toolTip1.SetToolTip(IDCANCEL, "Quit this app.");
        }

        /// <summary>
        /// All exceptions from Cleanup are swallowed so that closing is never blocked. Cleanup
        /// itself has already shown any warning.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                Cleanup();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the read-only grid window with this form's icon and records it in
        /// _createdFormDataTableGridView.
        /// </summary>
        private FormDataTableGridView CreateFormDataTableGridView(DataTable dt)
        {
            var f = new FormDataTableGridViewRO(dt);
            f.Icon = Icon;
            _createdFormDataTableGridView.Add(f);

            return f;
        }

        /// <summary>
        /// Shows the login dialog. Cancel stores an empty user and an empty password instead of
        /// leaving them unset. The dialog's plain password has Wipe called on it in every path,
        /// including exceptions.
        /// </summary>
        private void GetLogin()
        {
            var dlg = new LoginBox();
            try
            {
                var result = dlg.ShowDialog(this);
                if (DialogResult.Cancel == result)
                {
                    _zalviroUser = string.Empty;
                    _password = string.Empty.ToSecureString();
                    return;
                }
                _zalviroUser = dlg.User;
                _password = dlg.Pass.ToSecureString();
            }
            finally
            {
                dlg.Pass.Wipe();
            }
        }

        /// <summary>
        /// In Windows authentication mode nothing happens. Otherwise it prompts when no user is
        /// known yet or when showLoginDialogAlways is set. It then passes an empty first argument,
        /// the user and the password to the project.
        /// </summary>
        private void SetLogin(IZalviRoProject project, bool showLoginDialogAlways = false)
        {
            if (!_windowsAuthenticationMode)
            {
                if ((null == _zalviroUser)
                 || showLoginDialogAlways)
                {
                    GetLogin();
                }

                // The plain password exists only during the SetLogin call and is wiped in finally.
                // A null _password passes null.
                string password = null;
                try
                {
                    if (_password != null)
                    {
                        password = _password.ToNonSecureString();
                    }

                    project.SetLogin(
                        string.Empty,
                        _zalviroUser,
                        password);
                }
                finally
                {
                    if (password != null)
                    {
                        password.Wipe();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the manager's arguments, closes the current project, runs the manager and waits
        /// for it, then opens the temp file it wrote. A nonzero exit code throws, and the previous
        /// project stays closed.
        /// </summary>
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "We need to Close project outside of here")]
        private IZalviRoProject GetProject(string tempWfv, bool reloadLast = false)
        {
            IZalviRoProject result = null;
            // ExpandEnvironmentVariables leaves an undefined variable as literal text, so Start
            // then fails to find the executable. Unquoted: Start takes the path as one file name
            // (Mono finds no file whose name holds the quotes).
            var exe = ExpandEnvironmentVariables("%D7VISION_PATH%\\ZalviRo\\ZalviRo.Builder.WFVManager.exe");
            // The temp file path is quoted so that a path containing spaces stays a single
            // argument.
            var arguments = $"OPEN \"{tempWfv}\"";
            // The current project's metadata must be read here, before Cleanup closes it and sets
            // _project to null.
            if (reloadLast
             && _project != null)
            {
                var metaData = _project.GetMetaData();
                var url = metaData.Get("WebPortalURL");
                var path = metaData.Get("WebPortalPath");
                // Quotes inside the URL or path are escaped as backslash-quote. Example: a"b
                // becomes a\"b inside "…". A null value becomes an empty quoted argument.
                arguments += $" /s \"{url?.Replace("\"", "\\\"")}\" /p \"{path?.Replace("\"", "\\\"")}\"";
            }

            // Only the project is closed here. The temp file must stay, because the manager writes
            // to it and Open reads it afterwards.
            Cleanup(closeProjectOnly: true);

            using (new WaitCursor(this))
            {
                using (var p = Start(exe, arguments))
                {
                    // Wait for it to complete, before trying it's results
                    p.WaitForExit();

                    if (0 != p.ExitCode)
                    {
                        throw new Exception("Unable to load project.");
                    }

                    // The project object is obtained only after the process has exited with code
                    // 0.
                    result = new CnDvnrtEXO().GetProject();
                }
            }

            result.Open(tempWfv);
            // Passing false prompts only if no user is known yet, so later loads reuse the
            // credentials entered before.
            SetLogin(result, false);
            return result;
        }

        /// <summary>
        /// Returns the stored entity rows for this machine whose namespace starts with the given
        /// prefix. The "%" added to the parameter makes the LIKE match "Ns.5" and any other
        /// namespace beginning with "Ns".
        /// </summary>
        private DataTable GetExistingEntitiesForODataNameSpace(string oDataStartNameSpace)
        {
            using (var ctx = GetContext())
            {
                // ExecuteReader requires an open connection. The cast requires the context to use
                // a SQLite connection (the cache database is SQLite here).
                ctx.Database.Connection.Open();
                using (var command = ((SQLiteConnection)ctx.Database.Connection).CreateCommand())
                {
                    // The column names listed here are the ones AddAndUpdateODataSchemaFlagColumn
                    // reads: NameSpace, EntityName, EntityFlags, CachingAssembly, CachingType,
                    // CachingParameters and Caching_ID.
                    command.CommandText = @"select NameSpace, EntityName, EntityFlags, Caching, CachingAssembly, CachingType, CachingParameters, Caching_ID from dbo.EntitiesView
 where MachineName = @machineName
 and NameSpace like @nameSpace
 ";
                    command.Parameters.AddWithValue("@machineName", System.Environment.MachineName);
                    command.Parameters.AddWithValue("@nameSpace", oDataStartNameSpace + "%");

                    var reader = command.ExecuteReader();
                    var result = new DataTable("ExistingSchemasForODataNameSpace");
                    result.Load(reader);
                    return result;
                }
            }
        }

        /// <summary>
        /// Same connection handling and filters as the entity lookup. It returns every ColumnsView
        /// column, ordered by namespace, entity and column number.
        /// </summary>
        private DataTable GetExistingFieldsForODataNameSpace(string oDataStartNameSpace)
        {
            using (var ctx = GetContext())
            {
                ctx.Database.Connection.Open();
                using (var command = ((SQLiteConnection)ctx.Database.Connection).CreateCommand())
                {
                    command.CommandText = @"select * from dbo.ColumnsView
 where MachineName = @machineName
 and NameSpace like @nameSpace
 order by NameSpace, EntityName, ColNo";
                    command.Parameters.AddWithValue("@machineName", System.Environment.MachineName);
                    command.Parameters.AddWithValue("@nameSpace", oDataStartNameSpace + "%");
                    var reader = command.ExecuteReader();
                    var result = new DataTable("ExistingSchemasForODataNameSpace");
                    result.Load(reader);
                    return result;
                }
            }
        }

        /// <summary>
        /// Same connection handling and filters as the entity lookup. It returns every
        /// RelationsView column, ordered for display.
        /// </summary>
        private DataTable GetAssociationsForODataNameSpace(string oDataStartNameSpace)
        {
            using (var ctx = GetContext())
            {
                ctx.Database.Connection.Open();
                using (var command = ((SQLiteConnection)ctx.Database.Connection).CreateCommand())
                {
                    command.CommandText = @"select * from [dbo].[RelationsView]
 where MachineName = @machineName
 and NameSpace like @nameSpace
 order by NameSpace, SourceEntityName, Name, ID";
                    command.Parameters.AddWithValue("@machineName", System.Environment.MachineName);
                    command.Parameters.AddWithValue("@nameSpace", oDataStartNameSpace + "%");
                    var reader = command.ExecuteReader();
                    var result = new DataTable("ExistingSchemasForODataNameSpace");
                    result.Load(reader);
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns a copy of the project items with the ODataSchema, ODataCaching and
        /// ODataGlobalCache columns added and filled for each item found among the stored entities,
        /// sorted so that those items come first. Every row's Type must hold an int, because .Value
        /// throws otherwise.
        /// </summary>
        private DataTable AddAndUpdateODataSchemaFlagColumn(string oDataStartNameSpace, DataTable projectItems, DataTable entitiesWithODataSchema, bool disposeProjectItems = false)
        {
            var result = projectItems.Copy();
            if (disposeProjectItems)
            {
                projectItems.Dispose();
            }
            // These columns are added to the copy only. Rows with no matching entity keep DBNull
            // in all three.
            result.Columns.Add("ODataSchema", typeof(bool));
            result.Columns.Add("ODataCaching", typeof(object));
            result.Columns.Add("ODataGlobalCache", typeof(bool));

            // Inner join on namespace and name. The item side builds its namespace from its type,
            // for example "Ns" with type value 5 gives "Ns.5". If several entities match one item,
            // the last pair processed sets its values.
            foreach (var schemaItem in from items in result.AsEnumerable()
                                       join entities in entitiesWithODataSchema.AsEnumerable() on
                                         new
                                         {
                                             nameSpace = BuildNameSpace(oDataStartNameSpace, (Typen)(items["Type"] as int?).Value),
                                             entityName = items["Name"].ToString()
                                         }
                                       equals
                                         new
                                         {
                                             nameSpace = entities["NameSpace"].ToString(),
                                             entityName = entities["EntityName"].ToString()
                                         }
                                       select new
                                       {
                                           ProjectItem = items,
                                           Entity = entities
                                       })
            {
                schemaItem.ProjectItem["ODataSchema"] = true;
                var cachingId = schemaItem.Entity["Caching_ID"];
                ICachingBehavior cachingBehavior;
                // A missing Caching_ID means no caching row exists, so the default behavior is
                // used. Otherwise the behavior is rebuilt from its assembly, type name and
                // parameter text.
                if ((DBNull.Value == cachingId) || (cachingId == null))
                {
                    cachingBehavior = CachingBehavior.DefaultCachingBehavior;
                }
                else
                {
                    cachingBehavior = CachingBehavior.FromAssemblyAndTypeName(
                        schemaItem.Entity["CachingAssembly"].ToString(),
                        schemaItem.Entity["CachingType"].ToString(),
                        schemaItem.Entity["CachingParameters"].ToString());
                }
                schemaItem.ProjectItem["ODataCaching"] = cachingBehavior;

                var entityFlags = schemaItem.Entity["EntityFlags"];
                if ((DBNull.Value == entityFlags) || (entityFlags == null))
                {
                    entityFlags = 0;
                }
                // Only the GloballyCachedData bit decides the checkbox. Example: stored flags
                // containing that bit plus others give true, and 0 or DBNull gives false.
                if(((EntityFlags) entityFlags & EntityFlags.GloballyCachedData) != 0 )
                {
                    schemaItem.ProjectItem["ODataGlobalCache"] = true;
                }
                else
                {
                    schemaItem.ProjectItem["ODataGlobalCache"] = false;
                }
            }



            // Sort order - Selected first, then order by Type and then by Name
            result = Sort(result, disposeProjectItemsWithODataSchemaFlag: false);

            return result;
        }

        /// <summary>
        /// Sets the sort on the input table's DefaultView and returns a new table in that order.
        /// ODataSchema is sorted descending, so true rows come first, and rows left DBNull sort
        /// after them. Ties are ordered by Type and then Name.
        /// </summary>
        private DataTable Sort(DataTable projectItemsWithODataSchemaFlag, bool disposeProjectItemsWithODataSchemaFlag = false)
        {
            projectItemsWithODataSchemaFlag.DefaultView.Sort = "ODataSchema desc, Type, Name";
            projectItemsWithODataSchemaFlag = projectItemsWithODataSchemaFlag.DefaultView.ToTable();
            return projectItemsWithODataSchemaFlag;
        }

        /// <summary>
        /// Joins the start namespace and the item type's integer value with a dot. The joined value
        /// is used as a database key and in the window title.
        /// </summary>
        private string BuildNameSpace(string oDataStartNameSpace, Typen projectItemType)
        {
            return $"{oDataStartNameSpace}.{((int)projectItemType).ToString()}";
        }

        /// <summary>
        /// While Ctrl is held, the buttons show their alternate actions. The timer is started so
        /// the labels can be restored later.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (_project != null)
                {
                    // Modify button text
                    PB_LOAD_PROJECT.Text = "Reload last project...";
                }
                else
                {
                    PB_LOAD_PROJECT.Text = "no current project to reload";
                }

                PB_VIEW_METADATA.Text = "View Metadata Document...";

                if (!timer1.Enabled)
                {
                    timer1.Start();
                }
            }
        }

        /// <summary>
        /// Restores the labels as soon as a key-up arrives with Ctrl no longer down.
        /// </summary>
        private void Form1_KeyUp(object sender, KeyEventArgs e)
        {
            if (!e.Control)
            {
                RestoreDefaultButtonText();
            }
        }

        /// <summary>
        /// Every second it checks the physical Ctrl state and restores the labels once Ctrl is up.
        /// This also covers a release that happens while another window has focus, so the form
        /// never receives the KeyUp.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (!(KeyStateInfo.GetKeyState(Keys.ControlKey).IsPressed))
            {
                timer1.Stop();
                RestoreDefaultButtonText();
            }
        }

        private void RestoreDefaultButtonText()
        {
            PB_LOAD_PROJECT.Text = _loadProjectTitle;

            PB_VIEW_METADATA.Text = _viewMetadataTitle;
        }

        private void IDCANCEL_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Key used by the Store diff. Equality covers Type, Name and the ODataSchema flag, so the
        /// same item with a different flag counts as not matching.
        /// </summary>
        private class TypeAndName : IEqualityComparer<TypeAndName>, IEquatable<TypeAndName>
        {
            public string Type { get; set; }

            public string Name { get; set; }

            public bool? ODataSchema { get; set; }

            /// <summary>
            /// Type and name must both match before the flags are compared. Two null flags count as
            /// equal.
            /// </summary>
            public bool Equals(TypeAndName x, TypeAndName y)
            {
                if (x.Type == y.Type
                 && x.Name == y.Name)
                {
                    return x.ODataSchema == y.ODataSchema;
                }
                return false;
            }

            public int GetHashCode(TypeAndName obj)
            {
                return (Type == null ? 0 : Type.GetHashCode()) ^ (Name == null ? 0 : Name.GetHashCode());
            }

            public bool Equals(TypeAndName other)
            {
                if (other == null
                 && this == null)
                {
                    return true;
                }
                return Equals(this, other);
            }
        }

        #region Designer

        /// <summary>
        /// Holds the tooltip and the timer, so Dispose releases both of them with the form.
        /// </summary>
        private IContainer components;
        private DataGridView dataGridView1;
        private Button PB_LOAD_PROJECT;
        private Button PB_DISPLAY_ASSOCIATIONS;
        private Button PB_STORE_SCHEMA;
        private Button IDCANCEL;
        private Button PB_DISPLAY_FIELDS;
        private Button PB_SETLOGIN;
        private PictureBox pictureBox1;
        private ToolTip toolTip1;
        private Button PB_VIEW_METADATA;
        /// <summary>
        /// A Windows Forms timer that ticks on the UI thread every 1000 ms. It only runs between a
        /// Ctrl press and the release it detects.
        /// </summary>
        private Timer timer1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid and the button column. It wires the button and form events and makes the
        /// load button the accept button and Close the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.PB_LOAD_PROJECT = new System.Windows.Forms.Button();
            this.PB_DISPLAY_ASSOCIATIONS = new System.Windows.Forms.Button();
            this.PB_STORE_SCHEMA = new System.Windows.Forms.Button();
            this.IDCANCEL = new System.Windows.Forms.Button();
            this.PB_DISPLAY_FIELDS = new System.Windows.Forms.Button();
            this.PB_SETLOGIN = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.PB_VIEW_METADATA = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(13, 13);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.Size = new System.Drawing.Size(608, 405);
            this.dataGridView1.TabIndex = 1000;
            // 
            // PB_LOAD_PROJECT
            // 
            this.PB_LOAD_PROJECT.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_LOAD_PROJECT.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_LOAD_PROJECT.Location = new System.Drawing.Point(653, 13);
            this.PB_LOAD_PROJECT.Name = "PB_LOAD_PROJECT";
            this.PB_LOAD_PROJECT.Size = new System.Drawing.Size(200, 23);
            this.PB_LOAD_PROJECT.TabIndex = 10;
            this.PB_LOAD_PROJECT.Text = "Load Project from Portal...";
            this.PB_LOAD_PROJECT.UseVisualStyleBackColor = true;
            this.PB_LOAD_PROJECT.Click += new System.EventHandler(this.PB_LOAD_PROJECT_Click);
            // 
            // PB_DISPLAY_ASSOCIATIONS
            // 
            this.PB_DISPLAY_ASSOCIATIONS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_DISPLAY_ASSOCIATIONS.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_DISPLAY_ASSOCIATIONS.Location = new System.Drawing.Point(653, 100);
            this.PB_DISPLAY_ASSOCIATIONS.Name = "PB_DISPLAY_ASSOCIATIONS";
            this.PB_DISPLAY_ASSOCIATIONS.Size = new System.Drawing.Size(200, 23);
            this.PB_DISPLAY_ASSOCIATIONS.TabIndex = 40;
            this.PB_DISPLAY_ASSOCIATIONS.Text = "Display Relations...";
            this.PB_DISPLAY_ASSOCIATIONS.UseVisualStyleBackColor = true;
            this.PB_DISPLAY_ASSOCIATIONS.Click += new System.EventHandler(this.PB_DISPLAY_ASSOCIATIONS_Click);
            // 
            // PB_STORE_SCHEMA
            // 
            this.PB_STORE_SCHEMA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_STORE_SCHEMA.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_STORE_SCHEMA.Location = new System.Drawing.Point(653, 42);
            this.PB_STORE_SCHEMA.Name = "PB_STORE_SCHEMA";
            this.PB_STORE_SCHEMA.Size = new System.Drawing.Size(200, 23);
            this.PB_STORE_SCHEMA.TabIndex = 20;
            this.PB_STORE_SCHEMA.Text = "Store Schema to OData DB";
            this.PB_STORE_SCHEMA.UseVisualStyleBackColor = true;
            this.PB_STORE_SCHEMA.Click += new System.EventHandler(this.PB_STORE_SCHEMA_Click);
            // 
            // IDCANCEL
            // 
            this.IDCANCEL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.IDCANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.IDCANCEL.Location = new System.Drawing.Point(653, 187);
            this.IDCANCEL.Name = "IDCANCEL";
            this.IDCANCEL.Size = new System.Drawing.Size(200, 23);
            this.IDCANCEL.TabIndex = 150;
            this.IDCANCEL.Text = "Close";
            this.IDCANCEL.UseVisualStyleBackColor = true;
            this.IDCANCEL.Click += new System.EventHandler(this.IDCANCEL_Click);
            // 
            // PB_DISPLAY_FIELDS
            // 
            this.PB_DISPLAY_FIELDS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_DISPLAY_FIELDS.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_DISPLAY_FIELDS.Location = new System.Drawing.Point(653, 71);
            this.PB_DISPLAY_FIELDS.Name = "PB_DISPLAY_FIELDS";
            this.PB_DISPLAY_FIELDS.Size = new System.Drawing.Size(200, 23);
            this.PB_DISPLAY_FIELDS.TabIndex = 30;
            this.PB_DISPLAY_FIELDS.Text = "Display Fields...";
            this.PB_DISPLAY_FIELDS.UseVisualStyleBackColor = true;
            this.PB_DISPLAY_FIELDS.Click += new System.EventHandler(this.PB_DISPLAY_FIELDS_Click);
            // 
            // PB_SETLOGIN
            // 
            this.PB_SETLOGIN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_SETLOGIN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_SETLOGIN.Location = new System.Drawing.Point(653, 129);
            this.PB_SETLOGIN.Name = "PB_SETLOGIN";
            this.PB_SETLOGIN.Size = new System.Drawing.Size(200, 23);
            this.PB_SETLOGIN.TabIndex = 50;
            this.PB_SETLOGIN.Text = "Set Login...";
            this.PB_SETLOGIN.UseVisualStyleBackColor = true;
            this.PB_SETLOGIN.Click += new System.EventHandler(this.PB_SETLOGIN_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = global::TordeNex.Properties.Resources.OData_logo_normal;
            this.pictureBox1.Location = new System.Drawing.Point(821, 386);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1001;
            this.pictureBox1.TabStop = false;
            // 
            // PB_VIEW_METADATA
            // 
            this.PB_VIEW_METADATA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PB_VIEW_METADATA.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PB_VIEW_METADATA.Location = new System.Drawing.Point(653, 158);
            this.PB_VIEW_METADATA.Name = "PB_VIEW_METADATA";
            this.PB_VIEW_METADATA.Size = new System.Drawing.Size(200, 23);
            this.PB_VIEW_METADATA.TabIndex = 60;
            this.PB_VIEW_METADATA.Text = "View Service Document...";
            this.PB_VIEW_METADATA.UseVisualStyleBackColor = true;
            this.PB_VIEW_METADATA.Click += new System.EventHandler(this.PB_VIEW_METADATA_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AcceptButton = this.PB_LOAD_PROJECT;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.IDCANCEL;
            this.ClientSize = new System.Drawing.Size(865, 441);
            this.Controls.Add(this.PB_VIEW_METADATA);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.PB_SETLOGIN);
            this.Controls.Add(this.PB_DISPLAY_FIELDS);
            this.Controls.Add(this.IDCANCEL);
            this.Controls.Add(this.PB_STORE_SCHEMA);
            this.Controls.Add(this.PB_DISPLAY_ASSOCIATIONS);
            this.Controls.Add(this.PB_LOAD_PROJECT);
            this.Controls.Add(this.dataGridView1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "ZalviRo OData Schema Updater";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Designer
    }
}
