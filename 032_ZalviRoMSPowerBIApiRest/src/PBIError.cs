using System;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    /// <summary>
    /// The error text the service (or the sign-in service) sends in the body of a failed answer:
    /// {"error":{"code":..,"message":..}} or {"error":"..","error_description":".."}.
    /// </summary>
    internal class PBIError
    {
        public string Code { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Message) ? Code : Code + ": " + Message;
        }

        /// <summary>
        /// Finds the WebException in ex or its inner exceptions and reads its answer body. Returns
        /// null when there is no answer or its body is empty.
        /// </summary>
        public static PBIError FromException(Exception ex, out WebException webEx)
        {
            webEx = null;
            for (var e = ex; e != null && webEx == null; e = e.InnerException)
                webEx = e as WebException;
            if (webEx == null || webEx.Response == null)
                return null;

            string body;
            try
            {
                using (var reader = new StreamReader(webEx.Response.GetResponseStream()))
                    body = reader.ReadToEnd();
            }
            catch (Exception)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(body))
                return null;

            try
            {
                var error = JObject.Parse(body)["error"];
                if (error is JObject)
                    return new PBIError { Code = (string)error["code"], Message = (string)error["message"] };
                if (error != null)
                    return new PBIError { Code = (string)error, Message = (string)JObject.Parse(body)["error_description"] };
            }
            catch (Exception)
            {
            }
            return new PBIError { Code = body.Trim() };
        }
    }
}
