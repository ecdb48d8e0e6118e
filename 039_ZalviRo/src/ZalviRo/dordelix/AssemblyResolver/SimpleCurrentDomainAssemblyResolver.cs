// ReSharper disable InconsistentNaming
namespace ZalviRo.dordelix.AssemblyResolver
{

    /// <summary>
    /// Accepts a request when its lowered name starts with one of the stored prefixes, and searches
    /// a fixed list of directory and mask pairs set at construction.
    /// </summary>
    public class SimpleCurrentDomainAssemblyResolver : CurrentDomainAssemblyResolver
    {

        // v2
        private bool initialized = false;

        private SearchInfos[] searchInfos;
        private string[] assemblyNameStartStrings;

        /// <summary>
        /// A null assemblyNameStartString throws a NullReferenceException from ToLower.
        /// </summary>
        public SimpleCurrentDomainAssemblyResolver(
            string path
            , string mask
            , string assemblyNameStartString
            )
        {
            initialize(
                path
                , mask
                , assemblyNameStartString
                );
        }

        public SimpleCurrentDomainAssemblyResolver(
            SearchInfos[] searchInfos
            , string[] assemblyNameStartStrings
            )
        {
            initialize(
                searchInfos
                , assemblyNameStartStrings
                );
        }

        /// <summary>
        /// The base constructor hooks the handler with this loader before this body stores the
        /// lists.
        /// </summary>
        public SimpleCurrentDomainAssemblyResolver(
            IAssemblyLoader iAssemblyLoader
            , SearchInfos[] searchInfos
            , string[] assemblyNameStartStrings
            ) : base(iAssemblyLoader)
        {
            initialize(
                searchInfos
                , assemblyNameStartStrings
                );
        }

        private void initialize(
            string path
            , string mask
            , string assemblyNameStartString
            )
        {
            // wasInitialized was set by the base constructor; when it is true no handler was
            // hooked, so the lists stay null.
            if (!wasInitialized)
            {
                initialize(
                    new SearchInfos[]
                        {
                            new SearchInfos()
                            {
                                Path = path
                                , Mask = mask
                            }
                        }
                    , new string[] { assemblyNameStartString.ToLower() }
                );
            }
        }
        private void initialize(
             SearchInfos[] searchInfos
            , string[] assemblyNameStartStrings
            )
        {
            if (!wasInitialized)
            {
                this.searchInfos = searchInfos;
                // The prefixes are copied into a new lowered array, but searchInfos keeps the
                // caller's array reference, so later edits to that array change the search.
                this.assemblyNameStartStrings = new string[assemblyNameStartStrings.Length];
                // convert to lowe to do safe comparision afterward
                for (int i = 0; i < assemblyNameStartStrings.Length; i++)
                {
                    this.assemblyNameStartStrings[i] = assemblyNameStartStrings[i].ToLower();
                }
            }
        }


        /// <summary>
        /// The flag is an instance field that starts false, so each new instance hooks its own
        /// handler.
        /// </summary>
        protected override bool getInitialized()
        {
            return initialized;
        }

        protected override void setInitialized(bool b)
        {
            initialized = b;
        }

        protected override bool searchForThisAssembly(string name)
        {
            string lowername = name.ToLower();
            foreach (var s in assemblyNameStartStrings)
            {
                if (lowername.StartsWith(s))
                {
                    return true;
                }
            }
            return false;
        }

        protected override SearchInfos[] getSearchInfos()
        {
            return searchInfos;
        }
    }
}
