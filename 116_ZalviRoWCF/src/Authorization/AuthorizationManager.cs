/*
 * Decides WCF access for a Windows caller by checking deny and allow lists of user names and group
 * names, with deny checked first. The four lists come from the abstract Get methods and are parsed
 * once in the constructor from comma- or semicolon-separated strings. Unless DisableCache is set,
 * each decision is stored in a shared cache under the caller's identity name with a timeout, and a
 * cached entry is answered without consulting the lists.
 */
using ZalviRo.dordelix.Strings;
using ZalviRo.WCF.Authorization;
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel;

namespace ZalviRo.WCF.Authorization
{

/// <summary />
public abstract class AuthorizationManager : ServiceAuthorizationManager
{
    /// <summary />
    public bool DisableCache { get; set; }

    /// <summary />
    public int CacheTimeoutInSeconds { get; set; }

    private AuthorizationCache cacheCheckAccessCore = new AuthorizationCache();

    private IList<string> allowedGroups;
    private IList<string> allowedUsers;
    private IList<string> deniedGroups;
    private IList<string> deniedUsers;

    /// <summary />
    public AuthorizationManager()
    {
        // Default lifetime of a cached decision; 0 would make new entries never expire.
        CacheTimeoutInSeconds = 600;

        string groups = GetAllowedGroups();
        // User lists are lowercased to match the lowercased caller name in isUser, while group
        // lists keep their case for IsInRole.
        allowedGroups = parseGroupsOrUsers(groups, false);

        groups = GetAllowedUsers();
        allowedUsers = parseGroupsOrUsers(groups, true);

        groups = GetDeniedGroups();
        deniedGroups = parseGroupsOrUsers(groups, false);

        groups = GetDeniedUsers();
        deniedUsers = parseGroupsOrUsers(groups, true);
    }

    /// <summary />
    protected abstract string GetDeniedGroups();
    /// <summary />
    protected abstract string GetDeniedUsers();
    /// <summary />
    protected abstract string GetAllowedGroups();
    /// <summary />
    protected abstract string GetAllowedUsers();

    /// <summary />
    protected override bool CheckAccessCore(OperationContext operationContext)
    {
        bool access = false;

        try
        {
            //Get user identity
            WindowsPrincipal principal = new WindowsPrincipal(operationContext.ServiceSecurityContext.WindowsIdentity);

            //Look up the cache
            AuthorizationCacheValue authorizationCacheValue = null;

            if (!DisableCache)
            {
                // A returned entry short-circuits the checks, so the lists decide only for names
                // that get no entry back here.
                authorizationCacheValue = cacheCheckAccessCore.Lookup(principal.Identity.Name);

                if (authorizationCacheValue != null)
                {
                    access = authorizationCacheValue.AccessAllowed;
                    return access;
                }
            }

            //not in cache
            //determine authorisation
            //check deny
            if (isUser(principal, deniedUsers))
            {
                access = false;
            }
            else
            if (isInGroup(principal, deniedGroups))
            {
                access = false;
            }
            else
            //check allow
            if (isUser(principal, allowedUsers))
            {
                access = true;
            }
            else
            if (isInGroup(principal, allowedGroups))
            {
                access = true;
            }
            //cache authorisation
            if (!DisableCache)
            {
                // Denials are cached too, each with the CacheTimeoutInSeconds value read at this
                // moment.
                cacheCheckAccessCore[principal.Identity.Name] = new AuthorizationCacheValue(access, CacheTimeoutInSeconds);
            }
        }
        //explicitly return false
        catch (Exception)
        {
            access = false;
        }

        return access;
    }

    private static bool isInGroup(WindowsPrincipal principal, IList<string> groups)
    {
        foreach (string group in groups)
        {
            // A "*" entry matches every caller without asking Windows for group membership.
            if ("*" == group)
            {
                return true;
            }

            if (principal.IsInRole(group))
            {
                return true;
            }
        }

        return false;
    }

    private static bool isUser(WindowsPrincipal principal, IList<string> allowedUsers)
    {
        // Lowercasing pairs with the lowercased list entries, so matching by Like ignores case.
        string name = principal.Identity.Name.Trim().ToLower();

        foreach (string allowedUser in allowedUsers)
        {
            if ("*" == allowedUser)
            {
                return true;
            }

            if (!name.Like(allowedUser))
            {
                continue;
            }

            return true;
        }

        return false;
    }

    private static IList<string> parseGroupsOrUsers(object obj, bool ignoreCase)
    {
        List<string> ob = new List<string>();

        // Null or non-string input gives an empty list, which matches no one.
        if (!(obj is string))
        {
            return ob;
        }

        string s = obj.ToString();

        foreach (string o in s.Split(new char[] { ',', ';' }))
        {
            s = o.Trim();
            if (ignoreCase)
            {
                s = s.ToLower();
            }

            // Duplicates are dropped; with ignoreCase, "Bob" and "bob" count as one.
            if (ob.Contains(s))
            {
                continue;
            }

            // A wildcard replaces everything gathered so far and stops parsing, so "a;*;b" yields
            // just ["*"].
            if ("*" == s)
            {
                ob.Clear();
                ob.Add(s);

                break;
            }

            ob.Add(s);
        }

        return ob;
    }
}
}
