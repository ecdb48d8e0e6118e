/*
 * Extends the base custom-authentication module by tuning the Digest or Basic authenticator from
 * configuration and keeping their credential caches current. One static notification helper is
 * created under a lock, on first construction or authentication, and subscribes to
 * configuration-change and notifier-connection events. Either event clears both the Basic and the
 * Digest cache. Each authentication call rechecks the helper before delegating to the base class.
 * A companion configuration section adds a login data source and an HA1-cache tracing flag.
 */
using System;
using System.Configuration;
using System.Web;

using ZalviRo.Core;
using ZalviRo.Core.Win32;
using ZalviRo.Secure.ProdData;
using ZalviRo.Secure.ProdData.Notifications;
using ZalviRo.Web.Protocol.Http; 
using DVBLL.Web.Protocol.Http;

namespace BelmeZa.Web.Protocol.Http
{
  public class CnDODataCustomAuthentication : ZalviRo.Web.Protocol.Http.CustomAuthentication
  {
    private const int delayCheckConfigChangesNotifierInSeconds = 10;
    /// <summary>
    /// Guards lazy creation of the shared helper so that concurrent instances subscribe the
    /// handlers only once.
    /// </summary>
    private static object lockObj = new object();
    
    /// <summary>
    /// Shared by every instance in the AppDomain; it stays null until the first check and is not
    /// reassigned after that.
    /// </summary>
    private static ProdDataChangedNotificationsHlp configChangedHlp;

    public CnDODataCustomAuthentication()
      : base()
    {
      checkAndOrInitConfigurationChangesCallback();      
    }
    /// <summary>
    /// Prefixes the location name with a fixed namespace string before handing it to the base
    /// tracer.
    /// </summary>
    private void traceException(string Where, Exception ex)
    {
      base.traceException("DVBLL.Web.Protocol.Http." + Where, ex);
    }

    public override void Init(HttpApplication context)
    {
      try
      {
        base.Init(context);         
        if (!Configuration.Enabled)
          return;
      }
      catch (Exception ex)
      {
        this.traceException("Init", ex);
        // A bare throw rethrows the original exception with its stack trace after the failure has
        // been traced.
        throw;
      }     
    }

    protected override void initializeInterfaces()
    {
      base.initializeInterfaces();

      if (this.IAuthenticate is ZalviRoDigestAuthenticate)
      { 
        ZalviRoDigestAuthenticate da = (ZalviRoDigestAuthenticate)this.IAuthenticate;
        // Cache is multiplied by 60 to give the timeout in seconds, so 5 becomes 300.
        da.CacheTimeoutInSeconds = Configuration.Cache * 60;
        // TraceHA1Cache is copied only when the section is the derived type; otherwise the
        // authenticator keeps its own value.
        if (Configuration is CnDODataCustomAuthenticationSection)
          da.TraceHA1Cache = ((CnDODataCustomAuthenticationSection)Configuration).TraceHA1Cache;
      }
      else if (this.IAuthenticate is ZalviRoBasicAuthenticate)
      {
        ZalviRoBasicAuthenticate ba = (ZalviRoBasicAuthenticate)this.IAuthenticate;
        ba.CacheTimeoutInSeconds = Configuration.Cache * 60;
        // This cast has no type check, so the Basic branch requires the configured section to be a
        // CnDODataCustomAuthenticationSection.
        ba.DataSourceForWebLogin = ((CnDODataCustomAuthenticationSection)Configuration).DataSourceForWebLogin;
      }
    }

    protected override bool authenticateUser(object sender)
    {
      // Rechecks the listener on every authentication, so cache invalidation keeps running for as
      // long as requests arrive.
      checkAndOrInitConfigurationChangesCallback();
      return base.authenticateUser(sender);
    }

    private static void checkAndOrInitConfigurationChangesCallback()
    {
      lock (lockObj)
      {
        //NOTE: this has to be done now and not when building this auth module has we have to BE ALWAYS NOTIFIED of changes as long as this module is (d)loaded
        if (configChangedHlp == null)
        {
          configChangedHlp = ProdDataChangedNotificationsHlp.GetInstance(
            wantToListenForConfigChanges: true,
            wantToBeNotifiedAboutConfigChangesNow: true,
            ensureWineventIsCreatedAndOpened: false); //no need this matters only for Notifier
          // Handlers are attached only inside the null check, so repeated calls never add
          // duplicate subscriptions.
          configChangedHlp.OnConfigChanged += new ProdDataChangedNotificationsHlp.OnConfigChangedEventHandler(configChangedHlp_OnConfigChanged);
          configChangedHlp.OnConfigChangesNotifierConnection += new ProdDataChangedNotificationsHlp.OnConfigChangesNotifierConnectionEventHandler(configChangedHlp_OnConfigChangesNotifierConnection);
        }
        else //just checking
          ProdDataChangedNotificationsHlp.CheckInstance(checkJustForDisposedObject: false, startObservingIfNotAlreadyDone: true);
      }
    }
    private static void configChangedHlp_OnConfigChangesNotifierConnection(object sender, ConfigChangesNotifierConnectionEventArgs e)
    {
      Kernel.OutputDebugString("CnDODataCustomAuthentication::OnConfigChangesNotifierConnection() => clearing HA1 + pwd caches" + System.Environment.NewLine);            
      // Clears the caches on reconnection as well as on change, so credentials cached before the
      // connection are not reused.
      clearCaches();      
    }
    private static void configChangedHlp_OnConfigChanged(object sender, ConfigChangedEventArgs e)
    {
      Kernel.OutputDebugString("CnDODataCustomAuthentication::OnConfigChanged() => clearing HA1 + pwd caches" + System.Environment.NewLine);
      clearCaches();
    }
    /// <summary>
    /// Empties both static credential caches, so the next Basic or Digest login is verified again
    /// instead of being served from cache.
    /// </summary>
    private static void clearCaches()
    { 
      ZalviRoBasicAuthenticate.cache.Clear();
      ZalviRoDigestAuthenticate.cache.Clear();
    }
  }
  
  public class CnDODataCustomAuthenticationSection : CustomAuthenticationSection
  {    
    [ConfigurationProperty("dataSourceForWebLogin", DefaultValue = "")]
    public string DataSourceForWebLogin
    {
      get
      {
        // A null value from the property bag becomes an empty string, which matches the declared
        // default.
        return (string)(this["dataSourceForWebLogin"] ?? string.Empty);
      }
      set
      {
        this["dataSourceForWebLogin"] = value;
      }
    }

    [ConfigurationProperty("traceHA1Cache", DefaultValue = false)]
    public bool TraceHA1Cache
    {
      get
      {
        return (bool)this["traceHA1Cache"];
      }
      set
      {
        this["traceHA1Cache"] = value;
      }
    }
  }
}
