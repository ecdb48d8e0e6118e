using System;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.Config
{
    /// <summary>
    /// One setter per writable IModel setting plus SaveConfig; each returns the value stored.
    /// </summary>
    internal interface IController
    {
        object SetHost(string s);
        object SetPort(int n);
        object SetKey(string s);
        object SetTransactionFilter(string s);
        object SetDisableConnectionCache(Boolean b);
        object SetEnableIndexingSupport(Boolean b);
        object SetEnableSynonymsSupport(Boolean b);
        object SaveConfig();
    }
}
