/*
 * Executed RFC functions keyed by RFC name, filled and read by Data.Execute.
 */
namespace ZalviRo.Sap.Client.Data.Rfc.Extract
{
    using System.Collections.Generic;

    public class MapExecutedRfcs : Dictionary<string, RFCFunction>
    {
    }
}
