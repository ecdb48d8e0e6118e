using System;
using System.Diagnostics;
using System.Linq;
using ZalviRo.Configuration.Common;
using ZalviRo.Driver.Interop.Secure;

namespace DVBLL
{
    /// <summary>
    /// Small services of the business layer for the portal pages: the signed-in user's password
    /// check and the groups of his company (through the Driver service client of 070, on his
    /// connection), the product's version and kind.
    /// </summary>
    public static partial class DVMiscTools
    {
        /// <summary>True when uid is an active user of the signed-in user's company with this password.</summary>
        public static bool CheckUidPwd(string uid, string pwd)
        {
            DVUser signedIn = DVUser.SignedIn;
            using (var users = new ZalviroUsersManagement())
            {
                if (signedIn != null) users.InitConnection(signedIn.DVUserName, signedIn.LeoCnxID);
                else users.InitConnection(DVSecurity.BuildDVUser(DVSecurity.AuthMode.ZALVIRO, uid), Guid.NewGuid().ToString("N"));
                IZalviRoUser user = users.GetUser(signedIn == null ? string.Empty : signedIn.Company, uid);
                return user != null && user.IsActive && user.UserPwd == pwd;
            }
        }

        /// <summary>The groups of the signed-in user's company (the groups an item can be published to).</summary>
        public static string[] GetDVGroups()
        {
            DVUser signedIn = DVUser.SignedIn;
            if (signedIn == null) return new string[0];
            using (var groups = new ZalviroGroupsManagement())
            {
                groups.InitConnection(signedIn.DVUserName, signedIn.LeoCnxID);
                return (groups.GetGroups(signedIn.Company) ?? new IZalviRoGroup[0]).Select(g => g.GroupID).ToArray();
            }
        }

        /// <summary>The version of the business layer (the version the portal reports as the product's).</summary>
        public static FileVersionInfo GetVersionInfo()
        {
            return FileVersionInfo.GetVersionInfo(typeof(DVMiscTools).Assembly.Location);
        }

        /// <summary>True when the installed product is QUAVEVIO (its installation path is registered).</summary>
        public static bool IsQUAVEVIOProduct()
        {
            try
            {
                return !string.IsNullOrEmpty(new SettingsFolders().GetQUAVEVIOInstallFolder());
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The splash logo of the home page: the site's custom one when it has it, else the product's.</summary>
        public static string GetUrlSplashLogo()
        {
            var context = System.Web.HttpContext.Current;
            if (context != null && System.IO.File.Exists(context.Server.MapPath("~/Images/CustomIcos/SplashLogo.png")))
                return System.Web.VirtualPathUtility.ToAbsolute("~/Images/CustomIcos/SplashLogo.png");
            return context == null ? "Images/SplashLogo.png" : System.Web.VirtualPathUtility.ToAbsolute("~/Images/SplashLogo.png");
        }

        /// <summary>
        /// The file the export office (D7VEMLib) wrote for export exportID of the subscriber cookieID (the
        /// report engine's client session).
        /// </summary>
        public static string GetTempFileFromVEMExportID(string cookieID, int exportID)
        {
            return new D7VEMLib.VEMOfficeClass().Enter(cookieID).Enter(exportID).GetPagePath(0);
        }
    }
}
