/*
 * Forwards table reads to the ERPConnect table helpers. The shorter overload passes 0 as the
 * maxRows argument.
 */
using ZalviRo.Sap.ERPconnect.Tables;
using ERPConnect;
using System.Data;

// ReSharper disable InconsistentNaming

namespace ZalviRo.Sap.Client.Data.Tables;

public static class Helpers
{
    public static DataTable ReadTable(
        R3connection cnx,
        string name,
        string[] fields,
        string[] where,
        int maxRows)
    {
        return ZalviRo.Sap.ERPconnect.Tables.Helpers.ReadTable(cnx, name, fields, where, maxRows);
    }

    public static DataTable ReadTable(
        R3connection cnx,
        string name,
        string[] fields,
        string[] where)
    {
        return ZalviRo.Sap.ERPconnect.Tables.Helpers.ReadTable(cnx, name, fields, where, 0);
    }
}
