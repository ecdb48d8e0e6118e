/*
 * Holds the public catalog enums. OptionsEnum is a 64-bit flag set: bits 0x1 to 0x8 switch display
 * options, and the Cache bits from 0x100 to 0x20000 and their group values are cast from
 * Caching.OptionsEnum, so the two enums stay equal. CacheInfoAreaList takes 0x40000, the unnamed
 * bit already inside the caching CubeAll and All, so CacheCubeAll and CacheAll switch it on as
 * well. The last three flags start at 0x100000, skip bit 0x80000, and lie outside CacheAll
 * 0x7FF00, so they must be set on their own. TableTypeEnum is a plain numbered list, not a flag
 * set.
 */
using System;
using OptionsCachingEnum = ZalviRo.Sap.Client.Data.Catalog.Caching.OptionsEnum;

namespace ZalviRo.Sap.Client.Data.Catalog
{
    //****************************************************************************************************************
    // ***************************************************************************************************************
    // ***************************************************************************************************************
    #region Public Enum
    //****************************************************************************************************************
    // DATABASE CATALOG
    //****************************************************************************************************************

    /// <summary>
    /// Options is used when a Catalog is istantiated in order to select the sap object for who retrive extra-informations.
    /// </summary>
    [Flags]
    public enum OptionsEnum : UInt64
    {
      /// <summary>
      /// Zero is the empty set, and Enum.HasFlag(Zero) is true for every value, so test for it with
      /// equality. Options combine with |; for example, ShowCubes | CacheQueryAll gives 0x10C01.
      /// </summary>
      Zero                                         = 0x0000000000000000
     ,ShowCubes                                    = 0x0000000000000001
     ,ShowMdxVirtualTable                          = 0x0000000000000002
     ,GlobalArea                                   = 0x0000000000000004
     ,FlatCubeList                                 = 0x0000000000000008
     ,CacheCubeList                                = (UInt64) OptionsCachingEnum.CubeList
     ,CacheCubeQueryList                           = (UInt64) OptionsCachingEnum.CubeQueryList
     ,CacheQueryGroupsList                         = (UInt64) OptionsCachingEnum.QueryGroupsList
     ,CacheSapQueryList                            = (UInt64) OptionsCachingEnum.SapQueryList
     ,CacheRFCList                                 = (UInt64) OptionsCachingEnum.RFCList
     ,CacheRFCTableList                            = (UInt64) OptionsCachingEnum.RFCTableList
     ,CacheCubeColumnsList                         = (UInt64) OptionsCachingEnum.CubeColumnsList
     ,CacheCubeQueryColumnsList                    = (UInt64) OptionsCachingEnum.CubeQueryColumnsList
     ,CacheSapQueryColumnsList                     = (UInt64) OptionsCachingEnum.SapQueryColumnsList
     ,CacheRFCColumnsList                          = (UInt64) OptionsCachingEnum.RFCColumnsList
     ,CacheInfoAreaList                            = 0x00000000000040000
      ,CacheCubeAll                                =     (UInt64) OptionsCachingEnum.CubeAll
      ,CacheQueryAll                               =     (UInt64) OptionsCachingEnum.QueryAll
      ,CacheRFCAll                                 =     (UInt64) OptionsCachingEnum.RFCAll
      ,CacheAll                                    =     (UInt64) OptionsCachingEnum.All
      ,PersistentCacheQueryGroupsList              = 0x00000000000100000
      ,CacheCubeFilterDimensionColumnsList         = 0x00000000000200000
      ,CacheCubeFilterMdxDimensionColumnsList      = 0x00000000000400000
    }

    /// <summary>
    /// TableTypeEnum is used in the construction of the DbServerTable to identify where a specific DbObjectData derived class must be searched inside the corresponding database table.
    /// </summary>
    public enum TableTypeEnum
    {
          /// <summary>
          /// Only Variant has an explicit value, and each following member is one more, so
          /// CubesArtificialLevel is 1000001 and Join is 1000020. Inserting or reordering members
          /// shifts every later number, and default(TableTypeEnum) is 0, which no member has.
          /// </summary>
          Variant                       = 1000000
        , CubesArtificialLevel
        , CubesCataLog
        , QueryArtificialLevel
        , RfcArtificialLevel
        , Rfc
        , Table
        , Mdx
        , VirtualOutputRfcStructParamTable
        , RfcExportedOrChangedValuesTable
        , VirtualRfcExportedValuesTable
        , VirtualRfcChangedValuesTable
        , InfoAreaArtificialLevel
        , InfoArea
        , ODS
        , Dimension                 
        , ParameterVirtualTableDimensionOfCube
        , ParameterVirtualTableDimensionOfQuery
        , ParameterVirtualTableDimensionHierarchyOfCube
        , ParameterVirtualTableDimensionHierarchyOfQuery
        , Join
    }
    #endregion Public Enum
}
