using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.InfraStructure;
using ZalviRo.dordelix.Strings;
using System;
using System.IO;
using System.Reflection;
using System.Security;

namespace ZalviRo.Google.BigQuery
{
	/// <summary>
	/// Factory for IBQService instances; the static constructor also hooks assembly resolution for
	/// the whole AppDomain.
	/// </summary>
	public static class BQServiceProvider
	{
		public const String BQDefaultClientId = "BQ_DEFAULT_CLIENT_ID.apps.googleusercontent.com";
		public const String BQDefaultClientSecret = "BQ_DEFAULT_CLIENT_SECRET";

		public const String DefaultClientId = "DEFAULT_CLIENT_ID.apps.googleusercontent.com";
		public const String DefaultClientSecret = "DEFAULT_CLIENT_SECRET";

		static Assembly SystemNetHttpPrimitivesAssembly;
		static
		BQServiceProvider()
		{
			// The old HTTP primitives assembly ships beside the old client libraries only.
			string primitives = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(BQServiceProvider)).Location), "System.Net.Http.Primitives.dll");
			// The primitives assembly is loaded only if the file sits beside this assembly;
			// otherwise the resolver hands back null for it.
			if (File.Exists(primitives))
				SystemNetHttpPrimitivesAssembly = Assembly.LoadFrom(primitives);
			// A static constructor runs once, so the handler is registered once per AppDomain.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		private static Assembly
		CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Only this exact strong name is redirected; any other name or version gets null so
			// other handlers or the default probing can resolve it.
			if ("System.Net.Http.Primitives, Version=1.5.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" == args.Name)
				return SystemNetHttpPrimitivesAssembly;
			return null;
		}

		/// <summary>
		/// Get a BQService by providing a service account certificate
		/// </summary>
		/// <param name="projectId">based table if Api requests are issued without project id.</param>
		/// <param name="serviceAccountCertificateFilePath">path to p12 file, containing the certificate and private key to use this client.Required if ClientSecret is empty.</param>
		/// <param name="serviceAccountEmail">Email of the service account which has access to the p12 file.</param>
		/// <param name="password">password for certificate file.</param>
		public static IBQService
		GetBQService(string projectId, string serviceAccountCertificateFilePath, string serviceAccountEmail, SecureString password)
		{
			IX509CertificateProvider provider = new X509CertificateProvider(serviceAccountCertificateFilePath, password);
			IBigqueryServiceProvider serviceProvider = new BigqueryServiceProviderWithCertificate(serviceAccountEmail, provider);
			return new BQService(projectId, serviceProvider);
		}

		public static IBQService
		GetBQService(string projectId, string serviceAccountCertificateFilePath, string serviceAccountEmail, string password)
		{
			// Converts to a SecureString so both certificate overloads share one path.
			var securePassword = password.ToSecureString();

			return GetBQService(projectId, serviceAccountCertificateFilePath, serviceAccountEmail, securePassword);
		}

		/// <summary>
		/// Get a BQService by providing authentication info for the user account
		/// </summary>
		/// <param name="clientId">Client id of your application.require</param>
		/// <param name="clientSecret">Client secret of your application.Required if AuthorizationCodeProvider is NULL.</param>
		/// <param name="projectId">based table if Api requests are issued without project id.</param>
		/// <param name="iAuthorizationProvider">Implementation for AuthorizationCode provider. Requires if user has no access for the browser or not wants to use browser.</param>
		/// <param name="iAskAuthorizationCodeToUser">Implementation to ask verification code to user.</param>
		public static IBQService
		GetBQService(String projectId, String clientId, SecureString clientSecret, IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser, IAuthorizationCodeProvider iAuthorizationProvider = null, SecureString refreshToken = null)
		{
			// Without a provider, a default helper seeded with the optional refresh token is used.
			if (iAuthorizationProvider == null) {
				iAuthorizationProvider = new AuthorizationHelper(refreshToken);
			}
			IBigqueryServiceProvider serviceProvider = new BigqueryServiceProviderWithIAuthorizationState(clientId, clientSecret, iAskAuthorizationCodeToUser, iAuthorizationProvider);
			return new BQService(projectId, serviceProvider);
		}

		/// <summary>
		/// Get a BQService by providing authentication info for the user account
		/// </summary>
		/// <param name="clientId">Client id of your application.require</param>
		/// <param name="clientSecret">Client secret of your application.Required if AuthorizationCodeProvider is NULL.</param>
		/// <param name="projectId">based table if Api requests are issued without project id.</param>
		/// <param name="iAuthorizationProvider">Implementation for AuthorizationCode provider. Requires if user has no access for the browser or not wants to use browser.</param>
		public static IBQService
		GetBQService(String projectId, String clientId, SecureString clientSecret, IAuthorizationCodeProvider iAuthorizationProvider)
		{
			// No user prompt is passed, so the provider alone must supply the authorization code.
			IBigqueryServiceProvider serviceProvider = new BigqueryServiceProviderWithIAuthorizationState(clientId, clientSecret, null, iAuthorizationProvider);
			return new BQService(projectId, serviceProvider);
		}

		/// <summary>
		/// generates the uri to request authorization code for the the user.
		/// </summary>
		/// <param name="clientId">Client id of your application.require</param>
		/// <returns></returns>
		public static Uri BuildAuthorizationRequestUri(String clientId)
		{
			// The redirect_uri in this template is replaced below with the out-of-band value,
			// under which the code is shown to the user to copy.
			var builder = new UriBuilder("https://accounts.google.com/o/oauth2/auth?response_type=code&redirect_uri=http:%2F%2Flocalhost%2F&scope=https:%2F%2Fwww.googleapis.com%2Fauth%2Fbigquery");
			var q = System.Web.HttpUtility.ParseQueryString(builder.Query);
			q.Set("client_id", clientId);
			q.Set("access_type", "offline");
			// Offline access with a forced prompt makes the server issue a refresh token again
			// even after earlier consent.
			q.Set("approval_prompt", "force");
			q.Set("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
			builder.Query = q.ToString();
			return builder.Uri;
		}
	}
}
