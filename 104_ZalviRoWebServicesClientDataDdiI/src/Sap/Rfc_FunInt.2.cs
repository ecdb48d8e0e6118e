/*
 * Wraps one generated RFC_FUNINT record in a plain object behind IRfc_FunInt, copying it field by
 * field so callers can read function-interface parameter rows without touching the
 * XML-serialization type.
 */
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;
namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
	internal class Rfc_FunInt : IRfc_FunInt {
		/// <summary>
		/// A null f throws on the first read. Each Specified flag is copied along with its int, so
		/// a zero that came from the XML can still be told apart from an element that was absent.
		/// </summary>
		public Rfc_FunInt(RFC_FUNINT f) {
			PARAMCLASS = f.PARAMCLASS;
			PARAMETER = f.PARAMETER;
			TABNAME = f.TABNAME;
			FIELDNAME = f.FIELDNAME;
			EXID = f.EXID;
			POSITION = f.POSITION;
			POSITIONSpecified = f.POSITIONSpecified;
			OFFSET = f.OFFSET;
			OFFSETSpecified = f.OFFSETSpecified;
			INTLENGTH = f.INTLENGTH;
			INTLENGTHSpecified = f.INTLENGTHSpecified;
			DECIMALS = f.DECIMALS;
			DECIMALSSpecified = f.DECIMALSSpecified;
			DEFAULT = f.DEFAULT;
			PARAMTEXT = f.PARAMTEXT;
			OPTIONAL = f.OPTIONAL;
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
