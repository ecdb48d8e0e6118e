/*
 * Contract for the object that processes one OData request against the current HTTP context.
 */
using System.Web;
using ZalviRo.MS.OData.Data;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using BelmeZa.ODataRequestHandler.Actions;
using BelmeZa.Leo;

namespace BelmeZa.ODataRequestHandler
{
    public interface IHandler
    {
        void ProcessRequest(HttpContext context);
    }
}
