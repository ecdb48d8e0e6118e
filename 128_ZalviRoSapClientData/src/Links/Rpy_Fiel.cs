/*
 * Copies one row of a table field listing, given as an ERPConnect.RFCStructure, into an IRpy_Fiel
 * with 35 string properties, one per column name. Every value is taken as text through ToString,
 * with no conversion or validation. The object is therefore a flat snapshot of the row at
 * construction time.
 */
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;

namespace ZalviRo.Sap.Client.Data.Links {
    internal class Rpy_Fiel : IRpy_Fiel
    {
        /// <summary>
        /// Each assignment reads a column by the exact name of the property it fills. The steps are
        /// independent of each other, so their order does not matter, but a new column needs both a
        /// property and a matching line here.
        /// </summary>
        public Rpy_Fiel(ERPConnect.RFCStructure oneRowFromRPY_TABLE_READ_TABL_FIELDS)
        {
            this.TABLNAME = oneRowFromRPY_TABLE_READ_TABL_FIELDS["TABLNAME"].ToString();
            this.FIELDNAME = oneRowFromRPY_TABLE_READ_TABL_FIELDS["FIELDNAME"].ToString();
            this.DTELNAME = oneRowFromRPY_TABLE_READ_TABL_FIELDS["DTELNAME"].ToString();
            this.CHECKTABLE = oneRowFromRPY_TABLE_READ_TABL_FIELDS["CHECKTABLE"].ToString();
            this.KEYFLAG = oneRowFromRPY_TABLE_READ_TABL_FIELDS["KEYFLAG"].ToString();
            // POSITION is kept as text here, whereas Rfc_FunInt converts its POSITION column to
            // int. Callers that compare or sort positions must parse the string first, since
            // string order puts "10" before "2".
            this.POSITION = oneRowFromRPY_TABLE_READ_TABL_FIELDS["POSITION"].ToString();
            this.REFTABLE = oneRowFromRPY_TABLE_READ_TABL_FIELDS["REFTABLE"].ToString();
            this.REFFIELD = oneRowFromRPY_TABLE_READ_TABL_FIELDS["REFFIELD"].ToString();
            this.INCLNAME = oneRowFromRPY_TABLE_READ_TABL_FIELDS["INCLNAME"].ToString();
            this.NOTNULL = oneRowFromRPY_TABLE_READ_TABL_FIELDS["NOTNULL"].ToString();
            this.DOMANAME = oneRowFromRPY_TABLE_READ_TABL_FIELDS["DOMANAME"].ToString();
            this.PARAMID = oneRowFromRPY_TABLE_READ_TABL_FIELDS["PARAMID"].ToString();
            this.LOGFLAG = oneRowFromRPY_TABLE_READ_TABL_FIELDS["LOGFLAG"].ToString();
            this.HEADLEN = oneRowFromRPY_TABLE_READ_TABL_FIELDS["HEADLEN"].ToString();
            this.SCRLEN_S = oneRowFromRPY_TABLE_READ_TABL_FIELDS["SCRLEN_S"].ToString();
            this.SCRLEN_M = oneRowFromRPY_TABLE_READ_TABL_FIELDS["SCRLEN_M"].ToString();
            this.SCRLEN_L = oneRowFromRPY_TABLE_READ_TABL_FIELDS["SCRLEN_L"].ToString();
            this.DATATYPE = oneRowFromRPY_TABLE_READ_TABL_FIELDS["DATATYPE"].ToString();
            // LENGTH, OUTPUTLEN and DECIMALS are likewise copied as strings. Any arithmetic on
            // them needs an explicit parse and a decision on what to do when the text is not
            // numeric.
            this.LENGTH = oneRowFromRPY_TABLE_READ_TABL_FIELDS["LENGTH"].ToString();
            this.OUTPUTLEN = oneRowFromRPY_TABLE_READ_TABL_FIELDS["OUTPUTLEN"].ToString();
            this.DECIMALS = oneRowFromRPY_TABLE_READ_TABL_FIELDS["DECIMALS"].ToString();
            this.LOWERCASE = oneRowFromRPY_TABLE_READ_TABL_FIELDS["LOWERCASE"].ToString();
            this.SIGNFLAG = oneRowFromRPY_TABLE_READ_TABL_FIELDS["SIGNFLAG"].ToString();
            this.LANGFLAG = oneRowFromRPY_TABLE_READ_TABL_FIELDS["LANGFLAG"].ToString();
            this.VALUETAB = oneRowFromRPY_TABLE_READ_TABL_FIELDS["VALUETAB"].ToString();
            this.CONVEXIT = oneRowFromRPY_TABLE_READ_TABL_FIELDS["CONVEXIT"].ToString();
            // The text columns DDTEXT, REPTEXT and SCRTEXT_S/M/L are copied unchanged; no trimming
            // or defaulting is applied to empty or padded values.
            this.DDTEXT = oneRowFromRPY_TABLE_READ_TABL_FIELDS["DDTEXT"].ToString();
            this.REPTEXT = oneRowFromRPY_TABLE_READ_TABL_FIELDS["REPTEXT"].ToString();
            this.SCRTEXT_S = oneRowFromRPY_TABLE_READ_TABL_FIELDS["SCRTEXT_S"].ToString();
            this.SCRTEXT_M = oneRowFromRPY_TABLE_READ_TABL_FIELDS["SCRTEXT_M"].ToString();
            this.SCRTEXT_L = oneRowFromRPY_TABLE_READ_TABL_FIELDS["SCRTEXT_L"].ToString();
            this.VALUEEXIST = oneRowFromRPY_TABLE_READ_TABL_FIELDS["VALUEEXIST"].ToString();
            this.ADMINFIELD = oneRowFromRPY_TABLE_READ_TABL_FIELDS["ADMINFIELD"].ToString();
            // INTLENGTH is a string here but an int with a Specified flag in Rfc_FunInt, so values
            // from the two types cannot be compared without converting one side.
            this.INTLENGTH = oneRowFromRPY_TABLE_READ_TABL_FIELDS["INTLENGTH"].ToString();
            this.INTTYPE = oneRowFromRPY_TABLE_READ_TABL_FIELDS["INTTYPE"].ToString();
        }
        /// <summary>
        /// All properties have public setters, so their values may be altered after construction
        /// and no longer match the source row.
        /// </summary>
        public string TABLNAME { get; set; }
        public string FIELDNAME { get; set; }
        public string DTELNAME { get; set; }
        public string CHECKTABLE { get; set; }
        public string KEYFLAG { get; set; }
        public string POSITION { get; set; }
        public string REFTABLE { get; set; }
        public string REFFIELD { get; set; }
        public string INCLNAME { get; set; }
        public string NOTNULL { get; set; }
        public string DOMANAME { get; set; }
        public string PARAMID { get; set; }
        public string LOGFLAG { get; set; }
        public string HEADLEN { get; set; }
        public string SCRLEN_S { get; set; }
        public string SCRLEN_M { get; set; }
        public string SCRLEN_L { get; set; }
        public string DATATYPE { get; set; }
        public string LENGTH { get; set; }
        public string OUTPUTLEN { get; set; }
        public string DECIMALS { get; set; }
        public string LOWERCASE { get; set; }
        public string SIGNFLAG { get; set; }
        public string LANGFLAG { get; set; }
        public string VALUETAB { get; set; }
        public string CONVEXIT { get; set; }
        public string DDTEXT { get; set; }
        public string REPTEXT { get; set; }
        public string SCRTEXT_S { get; set; }
        public string SCRTEXT_M { get; set; }
        public string SCRTEXT_L { get; set; }
        public string VALUEEXIST { get; set; }
        public string ADMINFIELD { get; set; }
        public string INTLENGTH { get; set; }
        public string INTTYPE { get; set; }
    }
}
