/*
 * Defines what a SAP comment provider needs: a level that classifies a table path, a store of
 * table and column comments keyed by path and language, and lookups of functions, function
 * interfaces and table fields returned as row interfaces. TablesCommentProviderBase reads a stored
 * comment first, then calls GetTableLevel and, depending on the level, GetFunctions or
 * GetInterfaces, and stores the result back.
 */
using ZalviRo.Sap.Client.Data;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap
{
    //-------------------------------------------------------------------------------------------------
    // Enumerations
    //-------------------------------------------------------------------------------------------------
    public enum CommentProviderHelperLevelEnum
    {
        /// <summary>
        /// Zero is a level for which the table comment provider leaves the row without filling anything.
        /// </summary>
        Zero,
        /// <summary>
        /// In TablesCommentProviderBase, the BAPI level makes the rfcName out value the function
        /// name, and the comment becomes the STEXT of the first function returned.
        /// </summary>
        BAPI = 1,
        /// <summary>
        /// TablesCommentProviderBase leaves Parameters rows untouched, as it does Zero rows.
        /// </summary>
        Parameters = 2,
        /// <summary>
        /// For Table, the comment comes from the interface row whose PARAMETER equals the table out
        /// value.
        /// </summary>
        Table = 3,
    }

    //-------------------------------------------------------------------------------------------------
    // Interfaces
    //-------------------------------------------------------------------------------------------------
    public interface ICommentsProvidersStorageHelper
    {
        void ClearTablesCommentsStorage ();
        void StoreTableComment ( string path, string language, string comment );
        /// <summary>
        /// A null result means no stored comment and triggers a lookup; an empty string counts as
        /// stored and is used as it is.
        /// </summary>
        string GetTableComment ( string path, string language );

        string GetColumnComment ( string path, string language );
        void StoreColumnComment ( string path, string language, string comment );
        void ClearColumnsCommentsStorage ();
    }

    public interface ICommentsProvidersHelper : ICommentsProvidersStorageHelper
    {
        /// <summary>
        /// TablesCommentProviderBase passes the raw path here but the delimiter-stripped path to
        /// the storage methods.
        /// </summary>
        CommentProviderHelperLevelEnum GetTableLevel ( string path, out string rfcName, out string table );
        string BuildTablePath ( string rfcName, string table );
        /// <summary>
        /// TablesCommentProviderBase passes the function name as mask and "*" as group, and reads
        /// only element 0.
        /// </summary>
        IRfcFunc [] GetFunctions ( string mask, string group, string language );
		/// <summary>
		/// TablesCommentProviderBase passes the function name as mask and null for
		/// NONE_UNICODE_LENGTH.
		/// </summary>
		IRfc_FunInt [] GetInterfaces ( string mask, string language, string NONE_UNICODE_LENGTH );
		IRpy_Fiel [] ReadTable ( string tableName, string language );
    }

    public interface IRfcFunc
    {
        string FUNCNAME { get; set; }

        string GROUPNAME { get; set; }

        string APPL { get; set; }

        string HOST { get; set; }

        string STEXT { get; set; }
    }

    

    public interface IRfc_FunInt
    {
		string PARAMCLASS {get; set;}

		string PARAMETER {get; set;}

		string TABNAME {get; set;}

		string FIELDNAME {get; set;}

		string EXID {get; set;}

		int POSITION {get; set;}

		/// <summary>
		/// Each int is paired with a Specified flag, because an int property cannot be null to show
		/// that no value came.
		/// </summary>
		bool POSITIONSpecified {get; set;}

		int OFFSET {get; set;}

		bool OFFSETSpecified {get; set;}

		int INTLENGTH {get; set;}

		bool INTLENGTHSpecified {get; set;}

		int DECIMALS {get; set;}

		bool DECIMALSSpecified {get; set;}

		string DEFAULT {get; set;}

		string PARAMTEXT {get; set;}

		/// <summary>
		/// TablesCommentProviderBase compares this with "X" after ToUpper, treating null as empty,
		/// to add ", Optional".
		/// </summary>
		string OPTIONAL {get; set;}
	}

   

    public interface IRpy_Fiel
    {
		string TABLNAME { get; set; }

		 string FIELDNAME { get; set; }
		
		 string DTELNAME { get; set; }
		
		 string CHECKTABLE { get; set; }
		
		 string KEYFLAG { get; set; }
		
		 /// <summary>
		 /// Unlike in IRfc_FunInt, every field here is a string, numbers such as POSITION and
		 /// LENGTH included.
		 /// </summary>
		 string POSITION { get; set; }
		
		 string REFTABLE { get; set; }
		
		 string REFFIELD { get; set; }
		
		 string INCLNAME { get; set; }
		
		 string NOTNULL { get; set; }
		
		 string DOMANAME { get; set; }
		
		 string PARAMID { get; set; }
		
		 string LOGFLAG { get; set; }
		
		 string HEADLEN { get; set; }
		
		 string SCRLEN_S { get; set; }
		
		 string SCRLEN_M { get; set; }
		
		 string SCRLEN_L { get; set; }
		
		 string DATATYPE { get; set; }
		
		 string LENGTH { get; set; }
		
		 string OUTPUTLEN { get; set; }
		
		 string DECIMALS { get; set; }
		
		 string LOWERCASE { get; set; }
		
		 string SIGNFLAG { get; set; }
		
		 string LANGFLAG { get; set; }
		
		 string VALUETAB { get; set; }
		
		 string CONVEXIT { get; set; }
		
		 string DDTEXT { get; set; }
		
		 string REPTEXT { get; set; }
		
		 string SCRTEXT_S { get; set; }
		
		 string SCRTEXT_M { get; set; }
		
		 string SCRTEXT_L { get; set; }
		
		 string VALUEEXIST { get; set; }
		
		 string ADMINFIELD { get; set; }
		
		 string INTLENGTH { get; set; }
		
		 string INTTYPE { get; set; }
	}
}
