/*
 * Exposes a COM-visible service through which native or .NET callers can ask whether a project, or
 * a query in it, has OData enabled, get its OData URL and cache settings, or rebuild the OData
 * database for a menu folder. Each public method turns the raw COM arguments (an int auth mode and
 * an object holding the group names) into a UserAndGroups, opens a ProjectInfo in a using block
 * and passes the work to it. The static constructor configures the ORM and the mapper and keeps
 * the server config that UpdateODataDatabase reads later. Folder-type ProjectInfoExceptions become
 * empty results, while other errors pass through ThrowForNonDotNetCaller, which decides how they
 * are rethrown. The DTO classes copy ORM records for the current machine name through a single
 * AutoMapper instance.
 */
namespace ZalviRo.SechlpSX.OData
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Data;
    using ZalviRo.MS.OData.Data.Caching;
    using ZalviRo.MS.OData.Metadata;
    using ZalviRo.MS.OData.OrmCache;

    using ZalviRo.Core;
    using ZalviRo.Core.Exceptions;
    using ZalviRo.Core.Strings;
    using ZalviRo.Core.Win32;

    using AutoMapper;

    /// <summary>
    /// Result object handed back to COM callers. A default instance (Enabled false, numbers zero,
    /// ODataUrl null) is how the methods below report that OData is off or not applicable. The
    /// setters are internal, so only this assembly fills it in.
    /// </summary>
    class D7ProjectItemODataInfo : SECHLPSXLib.D7ProjectItemODataInfoXO, SECHLPSXLib.ID7ProjectItemODataInfo
    {
        /// <summary>
        /// Copied from the query's ODataCacheDelay and read together with CacheDelayUnit. It stays
        /// 0 in project-level results.
        /// </summary>
        public int CacheDelay { get; internal set; }

        public int CacheDelayUnit { get; internal set; }

        public int CacheMode { get; internal set; }

        public bool Enabled { get; internal set; }

        public bool GlobalCache { get; internal set; }

        /// <summary>
        /// Null in every default instance; set only when Enabled is true.
        /// </summary>
        public string ODataUrl { get; internal set; }
    }

    /// <summary>
    /// Exception tagged with a ProjectInfoExceptionEnum. D7ODataSchemaTools checks Type to tell the
    /// two folder cases apart from real failures.
    /// </summary>
    public class ProjectInfoException : Exception<ProjectInfoExceptionEnum>
    {
        public ProjectInfoException(string msg, ProjectInfoExceptionEnum type) : base(msg, null, type) { }

        /// <summary>
        /// Constructors that take no type use ProjectInfoExceptionEnum.Generic.
        /// </summary>
        public ProjectInfoException(string msg) : base(msg, null, ProjectInfoExceptionEnum.Generic) { }

        public ProjectInfoException(string msg, System.Exception innerException, ProjectInfoExceptionEnum type) : base(msg, innerException, type) { }

        public ProjectInfoException(string msg, System.Exception innerException) : base(msg, innerException, ProjectInfoExceptionEnum.Generic) { }

        /// <summary>
        /// Always throws and never returns despite its return type. For menuItemId 12 and alias
        /// "Main" the message reads "Menu Item [12] in menu [Main] is not a shared folder, ...",
        /// tagged NotASharedFolder.
        /// </summary>
        public static ProjectInfoException ThrowNotASharedFolder(string menuAlias, int menuItemId)
        {
            throw new ProjectInfoException("Menu Item [" + menuItemId.ToString() +
                                               "] in menu [" + menuAlias +
                                               "] is not a shared folder, and a shared folder was expected.", ProjectInfoExceptionEnum.NotASharedFolder);
        }

        /// <summary>
        /// Always throws, tagged OnlyRegularSharedFoldersAreSupported. The public methods of
        /// D7ODataSchemaTools turn this type into an empty string or a default info object instead
        /// of an error.
        /// </summary>
        public static ProjectInfoException ThrowUserOrGroupSharedFolder(string menuAlias, int menuItemId)
        {
            throw new ProjectInfoException("Menu Item [" + menuItemId.ToString() +
                                               "] in menu [" + menuAlias +
                                               "] is a group or a user shared folder. This is not supported.", ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported);
        }

    }

    /// <summary>
    /// The fixed GUID and the default interface give COM clients a stable class identity and the
    /// ID7ODataSchemaTools vtable.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("F9B927C4-7252-4DB8-97B4-D3DF52DEC69B")]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(SECHLPSXLib.ID7ODataSchemaTools))]
    public class D7ODataSchemaTools : SECHLPSXLib.ID7ODataSchemaTools
    {
        /// <summary>
        /// Set once by the static constructor. Only GeneralSettings.EnableAssociations is read from
        /// it here.
        /// </summary>
        private static ZalviRo.OData.Server.Configuration.CnDODataServerConfig _cnDODataServerConfig;
        /// <summary>
        /// Null until the first error needs it. After that it holds one answer for the whole
        /// process.
        /// </summary>
        private static bool? _calledByNonDotNetExeOrDll;

        /// <summary>
        /// Runs once before first use of the type, so ORM and mapper setup happen before any public
        /// method body.
        /// </summary>
        static D7ODataSchemaTools()
        {
            try
            {
                Kernel.OutputDebugString("static D7ODataSchemaTools(): ConfigureOrm()\n");
                _cnDODataServerConfig = StaticConfiguration.ConfigureOrm();
                StaticConfiguration.ConfigureMapper();
                Kernel.OutputDebugString("static D7ODataSchemaTools(): OK\n");
            }
            catch (System.Exception ex)
            {
                // Failures here are written to the debug output with a stack trace and an 80-dash
                // separator, not rethrown. An exception escaping a static constructor would make
                // every later use of the type fail with TypeInitializationException.
                var message = ZalviRo.Core.ExceptionBase.GetMessage(true, ex, 5, true);
                if (ex.StackTrace != null)
                {
                    message += System.Environment.NewLine + ex.StackTrace;
                }
                message += new string('-', 80) + "\n";
                Kernel.OutputDebugString("static D7ODataSchemaTools(): " + message);
            }
        }

        /// <summary>
        /// Rebuilds the OData database for the folder or project that MenuAlias, MenuItemID and
        /// RelativePath point to, and returns whatever string UpdateCnDODataDB produces. For the
        /// two folder-type errors it returns an empty string.
        /// </summary>
        public string UpdateODataDatabase(string UID, object userGroupsStringArray, string PWD, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath)
        {
            try
            {
                // A null password becomes empty so that ToSecureString always gets a string.
                if (string.IsNullOrEmpty(PWD)) { PWD = string.Empty; }
                System.Security.SecureString encryptedPWD = PWD.ToSecureString();

                var authMode = (Secure.UserManagement.UserAndAuthenticationMode.AuthMode)AuthMode;
                // The cast throws InvalidCastException unless the caller passed a string array.
                // That exception then goes through the general catch below.
                string[] userGroupsStrArray = (string[])userGroupsStringArray;

                using (var project = new ProjectInfo(new Secure.ProdData.UserAndGroups(UID, userGroupsStrArray, authMode),
                                                     encryptedPWD,
                                                     MenuAlias,
                                                     MenuItemID,
                                                     RelativePath))
                {
                    // Must be set before UpdateCnDODataDB runs so the update follows the
                    // configured association setting.
                    project.EnableAssociations = _cnDODataServerConfig.GeneralSettings.EnableAssociations;

                    return project.UpdateCnDODataDB();
                }
            }
            catch (ProjectInfoException ex)
            {
                if (ex.Type == ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported ||
                    ex.Type == ProjectInfoExceptionEnum.NotASharedFolder)
                {
                    return string.Empty;
                }
                // Either throws a replacement exception or returns, in which case the bare throw
                // rethrows the original with its stack intact.
                ThrowForNonDotNetCaller(ex);
                throw;
            }
            catch (System.Exception ex)
            {
                Kernel.OutputDebugString(ex.GetMessage(true, 5));
                ThrowForNonDotNetCaller(ex);
                throw;
            }
            finally
            {
                // Runs on every exit path, normal or exceptional, so PWD.Wipe is called whatever
                // happens above.
                if (null != PWD)
                {
                    PWD.Wipe();
                }
            }
        }
        
        /// <summary>
        /// Asks ProjectInfo statically, without opening a project or taking a password. There is no
        /// folder-type filter here, so those ProjectInfoExceptions reach the caller like any other
        /// error.
        /// </summary>
        public bool IsRENRINOProjectODataEnabled(string UID, object userGroupsStringArray, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath)
        {
            try
            {
                var authMode = (Secure.UserManagement.UserAndAuthenticationMode.AuthMode)AuthMode;
                string[] userGroupsStrArray = (string[])userGroupsStringArray;
                return ProjectInfo.IsRENRINOProjectODataEnabled(new Secure.ProdData.UserAndGroups(UID, userGroupsStrArray, authMode),
                                                                            MenuAlias,
                                                                            MenuItemID,
                                                                            RelativePath);
            }
            catch (System.Exception ex)
            {
                ThrowForNonDotNetCaller(ex);
                throw;
            }
        }

        /// <summary>
        /// Same as the project check but for the query called QueryName, again with no folder-type
        /// filter.
        /// </summary>
        public bool IsRENRINOQueryODataEnabled(string UID, object userGroupsStringArray, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath, string QueryName)
        {
            try
            {
                var authMode = (Secure.UserManagement.UserAndAuthenticationMode.AuthMode)AuthMode;
                string[] userGroupsStrArray = (string[])userGroupsStringArray;

                return ProjectInfo.IsRENRINOQueryODataEnabled(new Secure.ProdData.UserAndGroups(UID, userGroupsStrArray, authMode),
                                                                          MenuAlias,
                                                                          MenuItemID,
                                                                          RelativePath,
                                                                          QueryName);
            }
            catch (System.Exception ex)
            {
                ThrowForNonDotNetCaller(ex);
                throw;
            }
        }

        /// <summary>
        /// Opens the project without a password and returns the OData URI built for service
        /// "CnDOData". The metadata flag is passed straight to BuildODataURI.
        /// </summary>
        public string GetRENRINOProjectODataDocument(string UID, object userGroupsStringArray, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath, bool metadata, string scheme, string Host, int Port)
        {
            try
            {
                var authMode = (Secure.UserManagement.UserAndAuthenticationMode.AuthMode)AuthMode;
                string[] userGroupsStrArray = (string[])userGroupsStringArray;

                using (var project = new ProjectInfo(new Secure.ProdData.UserAndGroups(UID, userGroupsStrArray, authMode), null, MenuAlias, MenuItemID, RelativePath))
                {
                    return project.BuildODataURI(metadata, scheme, Host, Port, "CnDOData", d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemQuery).ToString();
                }
            }
            catch (System.Exception ex)
            {
                ThrowForNonDotNetCaller(ex);
                throw;
            }
        }


        /// <summary>
        /// Returns a filled info object only when ItemType is 1 and the named query has OData
        /// enabled. Any other case, including the two folder-type errors, gives a default instance.
        /// </summary>
        public SECHLPSXLib.D7ProjectItemODataInfoXO GetRENRINOProjectItemODataInfo(string UID, object userGroupsStringArray, string PWD, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath,
                                                                               int ItemType, string ItemName, string scheme, string Host, int Port)
        {
            try
            {
                var authMode = (Secure.UserManagement.UserAndAuthenticationMode.AuthMode)AuthMode;
                string[] userGroupsStrArray = (string[])userGroupsStringArray;
                var userAndGroups = new Secure.ProdData.UserAndGroups(UID, userGroupsStrArray, authMode);

                // The inner try handles only the folder-type ProjectInfoExceptions. Anything else,
                // including what the inner catch rethrows or throws, reaches the outer catch and
                // is logged there once more.
                if (string.IsNullOrEmpty(PWD)) { PWD = string.Empty; }
                System.Security.SecureString encryptedPWD = PWD.ToSecureString();
                try
                {
                    using (var project = new ProjectInfo(userAndGroups,
                                                         encryptedPWD,
                                                         MenuAlias,
                                                         MenuItemID,
                                                         RelativePath))
                    {
                        // Because of the short-circuit, IsRENRINOQueryODataEnabled is never called
                        // for item types other than 1.
                        if (ItemType == 1 && project.IsRENRINOQueryODataEnabled(ItemName))
                        {
                            // Looked up only after the enabled check has passed for ItemName.
                            var query = project.Project.Queries[ItemName];

                            // This overload takes ItemName, so the URI names the query itself.
                            // Metadata is always false here.
                            var uri = project.BuildODataURI(ItemName, false, scheme, Host, Port, "CnDOData", d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemQuery).ToString();
                            return new D7ProjectItemODataInfo()
                            {
                                Enabled = true,
                                CacheMode = query.ODataCacheMode,
                                CacheDelay = query.ODataCacheDelay,
                                CacheDelayUnit = query.ODataCacheDelayUnit,
                                GlobalCache = query.ODataGlobalCache,
                                ODataUrl = uri
                            };
                        }
                        else
                        {
                            // Default instance: Enabled false, cache fields zero, ODataUrl null.
                            return new D7ProjectItemODataInfo();
                        }
                    }
                }
                catch (ProjectInfoException ex)
                {
                    if (ex.Type == ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported ||
                        ex.Type == ProjectInfoExceptionEnum.NotASharedFolder)
                    {
                        return new D7ProjectItemODataInfo();
                    }
                    ThrowForNonDotNetCaller(ex);
                    throw;
                }
            }
            catch (System.Exception ex)
            {
                // Writes the message and the stack trace to the debug output before the
                // caller-dependent rethrow.
                Kernel.OutputDebugString(ZalviRo.Core.ExceptionBase.GetMessage(true, ex, 5, true) + System.Environment.NewLine);
                Kernel.OutputDebugString(ex.StackTrace + System.Environment.NewLine);
                ThrowForNonDotNetCaller(ex);
                throw;
            }
        }

        /// <summary>
        /// The argument conversion sits outside the try, so a bad cast here reaches the caller
        /// directly without passing through ThrowForNonDotNetCaller.
        /// </summary>
        public SECHLPSXLib.D7ProjectItemODataInfoXO GetRENRINOProjectODataInfo(string UID, object userGroupsStringArray, int AuthMode, string MenuAlias, int MenuItemID, string RelativePath,
                                                                           string scheme, string Host, int Port)
        {
            var authMode = (Secure.UserManagement.UserAndAuthenticationMode.AuthMode)AuthMode;
            string[] userGroupsStrArray = (string[])userGroupsStringArray;
            var userAndGroups = new Secure.ProdData.UserAndGroups(UID, userGroupsStrArray, authMode);
            try
            {
                using (var project = new ProjectInfo(userAndGroups, null, MenuAlias, MenuItemID, RelativePath))
                {
                    if (!project.IsRENRINOProjectODataEnabled())
                    {
                        return new D7ProjectItemODataInfo();
                    }
                    else
                    {
                        // Only Enabled and ODataUrl are filled in. The cache fields keep their
                        // defaults because cache settings are read per query, not per project.
                        var uri = project.BuildODataURI(false, scheme, Host, Port, "CnDOData", d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemQuery).ToString();
                        return new D7ProjectItemODataInfo()
                        {
                            Enabled = true,
                            ODataUrl = uri
                        };
                    }
                }
            }
            catch (ProjectInfoException ex)
            {
                if (ex.Type == ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported ||
                    ex.Type == ProjectInfoExceptionEnum.NotASharedFolder)
                {
                    return new D7ProjectItemODataInfo();
                }
                ThrowForNonDotNetCaller(ex);
                throw;
            }
            catch (System.Exception ex)
            {
                ThrowForNonDotNetCaller(ex);
                throw;
            }
        }

        /// <summary>
        /// When GetCalledByNonDotNetAssembly is true, the original is replaced by a plain
        /// System.Exception carrying only the text from ExceptionBase.GetMessage. Otherwise it
        /// returns and the caller rethrows the original exception.
        /// </summary>
        private static void ThrowForNonDotNetCaller(System.Exception ex)
        {
            if (GetCalledByNonDotNetAssembly())
            {
                throw new System.Exception(ZalviRo.Core.ExceptionBase.GetMessage(true, ex, 5, true));
            }
        }

        /// <summary>
        /// Walks the current stack once and gives true when no frame with a known declaring type
        /// belongs to another assembly. The answer is cached in _calledByNonDotNetExeOrDll, so the
        /// first error decides for every later call in the process.
        /// </summary>
        private static bool GetCalledByNonDotNetAssembly()
        {
            if (!_calledByNonDotNetExeOrDll.HasValue)
            {
                var thisAssembly = Assembly.GetExecutingAssembly();
                // GetFrames can return null. An empty array makes Any false, so the cached answer
                // becomes true.
                var frames = new StackTrace().GetFrames() ?? new StackFrame[0];
                _calledByNonDotNetExeOrDll = !frames.Select(f => f.GetMethod())
                                                    .Any(m => m != null && m.DeclaringType != null && m.DeclaringType.Assembly != thisAssembly);
            }
            return _calledByNonDotNetExeOrDll.Value;
        }

    }
}

