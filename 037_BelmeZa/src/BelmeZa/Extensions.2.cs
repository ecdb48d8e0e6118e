/*
 * Resolves the current request's user into a UserAndGroups value, refusing requests that have no
 * user, no identity or, unless allowed, no authentication; a Windows identity is passed in whole,
 * while any other identity is reduced to its name.
 */
using System;
using System.Web;
using ZalviRo.Secure.ProdData;
using ZalviRo.Secure.ProdData.Menus.Menu;
using System.Security.Principal;

namespace BelmeZa
{
    public static class Extensions
    {
        //
        // Gets the current user and his groups considering the removeDomain and allowNotAuthenticated parameters.
        //
        public static UserAndGroups GetUserAndGroups(this HttpContext context, bool removeDomain = false, bool allowNotAuthenticated = false)
        {
            if (context.User == null)
                throw new Exception("context.User is null.");
            if (context.User.Identity == null)
                throw new Exception("context.User.Identity is null.");

            // An anonymous identity passes only when allowNotAuthenticated is true; MyHandler
            // calls with false, so anonymous requests fail here.
            if (!context.User.Identity.IsAuthenticated && !allowNotAuthenticated)
                throw new Exception("Not authenticated.");

            UserAndGroups ret;
            string userName = HttpContext.Current.User.Identity.Name;

            if (context.User.Identity is WindowsIdentity)
            {
                WindowsIdentity identity = context.User.Identity as System.Security.Principal.WindowsIdentity;
                ret = new UserAndGroups(identity);
                // removeDomain is honoured only on this branch; a non-Windows name is kept exactly
                // as the identity reports it.
                if (removeDomain)
                    ret.User = ret.GetUserWithoutDomain();

            }
            else
            {
                ret = new UserAndGroups(userName, true, null);
            }
            
            return ret;
        }
    }
}
