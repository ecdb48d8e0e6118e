/*
 * Implements an ASP.NET HTTP module that enforces HTTP Basic or Digest authentication, chosen by
 * the digest setting of the ZalviRoAuthentication configuration section. Init hooks BeginRequest,
 * AuthenticateRequest and EndRequest. When the module is enabled, AuthenticateRequest skips
 * OPTIONS requests and enforces SSL if required. It then checks the Authorization header through
 * an IAuthenticate implementation, which initializeInterfaces builds by reflection on first use.
 * On success a GenericPrincipal replaces HttpContext.User. On failure, or with no header, the
 * module sends a 401 with a WWW-Authenticate challenge and completes the request. Per instance, it
 * caches the configuration, the interface instances and the authenticated flag.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Resources;
using System.Reflection;
using System.Configuration;
using System.Threading;
using ZalviRo.Core.Win32;
using System.Web.Configuration;
using System.Web.Hosting;
using ZalviRo.Core;

namespace ZalviRo.Web.Protocol.Http
{
	// ========================================
	// = CustomAuthentication HTTP module class
	// ========================================
	public class CustomAuthentication:IHttpModule
	{
		// instance variable-ish
		private IAuthenticate iAuthenticate = null;

		// instance variable-ish
		private IProvidePassword iProvidePassword = null;

		// instance variable-ish
		private IValidateDigestNonce iValidateDigestNonce = null;

		// instance variable-ish
		// we could have a static variable with the same value, but who cares... 
		private CustomAuthenticationSection configuration = null;

		// instance variable-ish
		private bool authenticated = false;

		// static variable-ish
		static private int staticInstanceCounter = 0;

		/// <summary>
		/// Assigned once in the constructor from the shared counter and printed in every trace
		/// line, so output from several module instances can be told apart.
		/// </summary>
		private int instanceNumber;

		// used by some live debugging sessions...
		protected static bool breakFlagForDebugger = false;

		// unefficient when configuration.Trace == false
		protected static void staticShow( string s )
		{
			// Sends the text straight to Kernel.OutputDebugString with no configuration check; the
			// trace helpers below do the filtering before they get here.
			Kernel.OutputDebugString( s );
		}

		protected void show( string s )
		{
			// don't check configuration here, the code is unefficient enough...
			CustomAuthentication.staticShow( @"[ CustomAuthentication #" + instanceNumber.ToString() + @"] " + s );
		}

		// this one IS quite efficient when configuration.Trace == false
		protected void trace( string s )
		{
			// Reading Configuration throws ConfigurationErrorsException when the section is
			// missing, so even a trace call fails in that case.
			if( !Configuration.Trace )
				return;

			show( s );
		}

		protected void traceException( string Where, Exception ex )
		{
			if( !Configuration.TraceException )
				return;

			show( @"*** CUSTOM AUTH EXCEPTION *** " + Where + @": " + ex.Message + Environment.NewLine 
				+ ex.StackTrace + Environment.NewLine );
		}

		private void traceEnabledOrNot( string Where, bool enabled, bool showUrl, bool traceUrl )
		{
			// Returns early only when event tracing and URL tracing are both off, so traceUrl
			// alone is enough to force the message out.
			if( !Configuration.TraceEvents && !traceUrl )
				return;

			string httpMethod = string.Empty;
			string url = string.Empty;

			if( showUrl || traceUrl )
			{
				// Request data may be unavailable outside a request; the exception message is then
				// logged in place of the URL, so tracing itself does not throw.
				try
				{
					url = HttpContext.Current.Request.Url.ToString();
					httpMethod = HttpContext.Current.Request.HttpMethod + @" ";
				}
				catch( Exception ex )
				{
					url = ex.Message;
				}
				// The method already carries a trailing space, so the output reads like " (GET
				// <url>)" with two spaces.
				url = @" (" + httpMethod + @" " + url + @")";
			}

			if( !enabled )
			{
				show( Where + url + @": !Configuration.Enabled => do nothing." + Environment.NewLine );
			}
			else
			{
				show( Where + url + @": Enabled => do something!..." + Environment.NewLine );
			}
		}

		private void traceEnabledOrNot( string Where, bool enabled )
		{
			this.traceEnabledOrNot( Where, enabled, false, false );
		}

		private void traceSetPrincipal( string Where, string userName )
		{
			if( !Configuration.TraceSetPrincipal )
				return;

			// Appends the full current stack trace, which shows which path led to the principal
			// being set.
			show( Where + @": setPrincipal() : user= " + ( userName ?? "<null>" )
				+ Environment.NewLine
				+ Environment.StackTrace
				+ Environment.NewLine );
		}

		private void traceHack1( string s )
		{
			if( !Configuration.TraceHack1 )
				return;

			show( s );
		}

		/// <summary>
		/// True only after AuthenticateRequest accepted the header of the current request;
		/// OnBeginRequest resets it when the module is enabled.
		/// </summary>
		public bool Authenticated
		{
			get
			{
				return this.authenticated;
			}
		}

		/// <summary>
		/// First access calls initializeInterfaces, which also fills iProvidePassword and, for
		/// Digest, iValidateDigestNonce.
		/// </summary>
		protected IAuthenticate IAuthenticate
		{
			get
			{
				if( iAuthenticate == null )
				{
					initializeInterfaces();
				}

				return iAuthenticate;
			}
		}

		protected IValidateDigestNonce IValidateDigestNonce
		{
			get
			{
				if( iAuthenticate == null )
				{
					initializeInterfaces();
				}

				return iValidateDigestNonce;
			}
		}

		/// <summary>
		/// Loaded once per instance and cached; while the section is missing every access throws,
		/// including those from the trace helpers.
		/// </summary>
		protected CustomAuthenticationSection Configuration
		{
			get
			{
				if( configuration == null )
				{
					configuration = (CustomAuthenticationSection)ConfigurationManager.GetSection( "ZalviRoAuthentication" );
				}
				if( configuration == null )
				{
					throw new ConfigurationErrorsException( "Failed to load the <ZalviRoAuthentication> configuration section" );
				}
				return configuration;
			}
		}

		protected bool IsHeaderPresent
		{
			get
			{
				HttpContext context = HttpContext.Current;
				string authorization = context.Request.Headers[ @"Authorization" ];
				// Only presence is checked here; the scheme and content are checked in
				// authenticateUser.
				return ( !String.IsNullOrEmpty( authorization ) );
			}
		}

		public CustomAuthentication()
			: base()
		{
			// Interlocked.Increment keeps numbers distinct when ASP.NET builds module instances on
			// several threads; the first instance gets 1.
			instanceNumber = Interlocked.Increment( ref staticInstanceCounter );
		}

		// ============================
		// = IHttpModule Implementation
		// ============================
		public virtual void Init( HttpApplication context )
		{
			try
			{
				// ASP.NET raises these in pipeline order: BeginRequest resets state,
				// AuthenticateRequest does the work, and EndRequest only traces.
				context.BeginRequest += new EventHandler( OnBeginRequest );
				context.AuthenticateRequest += new EventHandler( OnAuthenticateRequest );
				context.EndRequest += new EventHandler( OnEndRequest );
			}
			catch( Exception ex )
			{
				// The exception is traced and then rethrown, so a failed registration is not
				// swallowed.
				traceException( "Init", ex );
				throw;
			}
		}

		protected void OnPostAcquireRequestState( object sender, EventArgs e )
		{
			try
			{
				traceEnabledOrNot( "OnPostAcquireRequestState", this.Configuration.Enabled ); 
				if( !this.Configuration.Enabled )
					return;

				try
				{
					HttpApplication httpApplication = (HttpApplication)sender;
					// TryGetSession gives null instead of throwing when session state is not
					// available for this request.
					HttpSessionState httpSessionState = TryGetSession( httpApplication );
					
					if( httpSessionState == null )
						return;
					
					if( httpSessionState != null )
					{
						bool isNewSession = httpSessionState.IsNewSession;
					}
				}
				catch( Exception )
				{
					throw;
				}

			}
			catch( Exception ex )
			{
				traceException( "OnPostAcquireSessionState", ex );
				throw;
			}
		}

		// ================================
		// = Event handler initialization
		// ================================
		private void OnBeginRequest( object sender, EventArgs e )
		{
			this.traceEnabledOrNot( "OnBeginRequest", this.Configuration.Enabled );
			if( !this.Configuration.Enabled )
				return;

			HttpContext context = HttpContext.Current;
			this.trace( @"context.Request.HashCode=" + context.Request.GetHashCode().ToString() + Environment.NewLine );
			// HttpApplication instances and their modules are reused for later requests, so the
			// flag must be cleared or it would carry over from the previous request.
			this.authenticated = false;
		}

		// ================================
		// = Event handler initialization
		// ================================
		private void OnAuthenticateRequest( object sender, EventArgs e )
		{
			try
			{
				this.traceEnabledOrNot( "OnAuthenticateRequest", this.Configuration.Enabled, true, this.Configuration.TraceURL );
				if( !this.Configuration.Enabled )
					return;

				HttpContext context = HttpContext.Current;
				// Requests for which ignoreAuthenticationRequest returns true pass through with no
				// principal and no challenge.
				if( this.ignoreAuthenticationRequest( context ) )
				{
					this.traceHack1( @"doing nothing because ignoreAuthenticationRequest() returned true" + Environment.NewLine );
					return;
				}				

				// This runs before the header check, so plain-HTTP requests get 403 even with
				// valid credentials. The HttpException passes through the catch below and is
				// rethrown.
				if( Configuration.RequireSSL && !context.Request.IsSecureConnection )
				{
					throw new HttpException( 403, "SSL is required" );
				}

				if( this.IsHeaderPresent )
				{
					// On failure, and in the no-header branch below, the 401 challenge is written
					// and CompleteRequest skips the rest of the pipeline up to EndRequest.
					if( !this.authenticateUser( sender ) ) // check if they are who they say they are...
					{
						Kernel.OutputDebugString( "AUTHENTICATION FAILS\n" );
						  
						// sendAuthenticationHeader sets the same 401 status as well.
						context.Response.StatusCode = (int)System.Net.HttpStatusCode.Unauthorized; // 401
						sendAuthenticationHeader();
						((HttpApplication)sender).CompleteRequest();
					}
					else
					{
						this.authenticated = true;
					}
				}
				else
				{
					context.Response.StatusCode = (int)System.Net.HttpStatusCode.Unauthorized; // 401
					sendAuthenticationHeader();
					((HttpApplication)sender).CompleteRequest();
				}
			}
			catch( Exception ex )
			{
				traceException( "OnAuthenticateRequest", ex );
				throw;
			}
		}

		// =============================
		// = Event handler destructions
		// =============================
		private void OnEndRequest( object sender, EventArgs e )
		{
			try
			{
				this.traceEnabledOrNot( "OnEndRequest", this.Configuration.Enabled );
				if( !this.Configuration.Enabled )
					return;
			}
			catch( Exception ex )
			{
				traceException( "OnEndRequest", ex );
				throw;
			}
		}

		public static HttpSessionState TryGetSession( HttpApplication context )
		{
			// HttpApplication.Session throws when no session state exists for the request, so that
			// case becomes null.
			try
			{
				HttpSessionState httpSessionState = context.Session;
				return httpSessionState;
			}
			catch( Exception )
			{
				return null;
			}
		}

		// ==================
		// = Test for empty
		// ==================
		protected virtual bool ignoreAuthenticationRequest( HttpContext context )
		{
			// Only OPTIONS requests are ignored: the final expression ANDs with false, so every
			// other method goes on to authentication.
			HttpRequest request = context.Request;

			// answer yes if OPTIONS http method
			if( request.HttpMethod == "OPTIONS" )
				return true;

			return ( Configuration.Digest && false );
		}

		// =======================
		// = Authenticate a user
		// =======================
		protected virtual bool authenticateUser( Object sender )
		{
			string username = string.Empty;
			string password = string.Empty;
			HttpContext context = HttpContext.Current;				

			// The scheme must match the configuration, and the prefix test is case-sensitive. With
			// digest=true a Basic header falls through to failure and a fresh Digest challenge.
			string authHeader = HttpContext.Current.Request.Headers[ @"Authorization" ];
			if( this.Configuration.TraceHeaders )
			{
				show( @"Authorization Header: " + authHeader + Environment.NewLine );
			}

			if( authHeader != null )
			{
				if( authHeader.StartsWith( @"Basic" ) && !this.Configuration.Digest )
				{
					// Reading the property first matters: it runs initializeInterfaces, which sets
					// the iProvidePassword field passed as the third argument below.
					IAuthenticate iAuthenticate = this.IAuthenticate;

					// no need to decode, it's done in IAuthenticate implementation...

					if( iAuthenticate.Authenticate( new ContextProps( context ), authHeader, this.iProvidePassword ) )
					{
						// The principal is named after the user name that the authenticator
						// reports after a successful check.
						setPrincipal( iAuthenticate.UserName );
						new AuthenticationSuccessEvent( this, username ).Raise();
						return true;
					}
				}
				else if( authHeader.StartsWith( "Digest" ) && this.Configuration.Digest )
				{
					IAuthenticate iAuthenticate = this.IAuthenticate;

					if( iAuthenticate.Authenticate( new ContextProps( context ), authHeader, this.iProvidePassword ) )
					{
						setPrincipal( iAuthenticate.UserName );
						new AuthenticationSuccessEvent( this, username ).Raise();
						return true;
					}
				}
			}

			// Reached for a null header, a scheme that doesn't match the configuration, or a
			// rejected credential.
			new AuthenticationFailureEvent( this, username ).Raise();
			return false;
		}

		protected virtual string getAuthenticationType()
		{
			string authenticationType;

			// Returns "Custom Digest Authentication" or "Custom Basic Authentication".
			if( this.Configuration.Digest )
			{
				authenticationType = "Digest";
			}
			else
			{
				authenticationType = "Basic";
			}

			return "Custom " + authenticationType  + " Authentication";
		}

		// ==========================
		// = Set Principal Based Off
		// ==========================
		protected virtual void setPrincipal( string username )
		{
			traceSetPrincipal( @"method itself", username );

			var fullUserNameButTheSessionIdForThisOne = username;

			System.Security.Principal.GenericIdentity myIdentity =
				new System.Security.Principal.GenericIdentity(
					fullUserNameButTheSessionIdForThisOne, 
					"ZalviRo Custom Authentication" );

			// With null roles, IsInRole returns false for every role, so only the identity name
			// and authentication type carry information.
			System.Security.Principal.GenericPrincipal myPrincipal =
				new System.Security.Principal.GenericPrincipal( myIdentity, null );

			// Replaces the user for the rest of this request only; nothing is stored across
			// requests here.
			HttpContext.Current.User = myPrincipal;
		}

		// ============================
		// = Send Authentication Header
		// ============================
		protected virtual void sendAuthenticationHeader()
		{
			HttpContext context = HttpContext.Current;

			context.Response.StatusCode = (int)System.Net.HttpStatusCode.Unauthorized; // 401

			if( this.Configuration.Digest )
			{
				// A non-empty configured nonce is sent with every challenge; only the empty
				// default leads to a fresh one.
				string nonce = this.Configuration.Nonce;
				if( string.Empty == nonce )
				{
					if( this.iValidateDigestNonce == null )
					{
						// With no nonce validator configured, CalculateDigestResponse generates a
						// 17-character nonce.
						nonce = CalculateDigestResponse.GenerateNonce( 17 ); // 17 chars nonce
					}
					else
					{
						nonce = iValidateDigestNonce.GenerateNonce();
					}
				}

				// Registering the nonce lets the validator accept later Digest responses built on
				// it. The property getter may run initializeInterfaces first.
				if( this.IValidateDigestNonce != null )
				{
					this.iValidateDigestNonce.Add( nonce );
				}

				// Header Format (SET):
				//   "Digest realm=\"TheRealm\", qop=\"auth\", algorithm=\"MD5\", nonce=\"abc\", opaque=\"ccc\""

				string authHeader = @"Digest realm=""" + Configuration.Realm + @""", charset=""utf-8"", nonce=""" + nonce + @""", algorithm=""MD5""";
				// With the default realm "localhost" and auth=true the header reads: Digest
				// realm="localhost", charset="utf-8", nonce="…", algorithm="MD5", qop="auth".
				if( this.Configuration.Auth )
				{
					authHeader += @", qop=""auth""";
				}

				if( this.Configuration.TraceHeaders )
				{
					show( @"WWW-Authenticate Header: " + authHeader + Environment.NewLine);
				}
				context.Response.AddHeader( "WWW-Authenticate" , authHeader );
			}
			else
			{
				// Basic challenge: the realm is quoted as configured, and a short plain-text body
				// is written.
				context.Response.AddHeader( "WWW-Authenticate", 
					String.Format( @"Basic realm=""{0}""", Configuration.Realm ) );

				context.Response.Write( "Please authenticate\r\n" );
			}
		}

		// ===============================
		// = Init Authentication Interface
		// ===============================
		System.Type findType( string name )
		{
			// Searches every loaded assembly and takes the first match. The name must be a full
			// namespace-qualified type name, and a type in an assembly not yet loaded is not
			// found.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach( Assembly a in assemblies )
			{
				Type type = a.GetType( name );
				if( null != type )
					return type;
			}

			throw new Exception( "type [" + name + "] was not found." );
		}

		protected virtual void initializeInterfaces()
		{
			CustomAuthenticationSection cfg = this.Configuration;

			// The default names ProvidePasswordNone, whose GetPassword throws, so any path that
			// needs a real password fails until another type is configured.
			if( string.Empty != cfg.IProvidePassword )
			{
				this.iProvidePassword = 
					(IProvidePassword)Activator.CreateInstance( 
						findType( cfg.IProvidePassword ) );
			}

			if( this.Configuration.Digest )
			{
				if( string.Empty != cfg.IValidateDigestNonce )
				{
					this.iValidateDigestNonce = 
						(IValidateDigestNonce)Activator.CreateInstance( 
							findType( cfg.IValidateDigestNonce ) );

					int timeout;
					// auth=true takes timeout (default 0), otherwise replayTimeout (default 20).
					// For example, with auth=false the validator gets 20 minutes.
					if( cfg.Auth )
					{
						timeout = cfg.timeout;
					}
					else
					{
						timeout = cfg.replaytimeout;
					}

					// Zero counts as a configured value and is passed as is; only a negative value
					// falls back to the session-state timeout.
					if( timeout >= 0 )
					{
						iValidateDigestNonce.TimeoutInMinutes = timeout;
					}
					else
					{
						// get .NET timeout setting
						iValidateDigestNonce.TimeoutInMinutes = getSessionStateTimeout();
					}
					trace( @"nonce timeout=" + iValidateDigestNonce.TimeoutInMinutes.ToString() + Environment.NewLine );

					// The trace flags are copied onto the shared static validator, so they affect
					// every module instance using it.
					if( this.iValidateDigestNonce is ValidateDigestNonceStatic )
					{
						ValidateDigestNonceStatic.ValidateDigestNonce.TraceNonceCreation = cfg.TraceNonceCreation;
						ValidateDigestNonceStatic.ValidateDigestNonce.TraceNc = cfg.TraceNc;
						ValidateDigestNonceStatic.ValidateDigestNonce.TraceLostNc = cfg.TraceLostNc;
					}
				}

				// The Digest authenticator's constructor receives the nonce validator, which stays
				// null when the IValidateDigestNonce setting is empty.
				IDigestAuthenticate iDigestAuthenticateTemp =
					(IDigestAuthenticate)Activator.CreateInstance( 
						findType( cfg.IDigestAuthenticate ),
						new Object[] { iValidateDigestNonce } );
				iDigestAuthenticateTemp.AuthRequired = Configuration.Auth;

				this.iAuthenticate = iDigestAuthenticateTemp;

				// Returning here skips the Basic wiring, so only one IAuthenticate is ever built.
				return;
			}

				Type iValidateUsernamePasswordType = findType( cfg.IValidateUsernamePassword );
				IValidateUsernamePassword iValidateUsernamePasswordTemp;
				// ValidateUsernamePasswordWithIProvidePassword and its subclasses need the
				// password provider in their constructor; any other type must have a parameterless
				// constructor.
				if( iValidateUsernamePasswordType == typeof( ValidateUsernamePasswordWithIProvidePassword )
					|| iValidateUsernamePasswordType.IsSubclassOf( typeof( ValidateUsernamePasswordWithIProvidePassword ) ) )
				{
					iValidateUsernamePasswordTemp =
						(IValidateUsernamePassword)Activator.CreateInstance( 
							iValidateUsernamePasswordType,
							new Object[] { this.iProvidePassword } );
				}
				else
				{
					iValidateUsernamePasswordTemp =
						(IValidateUsernamePassword)Activator.CreateInstance( 
							iValidateUsernamePasswordType );
				}

				// The IBasicAuthenticate type needs a constructor that takes the username/password
				// validator.
				this.iAuthenticate =
					(IAuthenticate)Activator.CreateInstance( 
						findType( cfg.IBasicAuthenticate ),
						new Object[] { iValidateUsernamePasswordTemp } );
		}

		protected virtual int getSessionStateTimeout()
		{
			Configuration config = WebConfigurationManager.OpenWebConfiguration( HostingEnvironment.ApplicationVirtualPath );
			SessionStateSection section = (SessionStateSection)config.GetSection( "system.web/sessionState" );
			// The cast truncates to whole minutes, so a timeout of 20.5 minutes gives 20.
			int timeout = (int)section.Timeout.TotalMinutes;
			return timeout;
		}

		// required method implementation for the IHttpModule interface
		public void Dispose()
		{
		}
	}
}
