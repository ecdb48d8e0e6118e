namespace ZalviRo.Data.Ddi.Common
{
    /// <summary>
    /// Column types of the fields the host hands to a driver writing a destination table
    /// (DDIXCOLLLib.IDdiOneFieldDescription.Type), named after DDIXLib.DDI_DataTypes.
    /// </summary>
    public enum DdiColumnType : short
    {
        ddiChar = DDIXLib.DDI_DataTypes.TYP_CHAR,
        ddiVarchar = DDIXLib.DDI_DataTypes.TYP_VARCHAR,
        ddiInt16 = DDIXLib.DDI_DataTypes.TYP_SMALLINT,
        ddiInt32 = DDIXLib.DDI_DataTypes.TYP_INTEGER,
        ddiFloat64 = DDIXLib.DDI_DataTypes.TYP_FLOAT,
        ddiPercentage = DDIXLib.DDI_DataTypes.TYP_PACK,
        ddiDate = DDIXLib.DDI_DataTypes.TYP_DATE,
        ddiDatetime = DDIXLib.DDI_DataTypes.TYP_TIMESTAMP,
        ddiQuantity = DDIXLib.DDI_DataTypes.TYP_NUMERIC,
    }

    /// <summary>
    /// Column types a driver reports in its column listings (099), as DDIXLib.DDI_DataTypes.
    /// </summary>
    public enum DdiType
    {
        DDI_TEXT = DDIXLib.DDI_DataTypes.TYP_VARCHAR,
        DDI_DOUBLE = DDIXLib.DDI_DataTypes.TYP_FLOAT,
    }

    /// <summary>
    /// SetInfo codes as the drivers name them (099), in SetInfoEnum's numbering.
    /// </summary>
    public enum SetInfoDdix : uint
    {
        SETINFO_HWND = SetInfoEnum.MI_SETINFO_HWND,
    }

    /// <summary>
    /// GetInfo codes of the drivers that sign in to a cloud service for their host.
    /// </summary>
    public static class DdiCom4
    {
        public enum GetInfoCode : uint
        {
            /// <summary>"authorization TAB tenant id" of the connected client (048).</summary>
            InfoTypeDdisAccessToken = 20013,
        }
    }
}
