
/*
 * Declares the RFC-area extract environment, which hands out a MapExecutedRfcs instance.
 */
using ZalviRo.Sap.Client.Data.Extract;

namespace ZalviRo.Sap.Client.Data.Rfc.Extract
{
    //-------------------------------------------------------------------------------------------------
    // Interfaces
    //-------------------------------------------------------------------------------------------------
    /// <summary>
    /// Interface for RFC extract Execution Parameter
    /// </summary>
    public interface IDataEnv
    {
        /// <summary>
        /// The property has the same name as its type, which C# permits.
        /// </summary>
        MapExecutedRfcs MapExecutedRfcs { get;  }

    }
}
