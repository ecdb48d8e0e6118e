using System.Configuration;


namespace ZalviRo.Web.Protocol.Http
{
	/// <summary>
	/// Bound to the &lt;ZalviRoAuthentication&gt; section. SectionName must match the literal used
	/// by CustomAuthentication.Configuration.
	/// </summary>
	public class CustomAuthenticationSection:ConfigurationSection
	{
		public const string SectionName = @"ZalviRoAuthentication";

		/// <summary>
		/// traceAll is ORed into every trace getter except TraceURL. While it is true, setting an
		/// individual flag to false has no effect.
		/// </summary>
		[ConfigurationProperty( "traceAll", DefaultValue = false )]
		public bool TraceAll
		{
			get	{ return (bool)this[ "traceAll" ]; }
			set { this[ "traceAll" ] = value; }
		}

		[ConfigurationProperty( "traceHack1", DefaultValue = false )]
		public bool TraceHack1
		{
			get	{ return (bool)this[ "traceHack1" ] || this.TraceAll; }
			set { this[ "traceHack1" ] = value; }
		}

		[ConfigurationProperty( "traceNonceCreation", DefaultValue = false )]
		public bool TraceNonceCreation
		{
			get	{ return (bool)this[ "traceNonceCreation" ] || this.TraceAll; }
			set { this[ "traceNonceCreation" ] = value; }
		}

		[ConfigurationProperty( "traceNc", DefaultValue = false )]
		public bool TraceNc
		{
			get	{ return (bool)this[ "traceNc" ] || this.TraceAll; }
			set { this[ "traceNc" ] = value; }
		}

		[ConfigurationProperty( "traceLostNc", DefaultValue = false )]
		public bool TraceLostNc
		{
			get	{ return (bool)this[ "traceLostNc" ] || this.TraceAll; }
			set { this[ "traceLostNc" ] = value; }
		}

		[ConfigurationProperty( "traceEvents", DefaultValue = false )]
		public bool TraceEvents
		{
			get	{ return (bool)this[ "traceEvents" ] || this.TraceAll; }
			set { this[ "traceEvents" ] = value; }
		}

		[ConfigurationProperty( "traceException", DefaultValue = false )]
		public bool TraceException
		{
			get	{ return (bool)this[ "traceException" ] || this.TraceAll; }
			set { this[ "traceException" ] = value; }
		}

		[ConfigurationProperty( "traceSetPrincipal", DefaultValue = false )]
		public bool TraceSetPrincipal
		{
			get	{ return (bool)this[ "traceSetPrincipal" ] || this.TraceAll; }
			set { this[ "traceSetPrincipal" ] = value; }
		}

		[ConfigurationProperty( "traceHeaders", DefaultValue = false )]
		public bool TraceHeaders
		{
			get	{ return (bool)this[ "traceHeaders" ] || this.TraceAll; }
			set { this[ "traceHeaders" ] = value; }
		}

		[ConfigurationProperty( "traceURL", DefaultValue = false )]
		public bool TraceURL
		{
			// Unlike the other trace flags, this one ignores traceAll.
			get	{ return (bool)this[ "traceURL" ]; }
			set { this[ "traceURL" ] = value; }
		}

		[ConfigurationProperty( "trace", DefaultValue = false )]
		public bool Trace
		{
			get {
				return 
					(bool)this[ "trace" ] 
					|| this.TraceAll;
			}
			set { this[ "trace" ] = value; }
		}

		/// <summary>
		/// An empty value means a fresh nonce for each challenge. Any other value is sent unchanged
		/// on every challenge.
		/// </summary>
		[ConfigurationProperty( "nonce", DefaultValue = "" )]
		public string Nonce
		{
			get	{ return (string)this[ "nonce" ]; }
			set { this[ "nonce" ] = value; }
		}

		/// <summary>
		/// Defaults to Digest, so without configuration, Basic headers are refused.
		/// </summary>
		[ConfigurationProperty( "digest", DefaultValue = true )]
		public bool Digest
		{
			get	{ return (bool)this[ "digest" ]; }
			set { this[ "digest" ] = value; }
		}

		/// <summary>
		/// Defaults to off, so the module does nothing until this is set.
		/// </summary>
		[ConfigurationProperty( "enabled", DefaultValue = false )]
		public bool Enabled
		{
			get	{ return (bool)this[ "enabled" ]; }
			set { this[ "enabled" ] = value; }
		}

		[ConfigurationProperty( "cache", DefaultValue = 5 )]
		public int Cache
		{
			get	{ return (int)this[ "cache" ]; }
			set { this[ "cache" ] = value; }
		}

		/// <summary>
		/// MinLength = 1 rejects an empty realm when the section is loaded.
		/// </summary>
		[ConfigurationProperty( "realm", DefaultValue = "localhost" )]
		[StringValidator( MinLength = 1 )]
		public string Realm
		{
			get	{ return (string)this[ "realm" ]; }
			set { this[ "realm" ] = value; }
		}

