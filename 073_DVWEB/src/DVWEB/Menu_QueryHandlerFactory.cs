/*
 * Chooses the menu query handler per request. If the application's known-sessions map reports a
 * new session, it uses Menus_QueryWithRWSState; otherwise it uses Menus_Query.
 */
using System.Web;

namespace DVWEB
{
    public class Menu_QueryHandlerFactory : IHttpHandlerFactory
    {
		public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
		{
			IHttpHandler handler;
			Global app = (Global)context.ApplicationInstance;
			if (app.GetKnownSessionsMap().IsNewSession(context))
			{
				handler = new Menus_QueryWithRWSState();
			}
			else
			{
				handler = new Menus_Query();
			}

			return handler;
		}

        /// <summary>
        /// A new handler is created for each request, so the factory has nothing to reuse or
        /// release.
        /// </summary>
        public bool IsReusable { get { return false; } }

        public void ReleaseHandler(IHttpHandler handler)
        {
        }
    }
}
