using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZalviRo.dordelix.AssemblyResolver
{
    /// <summary>
    /// Hooks AppDomain.AssemblyResolve unless getInitialized already reports true. Subclasses
    /// supply the name filter and the folders to search.
    /// </summary>
    public abstract class CurrentDomainAssemblyResolver : IDisposable
    {
        private IAssemblyLoader iAssemblyLoader;
        private bool resolverAdded = false;
        protected bool wasInitialized;

        private static class NativeMethods
        {
            [DllImport("kernel32", EntryPoint = "OutputDebugStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern void OutputDebugString(String s);
        }
        public class SearchInfos
        {
            public String Path { get; set; }
            public String Mask { get; set; }
            public Boolean IgnoreVersion { get; set; }
        }

        public Boolean IgnoreFileNotFoundExceptions { get; set; }
        public Boolean TraceSearchedAssemblies { get; set; }
        public Boolean TraceDetails { get; set; }

        protected abstract bool getInitialized();
        protected abstract void setInitialized(bool b);
        protected abstract bool searchForThisAssembly(String name);
        protected abstract SearchInfos[] getSearchInfos();
        /// <summary>
        /// Returns null for names the filter rejects, so the runtime and other handlers can go on
        /// resolving.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve (object sender, ResolveEventArgs args)
        {
            if (TraceSearchedAssemblies)
            {
                NativeMethods.OutputDebugString("Missing assembly: " + args.Name + System.Environment.NewLine);
            }
            if (!searchForThisAssembly(args.Name))
            {
                return null;
            }
            String searchName = args.Name.Split(new[] { ',' })[0].Trim();
            foreach (var searchInfo in getSearchInfos())
            {
                try
                {
                    String[] arrTempAssmbPath = Directory.GetFiles(searchInfo.Path, searchInfo.Mask);

                    /* Loop through the array of DLLs found in the search path */
                    foreach (String strDLLPath in arrTempAssmbPath)
                    {
                        /* Get just the DLL filename */
                        String strTempAssmbName = Path.GetFileName(strDLLPath);

                        // File names pass through the same prefix test as requested names.
                        if (searchForThisAssembly(strTempAssmbName))
                        {
                            /* Instantiate a new AssemblyName object with the string (which was sent in to this event handler */
                            AssemblyName reqAssemblyName = new AssemblyName(args.Name);
                            try
                            {
                                /* Instantiate a new Assembly object and load the DLLs into the current application domain based on the DLL file path */
                                Assembly MyAssembly = iAssemblyLoader.LoadAssembly(strDLLPath);

                                /* Set the reqAssemblyName object to the result for this iteration if the search above */
                                reqAssemblyName = MyAssembly.GetName();
                                if (this.TraceSearchedAssemblies && this.TraceDetails)
                                {
                                    NativeMethods.OutputDebugString("compare [" + reqAssemblyName + "] to [" + MyAssembly.GetName() + "]");
                                }

                                /* Check to see if the search above found the required DLL (i.e.: do the full assembly names (short name, version, 
                                 * public key token, and culture) match? */
                                if (searchInfo.IgnoreVersion)
                                {
                                    if (reqAssemblyName.Name == searchName)
                                    {
                                        {
                                            NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");
                                        }
                                        return MyAssembly;
                                    }
                                }
                                else if (reqAssemblyName.FullName == args.Name)
                                {
                                    if (this.TraceSearchedAssemblies && this.TraceDetails)
                                    {
                                        NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");
                                    }
                                    return MyAssembly;
                                }
                            }
                            catch (BadImageFormatException)
                            {
                                /* NOP - this occurs when the item being loaded is unmanaged code; if exception is not handled then a FileLoadException gets thrown */
                            }
                            catch (FileNotFoundException)
                            {
                                // Unless this is ignored, the exception leaves the resolve
                                // handler.
                                if (!IgnoreFileNotFoundExceptions)
                                {
                                    throw;
                                }
                            }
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
            if (this.TraceSearchedAssemblies && this.TraceDetails)
            {
                NativeMethods.OutputDebugString("*** DID NOT FIND [" + args.Name + "] ***");
            }

            return null;
        }

        public CurrentDomainAssemblyResolver()
        {
            this.initialize(null);
        }

        public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader)
        {
            this.initialize(iAssemblyLoader);
        }

        /// <summary>
        /// Runs inside the base constructor, so derived overrides are called before the derived
        /// constructor body has set its fields.
        /// </summary>
        private void initialize(IAssemblyLoader iAssemblyLoader)
        {
            wasInitialized = getInitialized();
            if (!wasInitialized)
            {
                setInitialized(true);

                if (iAssemblyLoader == null)
                {
                    iAssemblyLoader = new DefaultAssemblyLoader();
                }
                this.iAssemblyLoader = iAssemblyLoader;

                /* Add the event handler for handling UAF */
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                resolverAdded = true;
            }
        }

        /// <summary>
        /// Unhooks only if this instance hooked the event. A new delegate for the same target and
        /// method compares equal, so removing it works. Errors are swallowed.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (resolverAdded)
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    resolverAdded = false;
                    setInitialized(false);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
