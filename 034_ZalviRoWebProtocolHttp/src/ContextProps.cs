/*
 * Wraps an HttpContext and answers integer-keyed lookups for two request values, the browser name
 * and the HTTP method, so authenticators read the request only through IContextProps.
 */
using System.Web ;

namespace ZalviRo.Web.Protocol.Http
{
	internal class ContextProps: IContextProps
	{
        private HttpContext context;

        public ContextProps(HttpContext context)
        {
            this.context = context;
        }

        public object GetProp(int key)
        {
            switch (key)
            {
                case IContextProps.ContextPropsKeys.HttpContext_Request_Browser_Browser:
                    return context.Request.Browser.Browser;
                case IContextProps.ContextPropsKeys.HttpContext_Request_HttpMethod:
                    return context.Request.HttpMethod;
            }


            // Any key not matched above yields null rather than an exception.
            return null;

        }

	}
}
