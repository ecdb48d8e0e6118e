/*
 * Shared access checks and formatting for the metrics endpoints. Access goes to an authenticated
 * administrator, or to a caller whose "accessKey" query value equals the configured key after
 * machine-scope data-protection decryption; anyone else gets a 401 and the response ends. Format
 * turns a metrics dictionary into text and refuses the ExecSql format when access came through the
 * key.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data;
using ZalviRo.Data.Microsoft.EntityDataReader;
using Newtonsoft.Json;
using ZalviRo.Configuration;
using ZalviRo.Server.Metrics;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;
using System.Security.Principal;
using System.Web;
using DVBLL;


namespace DVWEB.Metrics
{
    public class MetricsCommon
    {
	    /// <summary>
	    /// Extra entropy for decryption; it must equal the entropy used when the stored key was
	    /// protected, or the decrypted value will not match.
	    /// </summary>
	    static byte[] _entropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; 

        /// <summary>
        /// Verify that any person calling this endpoint is an administrator, or that an access key is provided
        /// </summary>
        /// <param name="context"></param>
        /// <param name="usingAccessKey"></param>
        /// <returns></returns>
        internal static bool IsAccessKeyValidOrIsZalviRoSuperAdmin(HttpContext context, out bool usingAccessKey)
        {
			usingAccessKey = false;

            bool hasAccess = false;

            // currently logged in users
            if (context.User.Identity.IsAuthenticated)
            {
                DVUser usr = DWState.GetDVUser(false);

                if (usr.IsAdministrator)
                    hasAccess = true;
            }

            if (!hasAccess)
            {
                // Reached only when the user is not an authenticated administrator.
                string key = context.Request.QueryString["accessKey"];
                if (!String.IsNullOrWhiteSpace(key))
                {
                    if (IsValidAccessKey(key))
                    {
						usingAccessKey = true;
                        hasAccess = true;
                    }
                }
            }

            if (!hasAccess)
            {
                // Callers return on false, but the response has already ended here with 401, so
                // handlers write nothing more.
                context.Response.StatusCode = 401;
                context.Response.End();
            }

            return hasAccess;
        }

        internal static string Format(MapKeyToExpandoObjectBase dico, IList<KeyValuePair<string, object>> kvps, ZalviRo.Server.Metrics.Formatting format, bool usingAccessKey)
        {
			// Checked before formatting, so a caller using a key gets an exception and no output
			// in this format.
			if (format == ZalviRo.Server.Metrics.Formatting.ExecSql && usingAccessKey)
				throw new Exception("The ExecSql format is not allowed when this endpoint is accessed with an Access Key. The user has to be authenticated and member of an administrator ZalviRo group to be able to use this format");
            return dico.Format(format, kvps);
        }

		// wrapper to avoid changing all code
		internal static string Format(MapKeyToExpandoObjectBase dico, ZalviRo.Server.Metrics.Formatting format, bool usingAccessKey)
		{
			return Format(dico, dico.MapKeyToValue.ToList(), format, usingAccessKey);
		}

        static bool IsValidAccessKey(string key)
        {
            string secureKey = GetAccessKey();

            // A missing configured key yields null, and blank keys never reach this point, so no
            // key matches when none is configured.
            return key == secureKey;
        }

        static string GetAccessKey()
        {
            string sValue = Global.MetricsAccessKey;

            if (String.IsNullOrWhiteSpace(sValue))
                return null;

            // Machine scope means the stored value must have been protected on the same machine.
            EncryptDecryptPassword enc = new EncryptDecryptPassword(DataProtectionScope.LocalMachine);
            enc.AdditionalEntropy = _entropy;
            string result = enc.Decrypt(sValue).ToNonSecureString();

            return result;
        }
    }
}
