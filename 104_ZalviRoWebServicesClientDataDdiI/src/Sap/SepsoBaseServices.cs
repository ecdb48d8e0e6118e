using ZalviRo.Data.Ddi;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap
{
    public class CommentsProvidersHelper : CommentsProvidersStorageHelper, ICommentsProvidersHelper
    {
        private RfcService clt;
        private string url;
        private ZalviRo.Web.Services.Client.Invoke.IInvokeHelpers iInvokeHelpers;

        public CommentsProvidersHelper(string url, Web.Services.Client.Invoke.IInvokeHelpers iInvokeHelpers)
        {
            this.url = url;
            this.iInvokeHelpers = iInvokeHelpers;
        }

        public CommentProviderHelperLevelEnum GetTableLevel(string path, out string rfcName, out string table)
        {
            var lst = ZalviRo.Data.Helper.SplitPath(path, '.', '"');
            int cnt = lst.Count();
            rfcName = null;
            table = null;
            string secondPart = null;
            if (cnt > 0)
            {
                rfcName = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(lst[0], '"');
                if (cnt > 1)
                {
                    secondPart = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(lst[1], '"');
                    if (cnt > 2) table = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(lst[2], '"');
                }
            }
            switch (cnt)
            {
                case 1: return CommentProviderHelperLevelEnum.BAPI;
                case 2: if (secondPart == "parameters") return CommentProviderHelperLevelEnum.Parameters; break;
                case 3: return CommentProviderHelperLevelEnum.Table;
            }
            return CommentProviderHelperLevelEnum.Zero;
        }
        public string BuildTablePath(string rfcName, string table)
        {
            var quotedRfcName = ZalviRo.Data.Helper.AddDelimiter(rfcName, '"');
            var quotedOutput = ZalviRo.Data.Helper.AddDelimiter("<output>", '"');
            var quotedTable = ZalviRo.Data.Helper.AddDelimiter(table, '"');
            return ZalviRo.Data.Helper.BuildPath(ZalviRo.Data.Helper.BuildPath(quotedRfcName, quotedOutput, '.'), quotedTable, '.');
        }

        public IRfcFunc[] GetFunctions(string mask, string group, string language)
        {
            RFCFUNC[] funcs = new RFCFUNC[0];
            clt = getClt();
            clt.RFC_FUNCTION_SEARCH(mask, ref funcs, group, language);
            IRfcFunc[] ifuncs = new IRfcFunc[funcs.Length];
            for (int i = 0; i < funcs.Length; i++) ifuncs[i] = new RfcFunc(funcs[i]);
            return ifuncs;
        }

        public IRfc_FunInt[] GetInterfaces(string mask, string language, string NONE_UNICODE_LENGTH)
        {
            RfcService clt = getClt();
            var rfcFuncInts = new RFC_FUNINT[0];
            clt = getClt();
            clt.RFC_GET_FUNCTION_INTERFACE(mask, language, NONE_UNICODE_LENGTH, ref rfcFuncInts);
            var iRfc_FuncInts = new IRfc_FunInt[rfcFuncInts.Length];
            for (int i = 0; i < rfcFuncInts.Length; i++) iRfc_FuncInts[i] = new Rfc_FunInt(rfcFuncInts[i]);
            return iRfc_FuncInts;
        }

        public IRpy_Fiel[] ReadTable(string tableName, string language)
        {

            var fields = new RPY_FIEL[0];
            var docuTbl = new TLINE[0];
            var objTab = new RPY_OBJTAB[0];

            clt = getClt();
            RPY_TABL INFO;
            RPY_TBTECH TECH;
            clt.RPY_TABLE_READ("M", null, ref docuTbl, ref objTab, language, tableName, ref fields, null, out INFO, out TECH);
            IRpy_Fiel[] iFields = null;
            if (fields != null)
            {
                iFields = new Rpy_Fiel[fields.Length];
                for (int i = 0; i < fields.Length; i++) iFields[i] = new Rpy_Fiel(fields[i]);
            }
            return iFields;
        }

        private RfcService getClt()
        {
            if (clt != null) return clt;
            clt = new RfcService();
            clt.Url = url;
            clt.Credentials = iInvokeHelpers.GetCredentials(null);
            return clt;
        }

    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RfcBinding", Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class RfcService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback RFC_FUNCTION_SEARCHOperationCompleted;
        
        private System.Threading.SendOrPostCallback RFC_GET_FUNCTION_INTERFACEOperationCompleted;
        
        private System.Threading.SendOrPostCallback RFC_GROUP_SEARCHOperationCompleted;
        
        private System.Threading.SendOrPostCallback RPY_TABLE_READOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public RfcService() {
            this.Url = "http://localhost:8000/sap/bc/soap/rfc";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event RFC_FUNCTION_SEARCHCompletedEventHandler RFC_FUNCTION_SEARCHCompleted;
        
        public event RFC_GET_FUNCTION_INTERFACECompletedEventHandler RFC_GET_FUNCTION_INTERFACECompleted;
        
        public event RFC_GROUP_SEARCHCompletedEventHandler RFC_GROUP_SEARCHCompleted;
        
        public event RPY_TABLE_READCompletedEventHandler RPY_TABLE_READCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.sap.com/RFC_FUNCTION_SEARCH", RequestNamespace="urn:sap-com:document:sap:rfc:functions", ResponseElementName="RFC_FUNCTION_SEARCH.Response", ResponseNamespace="urn:sap-com:document:sap:rfc:functions", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [ZalviRo.Web.Services.Client.Sap.SoapMessagesReworkerForR3Enterprise("")]
        public void RFC_FUNCTION_SEARCH([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string FUNCNAME, [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)] ref RFCFUNC[] FUNCTIONS, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string GROUPNAME, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string LANGUAGE) {
            object[] results = this.Invoke("RFC_FUNCTION_SEARCH", new object[] {
                        FUNCNAME,
                        FUNCTIONS,
                        GROUPNAME,
                        LANGUAGE});
            FUNCTIONS = ((RFCFUNC[])(results[0]));
        }
        
        public void RFC_FUNCTION_SEARCHAsync(string FUNCNAME, RFCFUNC[] FUNCTIONS, string GROUPNAME, string LANGUAGE) {
            this.RFC_FUNCTION_SEARCHAsync(FUNCNAME, FUNCTIONS, GROUPNAME, LANGUAGE, null);
        }
        
        public void RFC_FUNCTION_SEARCHAsync(string FUNCNAME, RFCFUNC[] FUNCTIONS, string GROUPNAME, string LANGUAGE, object userState) {
            if ((this.RFC_FUNCTION_SEARCHOperationCompleted == null)) {
                this.RFC_FUNCTION_SEARCHOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRFC_FUNCTION_SEARCHOperationCompleted);
            }
            this.InvokeAsync("RFC_FUNCTION_SEARCH", new object[] {
                        FUNCNAME,
                        FUNCTIONS,
                        GROUPNAME,
                        LANGUAGE}, this.RFC_FUNCTION_SEARCHOperationCompleted, userState);
        }
        
        private void OnRFC_FUNCTION_SEARCHOperationCompleted(object arg) {
            if ((this.RFC_FUNCTION_SEARCHCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RFC_FUNCTION_SEARCHCompleted(this, new RFC_FUNCTION_SEARCHCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.sap.com/RFC_GET_FUNCTION_INTERFACE", RequestNamespace="urn:sap-com:document:sap:rfc:functions", ResponseElementName="RFC_GET_FUNCTION_INTERFACE.Response", ResponseNamespace="urn:sap-com:document:sap:rfc:functions", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [ZalviRo.Web.Services.Client.Sap.SoapMessagesReworkerForR3Enterprise("")]
        public void RFC_GET_FUNCTION_INTERFACE([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string FUNCNAME, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string LANGUAGE, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string NONE_UNICODE_LENGTH, [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)] ref RFC_FUNINT[] PARAMS) {
            object[] results = this.Invoke("RFC_GET_FUNCTION_INTERFACE", new object[] {
                        FUNCNAME,
                        LANGUAGE,
                        NONE_UNICODE_LENGTH,
                        PARAMS});
            PARAMS = ((RFC_FUNINT[])(results[0]));
        }
        
        public void RFC_GET_FUNCTION_INTERFACEAsync(string FUNCNAME, string LANGUAGE, string NONE_UNICODE_LENGTH, RFC_FUNINT[] PARAMS) {
            this.RFC_GET_FUNCTION_INTERFACEAsync(FUNCNAME, LANGUAGE, NONE_UNICODE_LENGTH, PARAMS, null);
        }
        
        public void RFC_GET_FUNCTION_INTERFACEAsync(string FUNCNAME, string LANGUAGE, string NONE_UNICODE_LENGTH, RFC_FUNINT[] PARAMS, object userState) {
            if ((this.RFC_GET_FUNCTION_INTERFACEOperationCompleted == null)) {
                this.RFC_GET_FUNCTION_INTERFACEOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRFC_GET_FUNCTION_INTERFACEOperationCompleted);
            }
            this.InvokeAsync("RFC_GET_FUNCTION_INTERFACE", new object[] {
                        FUNCNAME,
                        LANGUAGE,
                        NONE_UNICODE_LENGTH,
                        PARAMS}, this.RFC_GET_FUNCTION_INTERFACEOperationCompleted, userState);
        }
        
        private void OnRFC_GET_FUNCTION_INTERFACEOperationCompleted(object arg) {
            if ((this.RFC_GET_FUNCTION_INTERFACECompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RFC_GET_FUNCTION_INTERFACECompleted(this, new RFC_GET_FUNCTION_INTERFACECompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.sap.com/RFC_GROUP_SEARCH", RequestNamespace="urn:sap-com:document:sap:rfc:functions", ResponseElementName="RFC_GROUP_SEARCH.Response", ResponseNamespace="urn:sap-com:document:sap:rfc:functions", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [ZalviRo.Web.Services.Client.Sap.SoapMessagesReworkerForR3Enterprise("")]
        public void RFC_GROUP_SEARCH([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string GROUPNAME, [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)] ref RFCGROUP[] GROUPS, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string LANGUAGE) {
            object[] results = this.Invoke("RFC_GROUP_SEARCH", new object[] {
                        GROUPNAME,
                        GROUPS,
                        LANGUAGE});
            GROUPS = ((RFCGROUP[])(results[0]));
        }
        
        public void RFC_GROUP_SEARCHAsync(string GROUPNAME, RFCGROUP[] GROUPS, string LANGUAGE) {
            this.RFC_GROUP_SEARCHAsync(GROUPNAME, GROUPS, LANGUAGE, null);
        }
        
        public void RFC_GROUP_SEARCHAsync(string GROUPNAME, RFCGROUP[] GROUPS, string LANGUAGE, object userState) {
            if ((this.RFC_GROUP_SEARCHOperationCompleted == null)) {
                this.RFC_GROUP_SEARCHOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRFC_GROUP_SEARCHOperationCompleted);
            }
            this.InvokeAsync("RFC_GROUP_SEARCH", new object[] {
                        GROUPNAME,
                        GROUPS,
                        LANGUAGE}, this.RFC_GROUP_SEARCHOperationCompleted, userState);
        }
        
        private void OnRFC_GROUP_SEARCHOperationCompleted(object arg) {
            if ((this.RFC_GROUP_SEARCHCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RFC_GROUP_SEARCHCompleted(this, new RFC_GROUP_SEARCHCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.sap.com/RPY_TABLE_READ", RequestNamespace="urn:sap-com:document:sap:rfc:functions", ResponseElementName="RPY_TABLE_READ.Response", ResponseNamespace="urn:sap-com:document:sap:rfc:functions", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [ZalviRo.Web.Services.Client.Sap.SoapMessagesReworkerForR3Enterprise("")]
        [return: System.Xml.Serialization.XmlElementAttribute("ACTIVATION_TYPE_O", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RPY_TABLE_READ([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string ACTIVATION_TYPE_I, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string DOCUTYPE, [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)] ref TLINE[] DOCU_TABLE_TECH, [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)] ref RPY_OBJTAB[] DOCU_TABLE_USER, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string LANGUAGE, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string TABLE_NAME, [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)] ref RPY_FIEL[] TABL_FIELDS, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string WITH_DOCU, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out RPY_TABL TABL_INF, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out RPY_TBTECH TABL_TECHNICS) {
            object[] results = this.Invoke("RPY_TABLE_READ", new object[] {
                        ACTIVATION_TYPE_I,
                        DOCUTYPE,
                        DOCU_TABLE_TECH,
                        DOCU_TABLE_USER,
                        LANGUAGE,
                        TABLE_NAME,
                        TABL_FIELDS,
                        WITH_DOCU});
            DOCU_TABLE_TECH = ((TLINE[])(results[1]));
            DOCU_TABLE_USER = ((RPY_OBJTAB[])(results[2]));
            TABL_FIELDS = ((RPY_FIEL[])(results[3]));
            TABL_INF = ((RPY_TABL)(results[4]));
            TABL_TECHNICS = ((RPY_TBTECH)(results[5]));
            return ((string)(results[0]));
        }
        
        public void RPY_TABLE_READAsync(string ACTIVATION_TYPE_I, string DOCUTYPE, TLINE[] DOCU_TABLE_TECH, RPY_OBJTAB[] DOCU_TABLE_USER, string LANGUAGE, string TABLE_NAME, RPY_FIEL[] TABL_FIELDS, string WITH_DOCU) {
            this.RPY_TABLE_READAsync(ACTIVATION_TYPE_I, DOCUTYPE, DOCU_TABLE_TECH, DOCU_TABLE_USER, LANGUAGE, TABLE_NAME, TABL_FIELDS, WITH_DOCU, null);
        }
        
        public void RPY_TABLE_READAsync(string ACTIVATION_TYPE_I, string DOCUTYPE, TLINE[] DOCU_TABLE_TECH, RPY_OBJTAB[] DOCU_TABLE_USER, string LANGUAGE, string TABLE_NAME, RPY_FIEL[] TABL_FIELDS, string WITH_DOCU, object userState) {
            if ((this.RPY_TABLE_READOperationCompleted == null)) {
                this.RPY_TABLE_READOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRPY_TABLE_READOperationCompleted);
            }
            this.InvokeAsync("RPY_TABLE_READ", new object[] {
                        ACTIVATION_TYPE_I,
                        DOCUTYPE,
                        DOCU_TABLE_TECH,
                        DOCU_TABLE_USER,
                        LANGUAGE,
                        TABLE_NAME,
                        TABL_FIELDS,
                        WITH_DOCU}, this.RPY_TABLE_READOperationCompleted, userState);
        }
        
        private void OnRPY_TABLE_READOperationCompleted(object arg) {
            if ((this.RPY_TABLE_READCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RPY_TABLE_READCompleted(this, new RPY_TABLE_READCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class RFCFUNC {
        
        private string fUNCNAMEField;
        
        private string gROUPNAMEField;
        
        private string aPPLField;
        
        private string hOSTField;
        
        private string sTEXTField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FUNCNAME {
            get {
                return this.fUNCNAMEField;
            }
            set {
                this.fUNCNAMEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GROUPNAME {
            get {
                return this.gROUPNAMEField;
            }
            set {
                this.gROUPNAMEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string APPL {
            get {
                return this.aPPLField;
            }
            set {
                this.aPPLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HOST {
            get {
                return this.hOSTField;
            }
            set {
                this.hOSTField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string STEXT {
            get {
                return this.sTEXTField;
            }
            set {
                this.sTEXTField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class RPY_TBTECH {
        
        private string tABLNAMEField;
        
        private string lANGUAGEField;
        
        private string tABLCATField;
        
        private string tABLCLASSField;
        
        private string bUFFERINGField;
        
        private string kEYFIELDNOField;
        
        private string lOGGINGField;
        
        private string sTORETYPEField;
        
        private string mODUSERField;
        
        private string mODDATEField;
        
        private string mODTIMEField;
        
        private string tRANSPFLAGField;
        
        private string tRANSLATEField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TABLNAME {
            get {
                return this.tABLNAMEField;
            }
            set {
                this.tABLNAMEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LANGUAGE {
            get {
                return this.lANGUAGEField;
            }
            set {
                this.lANGUAGEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TABLCAT {
            get {
                return this.tABLCATField;
            }
            set {
                this.tABLCATField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TABLCLASS {
            get {
                return this.tABLCLASSField;
            }
            set {
                this.tABLCLASSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BUFFERING {
            get {
                return this.bUFFERINGField;
            }
            set {
                this.bUFFERINGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string KEYFIELDNO {
            get {
                return this.kEYFIELDNOField;
            }
            set {
                this.kEYFIELDNOField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LOGGING {
            get {
                return this.lOGGINGField;
            }
            set {
                this.lOGGINGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string STORETYPE {
            get {
                return this.sTORETYPEField;
            }
            set {
                this.sTORETYPEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MODUSER {
            get {
                return this.mODUSERField;
            }
            set {
                this.mODUSERField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MODDATE {
            get {
                return this.mODDATEField;
            }
            set {
                this.mODDATEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MODTIME {
            get {
                return this.mODTIMEField;
            }
            set {
                this.mODTIMEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TRANSPFLAG {
            get {
                return this.tRANSPFLAGField;
            }
            set {
                this.tRANSPFLAGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TRANSLATE {
            get {
                return this.tRANSLATEField;
            }
            set {
                this.tRANSLATEField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sap-com:document:sap:rfc:functions")]
    public partial class RPY_TABL {
        
        private string tABLNAMEField;
        
        private string lANGUAGEField;
        
        private string tABLCLASSField;
        
        private string sQLTABField;
        
        private string bUFFEREDField;
        
        private string sHORTTEXTField;
        
        private string aCTTYPEField;
        
        private string iNCLEXISTField;
        
        private string mASTERLANGField;
        
        private string mAINTFLAGField;
        
        private string dELIVERYCLField;
        
        private string mOD_USERField;
        
        private string mOD_DATEField;
        
        private string mOD_TIMEField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TABLNAME {
            get {
                return this.tABLNAMEField;
            }
            set {
                this.tABLNAMEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LANGUAGE {
            get {
                return this.lANGUAGEField;
            }
            set {
                this.lANGUAGEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TABLCLASS {
            get {
                return this.tABLCLASSField;
            }
            set {
                this.tABLCLASSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SQLTAB {
            get {
                return this.sQLTABField;
            }
            set {
                this.sQLTABField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BUFFERED {
            get {
                return this.bUFFEREDField;
            }
            set {
                this.bUFFEREDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SHORTTEXT {
            get {
                return this.sHORTTEXTField;
            }
            set {
                this.sHORTTEXTField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ACTTYPE {
            get {
                return this.aCTTYPEField;
            }
            set {
                this.aCTTYPEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string INCLEXIST {
            get {
                return this.iNCLEXISTField;
            }
            set {
                this.iNCLEXISTField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MASTERLANG {
            get {
                return this.mASTERLANGField;
            }
            set {
                this.mASTERLANGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MAINTFLAG {
            get {
                return this.mAINTFLAGField;
            }
            set {
                this.mAINTFLAGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DELIVERYCL {
            get {
                return this.dELIVERYCLField;
            }
            set {
                this.dELIVERYCLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MOD_USER {
            get {
                return this.mOD_USERField;
            }
            set {
                this.mOD_USERField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MOD_DATE {
            get {
                return this.mOD_DATEField;
            }
            set {
                this.mOD_DATEField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MOD_TIME {
            get {
                return this.mOD_TIMEField;
            }
            set {
                this.mOD_TIMEField = value;
            }
        }
    }
}
