/*
 * For every routed request, compiles or fetches the page or handler at the stored virtual path via
 * BuildManager and returns it as an IHttpHandler.
 */
using System.Web;
using System.Web.Compilation;
using System.Web.Routing;

namespace DVWEB
{
    public class RouteHandler : IRouteHandler
    {
        private readonly string _virtualPath;
        
        public RouteHandler(string virtualPath)
        {
            _virtualPath = virtualPath;
        }
        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return (IHttpHandler)BuildManager.CreateInstanceFromVirtualPath(_virtualPath, typeof(IHttpHandler));

        }
    }
}
