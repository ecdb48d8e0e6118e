using System;

namespace DVWEB.DorveTia {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://newsfeed.cylator.example", ConfigurationName="DorveTia.NewsFeedSoap")]
    public interface NewsFeedSoap {
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://newsfeed.cylator.example/GetProductNews", ReplyAction="*")]
        GetProductNewsResponse GetProductNews(GetProductNewsRequest request);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://newsfeed.cylator.example/GetProductNews", ReplyAction="*")]
        System.Threading.Tasks.Task<GetProductNewsResponse> GetProductNewsAsync(GetProductNewsRequest request);
    }

      /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductType", Namespace="http://newsfeed.cylator.example")]
    public enum ProductType {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RENRINO,

        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        QUAVEVIO = 1,
    }
}
