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
	public class RFC_FUNINT {
		
		private string pARAMCLASSField;
		
		private string pARAMETERField;
		
		private string tABNAMEField;
		
		private string fIELDNAMEField;
		
		private string eXIDField;
		
		private int pOSITIONField;
		
		private bool pOSITIONFieldSpecified;
		
		private int oFFSETField;
		
		private bool oFFSETFieldSpecified;
		
		private int iNTLENGTHField;
		
		private bool iNTLENGTHFieldSpecified;
		
		private int dECIMALSField;
		
		private bool dECIMALSFieldSpecified;
		
		private string dEFAULTField;
		
		private string pARAMTEXTField;
		
		private string oPTIONALField;
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PARAMCLASS {
			get {
				return this.pARAMCLASSField;
			}
			set {
				this.pARAMCLASSField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PARAMETER {
			get {
				return this.pARAMETERField;
			}
			set {
				this.pARAMETERField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string TABNAME {
			get {
				return this.tABNAMEField;
			}
			set {
				this.tABNAMEField = value;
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
		public string EXID {
			get {
				return this.eXIDField;
			}
			set {
				this.eXIDField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int POSITION {
			get {
				return this.pOSITIONField;
			}
			set {
				this.pOSITIONField = value;
			}
		}
		
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool POSITIONSpecified {
			get {
				return this.pOSITIONFieldSpecified;
			}
			set {
				this.pOSITIONFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int OFFSET {
			get {
				return this.oFFSETField;
			}
			set {
				this.oFFSETField = value;
			}
		}
		
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool OFFSETSpecified {
			get {
				return this.oFFSETFieldSpecified;
			}
			set {
				this.oFFSETFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int INTLENGTH {
			get {
				return this.iNTLENGTHField;
			}
			set {
				this.iNTLENGTHField = value;
			}
		}
		
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool INTLENGTHSpecified {
			get {
				return this.iNTLENGTHFieldSpecified;
			}
			set {
				this.iNTLENGTHFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int DECIMALS {
			get {
				return this.dECIMALSField;
			}
			set {
				this.dECIMALSField = value;
			}
		}
		
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool DECIMALSSpecified {
			get {
				return this.dECIMALSFieldSpecified;
			}
			set {
				this.dECIMALSFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string DEFAULT {
			get {
				return this.dEFAULTField;
			}
			set {
				this.dEFAULTField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string PARAMTEXT {
			get {
				return this.pARAMTEXTField;
			}
			set {
				this.pARAMTEXTField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string OPTIONAL {
			get {
				return this.oPTIONALField;
			}
			set {
				this.oPTIONALField = value;
			}
		}
	}
}
