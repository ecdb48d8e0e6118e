using ZalviRo.Sap.ERPconnect.Unsafe;
using ERPConnect;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using ZalviRo.Sap.Client.Data.Rfc;

namespace ZalviRo.Sap.Client.Data.system;

public class Helper
{
    /// <summary>
    /// Returns one row per connected session from THUSRINFO.
    /// </summary>
    public static DataTable GetConnectedUsers(R3Connection r3Connection)
    {
        var function = r3Connection.CreateFunction("THUSRINFO");
        function.Execute();
        return function.Tables["USR_TABL"].ToADOTable();
    }

    public static void KillSession(R3Connection r3Connection, int TID)
    {
        KillSession(r3Connection, TID, null, null);
    }

    /// <param name="r3Connection"></param>
    /// <param name="TID">if set, then other parms no effect</param>
    /// <param name="userName">if set, then kill user's session. Requires admin rights</param>
    /// <param name="client">if set, then kill user's session. Requires admin rights</param>
    public static void KillSession(R3Connection r3Connection, int TID,
        string? userName, string? client)
    {
        var function = r3Connection.CreateFunction("TH_DELETE_USER");
        function.Exports["TID"].ParamValue = TID;
        if (null != client)
            function.Exports["CLIENT"].ParamValue = client;
        if (null != userName)
            function.Exports["USER"].ParamValue = userName;
        function.Execute();
    }
}
