using System.Web.Services.Protocols;

namespace ZalviRo.Web.Services.Protocols
{
    /// <summary>
    /// Gives the custom SOAP headers to send with the next call of a web-service proxy
    /// (OneMethodInfo.InvokeMethod hands it to the proxy's IUpdateSoapHeaders property).
    /// </summary>
    public interface IUpdateUnknownSoapHeaders
    {
        SoapUnknownHeader[] Update();
    }
}
