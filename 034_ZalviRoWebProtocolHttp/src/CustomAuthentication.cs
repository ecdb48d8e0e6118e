/*
 * An ASP.NET HTTP module that challenges and checks Basic or Digest credentials on each request,
 * as set by the ZalviRoAuthentication configuration section. Init hooks BeginRequest,
 * AuthenticateRequest and EndRequest; when the section is enabled, OnAuthenticateRequest skips
 * OPTIONS requests, rejects plain HTTP when SSL is required, answers a missing header with a 401
 * challenge, or passes the header to authenticateUser. The authenticator, password provider and
 * nonce validator are built by reflection from type names in the section on first use, and the
 * section is loaded once and cached. A successful check sets a GenericPrincipal on the context; a
 * failure sends a new challenge and completes the request early. Debug traces go to the Win32
 * debug output, each gated by its own section flag.
 */
using System;
using System.Security.Principal;

using System.Web;
using System.Web.Management;
using System.Configuration;
using System.Web.SessionState;
using System.Web.Security;
using System.Reflection;
using System.Web.Hosting;
using System.Threading;

using ZalviRo.Core.Win32;

namespace ZalviRo.Web.Protocol.Http
{
	public class CustomAuthentication : IHttpModule
	{
        /// <summary>
        /// Built by initializeInterfaces: a digest authenticator when Configuration.Digest is true,
        /// otherwise a basic authenticator wrapping a username/password validator.
        /// </summary>
        private IAuthenticate iAuthenticate;

        /// <summary>
        /// Created from the IProvidePassword type name; handed to the basic validator's constructor
        /// and to each Authenticate call. Stays null when the configured name is empty.
        /// </summary>
        private IProvidePassword iProvidePassword;
        /// <summary>
        /// Set only in digest mode with a non-empty IValidateDigestNonce name; when null,
        /// sendAuthenticationHeader generates nonces itself and records none.
        /// </summary>
        private IValidateDigestNonce iValidateDigestNonce;

        /// <summary>
        /// Cached section; null until the Configuration property first loads it.
        /// </summary>
        private CustomAuthenticationSection configuration;
        /// <summary>
        /// Reset in OnBeginRequest and set only after authenticateUser succeeds. ASP.NET serves one
        /// request at a time per HttpApplication instance, so the flag describes the current
        /// request of this module.
        /// </summary>
        private bool authenticated = false;

        /// <summary>
        /// Shared by all module instances; the constructor increments it with Interlocked, so each
        /// instance gets a distinct number for its trace lines, e.g. the third module created
        /// prints "[ CustomAuthentication #3]".
        /// </summary>
        private static int staticInstanceCounter = 0;


        protected static bool breakFlagForDebugger = false;

        protected static void staticShow(string s)
        {
            Kernel.OutputDebugString(s);
        }

        private int instanceNumber;

        /// <summary>
        /// Prefixes each message with the instance number so output from several application
        /// instances can be told apart.
        /// </summary>
        protected void show(string s)
        {
            staticShow("[ CustomAuthentication #" + instanceNumber + "] " + s);
        }

        protected void trace(string s)
        {
            if (!Configuration.Trace) return;

            show(s);

        }

        /// <summary>
        /// Runs only when traceException or traceAll is set; every caller rethrows afterwards, so
        /// logging never swallows the exception.
        /// </summary>
        protected void traceException(string Where, Exception ex)
        {
            if (!Configuration.TraceException) return;

            show("*** CUSTOM AUTH EXCEPTION *** "
                        + Where + ": "
                        + ex.Message + Environment.NewLine
                        + ex.StackTrace + Environment.NewLine);

        }

