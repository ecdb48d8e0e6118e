/*
 * Wraps an IR3connectionProvider. GetCnx asks the wrapped provider for its connection on every
 * call instead of caching it.
 */
using ERPConnect;

using CnDR3connectionProvider = ZalviRo.Sap.Client.Data.IR3connectionProvider;

namespace ZalviRo.Sap.Client.Data;

internal class R3connectionProvider
{
    private CnDR3connectionProvider cnxProvider;
    private R3connection cnx => cnxProvider.GetR3connection();

    public CnDR3connectionProvider CnxProvider => cnxProvider;

    public R3connectionProvider(CnDR3connectionProvider cnxProvider)
    {
        this.cnxProvider = cnxProvider;
    }

    public R3connection GetCnx()
    {
        return cnx;
    }
}
