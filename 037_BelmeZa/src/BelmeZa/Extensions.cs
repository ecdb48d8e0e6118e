/*
 * Builds the caller's user-and-groups value from the request principal. It throws when the
 * principal or its identity is null, or when the identity is unauthenticated and that was not
 * allowed. Windows identities are converted directly, optionally with the domain removed; any
 * other identity is built from its name alone.
 */
using System;
using System.Web;
using ZalviRo.Secure.ProdData;
using System.Security.Principal;

namespace BelmeZa
{
	public static class Extensions
	{
		public static UserAndGroups GetUserAndGroups(this HttpContext context, bool removeDomain = false, bool allowNotAuthenticated = false)
		{
			if (context.User == null)
			{
				throw new Exception("context.User is null.");
			}
			if (context.User.Identity == null)
			{
				throw new Exception("context.User.Identity is null.");
			}
			if (!context.User.Identity.IsAuthenticated && !allowNotAuthenticated)
			{
				throw new Exception("Not authenticated.");
			}
			UserAndGroups userAndGroups;
			var user = HttpContext.Current.User.Identity.Name;
			if (context.User.Identity is WindowsIdentity)
			{
				userAndGroups = new UserAndGroups(context.User.Identity as WindowsIdentity);
				if (removeDomain)
				{
					userAndGroups.User = userAndGroups.GetUserWithoutDomain();
				}
			}
			else
			{
				userAndGroups = new UserAndGroups(user, true, null);
			}
			return userAndGroups;
		}
	}
}