        private void traceEnabledOrNot(string Where, bool enabled, bool showUrl, bool traceUrl)
        {
            if (!Configuration.TraceEvents && !traceUrl) return;

            string url = string.Empty;
            string http = string.Empty;

            if (showUrl || traceUrl)
            {
                try
                {
                    url = HttpContext.Current.Request.Url.ToString();
                    http = HttpContext.Current.Request.HttpMethod + " ";
                }
                catch (Exception ex)
                {
                    url = ex.Message;
                }
                url = " (" + http + " " + url + ")";
            }


            if (!enabled)
            {
                show(Where + url
                    + ": !Configuration.Enabled => do nothing."
                    + Environment.NewLine);
            }
            else
            {
                show(Where + url
                    + ": Enabled => do something!..."
                    + Environment.NewLine);
            }
        }

        private void traceEnabledOrNot(string Where, bool enabled)
        {
            traceEnabledOrNot(Where, enabled, false, false);
        }

        private void traceSetPrincipal(string Where, string userName)
        {
            if (!Configuration.TraceSetPrincipal) return;

            show(Where + ": setPrincipal() : user= " + userName);
        }

        private void traceHack1(string s)
        {
            if (!Configuration.TraceHack1) return;

            show(s);
        }

		/// <summary>
		/// True only after authenticateUser succeeded during the current request; OnBeginRequest
		/// sets it back to false.
		/// </summary>
		public bool Authenticated
		{
			get
			{
				return authenticated;
			}
		}

		/// <summary>
		/// First read runs initializeInterfaces, which also fills the password provider and the
		/// nonce validator.
		/// </summary>
		protected IAuthenticate IAuthenticate
		{
			get
			{
				if (iAuthenticate == null)
					initializeInterfaces();

				return iAuthenticate;
			}
		}

        /// <summary>
        /// Runs initializeInterfaces when the authenticator is still unbuilt, then returns the
        /// validator, which is null in basic mode.
        /// </summary>
        protected IValidateDigestNonce IValidateDigestNonce
        {
            get
            {
                if (iAuthenticate == null)
                    initializeInterfaces();

                return iValidateDigestNonce;
            }
        }

        /// <summary>
        /// Reads the section once and caches it; throws ConfigurationErrorsException when it is
        /// absent, so every handler fails with that error until the section exists.
        /// </summary>
        protected CustomAuthenticationSection Configuration
		{
			get
			{
				if (configuration == null)
				{
                    configuration = (CustomAuthenticationSection)System.Configuration.ConfigurationManager.GetSection("ZalviRoAuthentication");
                }
				
                if (configuration == null)
                    throw new ConfigurationErrorsException("Failed to load the <ZalviRoAuthentication> configuration section");

				return configuration;
			}
		}

		/// <summary>
		/// A null or empty Authorization header counts as absent and leads straight to a challenge.
		/// </summary>
		protected bool IsHeaderPresent
		{
			get
			{
				return (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["Authorization"]));
			}
		}

		public CustomAuthentication()
		{
            instanceNumber = Interlocked.Increment(ref staticInstanceCounter);
		}

		/// <summary>
		/// An exception while subscribing is traced and rethrown to ASP.NET.
		/// </summary>
		public virtual void Init(HttpApplication context)
		{
			try {

                context.BeginRequest += new EventHandler(OnBeginRequest);
				context.AuthenticateRequest += new EventHandler(OnAuthenticateRequest);
                context.EndRequest += new EventHandler(OnEndRequest);
            }
            catch (Exception e)
            {
                traceException("Init", e);
                throw;
            }
        }

        protected void OnPostAcquireRequestState(object sender, EventArgs e)
        {
            try
            {
                traceEnabledOrNot("OnPostAcquireRequestState", Configuration.Enabled);
                if (!Configuration.Enabled) return;

                HttpSessionState session;
                try
                {
                    session = TryGetSession((HttpApplication)sender);
                }
                catch (Exception)
                {
                    throw;
                }
                if (session == null) return;

                if (session != null)
                {
                    bool isNewSession = session.IsNewSession;
                }
            }
            catch (Exception ex)
            {
                traceException("OnPostAcquireSessionState", ex);

                throw;
            }
        }

