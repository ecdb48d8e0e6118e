/*
 * Helpers for ASP.NET requests and responses: redirecting without aborting the thread, reading an
 * access token from the Authorization header or the access_token query parameter, and building a
 * URL-encoded query string. The token readers prefer the header, and a query value is rewritten as
 * "bearer <token>" so both sources go through the same split.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security;
using System.Web;
using ZalviRo.Core.Collections.Specialized;
using ZalviRo.Core.Strings;

namespace ZalviRo.Web
{
  public static class Extensions
  {
    public static void Redirect(this HttpContext context, string uri)
    {
      var response = context.Response;
      response.StatusCode = 302;
      // Passing false skips Response.End and its ThreadAbortException; CompleteRequest then jumps
      // the pipeline to EndRequest so no later handler adds output.
      response.Redirect(uri, false);
      context.ApplicationInstance.CompleteRequest();
    }

    public static void Redirect(this HttpContext context, System.Uri uri)
    {
      Redirect(context, uri.ToString());
    }
    public static string GetQueryStringParameterValue(this HttpRequest request, string name, string defaultValue = null)
    {
      return request.QueryString.GetString(name, defaultValue);
    }
    public static SecureString GetQuerySecureStringParameterValue(this HttpRequest request, string name, string defaultValue = null, bool wipe = true)
    {
      return request.QueryString.GetString(name, defaultValue).ToSecureString(wipe);
    }
    public static SecureString GetSecureBearerFromAuthorizationHeaderOrQueryString(this HttpRequest request, bool wipe = true, bool throwIfNotProvided_ = false)
    {
      var bearer = ReadSecureBearer(request, wipe);
      // ReadSecureBearer returns null for both a missing and a malformed token, so this throw
      // covers both cases.
      if (bearer == null && throwIfNotProvided_)
        throw new System.Security.Authentication.AuthenticationException("AccessTokenNotProvided");
      return bearer;
    }
    private static SecureString ReadSecureBearer(HttpRequest request, bool wipe)
    {
      var token = request.Headers["Authorization"];
      string[] tokens = null;
      try
      {
        if (null == token)
        {
          var token2 = request.QueryString.GetString("access_token", "");
          if (string.IsNullOrWhiteSpace(token2))
          {
            return null;
          }
          token = "bearer " + token2;
        }
        tokens = token.Split(' ');
        // Only the part count is checked, not the scheme word: "Bearer abc" gives "abc", while
        // "Bearer  abc" with two spaces splits into three parts and gives null.
        if (2 != tokens.Length)
        {
          return null;
        }
        return tokens[1].ToSecureString(wipe);
      }
      finally
      {
        // This runs on every return path, including the early null returns, so the raw header or
        // built string reaches Wipe whenever wipe is set.
        if (wipe && (null != token))
        {
          token.Wipe();
        }
      }
    }
    public static string GetBearerFromAuthorizationHeaderOrQueryString(this HttpRequest request, bool wipe = false)
    {
      var token = request.Headers["Authorization"];
      string[] tokens = null;
      if (null == token)
      {
        var token2 = request.QueryString.GetString("access_token", "");
        if (string.IsNullOrWhiteSpace(token2))
        {
          return null;
        }
        token = "bearer " + token2;
      }
      tokens = token.Split(' ');
      if (2 != tokens.Length)
      {
        return null;
      }
      return tokens[1];
    }
    public static string GetBearerFromQueryString(this HttpRequest request, bool wipe = false)
    {
      var token = request.QueryString.GetString("access_token", "");
      if (string.IsNullOrWhiteSpace(token))
      {
        return null;
      }
      return token;
    }
    public static void End2(this HttpResponse response)
    {
      response.Flush();
      // Flush sends what is buffered, and SuppressContent then stops any later output, which ends
      // the body without Response.End.
      response.SuppressContent = true;
    }
    public static string ToQueryString(this NameValueCollection nvc)
    {
      if (null == nvc || 0 == nvc.Count)
      {
        return string.Empty;
      }
      var pairs = new List<string>();
      foreach (string key in nvc)
      {
        var encodedKey = HttpUtility.UrlEncode(key);
        // GetValues returns every value for a key, so {a: [1, 2]} yields a=1&a=2; a key whose
        // GetValues is null adds no pair.
        var values = nvc.GetValues(key);
        if (null != values)
        {
          foreach (var value in values)
          {
            // UrlEncode turns a space into '+', so "x y" becomes x+y.
            var encodedVal = HttpUtility.UrlEncode(value);
            pairs.Add(encodedKey + "=" + encodedVal);
          }
        }
      }
      return string.Join("&", pairs);
    }
  }
}
