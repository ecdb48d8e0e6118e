/*
 * Declares a handler that processes one request, given its HTTP context.
 */
using System.Web;

namespace BelmeZa.ODataRequestHandler
{
  public interface IHandler
  {
    void ProcessRequest(HttpContext context);
  } 
}