        /// <summary>
        /// Clears authenticated so a result from this instance's previous request never carries
        /// over; with trace on it logs the request's hash code.
        /// </summary>
        private void OnBeginRequest(object sender, EventArgs e)
		{
            traceEnabledOrNot("OnBeginRequest", Configuration.Enabled);
            if (!Configuration.Enabled) return;

            HttpContext context = HttpContext.Current;
            trace("context.Request.HashCode=" + context.Request.GetHashCode().ToString() + Environment.NewLine);

            authenticated = false;

        }

        /// <summary>
        /// Order matters: the OPTIONS exemption runs before the SSL check, so exempt requests pass
        /// even over plain HTTP; a missing header and a rejected header both end in a 401 with a
        /// challenge and CompleteRequest, skipping later pipeline stages.
        /// </summary>
        private void OnAuthenticateRequest(object sender, EventArgs e)
		{
            try
            {

                traceEnabledOrNot("OnAuthenticateRequest", Configuration.Enabled, true, Configuration.TraceURL);
                if (!Configuration.Enabled) return;



                HttpContext context = HttpContext.Current;
                if (ignoreAuthenticationRequest(context))
                {
                    traceHack1("doing nothing because ignoreAuthenticationRequest() returned true" + Environment.NewLine);

                    return;
                }


                // The 403 HttpException is caught below, traced and rethrown to ASP.NET.
                if (Configuration.RequireSSL && !context.Request.IsSecureConnection)
                    throw new HttpException(403, "SSL is required");


                if (IsHeaderPresent)
                {
                    if (!authenticateUser(sender))
                    {

                        Kernel.OutputDebugString("AUTHENTICATION FAILS\n");
                        context.Response.StatusCode = 401;
                        sendAuthenticationHeader();
                        (sender as HttpApplication)?.CompleteRequest();
                    }

                    else
                        authenticated = true;
                }
                else
                {
                    // No credentials yet: the client receives the WWW-Authenticate challenge and
                    // is expected to retry with an Authorization header.
                    context.Response.StatusCode = 401;
                    sendAuthenticationHeader();
                    (sender as HttpApplication)?.CompleteRequest();
                }



            }
            catch (Exception ex)
            {
                traceException("OnAuthenticateRequest", ex);

                throw;
            }

        }


        private void OnEndRequest(object sender, EventArgs e)
        {
            try
            {

                traceEnabledOrNot("OnEndRequest", Configuration.Enabled);
                if (!Configuration.Enabled) return;
            }
            catch (Exception ex)
            {
                traceException("OnEndRequest", ex);

                throw;
            }
        }


        /// <summary>
        /// Returns null instead of propagating the exception HttpApplication.Session throws when no
        /// session is available in the current context.
        /// </summary>
        public static HttpSessionState TryGetSession(HttpApplication context)
        {
            try
            {
                return context.Session;
            }
            catch (Exception)
            {
                return null;
            }
        }


		/// <summary>
		/// Virtual so subclasses can exempt more requests. The comparison is case-sensitive, so
		/// only the exact method name OPTIONS is skipped.
		/// </summary>
		protected virtual bool ignoreAuthenticationRequest(HttpContext context)
		{
			// in some cases, ZalviRo should ignore the authenticate's request,
			// for example preflight OPTIONS requests, which carry no credentials

            if (context.Request.HttpMethod == "OPTIONS") return true;

            bool r = Configuration.Digest;
            
            return false;
		}

