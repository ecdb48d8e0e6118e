/*
 * Holds one flat permission rule (a permission, the user or group it targets, an optional menu and
 * the access it grants) and checks it against a request. Matches filters first on the permission,
 * then on the menu when the rule has one, and then tests the rule's who against the user and, if
 * that fails, against each group. Any mismatch yields FlatAccess.Zero instead of the rule's
 * access. ToString renders the rule either raw or in a formatted form built from ParserStrings.
 */
using System;

namespace ZalviRo.Secure.ProdData.Permissions
{
    internal class FlatPermissionInfo : IFlatPermissionInfo
    {
        public FlatPermissions Permission { get; internal set; }
        public IWhoBase Who { get; internal set; }
        public FlatAccess Access { get; internal set; }

        /// <summary>
        /// The menu applies to certain permissions only 
        /// </summary>
        public string Menu { get; internal set; }

        /// <summary>
        /// The menu defaults to null, which makes the rule apply whatever menu is requested.
        /// </summary>
        public FlatPermissionInfo(FlatPermissions permission, IWhoBase who, FlatAccess access, string menu = null)
        {
            Permission = permission;
            Who = who;
            Access = access;
            Menu = menu;
        }

        public FlatAccess Matches(string user, string[] groups, string menu, FlatPermissions permission)
        {
            // Starts from the rule's own access, which is returned unchanged unless the who test
            // below fails.
            FlatAccess flatAccess = this.Access;

            if (Permission != permission)
            {
                return FlatAccess.Zero;
            }

            // A null requested menu is compared as an empty string, so it matches only a rule
            // whose menu is empty. The comparison ignores case, so "Reports" matches "reports".
            if (this.Menu != null)
            {
                if (!String.Equals((menu ?? String.Empty), this.Menu, StringComparison.InvariantCultureIgnoreCase))
                {
                    return FlatAccess.Zero;
                }
            }

            // The user is tried first, and groups are consulted only when the user does not match.
            // The first matching group ends the search, and a null groups array counts as no
            // groups.
            if (!Who.Matches(new UserWho(user)))
            {
                bool groupMatches = false;
                if (groups != null)
                {
                    foreach (string group in groups)
                    {
                        if (Who.Matches(new GroupWho(group)))
                        {
                            groupMatches = true;
                            break;
                        }
                    }
                }
                if (!groupMatches)
                {
                    flatAccess = FlatAccess.Zero;
                }
            }

            return flatAccess;
        }

        public override string ToString()
        {
            return ToString(true);
        }

        public virtual string ToString(bool formatted)
        {
            string accessString = this.Permission.ToString() + ": ";
            if (!formatted)
            {
                accessString += this.Who.ToString();
                if (this.Menu != null)
                {
                    accessString = accessString + "{" + this.Menu + "}";
                }
                accessString = accessString + " => " + this.Access.ToString();
            }
            else if (this.Access == FlatAccess.Allowed)
            {
                // A formatted allowed rule reads as permission, allow text, then "(who)", or
                // "(***who,Menu.name)" when it has a menu. The who part is left out when the rule
                // applies to All.
                accessString = accessString + ParserStrings.Txt_Allow[0] + "(";
                if (this.Menu != null)
                {
                    if (this.Who.Kind != PermissionsWho.All)
                    {
                        accessString = accessString + "***" + this.Who.ToString() + ",";
                    }
                    accessString = accessString + "Menu." + this.Menu;
                }                
                else
                {
                    accessString += this.Who.ToString();
                }
                accessString += ")";
            }
            else if (this.Access == FlatAccess.Denied)
            {
                accessString += ParserStrings.Txt_Denied[0];
            }
            else
            {
                // Any other access replaces the whole string, so the permission prefix is dropped
                // as well.
                accessString = ParserStrings.Txt_Undefined[0];
            }
            return accessString;
        }
    }
}
