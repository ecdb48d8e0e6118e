/*
 * Hooks the current AppDomain's AssemblyResolve event and handles it when the runtime cannot find
 * an assembly. It first filters the requested name, then scans each configured directory for files
 * matching a mask, loads each candidate and returns the first one whose full name equals the
 * requested name exactly. Subclasses supply the name filter, the directory and mask list, and
 * storage for a once-only flag, which the constructor checks before hooking. An IAssemblyLoader
 * does the loading, and Dispose unhooks the handler.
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
        /// Assigned only when this instance hooks the handler, and then never null, because a null
        /// argument is replaced by DefaultAssemblyLoader.
        /// </summary>
        private IAssemblyLoader iAssemblyLoader = null;

        /// <summary>
        /// When true, a FileNotFoundException from loading a candidate is skipped and the search
        /// goes on; when false it leaves the handler and reaches the code that triggered the load.
        /// </summary>
        public bool IgnoreFileNotFoundExceptions
        {
            get;
            set;
        }
        /// <summary>
        /// Logs every missing name the handler receives; only together with TraceDetails are
        /// comparisons and outcomes logged too.
        /// </summary>
        public bool TraceSearchedAssemblies
        {
            get;
            set;
        }
        public bool TraceDetails
        {
            get;
            set;
        }

        /// <summary>
        /// The subclass stores this flag; initialize reads it and sets it before hooking, so a true
        /// value means no handler is hooked and iAssemblyLoader stays null.
        /// </summary>
        protected abstract bool getInitialized();
        protected abstract void setInitialized(bool b);

        /// <summary>
        /// Path is the directory scanned and Mask is the search pattern given to
        /// Directory.GetFiles, such as "*.dll".
        /// </summary>
        public class SearchInfos
        {
            public string Path { get; set; }
            public string Mask { get; set; }
        }

        /// <summary>
        /// Called with the full requested name and again with each bare file name, so the filter
        /// must accept both forms.
        /// </summary>
        protected abstract bool searchForThisAssembly(string name);
        /// <summary>
        /// Entries are searched in array order and the first exact match wins.
        /// </summary>
        protected abstract SearchInfos[] getSearchInfos();

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {

            if (TraceSearchedAssemblies)
            {
                NativeMethods.OutputDebugString("Missing assembly: " + args.Name + System.Environment.NewLine);
            }

            // Requests the filter rejects return null at once, so the runtime reports its own load
            // failure.
            if (false == searchForThisAssembly(args.Name))
            {
                return null;
            }

            // args[0] .. fully qualified (compile-time) name

            // now loop over file names - if file was not found
            // and exception occurs
            foreach (SearchInfos searchinfo in getSearchInfos())
            {
                try
                {
                    // Example: with Mask "*.dll", a file "Foo.Bar.dll" passes only if the filter
                    // also accepts that file name.
                    foreach (string filename in Directory.GetFiles(searchinfo.Path, searchinfo.Mask))
                    {
                        string justfilename = Path.GetFileName(filename);
                        if (searchForThisAssembly(justfilename))
                        {
                            AssemblyName aname = new AssemblyName(args.Name);
                            string compileTimeName = aname.Name;
                            try
                            {
                                // Each candidate that passes the filter is loaded before its name
                                // can be compared, including those that turn out not to match.
                                Assembly assembly = iAssemblyLoader.LoadAssembly(filename);

                                aname = assembly.GetName();

                                if (TraceSearchedAssemblies && TraceDetails)
                                {
                                    NativeMethods.OutputDebugString("compare [" + aname + "] to [" + assembly.GetName() + "]");

                                }

                                // The compare is exact on the full name, so a file with a
                                // different version, culture or public key token is passed over.
                                if (aname.FullName == args.Name)
                                {
                                    if (TraceSearchedAssemblies && TraceDetails)
                                    {
                                        NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");
                                    }
                                    return assembly;
                                }
                            }
                            catch (BadImageFormatException)
                            {
                            }
                            catch (FileNotFoundException)
                            {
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

            if (TraceSearchedAssemblies && TraceDetails)
            {
                NativeMethods.OutputDebugString("*** DID NOT FIND [" + args.Name + "] ***");
            }

            // Returning null tells the runtime the assembly was not found here.
            return null;

        }

        /// <summary>
        /// Uses DefaultAssemblyLoader; the other constructor takes a caller's loader and falls back
        /// to the default on null.
        /// </summary>
        public CurrentDomainAssemblyResolver()
        {
            initialize(null);
        }

        public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader)
        {
            initialize(iAssemblyLoader);
        }


        private bool resolverAdded = false;
        /// <summary>
        /// Protected so that derived constructors can skip their own setup when this instance did
        /// not hook a handler.
        /// </summary>
        protected bool wasInitialized = false;
        
        private void initialize(IAssemblyLoader iAssemblyLoader)
        {

            // v2

            wasInitialized = getInitialized();
            if (!wasInitialized)
            {
                setInitialized(true);

                if (null == iAssemblyLoader) 
                {
                    iAssemblyLoader = new DefaultAssemblyLoader();
                }
                this.iAssemblyLoader = iAssemblyLoader;

                AppDomain.CurrentDomain.AssemblyResolve +=
                    new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                resolverAdded = true;
            }

            // now done
        }

        /// <summary>
        /// Removing through a new delegate works because delegates are equal when they share target
        /// and method; a second call does nothing because the handler is no longer subscribed.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (resolverAdded)
                {
                    AppDomain.CurrentDomain.AssemblyResolve -=
                        new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Wraps OutputDebugStringW, whose text appears in an attached debugger or a debug-output
        /// viewer.
        /// </summary>
        private static class NativeMethods
        {
            // https://msdn.microsoft.com/en-us/library/windows/desktop/aa363362%28v=vs.85%29.aspx

            // Use the NativeMethods class to wrap Win32 API functions.The "Native methods" 
            // class doesn’t suppress stack walks for unmanaged code permission

            [DllImport("kernel32",
                EntryPoint = "OutputDebugStringW", ExactSpelling = true,
                CharSet = CharSet.Unicode, SetLastError = true,
                CallingConvention = CallingConvention.StdCall)]
            public static extern void OutputDebugString(string s);

        }

    }
}
