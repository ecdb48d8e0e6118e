/*
 * Turns one row of a function interface parameter listing into an IRfc_FunInt. Text columns are
 * copied with ToString. The four numeric columns POSITION, OFFSET, INTLENGTH and DECIMALS are
 * converted to int through Converter.ChangeObjectType, and each is paired with a Specified flag.
 */
using ZalviRo.dordelix.Misc;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;

namespace ZalviRo.Sap.Client.Data.Links {
    internal class Rfc_FunInt : IRfc_FunInt
    {
        public Rfc_FunInt(ERPConnect.RFCStructure oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS)
        {
            this.PARAMCLASS = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["PARAMCLASS"].ToString();
            this.PARAMETER = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["PARAMETER"].ToString();
            this.TABNAME = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["TABNAME"].ToString();
            this.FIELDNAME = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["FIELDNAME"].ToString();
            this.EXID = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["EXID"].ToString();
            // The converter's result is cast straight to int, so it must hand back a boxed int for
            // this column. The extra arguments are passed as 0, 0 for every numeric column.
            this.POSITION = (int)Converter.ChangeObjectType(typeof(int), oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["POSITION"], 0, 0);
            // The flag depends only on whether the raw column value is non-null, not on what the
            // conversion produced, so a caller can tell a present column from an absent one even
            // when both end up holding the same number.
            this.POSITIONSpecified = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["POSITION"] != null;
            this.OFFSET = (int)Converter.ChangeObjectType(typeof(int), oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["OFFSET"], 0, 0);
            this.OFFSETSpecified = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["OFFSET"] != null;
            this.INTLENGTH = (int)Converter.ChangeObjectType(typeof(int), oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["INTLENGTH"], 0, 0);
            this.INTLENGTHSpecified = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["INTLENGTH"] != null;
            this.DECIMALS = (int)Converter.ChangeObjectType(typeof(int), oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["DECIMALS"], 0, 0);
            this.DECIMALSSpecified = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["DECIMALS"] != null;
            // The remaining columns are plain strings again, read by name in the same way as the
            // first five.
            this.DEFAULT = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["DEFAULT"].ToString();
            this.PARAMTEXT = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["PARAMTEXT"].ToString();
            this.OPTIONAL = oneRowFromRFC_GET_FUNCTION_INTERFACE_PARAMS["OPTIONAL"].ToString();
        }
        public string PARAMCLASS { get; set; }
        public string PARAMETER { get; set; }
        public string TABNAME { get; set; }
        public string FIELDNAME { get; set; }
        public string EXID { get; set; }
        public int POSITION { get; set; }
        public bool POSITIONSpecified { get; set; }
        public int OFFSET { get; set; }
        public bool OFFSETSpecified { get; set; }
        public int INTLENGTH { get; set; }
        public bool INTLENGTHSpecified { get; set; }
        public int DECIMALS { get; set; }
        public bool DECIMALSSpecified { get; set; }
        public string DEFAULT { get; set; }
        public string PARAMTEXT { get; set; }
        public string OPTIONAL { get; set; }
    }
}
