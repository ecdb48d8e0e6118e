using System;

namespace ZalviRo.Sap.Client.Languages {
    /// <summary>
    /// strange interface to return all languages supported by SAP and the associated description
    /// </summary>
    public interface IOneLanguageOneDescription
    {
        /// <summary>
        /// ID is String of two chars
        /// </summary>
        string ID { get; }
        /// <summary>
        /// English description
        /// </summary>
        string TXT { get; }
    }
}
