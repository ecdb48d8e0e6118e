/*
 * Takes a snapshot of one generated RPY_FIEL table-field record behind IRpy_Fiel. The constructor
 * copies each string property into a matching auto-property, so the object no longer depends on
 * the XML-serialized instance it came from.
 */
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;
namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
	internal class Rpy_Fiel : IRpy_Fiel {
		/// <summary>
		/// A null f throws at the first property read. Strings are immutable, so later changes to
		/// f's properties do not reach this copy, and changes made here do not reach f.
		/// </summary>
		public Rpy_Fiel(RPY_FIEL f) {
			TABLNAME = f.TABLNAME;
			FIELDNAME = f.FIELDNAME;
			DTELNAME = f.DTELNAME;
			CHECKTABLE = f.CHECKTABLE;
			KEYFLAG = f.KEYFLAG;
			POSITION = f.POSITION;
			REFTABLE = f.REFTABLE;
			REFFIELD = f.REFFIELD;
			INCLNAME = f.INCLNAME;
			NOTNULL = f.NOTNULL;
			DOMANAME = f.DOMANAME;
			PARAMID = f.PARAMID;
			LOGFLAG = f.LOGFLAG;
			HEADLEN = f.HEADLEN;
			SCRLEN_S = f.SCRLEN_S;
			SCRLEN_M = f.SCRLEN_M;
			SCRLEN_L = f.SCRLEN_L;
			DATATYPE = f.DATATYPE;
			LENGTH = f.LENGTH;
			OUTPUTLEN = f.OUTPUTLEN;
			DECIMALS = f.DECIMALS;
			LOWERCASE = f.LOWERCASE;
			SIGNFLAG = f.SIGNFLAG;
			LANGFLAG = f.LANGFLAG;
			VALUETAB = f.VALUETAB;
			CONVEXIT = f.CONVEXIT;
			DDTEXT = f.DDTEXT;
			REPTEXT = f.REPTEXT;
			SCRTEXT_S = f.SCRTEXT_S;
			SCRTEXT_M = f.SCRTEXT_M;
			SCRTEXT_L = f.SCRTEXT_L;
			VALUEEXIST = f.VALUEEXIST;
			ADMINFIELD = f.ADMINFIELD;
			INTLENGTH = f.INTLENGTH;
			INTTYPE = f.INTTYPE;
			}
		public string TABLNAME { get; set; }
		public string FIELDNAME { get; set; }
		public string DTELNAME { get; set; }
		public string CHECKTABLE { get; set; }
		public string KEYFLAG { get; set; }
		/// <summary>
		/// Unlike Rfc_FunInt, every value here is text, POSITION included, and there are no
		/// Specified flags. A missing element simply leaves null, and numeric-looking values such
		/// as LENGTH, DECIMALS and INTLENGTH stay unparsed strings.
		/// </summary>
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
