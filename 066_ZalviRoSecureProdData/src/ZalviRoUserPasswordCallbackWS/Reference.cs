namespace ZalviRo.Secure.ProdData.ZalviRoUserPasswordCallbackWS {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SechlpSXZalviRoUserPasswordCallbackWSSoap", Namespace="http://tempuri.org/")]
    public partial class SechlpSXZalviRoUserPasswordCallbackWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ValidateSecretOperationCompleted;
        
        private System.Threading.SendOrPostCallback GivePasswordOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public SechlpSXZalviRoUserPasswordCallbackWS() {
            this.Url = global::ZalviRo.Secure.ProdData._Properties.Settings.Default.ZalviRo_Secure_ProdData_ZalviRoUserPasswordCallbackWS_SechlpSXZalviRoUserPasswordCallbackWS;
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
        
        /// <remarks/>
        public event ValidateSecretCompletedEventHandler ValidateSecretCompleted;
        
        /// <remarks/>
        public event GivePasswordCompletedEventHandler GivePasswordCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ValidateSecret", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ValidateSecret(string reqId, string secret) {
            object[] results = this.Invoke("ValidateSecret", new object[] {
                        reqId,
                        secret});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void ValidateSecretAsync(string reqId, string secret) {
            this.ValidateSecretAsync(reqId, secret, null);
        }
        
        /// <remarks/>
        public void ValidateSecretAsync(string reqId, string secret, object userState) {
            if ((this.ValidateSecretOperationCompleted == null)) {
                this.ValidateSecretOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateSecretOperationCompleted);
            }
            this.InvokeAsync("ValidateSecret", new object[] {
                        reqId,
                        secret}, this.ValidateSecretOperationCompleted, userState);
        }
        
        private void OnValidateSecretOperationCompleted(object arg) {
            if ((this.ValidateSecretCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateSecretCompleted(this, new ValidateSecretCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GivePassword", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void GivePassword(string reqId, string password) {
            this.Invoke("GivePassword", new object[] {
                        reqId,
                        password});
        }
        
        /// <remarks/>
        public void GivePasswordAsync(string reqId, string password) {
            this.GivePasswordAsync(reqId, password, null);
        }
        
        /// <remarks/>
        public void GivePasswordAsync(string reqId, string password, object userState) {
            if ((this.GivePasswordOperationCompleted == null)) {
                this.GivePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGivePasswordOperationCompleted);
            }
            this.InvokeAsync("GivePassword", new object[] {
                        reqId,
                        password}, this.GivePasswordOperationCompleted, userState);
        }
        
        private void OnGivePasswordOperationCompleted(object arg) {
            if ((this.GivePasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GivePasswordCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ValidateSecretCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal ValidateSecretCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
