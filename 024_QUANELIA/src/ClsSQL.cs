/*
 * Fills a SQL parameter collection with the caller's Windows user name and group list as NVarChar
 * @User and @Groups values, and writes both to the request trace. The first overload reads both
 * from the request's logon identity and delegates to the second.
 */
using System;
using System.Data.SqlClient;
using System.Web;

namespace QUANELIA
{
	public static class ClsSQL
	{

		/// <summary>
		/// Zero means not yet known; the first call caches 1 (LDAP) or 2 (WinNT) here, and later
		/// calls reuse it.
		/// </summary>
		public static int AuthWinDirectoryType = 0;

		public static void GetParamsUserGroups(SqlParameterCollection sqlParams)
		{
			DVAuthWin da = new DVAuthWin();
			if (AuthWinDirectoryType == 0)
			{
				AuthWinDirectoryType = da.GetDirectoryType();
			}
			GetParamsUserGroups(sqlParams, HttpContext.Current.Request.LogonUserIdentity.Name.Split('\\')[1], da.GetUserGroupsWithIRC(AuthWinDirectoryType, HttpContext.Current.Request.LogonUserIdentity.Name, HttpContext.Current.Request.LogonUserIdentity.Groups));
		}

		public static void GetParamsUserGroups(SqlParameterCollection sqlParams, string User, string[] Groups)
		{
			DVAuthWin da = new DVAuthWin();
			if (AuthWinDirectoryType == 0)
			{
				AuthWinDirectoryType = da.GetDirectoryType();
			}
			sqlParams.Add("@User", System.Data.SqlDbType.NVarChar);
			sqlParams["@User"].Value = User;
			HttpContext.Current.Trace.Write("QUANELIA.GetParamsUserGroups @User.Value", (string)sqlParams["@User"].Value);
			sqlParams.Add("@Groups", System.Data.SqlDbType.NVarChar);

			// Groups are joined with ';' separators; a null array yields an empty string.
			string sGroups = DVConst.BuildList(Groups);
			sqlParams["@Groups"].Value = sGroups;
			HttpContext.Current.Trace.Write("QUANELIA.GetParamsUserGroups @Groups.Value", (string)sqlParams["@Groups"].Value);
		}
			
	}
}
