using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
	/// <remarks/>
	[GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(Namespace="urn:sap-com:document:sap:rfc:functions")]
	public class RPY_FIEL {
		
		private string tABLNAMEField;
		
		private string fIELDNAMEField;
		
		private string dTELNAMEField;
		
		private string cHECKTABLEField;
		
		private string kEYFLAGField;
		
		private string pOSITIONField;
		
		private string rEFTABLEField;
		
		private string rEFFIELDField;
		
		private string iNCLNAMEField;
		
		private string nOTNULLField;
		
		private string dOMANAMEField;
		
		private string pARAMIDField;
		
		private string lOGFLAGField;
		
		private string hEADLENField;
		
		private string sCRLEN_SField;
		
		private string sCRLEN_MField;
		
		private string sCRLEN_LField;
		
		private string dATATYPEField;
		
		private string lENGTHField;
		
		private string oUTPUTLENField;
		
		private string dECIMALSField;
		
		private string lOWERCASEField;
		
		private string sIGNFLAGField;
		
		private string lANGFLAGField;
		
		private string vALUETABField;
		
		private string cONVEXITField;
		
		private string dDTEXTField;
		
		private string rEPTEXTField;
		
		private string sCRTEXT_SField;
		
		private string sCRTEXT_MField;
		
		private string sCRTEXT_LField;
		
		private string vALUEEXISTField;
		
		private string aDMINFIELDField;
		
		private string iNTLENGTHField;
		
		private string iNTTYPEField;
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string TABLNAME {
			get {
				return this.tABLNAMEField;
			}
			set {
				this.tABLNAMEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string FIELDNAME {
			get {
				return this.fIELDNAMEField;
			}
			set {
				this.fIELDNAMEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DTELNAME {
			get {
				return this.dTELNAMEField;
			}
			set {
				this.dTELNAMEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string CHECKTABLE {
			get {
				return this.cHECKTABLEField;
			}
			set {
				this.cHECKTABLEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string KEYFLAG {
			get {
				return this.kEYFLAGField;
			}
			set {
				this.kEYFLAGField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string POSITION {
			get {
				return this.pOSITIONField;
			}
			set {
				this.pOSITIONField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string REFTABLE {
			get {
				return this.rEFTABLEField;
			}
			set {
				this.rEFTABLEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string REFFIELD {
			get {
				return this.rEFFIELDField;
			}
			set {
				this.rEFFIELDField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string INCLNAME {
			get {
				return this.iNCLNAMEField;
			}
			set {
				this.iNCLNAMEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string NOTNULL {
			get {
				return this.nOTNULLField;
			}
			set {
				this.nOTNULLField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DOMANAME {
			get {
				return this.dOMANAMEField;
			}
			set {
				this.dOMANAMEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PARAMID {
			get {
				return this.pARAMIDField;
			}
			set {
				this.pARAMIDField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LOGFLAG {
			get {
				return this.lOGFLAGField;
			}
			set {
				this.lOGFLAGField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string HEADLEN {
			get {
				return this.hEADLENField;
			}
			set {
				this.hEADLENField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SCRLEN_S {
			get {
				return this.sCRLEN_SField;
			}
			set {
				this.sCRLEN_SField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SCRLEN_M {
			get {
				return this.sCRLEN_MField;
			}
			set {
				this.sCRLEN_MField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SCRLEN_L {
			get {
				return this.sCRLEN_LField;
			}
			set {
				this.sCRLEN_LField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DATATYPE {
			get {
				return this.dATATYPEField;
			}
			set {
				this.dATATYPEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LENGTH {
			get {
				return this.lENGTHField;
			}
			set {
				this.lENGTHField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string OUTPUTLEN {
			get {
				return this.oUTPUTLENField;
			}
			set {
				this.oUTPUTLENField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DECIMALS {
			get {
				return this.dECIMALSField;
			}
			set {
				this.dECIMALSField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LOWERCASE {
			get {
				return this.lOWERCASEField;
			}
			set {
				this.lOWERCASEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SIGNFLAG {
			get {
				return this.sIGNFLAGField;
			}
			set {
				this.sIGNFLAGField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string LANGFLAG {
			get {
				return this.lANGFLAGField;
			}
			set {
				this.lANGFLAGField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string VALUETAB {
			get {
				return this.vALUETABField;
			}
			set {
				this.vALUETABField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string CONVEXIT {
			get {
				return this.cONVEXITField;
			}
			set {
				this.cONVEXITField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DDTEXT {
			get {
				return this.dDTEXTField;
			}
			set {
				this.dDTEXTField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string REPTEXT {
			get {
				return this.rEPTEXTField;
			}
			set {
				this.rEPTEXTField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SCRTEXT_S {
			get {
				return this.sCRTEXT_SField;
			}
			set {
				this.sCRTEXT_SField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SCRTEXT_M {
			get {
				return this.sCRTEXT_MField;
			}
			set {
				this.sCRTEXT_MField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string SCRTEXT_L {
			get {
				return this.sCRTEXT_LField;
			}
			set {
				this.sCRTEXT_LField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string VALUEEXIST {
			get {
				return this.vALUEEXISTField;
			}
			set {
				this.vALUEEXISTField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ADMINFIELD {
			get {
				return this.aDMINFIELDField;
			}
			set {
				this.aDMINFIELDField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string INTLENGTH {
			get {
				return this.iNTLENGTHField;
			}
			set {
				this.iNTLENGTHField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string INTTYPE {
			get {
				return this.iNTTYPEField;
			}
			set {
				this.iNTTYPEField = value;
			}
		}
	}
}
