/*
 * Holds the URLs, namespace and menu data that OData handlers share, reads the standard query
 * options from the request, and runs a request's actions in order. Missing $skip and $top fall
 * back to 0 and int.MaxValue, and every action is disposed once execution ends, whether it
 * succeeded or not.
 */
using System;
using ZalviRo.MS.OData;
using BelmeZa.ODataRequestHandler.Actions;
using System.Web;
using ZalviRo.MS.OData.Data.Serialization;
using System.Collections.Generic;

namespace BelmeZa.ODataRequestHandler
{
  public class HandlerBase
  {
    protected Uri _originalUrl;
    protected Uri _url;
    protected string _pathForODataUriParser;

    protected ZalviRoOptions _zalviroOptions;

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
      // A present but non-numeric or out-of-range value makes int.Parse throw; for example,
      // "$skip=abc" raises FormatException.
      string aSkip = request.QueryString["$skip"];
      if (aSkip != null)
      {
        return int.Parse(aSkip);
      }

      return 0;
    }

    protected int GetTop(HttpRequest request)
    {
      string aTop = request.QueryString["$top"];
      if (aTop != null)
      {
        return int.Parse(aTop);
      }

      // int.MaxValue stands for no row limit when $top is absent.
      return int.MaxValue;
    }

    protected string GetFilter(HttpRequest request)
    {
      string result = request.QueryString["$filter"];
      return result;
    }

    protected string GetOrderby(HttpRequest request)
    {
      string result = request.QueryString["$orderby"];
      return result;
    }

    protected string GetZalviRoOptions(HttpRequest request)
    {
      string value = request.QueryString[ZalviRoOptions.QueryStringName];
      return value;
    }

    protected void UpdateZalviRoOptions(HttpContext context)
    {
      // A missing option gives a null string, which parses to Options.Zero; an unknown option name
      // throws because throwOnInvalidOption defaults to true.
      _zalviroOptions = ZalviRoOptions.FromZalviRoOptionsValue(GetZalviRoOptions(context.Request));
    }

    /// <summary>
    /// Executes a list of actions.
    /// </summary>
    /// <param name="context">Context</param>
    /// <param name="actions">Actions to execute. Entries order will be preserved.</param>
    protected void ExecuteActions(HttpContext context, IList<IAction> actions)
    {
      try
      {
        try
        {
          // The loop stops at the first action that throws; later actions are not executed but are
          // still disposed in the finally block.
          foreach (IAction action in actions)
          {
            action.Execute(context);
          }
        }
        catch (SerializationException ex)
        {
          // Only this serialization error is rethrown with an explanatory message naming the URL;
          // any other SerializationException passes through unchanged via throw.
          if (ex.Type == SerializationExceptionEnum.CannotWriteSingleValue)
          {
            string message =
              "Too many rows returned by a rows provider when accessing [" + _url.ToString() + "]." + Environment.NewLine +
              "This usually happens when a 'Zero to One' association has been defined and when the data source returned more than one row." + Environment.NewLine +
              "For a RENRINO provider, check that the appropriate parameter(s) named [P_ZALVIRO_KEY__xxx] where xxx is the name of the key column(s) have been defined in the target query.";

            throw new SerializationException(message, ex.Type);
          }

          throw;
        }
      }
      finally
      {
        // Dispose all actions
        foreach (IAction action in actions)
        {
          action.Dispose();
        }
      }
    }
  }
}
