/*
 * Base for response messages that carry a status code and content type and wrap a result. The
 * static FromJson helpers deserialize with Newtonsoft.Json, and ToJson and ToString both serialize
 * the whole object, indented by default. The failure checks treat codes 0 and 200 as success. Any
 * other code throws an OAuthException whose error fields come from the wrapped result, or from an
 * empty result when there is none. BuildResponse creates a response with code 200 and a JSON
 * content type, then stores the given result in it.
 */
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
	public abstract class ResponseBase
	{
		public string content_type { get; set; }
		public int code { get; set; }

		public abstract IResult GetResult();

		/// <summary>
		/// Used when GetResult yields null, so the thrown exception gets null error fields instead
		/// of failing on a null reference.
		/// </summary>
		private static Result _emptyResult = new Result();

		public static T FromJson<T>(string response)
		{
			return JsonConvert.DeserializeObject<T>(response);
		}

		public static Response<Result> FromJson(string response)
		{
			return FromJson<Response<Result>>(response);
		}

		public string ToJson(Formatting formatting)
		{
			return JsonConvert.SerializeObject(this, formatting);
		}

		public string ToJson()
		{
			return ToJson(Formatting.Indented);
		}

		public string ToString(Formatting formatting)
		{
			return JsonConvert.SerializeObject(this, formatting);
		}

		public override string ToString()
		{
			return ToString(Formatting.Indented);
		}

		public void xThrowIfFailed(string msg = null)
		{
			var codeFinal = GetCode();

			switch (codeFinal)
			{
				case 0:
				case 200:
					return;
			}

			var resultFinal = GetResult();
			resultFinal = resultFinal ?? _emptyResult;

			throw new OAuthException(msg)
			{
				Code = codeFinal,
				Error = resultFinal.error,
				ErrorDescription = resultFinal.error_description
			};
		}

		public static void ThrowIfFailed(ResponseBase response, int code, string msg = null)
		{
			switch (code)
			{
				case 0:
				case 200:
					return;
			}

			var resultFinal = (response != null) ? response.GetResult() : null;
			resultFinal = resultFinal ?? _emptyResult;

			throw new OAuthException(msg)
			{
				Code = code,
				Error = resultFinal.error,
				ErrorDescription = resultFinal.error_description
			};
		}
		/// <summary>
		/// Virtual so that a derived response can report a code other than the stored one to
		/// xThrowIfFailed.
		/// </summary>
		protected virtual int GetCode()
		{
			return code;
		}

		public static T BuildResponse<T, TResult>(TResult result)
			where T : ResponseBase, IResponse, new()
			where TResult : Result
		{
			var rs = new T();

			rs.code = 200;
			rs.content_type = "application/json";
			rs.SetResult(result);

			return rs;
		}
	}
}