        /// <summary>
        /// The header scheme must match the configured mode: a Basic header in digest mode or a
        /// Digest header in basic mode falls through to failure. Both branches give the context
        /// props, the raw header and the password provider to the one IAuthenticate built for that
        /// mode; on success its UserName becomes the request principal and a success audit event is
        /// raised.
        /// </summary>
        protected virtual bool authenticateUser(object sender)
        {
            string username = string.Empty;
            string password = string.Empty;

            HttpContext context = HttpContext.Current;

            string authHeader = HttpContext.Current.Request.Headers["Authorization"];

            // With traceHeaders or traceAll set, the header is written to the debug output exactly
            // as received.
            if(Configuration.TraceHeaders)
                show("Authorization Header: " + authHeader + Environment.NewLine);


            if (authHeader != null)
            {

                if (authHeader.StartsWith("Basic") && !Configuration.Digest)
                {

                    IAuthenticate iAuth = this.IAuthenticate;

                    if (iAuth.Authenticate(new ContextProps(context), authHeader, iProvidePassword))
                    {
                        setPrincipal(iAuth.UserName);

                        new AuthenticationSuccessEvent(this, username).Raise();

                        return true;
                    }
                }
                else if (authHeader.StartsWith("Digest") && Configuration.Digest)
                {
                    IAuthenticate iAuth = this.IAuthenticate;

                    if (iAuth.Authenticate(new ContextProps(context), authHeader, iProvidePassword))
                    {
                        setPrincipal(iAuth.UserName);

                        new AuthenticationSuccessEvent(this, username).Raise();
                        return true;
                    }
                }
            }

            // Reached for a null header, a scheme that does not match the mode, or credentials the
            // authenticator rejected.
            new AuthenticationFailureEvent(this, username).Raise();
            return false;
        }

        /// <summary>
        /// Yields "Custom Digest Authentication" when digest is on, otherwise "Custom Basic
        /// Authentication".
        /// </summary>
        protected virtual string getAuthenticationType()
        {
            string type;
            if (Configuration.Digest)
                type = "Digest";
            else
                type = "Basic";
            
            return "Custom " + type + " Authentication";
        }

        /// <summary>
        /// The identity carries the fixed type "ZalviRo Custom Authentication" and the principal
        /// has no roles, so User.IsInRole returns false for any role.
        /// </summary>
        protected virtual void setPrincipal(string username)
        {
            traceSetPrincipal("method itself", username);

            GenericIdentity identity = new GenericIdentity(username, "ZalviRo Custom Authentication");
            GenericPrincipal principal = new GenericPrincipal(identity, null); // no roles

            HttpContext context = HttpContext.Current;
            context.User = principal;
        }

		/// <summary>
		/// Nonce choice: a configured fixed nonce is used as is; otherwise the validator generates
		/// one, or CalculateDigestResponse does when there is no validator. The nonce is then
		/// registered with the validator so a later Digest response can be checked against it.
		/// </summary>
		protected virtual void sendAuthenticationHeader()
		{
            HttpContext context = HttpContext.Current;

            context.Response.StatusCode = 401;

			if (Configuration.Digest)
			{

                string nonce = Configuration.Nonce;
                if (string.Empty == nonce)
                {
                    if (iValidateDigestNonce == null)
                        nonce = CalculateDigestResponse.GenerateNonce(17);
                    else
                        nonce = iValidateDigestNonce.GenerateNonce();
                }

                if (IValidateDigestNonce != null) iValidateDigestNonce.Add(nonce);


                // With the default realm and auth on, the header reads: Digest realm="localhost",
                // charset="utf-8", nonce="...", algorithm="MD5", qop="auth".
                string authHeader = "Digest realm=\""            + Configuration.Realm             
                                    + "\", charset=\"utf-8\""
                                    + ", nonce=\"" + nonce + "\""
                                    + ", algorithm=\"MD5\"";

				if (Configuration.Auth)
				{
					authHeader += ", qop=\"auth\"";
				}

                if (Configuration.TraceHeaders)
                    show("WWW-Authenticate Header: " + authHeader + Environment.NewLine);


				context.Response.AddHeader("WWW-Authenticate", authHeader);

			}
			else
			{
				// With the default realm this sends Basic realm="localhost"; the body text is
				// shown by clients that display the 401 page.
				context.Response.AddHeader("WWW-Authenticate", string.Format("Basic realm=\"{0}\"", Configuration.Realm));
				context.Response.Write("Please authenticate\r\n");
			}

			
		}

        /// <summary>
        /// Searches only assemblies already loaded in the AppDomain and returns the first one
        /// containing the full type name; if none matches, it throws.
        /// </summary>
        private Type findType(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly a in assemblies)
            {
                Type t = a.GetType(name);
                if (null != t)
                    return t;
            }

