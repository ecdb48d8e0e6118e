/*
 * Declares a WCF service contract for applying security, updating and cleaning stores, app locks
 * keyed by user, app and module, logging, event sends, and CSV dumps of tables chosen by
 * _DBSecureTable. Only CleanCnDBAIDatabase takes a company.
 */
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface ISecure
    {
        //Generation and application des securites
        [OperationContract]
        void ApplySecurity();

        [OperationContract]
        void UpdateSecureDatFiles(UpdateFlags flags);

        [OperationContract]
        void CleanCnDBAIDatabase(string company);

        [OperationContract]
        bool LockApp(string user, string app, string module);

        [OperationContract]
        bool UnlockApp(string user, string app, string module);

        [OperationContract]
        bool RemoveLockApp(string user, string app, string module);

        /// <summary>
        /// The only lock query that takes no user: given app and module, it returns one string
        /// rather than a bool.
        /// </summary>
        [OperationContract]
        string GetAppCurrentUserLocking(string app, string module);

        [OperationContract]
        bool IsAppLockedByUser(string user, string app, string module);

        [OperationContract]
        void RemoveAllLocksForUser(string user);

        [OperationContract]
        void EnableLogging(bool bEnable);

        //LEO events

        [OperationContract]
        void SendLeoEventApplySecurity();

        [OperationContract]
        void SendLeoEventRestoreBackup();

        [OperationContract]
        void SendLeoEventSaveBackup();

        [OperationContract]
        string GetCSVTableDesc(_DBSecureTable tableType);
        
        [OperationContract]
        string GetCSVTableContent(_DBSecureTable tableType);
    }

    
}
