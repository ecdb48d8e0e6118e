using System;
using ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.Config;

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Interfaces
{
    /// <summary>Raised by the model after each change and after a save.</summary>
    internal delegate void ModelEventsHandlerDelegate(Object sender, ModelEventArgs args);

    /// <summary>What the dialog reads of the configuration it edits.</summary>
    internal interface IModelRO
    {
        event ModelEventsHandlerDelegate ModelEventsHandler;
        string ConfigurationName { get; }
        string TenantId { get; }
        string ClientId { get; }
        string ClientSecret { get; }
        string RedirectUri { get; }
        bool ProxyEnabled { get; }
        string ProxyAddress { get; }
        int ProxyPort { get; }
        string DVWebSiteHostNameOrIpAddress { get; }
        string GetProxyUri();
    }

    /// <summary>The configuration as the controller changes and saves it.</summary>
    internal interface IModel
    {
        string TenantId { get; set; }
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        string RedirectUri { get; set; }
        bool ProxyEnabled { get; set; }
        string ProxyAddress { get; set; }
        int ProxyPort { get; set; }
        string DVWebSiteHostNameOrIpAddress { get; set; }
        void SaveConfig();
    }

    /// <summary>What the dialog asks of its controller, one call a field.</summary>
    internal interface IController
    {
        object SaveConfig();
        object SetTenantId(string s);
        object SetClientId(string s);
        object SetClientSecret(string s);
        object SetRedirectUri(string s);
        object SetProxyAddress(string s);
        object SetProxyPort(int n);
        object SetProxyEnabled(bool b);
        object SetDVWebSiteHostNameOrIpAddress(string s);
    }
}
