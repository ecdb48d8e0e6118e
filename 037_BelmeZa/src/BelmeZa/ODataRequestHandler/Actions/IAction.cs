/*
 * Disposable unit of work run against the current HTTP context.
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
