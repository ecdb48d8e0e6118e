/*
 * Builds and queries one user's table of permission rules. The constructor first loads the user's
 * groups, admin flag and menu aliases through the helper object. LoadPermissions then parses the
 * stored permission properties into ordered lists of allow and deny rules keyed by flat
 * permission, adds self-owned shared-folder defaults, and adds required application permissions
 * where an object permission has rules and no denial. Flat, application and object queries reach
 * the rules through InternalGetFlatPermissionAccess, which lets admins through, walks the rule
 * list and falls back to a default. The Request methods turn a refusal into an exception with a
 * descriptive message, and the task and shared-folder methods wrap object checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Collections;
using ZalviRo.Secure.ProdData.Permissions.InfraStructure;
using ZalviRo.Secure.UserManagement;
using ZalviRo.Secure.ProdData.Properties;
using  ZalviRo.Secure.ProdData.Permissions.Exceptions;
namespace ZalviRo.Secure.ProdData.Permissions
{
    /// <summary>
    /// One instance answers permission questions for the user string given at construction; the
    /// rule table is built once in the constructor and only read afterwards by the query methods.
    /// </summary>
    public class PermissionsImpl : ZalviRo.Secure.ProdData.Properties.Properties, IPermissions, ITasksPermissions, ISharedFoldersPermissions
    {



        /// <summary>
        /// Case-insensitive set behind Groups, so "Sales" and "SALES" count as one group.
        /// </summary>
        private HashSet<string> _groups;

        /// <summary>
        /// Maps each flat permission to its rules in insertion order; the order matters because
        /// InternalGetFlatPermissionAccess lets the first decisive rule stand until a Denied rule
        /// overrides it. ParsePermissions replaces the whole dictionary, and the later load steps
        /// only append to it.
        /// </summary>
        Dictionary<FlatPermissions, IList<IFlatPermissionInfo>> _mapPermissionsToPermissionInfos;
        /// <summary>
        /// Exposes the live dictionary as a read-only view; the rule lists inside are the same
        /// mutable lists the class appends to.
        /// </summary>
        public IReadOnlyDictionary<FlatPermissions, IList<IFlatPermissionInfo>> Rules
        {
            get
            {
                return _mapPermissionsToPermissionInfos;
            }
        }

        /// <summary>
        /// Uses the default helper object, since the helpers argument is null, and reads the admin
        /// flag from the user's properties.
        /// </summary>
        public static PermissionsImpl GetPermissions(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null)
        {
            return new PermissionsImpl(userOrExternallyAuthenticatedString, filter, null);
        }

        /// <summary>
        /// Passing the admin flag skips the user-properties lookup in the constructor.
        /// </summary>
        internal static PermissionsImpl GetPermissions(string userOrExternallyAuthenticatedString, bool userIsAdmin, IGetFlatPermissionsFilter filter = null)
        {
            return new PermissionsImpl(userOrExternallyAuthenticatedString, userIsAdmin, filter, null);
        }



        /// <summary>
        /// Wraps the flat-permission filter so the base class can select properties with it; a null
        /// filter becomes a GetAllFlatPermissionsFilter.
        /// </summary>
        static IGetPropertiesFilter BuilderFilter(IGetFlatPermissionsFilter filter)
        {
            if (filter == null)
            {
                filter = new InfraStructure.GetAllFlatPermissionsFilter();
            }
            return new InfraStructure.GetPropertiesFilterWithGetPermissionsFilter(filter);
        }

        IsechlpSXHelpers __isechlpSXHelpers;
        /// <summary>
        /// The setter never stores null: a null value is replaced by a new sechlpSXHelpers, so the
        /// group, property and menu lookups always have an object to call.
        /// </summary>
        private IsechlpSXHelpers _isechlpSXHelpers
        {
            get
            {
                return __isechlpSXHelpers;
            }
            set
            {
                if(value==null)
                {
                    __isechlpSXHelpers = new sechlpSXHelpers();
                }
                else
                {
                    __isechlpSXHelpers = value;
                }
            }
        }

        public PermissionsImpl(string userOrExternallyAuthenticatedString, IGetFlatPermissionsFilter filter = null, IsechlpSXHelpers isechlpSXHelpers = null)
            : this(userOrExternallyAuthenticatedString, null, filter, isechlpSXHelpers)
        {

        }

        /// <summary>
        /// A null isAdmin means the flag is read from the user's properties; a value skips that
        /// lookup.
        /// </summary>
        internal PermissionsImpl(string userOrExternallyAuthenticatedString, bool? isAdmin, IGetFlatPermissionsFilter filter, IsechlpSXHelpers isechlpSXHelpers)
            : base(userOrExternallyAuthenticatedString, BuilderFilter(filter), isechlpSXHelpers)
        {
            // Must run before the lookups below, because GetUserGroups, GetUserProperties and
            // GetUserMenuAliases all go through this helper property.
            _isechlpSXHelpers = isechlpSXHelpers;
            this.Groups = this.GetUserGroups(userOrExternallyAuthenticatedString);

            if (!isAdmin.HasValue)
            {
                var st = this.GetUserProperties(userOrExternallyAuthenticatedString);
                // The stored value is unboxed straight to bool, so a missing or non-bool value
                // throws InvalidCastException or NullReferenceException out of the constructor.
                this.IsAdmin = (bool)st.GetAt(SECHLPSXLib.UserPropertiesEnum.UserProp_IsAdministrator.ToString(),0);
            }
            else
            {
                this.IsAdmin = isAdmin.Value;
            }

            this.MenuAliases = this.GetUserMenuAliases(userOrExternallyAuthenticatedString);

            // Runs last because parsing can expand group rules using Groups, and self rules use
            // User.
            LoadPermissions();
        }

        /// <summary>
        /// The order is required: ParsePermissions builds the dictionary from scratch, the
        /// shared-folder defaults append to it, and AddRequiredApplicationPermissions reads the
        /// result of both through Rules.
        /// </summary>
        void LoadPermissions()
        {
            ParsePermissions();
            AddSharedFoldersDefaultPermissions();
            AddRequiredApplicationPermissions();
        }

        /// <summary>
        /// Turns the permission into its property name and returns every stored value for that
        /// name; the indexer throws KeyNotFoundException for a permission with no literal.
        /// </summary>
        internal string[] GetPermissionValue(FlatPermissions permission)
        {

            var str = FlatPermissionNames.MapPermissionsToLiteral[permission];

            return this.GetPropertyValues(str);
        }

        /// <summary>
        /// Returns the comma-separated items inside the parentheses, trimmed and with duplicates
        /// removed. For example, "Allow(a, b ,a)" gives ["a", "b"]. An element with nothing inside
        /// the parentheses gives an empty list.
        /// </summary>
        private IList<string> SplitParams(string elem)
        {
            // Text after the closing parenthesis is dropped, because only the second piece is
            // used: "Allow(a)x" splits into "Allow", "a", "x".
            var matchesSplit = elem.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
            var all = matchesSplit.Length > 1 ? matchesSplit[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];

            var data = all.Select(d => d.Trim()).Distinct().ToList();
            return data;
        }

        /// <summary>
        /// Adds an Allowed rule with no menu for one named user, group or self entry; TWho decides
        /// which kind of who the rule matches.
        /// </summary>
        void AddPermission<TWho>(IList<IFlatPermissionInfo> permissionInfos, FlatPermissions permission, string name) where TWho : Who, new()
        {
            var flatPermission = permission;
            var flatWho = new TWho() { Name = name };
            var flatAccess = FlatAccess.Allowed;
            var flatMenu = (string)null;
            var flatPermissionInfo = new FlatPermissionInfo(flatPermission, flatWho, flatAccess, flatMenu);
            permissionInfos.Add(flatPermissionInfo);
        }



        /// <summary>
        /// Adds an Allowed rule whose who is PermissionsWho.All and which carries the menu name, so
        /// the menu is the only detail this rule adds.
        /// </summary>
        void AddMenuPermission(IList<IFlatPermissionInfo> permissionInfos, FlatPermissions permission, string menu)
        {
            var flatPermission = permission;
            var flatWho = new WhoBase(PermissionsWho.All);
            var flatAccess = FlatAccess.Allowed;
            var flatMenu = menu;
            var flatPermissionInfo = new FlatPermissionInfo(flatPermission, flatWho, flatAccess, flatMenu);
            permissionInfos.Add(flatPermissionInfo);

        }

        /// <summary>
        /// Handles the parameter list of one allow directive. Each item is split on '.' and only
        /// the first two parts are used. A dotted item picks a group, user or menu rule by its
        /// first part. A bare item can only be the all token or the self token. Items matching none
        /// of the token lists are skipped silently.
        /// </summary>
        private void SplitParamsAndAddToPermissionList(IList<IFlatPermissionInfo> permissionInfos, FlatPermissions flatPermission, string parameters)
        {
            var tempParams = this.SplitParams(parameters);

            foreach (var par in tempParams)
            {
                var valuesSplit = par.Split(new char[] { '.' });
                var first = valuesSplit[0].Trim();
                if (valuesSplit.Length > 1)
                {
                    var second = valuesSplit[1].Trim();
                    // The token lists are collections, so a part is accepted when it equals any of
                    // their entries, ignoring case.
                    if (ParserStrings.Txt_Group.Contains(first, StringComparer.InvariantCultureIgnoreCase))
                    {
                        // The all-groups token expands to one group rule per group the user
                        // belongs to at load time, so later group changes are not reflected.
                        if (ParserStrings.Txt_GroupsAll.Contains(second, StringComparer.InvariantCultureIgnoreCase))
                        {
                            foreach (var item in this.Groups)
                            {
                                this.AddPermission<GroupWho>(permissionInfos, flatPermission, item);
                            }
                        }
                        else
                        {
                            this.AddPermission<GroupWho>(permissionInfos, flatPermission, second);
                        }
                    }
                    else if (ParserStrings.Txt_User.Contains(first, StringComparer.InvariantCultureIgnoreCase))
                    {
                        this.AddPermission<UserWho>(permissionInfos, flatPermission, second);
                    }
                    else if (ParserStrings.Txt_Menu.Contains(first, StringComparer.InvariantCultureIgnoreCase))
                    {
                        AddMenuPermission(permissionInfos, flatPermission, second);
                    }

                }
                else
                {
                    if (ParserStrings.Txt_All.Contains(first, StringComparer.InvariantCultureIgnoreCase))
                    {
                        var flatWho = new WhoBase(PermissionsWho.All);
                        var flatAccess = FlatAccess.Allowed;
                        var flatMenu = (string)null;
                        var flatPermissionInfo = new FlatPermissionInfo(flatPermission, flatWho, flatAccess, flatMenu);
                        permissionInfos.Add(flatPermissionInfo);
                    }
                    else if (ParserStrings.Txt_Self.Contains(first, StringComparer.InvariantCultureIgnoreCase))
                    {
                        // Self rules are bound to the user this instance was built for, not to the
                        // user later passed to a query.
                        this.AddPermission<SelfWho>(permissionInfos, flatPermission, this.User);
                    }

                }

            }
        }


        /// <summary>
        /// Rebuilds the rule table from the properties the filter selected. A permission marked
        /// denied is skipped for later properties of the same name.
        /// </summary>
        private void ParsePermissions()
        {
            _mapPermissionsToPermissionInfos = new Dictionary<FlatPermissions, IList<IFlatPermissionInfo>>();


            var matchedProperties = this.GetProperties();
            HashSet<FlatPermissions> deniedFlatPermissions = new HashSet<FlatPermissions>();

            foreach (var matchedProperty in matchedProperties)
            {
                FlatPermissions flatPermission;
                if (FlatPermissionNames.MapLiteralToPermissions.TryGetValue(matchedProperty.Name, out flatPermission) && !deniedFlatPermissions.Contains(flatPermission))
                {
                    var permissionInfos = this.GetOrCreatePermissionInfosForFlatPermission(flatPermission);
                    // Fetches every stored value for the permission, not just the current
                    // property's value.
                    var matches = GetPermissionValue(flatPermission);          

                    var deny = matches.Select(oneValue => Unquote(oneValue)).ToList();
                    foreach (var matchString in deny)
                    {

                        // One value can hold several directives separated by ';'. Each directive
                        // is trimmed and then handled on its own.
                        var matchesSplit = matchString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var matchSplit in matchesSplit)
                        {
                            var matchValue = matchSplit.Trim();
                            if (ParserStrings.Txt_DeniedAll.Contains(matchValue, StringComparer.InvariantCultureIgnoreCase) ||
                                ParserStrings.Txt_Denied.Contains(matchValue, StringComparer.InvariantCultureIgnoreCase))
                            {
                                // A denial throws away any rules already gathered for this
                                // permission and leaves one Denied rule for everybody in their
                                // place.
                                permissionInfos = this.ResetPermissionInfosForFlatPermission(flatPermission);
                                deniedFlatPermissions.Add(flatPermission);
                                permissionInfos.Add(new FlatPermissionInfo(flatPermission, new WhoBase(PermissionsWho.All), FlatAccess.Denied, null));
                                continue;
                            }
                            if (ParserStrings.Txt_AllowAll.Contains(matchValue, StringComparer.InvariantCultureIgnoreCase))
                            {
                                permissionInfos.Add(new FlatPermissionInfo(flatPermission, new WhoBase(PermissionsWho.All), FlatAccess.Allowed, null));
                                continue;
                            }

                            // A bare self token is only accepted with the old token set; with the
                            // new set, self has to appear inside an allow directive's parameters.
                            if (!ParserStrings.UsingNewStrings && ParserStrings.Txt_Self.Contains(matchValue, StringComparer.InvariantCultureIgnoreCase))
                            {
                                permissionInfos.Add(new FlatPermissionInfo(flatPermission, new SelfWho(this.User), FlatAccess.Allowed, null));
                                continue;
                            }

                            // Only the text before the first '(' names the directive, so
                            // "Allow(x)" is matched as "Allow". Unknown directive names add
                            // nothing.
                            var first = matchValue.Split(new char[] { '(' })[0];
                            if (ParserStrings.Txt_Allow.Contains(first, StringComparer.InvariantCultureIgnoreCase))
                            {
                                this.SplitParamsAndAddToPermissionList(permissionInfos, flatPermission, matchValue);
                            }
                        }



                    }
                }
            }

            // The compatibility defaults apply only when the filter returned no properties at all,
            // not when properties came back but none mapped to a flat permission.
            if (matchedProperties.Length == 0)
            {
                AddV13CompatibleDefaultPermissions();
            }
        }



        /// <summary>
        /// Appends to the permission's existing list, creating it if needed; rules already there
        /// keep their place ahead of this one.
        /// </summary>
        private void AddSelfWhoFlatPermission(FlatPermissions flatPermission, FlatAccess access = FlatAccess.Allowed)
        {
            var permissionInfos = GetOrCreatePermissionInfosForFlatPermission(flatPermission);
            var permissionInfo = new FlatPermissionInfo(flatPermission, new SelfWho(this.User), access);
            permissionInfos.Add(permissionInfo);
        }

        /// <summary>
        /// Gives the user, as self, create rights for dashboards and pivots and write and delete
        /// rights in their own folder.
        /// </summary>
        void AddV13CompatibleDefaultPermissions()
        {
            AddSelfWhoFlatPermission(FlatPermissions.DashboardCreate);
            AddSelfWhoFlatPermission(FlatPermissions.PivotCreate);
            AddSelfWhoFlatPermission(FlatPermissions.UserFolderWrite);
            AddSelfWhoFlatPermission(FlatPermissions.UserFolderDelete);
        }


        /// <summary>
        /// For each object type and each of its default rights, looks up the matching flat
        /// permission and appends an Allowed self rule after any rules parsed for it.
        /// </summary>
        void AddSharedFoldersDefaultPermissions()
        {

            foreach (var kvp in FlatAndUnflattenedData.MapObjectTypeToDefaultAccess)
            {
                var objectType = kvp.Key;
                foreach (var access in kvp.Value)
                {
                    FlatPermissions flatPermission;
                    try
                    {
                        // A pair missing from the map raises KeyNotFoundException; the catch only
                        // rethrows it, so it escapes the constructor.
                        flatPermission = FlatAndUnflattenedData.MapObjectTypeAndAccessToFlatPermissions[
                            new FlatAndUnflattenedData.ObjectTypeAndAccess { ObjectType = objectType, Rights = access}];
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }

                    AddSelfWhoFlatPermission(flatPermission, FlatAccess.Allowed);
                }
            }
        }

        /// <summary>
        /// For each object permission that has at least one rule and no Denied rule, grants the
        /// user, as self, each application permission that map lists as required. Because Rules
        /// already holds the shared-folder defaults, those defaults can trigger these grants too.
        /// </summary>
        void AddRequiredApplicationPermissions()
        {
            foreach (var apKvp in FlatAndUnflattenedData.MapObjectAuthorizationToRequiredApplicationAuthorization)
            {
                var flatPermissionObjectAccess = apKvp.Key;
                IList<IFlatPermissionInfo> flatPermissionsInfosWhoHaveObjectAccess;
                if (Rules.TryGetValue(flatPermissionObjectAccess, out flatPermissionsInfosWhoHaveObjectAccess))
                {
                    if (flatPermissionsInfosWhoHaveObjectAccess.Count > 0)
                    {
                        var deniedrules = flatPermissionsInfosWhoHaveObjectAccess.Where(data => data.Access == FlatAccess.Denied);
                        // True when no rule for the object permission has Denied access.
                        if (deniedrules.Count() <= 0)
                        {


                            var requiredFlatAllowedPermissions = apKvp.Value;

                            foreach (var requiredApplicationPermission in requiredFlatAllowedPermissions)
                            {
                                AddSelfWhoFlatPermission(requiredApplicationPermission, FlatAccess.Allowed);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the same list instance the dictionary holds, so callers can append to it in
        /// place.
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
        /// Puts a new empty list in the permission's slot and returns it; a list obtained earlier
        /// for that permission no longer belongs to the dictionary.
        /// </summary>
        private IList<IFlatPermissionInfo> ResetPermissionInfosForFlatPermission(FlatPermissions permission)
        {
            _mapPermissionsToPermissionInfos.Remove(permission);
            var permissionInfos = new List<IFlatPermissionInfo>();
            _mapPermissionsToPermissionInfos[permission] = permissionInfos;
            return permissionInfos;
        }

        /// <summary>
        /// The getter returns a new array on every call. The setter throws on a null sequence, so
        /// callers must pass at least an empty array.
        /// </summary>
        public string[] Groups
        {
            get
            {
                return this._groups.ToArray();
            }
            private set
            {
                // The set is replaced rather than cleared, so an array returned by the getter
                // earlier is not affected.
                _groups = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

                var result = value.Select(data =>
                {
                    return data;
                }).Distinct(StringComparer.InvariantCultureIgnoreCase);

                foreach (var item in result)
                {
                    _groups.Add(item);
                }

            }
        }

        public string[] MenuAliases
        {
            get;
            private set;
        }

        public bool IsAdmin
        {
            get;
            private set;
        }





        /// <summary>
        /// With the default defaultAccess of Denied, a permission that has no matching rule is
        /// refused and throws.
        /// </summary>
        public void RequestFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser, string[] involvedGroups, FlatAccess defaultAccess = FlatAccess.Denied)
        {
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            var access = this.InternalGetFlatPermissionAccess(requestedPermission, involvedUser, involvedGroups, null, out ruleWhichHasDeniedAccess, FlatAccess.Allowed, defaultAccess);
            if ((FlatAccess.Denied == access))
            {
                this.ThrowAccessDeniedException(involvedUser, involvedGroups, requestedPermission, ruleWhichHasDeniedAccess);
            }
        }

        /// <summary>
        /// Throws when the resolved rights are Zero, and names the flat permission behind the
        /// application permission in the message.
        /// </summary>
        public void RequestApplicationPermissionAccess(ApplicationPermissions requestedPermission, string involvedUser, string[] involvedGroups = null, Rights defaultAccess = Rights.Zero)
        {
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            FlatPermissions flatPermission;
            var access = this.InternalGetApplicationPermissionAccess(requestedPermission, involvedUser, involvedGroups, out flatPermission, out ruleWhichHasDeniedAccess, defaultAccess);
            if ((Rights.Zero == access))
            {
                this.ThrowAccessDeniedException(involvedUser, involvedGroups, flatPermission, ruleWhichHasDeniedAccess);
            }
        }

        public void RequestObjectPermissionAccess(ObjectType objectType, Rights desiredAccess, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights defaultAccess = Rights.Zero)
        {
            this.RequestObjectPermissionAccess(new SecuredObject { ObjectType = objectType }, desiredAccess, involvedUser, involvedGroups, involvedMenu, defaultAccess);
        }

        /// <summary>
        /// A request for no rights at all is rejected as invalid rather than granted. Unlike
        /// GetObjectPermissionAccess, a null involvedUser is passed through unchanged.
        /// </summary>
        public void RequestObjectPermissionAccess(ISecuredObject obj, Rights desiredAccess, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights defaultAccess = Rights.Zero)
        {

            if ((Rights.Zero == desiredAccess))
            {
                var ex = new InvalidAccessRequestedException(InvalidAccessRequestedExceptionType.InvalidAccessRequested)
                {
                    RequestedAccess = desiredAccess
                };
                throw ex;
            }

            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            FlatPermissions flatPermission;

            var access = InternalGetObjectPermissionAccess(obj, involvedUser, involvedGroups, involvedMenu, out flatPermission, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);

            // Every requested bit must be granted: with desiredAccess Read|Write and access Read,
            // the masked value is Read, which differs from Read|Write, so this throws.
            if (((int)desiredAccess & ((int)access & (int)desiredAccess)) != (int)desiredAccess)
            {
                this.ThrowAccessDeniedException(involvedUser, involvedGroups, involvedMenu, obj.ObjectType, (Rights)desiredAccess, ruleWhichHasDeniedAccess);
            }
        }




        public Rights GetApplicationPermissionAccess(ApplicationPermissions requestedPermission, string involvedUser, string[] involvedGroups, Rights defaultAccess = Rights.Zero)
        {
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
              FlatPermissions flatPermission;
            return (Rights)InternalGetApplicationPermissionAccess(requestedPermission, involvedUser, involvedGroups, out flatPermission, out ruleWhichHasDeniedAccess, defaultAccess);
        }

        public Rights GetObjectPermissionAccess(ObjectType objectType, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return this.GetObjectPermissionAccess(new SecuredObject { ObjectType = objectType }, involvedUser, involvedGroups, involvedMenu, desiredAccess, defaultAccess);
        }

        /// <summary>
        /// A null involvedUser means this instance's own user. With the default desiredAccess of
        /// Zero the result is always Zero, so callers must name the rights they want.
        /// </summary>
        public Rights GetObjectPermissionAccess(ISecuredObject obj, string involvedUser, string[] involvedGroups, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            if (involvedUser == null)
                involvedUser = this.User;

            FlatPermissions flatPermission;
            IFlatPermissionInfo ruleWhichHasDeniedAccess;

            return this.InternalGetObjectPermissionAccess(obj, involvedUser, involvedGroups, involvedMenu, out flatPermission, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
        }



        public FlatAccess GetFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser, string[] involvedGroups, FlatAccess desiredAccess = FlatAccess.Zero, FlatAccess defaultAccess = FlatAccess.Denied)
        {
            IFlatPermissionInfo ruleWhichHasDeniedAccess;
            var result = this.InternalGetFlatPermissionAccess(requestedPermission, involvedUser, involvedGroups, null, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
            return result;
        }



        public FlatPermissions[] GetDefinedFlatPermissions()
        {
            return _mapPermissionsToPermissionInfos.Keys.ToArray();
        }

        public IFlatPermissionInfo[] GetFlatPermissionsInfo(FlatPermissions permission)
        {
            // Throws KeyNotFoundException for a permission that has no rule list.
            return this._mapPermissionsToPermissionInfos[permission].ToArray();
        }

        /// <summary>
        /// Collects every application permission for which this user gets rights other than Zero. A
        /// permission that raises UnauthorizedAccessException while being checked is left out.
        /// </summary>
        public ApplicationPermissions[] GetApplicationPermissions()
        {
            var result = new List<ApplicationPermissions>();
            var permissions = System.Enum.GetValues(typeof(ApplicationPermissions)).Cast<ApplicationPermissions>();
            foreach (var permission in permissions)
            {
                try
                {
                    var p = this.GetApplicationPermissionAccess(permission, this.User, null);
                    if (p != Rights.Zero)
                    {
                        result.Add(permission);
                    }
                }
                catch (System.UnauthorizedAccessException)
                {
                    //silenzia
                }

            }
            return result.ToArray();
        }


        /// <summary>
        /// Ends the message with a period, listing any groups first. For groups ["a", "b"] it
        /// appends a line "Involved group(s):", then "[a]," and "[b]." on separate lines.
        /// </summary>
        string AppendGroups(string msg, string[] involvedGroups)
        {

            if (involvedGroups == null || involvedGroups.Length == 0)
            {
                msg += ".";
            }
            else
            {
                msg += Environment.NewLine + "Involved group(s):" + Environment.NewLine;
                for (int i = 0; i < involvedGroups.Length; ++i)
                {
                    if (i != 0)
                    {
                        msg += "," + Environment.NewLine;
                    }
                    msg += "[" + involvedGroups[i]+"]";
                }
                msg += ".";
            }
            return msg;
        }

        string AppendMenu(string msg, string involvedMenu)
        {

            if (involvedMenu != null)
            {
                msg += Environment.NewLine + "Involved menu: [" + involvedMenu +"]";
                msg += ".";
            }
            return msg;
        }

        /// <summary>
        /// A null rule means no rule denied the access and the default access decided.
        /// </summary>
        string AppendRule(string msg, IFlatPermissionInfo ruleWhichHasDeniedAccess)
        {
            if (ruleWhichHasDeniedAccess == null)
            {
                msg += Environment.NewLine + "(default rule)";
            }
            else
            {
                msg += Environment.NewLine + "(rule: " + ruleWhichHasDeniedAccess.ToString() + ")";
            }
            return msg;
        }

        /// <summary>
        /// Builds a message naming the acting user, the refused rights, the object type, the
        /// involved user, groups, menu and the deciding rule, then throws
        /// UnauthorizedAccessException, which is the type GetApplicationPermissions catches.
        /// </summary>
        void ThrowAccessDeniedException(string involvedUser, string[] involvedGroups, string involvedMenu, ObjectType objectType, Rights requestedPermission, IFlatPermissionInfo ruleWhichHasDeniedAccess)
        {
            string msg = "The [" + User + "] user. does not have the [" + requestedPermission.ToString() + "] permission(s)" + Environment.NewLine
                        + "on an object of type [" + objectType.ToString() + "]" + Environment.NewLine
                        + "for the the user [" + involvedUser + "]";

            msg = AppendGroups(msg, involvedGroups);
            msg = AppendMenu(msg, involvedMenu);
            msg = AppendRule(msg, ruleWhichHasDeniedAccess);

            throw new UnauthorizedAccessException(msg);
        }

        /// <summary>
        /// Same message without object type or menu, for a refused flat permission.
        /// </summary>
        void ThrowAccessDeniedException(string involvedUser, string[] involvedGroups, FlatPermissions requestedPermission, IFlatPermissionInfo ruleWhichHasDeniedAccess)
        {
            string msg = "The [" + User + "] user. does not have the [" + requestedPermission.ToString() + "] permission" + Environment.NewLine
                         + "for the the user [" + involvedUser + "]";

            msg = AppendGroups(msg, involvedGroups);
            msg = AppendRule(msg, ruleWhichHasDeniedAccess);

            throw new UnauthorizedAccessException(msg);
        }

        /// <summary>
        /// Maps the application permission to its flat permission, which throws
        /// KeyNotFoundException if it has no entry. It asks for full rights, converts defaultAccess
        /// to flat form and converts the flat answer back into Rights using Rights.All.
        /// </summary>
        private Rights InternalGetApplicationPermissionAccess(ApplicationPermissions requestedPermission, string involvedUser, string[] involvedGroups, out FlatPermissions flatPermission, out IFlatPermissionInfo ruleWhichHasDeniedAccess, Rights defaultAccess = Rights.Zero)
        {

            flatPermission = FlatAndUnflattenedData.MapApplicationPermissionsToFlatPermissions[requestedPermission];
            var sAccess = FlatAndUnflattenedData.ApplicationPermissionAccessToFlatAccess(Rights.All);
            var sDefaultAccess = FlatAndUnflattenedData.ApplicationPermissionAccessToFlatAccess(defaultAccess);
            var access = this.InternalGetFlatPermissionAccess(flatPermission, involvedUser, involvedGroups, null, out ruleWhichHasDeniedAccess, sAccess, sDefaultAccess);
            Rights accessForResult = FlatAndUnflattenedData.FlatAccessToApplicationPermissionAccess(access, Rights.All);
            return accessForResult;
        }

        private Rights InternalGetObjectPermissionAccess(ObjectType objectType, string involvedUser, string[] involvedGroups, string involvedMenu, out FlatPermissions flatPermission, out IFlatPermissionInfo ruleWhichHasDeniedAccess, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return this.InternalGetObjectPermissionAccess(new SecuredObject { ObjectType = objectType }, involvedUser, involvedGroups, involvedMenu, out flatPermission, out ruleWhichHasDeniedAccess, desiredAccess, defaultAccess);
        }


        /// <summary>
        /// Checks each single right in desiredAccess against its own flat permission for the
        /// object's type and merges the answers. Any denied right is removed at the end, even if
        /// another rule granted it.
        /// </summary>
        private Rights InternalGetObjectPermissionAccess(ISecuredObject obj, string involvedUser, string[] involvedGroups, string involvedMenu, out FlatPermissions flatPermission, out IFlatPermissionInfo ruleWhichHasDeniedAccess, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {

            var result = Rights.Zero;
            Rights denied = Rights.Zero;
            ruleWhichHasDeniedAccess = null;
            flatPermission = FlatPermissions.Zero;

            // Nothing is checked when no rights are asked for or when the object's HasLegacyAccess
            // test against this instance fails.
            if (desiredAccess == Rights.Zero || !obj.HasLegacyAccess(this))
            {
                flatPermission = FlatPermissions.Zero;
                return Rights.Zero;
            }

            var objectType = obj.ObjectType;

            // Enum.GetValues returns values sorted by unsigned magnitude, so once a value with the
            // top bit set is reached every later value has it too, and the loop stops there.
            foreach (Rights access in Enum.GetValues(typeof(Rights)).Cast<Rights>())
            {
                if ((uint)access >= 0x80000000u)
                {
                    break;
                }


                // Also considers composite enum values that overlap desiredAccess, but these only
                // count when the map has an entry for that exact value.
                if (access != Rights.Zero && ((access & desiredAccess) != 0))
                {

                    if (FlatAndUnflattenedData.MapObjectTypeAndAccessToFlatPermissions.TryGetValue(new FlatAndUnflattenedData.ObjectTypeAndAccess { ObjectType = objectType, Rights = access}, out flatPermission))
                    {
                        var sAccess = FlatAndUnflattenedData.ApplicationPermissionAccessToFlatAccess(access);
                        var sDefaultAccess = FlatAndUnflattenedData.ApplicationPermissionAccessToFlatAccess(defaultAccess);
                        var accessForFlatPermission = this.InternalGetFlatPermissionAccess(flatPermission, involvedUser, involvedGroups, involvedMenu, out ruleWhichHasDeniedAccess, sAccess, sDefaultAccess);
                        if (accessForFlatPermission == FlatAccess.Denied)
                        {
                            denied |= access;
                        }
                        else if (accessForFlatPermission != FlatAccess.Zero)
                        {
                            var accessForResult = FlatAndUnflattenedData.FlatAccessToApplicationPermissionAccess(accessForFlatPermission, access);
                            if (accessForResult != Rights.Zero)
                            {
                                result |= accessForResult;
                            }
                        }
                    }
                }

            }

            // Denial wins over any grant: result Read|Write with denied Write gives Read.
            result = (Rights)(Rights)(((int)result & ~(int)denied));

            return result;
        }

        /// <summary>
        /// Before delegating to the rule, keeps only the User part of what
        /// UserAndAuthenticationMode.FromString parses from involvedUser.
        /// </summary>
        private FlatAccess Matches(IFlatPermissionInfo permissionInfo, string involvedUser, string[] involvedGroups, string involvedMenu, FlatPermissions requestedPermission)
        {
            if (involvedUser != null)
            {
                var userAndAuthenticationMode = UserAndAuthenticationMode.FromString(involvedUser, true);
               involvedUser = userAndAuthenticationMode.User;
            }
            var result = permissionInfo.Matches(involvedUser, involvedGroups, involvedMenu, requestedPermission);
            return result;
        }

        /// <summary>
        /// Admins get Allowed at once with no rule reported. A null group list means the user's own
        /// groups; an empty array is used as it is. A Denied match ends the walk and is reported;
        /// otherwise the first rule that gives a non-Zero answer decides. When no rule decides or
        /// the permission has no rules, defaultAccess is returned.
        /// </summary>
        protected virtual FlatAccess InternalGetFlatPermissionAccess(FlatPermissions requestedPermission, string involvedUser, string[] involvedGroups, string involvedMenu,out IFlatPermissionInfo ruleWhichHasDeniedAccess, FlatAccess desiredAccess = FlatAccess.Zero, FlatAccess defaultAccess = FlatAccess.Denied)
        {
            ruleWhichHasDeniedAccess = null;
            if (this.IsAdmin)
            {
                return FlatAccess.Allowed;
            }
            if (involvedGroups == null)
            {
                involvedGroups = this.Groups;
            }

            var access = FlatAccess.Zero;
            IList<IFlatPermissionInfo> permissionInfos;
            if (_mapPermissionsToPermissionInfos.TryGetValue(requestedPermission, out permissionInfos))
            {

                foreach (var permissionInfo in permissionInfos)
                {


                    var gotAccess = Matches(permissionInfo, involvedUser, involvedGroups, involvedMenu, requestedPermission);


                    // A Zero answer leaves access at Zero, so later rules can still decide. For
                    // example, rules answering Zero, Allowed and then Denied yield Zero, then
                    // Allowed, and the loop ends on Denied.
                    if ((FlatAccess.Denied == gotAccess) || (access == FlatAccess.Zero))
                    {
                        access = gotAccess;
                    }
                    if (FlatAccess.Denied == access)
                    {
                        ruleWhichHasDeniedAccess = permissionInfo;
                        break;
                    }
                }
            }

            if (access == FlatAccess.Zero)
            {

                access = defaultAccess;
            }

            return access;
        }

        /// <summary>
        /// Strips one pair of surrounding single quotes and turns doubled quotes into single ones:
        /// "'it''s'" gives "it's", and "''" gives an empty string. Values without both outer quotes
        /// are returned unchanged.
        /// </summary>
        private static string Unquote(string s)
        {

            if (s.StartsWith("'") && (s.EndsWith("'")))
            {
                s.Trim();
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







        string[] GetUserGroups(string user)
        {
            var securityManager = this._isechlpSXHelpers;
            // The helper's result is dynamic and is converted to string[] on return. Null becomes
            // an empty array, so the Groups setter always gets a sequence.
            dynamic groups = securityManager.GetUserGroups(user);
            if (groups == null)
            {
                groups = new string[0];
            }
            return groups;
        }

        SECHLPSXLib.IGenericPropertiesStore GetUserProperties(string user)
        {
            var securityManager = this._isechlpSXHelpers;
            var result = securityManager.GetUserProperties(user);
            return result;
        }

        /// <summary>
        /// Returns the description of each secure menu the helper reports for the user, or an empty
        /// array when it reports none.
        /// </summary>
        string[] GetUserMenuAliases(string user)
        {
            string[] result;
            var securityManager = this._isechlpSXHelpers;
            dynamic menus = securityManager.GetSecureUserMenusEx(user, 0,false);
            if (menus == null)
            {
                result = new string[0];
            }
            else
            {
                var temp = new List<string>();
                // Each element is cast to ID7SecureUserMenusDatas as it is enumerated.
                foreach (SECHLPSXLib.ID7SecureUserMenusDatas menu in menus)
                {
                    temp.Add(menu.MenuDescription);
                }
                result = temp.ToArray();
            }
            return result;
        }





        /// <summary>
        /// Computes the task rights for the owner and menu alias. If this user cannot read the menu
        /// alias itself, the rights are narrowed to Read and Delete. For example, Read|Write|Delete
        /// becomes Read|Delete.
        /// </summary>
        public Rights GetExportTaskPermissions(string taskOwner, string menuAlias, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            var retVal = this.GetObjectPermissionAccess(ObjectType.Task, taskOwner, null, menuAlias, desiredAccess, defaultAccess);
            var result = GetObjectPermissionAccess(new MenuAliasObject { MenuAlias = menuAlias }, this.User, null, null, Rights.Read);
            if (result == Rights.Zero)
            {
                retVal = retVal & (Rights.Read | Rights.Delete);
            }
            return retVal;
        }

        public Rights GetSQLTaskPermissions(string taskOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return this.GetObjectPermissionAccess(ObjectType.SQLTask, taskOwner, null, null, desiredAccess, defaultAccess);
        }
        public Rights GetGenericTaskPermissions(string taskOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return this.GetObjectPermissionAccess(ObjectType.GenericTask, taskOwner, null, null, desiredAccess, defaultAccess);
        }


        public Rights GetScheduledJobPermissions(string scheduledJobOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return this.GetObjectPermissionAccess(ObjectType.ScheduledJob, scheduledJobOwner, null, null, desiredAccess, defaultAccess);
        }

        public Rights GetSharedFolderPermissions(string involvedUser, string involvedMenu, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return this.GetObjectPermissionAccess(ObjectType.SharedFolder, involvedUser, null, involvedMenu, desiredAccess, defaultAccess);
        }
        /// <summary>
        /// Checks a group shared folder against just the one group given; a null group is passed as
        /// an array holding null, not replaced by the user's groups.
        /// </summary>
        public Rights GetGroupSharedFolderPermissions(string involvedUser, string involvedGroup, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return this.GetObjectPermissionAccess(ObjectType.GroupSharedFolder, involvedUser, new[] { involvedGroup }, involvedMenu, desiredAccess, defaultAccess);
        }

        public Rights GetUserSharedFolderPermissions(string involvedUser, string involvedMenu = null, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero)
        {
            return this.GetObjectPermissionAccess(ObjectType.UserSharedFolder, involvedUser, null, involvedMenu, desiredAccess, defaultAccess);
        }

    }


}
