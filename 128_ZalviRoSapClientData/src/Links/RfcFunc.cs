/*
 * Wraps one row of a function search result, passed in as an ERPConnect.RFCStructure, as an
 * IRfcFunc by copying five named columns into string properties once in the constructor.
 */
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;

namespace ZalviRo.Sap.Client.Data.Links {
    class RfcFunc : IRfcFunc
    {
        public RfcFunc(ERPConnect.RFCStructure oneRowFromRFC_FUNCTION_SEARCH_FUNCTIONS)
        {
            // Each column is turned into text with ToString, with no null check on the column
            // value.
            this.FUNCNAME = oneRowFromRFC_FUNCTION_SEARCH_FUNCTIONS["FUNCNAME"].ToString();
            this.GROUPNAME = oneRowFromRFC_FUNCTION_SEARCH_FUNCTIONS["GROUPNAME"].ToString();
            this.APPL = oneRowFromRFC_FUNCTION_SEARCH_FUNCTIONS["APPL"].ToString();
            this.HOST = oneRowFromRFC_FUNCTION_SEARCH_FUNCTIONS["HOST"].ToString();
            this.STEXT = oneRowFromRFC_FUNCTION_SEARCH_FUNCTIONS["STEXT"].ToString();
        }
        public string FUNCNAME { get; set; }
        public string GROUPNAME { get; set; }
        public string APPL { get; set; }
        public string HOST { get; set; }
        public string STEXT { get; set; }
    }
}
