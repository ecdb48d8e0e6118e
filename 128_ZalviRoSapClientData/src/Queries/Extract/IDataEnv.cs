/*
 * Declares the query-area extract environment, which exposes a single read-only flag.
 */
using System;

using ZalviRo.Sap.Client.Data.Extract;
using ZalviRo.Sap.Client.Data.Cubes;

using ZalviRo.Sap.Client.Data.Queries;
using RfcExtract = ZalviRo.Sap.Client.Data.Rfc.Extract;

namespace ZalviRo.Sap.Client.Data.Queries.Extract
{
    //-------------------------------------------------------------------------------------------------
    // Interfaces
    //-------------------------------------------------------------------------------------------------
    /// <summary>
    /// Interface for Query extract Execution Parameter
    /// </summary>
    public interface IDataEnv
    {
        /// <summary>
        /// Only a getter is declared, so callers can read GlobalArea but not set it through this
        /// interface.
        /// </summary>
        Boolean GlobalArea { get; }
    }
}
