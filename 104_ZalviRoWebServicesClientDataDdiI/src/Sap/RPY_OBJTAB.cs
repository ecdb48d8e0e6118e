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
	public class RPY_OBJTAB {
		
		private string kEY_IDField;
		
		private string oBJLINEField;
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string KEY_ID {
			get {
				return this.kEY_IDField;
			}
			set {
				this.kEY_IDField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string OBJLINE {
			get {
				return this.oBJLINEField;
			}
			set {
				this.oBJLINEField = value;
			}
		}
	}
	
	/// <remarks/>
	[GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(Namespace="urn:sap-com:document:sap:rfc:functions")]
	public class TLINE {
		
		private string tDFORMATField;
		
		private string tDLINEField;
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string TDFORMAT {
			get {
				return this.tDFORMATField;
			}
			set {
				this.tDFORMATField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string TDLINE {
			get {
				return this.tDLINEField;
			}
			set {
				this.tDLINEField = value;
			}
		}
	}
	
	/// <remarks/>
	[GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(Namespace="urn:sap-com:document:sap:rfc:functions")]
	public class RFCGROUP {
		
		private string gROUPNAMEField;
		
		private string sTEXTField;
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string GROUPNAME {
			get {
				return this.gROUPNAMEField;
			}
			set {
				this.gROUPNAMEField = value;
			}
		}
		
		/// <remarks/>
		[XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string STEXT {
			get {
				return this.sTEXTField;
			}
			set {
				this.sTEXTField = value;
			}
		}
	}
}
