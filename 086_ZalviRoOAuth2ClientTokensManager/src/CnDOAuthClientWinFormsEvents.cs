/*
 * Signals through a ManualResetEvent when the authorization window closes, so another thread can
 * wait on ClosedEvent until then. The event starts unsignaled and stays signaled once set.
 */
using System.Threading;
using ZalviRo.OAuth2.Client.Common;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    internal class CnDOAuthClientWinFormsEvents : ICnDOAuthClientWinFormsEvents
    {
        #region Public Properties

        public ManualResetEvent ClosedEvent { get; set; }

        #endregion

        public CnDOAuthClientWinFormsEvents()
        {
            ClosedEvent = new ManualResetEvent(false);
        }

        public void OnAuthorizationWindowClosed()
        {
            ClosedEvent.Set();
        }
    }
}
