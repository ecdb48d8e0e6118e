/*
 * HTTP handler through which OData requests enter: for each request it resolves the authenticated
 * user, passes a Windows user's groups to SechlpSX, takes a user access license, and hands the
 * request to the handler PathHlp selects. A failure in the license check or the selected handler
 * becomes an OData error response, sent as JSONP when the request names a usable $callback and
 * otherwise as XML or HTML-encoded text. The two static switches for stack traces and HTML
 * encoding are set at application start by GlobalData. Session state is requested read-only, which
 * gives the license call a session ID.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.SessionState;
using ZalviRo.dordelix.Globalization;
using ZalviRo.Core.Strings;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.Secure.ProdData;
using BelmeZa.OData;
using BelmeZa.ODataRequestHandler;
using BelmeZa.Paths;
using BelmeZa.SechlpSX;

namespace BelmeZa
{
    public class MyHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        internal static bool IncludeStackTraceInErrors { get; set; }
        internal static bool SendHtmlEncodedErrorMessage { get; set; }

        static MyHandler()
        {
            IncludeStackTraceInErrors = true;
            SendHtmlEncodedErrorMessage = false;
        }

        private void FakeProcessRequest(HttpContext context)
        {
            HttpRequest request = HttpContext.Current.Request;
            string url = request.Url.ToString();
            if ("/odata/Products" == request.Url.LocalPath || "/odata/Query1/Products" == request.Url.LocalPath)
            {
                Utils.SendFile(context, "test.json", "application/json; odata=minimalmetadata; charset=utf-8");
            }
            else if (
                    "/odata/Salesmans" == request.Url.LocalPath

                    || "/odata/Query1/Salesmans" == request.Url.LocalPath

                    || "/odata/RENRINO_Demonstration!2273" == request.Url.LocalPath
                    || "/odata/RENRINO_Demonstration!2317!Project1!1!Salesmans" == request.Url.LocalPath
                    || "/odata/RENRINO Demonstration!2273" == request.Url.LocalPath
                    || "/odata/RENRINO Demonstration!2317!Project1!1!Salesmans" == request.Url.LocalPath

                    || "/odata/RENRINO Demonstration_2273" == request.Url.LocalPath
                    || "/odata/RENRINO Demonstration_2317_Project1_1_Salesmans" == request.Url.LocalPath

                    || "/odata/RENRINO_Demonstration_2273" == request.Url.LocalPath
                    || "/odata/RENRINO_Demonstration_2317_Project1_1_Salesmans" == request.Url.LocalPath

                    || "/odata/RENRINO_Demonstration/2273" == request.Url.LocalPath
                    || "/odata/RENRINO_Demonstration/2317/Project1.wfv/1/Salesmans" == request.Url.LocalPath

                    )
            {
                Utils.SendFile(context, "Salesman.json", "application/json; odata=minimalmetadata; charset=utf-8");
            }
            else
            {
                Utils.SendFile(context, "test.METADATA.xml", "application/xml; charset=utf-8");
            }
        }

		/// <summary>
		/// Return codes of SetSecureUserAccessLicense; ManageLicenseStuff treats every value but
		/// ual_ok as a failure and puts the member name in the exception text.
		/// </summary>
		public enum ual_retcode
		{
			ual_ok = 0,
			ual_error_unknown = 1,
			ual_error_bad_required_lic_type = 2,
			ual_error_user_has_no_cal = 3,
			ual_error_cannot_change_ip = 4,
			ual_error_max_cal_reached = 5,
			ual_error_max_sim_reached = 6,
		}
        public enum ual_lictype
        {
            ual_lic_cal = 1,
            ual_lic_sim = 2,
        }
        public enum ual_prod
        {
            ual_connect = 1,
            ual_webportal = 2,
        }
        private const int UALTimeout = 20;
        /// <summary>
        /// Requests a license keyed by the user name without domain, the client address and the
        /// session ID, with timeout UALTimeout, product ual_webportal and type ual_lic_sim. A
        /// non-zero result throws, e.g. 5 gives "License exception: ual_error_max_cal_reached", and
        /// a code outside the enum prints as its number; ProcessRequest catches it and sends an
        /// error response.
        /// </summary>
        private void ManageLicenseStuff(HttpContext context, UserAndGroups userAndGroups)
        {
            Type tKernel = Type.GetTypeFromCLSID(new Guid("CC93A902-59FE-11D3-87CC-0000B45E9E36"));
            // the server's COM class; under Mono, which has no COM (creating one aborts it), its stand-in (stubs/SECHLPSXLib)
            SECHLPSXLib.D7ServerMiscToolsX miscToolsX = Type.GetType("Mono.Runtime") != null ? new SECHLPSXLib.D7ServerMiscToolsX() : (SECHLPSXLib.D7ServerMiscToolsX)Activator.CreateInstance(tKernel);
            int ret = miscToolsX.SetSecureUserAccessLicense(UALTimeout, (int)ual_prod.ual_webportal, (int)ual_lictype.ual_lic_sim, userAndGroups.GetUserWithoutDomain(), context.Request.UserHostAddress, context.Session.SessionID, null);
            if ((ual_retcode)ret != ual_retcode.ual_ok)
                throw new Exception("License exception: " + ((ual_retcode)ret).ToString());
        }
        public void ProcessRequest(HttpContext context)
        {
            // The SetResetCultureInfo object spans the whole request, error handling included, and
            // is disposed when it ends.
            using (new SetResetCultureInfo())
            {
                HttpRequest request = HttpContext.Current.Request;
                // Called outside the try below, so a missing or unauthenticated user throws
                // straight out of ProcessRequest instead of producing an OData error body; the
                // domain is stripped from the user name.
                UserAndGroups userAndGroups = context.GetUserAndGroups(true, false);

                // Non-Windows identities were built with null groups in GetUserAndGroups and skip
                // this SechlpSX call.
                if(context.User.Identity is System.Security.Principal.WindowsIdentity)
                {
                    SechlpSX.SechlpSX sechlpSX = new SechlpSX.SechlpSX();
                    sechlpSX.Proxy.SetSessionUserGroups(userAndGroups.User, userAndGroups.Groups);
                }

                try
                {
                    ManageLicenseStuff(context, userAndGroups);

                    IHandler h = PathHlp.FindHandler(context, userAndGroups);
                    h.ProcessRequest(context);
                }
                catch (Exception e)
                {
                    context.Response.Clear();
                    Debug.WriteLine(e.ToString());
                    string callback = request.QueryString["$callback"];
                    // JSONP is used only for a non-blank callback that passes IsCallbackName,
                    // which limits the name to identifier characters before it is echoed into the
                    // response.
                    if (!String.IsNullOrWhiteSpace(callback) && IsCallbackName(callback))
                    {
                        ErrorResponse errorResponse = new ErrorResponse()
                        {
                            error = new ErrorResponse.Error()
                            {
                                message = new ErrorResponse.Error.Message()
                                {
                                    value = BelmeZa.OData.Helpers.GenerateODataErrorMessage(e, IncludeStackTraceInErrors)
                                },
                            }
                        };
                        string jsonData = errorResponse.ToJson();

                        Utils.AddJavaScriptHeaders(context);
                        // The body becomes callback(json); with the JSON written as UTF-8 bytes,
                        // e.g. a callback "cb" gives cb(...);.
                        context.Response.Write(callback + "(");
                        context.Response.BinaryWrite(jsonData.ToUTF8Bytes());
                        context.Response.Write(@");");
                    }
                    else
                    {
                        string ex = BelmeZa.OData.Helpers.GenerateODataErrorMessage(e, IncludeStackTraceInErrors);
                        if (SendHtmlEncodedErrorMessage)
                        {
                            context.Response.Write(Utils.MyHTMLEncode(ex));
                        }
                        else
                        {
                            Utils.AddXmlHeaders(context);
                            context.Response.Write(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts names that start with a letter, '_' or '$' and continue with those, digits or
        /// '.'; e.g. "app1.cb" passes, while "1cb" and "cb()" fail. char.IsLetter also admits
        /// non-ASCII letters. An empty string returns true, but the caller rejects blank names
        /// first.
        /// </summary>
        private static bool IsCallbackName(string name)
        {
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (char.IsLetter(c) || c == '_' || c == '$' || (i > 0 && (char.IsDigit(c) || c == '.')))
                    continue;
                return false;
            }
            return true;
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
