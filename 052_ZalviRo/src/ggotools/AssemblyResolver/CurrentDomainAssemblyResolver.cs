/*
 * Finds assemblies the runtime cannot locate by hooking the current AppDomain's AssemblyResolve
 * event and scanning set folders for matching files. The abstract class holds the search loop and
 * the event registration. A subclass supplies the name filter, the folder and mask entries, and
 * the flag that says whether initialization already happened. The base constructor registers the
 * handler through these overrides before the subclass constructor body runs, so the subclass
 * stores its settings afterwards, and the handler reads them on each failed load. Dispose removes
 * the handler.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZalviRo.ggotools.AssemblyResolver //17_09_06
{
    public abstract class CurrentDomainAssemblyResolver : IDisposable
    {
        private IAssemblyLoader iAssemblyLoader;
        /// <summary>
        /// True when getInitialized reported an earlier initialization during construction; then no
        /// handler is registered and the subclass keeps no settings.
        /// </summary>
        protected bool wasInitialized = false;

        protected abstract bool getInitialized();
        protected abstract void setInitialized(bool b);
        protected abstract Boolean searchForThisAssembly(String name);

        protected abstract SearchInfos[] getSearchInfos();

        public class SearchInfos
        {
            public String Path { get; set; }
            public String Mask { get; set; }
            /// <summary>
            /// When true, a file matches on simple name alone; otherwise its full display name must
            /// equal the requested one exactly.
            /// </summary>
            public Boolean IgnoreVersion { get; set; }
        }

        public Boolean IgnoreFileNotFoundExceptions { get; set; }
        public Boolean TraceSearchedAssemblies { get; set; }
        public Boolean TraceDetails { get; set; }

        private static class NativeMethods
        {
            [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, EntryPoint = "OutputDebugStringW", SetLastError = true, ExactSpelling = true)]
            public static extern void OutputDebugString(string s);
        }

        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (TraceSearchedAssemblies) NativeMethods.OutputDebugString("Missing assembly: " + args.Name + Environment.NewLine);

            // Folders are scanned only for requests that pass the subclass filter; returning null
            // lets the load fail or lets other handlers try.
            if (!searchForThisAssembly(args.Name)) return null;

            String assemblyName = args.Name.Split(',')[0].Trim();

            SearchInfos[] Si = getSearchInfos();

            foreach (SearchInfos si in Si)
            {
                try
                {
                    // A missing folder or denied access skips only this search entry, through the
                    // outer catches.
                    String[] filenames = Directory.GetFiles(si.Path, si.Mask);

                    foreach (String filename in filenames)
                    {
                        String assemblyFileNameOnly = Path.GetFileName(filename);

                        // The filter used on the request is applied again to each file name, so
                        // files the mask matched but the filter rejects are not loaded.
                        if (!searchForThisAssembly(assemblyFileNameOnly))
                        {
                            continue;
                        }

                        AssemblyName reqAssemblyName = new AssemblyName(args.Name);
                        String reqName = reqAssemblyName.Name;

                        try
                        {
                            // Each candidate is loaded before its name is compared, so files that
                            // pass the filter are loaded even when they do not match.
                            Assembly assembly = iAssemblyLoader.LoadAssembly(filename);
                            // From here reqAssemblyName holds the loaded file's identity, which
                            // the checks below compare with the request.
                            reqAssemblyName = assembly.GetName();

                            if (TraceSearchedAssemblies && TraceDetails) NativeMethods.OutputDebugString("compare [" + reqAssemblyName + "] to [" + assembly.GetName() + "]");

                            if (si.IgnoreVersion)
                            {
                                if (reqAssemblyName.Name == assemblyName)
                                {
                                    NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");
                                    return assembly;
                                }
                            }
                            else
                            {
                                if (reqAssemblyName.FullName == args.Name)
                                {
                                    if (TraceSearchedAssemblies && TraceDetails) NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");
                                    return assembly;
                                }
                            }
                        }
                        catch (BadImageFormatException ex)
                        {
                            // A file that is not a loadable assembly is skipped, and the next
                            // candidate is tried.
                            ex = ex;
                        }
                        catch (FileNotFoundException ex)
                        {
                            ex = ex;
                            // Unless ignored, the exception leaves the handler, because the outer
                            // catches handle only missing folders and denied access.
                            if (!IgnoreFileNotFoundExceptions) throw;
                        }
                    }
                }
                catch (DirectoryNotFoundException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            if (TraceSearchedAssemblies && TraceDetails) NativeMethods.OutputDebugString("*** DID NOT FIND [" + args.Name + "] ***");
            return null;
        }

        /// <summary>
        /// Set only when this instance registered the handler, so Dispose removes it only in that
        /// case.
        /// </summary>
        bool resolverAdded = false; // 20_01_24

        public CurrentDomainAssemblyResolver()
        {
            initialize(null);
        }

        public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader) // 20_01_24
        {
            initialize(iAssemblyLoader);
        }

        private void initialize(IAssemblyLoader iAssemblyLoader)
        {
            // For SimpleCurrentDomainAssemblyResolver the flag is an instance field that is still
            // false here, since field initializers run before the base constructor, so each
            // instance registers its own handler.
            wasInitialized = getInitialized();

            if (!wasInitialized)
            {
                setInitialized(true);

                // A null loader falls back to Assembly.LoadFrom through DefaultAssemblyLoader.
                if (iAssemblyLoader == null) iAssemblyLoader = new DefaultAssemblyLoader(); // 20_01_24
                this.iAssemblyLoader = iAssemblyLoader;

                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                resolverAdded = true;
            }
        }

        public virtual void Dispose()
        {
            try
            {
                // A new delegate for the same method on the same instance compares equal to the
                // registered one, so -= removes it; any failure here is swallowed.
                if (resolverAdded) AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            }
            catch (Exception) { }
        }
    }

    public class SimpleCurrentDomainAssemblyResolver : CurrentDomainAssemblyResolver
    {
        private SearchInfos[] searchInfos;
        private String[] assemblyNameStartStrings;
        private bool initialized = false;

        public SimpleCurrentDomainAssemblyResolver(String path, String mask, String assemblyNameStartString, bool ignoreVersion = false)
        {
            initialize(path, mask, assemblyNameStartString, ignoreVersion);
        }

        public SimpleCurrentDomainAssemblyResolver(SearchInfos[] searchInfos, String[] assemblyNameStartStrings, bool ignoreVersion = false)
        {
            initialize(searchInfos, assemblyNameStartStrings, ignoreVersion);
        }

        public SimpleCurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader, SearchInfos[] searchInfos, String[] assemblyNameStartStrings, bool ignoreVersion = false) : base(iAssemblyLoader) // 20_01_24
        {
            initialize(searchInfos, assemblyNameStartStrings, ignoreVersion);
        }

        private void initialize(String path, String mask, String assemblyNameStartString, bool ignoreVersion = false)
        {
            // The single path and mask become one search entry, which takes the ignoreVersion
            // flag.
            if (!wasInitialized) initialize(new SearchInfos[] { new SearchInfos() { Path = path, Mask = mask, IgnoreVersion = ignoreVersion } }
                                            , new string[] { assemblyNameStartString.ToLower() }
                                            , ignoreVersion);
        }

        private void initialize(SearchInfos[] searchInfos, String[] assemblyNameStartStrings, bool ignoreVersion)
        {
            if (!wasInitialized)
            {
                this.searchInfos = searchInfos;
                this.assemblyNameStartStrings = new String[assemblyNameStartStrings.Length];
                // Prefixes are stored in lower case, so that searchForThisAssembly, which
                // lower-cases the name, matches in any case; every entry must be non-null.
                for (int i = 0; i < assemblyNameStartStrings.Length; i++) this.assemblyNameStartStrings[i] = assemblyNameStartStrings[i].ToLower();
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

        protected override Boolean searchForThisAssembly(String name)
        {
            String lower = name.ToLower();

            foreach (String s in assemblyNameStartStrings)
                if (lower.StartsWith(s)) return true;

            return false;
        }

        protected override SearchInfos[] getSearchInfos()
        {
            return searchInfos;
        }
    }
}
