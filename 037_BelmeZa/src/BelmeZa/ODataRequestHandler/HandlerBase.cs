/*
 * Base class for OData request handlers. It keeps the URLs and namespace given by the derived
 * handler's constructor. Its helpers read the $skip, $top, $filter, $orderby and $ZalviRoOptions
 * query values from the request. Derived handlers build a list of actions and pass it to
 * ExecuteActions, which executes them in order, rewraps one kind of serialization error with a
 * clearer message, and disposes the actions in a finally block.
 */
using BelmeZa.ODataRequestHandler.Actions;
using System;
using System.Collections.Generic;
using System.Web;

namespace BelmeZa.ODataRequestHandler
{
    public class HandlerBase
    {
        public string NameSpace { get; protected set; }
        public string MenuPath { get; protected set; }
        public string MenuDescription { get; protected set; }
        public int MenuItemId { get; protected set; }

        public HandlerBase(Uri originalUrl, Uri url, string nameSpace, string pathForODataUriParser)
        {
            _originalUrl = originalUrl;
            _url = url;
            NameSpace = nameSpace;
            _pathForODataUriParser = pathForODataUriParser;
        }

        protected int GetSkip(HttpRequest request)
        {
            // adapted from DVBLL.OData.ServiceProxy.DataService.Paging.PagingProvider.cs
            // $skip=48
            var raw = request.QueryString["$skip"];
            if (raw != null)
            {
                // int.Parse throws on a non-numeric or out-of-range value such as "$skip=abc", and
                // that exception reaches the caller.
                return int.Parse(raw);
            }

            return 0;
        }

        protected int GetTop(HttpRequest request)
        {
            // adapted from DVBLL.OData.ServiceProxy.DataService.Paging.PagingProvider.cs
            // $top=24
            var raw = request.QueryString["$top"];
            if (raw != null)
            {
                return int.Parse(raw);
            }

            // A missing $top means no limit, expressed as int.MaxValue rather than through a
            // separate flag.
            return int.MaxValue;
        }
        protected string GetFilter(HttpRequest request)
        {
            // adapted from DVBLL.OData.ServiceProxy.DataService.Paging.PagingProvider.cs
            // $filter=substringof('Is',Address) and not endswith(City,'r')
            return request.QueryString["$filter"];
        }

        protected string GetOrderby(HttpRequest request)
        {
            // adapted from DVBLL.OData.ServiceProxy.DataService.Paging.PagingProvider.cs
            // $orderby=CompanyName desc
            return request.QueryString["$orderby"];
        }

        protected string GetZalviRoOptions(HttpRequest request)
        {
            // adapted from DVBLL.OData.ServiceProxy.DataService.Paging.PagingProvider.cs
            // $ZalviRoOptions="refresh"
            return request.QueryString[ZalviRoOptions.QueryStringName];
        }

        protected void UpdateZalviRoOptions(HttpContext context)
        {
            // A missing parameter yields null, which the parser turns into Options.Zero. An
            // unknown option name throws.
            _zalviroOptions = ZalviRoOptions.FromZalviRoOptionsValue(GetZalviRoOptions(context.Request));
        }

        protected void ExecuteActions(HttpContext context, IList<IAction> actions)
        {
            try
            {
                // Actions run in list order, and an exception stops the remaining ones. The
                // finally block still disposes every action in the list, including those never
                // executed.
                foreach (var action in actions)
                {
                    action.Execute(context);
                }
            }
            catch (ZalviRo.MS.OData.Data.Serialization.SerializationException ex)
            {
                if (ex.Type == ZalviRo.MS.OData.Data.Serialization.SerializationExceptionEnum.SingleValueExpected)
                {
                    // Only SingleValueExpected is rewrapped, keeping the same Type and adding the
                    // request URL and a hint. Other serialization errors are rethrown unchanged
                    // with their stack trace.
                    throw new ZalviRo.MS.OData.Data.Serialization.SerializationException("Too many rows returned by a rows provider when accessing [" + _url.ToString() + "]." + Environment.NewLine + "This usually happens when a 'Zero to One' association has been defined and when the data source returned more than one row." + Environment.NewLine + "For a RENRINO provider, check that the appropriate parameter(s) named [P_ZALVIRO_KEY__xxx] where xxx is the name of the key column(s) have been defined in the target query.", ex.Type);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                foreach (var action in actions)
                {
                    action.Dispose();
                }
            }
        }

        /// <summary>
        /// _originalUrl is the URL as received, while _url may be a rewritten form. Only _url
        /// appears in the rewrapped error message.
        /// </summary>
        protected Uri _originalUrl;
        protected Uri _url;
        protected string _pathForODataUriParser;
        protected ZalviRoOptions _zalviroOptions;
    }
}
