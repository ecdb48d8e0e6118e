/*
 * Supplies the configuration name, user, SecureString password and staging database needed for a
 * SQL Server connection.
 */
using System;
using System.Data.OleDb;
using ZalviRo.Data.Ddi.Common;
using System.Security;

namespace ZalviRo.TabularData.Ddi.IDdi
{
    public interface ISqlServerConnectionProviderConnectionInfo 
    {
        String GetSqlServerDdiConfigurationName();
        String GetSqlServerUser();
        SecureString GetSqlServerPassword();
        String GetStagingDatabase();

    }
}