namespace ZalviRo.SechlpSX.OData
{
    using System;
    using System.Linq;
    using ZalviRo.MS.OData.Data.Caching;
    using ZalviRo.MS.OData.OrmCache;
    using AutoMapper;

    /// <summary>
    /// Holds the process-wide mapper. ConfigureMapper must run before any Get method below, or
    /// Mapper is still null when they call Map.
    /// </summary>
    internal class Dto
    {
        /// <summary>
        /// The one mapper of the process, built by ConfigureMapper; every Map call in the DTO classes goes through it.
        /// </summary>
        internal static IMapper Mapper { get; private set; }

        /// <summary>
        /// Each call builds a new configuration and replaces Mapper. Entity has maps to both
        /// EntityDto and EntityDto2, so the generic Get can produce either.
        /// </summary>
        public static void ConfigureMapper()
        {
            Mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<Machine, MachineDto>();
                cfg.CreateMap<NameSpace, NameSpaceDto>();
                cfg.CreateMap<Entity, EntityDto>();
                cfg.CreateMap<Entity, EntityDto2>();
                cfg.CreateMap<Column, ColumnDto>();
                cfg.CreateMap<CachingRule, CachingRuleDto>();
            }).CreateMapper();
        }

    }

    internal class MachineDto
    {
        public NameSpaceDto[] NameSpaces { get; set; }

        /// <summary>
        /// Despite the name, filters on Environment.MachineName, so it returns only the rows whose
        /// Name equals this machine's name.
        /// </summary>
        public static MachineDto[] GetAll(CnDODataEntities context)
        {
            return Dto.Mapper.Map<Machine[], MachineDto[]>(context.Machines.Where(data => data.Name == Environment.MachineName).ToArray());
        }
        /// <summary>
        /// Maps every matching row, then takes the first, or null when none match.
        /// </summary>
        public static MachineDto GetCurrentMachine(CnDODataEntities context)
        {
            return Dto.Mapper.Map<Machine[], MachineDto[]>(context.Machines.Where(data => data.Name == Environment.MachineName).ToArray()).FirstOrDefault();
        }
    }

    internal class NameSpaceDto
    {
        public string Name { get; set; }
        public EntityDto[] Entities { get; set; }

        /// <summary>
        /// Uses the first machine row with this machine's name and returns its namespaces. When no
        /// such row exists it returns an empty array, not null.
        /// </summary>
        public static NameSpaceDto[] GetCurrentMachine(CnDODataEntities context)
        {
            var machine = context.Machines.Where(data => data.Name == Environment.MachineName).FirstOrDefault();
            if (null == machine) { return new NameSpaceDto[0]; }
            return Dto.Mapper.Map<NameSpace[], NameSpaceDto[]>(context.NameSpaces.Where(data => data.Machine_ID == machine.ID).ToArray());
        }
    }

    internal class EntityDto
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public int Flag { get; set; }

        /// <summary>
        /// Typed view over Flag. Reading casts the stored int and setting writes the int back, with
        /// no check of which bits are valid.
        /// </summary>
        public ZalviRo.MS.OData.Metadata.EntityFlags EntityFlags
        {
            get
            {
                return (ZalviRo.MS.OData.Metadata.EntityFlags)(Flag);
            }
            set
            {
                Flag = (int)value;
            }
        }

        public DateTime? PreviousModificationTime { get; set; }
        public DateTime? ModificationTime { get; set; }
        public ColumnDto[] Columns { get; set; }
        public CachingRuleDto CachingRule { get; set; }

        /// <summary>
        /// Two lookups, machine by name and then namespace by name within that machine, each
        /// returning an empty T array on a miss. Matching entities are mapped to T through the
        /// Entity-to-T map in ConfigureMapper.
        /// </summary>
        public static T[] Get<T>(CnDODataEntities context, string nameSpace) where T : EntityDto
        {
            var machine = context.Machines.Where(data => data.Name == Environment.MachineName).FirstOrDefault();
            if (null == machine) { return new T[0]; }

            var ns = context.NameSpaces.Where(data => data.Machine_ID == machine.ID && data.Name == nameSpace).FirstOrDefault();
            if (null == ns) { return new T[0]; }
            return Dto.Mapper.Map<Entity[], T[]>(context.Entities.Where(data => data.NameSpace_ID == ns.ID).ToArray());
        }

        public static EntityDto[] Get(CnDODataEntities context, string nameSpace)
        {
            return Get<EntityDto>(context, nameSpace);
        }

        public override string ToString()
        {
            // Name followed by the enum's text, which for combined flags is a comma-separated list
            // of names.
            return Name + ",flags=" + EntityFlags.ToString();
        }
    }

    internal class EntityDto2 : EntityDto
    {
        public bool ODataEnabled { get; set; }
        public ICachingBehavior CachingBehavior { get; set; }

        /// <summary>
        /// Hides EntityDto.Get, so a call through EntityDto2 marks every returned entity
        /// ODataEnabled = true after mapping.
        /// </summary>
        public new static EntityDto2[] Get(CnDODataEntities context, string nameSpace)
        {
            var result = EntityDto.Get<EntityDto2>(context, nameSpace);
            foreach (var e in result) { e.ODataEnabled = true; }
            return result;
        }

        public override string ToString()
        {
            return base.ToString() + ",OData=" + ODataEnabled.ToString();
        }
    }

    /// <summary>
    /// Flat copy of a Column, filled by AutoMapper from members of the same names.
    /// </summary>
    internal class ColumnDto
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public int Length { get; set; }
        public int Scale { get; set; }
        public bool Nullable { get; set; }
        public int ColNo { get; set; }
        public int KeyIndex { get; set; }
        public string Description { get; set; }
    }

    internal class CachingRuleDto
    {
        public string Description { get; set; }
        public string Assembly { get; set; }
        public string TypeName { get; set; }
        public string Parameters { get; set; }
    }

    /// <summary>
    /// Value resolver that gives the number of entities in a NameSpace for an int destination
    /// member.
    /// </summary>
    internal class NumberOfEntitiesResolver : IValueResolver<NameSpace, object, int>
    {
        public int Resolve(ZalviRo.MS.OData.OrmCache.NameSpace source, object destination, int destMember, ResolutionContext context)
        {
            return source.Entities.Count;
        }
    }

}
