/*
 * Maps the attributes of the ZalviRoAuthentication element onto typed properties, each with a
 * default. The module reads it to decide whether it acts at all, which scheme it uses, which
 * realm, nonce and timeout settings apply, and which types it builds by reflection. Every trace
 * switch except traceURL also reads true when traceAll is set, so one attribute turns them all on.
 */
using System.Configuration;
using System.Security.Principal;
using System.Web;
using System.Web.Configuration;


namespace ZalviRo.Web.Protocol.Http
{
	/// Configuration management

	//** this class represents the different parameters that can be config**//

	public class CustomAuthenticationSection: ConfigurationSection
	{
        /// <summary>
        /// Matches the literal name the module passes to GetSection.
        /// </summary>
        public const string SectionName = "ZalviRoAuthentication";

        /*	<ZalviRoAuthentication
         *              traceAll="false"
         *              traceHack1="false"
         *              traceNonceCreation="false"
         *              traceNc="false"
         *              traceLostNc="false"
        		        traceEvents="false"
         *              traceException="false"
         *              traceSetPrincipal="false"
                        traceHeaders="false"
        		        traceURL="false"
                        trace="false"
                
                        nonce=""
                        digest="true"    
                        enabled="false"
        		        cache="5"
                        realm="localhost"
        		        IProvidePassword="ZalviRo.Web.Protocol.Http.ProvidePasswordNone"
        		        auth="true"
        		        replayTimeout="20"
        		        timeout="0"
        		        IDigestAuthenticate="ZalviRo.Web.Protocol.Http.DigestAuthenticate"
        		        IValidateDigestNonce="ZalviRo.Web.Protocol.Http.ValidateDigestNonceStatic"

                        IBasicAuthenticate="ZalviRo.Web.Protocol.Http.BasicAuthenticate"
        		        IValidateUsernamePassword="ZalviRo.Web.Protocol.Http.ValidateUsernamePasswordWithIProvidePassword"
        		        requireSSL="false"/>
                        */

		[ConfigurationProperty("traceAll", DefaultValue = false)]
        public bool TraceAll
		{
			// Master switch ORed into the other trace getters.
			get { return  (bool) this["traceAll"];}
            set { this["traceAll"] = value; }
		}
		
        [ConfigurationProperty("traceHack1", DefaultValue = false)]
        public bool TraceHack1
		{
			// Getter returns traceHack1 OR traceAll while the setter stores only traceHack1, so
			// after setting it false it still reads true if traceAll is on; the other trace
			// switches below behave the same way.
			get { return  (bool) this["traceHack1"] || TraceAll;}
            set { this["traceHack1"] = value; }
		}
		
        [ConfigurationProperty("traceNonceCreation", DefaultValue = false)]
        public bool TraceNonceCreation
		{
            get { return (bool)this["traceNonceCreation"] || TraceAll; }
            set { this["traceNonceCreation"] = value; }
		}
		
        [ConfigurationProperty("traceNc", DefaultValue = false)]
        public bool TraceNc
		{
            get { return (bool)this["traceNc"] || TraceAll; }
            set { this["traceNc"] = value; }
		}
		
        [ConfigurationProperty("traceLostNc", DefaultValue = false)]
        public bool TraceLostNc
		{
			get { return  (bool) this["traceLostNc"] || TraceAll;}
            set { this["traceLostNc"] = value; }
		}
		
        [ConfigurationProperty("traceEvents", DefaultValue = false)]
        public bool TraceEvents
		{
			get { return  (bool) this["traceEvents"] || TraceAll;}
            set { this["traceEvents"] = value; }
        }

        [ConfigurationProperty("traceException", DefaultValue = false)]
        public bool TraceException
        {
            get { return (bool)this["traceException"] || TraceAll; }
            set { this["traceException"] = value; }
        }

        [ConfigurationProperty("traceSetPrincipal", DefaultValue = false)]
        public bool TraceSetPrincipal
		{
			get { return  (bool) this["traceSetPrincipal"] || TraceAll;}
            set { this["traceSetPrincipal"] = value; }
		}
		
        [ConfigurationProperty("traceHeaders", DefaultValue = false)]
        public bool TraceHeaders
		{
			get { return  (bool)this["traceHeaders"] || TraceAll;}
            set { this["traceHeaders"] = value; }
		}
		
        [ConfigurationProperty("traceURL", DefaultValue = false)]
        public bool TraceURL
		{
			// Unlike the other trace switches, traceAll does not turn this on.
			get { return  (bool) this["traceURL"];}
            set { this["traceURL"] = value; }
		}

        [ConfigurationProperty("trace", DefaultValue = false)]
        public bool Trace
		{
			get { return   (bool)this["trace"] ||TraceAll;}
            set { this["trace"] = value; }
		}
		
