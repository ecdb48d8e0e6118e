using System;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.Config
{
    /// <summary>
    /// The settings the controller writes; each setter raises the model's matching event.
    /// </summary>
    internal interface IModel : IModelRO
    {
        new string Host { get; set; }
        new int Port { get; set; }
        new string Key { get; set; }
        new string TransactionFilter { get; set; }
        new Boolean DisableConnectionCache { get; set; }
        new Boolean EnableIndexingSupport { get; set; }
        new Boolean EnableSynonymsSupport { get; set; }
    }
}
