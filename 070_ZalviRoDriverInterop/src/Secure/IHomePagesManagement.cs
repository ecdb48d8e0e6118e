/*
 * Declares a COM-visible contract for per-user home page entries in a company. Each entry carries
 * a title, URL, position, target, display flag and thumbnail. Removal is addressed by company,
 * user and title rather than by any numeric ID.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    [Guid("C4E6BD9A-7433-49B7-98F2-F2DFE84AF139")]
    [ComVisible(true)]
    public interface IHomePagesManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);

        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        [ComVisible(true)]
        IZalviRoHomePage[] GetHomePages(string company);

        [ComVisible(true)]
        void RestoreHomePage(string company, string userID, string title, string url, int position, string target, bool display, string thumbnail);

        [ComVisible(true)]
        IZalviRoHomePage[] GetUserHomePages(string company, string userID);

        [ComVisible(true)]
        void AddHomePage(string company, string userID, string title, string url, int? position, string target, bool display, string thumbnail);

        [ComVisible(true)]
        void RemoveHomePage(string company, string user, string title);

        /// <summary>
        /// The full set of entries for one user travels in a single call as a SAFEARRAY of
        /// IZalviRoHomePage pointers.
        /// </summary>
        [ComVisible(true)]
        void UpdateHomePages(string company, string userID, IZalviRoHomePage[] zalviroHomePages);
    }
}
