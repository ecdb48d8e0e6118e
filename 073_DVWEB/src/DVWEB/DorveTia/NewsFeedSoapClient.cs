using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace DVWEB.DorveTia {

    /// <summary>The licence code, product and language (LCID) the news are asked for.</summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductNewsRequest {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductNews", Namespace="http://newsfeed.cylator.example", Order=0)]
        public GetProductNewsRequestBody Body;

        public GetProductNewsRequest() {
        }

        public GetProductNewsRequest(GetProductNewsRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://newsfeed.cylator.example")]
    public partial class GetProductNewsRequestBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string code;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public ProductInfo product;

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int lcid;

        public GetProductNewsRequestBody() {
        }

        public GetProductNewsRequestBody(string code, ProductInfo product, int lcid) {
            this.code = code;
            this.product = product;
            this.lcid = lcid;
        }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProductNewsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductNewsResponse", Namespace="http://newsfeed.cylator.example", Order=0)]
        public GetProductNewsResponseBody Body;

        public GetProductNewsResponse() {
        }

        public GetProductNewsResponse(GetProductNewsResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://newsfeed.cylator.example")]
    public partial class GetProductNewsResponseBody {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ZalviRoFeed GetProductNewsResult;
    }

    /// <summary>The news of the product for administrators and for users, and the partner that gives support.</summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="ZalviRoFeed", Namespace="http://newsfeed.cylator.example")]
    public partial class ZalviRoFeed {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ZalviRoNews[] AdminNews { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public ZalviRoNews[] UserNews { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public PartnerInfo Partner { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute(Name="ZalviRoNews", Namespace="http://newsfeed.cylator.example")]
    public partial class ZalviRoNews {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string Id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public DateTime PubDate { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string Link { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string Title { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string Description { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string ImageUrl { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string Category { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute(Name="PartnerInfo", Namespace="http://newsfeed.cylator.example")]
    public partial class PartnerInfo {

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string CompanyName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Address1 { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string Address2 { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string PostalCode { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string City { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string Country { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string SiteURL { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string Contact { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string Phone { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string Email { get; set; }
    }

    /// <summary>Major.Minor.Build of the product asking for news.</summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="VersionInfo", Namespace="http://newsfeed.cylator.com")]
    public partial class VersionInfo {

        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int Major { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int Minor { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int Build { get; set; }
    }

    /// <summary>
    /// Client of the maker's news-feed SOAP service; its endpoint is the client endpoint named
    /// "DorveTia.NewsFeedSoap" of the configuration (or the one given).
    /// </summary>
    public partial class NewsFeedSoapClient : System.ServiceModel.ClientBase<NewsFeedSoap>, NewsFeedSoap {

        public NewsFeedSoapClient() {
        }

        public NewsFeedSoapClient(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        public NewsFeedSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        GetProductNewsResponse NewsFeedSoap.GetProductNews(GetProductNewsRequest request) {
            return base.Channel.GetProductNews(request);
        }

        public ZalviRoFeed GetProductNews(string code, ProductInfo product, int lcid) {
            return ((NewsFeedSoap)this).GetProductNews(new GetProductNewsRequest(new GetProductNewsRequestBody(code, product, lcid))).Body.GetProductNewsResult;
        }

        // Mono's WCF client reads the answer of a Task operation under its method name
        // (GetProductNewsAsyncResponse): the call runs the operation itself on a task.
        Task<GetProductNewsResponse> NewsFeedSoap.GetProductNewsAsync(GetProductNewsRequest request) {
            return Task.Run(() => base.Channel.GetProductNews(request));
        }

        public Task<GetProductNewsResponse> GetProductNewsAsync(string code, ProductInfo product, int lcid) {
            return ((NewsFeedSoap)this).GetProductNewsAsync(new GetProductNewsRequest(new GetProductNewsRequestBody(code, product, lcid)));
        }
    }
}
