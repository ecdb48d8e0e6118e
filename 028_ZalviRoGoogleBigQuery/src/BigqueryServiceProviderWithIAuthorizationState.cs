/*
 * Supplies a BigqueryService authorized through the OAuth2 installed-application flow and keeps it
 * usable. GetBigQuery caches the service and its authenticator, discarding both when the access
 * token is within three minutes of expiry. getAuthorization, handed to the authenticator as its
 * authorization callback, first tries a stored refresh token when the provider is an
 * IAuthorizationHelper. If that is not possible or fails, it falls back to asking for an
 * authorization code. Any new refresh token is kept in the refreshToken field and passed to the
 * helper and to OnRefreshTokenChanged subscribers.
 */
using System;
using System.Security;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Core;
using ZalviRo.Core.Win32;
using ZalviRo.dordelix.Strings;
using ZalviRo.Core.Diagnostics;
using System.Security.Principal;
using Google.Apis.Util;

namespace ZalviRo.Google.BigQuery
{

	internal class
	BigqueryServiceProviderWithIAuthorizationState : IBigqueryServiceProvider, IBigqueryServiceProviderWithAuthorizationCode
	{

		private string clientId;
		private SecureString clientSecret;
		private global::Google.Apis.Bigquery.v2.BigqueryService bq;

		private string applicationName;

		private IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser;
		private IAuthorizationCodeProvider iAuthorizationProvider;
		/// <summary>
		/// Cached authenticator; its State holds the access token expiry checked in GetBigQuery.
		/// Null means the next GetBigQuery builds a new one.
		/// </summary>
		private global::Google.Apis.Authentication.OAuth2.OAuth2Authenticator<global::Google.Apis.Authentication.OAuth2.DotNetOpenAuth.NativeApplicationClient> auth;
		/// <summary>
		/// Latest refresh token seen, or null after a failed refresh or when the server returns
		/// none; exposed through RefreshToken.
		/// </summary>
		private SecureString refreshToken;

		public string ApplicationName {
			get { return applicationName; }
			set { applicationName = value; }
		}

		public
		BigqueryServiceProviderWithIAuthorizationState(string clientId, SecureString clientSecret, IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser, IAuthorizationCodeProvider iAuthorizationProvider = null)
		{
			this.clientId = clientId;
			this.clientSecret = clientSecret;
			this.iAskAuthorizationCodeToUser = iAskAuthorizationCodeToUser;
			this.iAuthorizationProvider = iAuthorizationProvider;
			this.ApplicationName = "ZalviRo Bigquery Client";
		}

		private void
		Log(string msg, Exception ex = null, bool forceLog = false)
		{
			// Writes only when an exception is given or forceLog is set, so most calls in
			// getAuthorization produce no output.
			if (ex == null && !forceLog)  { return; }

			Kernel.OutputDebugString("ZalviRo Bigquery: " + msg + System.Environment.NewLine);

			if (ex != null) {
				Kernel.OutputDebugString(ex.GetType().FullName);
				Kernel.OutputDebugString(ExceptionBase.GetMessage(true, ex, 10, true) + System.Environment.NewLine);

				string STrace = ex.StackTrace;

				if (String.IsNullOrEmpty (STrace)) {
					Kernel.OutputDebugString ("no stack trace..." + System.Environment.NewLine);
				} else {
					Kernel.OutputDebugString (STrace + System.Environment.NewLine);
				}

				Kernel.OutputDebugString(System.Environment.NewLine);
			}
		}

		private void
		LogUser()
		{
			WindowsIdentity i = WindowsIdentity.GetCurrent();
			Log("user=[" + i.Name + "] in [" + Process.GetCurrentProcessExecutableFilePath() + "]");
		}

		#region IBigqueryServiceProvider implementation
		public global::Google.Apis.Bigquery.v2.BigqueryService
		GetBigQuery()
		{
			// In order to recreate a new BigqueryService as soon as the access token is expired !!!

			if (auth != null && auth.State != null) {
				// Example: at 10:00 UTC a token expiring at 10:02 falls inside the three-minute
				// margin, so the service is disposed and auth cleared, forcing a fresh
				// authorization before the token can expire mid-call.
				DateTime threeMinutesSecondsFromNow = DateTime.Now.ToUniversalTime().AddMinutes(3);

				if (threeMinutesSecondsFromNow >= auth.State.AccessTokenExpirationUtc) {
					if (bq != null) {
						bq.Dispose();
						bq = null;
					}
					auth = null;
				}
			}

			if (bq == null) {
				// auth survives when only bq was cleared by Dispose, so its existing state is
				// reused with a new service.
				if (auth == null) {
					global::Google.Apis.Authentication.OAuth2.DotNetOpenAuth.NativeApplicationClient provider = new global::Google.Apis.Authentication.OAuth2.DotNetOpenAuth.NativeApplicationClient(global::Google.Apis.Authentication.OAuth2.GoogleAuthenticationServer.Description);
					provider.ClientIdentifier = this.clientId;
					if (clientSecret != null)
						provider.ClientSecret = clientSecret.ToNonSecureString();
					else
						provider.ClientSecret = null;

					// getAuthorization is the callback this authenticator uses to obtain its
					// authorization state.
					auth = new global::Google.Apis.Authentication.OAuth2.OAuth2Authenticator<global::Google.Apis.Authentication.OAuth2.DotNetOpenAuth.NativeApplicationClient>(provider, getAuthorization);
				}

				global::Google.Apis.Services.BaseClientService.Initializer initializer = new global::Google.Apis.Services.BaseClientService.Initializer();
				bq = new global::Google.Apis.Bigquery.v2.BigqueryService(new global::Google.Apis.Services.BaseClientService.Initializer() {
					HttpClientInitializer = auth,
					ApplicationName = ApplicationName
				});

				// Set to at least 1.h for allowing asynchronous big queries
				bq.HttpClient.Timeout = new TimeSpan(1, 10, 0); // 1h10 
			}

			return bq;
		}
		#endregion

		#region IBigqueryServiceProviderWithAuthorizationCode implementation
		public IAuthorizationCodeProvider AuthorizationCodeProvider {
			get {
				return iAuthorizationProvider;
			}
		}
		#endregion

		#region IBigqueryServiceProviderWithRefreshToken implementation
		public SecureString RefreshToken {
			get {
				return refreshToken;
			}
		}

		public event EventHandler<RefreshTokenChangedArgs> OnRefreshTokenChanged;
		#endregion
		#region IDisposable implementation
		public void
		Dispose()
		{
			if (bq != null) {
				bq.Dispose();
				bq = null;
			}
		}
		#endregion

		private DotNetOpenAuth.OAuth2.IAuthorizationState
		getAuthorization(global::Google.Apis.Authentication.OAuth2.DotNetOpenAuth.NativeApplicationClient arg)
		{
			LogUser();

			// Requests only the BigQuery scope; the oob callback makes the server show the code to
			// the user rather than redirect.
			var state = new DotNetOpenAuth.OAuth2.AuthorizationState(new[] { global::Google.Apis.Bigquery.v2.BigqueryService.Scope.Bigquery });
			state.Callback = new Uri("urn:ietf:wg:oauth:2.0:oob");   // oob value is needed for installed application
			var url = arg.RequestUserAuthorization(state);

			var builder = new UriBuilder(url);

			ZalviRo.Google.BigQuery.InfraStructure.IAuthorizationHelper iAuthorizationHelper = null;

			Log("this.iAuthorizationProvider is ZalviRo.Google.BigQuery.InfraStructure.IAuthorizationHelper?");

			// Only a helper can supply a stored refresh token; any other provider goes straight to
			// the interactive flow below.
			if (this.iAuthorizationProvider is ZalviRo.Google.BigQuery.InfraStructure.IAuthorizationHelper) {
				Log("this.iAuthorizationProvider IS ZalviRo.Google.BigQuery.InfraStructure.IAuthorizationHelper");

				iAuthorizationHelper = this.iAuthorizationProvider as ZalviRo.Google.BigQuery.InfraStructure.IAuthorizationHelper;

				Log("iAuthorizationHelper.GetRefreshToken; authUri=[" + url.ToString() + "]");

				SecureString currentRefreshToken = iAuthorizationHelper.GetRefreshToken(url);

				if (currentRefreshToken != null) {

					Log("currentRefreshToken=[" + currentRefreshToken + "]");

					string clearCurrentRefreshToken = null;

					try {
						clearCurrentRefreshToken = currentRefreshToken.ToNonSecureString();

						Log("clearCurrentRefreshToken=[***]");

						state.RefreshToken = clearCurrentRefreshToken;
						// Tries to get a new access token from the stored refresh token; on
						// success state holds it and is returned without user interaction.
						if (arg.RefreshToken(state)) {
							Log("arg.RefreshToken(state) succeeded");
							if (state.RefreshToken != null) {
								Log("null != state.RefreshToken");

								// The server may return a different refresh token; only a
								// different one is stored and announced to the helper and
								// subscribers, while an unchanged one is left as is.
								if (!String.Equals(clearCurrentRefreshToken, state.RefreshToken)) {
									// 入力したRefreshTokenと返って来たRefreshTokenが違ったら
									Log("refreshToken changed");
									refreshToken = state.RefreshToken.ToSecureString();
									iAuthorizationHelper.NotifyRefreshTokenChanged(url, refreshToken);

									if (this.OnRefreshTokenChanged != null) {
										OnRefreshTokenChanged(this, new RefreshTokenChangedArgs() { RefreshToken = refreshToken });
									}
								}
							} else {
								Log("state.RefreshToken IS NULL");

								refreshToken = null;
								iAuthorizationHelper.NotifyRefreshTokenChanged(url, null);
							}
							Log("OK (normally)");
							return state;
						}
						else {
							Log("arg.RefreshToken(state) FAILED");
							// A failed refresh or an exception both fall through to the
							// interactive flow after the finally block.
							refreshToken = null;
						}
					}
					catch ( Exception ex ) {
						Log("getAuthorization() exception", ex);
						refreshToken = null;
						// ハンドリングされない例外は黙殺してブラウザ認証を開始する
					} finally {
						Log("finally 1: cleanup (wipe strings)");

						// This finally also runs after the successful return above, so it acts on
						// the refresh token of the state being handed back.
						if (state.RefreshToken != null) {
							state.RefreshToken.Wipe();
						}
						if (clearCurrentRefreshToken != null) {
							clearCurrentRefreshToken.Wipe();
						}
					}
				}
			}

			// Reached with no helper, no stored token, or a failed refresh.
			refreshToken = null;

			var q = System.Web.HttpUtility.ParseQueryString(builder.Query);
			// Offline access with a forced approval prompt asks the server to issue a refresh
			// token for later runs.
			q.Set("access_type", "offline");
			q.Set("approval_prompt", "force");
			builder.Query = q.ToString();

			Uri localUri = builder.Uri;

			Log("no refresh token or expired refresh token => try to ask to user", null, forceLog: true);

			// The provider turns the authorization URL into a code and is given the ask-user
			// callback, which it may use.
			SecureString requestToken = this.iAuthorizationProvider.GetAuthorization(localUri, this.iAskAuthorizationCodeToUser);

			Log("ask to user: success");

			// Exchanges the code for access and refresh tokens on the same state.
			var state2 = arg.ProcessUserAuthorization(requestToken.ToNonSecureString(), state);

			Log("arg.ProcessUserAuthorization: success");

			// A returned refresh token is kept and announced; when none is returned, null is
			// passed to the helper.
			if (state2.RefreshToken != null) {
				refreshToken = state2.RefreshToken.ToSecureString();
				state2.RefreshToken.Wipe();

				if (this.OnRefreshTokenChanged != null) {
					OnRefreshTokenChanged(this, new RefreshTokenChangedArgs() { RefreshToken = refreshToken });
				}

				if (iAuthorizationHelper != null) {
					iAuthorizationHelper.NotifyRefreshTokenChanged(url, refreshToken);
				}
			} else {
				if (iAuthorizationHelper != null) {
					iAuthorizationHelper.NotifyRefreshTokenChanged(url, null);
				}
			}

			Log("end - state:" + ( state2 == null ? "<null>" : "valid" ));

			return state2;
		}
	}
}
