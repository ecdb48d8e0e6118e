/*
 * Base for the results of the OAuth endpoints. It records when it was created, carries error and
 * error_description, turns a set error into an OAuthException, and serializes itself with
 * Json.NET.
 */
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using Newtonsoft.Json;
using System;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Messages
{
    public class OAuthResult : IResult
    {
        /// <summary>
        /// This field is private and exposed through no property, so Json.NET does not serialize
        /// it.
        /// </summary>
        private IResponse _response;

        public OAuthResult(IResponse response)
        {
            _response = response;
            TimeUTC = DateTime.UtcNow;
        }

        public DateTime TimeUTC { get; set; }
        public virtual string error { get; set; }
        public virtual string error_description { get; set; }
        
        /// <summary>
        /// Both throw methods act only when error is set, so the exception's Code is always 400
        /// from GetCode. When there is no error, the call returns without doing anything.
        /// </summary>
        public void ThrowException(string msg = null, OAuthExceptionEnum type = OAuthExceptionEnum.Generic)
        {
            int code = GetCode();
            if (error != null)
            {
                throw new OAuthException(msg, type) { Code = code, Error = error, ErrorDescription = error_description };
            }
        }

        public virtual void ThrowIfFailed(string msg = null)
        {
            int code = GetCode();
            if (error != null)
            {
                throw new OAuthException(msg) { Code = code, Error = error, ErrorDescription = error_description };
            }
        }

        /// <summary>
        /// The status is derived from error alone: a non-null error gives 400 and a null error
        /// gives 200.
        /// </summary>
        private int GetCode()
        {
            if (error != null)
                return 400;
            return 200;
        }

        protected T Clone<T>() where T : Result, new()
        {
            var o = new T();
            o.TimeUTC = TimeUTC;
            o.error = error;
            o.error_description = error_description;
            return o;
        }

        public virtual object Clone()
        {
            return Clone<Result>();
        }

        /// <summary>
        /// ToJson and this ToString overload produce the same Json.NET output. The overload does
        /// not replace object.ToString().
        /// </summary>
        public string ToJson(Formatting formatting = Formatting.Indented)
        {
            return JsonConvert.SerializeObject(this, formatting);
        }

        public string ToString(Formatting formatting = Formatting.Indented)
        {
            return JsonConvert.SerializeObject(this, formatting);
        }
    }
}