        [ConfigurationProperty("nonce", DefaultValue = "")]
        public string Nonce
		{
            // Empty by default, which makes each challenge generate a new nonce; a non-empty value
            // is sent in every challenge.
            get { return (string)this["nonce"]; }
            set { this["nonce"] = value; }
        }

        [ConfigurationProperty("digest", DefaultValue = true)]
        public bool Digest
        {
            // Default true. Picks the challenge scheme, the only accepted header scheme and the
            // authenticator initializeInterfaces builds.
            get { return  (bool)this["digest"];}
            set { this["digest"] = value; }
        }	

		[ConfigurationProperty("enabled", DefaultValue = false)]
        public bool Enabled
        {
            // Default false; when false every handler returns right after its trace call.
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        [ConfigurationProperty("cache", DefaultValue = 5)]
        public int Cache
		{
			get {return  (int)this["cache"];}
            set { this["cache"] = value; }
		}

		[ConfigurationProperty("realm", DefaultValue = "localhost")]
        [StringValidator(MinLength=1)]
        public string Realm
        {
            // Must be at least one character long; appears in both Basic and Digest challenges.
            get { return (string)this["realm"]; }
            set { this["realm"] = value; }
        }
		
        [ConfigurationProperty("IProvidePassword", DefaultValue = "ZalviRo.Web.Protocol.Http.ProvidePasswordNone")]
        [StringValidator(MinLength = 1)]
        public string IProvidePassword
        {
            // Full type name, looked up by findType among the already loaded assemblies and
            // created with a parameterless constructor.
            get { return (string)this["IProvidePassword"]; }
            set { this["IProvidePassword"] = value; }
        }
		
        [ConfigurationProperty("auth", DefaultValue = true)]
        public bool Auth
		{
			// Adds qop="auth" to digest challenges, becomes AuthRequired on the digest
			// authenticator and selects timeout instead of replayTimeout as the nonce lifetime.
			get { return (bool)this["auth"];}
            set { this["auth"] = value; }
		}
		
        [ConfigurationProperty("replayTimeout", DefaultValue = 20)]
        public int replaytimeout
		{
			// Nonce lifetime in minutes when auth is off; a negative value means use the
			// session-state timeout.
			get { return (int)this["replayTimeout"];}
            set { this["replayTimeout"] = value; }
		}

        [ConfigurationProperty("timeout", DefaultValue = 0)]
        public int timeout
		{
			// Nonce lifetime in minutes when auth is on; a negative value means use the
			// session-state timeout.
			get { return  (int)this["timeout"];}
            set { this["timeout"] = value; }
		}

		[ConfigurationProperty("IDigestAuthenticate", DefaultValue = "ZalviRo.Web.Protocol.Http.DigestAuthenticate")]
        [StringValidator(MinLength=1)]
        public string IDigestAuthenticate
        {
            // The named type needs a constructor taking the nonce validator.
            get { return (string)this["IDigestAuthenticate"]; }
            set { this["IDigestAuthenticate"] = value; }
        }
		
        [ConfigurationProperty("IValidateDigestNonce", DefaultValue = "ZalviRo.Web.Protocol.Http.ValidateDigestNonceStatic")]
        public string IValidateDigestNonce
        {
            // Has no length validator, so an empty value leaves the module without a nonce
            // validator.
            get { return (string)this["IValidateDigestNonce"]; }
            set { this["IValidateDigestNonce"] = value; }
        }
		
        [ConfigurationProperty("IBasicAuthenticate", DefaultValue = "ZalviRo.Web.Protocol.Http.BasicAuthenticate")]
        [StringValidatorAttribute(MinLength = 1)]
        public string IBasicAuthenticate
        {
            // The named type needs a constructor taking the username/password validator.
            get { return (string)this["IBasicAuthenticate"]; }
            set { this["IBasicAuthenticate"] = value; }
        }
		
        [ConfigurationProperty("IValidateUsernamePassword", DefaultValue = "ZalviRo.Web.Protocol.Http.ValidateUsernamePasswordWithIProvidePassword")]
        public string IValidateUsernamePassword
        {
            // The default type and its subclasses get the password provider in their constructor;
            // other types need a parameterless one.
            get { return (string)base["IValidateUsernamePassword"]; }
            set { base["IValidateUsernamePassword"] = value; }
        }
		
        [ConfigurationProperty("requireSSL", DefaultValue = false)]
        public bool RequireSSL
		{
			// When true, a request over plain HTTP that is not OPTIONS receives a 403.
			get { return (bool)this["requireSSL"];}
            set { this["requireSSL"] = value; }
		}

	} //------------------------END of CustomAuthenticationConfiguration
}
