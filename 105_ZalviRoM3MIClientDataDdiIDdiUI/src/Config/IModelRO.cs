using System;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.Config
{
    /// <summary>
    /// Read-only view of the M3 MI connection settings that the dialog shows. IModel repeats these
    /// members with setters.
    /// </summary>
    internal interface IModelRO
    {
        event ModelEventsHandlerDelegate ModelEventsHandler;
        string ConfigurationName { get; }
        string Host { get; }
        int Port { get; }
        string Key { get; }
        string TransactionFilter { get; }
        Boolean DisableConnectionCache { get; }
        Boolean EnableIndexingSupport { get; }
        Boolean EnableSynonymsSupport { get; }
        void SaveConfig();
    }
}
