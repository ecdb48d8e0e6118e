using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ZalviRo.Builder.WFVManager.WebMenuBrowserSvc
{
    // The SOAP client of the portal's /WebMenusBrowserService.asmx (073 DVWEB.WebMenusBrowserService):
    // the web methods WebMenuBrowser calls, each in its blocking and its event-based asynchronous form,
    // and the types they carry, as the service serializes them (namespace of its [WebService]).

    [WebServiceBinding(Name = "WebMenusBrowserServiceSoap", Namespace = WebMenusBrowserService.Ns)]
    public class WebMenusBrowserService : SoapHttpClientProtocol
    {
        internal const string Ns = "http://webportal.example/";

        public event GetMenuItemsCompletedEventHandler GetMenuItemsCompleted;
        public event GetItemInfosCompletedEventHandler GetItemInfosCompleted;
        public event GetItemInfosCompletedEventHandler GetItemInfosFromQSCompleted;
        public event GetBrowseInfosFromQSCompletedEventHandler GetBrowseInfosFromQSCompleted;
        public event StringCompletedEventHandler _GWFV_Completed;
        public event AsyncCompletedEventHandler _SWFV_Completed;
        public event AsyncCompletedEventHandler _SFMT_Completed;

        [SoapDocumentMethod(Ns + "GetMenuItems", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ZalviRoMenuItem[] GetMenuItems(ZalviRoMenuItem zalviroMenuItem, BrowseOptions options)
        {
            return (ZalviRoMenuItem[])Invoke("GetMenuItems", new object[] { zalviroMenuItem, options })[0];
        }

        public void GetMenuItemsAsync(ZalviRoMenuItem zalviroMenuItem, BrowseOptions options, object userState)
        {
            InvokeAsync("GetMenuItems", new object[] { zalviroMenuItem, options }, a => Raise(GetMenuItemsCompleted, new GetMenuItemsCompletedEventArgs((InvokeCompletedEventArgs)a)), userState);
        }

        [SoapDocumentMethod(Ns + "GetItemInfos", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ItemInfos GetItemInfos(ZalviRoMenuItem zalviroMenuItem, BrowseOptions options)
        {
            return (ItemInfos)Invoke("GetItemInfos", new object[] { zalviroMenuItem, options })[0];
        }

        public void GetItemInfosAsync(ZalviRoMenuItem zalviroMenuItem, BrowseOptions options, object userState)
        {
            InvokeAsync("GetItemInfos", new object[] { zalviroMenuItem, options }, a => Raise(GetItemInfosCompleted, new GetItemInfosCompletedEventArgs((InvokeCompletedEventArgs)a)), userState);
        }

        [SoapDocumentMethod(Ns + "GetItemInfosFromQS", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ItemInfos GetItemInfosFromQS(string queryString, BrowseOptions options)
        {
            return (ItemInfos)Invoke("GetItemInfosFromQS", new object[] { queryString, options })[0];
        }

        public void GetItemInfosFromQSAsync(string queryString, BrowseOptions options, object userState)
        {
            InvokeAsync("GetItemInfosFromQS", new object[] { queryString, options }, a => Raise(GetItemInfosFromQSCompleted, new GetItemInfosCompletedEventArgs((InvokeCompletedEventArgs)a)), userState);
        }

        [SoapDocumentMethod(Ns + "GetBrowseInfosFromQS", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public BrowseInfos GetBrowseInfosFromQS(string queryString, BrowseOptions options)
        {
            return (BrowseInfos)Invoke("GetBrowseInfosFromQS", new object[] { queryString, options })[0];
        }

        public void GetBrowseInfosFromQSAsync(string queryString, BrowseOptions options, object userState)
        {
            InvokeAsync("GetBrowseInfosFromQS", new object[] { queryString, options }, a => Raise(GetBrowseInfosFromQSCompleted, new GetBrowseInfosFromQSCompletedEventArgs((InvokeCompletedEventArgs)a)), userState);
        }

        [SoapDocumentMethod(Ns + "_GWFV_", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string _GWFV_(string a, string b)
        {
            return (string)Invoke("_GWFV_", new object[] { a, b })[0];
        }

        public void _GWFV_Async(string a, string b, object userState)
        {
            InvokeAsync("_GWFV_", new object[] { a, b }, r => Raise(_GWFV_Completed, new StringCompletedEventArgs((InvokeCompletedEventArgs)r)), userState);
        }

        [SoapDocumentMethod(Ns + "_SWFV_", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void _SWFV_(string a, string b, string c)
        {
            Invoke("_SWFV_", new object[] { a, b, c });
        }

        public void _SWFV_Async(string a, string b, string c, object userState)
        {
            InvokeAsync("_SWFV_", new object[] { a, b, c }, r => Raise(_SWFV_Completed, (AsyncCompletedEventArgs)r), userState);
        }

        [SoapDocumentMethod(Ns + "_SFMT_", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void _SFMT_(string a, string b, string c)
        {
            Invoke("_SFMT_", new object[] { a, b, c });
        }

        public void _SFMT_Async(string a, string b, string c, object userState)
        {
            InvokeAsync("_SFMT_", new object[] { a, b, c }, r => Raise(_SFMT_Completed, (AsyncCompletedEventArgs)r), userState);
        }

        private void Raise<TArgs>(Delegate handler, TArgs args) where TArgs : AsyncCompletedEventArgs
        {
            if (handler != null)
                handler.DynamicInvoke(this, args);
        }
    }

    public delegate void GetMenuItemsCompletedEventHandler(object sender, GetMenuItemsCompletedEventArgs e);
    public delegate void GetItemInfosCompletedEventHandler(object sender, GetItemInfosCompletedEventArgs e);
    public delegate void GetBrowseInfosFromQSCompletedEventHandler(object sender, GetBrowseInfosFromQSCompletedEventArgs e);
    public delegate void StringCompletedEventHandler(object sender, StringCompletedEventArgs e);

    /// <summary>The answer of an asynchronous call: Result (read through reflection by its callers) once done.</summary>
    public class SoapCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        private readonly object[] _results;

        internal SoapCompletedEventArgs(InvokeCompletedEventArgs args) : base(args.Error, args.Cancelled, args.UserState)
        {
            _results = args.Results;
        }

        public T Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (T)_results[0];
            }
        }
    }

    public class GetMenuItemsCompletedEventArgs : SoapCompletedEventArgs<ZalviRoMenuItem[]>
    {
        internal GetMenuItemsCompletedEventArgs(InvokeCompletedEventArgs args) : base(args) { }
    }

    public class GetItemInfosCompletedEventArgs : SoapCompletedEventArgs<ItemInfos>
    {
        internal GetItemInfosCompletedEventArgs(InvokeCompletedEventArgs args) : base(args) { }
    }

    public class GetBrowseInfosFromQSCompletedEventArgs : SoapCompletedEventArgs<BrowseInfos>
    {
        internal GetBrowseInfosFromQSCompletedEventArgs(InvokeCompletedEventArgs args) : base(args) { }
    }

    public class StringCompletedEventArgs : SoapCompletedEventArgs<string>
    {
        internal StringCompletedEventArgs(InvokeCompletedEventArgs args) : base(args) { }
    }

    [XmlType(Namespace = WebMenusBrowserService.Ns)]
    public class ZalviRoMenuItem
    {
        public string MenuID;
        public string ItemName;
        public string ItemID;
        public ZalviroMenuItemType ItemType;
        public string GroupSharedFolder;
        public string RelPath;
        public ZalviRoMenuItem[] MenuItems;
        public bool CanBrowse;
        public string CssClass;
        public string DisplayName;
    }

    [XmlType(Namespace = WebMenusBrowserService.Ns)]
    public class BrowseOptions
    {
        public BrowseMode mode;
        public BrowseItemType[] browseItemType;
        public string[] browseOutputFlag;
        public string[] extensionFile;
        public DWShortcutMode shortcutMode;
    }

    [XmlType(Namespace = WebMenusBrowserService.Ns)]
    public class BrowseInfos
    {
        public ZalviRoMenuItem[] menus;
        public ZalviRoMenuItem[] pathItems;
        public ZalviRoMenuItem[] currItems;
        public string currItemname;
    }

    [XmlType(Namespace = WebMenusBrowserService.Ns)]
    public class ItemInfos
    {
        public string UrlBase;
        public string QueryString;
        public string DisplayPath;
        public string ItemName;
        public string ItemType;
        public bool ReadOnlyFile;
        public bool ExistsFile;
    }

    [XmlType(Namespace = WebMenusBrowserService.Ns)]
    public enum ZalviroMenuItemType
    {
        None, Menu, MenuFolder, Query, Report, ReportBook, StaticQuery, StaticReport, StaticCube, SharedFolder,
        LinkFile, URL, Builder, Folder, File, QueriesFolder, ReportsFolder, GroupFolder, WFVFolder
    }

    [XmlType(Namespace = WebMenusBrowserService.Ns)]
    public enum BrowseMode { open, save, delete }

    [XmlType(Namespace = WebMenusBrowserService.Ns)]
    public enum BrowseItemType { file, query, report }

    [XmlType(Namespace = WebMenusBrowserService.Ns)]
    public enum DWShortcutMode { Standard, WebQuery, GoogleDataTable, QlikView, AtomFeed, PivotDataTable, REST, ShareLink }
}
