/*
 * Resolves assemblies the runtime cannot find by scanning the given folders with file masks,
 * limited to names that begin with the configured prefixes, compared without regard to case. The
 * base constructor calls getInitialized and setInitialized before this class's fields are
 * assigned, so the initialized flag reads false on every new instance and each instance registers
 * its own handler. The constructors then pass their settings to initialize, which stores them only
 * when the base reported the instance as not yet initialized.
 */
using System;

namespace ZalviRo.dordelix.AssemblyResolver
{
    public class SimpleCurrentDomainAssemblyResolver : CurrentDomainAssemblyResolver
    {
        private Boolean initialized;
        private SearchInfos[] searchInfos;
        private String[] assemblyNameStartStrings;

        public SimpleCurrentDomainAssemblyResolver(String path, String mask, String assemblyNameStartString, Boolean ignoreVersion = false)
        {
            this.initialize(path, mask, assemblyNameStartString, ignoreVersion);
        }

        public SimpleCurrentDomainAssemblyResolver(SearchInfos[] searchInfos, String[] assemblyNameStartStrings, Boolean ignoreVersion = false)
        {
            this.initialize(searchInfos, assemblyNameStartStrings, ignoreVersion);
        }

        public SimpleCurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader, SearchInfos[] searchInfos, String[] assemblyNameStartStrings, Boolean ignoreVersion = false) : base(iAssemblyLoader)
        {
            this.initialize(searchInfos, assemblyNameStartStrings, ignoreVersion);
        }

        private void initialize(String path, String mask, String assemblyNameStartString, Boolean ignoreVersion = false)
        {
            if (!wasInitialized)
            {
                // Wraps the single path and mask into one-element arrays. The ignore-version
                // choice travels on the SearchInfos entry, which the base resolver reads for each
                // candidate file.
                this.initialize(new SearchInfos[] { new SearchInfos { Path = path, Mask = mask, IgnoreVersion = ignoreVersion } }, new String[] { assemblyNameStartString.ToLower() }, ignoreVersion);
            }
        }

        private void initialize (SearchInfos[] searchInfos, String[] assemblyNameStartStrings, Boolean ignoreVersion)
        {
            if (!wasInitialized)
            {
                this.searchInfos = searchInfos;
                // Copies the prefixes in lowercase so searchForThisAssembly can compare them
                // against a lowercased name. A null prefix array throws here.
                this.assemblyNameStartStrings = new String[assemblyNameStartStrings.Length];
                for (int i=0; i<assemblyNameStartStrings.Length; i++)
                {
                    this.assemblyNameStartStrings[i] = assemblyNameStartStrings[i].ToLower();
                 }
            }
        }
        protected override bool getInitialized()
        {
            return initialized;
        }

        protected override void setInitialized(bool b)
        {
            initialized = b;
        }

        /// <summary>
        /// With the prefix "zalviro.", both a requested name such as "ZalviRo.Data, Version=..."
        /// and a file name such as "zalviro.data.dll" match. With an empty prefix list nothing
        /// matches, and the base resolver returns null.
        /// </summary>
        protected override bool searchForThisAssembly(string name)
        {
            String lowerName = name.ToLower();
            foreach (var start in assemblyNameStartStrings)
            {
                if (lowerName.StartsWith(start))
                {
                    return true;
                }
            }
            return false;
        }

        protected override SearchInfos[] getSearchInfos()
        {
            return this.searchInfos;
        }
    }
}
