/*
 * Gives the OData provider the request's application path and looks up entity type information for
 * a namespace in the global schemas.
 */
using System.Collections.Generic;
using System.Web;
using ZalviRo.RENRINO.Vem.Client;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.Core;
using ZalviRo.MS.OData.Model;
using PROJECTLib;
using BelmeZa;

namespace BelmeZa.Provider
{
	/// <summary>
	/// Call implementations of the IQueryObject interface.
	/// </summary>
	public class Context : ZalviRo.MS.OData.Provider.IContext
	{
		private HttpContext _context;
		public Context(HttpContext context)
		{
			_context = context;
		}
		public string ApplicationPath
		{
			get
			{
				return _context.Request.ApplicationPath;
			}
		}
		public IList<IEntityTypeInfo> LookupEntityTypeInfo(string nameSpace)
		{
			// The result is whatever the shared schema store returns; nothing is cached or
			// filtered per request.
			var eti = Global.GlobalData.Schemas.GetEntitiesTypeInfo(nameSpace);
			return eti;
		}
	}
}
