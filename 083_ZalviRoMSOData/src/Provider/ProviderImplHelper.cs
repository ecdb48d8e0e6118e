/*
 * Holds a namespace and entity name pair, and gives providers an abstract base that keeps the
 * request context and leaves model lookup for each URI to subclasses.
 */
using ZalviRo.MS.OData.Metadata;
using Microsoft.Data.Edm;
using Microsoft.Data.OData.Query;
using System;

namespace ZalviRo.MS.OData.Provider
{
    public class NameSpaceAndEntityName : INameSpaceAndEntityName
    {
        public string NameSpace { get; set; }
        public string EntityName { get; set; }
    }

    public abstract class ProviderImplHelper
    {
        protected IContext _context;
        public ProviderImplHelper(IContext context)
        {
            this._context = context;
        }

        protected int GetNumberOfExtraSegments(Uri uri)
        {
            // Counts the non-empty segments of the context's application path, e.g. "/app/odata/"
            // gives 2; the result depends only on that path, not on uri.
            var segmentsCount = _context.ApplicationPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).Length;
            return segmentsCount;
        }

        /// <summary>
        /// Subclasses supply both the internal Model and its EDM form for a given request URI.
        /// </summary>
        protected abstract Model GetModel(Uri uri);
        protected abstract IEdmModel GetEdmModel(Uri uri);

        private void ParseUri(Uri uri, Uri rootUrl)
        {
            Model model = null;

            ODataUriParser parser = null;
            try
            {
                parser = new ODataUriParser(model.EdmModel, rootUrl);
                parser.ParsePath(uri);

            }
            catch (Exception)
            {
            }
        }
    }
}
