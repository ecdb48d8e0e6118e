using System.Web;
using System.Web.Compilation;
using System.Web.Routing;

namespace ZalviRo.Web.Routing
{
  // Default Mvc Routehandler is not able to route for other than webforms and mvc :-(
  public class HttpRouteHandler : IRouteHandler
  {
    private string _virtualPath;

    public HttpRouteHandler(string virtualPath)
    {
      _virtualPath = virtualPath;
    }
    /// <summary>
    /// Compiles or reuses the page at the virtual path and returns it as the handler, which lets
    /// routes target handler pages that are neither web forms nor MVC.
    /// </summary>
    public IHttpHandler GetHttpHandler(RequestContext requestContext)
    {
      return
        (IHttpHandler)
        BuildManager.CreateInstanceFromVirtualPath(this._virtualPath, typeof(IHttpHandler));
    }
  }
}
