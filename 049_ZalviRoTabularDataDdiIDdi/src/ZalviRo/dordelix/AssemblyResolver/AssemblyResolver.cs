/*
 * Hooks the current AppDomain's AssemblyResolve event so that assemblies the runtime cannot find
 * are looked up in configured folders. The abstract base owns registration, the file search and
 * the match test. A subclass supplies the name filter, the folders with their file masks, and an
 * initialized flag. On each failed load the handler filters the requested name and lists matching
 * files per folder. It applies the same filter to the file names, loads each candidate through the
 * loader, and returns the first one whose full name equals the request. Dispose unsubscribes the
 * handler.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZalviRo.dordelix.AssemblyResolver
{
    public abstract class CurrentDomainAssemblyResolver : IDisposable
    {

        /// <summary>
        /// Loads the candidate files, and defaults to DefaultAssemblyLoader when no loader is
        /// passed.
        /// </summary>
        private IAssemblyLoader iAssemblyLoader;
        /// <summary>
        /// Set only after subscribing, so Dispose removes only a handler that this instance added.
        /// </summary>
        private bool resolverAdded = false;
        /// <summary>
        /// The initialized state as it was before this constructor set it; the derived initialize
        /// methods skip their setup when it is true.
        /// </summary>
        protected bool wasInitialized;

        public CurrentDomainAssemblyResolver()         { initialize(null); }
        public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader)  { initialize(iAssemblyLoader); }
        /// <summary>
        /// Runs from the base constructor, so getInitialized and setInitialized are virtual calls
        /// into the subclass before its constructor body runs; subclass fields with initializers
        /// are already set by then.
        /// </summary>
        private void initialize(IAssemblyLoader iAssemblyLoader)
        {
            this.wasInitialized = getInitialized();
            if (!this.wasInitialized)
            {
                this.setInitialized(true);

                if (iAssemblyLoader == null)
                    iAssemblyLoader = new DefaultAssemblyLoader();
                this.iAssemblyLoader = iAssemblyLoader;
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                this.resolverAdded = true;
            }

        }
        /// <summary>
        /// Errors while unsubscribing are swallowed, so Dispose does not throw.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (resolverAdded)
                    AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }
            catch (Exception exc)
            { }
        }

        /// <summary>
        /// When false, a FileNotFoundException from loading a candidate is rethrown out of the
        /// resolve handler.
        /// </summary>
        public bool IgnoreFileNotFoundExceptions { get; set; }
        /// <summary>
        /// Writes through OutputDebugString; TraceDetails adds the compare and result lines, and it
        /// only has an effect together with this flag.
        /// </summary>
        public bool TraceSearchedAssemblies { get; set; }
        public bool TraceDetails { get; set; }

        protected abstract bool getInitialized();
        protected abstract void setInitialized(bool b);
        protected abstract bool searchForThisAssembly(string name);
        protected abstract SearchInfos[] getSearchInfos();

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (TraceSearchedAssemblies)
                NativeMethods.OutputDebugString("Missing assembly: " + args.Name + Environment.NewLine);


            // Returning null leaves the request unresolved by this handler, so names outside the
            // subclass filter cost no disk access.
            if (!searchForThisAssembly(args.Name))
                return null;

      


            SearchInfos[] searchInfos = getSearchInfos();
            foreach (SearchInfos searchInfo in searchInfos) 
            { 

                try
                {
                    String[] dllPaths;
                    // Mask is a file pattern passed to Directory.GetFiles. A missing folder throws
                    // DirectoryNotFoundException, which is caught below so the next folder is
                    // still searched.
                    dllPaths = Directory.GetFiles(searchInfo.Path, searchInfo.Mask);
                    foreach (string dllPath in dllPaths)
                    {
                        string fileNameString = Path.GetFileName(dllPath);
                        if (!searchForThisAssembly(fileNameString))
                        {
                            continue;
                        }
                        // Parsing args.Name fails with an exception on a malformed name; that
                        // escapes the handler.
                        AssemblyName assemblyName = new AssemblyName(args.Name);
                        string askedForFileName = assemblyName.Name;

                        // Try assembly
                        try
                        {
                            // Every file that passes the filter is loaded before its name is
                            // compared, so files other than the requested one can end up loaded
                            // into the domain.
                            Assembly assembly = iAssemblyLoader.LoadAssembly(dllPath);
                          

                            assemblyName = assembly.GetName();

                            if (TraceSearchedAssemblies && TraceDetails)
                                NativeMethods.OutputDebugString("compare [" + assemblyName + "] to [" + assembly.GetName() + ("]"));

                            // The full-name comparison is exact and case-sensitive, so a file with
                            // another version or public key token is passed over and the search
                            // goes on.
                            if (assemblyName.FullName == args.Name) // ok we found the one assembly which we wanted
                            {
                                if ((TraceSearchedAssemblies) && TraceDetails)
                                    NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");

                                return assembly;

                            }
                        }
                        catch(BadImageFormatException exc)
                        {
                            // just catch this one 
                        }
                        catch (FileNotFoundException exc)
                        {
                            /* This happens when the assembly could not be found but we cannot fix this anyway
                             * Simple remember to always handle this exception */
                            if (!this.IgnoreFileNotFoundExceptions) 
                                throw;
                        }
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    // A missing or unreadable folder is skipped, and the next one is searched.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            if ((TraceSearchedAssemblies) && TraceDetails)
                NativeMethods.OutputDebugString("*** DID NOT FIND [" + args.Name + "] ***");
            // Null tells the runtime that this handler found nothing.
            return null;
        }


        /// <summary>
        /// One folder to search together with the file pattern for it.
        /// </summary>
        public class SearchInfos
        {
            public string Path { get; set; }
            public string Mask { get; set; }
        }

        /// <summary>
        /// Native method helpers.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("kernel32", EntryPoint = "OutputDebugStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern void OutputDebugString(string s);
        }



    }

    /// <summary>
    /// A resolver driven by fixed lists: it searches the given folders and accepts names that
    /// start, ignoring case, with any of the given prefixes.
    /// </summary>
    public class SimpleCurrentDomainAssemblyResolver : CurrentDomainAssemblyResolver
    {

        private SearchInfos[] searchInfos;
        private String[] assemblyNameStartStrings;
        /// <summary>
        /// Still false when the base constructor reads it, so each new instance subscribes its own
        /// handler.
        /// </summary>
        private Boolean initialized = false;

        public SimpleCurrentDomainAssemblyResolver(String path, String mask, String assemblyNameStartString) : base()
        { initialize(path, mask, assemblyNameStartString); }

        public SimpleCurrentDomainAssemblyResolver(SearchInfos[] searchInfos, String[] assemblyNameStartStrings) : base()
        { initialize(searchInfos, assemblyNameStartStrings); }

        public SimpleCurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader, SearchInfos[] searchInfos, String[] assemblyNameStartStrings) : base(iAssemblyLoader)
        { initialize(searchInfos, assemblyNameStartStrings); }


        /// <summary>
        /// Wraps the single folder and prefix into one-element arrays; a null prefix throws here.
        /// </summary>
        private void initialize(String path, String mask, String assemblyNameStartString)
        {
            if (!this.wasInitialized)
                initialize( new SearchInfos[] { new SearchInfos() { Path = path, Mask = mask } }, 
                            new String[] { assemblyNameStartString.ToLower() });
        }

        private void initialize(SearchInfos[] searchInfos, String[] assemblyNameStartStrings)
        {
            if (!this.wasInitialized)
            {
                this.searchInfos = searchInfos;
                // Copies into a new array, so lowercasing leaves the caller's array unchanged.
                this.assemblyNameStartStrings = new string[assemblyNameStartStrings.Length];
                for (int i = 0; i < assemblyNameStartStrings.Length; i++)
                    this.assemblyNameStartStrings[i] = assemblyNameStartStrings[i].ToLower();
            }
        }

        protected override bool getInitialized() { return this.initialized; }
        protected override void setInitialized(bool b) { this.initialized = b; }

        /// <summary>
        /// An empty prefix list matches nothing, and an empty prefix string matches every name.
        /// </summary>
        protected override bool searchForThisAssembly(String name)
        {
            String lower = name.ToLower();
            foreach (String assemblyNameStartString in this.assemblyNameStartStrings)
                if (lower.StartsWith(assemblyNameStartString))
                    return true;
            return false;
        }

        protected override SearchInfos[] getSearchInfos() { return this.searchInfos; }



    }


}
