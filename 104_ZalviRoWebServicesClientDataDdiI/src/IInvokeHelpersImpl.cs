/*
 * Adapts a DdiX to IInvokeHelpers by forwarding both requests to it. The credentials request
 * ignores the method info, and the SOAP-header request ignores the parameters.
 */
using ZalviRo.Web.Services.Client;
using ZalviRo.Web.Services.Client.Invoke;
using ZalviRo.Web.Services.Protocols;

using System.Net;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi
{
	internal class IInvokeHelpersImpl : IInvokeHelpers
	{
		private DdiX ddiX;

		public IInvokeHelpersImpl(DdiX ddiX)
		{
			this.ddiX = ddiX;
		}

		#region IInvokeHelpers Membres

		public ICredentials GetCredentials(OneMethodInfo omi)
		{
			return ddiX.GetCredentials();
		}

		public IUpdateUnknownSoapHeaders GetIUpdateUnknownSoapHeaders(OneMethodInfo omi, OneParameterContainer[] parameters)
		{
			return ddiX.GetIUpdateUnknownSoapHeaders(omi);
		}

		#endregion
	}
}
