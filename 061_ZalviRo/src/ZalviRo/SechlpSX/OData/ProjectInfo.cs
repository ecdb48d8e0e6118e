/*
 * Finds a project's folder from a user's shared-folder menu item and derives an OData namespace
 * from the menu alias, item id and relative path. It can also open the project through COM and
 * match its queries against entities stored in the OData database. The constructor always sets
 * FullPath and both namespaces, and only then, if asked, runs LoadProject. LoadProject opens and
 * logs in to the project, reads its query names, loads the stored entities under the ".1"
 * namespace and merges the two. The static checks build an instance without loading the project,
 * and Dispose closes and releases the COM project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Core.Exceptions;
using ZalviRo.Secure.ProdData;
using ZalviRo.Secure.ProdData.Menus;
using ZalviRo.Secure.UserManagement;
using d7vnrtEXLib;
using SECHLPSXLib;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using ZalviRo.OData.Server.Configuration;
using ZalviRo.Configuration.Common;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Provider.RENRINO;
using ZalviRo.Core.Strings;

namespace ZalviRo.SechlpSX.OData
{
    /// <summary>
    /// Kinds of ProjectInfoException; the static OData checks turn
    /// OnlyRegularSharedFoldersAreSupported into a false result instead of rethrowing it.
    /// </summary>
    public enum ProjectInfoExceptionEnum
    {
        Zero = 0,
        Generic,
        NotASharedFolder,
        OnlyRegularSharedFoldersAreSupported
    }

    partial class ProjectInfo : IDisposable
    {
        /// <summary>
        /// May be null, because the static checks pass null; it becomes plain text only inside
        /// SetLogin, which wipes that copy.
        /// </summary>
        SecureString _password;
        List<string> _queriesInProject;
        List<EntityDto2> _entitiesCurrentlyInODataDB;
        /// <summary>
        /// The stored entities plus one placeholder, holding only a Name, for each project query
        /// that has no stored entity.
        /// </summary>
        List<EntityDto2> _entities;
        IDictionary<string, EntityDto2> _mapNameToEntity;
        bool _disposed = false;

        public bool EnableAssociations { get; internal set; }

        public string MenuAlias { get; private set; }
        public int MenuItemId { get; private set; }
        public string RelativePath { get; private set; }
        public string FullPath { get; private set; }

        public UserAndGroups UserAndGroups { get; private set; }
        public IZalviRoProject Project { get; private set; }

        public string ODataStartNameSpace { get; private set; }
        /// <summary>
        /// The ODataStartNameSpace with ".1" appended, so "N" becomes "N.1"; every database lookup
        /// in this class uses this value.
        /// </summary>
        public string ODataStartNameSpace1 { get; private set; }

        /// <summary>
        /// GetProjectPath runs inside the constructor, so a missing menu item or an unsupported
        /// folder fails construction before any namespace is built.
        /// </summary>
        public ProjectInfo(UserAndGroups userAndGroups, SecureString password, 
            string menuAlias, int menuItemId, string relativePath, bool loadProject)
        {
            _password = password;

            MenuAlias = menuAlias;
            MenuItemId = menuItemId;
            RelativePath = relativePath;
            UserAndGroups = userAndGroups;

            FullPath = GetProjectPath();

            ODataStartNameSpace = GetODataStartNameSpace();
            ODataStartNameSpace1 = ODataStartNameSpace + ".1";

            if (loadProject)
            {
                LoadProject();
            }
        }

        public ProjectInfo(UserAndGroups userAndGroups, SecureString password,
            string menuAlias, int menuItemId, string relativePath) :
            this(userAndGroups, password, menuAlias, menuItemId, relativePath, true)
        {
        }

        /// <summary>
        /// Returns true when at least one DB-enabled entity exists under ODataStartNameSpace1; the
        /// project does not need to be opened.
        /// </summary>
        public bool IsRENRINOProjectODataEnabled()
        {
            using (CnDODataEntities context = Common.GetContext())
            {
                ISchemas schemas = new Schemas();

                var entities = schemas.GetEntitiesTypeInfoEx(ODataStartNameSpace1, GetSchemasMode.OnlyDbEnabled);
                return entities.Count > 0;
            }
        }

        public bool IsRENRINOQueryODataEnabled(string queryName)
        {
            using (CnDODataEntities context = Common.GetContext())
            {
                ISchemas schemas = new Schemas();

                var entities = schemas.GetEntitiesTypeInfoEx(ODataStartNameSpace1, GetSchemasMode.OnlyDbEnabled);
                return (entities.FindEntityTypeInfo(queryName, false) != null);
            }
        }

        /// <summary>
        /// Passes loadProject false, so there is no COM open and no login. A folder path with user
        /// or group placeholders yields false. MenuNotFoundForUser yields false only when
        /// throwIfMenuNotFoundForUser is false, and every other exception propagates.
        /// </summary>
        public static bool IsRENRINOProjectODataEnabled(UserAndGroups userAndGroups, string menuAlias, int menuItemID, string relativePath,
            bool throwIfMenuNotFoundForUser = true)
        {
            try
            {
                ProjectInfo info = new ProjectInfo(userAndGroups, null, menuAlias, menuItemID, relativePath, false);
                return info.IsRENRINOProjectODataEnabled();
            }
            catch (ProjectInfoException ex)
            {
                if (ex.Type == ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported)
                {
                    return false;
                }
                throw;
            }
            catch (ZalviRo.Secure.ProdData.Menus.MenuException ex0)
            {
                if (!throwIfMenuNotFoundForUser && ex0.Type == ZalviRo.Secure.ProdData.Menus.MenuExceptionEnum.MenuNotFoundForUser)
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Works the same way as the project-level check, but tests one query name against the
        /// DB-enabled entities.
        /// </summary>
        public static bool IsRENRINOQueryODataEnabled(UserAndGroups userAndGroups, string menuAlias, int menuItemID, string relativePath, string queryName,
            bool throwIfMenuNotFoundForUser = true)
        {
            try
            {
                ProjectInfo info = new ProjectInfo(userAndGroups, null, menuAlias, menuItemID, relativePath, false);
                return info.IsRENRINOQueryODataEnabled(queryName);
            }
            catch (ProjectInfoException ex)
            {
                if (ex.Type == ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported)
                {
                    return false;
                }
                throw;
            }
            catch (MenuException ex0)
            {
                if (!throwIfMenuNotFoundForUser && ex0.Type == MenuExceptionEnum.MenuNotFoundForUser)
                {
                    return false;
                }
                throw;
            }
        }

        void testAutoMapper()
        {
            using (CnDODataEntities context = Common.GetContext())
            {
                var currentMachine = MachineDto.GetCurrentMachine(context);
                var allMachines = MachineDto.GetAll(context);
                var nameSpaceCurrentMachine = NameSpaceDto.GetCurrentMachine(context);
            }
        }

        /// <summary>
        /// The order matters: reading queries needs the opened project, and the merge needs both
        /// the query names and the stored entities. UpdateODataEnabledFlags runs last, on the
        /// merged map.
        /// </summary>
        void LoadProject()
        {
            OpenProject();
            LoadQueriesName();
            LoadEntitiesCurrentlyInODataDB();
            _mapNameToEntity = AddOtherQueriesToEntities();
            UpdateODataEnabledFlags();
        }

        void LoadQueriesName()
        {
            _queriesInProject = new List<string>();
            IZalviRoQueryItems queries = Project.Queries;
            int queryCount = queries.Count;
            foreach (object item in queries)
            {
                var query = item as IZalviRoPrjItemQueryBase;
                // Names are kept in enumeration order, and repeated names are not removed here.
                _queriesInProject.Add(query.Name);
            }
        }

        /// <summary>
        /// Only shared-folder menu items are accepted. Environment variables in the physical path
        /// are expanded first, so with DATA=D:\x, "%DATA%\Shared" and the relative path "proj\a"
        /// give "D:\x\Shared\proj\a".
        /// </summary>
        string GetProjectPath()
        {
            Menus menus = new Menus(UserAndGroups);
            var item = menus.FindMenuItem(MenuAlias, MenuItemId);

            var data = item.Interface as ID7MenuSharedFolderItemData;
            if (data == null)
            {
                ProjectInfoException.ThrowNotASharedFolder(MenuAlias, MenuItemId);
            }

            string path0 = Environment.ExpandEnvironmentVariables(data.PhysicalPath);
            // Paths containing a per-user or per-group placeholder, in any letter case, are
            // rejected because they do not name one fixed folder.
            if (path0.Contains("<user>", StringComparison.InvariantCultureIgnoreCase) ||
               path0.Contains("<group>", StringComparison.InvariantCultureIgnoreCase))
            {
                ProjectInfoException.ThrowUserOrGroupSharedFolder(MenuAlias, MenuItemId);
            }

            // Under Path.Combine, a rooted RelativePath replaces the shared-folder path entirely.
            return Path.Combine(path0, RelativePath);
        }

        void OpenProject()
        {
            // The constructor normally sets FullPath already; the path is only recomputed when
            // FullPath is null.
            if (FullPath == null)
            {
                FullPath = GetProjectPath();
            }

            ICnDvnrt zalviRo = new CnDvnrtEXO();

            Project = zalviRo.GetProject();
            Project.Open(FullPath);

            // The login is set after Open, on the project that is already open.
            SetLogin();
        }

        /// <summary>
        /// NT passes the user without domain and the password, which may be null. External and
        /// ZALVIRO pass only a serialized user and auth-mode string. DDI passes both. Any other
        /// mode makes no login call.
        /// </summary>
        void SetLogin()
        {
            string auth;
            string password = null;
            try
            {
                switch (UserAndGroups.AuthMode)
                {
                    case UserAndAuthenticationMode.AuthMode.NT:
                        if (_password != null)
                        {
                            password = _password.ToNonSecureString();
                        }
                        Project.SetLogin(string.Empty, UserAndGroups.GetUserWithoutDomain(), password);
                        break;

                    case UserAndAuthenticationMode.AuthMode.External:
                    case UserAndAuthenticationMode.AuthMode.ZALVIRO:
                        auth = new UserAndAuthenticationMode { User = UserAndGroups.GetUserWithoutDomain(), AuthenticationMode = UserAndGroups.AuthMode }.ToString();
                        Project.SetLoginEx(string.Empty, string.Empty, string.Empty, auth);
                        break;

                    case UserAndAuthenticationMode.AuthMode.DDI:
                        auth = new UserAndAuthenticationMode { User = UserAndGroups.GetUserWithoutDomain(), AuthenticationMode = UserAndGroups.AuthMode }.ToString();
                        if (_password != null)
                        {
                            password = _password.ToNonSecureString();
                        }
                        Project.SetLoginEx(string.Empty, UserAndGroups.GetUserWithoutDomain(), password, auth);
                        break;
                }
            }
            finally
            {
                // The finally block means the plain-text copy is wiped even when the login call
                // throws.
                if (password != null)
                {
                    password.Wipe();
                }
            }
        }

        void LoadEntitiesCurrentlyInODataDB()
        {
            using (CnDODataEntities context = Common.GetContext())
            {
                List<EntityDto2> list = EntityDto2.Get(context, ODataStartNameSpace1).ToList();
                _entitiesCurrentlyInODataDB = new List<EntityDto2>(list);
            }
        }

        /// <summary>
        /// Example: stored A and B with queries B and C give A, B and new C. Stored entities stay
        /// even when their query has left the project. ToDictionary throws ArgumentException if two
        /// stored entities share a Name, or if a query name with no stored entity appears twice.
        /// </summary>
        IDictionary<string, EntityDto2> AddOtherQueriesToEntities()
        {
            var mapNameToEntity = _entitiesCurrentlyInODataDB.Select(t => new { t.Name, t }).ToDictionary(x => x.Name, x => x.t);
            _entities = new List<EntityDto2>();
            foreach (EntityDto2 data in _entitiesCurrentlyInODataDB)
            {
                _entities.Add(data);
            }

            foreach (string queryName in _queriesInProject)
            {
                if (!mapNameToEntity.ContainsKey(queryName))
                {
                    _entities.Add(new EntityDto2 { Name = queryName });
                }
            }

            // The map is rebuilt so that it covers the placeholders as well as the stored
            // entities.
            mapNameToEntity = _entities.Select(t => new { t.Name, t }).ToDictionary(x => x.Name, x => x.t);
            return mapNameToEntity;
        }

        public string GetODataStartNameSpace()
        {
            // Both kinds of slash become dots, so the relative path "sub\proj" contributes the
            // segments "sub.proj".
            return Provider.BuildNameSpace(new string[] { MenuAlias, MenuItemId.ToString(), RelativePath.Replace('\\', '.').Replace('/', '.') }, 0, 3);
        }

        public Uri BuildODataURI(string itemName, bool metadata = false,
            string scheme = "http", string host = "localhost", int port = -1,
            string root = "CnDOData", tagZalviRoProjectItemType itemType = tagZalviRoProjectItemType.ZalviRoPrjItemQuery)
        {
            // The base URI is built with metadata false, and then itemName is appended after a
            // slash.
            Uri baseUri = this.BuildODataURI(false, scheme, host, port, root, itemType);
            return new Uri(baseUri.ToString() + "/" + itemName);
        }

        /// <summary>
        /// The flag is set before cleanup, so a later call does nothing even if the first one
        /// threw. FinalReleaseComObject drops every runtime reference to the COM project, and
        /// errors from Close or the release are swallowed.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                try
                {
                    if (Project != null)
                    {
                        Project.Close();
                        Marshal.FinalReleaseComObject(Project);
                        Project = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
