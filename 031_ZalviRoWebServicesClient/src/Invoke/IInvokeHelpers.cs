/*
 * Supplies credentials and an unknown-SOAP-header updater for each method call, and declares the
 * property-update error delegate.
 */
using ZalviRo.Web.Services.Protocols;

namespace ZalviRo.Web.Services.Client.Invoke
{
  public interface IInvokeHelpers
  {
    System.Net.ICredentials GetCredentials(OneMethodInfo omi);
    IUpdateUnknownSoapHeaders GetIUpdateUnknownSoapHeaders(OneMethodInfo omi, OneParameterContainer[] parameters);
  }
  public delegate void RaisePropertyUpdateErrorHandler(object sender, PropertyUpdateErrorEventArgs e);
}
