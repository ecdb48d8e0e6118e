/*
 * Declares a COM-visible contract for operations on the secure store as a whole. These include
 * applying security, updating data files from a flags value, cleaning one company's data,
 * returning a table's description or content as a string, and per-user locks. Locks cover both the
 * secure database and individual web menu files. Only CleanCnDBAIDatabase takes a company
 * argument. The lock members are keyed by a user name and, for web menus, also by a file path.
 */
using ZalviRo.Driver.WCF.Secure;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("5423B5F3-057D-484C-A54A-B67BB404A4FD")]
    public interface ISecureManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);

        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        [ComVisible(true)]
        void ApplySecurity();

        [ComVisible(true)]
        void UpdateSecureDatFiles(UpdateFlags flags);
        
        [ComVisible(true)]
        void CleanCnDBAIDatabase(string company);

        [ComVisible(true)]
        string GetCSVTableDesc(DBSecureTable tableType);

        [ComVisible(true)]
        string GetCSVTableContent(DBSecureTable tableType);

        /// <summary>
        /// Lock, unlock and remove-lock each return bool and sit beside a current-user query and an
        /// is-locked-by test. The web menu block repeats the same five calls with wmuFilepath added
        /// as the final or only extra argument.
        /// </summary>
        [ComVisible(true)]
        bool LockSecureDB(string user);

        [ComVisible(true)]
        bool UnlockSecureDB(string user);

        [ComVisible(true)]
        bool RemoveLockSecureDB(string user);

        [ComVisible(true)]
        string GetSecureDBCurrentUser();

        [ComVisible(true)]
        bool IsSecureLockedByUser(string user);

        [ComVisible(true)]
        bool LockWebMenu(string user, string wmuFilepath);

        [ComVisible(true)]
        bool UnlockWebMenu(string user, string wmuFilepath);

        [ComVisible(true)]
        bool RemoveLockWebMenu(string user, string wmuFilepath);

        [ComVisible(true)]
        string GetWebMenuCurrentUser(string wmuFilepath);

        [ComVisible(true)]
        bool IsWebMenuLockedByUser(string user, string wmuFilepath);

        [ComVisible(true)]
        void EnableLogging(bool bEnable);

        [ComVisible(true)]
        void SendLeoEventApplySecurity();

        [ComVisible(true)]
        void SendLeoEventRestoreBackup();

        [ComVisible(true)]
        void SendLeoEventSaveBackup();
    }

}
