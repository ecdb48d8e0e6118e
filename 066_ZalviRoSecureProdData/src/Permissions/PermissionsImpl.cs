/*
 * Builds the permission set of one user from stored permission properties and answers access
 * checks against it. The constructor reads the user's groups, admin flag and menu aliases through
 * a helper object, then LoadPermissions parses each property that names a flat permission into a
 * list of allow or deny rules per permission. Afterwards it adds self-scoped default rules, and
 * derived rules that depend on which permissions are already defined. Application, object, task
 * and shared-folder queries convert their rights into flat permissions and evaluate them in
 * InternalGetFlatPermissionAccess. An admin short-circuits every check to Allowed. The Request
 * methods throw UnauthorizedAccessException when the evaluated access falls short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Secure.ProdData.Permissions.Exceptions;
using ZalviRo.Secure.ProdData.Permissions.InfraStructure;
using ZalviRo.Secure.ProdData.Properties;

namespace ZalviRo.Secure.ProdData.Permissions
{
    using ZalviRo.Secure.UserManagement;

    /// <summary>
    /// Rules are held per flat permission in one dictionary that is filled once during
    /// construction; every later query only reads it.
    /// </summary>
    public class PermissionsImpl : Properties.Properties, IPermissions, ITasksPermissions, ISharedFoldersPermissions
    {
        #region Private Members Variables and Properties

        /// <summary>
        /// Backing field for _isechlpSXHelpers; always read through that property.
        /// </summary>
        private IsechlpSXHelpers __isechlpSXHelpers;
        /// <summary>
        /// The current user's groups, held case-insensitively; set only through the Groups
        /// property.
        /// </summary>
        private HashSet<string> _groups;
        /// <summary>
        /// Maps each flat permission to its ordered rule list; order matters because evaluation
        /// keeps the first decisive match and stops at the first denial.
        /// </summary>
        private Dictionary<FlatPermissions, IList<IFlatPermissionInfo>> _mapPermissionsToPermissionInfos;

        private IsechlpSXHelpers _isechlpSXHelpers
        {
            get { return __isechlpSXHelpers; }
            // A null assignment installs a new sechlpSXHelpers, so the constructor's default null
            // argument still leaves a working helper.
            set { if (value == null) __isechlpSXHelpers = new sechlpSXHelpers(); else __isechlpSXHelpers = value; }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Exposes the live dictionary as a read-only view; the rule lists inside are the same
        /// instances this class appends to.
        /// </summary>
        public IReadOnlyDictionary<FlatPermissions, IList<IFlatPermissionInfo>> Rules { get { return _mapPermissionsToPermissionInfos; } }

        #endregion

        #region Public Static Members

        /// <summary>
        /// Passes a null admin flag, so the constructor reads the flag from the user's stored
        /// properties.
        /// </summary>
        public static PermissionsImpl GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null)
        {
            return new PermissionsImpl(userOrExternallyAuthenticatedString, null, filter);    
        }

        /// <summary>
        /// Lets internal callers supply the admin flag and skip the user-properties lookup.
        /// </summary>
        internal static PermissionsImpl GetPermissions(string userOrExternallyAuthenticatedString, bool userIsAdmin, IGetFlatPermissionsFilter filter = null)
        {
            return new PermissionsImpl(userOrExternallyAuthenticatedString, userIsAdmin, filter);
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists.
        /// </summary>
        private static IGetPropertiesFilter BuilderFilter(IGetFlatPermissionsFilter filter) 
        {
            // A null filter becomes the filter that accepts all flat permissions, so the base
            // class loads every permission property.
            if (filter == null) filter = new InfraStructure.GetAllFlatPermissionsFilter();
            return new InfraStructure.GetPropertiesFilterWithGetPermissionsFilter(filter);
        }

        #endregion

        #region Constructors and protected methods

        public PermissionsImpl(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null, IsechlpSXHelpers isechlpSXHelpers = null)
            : this(userOrExternallyAuthenticatedString, null, filter, isechlpSXHelpers)
        { }

        /// <summary>
        /// Field order matters here: Groups must be set before LoadPermissions, because the
        /// group-wide rule expands to these groups at parse time. The user name is also needed for
        /// self rules.
        /// </summary>
        internal PermissionsImpl(string userOrExternallyAuthenticatedString, bool? isAdmin, IGetFlatPermissionsFilter filter, IsechlpSXHelpers isechlpSXHelpers = null)
            : base(userOrExternallyAuthenticatedString, BuilderFilter(filter), isechlpSXHelpers)
        {
            //Test Purpose
            _isechlpSXHelpers = isechlpSXHelpers;
            // A null result from the helper becomes an empty array, so Groups is never null.
            Groups = GetUserGroups(userOrExternallyAuthenticatedString);
            if (isAdmin == null)
            {
                SECHLPSXLib.IGenericPropertiesStore userProps = GetUserProperties(userOrExternallyAuthenticatedString);
                // Reads the administrator property at index 0 and casts it to bool.
                IsAdmin = (bool)userProps.GetAt(SECHLPSXLib.UserPropertiesEnum.UserProp_IsAdministrator.ToString(),0);
            }
            else
            {
                IsAdmin = isAdmin.Value;
            }
            // Menu aliases come from the same helper and default to an empty array.
            MenuAliases = GetUserMenuAliases(userOrExternallyAuthenticatedString);
            LoadPermissions();
        }

        /// <summary>
        /// The order is required: defaults go on top of parsed rules, and
        /// AddRequiredApplicationPermissions inspects Rules as left by both earlier steps.
        /// </summary>
        private void LoadPermissions()
        {
            ParsePermissions();
            AddSharedFoldersDefaultPermissions();
            AddRequiredApplicationPermissions();
        }



        /// <summary>
        /// Looks up the property literal for the permission and returns every stored value for it.
        /// </summary>
        internal string[] GetPermissionValue(FlatPermissions permission)
        {
            return GetPropertyValues(FlatPermissionNames.MapPermissionsToLiteral[permission]);
        }

        private IList<string> SplitParams(string elem)
        {
            // For "verb(a, b , a)" this returns ["a", "b"]; "verb()" gives an empty list.
            var split = elem.Split(new[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the text between the first pair of parentheses is kept; anything after the
            // closing one is dropped.
            var parameters = split.Length > 1 ? split[1] : string.Empty;
            var splitParameters = parameters.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var cleanedParameters = from data in splitParameters select data.Trim();
            // Distinct is case-sensitive here, so "user.A" and "user.a" both survive.
            var uniqueParameters = (from cleanedParameter in cleanedParameters select cleanedParameter).Distinct();
            return (from uniqueParameter in uniqueParameters select uniqueParameter).ToList();
        }

        /// <summary>
        /// Creates an Allowed rule for one named principal of the given kind with no menu
        /// restriction.
        /// </summary>
        private void AddPermission<TWho>(IList<IFlatPermissionInfo> permissionInfos, FlatPermissions permission, string name) where TWho : Who, new()
        {
            TWho who = new TWho { Name = name };
            var rule = new FlatPermissionInfo(permission, who, FlatAccess.Allowed, null);
            permissionInfos.Add(rule);
        }

        /// <summary>
        /// Menu rules apply to every principal and carry the menu name that the rule's own Matches
        /// compares against.
        /// </summary>
        private void AddMenuPermission(IList<IFlatPermissionInfo> permissionInfos, FlatPermissions permission, string menu)
        {
            var rule = new FlatPermissionInfo(permission, new WhoBase(PermissionsWho.All), FlatAccess.Allowed, menu);
            permissionInfos.Add(rule);
        }

        /// <summary>
        /// Each parameter has the form kind.name, for example "group.Sales" or "user.bob", or is a
        /// bare keyword such as the all or self literal.
        /// </summary>
        private void SplitParamsAndAddToPermissionList(IList<IFlatPermissionInfo> permissionInfos, FlatPermissions flatPermission, string parameters)
        {
            foreach (var elem in SplitParams(parameters))
            {
                // Only the first two dot-separated parts are used, so "group.a.b" yields the group
                // "a".
                string[] whoTypeWhoObject = elem.Split('.');
                string whoType = whoTypeWhoObject[0].Trim();
                if (whoTypeWhoObject.Length > 1)
                {
                    string who = whoTypeWhoObject[1].Trim();

                    if (ParserStrings.Txt_Group.Contains(whoType, StringComparer.InvariantCultureIgnoreCase))
                    {
                        // The all-groups keyword expands into one rule per group of the current
                        // user at load time; groups added to the user later are not covered.
                        if (ParserStrings.Txt_GroupsAll.Contains(who, StringComparer.InvariantCultureIgnoreCase))
                        {
                            foreach (var group in Groups)
                            {
                                AddPermission<GroupWho>(permissionInfos, flatPermission, group);
                            }
                        } else
                        {
                            // Any other name becomes a rule for that single group.
                            AddPermission<GroupWho>(permissionInfos, flatPermission, who);                            
                        }
                    }
                    else if (ParserStrings.Txt_User.Contains(whoType, StringComparer.InvariantCultureIgnoreCase))
                    {
                        AddPermission<UserWho>(permissionInfos, flatPermission, who);
                    }
                    else if (ParserStrings.Txt_Menu.Contains(whoType, StringComparer.InvariantCultureIgnoreCase))
                    {
                        // A parameter kind that matches none of group, user or menu adds no rule
                        // and raises no error.
                        AddMenuPermission(permissionInfos, flatPermission, who);
                    }
                }
                else
                {
                    if (ParserStrings.Txt_All.Contains(whoType, StringComparer.InvariantCultureIgnoreCase))
                    {
                        // Bare all keyword: one Allowed rule that applies to any principal.
                        permissionInfos.Add(new FlatPermissionInfo(flatPermission, new WhoBase(PermissionsWho.All), FlatAccess.Allowed, null));
                    }
                    else if (ParserStrings.Txt_Self.Contains(whoType, StringComparer.InvariantCultureIgnoreCase))
                    {
                        // Bare self keyword: a rule bound to the current user's name.
                        AddPermission<SelfWho>(permissionInfos, flatPermission, User);
                    }
                }
                
            }
        }


        /// <summary>
        /// Rule grammar per value: unquoted text split on ';' into rules, each a deny keyword, an
        /// allow-all keyword, a bare self keyword (older string set only) or an allow verb with a
        /// parameter list.
        /// </summary>
        private void ParsePermissions()
        {
            _mapPermissionsToPermissionInfos = new Dictionary<FlatPermissions, IList<IFlatPermissionInfo>>();

            IProperty[] properties = GetProperties();

            // Once a permission is denied it is skipped in any later property with the same
            // literal, so a denial cannot be undone by later text.
            HashSet<FlatPermissions> deniedPermissions = new HashSet<FlatPermissions>();

            foreach (IProperty property in properties)
            {
                FlatPermissions flatPermission;
                if (FlatPermissionNames.MapLiteralToPermissions.TryGetValue(property.Name, out flatPermission))
                {
                    // Skips only later properties; rules after the denial in the same value are
                    // still appended to the reset list, after the Denied entry.
                    if (deniedPermissions.Contains(flatPermission))
                        continue;

                    var permissionInfos = GetOrCreatePermissionInfosForFlatPermission(flatPermission);

                    // Values are re-read by the permission's literal name rather than from the
                    // property object.
                    List<string> unquotedPermission = (from oneValue in GetPermissionValue(flatPermission) select Unquote(oneValue)).ToList();

                    foreach (string onePermissionRules in unquotedPermission)
                    {
                        foreach (string oneRule in onePermissionRules.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            string trimmedOneRule = oneRule.Trim();
                            // A denial discards every rule collected so far for this permission
                            // and replaces them with one Denied rule for all principals.
                            if (ParserStrings.Txt_DeniedAll.Contains(trimmedOneRule, StringComparer.InvariantCultureIgnoreCase) || ParserStrings.Txt_Denied.Contains(trimmedOneRule, StringComparer.InvariantCultureIgnoreCase))
                            {
                                permissionInfos = ResetPermissionInfosForFlatPermission(flatPermission);
                                deniedPermissions.Add(flatPermission);
                                permissionInfos.Add(new FlatPermissionInfo(flatPermission, new WhoBase(PermissionsWho.All), FlatAccess.Denied, null));
                            }
                            else if (ParserStrings.Txt_AllowAll.Contains(trimmedOneRule, StringComparer.InvariantCultureIgnoreCase))
                            {
                                permissionInfos.Add(new FlatPermissionInfo(flatPermission, new WhoBase(PermissionsWho.All), FlatAccess.Allowed, null));
                            }
                            else if (!ParserStrings.UsingNewStrings && ParserStrings.Txt_Self.Contains(trimmedOneRule, StringComparer.InvariantCultureIgnoreCase))
                            {
                                permissionInfos.Add(new FlatPermissionInfo(flatPermission, new SelfWho(User, null), FlatAccess.Allowed, null));
                            }
                            else
                            {
                                // For "Allow(user.bob)" the verb is "Allow"; rules whose verb is
                                // not an allow literal are ignored.
                                string permissionVerb = trimmedOneRule.Split('(')[0];
                                if (ParserStrings.Txt_Allow.Contains(permissionVerb, StringComparer.InvariantCultureIgnoreCase))
                                {
                                    SplitParamsAndAddToPermissionList(permissionInfos, flatPermission, trimmedOneRule);
                                }
                            }
                        }
                    }
                }
            }

            // Only when the base class returned no properties at all; one unrelated property is
            // enough to suppress these defaults.
            if (properties.Length == 0)
                AddV13CompatibleDefaultPermissions();
        }

        /// <summary>
        /// Appends rather than replaces, so a self rule can follow an existing Denied rule for the
        /// same permission.
        /// </summary>
        private void AddSelfWhoFlatPermission(FlatPermissions flatPermission, FlatAccess access = FlatAccess.Allowed)
        {
            var permissions = GetOrCreatePermissionInfosForFlatPermission(flatPermission);
            permissions.Add(new FlatPermissionInfo(flatPermission, new SelfWho(User, null), access, null));
        }

        /// <summary>
        /// Lets the user create dashboards and pivots and write and delete in their own folder.
        /// </summary>
        private void AddV13CompatibleDefaultPermissions()
        {
            AddSelfWhoFlatPermission(FlatPermissions.DashboardCreate, FlatAccess.Allowed);
            AddSelfWhoFlatPermission(FlatPermissions.PivotCreate, FlatAccess.Allowed);
            AddSelfWhoFlatPermission(FlatPermissions.UserFolderWrite, FlatAccess.Allowed);
            AddSelfWhoFlatPermission(FlatPermissions.UserFolderDelete, FlatAccess.Allowed);
        }

        /// <summary>
        /// Add the default permissions of each object type for the user himself
        /// </summary>
        private void AddSharedFoldersDefaultPermissions()
        {
            // For each object type and each of its default rights, looks up the flat permission
            // and grants it to the user themself.
            foreach (var pair in InfraStructure.FlatAndUnflattenedData.MapObjectTypeToDefaultAccess)
            {
                ObjectType objectType = pair.Key;
                foreach (Rights defaultAccess in pair.Value)
                {
                    FlatPermissions flatPermission;
                    try
                    {
                        // Uses the indexer, so a missing type and right combination makes the
                        // lookup throw and construction fails.
                        flatPermission = InfraStructure.FlatAndUnflattenedData.MapObjectTypeAndAccessToFlatPermissions[new InfraStructure.FlatAndUnflattenedData.ObjectTypeAndAccess() { ObjectType = objectType, Rights = defaultAccess }];
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    AddSelfWhoFlatPermission(flatPermission, FlatAccess.Allowed);
                }
            }
        }

        /// <summary>
        /// An object authorization may require some application authorizations.
        /// In this method we imply these required rights when the object authorization is defined and not denied.
        /// </summary>
        private void AddRequiredApplicationPermissions()
        {
            foreach (var pair in InfraStructure.FlatAndUnflattenedData.MapObjectAuthorizationToRequiredApplicationAuthorization)
            {
                FlatPermissions requiredPermission = pair.Key;
                IList<IFlatPermissionInfo> permissions;
                // A permission counts as defined only if it has an entry with at least one rule;
                // parsed, default and V13 rules all qualify.
                if (Rules.TryGetValue(requiredPermission, out permissions))
                {
                    if (permissions.Count > 0)
                    {
                        var deniedAccess =
                            from data in permissions
                            where data.Access == FlatAccess.Denied
                            select data;

                        // A single Denied rule anywhere in the list blocks all the implied grants
                        // for that key.
                        if (deniedAccess.Count() == 0)
                        {
                            //Only approve permissions if there is no explicit denied FLatAccess for the requiredPermission
                            foreach (FlatPermissions flatPermission in pair.Value)
                            {
                                AddSelfWhoFlatPermission(flatPermission, FlatAccess.Allowed);
                            }
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Creates and registers an empty list on first use, so callers can always append.
        /// </summary>
        private IList<IFlatPermissionInfo> GetOrCreatePermissionInfosForFlatPermission(FlatPermissions permission)
        {
            IList<IFlatPermissionInfo> permissionInfos;
            if (!_mapPermissionsToPermissionInfos.TryGetValue(permission, out permissionInfos))
            {
                permissionInfos = new List<IFlatPermissionInfo>();
                _mapPermissionsToPermissionInfos[permission] = permissionInfos;
            }
            return permissionInfos;
        }

        /// <summary>
        /// Registers a fresh list instead of clearing the old one, so references taken before the
        /// reset keep their rules.
        /// </summary>
        private IList<IFlatPermissionInfo> ResetPermissionInfosForFlatPermission(FlatPermissions permission)
        {
            _mapPermissionsToPermissionInfos.Remove(permission);

            var permissionInfos = new List<IFlatPermissionInfo>();
            _mapPermissionsToPermissionInfos[permission] = permissionInfos;
            return permissionInfos;
        }


        public string[] Groups
        {
            // Returns a fresh array on each call; its order follows the HashSet and is not the
            // source order.
            get { return _groups.ToArray(); }
            private set
            {
                // make the list unique but case insensitive
                _groups = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                // Keeps the first spelling of each name, so ["Sales", "SALES"] becomes ["Sales"].
                var uniqueValues = (from data in value select data).Distinct(StringComparer.InvariantCultureIgnoreCase);
                foreach (var uniqueValue in uniqueValues)
                {
                    _groups.Add(uniqueValue);
                }
            }
        }

        /// <summary>
        /// Set once from the helper's menu descriptions.
        /// </summary>
        public string[] MenuAliases { get; private set; }
        public bool IsAdmin { get; private set; }

        /// <summary>
        /// Asks for Allowed and throws when the evaluation, including the default, ends as Denied;
        /// a result of Zero does not throw.
        /// </summary>
        public void RequestFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser, string[] involvedGroups, FlatAccess defaultAccess = FlatAccess.Denied)
        {
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            FlatAccess access = InternalGetFlatPermissionAccess(requestedPermission, involvedUser, involvedGroups, null, out ruleWhichHasDeniedAccess, FlatAccess.Allowed, defaultAccess);
            if (access == FlatAccess.Denied)
            {
                ThrowAccessDeniedException(involvedUser, involvedGroups, requestedPermission, ruleWhichHasDeniedAccess);
            }
        }

        /// <summary>
        /// Throws when the converted rights are Zero; the message names the mapped flat permission.
        /// </summary>
        public void RequestApplicationPermissionAccess(ApplicationPermissions requestedPermission, string involvedUser, string[] involvedGroups = null, Rights defaultAccess = Rights.Zero)
        {
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            FlatPermissions flatPermission;
            Rights access = InternalGetApplicationPermissionAccess(requestedPermission, involvedUser, involvedGroups, out flatPermission, out ruleWhichHasDeniedAccess, defaultAccess);
            if (access == Rights.Zero)
            {
                ThrowAccessDeniedException(involvedUser, involvedGroups, flatPermission, ruleWhichHasDeniedAccess);
            }
        }

        public void RequestObjectPermissionAccess(ObjectType objectType, Rights desiredAccess, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights defaultAccess = Rights.Zero)
        {
            // Wraps the bare type in a SecuredObject so both overloads share one path.
            RequestObjectPermissionAccess(new SecuredObject() { ObjectType = objectType }, desiredAccess, involvedUser, involvedGroups, involvedMenu, defaultAccess);
        }

        public void RequestObjectPermissionAccess(ISecuredObject obj, Rights desiredAccess, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights defaultAccess = Rights.Zero)
        {
            // A request for no rights is rejected up front, since the subset check below would
            // pass for it.
            if (desiredAccess == Rights.Zero)
                throw new ZalviRo.Secure.ProdData.Permissions.Exceptions.InvalidAccessRequestedException(InvalidAccessRequestedExceptionType.InvalidAccessRequested) { RequestedAccess = desiredAccess };

            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            FlatPermissions flatPermission;
            // involvedUser is passed unchanged here; only GetObjectPermissionAccess substitutes
            // the current user for null.
            Rights applicationPermissionAccess = InternalGetObjectPermissionAccess(obj, involvedUser, involvedGroups, involvedMenu, out flatPermission, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
            // Check that no access are denied 
            if ((desiredAccess & applicationPermissionAccess) != desiredAccess)
            {
                ThrowAccessDeniedException(involvedUser, involvedGroups, involvedMenu, obj.ObjectType, desiredAccess, ruleWhichHasDeniedAccess);
            }
        }

        public Rights GetApplicationPermissionAccess(ApplicationPermissions requestedPermission, string involvedUser, string[] involvedGroups, Rights defaultAccess = Rights.Zero)
        {
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            FlatPermissions flatPermission;
            return InternalGetApplicationPermissionAccess(requestedPermission, involvedUser, involvedGroups, out flatPermission, out ruleWhichHasDeniedAccess, defaultAccess);
        }

        public Rights GetObjectPermissionAccess(ObjectType objectType, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return GetObjectPermissionAccess(new SecuredObject() { ObjectType = objectType }, involvedUser, involvedGroups, involvedMenu, desiredAccess, defaultAccess);
        }

        public Rights GetObjectPermissionAccess(ISecuredObject obj, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            // A null user means the query is about the current user's own objects.
            if (involvedUser == null)
                involvedUser = User;
            FlatPermissions flatPermission;
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            return InternalGetObjectPermissionAccess(obj, involvedUser, involvedGroups, involvedMenu, out flatPermission, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
        }

        /// <summary>
        /// Returns Denied by default when no rule decides, unlike the Rights methods that default
        /// to Zero.
        /// </summary>
        public FlatAccess GetFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser, string[] involvedGroups, FlatAccess desiredAccess = FlatAccess.Zero, FlatAccess defaultAccess = FlatAccess.Denied)
        {
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            return InternalGetFlatPermissionAccess(requestedPermission, involvedUser, involvedGroups, null, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
        }

        public FlatPermissions[] GetDefinedFlatPermissions()
        {
            // Lists only permissions that ended up with an entry, including those added by
            // defaults.
            return _mapPermissionsToPermissionInfos.Keys.ToArray();
        }

        public IFlatPermissionInfo[] GetFlatPermissionsInfo(FlatPermissions permission)
        {
            // The dictionary indexer throws KeyNotFoundException for a permission with no entry;
            // check GetDefinedFlatPermissions first.
            return _mapPermissionsToPermissionInfos[permission].ToArray();
        }

        public ApplicationPermissions[] GetApplicationPermissions()
        {
            var permissions = new List<ApplicationPermissions>();

            // Probes every enum value for the current user with null groups, so the user's own
            // groups are used.
            var possiblePermissions = Enum.GetValues(typeof(ApplicationPermissions)).Cast<ApplicationPermissions>();
            foreach (var possiblePermission in possiblePermissions)
            {
                try
                {
                    // Any non-Zero result counts, so a read-only right is listed too.
                    if (GetApplicationPermissionAccess(possiblePermission, User, null) != Rights.Zero)
                    {
                        permissions.Add(possiblePermission);
                    }
                }
                catch (UnauthorizedAccessException)
                {

                }
            }

            return permissions.ToArray();
        }

        #endregion Methods

        #region Private Member Methods


        /// <summary>
        /// For ["A", "B"] this appends a newline, "Involved group(s):", a newline and "[A]," then a
        /// newline and "[B].". With no groups it appends just ".".
        /// </summary>
        string AppendGroups(string msg, string[] involvedGroups)
        {
            if (involvedGroups == null || involvedGroups.Length == 0)
                msg += ".";
            else
            {
                msg = msg + Environment.NewLine + "Involved group(s):" + Environment.NewLine;
                for (int i = 0; i < involvedGroups.Length; ++i)
                {
                    if (i != 0)
                        msg = msg + "," + Environment.NewLine;
                    msg = msg + "[" + involvedGroups[i] + "]";
                }
                msg += ".";
            }
            return msg;
        }

        /// <summary>
        /// A null menu leaves the message unchanged.
        /// </summary>
        string AppendMenu(string msg, string involvedMenu)
        {
            if (involvedMenu != null)
            {
                msg = msg + Environment.NewLine + "Involved menu: [" + involvedMenu + "]";
                msg += ".";
            }
            return msg;
        }

        /// <summary>
        /// A null rule means no stored rule decided and the default access applied.
        /// </summary>
        string AppendRule(string msg, IFlatPermissionInfo ruleWhichHasDeniedAccess)
        {
            if (ruleWhichHasDeniedAccess == null)
                msg = msg + Environment.NewLine + "(default rule)";
            else
                msg = msg + Environment.NewLine + "(rule: " + ruleWhichHasDeniedAccess.ToString() + ")";
            return msg;
        }


        /// <summary>
        /// Builds a multi-line message naming the current user, the rights, the object type, the
        /// involved user, groups, menu and deciding rule, then throws.
        /// </summary>
        void ThrowAccessDeniedException(string involvedUser, string[] involvedGroups, string involvedMenu, ObjectType objectType, Rights requestedPermission, IFlatPermissionInfo ruleWhichHasDeniedAccess)
        {
            string message = "The [" + User + "] user. does not have the [" + requestedPermission.ToString() + "] permission(s)"
                + Environment.NewLine + "on an object of type [" + objectType.ToString() + "]"
                + Environment.NewLine + "for the the user [" + involvedUser + "]";
            message = AppendGroups(message, involvedGroups);
            message = AppendMenu(message, involvedMenu);
            message = AppendRule(message, ruleWhichHasDeniedAccess);
            throw new UnauthorizedAccessException(message);
        }

        /// <summary>
        /// Same as the object variant, without object type or menu.
        /// </summary>
        void ThrowAccessDeniedException(string involvedUser, string[] involvedGroups, FlatPermissions requestedPermission, IFlatPermissionInfo ruleWhichHasDeniedAccess)
        {
            string message = "The [" + User + "] user. does not have the [" + requestedPermission.ToString() + "] permission"
                + Environment.NewLine + "for the the user [" + involvedUser + "]";
            message = AppendGroups(message, involvedGroups);
            message = AppendRule(message, ruleWhichHasDeniedAccess);
            throw new UnauthorizedAccessException(message);
        }

        #endregion

        private Rights InternalGetApplicationPermissionAccess(ApplicationPermissions requestedPermission, string involvedUser, string[] involvedGroups, out FlatPermissions flatPermission, out IFlatPermissionInfo ruleWhichHasDeniedAccess, Rights defaultAccess = Rights.Zero)
        {
            // The desired side is always the full rights set, so one flat result is converted back
            // with Rights.All as reference.
            flatPermission = InfraStructure.FlatAndUnflattenedData.MapApplicationPermissionsToFlatPermissions[requestedPermission];
            // desired is all rights on the application permission side, convert into a flat access
            FlatAccess flatDesireAccess = InfraStructure.FlatAndUnflattenedData.ApplicationPermissionAccessToFlatAccess(Rights.All);
            // default access is the parameter of this method, convert it into a flat access
            FlatAccess flatDefaultAccess = InfraStructure.FlatAndUnflattenedData.ApplicationPermissionAccessToFlatAccess(defaultAccess);

            // No menu is passed, so menu-restricted rules are evaluated without a menu.
            FlatAccess flatAccess = InternalGetFlatPermissionAccess(flatPermission, involvedUser, involvedGroups, null, out ruleWhichHasDeniedAccess, flatDesireAccess, flatDefaultAccess);

            // finally covert the flat access result into a application permission access...
            // since flat is an higher level abstraction, there can be multiple result for a single flat access
            // we need to compare with the requested access to note an extra 'read' access when only 'write' access has been asked e.g. to avoid ambiguity
            return InfraStructure.FlatAndUnflattenedData.FlatAccessToApplicationPermissionAccess(flatAccess, Rights.All);
        }




        /// <summary>
        /// Convenience overload for callers holding only an object type.
        /// </summary>
        private Rights InternalGetObjectPermissionAccess(ObjectType objectType, string involvedUser, string[] involvedGroups, string involvedMenu, out FlatPermissions flatPermission, out IFlatPermissionInfo ruleWhichHasDeniedAccess, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return InternalGetObjectPermissionAccess(new SecuredObject() { ObjectType = objectType }, involvedUser, involvedGroups, involvedMenu, out flatPermission, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
        }

        /// <summary>
        /// Checks each single right in desiredAccess on its own against the flat permission mapped
        /// for the object type and that right. It adds granted rights to the result and finally
        /// strips every right that was denied. Example: desired Read|Write, Read allowed and Write
        /// denied gives Read.
        /// </summary>
        private Rights InternalGetObjectPermissionAccess(ISecuredObject obj, string involvedUser, string[] involvedGroups, string involvedMenu, out FlatPermissions flatPermission, out IFlatPermissionInfo ruleWhichHasDeniedAccess, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            Rights result = Rights.Zero;
            Rights denied = Rights.Zero;
            ruleWhichHasDeniedAccess = null;
            flatPermission = FlatPermissions.Zero;

            // The object's own legacy check can veto everything before any rule is read.
            if ((desiredAccess == Rights.Zero) || !obj.HasLegacyAccess(this))
            {
                flatPermission = FlatPermissions.Zero;
                return Rights.Zero;
            }

            ObjectType objectType = obj.ObjectType;
            // Enum.GetValues returns values ordered by unsigned magnitude, so the break below
            // skips every value at or above the top bit.
            foreach (Rights right in Enum.GetValues(typeof(Rights)).Cast<Rights>())
            {
                if ((uint)right >= 0x80000000u)
                    break; // Full control and above: we stop here since it is the safeguard
                if (right != Rights.Zero)
                {
                    if ((right & desiredAccess) != 0)
                    {
                        var key = new InfraStructure.FlatAndUnflattenedData.ObjectTypeAndAccess() { ObjectType = objectType, Rights = right };
                        // Rights with no mapping for this object type contribute nothing, neither
                        // granted nor denied.
                        if (InfraStructure.FlatAndUnflattenedData.MapObjectTypeAndAccessToFlatPermissions.TryGetValue(key, out flatPermission))
                        {
                            // desired is a object access, convert into a flat access
                            FlatAccess flatDesireAccess = InfraStructure.FlatAndUnflattenedData.ApplicationPermissionAccessToFlatAccess(right);
                            // default access is the parameter of this method, convert it into a flat access
                            FlatAccess flatDefaultAccess = InfraStructure.FlatAndUnflattenedData.ApplicationPermissionAccessToFlatAccess(defaultAccess);

                            // The out rule is overwritten for each mapped right, so after the loop
                            // it reflects the last mapped right evaluated.
                            FlatAccess flatAccess = InternalGetFlatPermissionAccess(flatPermission, involvedUser, involvedGroups, involvedMenu, out ruleWhichHasDeniedAccess, flatDesireAccess, flatDefaultAccess);

                            if (flatAccess == FlatAccess.Denied)
                            {
                                // Collected separately so that a denial wins over a grant of the
                                // same bits from another right's conversion.
                                denied |= right;
                            }
                            else if (flatAccess != FlatAccess.Zero)
                            {
                                // finally covert the flat access result into a object access...
                                // since flat is an higher level abstraction, there can be multiple result for a single flat access
                                // we need to compare with the requested access to note an extra 'read' access when only 'write' access has been asked e.g. to avoid ambiguity
                                Rights objectAccess = InfraStructure.FlatAndUnflattenedData.FlatAccessToApplicationPermissionAccess(flatAccess, right);
                                if (objectAccess != Rights.Zero)
                                {
                                    result |= objectAccess;
                                }
                            }
                        }
                    }
                }
            }
            // Applied last so that no denied bit survives, whatever order the rights were visited
            // in.
            result &= ~denied;
            return result;
        }

        private FlatAccess Matches(IFlatPermissionInfo permissionInfo, string involvedUser, string[] involvedGroups, string involvedMenu, FlatPermissions requestedPermission)
        {
            // Reduces an externally authenticated string to its plain user name before rule
            // matching; null stays null.
            if (involvedUser != null)
                involvedUser = UserAndAuthenticationMode.FromString(involvedUser, true).User;
            return permissionInfo.Matches(involvedUser, involvedGroups, involvedMenu, requestedPermission);
        }

        /// <summary>
        /// The first rule whose match is not Zero sets the result, and a Denied match from any
        /// later rule overrides it and ends the scan. Example: rules [Allowed for group, Denied for
        /// user] on a user in that group gives Denied, with the second rule reported.
        /// </summary>
        protected virtual FlatAccess InternalGetFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser, string[] involvedGroups, string involvedMenu, out IFlatPermissionInfo ruleWhichHasDeniedAccess, FlatAccess desiredAccess = FlatAccess.Zero, FlatAccess defaultAccess = FlatAccess.Denied)
        {
            ruleWhichHasDeniedAccess = null;
            // Administrators bypass all rules and defaults.
            if (IsAdmin)
                return FlatAccess.Allowed;
            
            // Null groups mean the current user's groups; an empty array means no groups.
            if (involvedGroups == null)
                involvedGroups = this.Groups;

            FlatAccess result = FlatAccess.Zero;
            IList<IFlatPermissionInfo> permissions;
            if (_mapPermissionsToPermissionInfos.TryGetValue(requestedPermission, out permissions))
            {
                foreach (IFlatPermissionInfo onePermission in permissions)
                {
                    FlatAccess availabilty = Matches(onePermission, involvedUser, involvedGroups, involvedMenu, requestedPermission);
                    if (FlatAccess.Denied == availabilty || (result == FlatAccess.Zero))
                        result = availabilty;
                    if (FlatAccess.Denied == result)
                    {
                        ruleWhichHasDeniedAccess = onePermission;
                        break;
                    }
                }
            }

            // The default applies only when no rule matched, and leaves the reported rule null.
            if (result == FlatAccess.Zero)
            {
                result = defaultAccess;
            }

            return result;
        }

        #region Private Static methods

        /// <summary>
        /// Strips one pair of enclosing single quotes and turns each doubled quote into one:
        /// "'a''b'" becomes "a'b" and "''" becomes empty. Unquoted text is returned as is.
        /// </summary>
        private static string Unquote(string s)
        {
            if (s.StartsWith("'") && s.EndsWith("'"))
            {
                s = s.Trim();
                if (s.Length == 2)
                {
                    s = string.Empty;
                }
                else
                {
                    s = s.Replace("''", "'");
                    s = s.Substring(1, s.Length - 2);
                }
            }
            return s;
        }

        #endregion

        #region dll calls

        private string[] GetUserGroups(string user)
        {
            // The helper's result is cast to a string array.
            var groups = (string[])_isechlpSXHelpers.GetUserGroups(user);
            if (groups == null)
                groups = new string[0];
            return groups;
        }

        private SECHLPSXLib.IGenericPropertiesStore GetUserProperties(string user)
        {
            return _isechlpSXHelpers.GetUserProperties(user);
        }

        private string[] GetUserMenuAliases(string user)
        {
            string[] result;
            var menus = _isechlpSXHelpers.GetSecureUserMenusEx(user, 0 /*all*/, false /*SE hidden*/);
            if (menus == null)
            {
                result = new string[0];
            }
            else
            {
                var accumulator = new List<string>();
                // Each item is treated dynamically, then cast to the menu data interface to read
                // its description.
                foreach (dynamic menu in (IEnumerable)menus)
                {
                    var menuAlias = (SECHLPSXLib.ID7SecureUserMenusDatas)menu;
                    accumulator.Add(menuAlias.MenuDescription);
                }
                result = accumulator.ToArray();
            }
            return result;
        }

        #endregion
        #region ITasksPermissions Members

        /// <summary>
        /// Task rights for the owner and menu, then narrowed by whether the current user may read
        /// the menu alias itself.
        /// </summary>
        public Rights GetExportTaskPermissions(string taskOwner, string menuAlias, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            //Export task permission is a composite file. It is right on task and a right menu
            Rights permission = this.GetObjectPermissionAccess(ObjectType.Task, taskOwner, null, menuAlias, desiredAccess, defaultAccess);

            // Checks the current user rather than the task owner, using the user's own groups.
            if (this.GetObjectPermissionAccess(new MenuAliasObject() { MenuAlias = menuAlias }, this.User, null, null, Rights.Read) == Rights.Zero)
            {
                // Without read access to the menu, only Read and Delete are kept:
                // Read|Write|Delete becomes Read|Delete.
                permission = permission & (Rights.Read | Rights.Delete);
            }

            return permission;
        }

        public Rights GetSQLTaskPermissions(string taskOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return GetObjectPermissionAccess(ObjectType.SQLTask, taskOwner, null, null, desiredAccess, defaultAccess);
        }

        public Rights GetGenericTaskPermissions(string taskOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return GetObjectPermissionAccess(ObjectType.GenericTask, taskOwner, null, null, desiredAccess, defaultAccess);
        }

        public Rights GetScheduledJobPermissions(string scheduledJobOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return GetObjectPermissionAccess(ObjectType.ScheduledJob, scheduledJobOwner, null, null, desiredAccess, defaultAccess);
        }

        #endregion

        #region ISharedFoldersPermissions Members

        /** Get the effective permissions resulting from GetGroupSharedFolderPermissions and GetUserSharedFolderPermissions */
        public Rights GetSharedFolderPermissions(string involvedUser, string involvedMenu, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            // Null groups fall back to the current user's groups.
            return GetObjectPermissionAccess(ObjectType.SharedFolder, involvedUser, null, involvedMenu, desiredAccess, defaultAccess);
        }

        public Rights GetGroupSharedFolderPermissions(string involvedUser, string involvedGroup, string involvedMenu= null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            // Evaluates against exactly the one named group instead of the current user's groups.
            return GetObjectPermissionAccess(ObjectType.GroupSharedFolder, involvedUser, new[] { involvedGroup }, involvedMenu, desiredAccess, defaultAccess);
        }

        public Rights GetUserSharedFolderPermissions(string involvedUser, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            // Like GetSharedFolderPermissions but for the user-specific shared-folder object type.
            return GetObjectPermissionAccess(ObjectType.UserSharedFolder, involvedUser, null, involvedMenu, desiredAccess, defaultAccess);
        }

        #endregion
    }
}
