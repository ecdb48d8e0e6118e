/*
 * Gives the OData provider the web application's path from the current HTTP request, and looks up
 * entity type information for a namespace in the global schema data.
 */
using ZalviRo.MS.OData.Metadata;
using System.Collections.Generic;
using System.Web;

namespace BelmeZa.Provider
{
    public class Context : ZalviRo.MS.OData.Provider.IContext
    {
        public Context(HttpContext context)
        {
            _context = context;
        }

        public string ApplicationPath
        {
            get { return _context.Request.ApplicationPath; }
        }

        public IList<IEntityTypeInfo> LookupEntityTypeInfo(string nameSpace)
        {
            return BelmeZa.Global.GlobalData.Schemas.GetEntitiesTypeInfo(nameSpace);
        }

        private HttpContext _context;
    }
}
