// Stand-in for the report engine's own SQL Server driver, which its connection-cache server opens for
// an alias that names no managed driver (e.g. the staging database "Local SQL Server" that 049 runs
// its final SQL on). The engine is absent; this driver opens the ADO.NET connection of the program's
// connectionStrings entry named like the alias (providerName and connection string, the same entry
// 085's DbConnectionProvider opens), runs the SQL and hands the rows on as DDI strings.
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Runtime.InteropServices;

namespace D7DCCXLib
{
    public class SqlDriver : DDIXLib.IDdi
    {
        private IDbConnection connection;
        private IDataReader reader;

        public void Connect(string ConfigurationName, string User, string Password)
        {
            var setting = ConfigurationManager.ConnectionStrings[ConfigurationName];
            if (setting == null || string.IsNullOrEmpty(setting.ProviderName))
                throw new COMException("Alias [" + ConfigurationName + "]: no connectionStrings entry of that name with a providerName.");
            connection = DbProviderFactories.GetFactory(setting.ProviderName).CreateConnection();
            connection.ConnectionString = setting.ConnectionString;
            connection.Open();
        }

        public bool FirstData(string SQL)
        {
            AbortIntegration();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = SQL;
                reader = command.ExecuteReader();
            }
            return reader.Read();
        }

        public bool NextData() { return reader.Read(); }

        public short GetFieldCount() { return reader == null ? (short)0 : (short)reader.FieldCount; }

        /// <summary>
        /// The value of field Index (from 1) in the DDI's text forms: invariant numbers, dates as
        /// "YYYY-MM-DD HH:MM:SS.NNNNNN", the DDI null string for NULL.
        /// </summary>
        public string GetData(short Index)
        {
            object value = reader.GetValue(Index - 1);
            if (value == null || value is DBNull)
                return ZalviRo.Data.Ddi.Common.Helper.NullString;
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public string Describe(short nField, out int Type, out int Len, out short Dec, out int Null)
        {
            Type type = reader.GetFieldType(nField - 1);
            var ddiType = DDIXLib.DDI_DataTypes.TYP_VARCHAR;
            if (type == typeof(short) || type == typeof(byte))
                ddiType = DDIXLib.DDI_DataTypes.TYP_SMALLINT;
            else if (type == typeof(int) || type == typeof(long))
                ddiType = DDIXLib.DDI_DataTypes.TYP_INTEGER;
            else if (type == typeof(float) || type == typeof(double))
                ddiType = DDIXLib.DDI_DataTypes.TYP_FLOAT;
            else if (type == typeof(decimal))
                ddiType = DDIXLib.DDI_DataTypes.TYP_NUMERIC;
            else if (type == typeof(DateTime))
                ddiType = DDIXLib.DDI_DataTypes.TYP_TIMESTAMP;
            Type = (int)ddiType;
            Len = ddiType == DDIXLib.DDI_DataTypes.TYP_VARCHAR ? 255 : 0;
            Dec = 0;
            Null = 1;
            return reader.GetName(nField - 1);
        }

        public int ExecDirect(string SQL)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = SQL;
                return command.ExecuteNonQuery();
            }
        }

        public void AbortIntegration()
        {
            if (reader != null)
                reader.Dispose();
            reader = null;
        }

        public void SetQuietMode(bool bQuietMode) { }

        public object GetInfo(short Info, uint dwReserved)
        {
            if (Info == (short)ZalviRo.Data.Ddi.Common.GetInfoEnum.MI_GETINFO_CONNECTED)
                return connection != null && connection.State == ConnectionState.Open;
            if (Info == (short)ZalviRo.Data.Ddi.Common.GetInfoEnum.MI_GETINFO_DELIMITOR)
                return "\"";
            if (Info == (short)ZalviRo.Data.Ddi.Common.GetInfoEnum.MI_DDI_MDK_SUPPORT)
                return (short)0;
            // the connection infos (what 107 takes its capabilities from): a SQL Server source,
            // database.owner.table, the default parser rules and capabilities
            if (Info == (short)DDIXLib.DDI_InfoTypes.INFO_DDICONNECTIONINFORMATIONS)
                return ZalviRo.Data.Ddi.Unsafe.Helpers.BuildDdiConnectionInfoVariant(new ZalviRo.Data.Ddi.Common.DdiConnectionInfos
                    { DDIId = ZalviRo.Data.Ddi.Common.DdiConnectionInfos.DdiIds.MSSQL, MaxLevel = 3, Separators = "...".ToCharArray() });
            return null;
        }

        public void SetInfo(short Info, object data) { }

        public int FirstTable(string Mask) { throw new NotSupportedException("The staging database's tables are not listed."); }

        public int FirstColumn(string Name) { throw new NotSupportedException("The staging database's columns are not listed."); }

        public void Disconnect()
        {
            AbortIntegration();
            if (connection != null)
                connection.Dispose();
            connection = null;
        }
    }
}
