using ZalviRo.MS.OData.Metadata;
using Microsoft.Data.Edm;
using Microsoft.Data.OData.Query;
using System;
using System.Linq;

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
        protected abstract Model GetModel(Uri uri);
        protected abstract IEdmModel GetEdmModel(Uri uri);

        /// <summary>
        /// The context supplies the application path used to work out how many leading URI segments
        /// to skip.
        /// </summary>
        public ProviderImplHelper(IContext context)
        {
            _context = context;
        }

        // Function retrieves the extra applicationPath extra segments. It's
        //    used to strip the service uri to only its root path.
        //    For example, "localhost\OData\MT\ODataService", the extra
        //    application path "OData\MT" will be retrieved.
        protected int GetNumberOfExtraSegments(Uri uri)
        {
            // Stat the application from the service root
            string[] uriRootSegments = _context.ApplicationPath.Split(new char[] { '/' },
                StringSplitOptions.RemoveEmptyEntries);
            var numberOfExtraSegments = 0;
            foreach (string segment in uriRootSegments)
            {
                numberOfExtraSegments++;
            }
            return numberOfExtraSegments;
        }

        //
        // Returned the extracted format of the service uri, an example would
        //   be
        //     localhost/OData/ODataProviderClass/[Namespace]/[EntityName]
        //
        private void ParseUri(Uri uri, Uri rootUrl)
        {
            Model model = null;
            try
            {
                var parser = new ODataUriParser(model.EdmModel, rootUrl);
                var p = parser.ParsePath(uri);
            }
            catch (Exception e)
            {
            }
        }
    }
}
