/*
 * Renders a diagnostic page showing who the request runs as. It reports the authenticated identity
 * and its type, the raw Authorization header with a guessed protocol, the process and Windows
 * identities, the user's groups, and the server variables. Each value is HTML-encoded into a
 * private buffer. In the finally block that buffer is written out as plain HTML, or wrapped as
 * JSONP when $callback holds a valid name.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Text.RegularExpressions;

namespace BelmeZa
{
  public partial class whoami : System.Web.UI.Page
  {
    /// <summary>
    /// Write returns the builder itself so calls can chain, and the implicit conversion returns the
    /// same inner StringBuilder, not a copy.
    /// </summary>
    private class MyStringBuilder
    {
      public MyStringBuilder Write(string s)
      {
        _sb.Append(s);
        return this;
      }
      public static implicit operator StringBuilder(MyStringBuilder sb)
      { 
        return sb._sb;
      }
      private StringBuilder _sb = new StringBuilder();
    }
    private MyStringBuilder _response = new MyStringBuilder();
    /// <summary>
    /// Accepts dotted JavaScript identifiers: "app.onWhoami" matches, while "1x", "a..b" and "f()"
    /// do not.
    /// </summary>
    private static readonly Regex callbackNameRegex = new Regex(@"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$", RegexOptions.CultureInvariant);
    private static bool isValidCallbackName(string callback)
    {
      // Length is checked first, so a name over 256 characters is rejected before the regex runs.
      return callback.Length <= 256 && callbackNameRegex.IsMatch(callback);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
      try
      {
        _response.Write("System.Web.HttpContext.Current.User.Identity.Name:<b>" + Utils.MyHTMLEncode(System.Web.HttpContext.Current.User.Identity.Name) + "</b><br/>");
        _response.Write("System.Web.HttpContext.Current.User.Identity.AuthenticationType:<b>" + Utils.MyHTMLEncode(System.Web.HttpContext.Current.User.Identity.AuthenticationType) + "</b><br/>");
        string Auth = Request.ServerVariables["HTTP_Authorization"];
        _response.Write("Auth:<b>" + Utils.MyHTMLEncode(Auth) + "</b><br/>");
        // A header longer than 1000 characters is labelled Kerberos; anything shorter, including a
        // missing header with length 0, is labelled NTLM.
        int Le = Auth != null ? Auth.Length : 0;
        _response.Write("Protocol:<b>" + Utils.MyHTMLEncode((Le > 1000) ? "Kerberos" : "NTLM") + "</b><br/>");
        _response.Write("typeof(System.Web.HttpContext.Current.User.Identity):<b>" + Utils.MyHTMLEncode(System.Web.HttpContext.Current.User.Identity.GetType().FullName) + "</b><hr/>");
        _response.Write("Environment.UserName:<b>" + Utils.MyHTMLEncode(Environment.UserName) + "</b><hr/>");
        _response.Write("System.Security.Principal.WindowsIdentity.GetCurrent().Name:<b>" + Utils.MyHTMLEncode(System.Security.Principal.WindowsIdentity.GetCurrent().Name) + "</b><hr/>");
        ZalviRo.Secure.ProdData.UserAndGroups uag = System.Web.HttpContext.Current.GetUserAndGroups(false, true);

        _response.Write("user and groups:<b>" + Utils.MyHTMLEncode(uag.ToString()) + "</b><br/>");

        foreach (string _group in uag.Groups)
        {
          _response.Write(Utils.MyHTMLEncode(_group) + "<br/>");
        }
        _response.Write("<hr/>");

        foreach (string _key in Request.ServerVariables)
        {
          // ALL_HTTP and ALL_RAW each contain every header at once, so they are skipped to avoid
          // repeating the individual entries.
          if (_key != "ALL_HTTP" && _key != "ALL_RAW")
          { 
            // Only the value is HTML-encoded; the variable name is written unchanged.
            _response.Write(_key + ": <b>" + Utils.MyHTMLEncode(Request.ServerVariables[_key.ToString()]) + "</b><br/>");
          }
        }
      }
      catch (Exception ex)
      {
        // Output gathered before the failure is kept and the error is appended after it, so the
        // finally block still sends a page.
        _response.Write("<hr/>EXCEPTION<br/><i>" + Utils.MyHTMLEncode(ex.Message) + "<br/>" + Utils.MyHTMLEncode(ex.StackTrace ?? "no stack trace") + "</i><hr/>");
        ZalviRo.Core.Win32.Kernel.OutputDebugString(ex.Message + Environment.NewLine + (ex.StackTrace ?? "no stack trace") + Environment.NewLine);
      }
      finally
      {
        StringBuilder sb = _response;
        string callback = Request.QueryString["$callback"];

        if (string.IsNullOrWhiteSpace(callback))
        {
          Response.Write(sb.ToString());
        }
        else if (!isValidCallbackName(callback))
        {
          // An invalid callback produces an empty 400 response, and End stops any further writing.
          Response.Clear();
          Response.StatusCode = 400;
          Response.End();
        }
        else
        {
          Newtonsoft.Json.Linq.JObject jsonObject = new Newtonsoft.Json.Linq.JObject();
          // The whole HTML report becomes one JSON string property, so JObject escapes the quotes
          // and tags.
          jsonObject["whoami"] = sb.ToString();

          string jSonP = jsonObject.ToString();

          Response.Clear();
          // The leading empty comment means the body does not start with the caller-supplied name.
          Response.Write("/**/" + callback + "(");
          Response.Write(jSonP);
          Response.Write(")");
          Response.End();
        }
      }
    }
  }
}
