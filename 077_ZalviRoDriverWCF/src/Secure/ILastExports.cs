/*
 * Declares a WCF service contract that reads and records, per company and user, the last exports
 * and the last displayed files.
 */
using System;
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface ILastExports
    {
        [OperationContract]
        ZalviRoExport[] GetLastExports(string company, string UserID);

        [OperationContract]
        void UpdateLastExport(string company, string userID, string queryString, string baseQS, string title, DateTime dateExport, string typeExport);

        [OperationContract]
        CnDWPFile[] GetLastDisplayFiles(string company, string UserID);

        /// <summary>
        /// CnDWPFile carries Title, QueryString, FileType and DispDateTime, four values of the same
        /// kinds this operation takes after company and user.
        /// </summary>
        [OperationContract]
        void UpdateLastDisplayFile(string company, string userID, string queryString, string title, DateTime dateExport, string typeFile);
    }     
}
