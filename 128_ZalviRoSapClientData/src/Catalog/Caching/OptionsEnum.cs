/*
 * Assigns each cache selection its own bit, from 0x100 to 0x20000, and adds group values that OR
 * those bits together. Catalog OptionsEnum copies every value here by cast, so a change here also
 * changes its Cache flags.
 */
using System;

namespace ZalviRo.Sap.Client.Data.Catalog.Caching
{
	//****************************************************************************************************************
	// Caching
	//****************************************************************************************************************
    /// <summary>
    /// Options is used when a Catalog is istantiated in order select the cached lists
    /// </summary>
    public enum OptionsEnum : UInt64
    {
         /// <summary>
         /// Declaration order is not bit order: SapQueryColumnsList 0x10000 is listed before
         /// CubeColumnsList 0x4000. CubeAll 0x4C300 also sets 0x40000, a bit with no name here, and
         /// All 0x7FF00 equals CubeAll | QueryAll | RFCAll.
         /// </summary>
         CubeList                                = 0x00000000000000100
        ,CubeQueryList                           = 0x00000000000000200
        ,QueryGroupsList                         = 0x00000000000000400
        ,SapQueryList                            = 0x00000000000000800
        ,RFCList                                 = 0x00000000000001000
        ,RFCTableList                            = 0x00000000000002000
        ,SapQueryColumnsList                     = 0x00000000000010000
        ,CubeColumnsList                         = 0x00000000000004000
        ,CubeQueryColumnsList                    = 0x00000000000008000
        ,RFCColumnsList                          = 0x00000000000020000
        ,CubeAll                                 = 0x0000000000004C300
        ,QueryAll                                = 0x00000000000010C00        
        ,RFCAll                                  = 0x00000000000023000
        ,All                                     = 0x0000000000007FF00
    }
}
