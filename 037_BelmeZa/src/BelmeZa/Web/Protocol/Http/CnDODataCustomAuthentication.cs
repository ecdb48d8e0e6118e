/*
 * HTTP module extending CustomAuthentication for the OData service. It configures the basic or
 * digest authenticator from its configuration section. It also keeps their credential caches in
 * step with configuration changes through one process-wide notification helper. The helper is
 * created under a lock on first use, from the constructor or from any authentication. Its
 * configuration-changed and notifier-connection events both empty the basic and digest caches.
 */
using System;
using System.Web;

namespace BelmeZa.Web.Protocol.Http
{
    public class CnDODataCustomAuthentication : ZalviRo.Web.Protocol.Http.CustomAuthentication, System.Web.IHttpModule
    {
        public CnDODataCustomAuthentication()
            : base()
        {
            checkAndOrInitConfigurationChangesCallback();
        }

        private void traceException(string Where, Exception ex)
        {
            // The location is prefixed before it reaches the base tracer, so "Init" is traced as
            // "DVBLL.Web.Protocol.Http.Init".
            base.traceException("DVBLL.Web.Protocol.Http." + Where, ex);
        }

        public override void Init(HttpApplication context)
        {
            try
            {
                base.Init(context);

                // Because this read sits inside the try, an exception from it is traced and
                // rethrown just like one from base.Init.
                var enabled = this.Configuration.Enabled;
            }
            catch (Exception e)
            {
                traceException("Init", e);
                throw;
            }
        }


        protected override void initializeInterfaces()
        {
            base.initializeInterfaces();

            if (this.IAuthenticate is DVBLL.Web.Protocol.Http.ZalviRoDigestAuthenticate)
            {
                DVBLL.Web.Protocol.Http.ZalviRoDigestAuthenticate auth = (DVBLL.Web.Protocol.Http.ZalviRoDigestAuthenticate)this.IAuthenticate;

                // Configuration.Cache is multiplied by 60, so a value of 5 gives a 300 second
                // cache timeout.
                auth.CacheTimeoutInSeconds = this.Configuration.Cache * 60;
                // The HA1 trace setting exists only on CnDODataCustomAuthenticationSection, so
                // other section types leave TraceHA1Cache as the authenticator has it.
                if (this.Configuration is CnDODataCustomAuthenticationSection)
                {
                    auth.TraceHA1Cache = ((CnDODataCustomAuthenticationSection)this.Configuration).TraceHA1Cache;
                }
            }

            else if (this.IAuthenticate is DVBLL.Web.Protocol.Http.ZalviRoBasicAuthenticate)
            {
                DVBLL.Web.Protocol.Http.ZalviRoBasicAuthenticate auth = (DVBLL.Web.Protocol.Http.ZalviRoBasicAuthenticate)this.IAuthenticate;

                auth.CacheTimeoutInSeconds = this.Configuration.Cache * 60;
                auth.DataSourceForWebLogin = ((CnDODataCustomAuthenticationSection)this.Configuration).DataSourceForWebLogin;
            }
        }

        protected override bool authenticateUser(object sender)
        {
            // Runs before every authentication so the notification helper exists, or CheckInstance
            // is called on it, before the base class authenticates.
            checkAndOrInitConfigurationChangesCallback();
            return base.authenticateUser(sender);
        }

        private const int delayCheckConfigChangesNotifierInSeconds = 10;
        /// <summary>
        /// lockObj serialises access to configChangedHlp, so concurrent module instances create the
        /// helper and attach the two handlers only once per process.
        /// </summary>
        private static object lockObj = new object();
        private static ZalviRo.Secure.ProdData.Notifications.ProdDataChangedNotificationsHlp configChangedHlp;

        private static void checkAndOrInitConfigurationChangesCallback()
        {
            lock (lockObj)
            {
                if (configChangedHlp == null)
                {
                    configChangedHlp = ZalviRo.Secure.ProdData.Notifications.ProdDataChangedNotificationsHlp.GetInstance(true, true, false);
                    configChangedHlp.OnConfigChanged += new ZalviRo.Secure.ProdData.Notifications.ProdDataChangedNotificationsHlp.OnConfigChangedEventHandler(configChangedHlp_OnConfigChanged);
                    configChangedHlp.OnConfigChangesNotifierConnection += new ZalviRo.Secure.ProdData.Notifications.ProdDataChangedNotificationsHlp.OnConfigChangesNotifierConnectionEventHandler(configChangedHlp_OnConfigChangesNotifierConnection);
                }
                else
                {
                    // Once the helper exists, later calls only run CheckInstance and attach no
                    // further handlers.
                    ZalviRo.Secure.ProdData.Notifications.ProdDataChangedNotificationsHlp.CheckInstance(false, true);
                }
            }
        }

        private static void configChangedHlp_OnConfigChangesNotifierConnection(object sender, ZalviRo.Secure.ProdData.Notifications.ConfigChangesNotifierConnectionEventArgs e)
        {
            ZalviRo.Core.Win32.Kernel.OutputDebugString("CnDODataCustomAuthentication::OnConfigChangesNotifierConnection() => clearing HA1 + pwd caches" + Environment.NewLine);
            clearCaches();
        }

        private static void configChangedHlp_OnConfigChanged(object sender, ZalviRo.Secure.ProdData.Notifications.ConfigChangedEventArgs e)
        {
            ZalviRo.Core.Win32.Kernel.OutputDebugString("CnDODataCustomAuthentication::OnConfigChanged() => clearing HA1 + pwd caches" + Environment.NewLine);
            clearCaches();
        }

        /// <summary>
        /// Both handlers end here, so either event empties the basic and the digest caches
        /// together.
        /// </summary>
        private static void clearCaches()
        {
            DVBLL.Web.Protocol.Http.ZalviRoBasicAuthenticate.cache.Clear();
            DVBLL.Web.Protocol.Http.ZalviRoDigestAuthenticate.cache.Clear();
        }
    }
}