            //if we get here, we didn't find the type (abort).
            throw new Exception("type [" + name + "] was not found.");
        }

        /// <summary>
        ///  From Configuration determine the instances to be used for the (non null) interface members
        /// </summary>
        protected virtual void initializeInterfaces()
        {
            // The password provider is created first because the basic validator and each
            // Authenticate call take it.
            CustomAuthenticationSection conf = Configuration;

            if (string.Empty != conf.IProvidePassword)
            {
                iProvidePassword =
                    (IProvidePassword)Activator.CreateInstance(findType(conf.IProvidePassword));
            }


            if (Configuration.Digest) // DigestAuthentication
            {
                if (string.Empty != conf.IValidateDigestNonce)
                {

                    this.iValidateDigestNonce =
                        (IValidateDigestNonce)Activator.CreateInstance(
                                findType(conf.IValidateDigestNonce));

                    // With qop auth the nonce lifetime comes from timeout, otherwise from
                    // replayTimeout; a negative value falls back to the session-state timeout.
                    // With defaults (auth true, timeout 0) TimeoutInMinutes becomes 0.
                    int timeout;
                    if(conf.Auth)
                        timeout = conf.timeout;
                    else
                        timeout = conf.replaytimeout;


                    if (timeout >= 0)
                        iValidateDigestNonce.TimeoutInMinutes = timeout;
                    else
                        iValidateDigestNonce.TimeoutInMinutes = getSessionStateTimeout();

                    trace("nonce timeout=" + iValidateDigestNonce.TimeoutInMinutes.ToString() + Environment.NewLine);


                    // The static validator keeps its trace switches on its shared
                    // ValidateDigestNonce, so they are copied from the section here.
                    if (iValidateDigestNonce is ValidateDigestNonceStatic)
                    {
                        ValidateDigestNonceStatic.ValidateDigestNonce.TraceNonceCreation = conf.TraceNonceCreation;
                        ValidateDigestNonceStatic.ValidateDigestNonce.TraceNc = conf.TraceNc;
                        ValidateDigestNonceStatic.ValidateDigestNonce.TraceLostNc = conf.TraceLostNc;
                    }


                }

                // The digest authenticator's constructor receives the nonce validator, null when
                // IValidateDigestNonce is empty; auth is passed on as AuthRequired.
                IDigestAuthenticate da = (IDigestAuthenticate)Activator.CreateInstance(
                        findType(conf.IDigestAuthenticate), new object[] { iValidateDigestNonce });
                da.AuthRequired = Configuration.Auth;

                this.iAuthenticate = da;




           }
            else // BasicAuthentication
            {
                // The default validator type and its subclasses are built with the password
                // provider; any other type needs a parameterless constructor. The basic
                // authenticator then wraps that validator.
                Type type = findType(conf.IValidateUsernamePassword);

                IValidateUsernamePassword iVUP;

                if (type == typeof(ValidateUsernamePasswordWithIProvidePassword) ||
                     type.IsSubclassOf(typeof(ValidateUsernamePasswordWithIProvidePassword)))
                    iVUP = (IValidateUsernamePassword)Activator.CreateInstance(type, new object[] { iProvidePassword });
                else
                    iVUP = (IValidateUsernamePassword)Activator.CreateInstance(type);
                    


                this.iAuthenticate =
                    (IAuthenticate)Activator.CreateInstance(findType(conf.IBasicAuthenticate), new object[] { iVUP });
            }
        }


		/// <summary>
		/// Opens web.config for the application's virtual path and returns its sessionState
		/// timeout; the int cast truncates, e.g. 20.5 minutes gives 20.
		/// </summary>
		protected virtual int getSessionStateTimeout()
		{
            System.Configuration.Configuration config =
                System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(
                     HostingEnvironment.ApplicationVirtualPath);

			System.Web.Configuration.SessionStateSection  sessionState = 
                (System.Web.Configuration.SessionStateSection)config.GetSection("system.web/sessionState");

            return (int)sessionState.Timeout.TotalMinutes;
		}

		public void Dispose()
		{
		}

    }
}
