using System.IO;
using ZalviRo.Driver.Interop;
using ZalviroSecureManagement = ZalviRo.Driver.Interop.Secure.ZalviroSecureManagement;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.WCF.MenuBuilder;

namespace DVBLL
{
    /// <summary>
    /// The portal's menu builder: reads and writes web menus (.wmu) through the Driver service,
    /// with the edit lock of a menu file held by one user at a time, and lists what a menu item
    /// can point at (queries, reports and cubes of a project, output formats, folder content).
    /// </summary>
    public static class DVMenuBuilder
    {
        public static void CreateCustomIcoDir(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>htmlImgsPath: the theme's icons (where older menus point), customIcosPath: the icons folder menus now use.</summary>
        public static ZalviRoMenu LoadWebMenu(DVUser user, string wmuFilepath, string htmlImgsPath, string customIcosPath)
        {
            using (var m = new ZalviroMenuBuilderManagement())
            {
                m.InitMigrationSettings(htmlImgsPath, customIcosPath);
                return m.LoadWebMenu(wmuFilepath);
            }
        }

        public static void SaveWebMenu(DVUser user, ZalviRoMenu menu, string wmuFilepath)
        {
            using (var m = new ZalviroMenuBuilderManagement()) m.SaveWebMenu(menu, wmuFilepath);
        }

        static ZalviroSecureManagement Secure(DVUser user)
        {
            var m = new ZalviroSecureManagement();
            m.InitConnection(user.DVUserName, user.LeoCnxID);
            return m;
        }

        /// <summary>Takes the edit lock of the menu file for the user; false when another user holds it.</summary>
        public static bool LockWebMenu(string wmuFilepath, DVUser user)
        {
            using (var m = Secure(user)) return m.LockWebMenu(user.User, wmuFilepath);
        }

        public static bool RemoveLockWebMenu(string wmuFilepath, DVUser user)
        {
            using (var m = Secure(user)) return m.RemoveLockWebMenu(user.User, wmuFilepath);
        }

        public static bool IsWebMenuLockedByUser(string wmuFilepath, DVUser user)
        {
            using (var m = Secure(user)) return m.IsWebMenuLockedByUser(user.User, wmuFilepath);
        }

        public static string GetWebMenuCurrentUser(string wmuFilepath)
        {
            using (var m = new ZalviroSecureManagement())
            {
                m.CheckConnection(null);
                return m.GetWebMenuCurrentUser(wmuFilepath);
            }
        }

        public static ZalviRoOutputFormat[] GetExportOutputFormats(DVUser user)
        {
            using (var m = new ZalviroMenuBuilderManagement()) return m.GetExportOutputFormats();
        }

        public static string[] GetQueriesNames(string wfvFilePath)
        {
            using (var m = new ZalviroMenuBuilderManagement()) return m.GetQueriesNames(wfvFilePath);
        }

        public static string[] GetReportsNames(string wfvFilePath)
        {
            using (var m = new ZalviroMenuBuilderManagement()) return m.GetReportsNames(wfvFilePath);
        }

        public static string[] GetCubesNames(string wfvFilePath)
        {
            using (var m = new ZalviroMenuBuilderManagement()) return m.GetCubesNames(wfvFilePath);
        }

        public static ZalviRoFile[] GetFolderContent(string path, string extension)
        {
            using (var m = new ZalviroFileManagement()) return m.GetFolderContent(path, extension);
        }
    }
}
