namespace ZalviRo.Data.Ddi.IDdi
{
    /// <summary>
    /// GetInfo codes that DdiXImplHelper answers itself (values of the GetInfoEnum members of the same meaning).
    /// </summary>
    public enum IDdi_IDdiEx_GetInfo_Infos : short
    {
        DDIX_GET_DDI_CONN_STATUS = 13,
        DDIX_GET_DDI_CONN_TYPE = 18,
        DDIX_GET_DDI_REMOTE_CONN_TYPE = 21,
        DDIX_GET_SOURCE_FUNCTIONS_FILENAME = 26,
        DDIX_GET_RELATIONS = 42,
        DDIX_GET_ISSUE_QUERIES_ASYNCH_EX = 47,
        DDIX_GET_DDI_DELIMITERS = 20001,
        DDIX_GET_DDI_SERVICES = 20004,
        DDIX_GET_DDI_SERVICES_UNICODE = 20005,
        DDIX_GET_SOURCE_FUNCTIONS_CONTENT = 20011,
        DDIX_GET_CONN_INFO = 30000,
    }

    /// <summary>
    /// SetInfo codes that DdiXImplHelper handles itself (values of the SetInfoEnum members of the same meaning).
    /// </summary>
    public enum IDdi_IDdiEx_SetInfo_Infos : short
    {
        DDIX_SET_VERBOSITY = 7,
        DDIX_SET_RELATIONS = 42,
        DDIX_SET_USER = 43,
        DDIX_SET_IN_FIRST_LEVEL_DATA = 31000,
    }
}
