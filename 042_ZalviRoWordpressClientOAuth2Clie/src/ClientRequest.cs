using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;

namespace ZalviRo.Wordpress.Client.OAuth2Client
{
	/// <summary>
	/// One call to the site: a POST (or a GET with PerformGET) of the query values to the path, with
	/// the access token as a Bearer header unless the flags put it in the query string or the posted
	/// form, or leave it out. The Submit methods read the answer in the shape the request names.
	/// </summary>
	public class ClientRequest
	{
		public ClientRequest(OAuthClient client, string path, NameValueCollection nvcQS, ClientRequestFlags flags = ClientRequestFlags.Zero)
		{
			Client = client;
			Path = path;
			QueryString = nvcQS ?? new NameValueCollection();
			Flags = flags;
		}

		public OAuthClient Client { get; private set; }
		public string Path { get; private set; }
		public NameValueCollection QueryString { get; private set; }
		public ClientRequestFlags Flags { get; private set; }
		/// <summary>
		/// When set, a failure is handed back in the response (its code and error) instead of thrown.
		/// </summary>
		public bool DisableThrowOnError { get; set; }

		/// <summary>
		/// Sends the request; returns the HTTP status and the body.
		/// </summary>
		public virtual int Submit(out string body)
		{
			var query = new NameValueCollection(QueryString);
			var form = new List<KeyValuePair<string, string>>();
			string bearer = null;
			if (!Flags.HasFlag(ClientRequestFlags.DontSendAccessToken))
			{
				var token = Client.CurrentAccessToken?.access_token;
				if (Flags.HasFlag(ClientRequestFlags.PutAccessTokenInQueryString))
					query["access_token"] = token;
				else if (Flags.HasFlag(ClientRequestFlags.PutAccessTokenInPostData))
					form.Add(new KeyValuePair<string, string>("access_token", token));
				else
					bearer = token;
			}
			var uri = new UriBuilder(Client.BuildUri(Path))
			{
				Query = string.Join("&", query.AllKeys.Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(query[k] ?? string.Empty)))
			}.Uri;
			Client.PreRequestExecution(this, uri);
			using (var handler = new HttpClientHandler { AllowAutoRedirect = !Flags.HasFlag(ClientRequestFlags.NoAutoRedirect) })
			using (var http = new HttpClient(handler))
			{
				if (bearer != null)
					http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
				var response = Flags.HasFlag(ClientRequestFlags.PerformGET)
					? http.GetAsync(uri).Result
					: http.PostAsync(uri, new FormUrlEncodedContent(form)).Result;
				body = response.Content.ReadAsStringAsync().Result;
				return (int)response.StatusCode;
			}
		}

		/// <summary>
		/// The body is the result itself.
		/// </summary>
		protected TResult SubmitAndGetResult2<TResult>() where TResult : IResult
		{
			var code = Submit(out var body);
			var result = ResponseBase.FromJson<TResult>(body);
			if (!DisableThrowOnError && (code != 200 || result == null || result.error != null))
			{
				throw new OAuthException(null) { Code = code, Error = result?.error ?? code.ToString(), ErrorDescription = result?.error_description };
			}
			return result;
		}

		/// <summary>
		/// The body is the whole response (code and result); a failed code throws.
		/// </summary>
		protected TResponse SubmitAndGetResponse<TResponse>() where TResponse : ResponseBase
		{
			var code = Submit(out var body);
			TResponse response = null;
			try { response = ResponseBase.FromJson<TResponse>(body); }
			catch (global::Newtonsoft.Json.JsonException) { }
			if (!DisableThrowOnError)
				ResponseBase.ThrowIfFailed(response, code != 200 ? code : response?.code ?? 0);
			return response;
		}

		/// <summary>
		/// The body is the result alone; it is wrapped in a response.
		/// </summary>
		protected TResponse SubmitAndGetResponse<TResponse, TResult>() where TResponse : ResponseBase, IResponse, new() where TResult : Result
		{
			var result = SubmitAndGetResult2<TResult>();
			return ResponseBase.BuildResponse<TResponse, TResult>(result);
		}

		/// <summary>
		/// The body is the site's envelope (status, headers, body); its status decides.
		/// </summary>
		protected TResponse SubmitAndGetResponseBody<TResponse, TResult>() where TResponse : ResponseBase, IResponse where TResult : Result
		{
			var code = Submit(out var body);
			var response = ResponseBase.FromJson<TResponse>(body);
			if (!DisableThrowOnError)
			{
				ResponseBase.ThrowIfFailed(response, code);
				response.xThrowIfFailed();
				(response.GetResult() as Result)?.ThrowIfFailed();
			}
			return response;
		}
	}
}
