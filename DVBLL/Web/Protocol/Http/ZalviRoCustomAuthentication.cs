using System;
using System.Web;
using System.Web.SessionState;
using ZalviRo;

namespace DVBLL.Web.Protocol.Http
{
    /// <summary>
    /// The portal's Basic/Digest module (DVWEBSiteConfig's b and c modes) over 034's CustomAuthentication: it feeds the
    /// section's cache settings into the DVBLL authenticators, and signs the user it has authenticated in to the session
    /// (Session["DVUser"], as the sign-in form does), where the site's DWState takes his access licence.
    /// </summary>
    public class ZalviRoCustomAuthentication : ZalviRo.Web.Protocol.Http.CustomAuthentication, IHttpModule
    {
        public override void Init(HttpApplication context)
        {
            base.Init(context);
            if (this.Configuration.Enabled)
                context.PostAcquireRequestState += new EventHandler(onPostAcquireRequestState);
        }

        protected override void initializeInterfaces()
        {
            base.initializeInterfaces();

            ZalviRoCustomAuthenticationSection section = this.Configuration as ZalviRoCustomAuthenticationSection;
            if (this.IAuthenticate is ZalviRoDigestAuthenticate)
            {
                ZalviRoDigestAuthenticate auth = (ZalviRoDigestAuthenticate)this.IAuthenticate;
                auth.CacheTimeoutInSeconds = this.Configuration.Cache * 60;
                if (section != null)
                    auth.TraceHA1Cache = section.TraceHA1Cache;
            }
            else if (this.IAuthenticate is ZalviRoBasicAuthenticate)
            {
                ZalviRoBasicAuthenticate auth = (ZalviRoBasicAuthenticate)this.IAuthenticate;
                auth.CacheTimeoutInSeconds = this.Configuration.Cache * 60;
                auth.DataSourceForWebLogin = section == null ? string.Empty : section.DataSourceForWebLogin;
            }
        }

        private void onPostAcquireRequestState(object sender, EventArgs e)
        {
            HttpSessionState session = HttpContext.Current.Session;
            if (!this.Authenticated || session == null)
                return;

            DVUser dvUser = session["DVUser"] as DVUser;
            if (dvUser != null && dvUser.User == this.IAuthenticate.UserName)
                return;

            // the security database's own user (AuthMode ZALVIRO), in the connection the site's session logs under
            dvUser = new DVUser(session.Timeout, this.IAuthenticate.UserName, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), this.IAuthenticate.Password,
                session.SessionID, session["LeoCnxID"] as string, DVSecurity.AuthMode.ZALVIRO, string.Empty);
            if (dvUser.User != null)
                session["DVUser"] = dvUser;
        }
    }
}
