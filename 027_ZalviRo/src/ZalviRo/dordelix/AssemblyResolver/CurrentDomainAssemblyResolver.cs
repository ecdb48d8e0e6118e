/*
 * Hooks AppDomain.CurrentDomain.AssemblyResolve so that assemblies the runtime cannot find are
 * looked up in configured folders. The abstract base owns the handler: it asks the subclass
 * whether a name is of interest, lists the files in each SearchInfos folder that match its mask,
 * loads candidates through an IAssemblyLoader and compares their names.
 * SimpleCurrentDomainAssemblyResolver supplies the folders and a case-insensitive name-prefix
 * filter. Dispose detaches the handler again.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZalviRo.dordelix.AssemblyResolver
{
    public abstract class CurrentDomainAssemblyResolver : IDisposable
    {
        private IAssemblyLoader iAssemblyLoader;
        private bool resolverAdded;
        protected bool wasInitialized;

        protected abstract bool getInitialized();
        protected abstract void setInitialized(bool b);
        protected abstract bool searchForThisAssembly(string name);
        protected abstract SearchInfos[] getSearchInfos();

        public bool IgnoreFileNotFoundExceptions { get; set; }
        public bool TraceSearchedAssemblies { get; set; }
        public bool TraceDetails { get; set; }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (TraceSearchedAssemblies)
                NativeMethods.OutputDebugString("Missing assembly: " + args.Name + System.Environment.NewLine);

            if (!searchForThisAssembly(args.Name))
                return null;

            string requestedName = args.Name.Split(new char[] { ',' })[0].Trim();

            foreach (SearchInfos searchInfo in getSearchInfos())
            {
                string[] files;
                try
                {
                    files = Directory.GetFiles(searchInfo.Path, searchInfo.Mask);
                }
                catch (DirectoryNotFoundException)
                {
                    // A missing or unreadable folder is skipped, and the next one is searched.
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
                foreach (string file in files)
                {
                    string fileName = Path.GetFileName(file);
                    // File names go through the same filter as the requested name, so only files
                    // starting with an accepted prefix are loaded.
                    if (!searchForThisAssembly(fileName))
                        continue;

                    AssemblyName assemblyName = new AssemblyName(args.Name);
                    try
                    {
                        // Every candidate is loaded before its name is compared, so files that
                        // pass the filter are loaded even when they do not match.
                        Assembly assembly = iAssemblyLoader.LoadAssembly(file);
                        assemblyName = assembly.GetName();

                        if (TraceSearchedAssemblies && TraceDetails)
                            NativeMethods.OutputDebugString("compare [" + assemblyName + "] to [" + assembly.GetName() + "]");

                        if (searchInfo.IgnoreVersion)
                        {
                            if (assemblyName.Name == requestedName)
                            {
                                NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");
                                return assembly;
                            }
                        }
                        else if (assemblyName.FullName == args.Name)
                        {
                            if (TraceSearchedAssemblies && TraceDetails)
                                NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");

                            return assembly;
                        }
                    }
                    catch (BadImageFormatException)
                    {
                        // not a .NET assembly
                    }
                    catch (FileNotFoundException)
                    {
                        // A FileNotFoundException is rethrown unless IgnoreFileNotFoundExceptions
                        // is set. Exceptions other than BadImageFormatException also leave the
                        // handler.
                        if (!IgnoreFileNotFoundExceptions)
                            throw;
                    }
                }
            }

            if (TraceSearchedAssemblies && TraceDetails)
                NativeMethods.OutputDebugString("*** DID NOT FIND [" + args.Name + "] ***");

            // Returning null leaves the assembly unresolved by this handler.
            return null;
        }

        public CurrentDomainAssemblyResolver()
        {
            initialize(null);
        }

        public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader)
        {
            initialize(iAssemblyLoader);
        }

        /// <summary>
        /// Runs from the base constructor, before the subclass constructor body, so getInitialized
        /// and setInitialized see subclass fields at their defaults. The handler is attached here,
        /// before the subclass has stored its search settings. A null loader is replaced by
        /// DefaultAssemblyLoader.
        /// </summary>
        private void initialize(IAssemblyLoader iAssemblyLoader)
        {
            wasInitialized = getInitialized();
            if (wasInitialized)
                return;

            setInitialized(true);

            if (iAssemblyLoader == null)
                iAssemblyLoader = new DefaultAssemblyLoader();

            this.iAssemblyLoader = iAssemblyLoader;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            resolverAdded = true;
        }

        /// <summary>
        /// Detaches the handler only if this instance attached it, and swallows any exception
        /// raised while detaching.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (resolverAdded)
                    AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }
            catch (Exception)
            {
            }
        }

        public class SearchInfos
        {
            public string Path { get; set; }
            public string Mask { get; set; }
            public bool IgnoreVersion { get; set; }
        }

        private static class NativeMethods
        {
            /// <summary>
            /// Sends text to an attached debugger through OutputDebugStringW.
            /// </summary>
            [DllImport("kernel32", EntryPoint = "OutputDebugStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public static extern void OutputDebugString(string s);
        }
    }

    /// <summary>
    /// Because initialized is a per-instance field that starts false, each new instance attaches
    /// its own handler and stores its own settings.
    /// </summary>
    public class SimpleCurrentDomainAssemblyResolver : CurrentDomainAssemblyResolver
    {
        private bool initialized;
        private SearchInfos[] searchInfos;
        private string[] assemblyNameStartStrings;

        public SimpleCurrentDomainAssemblyResolver(string path, string mask, string assemblyNameStartString, bool ignoreVersion = false)
        {
            initialize(path, mask, assemblyNameStartString, ignoreVersion);
        }

        public SimpleCurrentDomainAssemblyResolver(SearchInfos[] searchInfos, string[] assemblyNameStartStrings, bool ignoreVersion = false)
        {
            initialize(searchInfos, assemblyNameStartStrings, ignoreVersion);
        }

        public SimpleCurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader, SearchInfos[] searchInfos, string[] assemblyNameStartStrings, bool ignoreVersion = false)
            : base(iAssemblyLoader)
        {
            initialize(searchInfos, assemblyNameStartStrings, ignoreVersion);
        }

        /// <summary>
        /// The single-folder form wraps path and mask in one SearchInfos entry that carries
        /// ignoreVersion.
        /// </summary>
        private void initialize(string path, string mask, string assemblyNameStartString, bool ignoreVersion = false)
        {
            if (wasInitialized)
                return;

            initialize(new SearchInfos[] { new SearchInfos() { Path = path, Mask = mask, IgnoreVersion = ignoreVersion } },
                new string[] { assemblyNameStartString.ToLower() },
                ignoreVersion);
        }

        /// <summary>
        /// Start strings are stored lowercased to match the lowercased names in
        /// searchForThisAssembly. Version handling comes from each SearchInfos entry's
        /// IgnoreVersion.
        /// </summary>
        private void initialize(SearchInfos[] searchInfos, string[] assemblyNameStartStrings, bool ignoreVersion)
        {
            if (wasInitialized)
                return;

            this.searchInfos = searchInfos;
            this.assemblyNameStartStrings = new string[assemblyNameStartStrings.Length];
            for (int index = 0; index < assemblyNameStartStrings.Length; index++)
            {
                this.assemblyNameStartStrings[index] = assemblyNameStartStrings[index].ToLower();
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
        /// Case-insensitive prefix test. With start string zalviro, ZalviRo.X.dll matches and
        /// Other.dll does not, and an empty start string matches every name.
        /// </summary>
        protected override bool searchForThisAssembly(string name)
        {
            string lowerName = name.ToLower();
            foreach (string startString in assemblyNameStartStrings)
            {
                if (lowerName.StartsWith(startString))
                    return true;
            }

            return false;
        }

        protected override SearchInfos[] getSearchInfos()
        {
            return searchInfos;
        }
    }
}
