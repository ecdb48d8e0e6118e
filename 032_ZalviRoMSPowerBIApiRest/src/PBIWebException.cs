/*
 * Wraps failures that carry a parsed error payload in a WebException subclass whose message
 * appends that payload's text.
 */
using System;
using System.Net;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    public class PBIWebException : WebException
    {
        public PBIWebException(string message, Exception innerException, WebExceptionStatus status, WebResponse response) : base(message, innerException, status, response)
        {
        }

        public PBIWebException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// When PBIError.FromException returns a message, builds a PBIWebException that keeps the
        /// WebException's status and response and uses it, or else the original, as the inner
        /// exception. Otherwise the original exception is returned unchanged.
        /// </summary>
        public static Exception CheckException(Exception ex)
        {
            WebException weberEx;
            var jMessage = PBIError.FromException(ex, out weberEx);
            if (jMessage != null)
            {
                var innerEx = (weberEx != null) ? (Exception) weberEx : (Exception) ex;
                return new PBIWebException(ex.Message + " ("+ jMessage.ToString()+")", innerEx, weberEx.Status, weberEx.Response);
            }
            return ex;
        }

        
    }
}
