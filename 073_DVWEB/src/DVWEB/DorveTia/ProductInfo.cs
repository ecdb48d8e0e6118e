namespace DVWEB.DorveTia {
    /// <summary>
    ///Generic product info
    ///</summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContract(Name = "ProductInfo", Namespace = "http://newsfeed.cylator.com")]
    public class ProductInfo : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerialized]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalField]
        private VersionInfo VersionField;

        private ProductType TypeField;

        [System.Runtime.Serialization.OptionalField]
        private string PlatformField;

        [System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public VersionInfo Version {
            get {
                return this.VersionField;
            }
            set {
                if (!object.ReferenceEquals(this.VersionField, value)) {
                    this.VersionField = value;
                    this.RaisePropertyChanged("Version");
                }
            }
        }

        [System.Runtime.Serialization.DataMember(IsRequired = true, Order = 1)]
        public ProductType Type {
            get {
                return this.TypeField;
            }
            set {
                if (!this.TypeField.Equals(value)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Order = 2)]
        public string Platform {
            get {
                return this.PlatformField;
            }
            set {
                if (!object.ReferenceEquals(this.PlatformField, value)) {
                    this.PlatformField = value;
                    this.RaisePropertyChanged("Platform");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