		/// <summary>
		/// Type names are resolved by full name among loaded assemblies.
		/// </summary>
		[ConfigurationProperty( "IProvidePassword", DefaultValue = "ZalviRo.Web.Protocol.Http.ProvidePasswordNone" )]
		[StringValidator( MinLength = 1 )]
		public string IProvidePassword
		{
			get	{ return (string)this[ "IProvidePassword" ]; }
			set { this[ "IProvidePassword" ] = value; }
		}


		// We need this one to make a difference between replay detection and full authentication
		[ConfigurationProperty( "auth", DefaultValue = true )]
		public bool Auth
		{
			get	{ return (bool)this[ "auth" ]; }
			set { this[ "auth" ] = value; }
		}

		/// <summary>
		/// Used only when auth is false, in minutes. A negative value falls back to the
		/// session-state timeout.
		/// </summary>
		[ConfigurationProperty( "replayTimeout", DefaultValue = 20 )]
		public int replaytimeout
		{
			get	{ return (int)this[ "replayTimeout" ]; }
			set { this[ "replayTimeout" ] = value; }
		}

		/// <summary>
		/// Used only when auth is true, in minutes. The default 0 is passed on as is, and a
		/// negative value falls back to the session-state timeout.
		/// </summary>
		[ConfigurationProperty( "timeout", DefaultValue = 0 )]
		public int timeout
		{
			get	{ return (int)this[ "timeout" ]; }
			set { this[ "timeout" ] = value; }
		}

		// The HTTP Digest and Basic implementation uses two main interfaces:
		//
		// 1. (IDigestAuthenticate/)IBasicAuthenticate interface to authenticate the (HTTP Digest/Basic respectively) header.
		// The callers of this method injects a reference to an instance of a class that
		// implements the (IDigestAuthenticate/)IBasicAuthenticate interface to the constructor
		// of the (DigestAuthenticate/)BasicAuthenticate implementation.
		// The caller then calls the Authenticate( IContextProps contextProps, string headerValue, IProvidePassword iProvidePassword )
		// and this basically resolves in authentication.
		//
		// 2. (IValidateDigestNonce/)IValidateUsernamePassword interface to validate a (nonce for Digest Auth, username and password for Basic Auth) combination.
		// This is uses by the (DigestAuthenticate/)BasicAuthenticate class and therefore only of
		// interest to implementations of the (IDigestAuthenticate/)IBasicAuthenticate interface.
		//
		// If you write your own IDigestAuthenticate/IBasicAuthenticate class you do not need this
		// interface. It is just convenient when using the default ZalviRo.Web.Protocol.Http.DigestAuthenticate/ZalviRo.Web.Protocol.Http.BasicAuthenticate implementation.
		//
		// 3. IProvidePassword - Used by Digest authentication to resolve the password. This is needed by the DigestAuthenticate class
		// which uses the IValidateDigestNonce and IProvidePassword interface to authenticate the Digest with the Authorization header.

		[StringValidator( MinLength = 1 )]
		[ConfigurationProperty( "IDigestAuthenticate", DefaultValue = "ZalviRo.Web.Protocol.Http.DigestAuthenticate" )]
		public string IDigestAuthenticate
		{
			get	{ return (string)this[ "IDigestAuthenticate" ]; }
			set { this[ "IDigestAuthenticate" ] = value; }
		}


		/// <summary>
		/// This has no length validator, so an empty value is allowed and means no nonce validator
		/// is created.
		/// </summary>
		[ConfigurationProperty( "IValidateDigestNonce", DefaultValue = "ZalviRo.Web.Protocol.Http.ValidateDigestNonceStatic" )]
		public string IValidateDigestNonce
		{
			get	{ return (string)this[ "IValidateDigestNonce" ]; }
			set { this[ "IValidateDigestNonce" ] = value; }
		}

		[ConfigurationProperty( "IBasicAuthenticate", DefaultValue = "ZalviRo.Web.Protocol.Http.BasicAuthenticate" )]
		[StringValidator( MinLength = 1 )]
		public string IBasicAuthenticate
		{
			get	{ return (string)this[ "IBasicAuthenticate" ]; }
			set { this[ "IBasicAuthenticate" ] = value; }
		}

		/// <summary>
		/// The default type takes the configured IProvidePassword in its constructor.
		/// </summary>
		[ConfigurationProperty( "IValidateUsernamePassword", DefaultValue = "ZalviRo.Web.Protocol.Http.ValidateUsernamePasswordWithIProvidePassword" )]
		public string IValidateUsernamePassword
		{
			get	{ return (string)this[ "IValidateUsernamePassword" ]; }
			set { this[ "IValidateUsernamePassword" ] = value; }
		}

		[ConfigurationProperty( "requireSSL", DefaultValue = false )]
		public bool RequireSSL
		{
			get	{ return (bool)this[ "requireSSL" ]; }
			set { this[ "requireSSL" ] = value; }
		}
	}
}
