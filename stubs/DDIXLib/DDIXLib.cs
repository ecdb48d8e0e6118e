// Stand-in for the rest of the report engine's DDI driver type library (DDIXLib) that no part embeds:
// the interfaces, constants and driver classes the drivers implement or call. IDdi and DDI_DataTypes
// come from 107_ZalviRo/src/DDIXLib/DDIX.cs. Members are the ones the drivers implement explicitly
// (085 DdiXImplHelper, 048/067 DdiX) and the codes they switch on; each code takes the value of the
// GetInfoEnum/SetInfoEnum member (080) of the same meaning. The engine's native drivers (FreeDdiX,
// BothDdiX) are not rebuilt: their classes open a managed driver as the D7DCCXLib stand-in does.
using System;
using System.Runtime.InteropServices;

namespace DDIXLib
{
    /// <summary>
    /// The engine's extended driver interface: IDdi plus the engine dialogs and commands.
    /// </summary>
    public interface IDdiEx
    {
        void AbortIntegration();
        string CallBatchJobsDlgProc(int hwnd);
        void CallBatchRunProc(int hwnd, string SQL, string Desc);
        string CallRetrieveQueryDlgProc(int hwnd);
        void Connect(string ConfigurationName, string User, string Password);
        string Describe(short nField, out int Type, out int Len, out short Dec, out int Null);
        void Disconnect();
        int ExecDirect(string SQL);
        int FirstColumn(string Name);
        bool FirstData(string SQL);
        int FirstTable(string Mask);
        string GetData(short Index);
        short GetFieldCount();
        object GetInfo(short Info, uint dwReserved);
        object NativeSQL2VisionSQL(object SQL, int dwFlags);
        bool NextData();
        string RunCommand(string Command);
        void SetInfo(short Info, object data);
        void SetQuietMode(bool bQuietMode);
    }

    /// <summary>
    /// Row values read as ANSI strings, the index being an int.
    /// </summary>
    public interface IDdiCustom
    {
        string GetDataA(int Index);
    }

    /// <summary>
    /// Row values read as Unicode strings, the index being an int.
    /// </summary>
    public interface IDdiCustomW
    {
        string GetDataW(int Index);
    }

    /// <summary>
    /// Coclass interface of the extended driver.
    /// </summary>
    public interface DdiEx : IDdiEx
    {
    }

    /// <summary>
    /// Destination-table writing ("fcf") side of a driver.
    /// </summary>
    public interface IFcf
    {
        short CheckDestinationTable(string TableName);
        void OpenDestinationTable(short Mode, string Name, string Desc, object Fields, object Users);
        void WriteDestinationTable(object data);
        void CloseDestinationTable(bool bAttemptRollback);
        void Free();
    }

    /// <summary>
    /// GetInfo/SetInfo codes of the SQL-parameter family, handled by the tabular drivers.
    /// </summary>
    public static class Constants
    {
        public const short SQLPARAM_ID_SECUREUSERID = 11;
        public const short SQLPARAM_ID_SECUREPASSWORD = 3;
        public const short SQLPARAM_ID_CANCELSQL = 45;
        public const short SQLPARAM_ID_GETSESSIONINFO = 46;
        public const short SQLPARAM_ID_CLIENT_PROCESS_ID = 49;
        public const short SQLPARAM_ID_CLIENT_THREAD_ID = 50;
        public const short SQLPARAM_ID_EXTERNALLYIDENTIFIEDUSER = 20600;
        public const short SQLPARAM_ID_EXPORTEDTABLES = 23000;
    }

    /// <summary>
    /// GetInfo/SetInfo codes the ADO.NET provider (027) asks of a connection.
    /// </summary>
    public enum DDI_InfoTypes : short
    {
        INFO_XML_SUPPORT = 8,
        INFO_DDI_ID = 18,
        INFO_REMOTE_DDI_ID = 21,
        INFO_DATE_FORMAT = 22,
        INFO_TIME_FORMAT = 23,
        INFO_TSTAMP_FORMAT = 24,
        INFO_MORE_ROWS = 51,
        INFO_DDICONNECTIONINFORMATIONS = 30000,
    }

    /// <summary>
    /// GetInfo codes specific to the DdiX drivers.
    /// </summary>
    public enum DdiGetInfoDdix : uint
    {
        DDIX_OAUTH2_TABMODELERCONNECTION_REFRESHTOKEN = 20012,
    }

    /// <summary>
    /// SetInfo codes specific to the DdiX drivers.
    /// </summary>
    public enum DdiSetInfoDdix : uint
    {
        DDIX_SETINFO_SET_CONFIGURATIONNAME = 28,
        DDIX_OAUTH2_TABMODELERCONNECTION_CREATE_REFRESHTOKEN = 20012,
    }

    /// <summary>
    /// The engine's own driver over any configured source, without connection cache.
    /// </summary>
    [CoClass(typeof(FreeDdiXClass))]
    public interface FreeDdiX : IDdi
    {
    }

    /// <summary>
    /// The engine's driver over a configured source, used by drivers that read another source.
    /// </summary>
    [CoClass(typeof(BothDdiXClass))]
    public interface BothDdiX : IDdi
    {
    }

    public class FreeDdiXClass : D7DCCXLib.D7ConnectionFromCacheServerXClass, FreeDdiX
    {
    }

    public class BothDdiXClass : D7DCCXLib.D7ConnectionFromCacheServerXClass, BothDdiX
    {
    }
}
