using System.Runtime.InteropServices;

namespace ZalviRo.Data.Sql
{
    /// <summary>
    /// COM face of CheckStmtIsReadOnly.
    /// </summary>
    [ComVisible(true)]
    public interface ICheckStmtIsReadOnly
    {
        bool IsProbablyReadOnly(string sql);
        bool IsProbablyReadWriteOrUnsupported(string sql);
        string[] ExtractCTEs(string sql, out string[] cteNames);
        string GetAfterCTE(string sql);
    }
}
