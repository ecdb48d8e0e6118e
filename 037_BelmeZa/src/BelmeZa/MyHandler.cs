/*
 * Handles OData requests in order. It resolves the caller's identity, registers a Windows caller's
 * groups with a security proxy, checks a simultaneous-user license through a COM component, then
 * finds and runs the handler for the request path. A failure in the license check or in handling
 * becomes an OData error message. That message is sent as JSONP when a valid $callback is given,
 * otherwise as HTML-encoded text or XML depending on a static switch. FakeProcessRequest maps a
 * fixed set of local paths to canned JSON files and returns the metadata file for anything else.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Text.RegularExpressions;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Win32;
using ZalviRo.Core.Win32.Debug;
using ZalviRo.MS.OData.Server;
using ZalviRo.Secure.ProdData;


namespace BelmeZa
{
	public class MyHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
	{
		/// <summary>
		/// Both switches get their defaults in the static constructor and are overwritten by
		/// GlobalData from configuration.
		/// </summary>
		internal static bool IncludeStackTraceInErrors { get; set; }

		/// <summary>
		/// When set, error messages are html-encoded so they cannot be interpreted by browsers as valid html.
		/// Otherwise, error messages are sent as xml.
		/// </summary>
		internal static bool SendHtmlEncodedErrorMessage { get; set; }

		static MyHandler()
		{
			IncludeStackTraceInErrors = true;
			SendHtmlEncodedErrorMessage = false;
		}

		private void FakeProcessRequest(HttpContext context)
		{
			var request = HttpContext.Current.Request;
		    var url = request.Url.ToString();

			if (("/odata/Products" == request.Url.LocalPath) || 
                ("/odata/Query1/Products" == request.Url.LocalPath))
			{
				Utils.SendFile(context, "test.json", "application/json; odata=minimalmetadata; charset=utf-8");
				return;
			}

			if (("/odata/Salesmans" == request.Url.LocalPath) || 
                ("/odata/Query1/Salesmans" == request.Url.LocalPath) || 
                ("/odata/RENRINO_Demonstration!2273" == request.Url.LocalPath) || 
                ("/odata/RENRINO_Demonstration!2317!Project1!1!Salesmans" == request.Url.LocalPath) || 
                ("/odata/RENRINO Demonstration!2273" == request.Url.LocalPath) ||
                ("/odata/RENRINO Demonstration!2317!Project1!1!Salesmans" == request.Url.LocalPath) ||
                ("/odata/RENRINO Demonstration_2273" == request.Url.LocalPath) ||
                ("/odata/RENRINO Demonstration_2317_Project1_1_Salesmans" == request.Url.LocalPath) ||
                ("/odata/RENRINO_Demonstration_2273" == request.Url.LocalPath) ||
                ("/odata/RENRINO_Demonstration_2317_Project1_1_Salesmans" == request.Url.LocalPath) ||
                ("/odata/RENRINO_Demonstration/2273" == request.Url.LocalPath) ||
                ("/odata/RENRINO_Demonstration/2317/Project1.wfv/1/Salesmans" == request.Url.LocalPath))
			{
				Utils.SendFile(context, "Salesman.json", "application/json; odata=minimalmetadata; charset=utf-8");
				return;
			}

			Utils.SendFile(context, "test.METADATA.xml", "application/xml; charset=utf-8");
		}

        private const int UALTimeout = 20;

		public enum ual_retcode
		{
			/// <summary>
			/// Values follow declaration order, so ual_ok is 0 and the license result is compared
			/// against 0.
			/// </summary>
			ual_ok,
			ual_error_unknown,
			ual_error_bad_required_lic_type,
			ual_error_user_has_no_cal,
			ual_error_cannot_change_ip,
			ual_error_max_cal_reached,
			ual_error_max_sim_reached
		}

		public enum ual_prod
		{
			/// <summary>
			/// Starting at 1 makes ual_webportal 2, and likewise ual_lic_sim is 2; these are the
			/// numbers the license call receives.
			/// </summary>
			ual_connect = 1,
			ual_webportal
		}

		public enum ual_lictype
		{
			ual_lic_cal = 1,
			ual_lic_sim
		}

		private void ManageLicenseStuff(HttpContext context, UserAndGroups userAndGroups)
		{
			var ualserv = (SECHLPSXLib.D7ServerMiscToolsX)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CC93A902-59FE-11D3-87CC-0000B45E9E36")));

			var result = ualserv.SetSecureUserAccessLicense(UALTimeout, (int)ual_prod.ual_webportal, (int)ual_lictype.ual_lic_sim, userAndGroups.GetUserWithoutDomain(), context.Request.UserHostAddress, context.Session.SessionID, null);

			// A nonzero code becomes the enum name in the message, e.g. 5 gives
			// ual_error_max_cal_reached; a code outside the enum prints as the bare number.
			if (result != (int)ual_retcode.ual_ok)
			{
				throw new Exception("License exception: " + ((ual_retcode)result).ToString());
			}
		}

		private static bool IsValidCallback(string callback)
		{
			// Accepts only dotted JavaScript identifiers such as app.onData; values like alert(1)
			// or a.b- fail, and the error then goes out without the callback wrapper.
			return Regex.IsMatch(callback, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$");
		}

		public void ProcessRequest(HttpContext context)
		{
			using (new ZalviRo.Core.Legacy.Globalization.SetResetCultureInfo())
			{
				var request = HttpContext.Current.Request;

				// This runs outside the try block, so an identity failure here is not converted
				// into an OData error response.
				var userAndGroups = context.GetUserAndGroups(true);

				if (context.User.Identity is System.Security.Principal.WindowsIdentity)
				{
					var ssx = new SechlpSX.SechlpSX();
					ssx.Proxy.SetSessionUserGroups(userAndGroups.User, userAndGroups.Groups);
				}

				try
				{
					ManageLicenseStuff(context, userAndGroups);

					var handler = Paths.PathHlp.FindHandler(context, userAndGroups);

					handler.ProcessRequest(context);
					return;
				}
				catch (Exception ex)
				{
					// Clearing discards any partial output from the failed handler before the
					// error is written.
					context.Response.Clear();

					var callback = request.QueryString["$callback"];

					if (!string.IsNullOrWhiteSpace(callback) && IsValidCallback(callback))
					{
						var jsonError = new ZalviRo.MS.OData.Data.Serialization.ErrorResponse
							{
								error = new ZalviRo.MS.OData.Data.Serialization.ErrorResponse.Error
									{
										message = new ZalviRo.MS.OData.Data.Serialization.ErrorResponse.Error.Message
											{
												value = OData.Helpers.GenerateODataErrorMessage(ex, IncludeStackTraceInErrors)
											}
									}
							}.ToJson();

						Utils.AddJavaScriptHeaders(context);
						context.Response.Write(callback + "(");
						// The JSON goes out as UTF-8 bytes between the callback text, producing
						// callback(json);.
						context.Response.BinaryWrite(jsonError.ToUTF8Bytes());
						context.Response.Write(");");
					}
					else
					{
						var resText = OData.Helpers.GenerateODataErrorMessage(ex, IncludeStackTraceInErrors);

						if (SendHtmlEncodedErrorMessage)
						{
							context.Response.Write(Utils.MyHTMLEncode(resText));
						}
						else
						{
							Utils.AddXmlHeaders(context);

							context.Response.Write(resText);
						}
					}
				}
			}
		}

		public bool IsReusable
		{
			get { return false; }
		}
	}
}
