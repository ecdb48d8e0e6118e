
/*
 * Gathers the extract environments of cubes, queries and RFCs into one read-only interface, so a
 * caller passes one object and each area reads its own part.
 */
using ZalviRo.Sap.Client.Data.Extract;
using ZalviRo.Sap.Client.Data.Cubes;

using ZalviRo.Sap.Client.Data.Queries;
using RfcExtract = ZalviRo.Sap.Client.Data.Rfc.Extract;

namespace ZalviRo.Sap.Client.Data.Extract
{
    //-------------------------------------------------------------------------------------------------
    // Interfaces
    //-------------------------------------------------------------------------------------------------
    /// <summary>
    /// Interface for Service Call Execution Parameter
    /// </summary>
    public interface IDataEnv
    {
        /// <summary>
        /// Each area declares its own IDataEnv, so full names tell them apart.
        /// </summary>
        ZalviRo.Sap.Client.Data.Cubes.Extract.IDataEnv               CubesIDataEnv    { get;  }
        ZalviRo.Sap.Client.Data.Queries.Extract.IDataEnv             QueriesIDataEnv  { get; }
        ZalviRo.Sap.Client.Data.Rfc.Extract.IDataEnv                 RfcsIDataEnv     { get;  }
    }

}
