/*
 * Declares a WCF service contract for per-user home page entries of a company: listing, adding,
 * moving, updating, removing and restoring them. ZalviRoHomePage_wcf has no ID member, so entries
 * are named by company, user and title.
 */
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface IHomePage
    {
        [OperationContract]
        ZalviRoHomePage_wcf[] GetHomePages(string company);

        [OperationContract]
        void RestoreHomePage(string company, string userID, string title, string url, int position, string target, bool display, string thumbnail);

        [OperationContract]
        ZalviRoHomePage_wcf[] GetUserHomePages(string company, string userID);

        /// <summary>
        /// position is int? and may travel as null, unlike RestoreHomePage and MoveHomePage, which
        /// require an int.
        /// </summary>
        [OperationContract]
        void AddHomePage(string company, string userID, string title, string url, int? position, string target, bool display, string thumbnail);

        /// <summary>
        /// A contract cannot hold two operations of one name unless Name is set. This variant,
        /// which takes pageType in place of display and thumbnail, is therefore a separately named
        /// operation.
        /// </summary>
        [OperationContract]
        void AddHomePage2(string company, string userID, string title, string url, int? position, string target, string pageType);

        [OperationContract]
        void RemoveHomePage(string company, string user, string title);

        [OperationContract]
        void MoveHomePage(string company, string user, string title, int position);

        [OperationContract]
        void UpdateHomePage(string company, string user, string initialTitle, string title, string url, string target, string pagetype);

        [OperationContract]
        void UpdateHomePages(string company, string userID, ZalviRoHomePage_wcf[] zalviroHomePages);

        [OperationContract]
        bool UserURLHomePageExists(string company, string user, string Url);
    }     
}
