/*
 * A COM-visible dual interface for setting a server name and either SQL Server or Windows
 * credentials, then calling Save. The plain-string overloads take a wipePassword flag that
 * defaults to true, and the 2 variants take a SecureString instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.TabularData.Ddi.IDdi
{
    [Guid("4F76A253-80A0-43DE-9EC0-88824DAA29C2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IConfigureTabularDataOrmCache
    {
        void SetServerName(String name);

        void SetSqlServerLogin(String userId, String password, bool wipePassword = true );

        void SetSqlServerLogin2(String userId, SecureString password);

        void SetWindowsLogin(String userId, String password, String domain, Boolean wipePassword = true);
        
        void SetWindowsLogin2(String userId, SecureString password, String domain);

        void Save();
    }
}
