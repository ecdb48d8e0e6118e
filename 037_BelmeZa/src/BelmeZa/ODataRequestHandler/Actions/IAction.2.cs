/*
 * Declares a disposable action that runs against a single HTTP request context.
 */
using System;
using System.Web;

namespace BelmeZa.ODataRequestHandler.Actions
{
  public interface IAction : IDisposable
  {
    void Execute(HttpContext context);
  }
}
