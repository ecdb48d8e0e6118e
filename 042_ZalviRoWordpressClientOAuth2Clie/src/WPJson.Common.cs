/*
 * Shared types for enveloped wp-json replies. WPJsonResponseBody reports the envelope status as
 * its code, and WPJsonResult exposes the REST error fields code and message as error and
 * error_description.
 */
using ZalviRo.Core;
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.wp_json.wp.v2;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client
{
    namespace Apis.wp_json.wp.v2
    {
        public class WPJsonResponseBody<T> : ResponseBody<T> where T : WPJsonResult
        {
            public int status { get; set; }

            public Headers headers { get; set; }

            /// <summary>
            /// The code is the envelope status exactly as sent, so 404 stays 404.
            /// </summary>
            protected override int GetCode()
            {
                return status;
            }

            public class Headers
            {
                public string Location { get; set; }
                public string Allow { get; set; }
            }
        }

        public class WPJsonResult : Messages.Result, Messages.IResult
        {
            public override string error
            {
                get
                {
                    return code;
                }
            }
            public override string error_description
            {
                get
                {
                    return message;
                }
            }
            public string code { get; set; }
            public string message { get; set; }
            public Data data { get; set; }

            /// <summary>
            /// Only data.status decides the outcome: with no data object the status is 200 and
            /// nothing is thrown, even when code is set. For example, data.status 401 throws an
            /// OAuthException with Code 401, Error taken from code and ErrorDescription taken from
            /// message.
            /// </summary>
            public override void ThrowIfFailed(string msg = null)
            {
                // This local variable shadows the code property, which is why the throw below
                // reads this.code.
                int code = GetCode();
                if (200 != code)
                {
                    throw new OAuthException(msg) { Code = code, Error = this.code, ErrorDescription = this.message };
                }
            }

            private int GetCode()
            {
                if (data != null)
                    return data.status;
                return 200;
            }
        }

        public class Data
        {
            public int status { get; set; }
        }
    }
}
