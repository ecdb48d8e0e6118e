/*
 * Works out the client address, scheme and host of a request that may have come through a reverse
 * proxy. The X-Forwarded-* headers are used only when the direct peer address matches one of the
 * TrustedProxies patterns. That decision is cached per peer address in a concurrent dictionary.
 * GetUriToUseToBuildSchemeUserPasswordHostAndPort turns the forwarded protocol and host into a
 * base URI, and RebuildOriginalUri grafts a path and query onto it. Without trusted forwarding
 * headers, each method falls back to the request's own values.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ZalviRo.Core.Strings;
using System.Collections.Concurrent;

namespace ZalviRo.Web.Protocol.Http
{
	public class ReverseProxyHelper : IReverseProxyHelper
	{
		const string X_Forwarded_Host = @"X-Forwarded-Host";
		const string X_Forwarded_Proto = @"X-Forwarded-Proto";
		const string X_Forwarded_For = @"X-Forwarded-For";

		/// <summary>
		/// Shared, read-only separator array for String.Split, so no array is allocated per call.
		/// </summary>
		static char[] _commas = new char[] { ',' };

		// if you wish, give it an array like this: {"192.168.*", "172.16.*", "10.0.*"} it doesn't look in the XForwarded-For header but on the direct reverse-proxy IP
		// if you give {"*"} then it always looks at XForwarded-For header
		public IList<string> TrustedProxies
		{
			get;
			set;
		}

		/// <summary>
		/// One static list instance is shared by every helper that keeps the default; changing its
		/// contents through TrustedProxies affects all of them.
		/// </summary>
		static List<string> _defaultTrustedProxies = new List<string>() { @"*" };

		public ReverseProxyHelper()
		{
			// Filled through a virtual call in the constructor, so a subclass override runs before
			// that subclass's own constructor body.
			TrustedProxies = GetTrustedProxies();
		}

		protected virtual IList<string> GetTrustedProxies()
		{
			return _defaultTrustedProxies;
		}

		static string SplitCommasAndGetFirstString( string s )
		{
			if( string.IsNullOrWhiteSpace( s ) )
			{
				return string.Empty;
			}

			// Empty pieces are dropped but nothing is trimmed. For example, "a, b" gives "a", and
			// " ,x" gives " ", which callers treat as blank.
			var splits = s.Split( _commas, StringSplitOptions.RemoveEmptyEntries );
			if( splits.Length > 0 )
			{
				return splits[ 0 ];
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Per-instance cache of the trust decision for each peer address, safe for concurrent
		/// requests.
		/// </summary>
		ConcurrentDictionary<string, bool> _mapIPToXForwardedHeadersTrusted = new ConcurrentDictionary<string, bool>();

		bool DoAreXForwardedHeadersTrusted( string sourceIP )
		{
			foreach( var trustedProxy in TrustedProxies )
			{
				// Any single matching pattern is enough; the patterns are tried in list order.
				if( sourceIP.Like( trustedProxy ) )
				{
					// we make an OR of the wildcards like this, but maybe we should fail if there isn't an exact match with the configuration array entries...
					return true;
				}
			}

			return false;
		}

		bool AreXForwardedHeadersTrusted( string sourceIP )
		{
			bool iXForwardedHeadersTrustedFromThisSourceIP;
			// After the first lookup for an address the answer is fixed, so later changes to
			// TrustedProxies do not affect addresses already seen.
			if( !_mapIPToXForwardedHeadersTrusted.TryGetValue( sourceIP, out iXForwardedHeadersTrustedFromThisSourceIP ) )
			{
				iXForwardedHeadersTrustedFromThisSourceIP = DoAreXForwardedHeadersTrusted( sourceIP );
				_mapIPToXForwardedHeadersTrusted[ sourceIP ] = iXForwardedHeadersTrustedFromThisSourceIP;
			}
			return iXForwardedHeadersTrustedFromThisSourceIP;
		}

		public string GetUserHostAddress( HttpRequest request, out bool reverseProxyDetected )
		{
			string forwardedFor;
			// reverseProxyDetected only means the peer is trusted; it stays true even when the
			// header is missing and the peer address is returned.
			if( AreXForwardedHeadersTrusted( request.UserHostAddress ) )
			{
				reverseProxyDetected = true;
				var xForwardedFor = request.Headers[ X_Forwarded_For ];
				forwardedFor = SplitCommasAndGetFirstString( xForwardedFor );
				// A missing header, or one holding only commas or spaces, falls back to the direct
				// peer address.
				if( string.IsNullOrWhiteSpace( forwardedFor ) )
				{
					// improper crafting of the X-Forwarded-For header
					forwardedFor = request.UserHostAddress;
				}
			}
			else
			{
				reverseProxyDetected = false;
				forwardedFor = request.UserHostAddress;
			}
			return forwardedFor;
		}

		public string GetUserHostAddress( HttpRequest request )
		{
			bool notUsedReverseProxyDetected;
			var userHostAddress = GetUserHostAddress( request, out notUsedReverseProxyDetected );
			return userHostAddress;
		}

		public bool GetForwardedProtocolAndHost( HttpRequest request, 
			out string forwardedProtocol, 
			out string forwardedHost )
		{
			// Untrusted peers always get empty values, which makes the method return false.
			if( AreXForwardedHeadersTrusted( request.UserHostAddress ) )
			{
				forwardedHost = SplitCommasAndGetFirstString( request.Headers[ X_Forwarded_Host ] );
				forwardedProtocol = SplitCommasAndGetFirstString( request.Headers[ X_Forwarded_Proto ] );
			}
			else
			{
				forwardedHost = string.Empty;
				forwardedProtocol = string.Empty;
			}

			// Both values are needed; a trusted proxy that sends only X-Forwarded-Host still
			// counts as no reverse proxy.
			if( !string.IsNullOrWhiteSpace( forwardedHost ) && !string.IsNullOrWhiteSpace( forwardedProtocol ) )
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort( HttpRequest request, out bool reverseProxyDetected )
		{
			Uri uriToUse;

			string forwardedHost, forwardedProtocol;
			reverseProxyDetected = GetForwardedProtocolAndHost( request, out forwardedProtocol, out forwardedHost );
			if( reverseProxyDetected )
			{
				uriToUse = new Uri( forwardedProtocol + @"://" + forwardedHost );
			}
			else
			{
				uriToUse = request.Url;
			}

			return uriToUse;
		}

		public Uri GetUriToUseToBuildSchemeUserPasswordHostAndPort( HttpRequest request )
		{
			bool notUsedReverseProxyDetected;
			return GetUriToUseToBuildSchemeUserPasswordHostAndPort( request, out notUsedReverseProxyDetected );
		}

		public Uri RebuildOriginalUri( HttpRequest request, Uri uri )
		{
			Uri originalUri;

			bool reverseProxyDetected;
			Uri uriToUseToBuildSchemeUserPasswordHostAndPort = 
				GetUriToUseToBuildSchemeUserPasswordHostAndPort( request, out reverseProxyDetected );

			if( reverseProxyDetected )
			{
				string scheme = uriToUseToBuildSchemeUserPasswordHostAndPort.Scheme + Uri.SchemeDelimiter
					+ uriToUseToBuildSchemeUserPasswordHostAndPort.UserInfo + ( uriToUseToBuildSchemeUserPasswordHostAndPort.UserInfo == string.Empty ? string.Empty : @"@" )
					+ uriToUseToBuildSchemeUserPasswordHostAndPort.Authority;
				// Dropping a trailing slash keeps PathAndQuery's leading slash from being doubled.
				if( scheme.EndsWith( @"/" ) )
				{
					scheme = scheme.Substring( 0, scheme.Length - 1 );
				}
				// Only the path and query of the given uri are kept; its fragment and its own
				// scheme, host and port are replaced.
				var withPath = scheme + uri.PathAndQuery;

				originalUri = new Uri( withPath );
			}
			else
			{
				// Without a detected proxy the given uri is returned as is.
				originalUri = uri;
			}

			return originalUri;
		}
	}
}
