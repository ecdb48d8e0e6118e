using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZalviRo.dordelix.AssemblyResolver
{
    /// <summary>
    /// Base class for resolving missing assemblies.
    /// </summary>
    public abstract class CurrentDomainAssemblyResolver : IDisposable
    {
        #region private nested class

        private static class NativeMethods
        {
            [DllImport("kernel32", EntryPoint = "OutputDebugStringW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, ExactSpelling=true, SetLastError=true)]
            public static extern void OutputDebugString(string s);
        }

        #endregion


        #region protected members

        private IAssemblyLoader iAssemblyLoader;
        private bool resolverAdded = false;
        protected bool wasInitialized = false;

        #endregion

        #region protected methods
        /// <summary>
        /// Gets a value indicating if <seealso cref="ZalviRo_AssemblyResolver"/> is already initialized by
        /// a potentially other instance of a <seealso cref="ZalviRo_AssemblyResolver"/>.
        /// </summary>
        /// <returns></returns>
        protected abstract bool getInitialized();

        /// <summary>
        /// Sets a value indicating if <seealso cref="ZalviRo_AssemblyResolver"/> is already initialized by
        /// a potentially other instance of a <seealso cref="ZalviRo_AssemblyResolver"/>.
        /// </summary>
        /// <param name="b"></param>
        protected abstract void setInitialized(bool b);

        /// <summary>
        /// Decides, which assemblys should be searched.
        /// If wanted by the flag TraceSearchedAssemblies, the name is traced 
        /// (or better : send into the void
        /// </summary>
        /// <param name="name">The fully qualified name</param>
        /// <returns>true=search for this assembly, false=not needed</returns>
        protected abstract bool searchForThisAssembly(string name);

        protected abstract SearchInfos[] getSearchInfos();
        #endregion

        #region Properties
        /// <summary>
        /// Should System.IO.FileNotFoundExceptions be ignored?
        /// </summary>
        public bool IgnoreFileNotFoundExceptions { get; set; }

        /// <summary>
        /// Should every missing assembly be traced (for debugging?)
        /// </summary>
        public bool TraceSearchedAssemblies { get; set; }

        /// <summary>
        /// Should extra details be traced?
        /// </summary>
        public bool TraceDetails { get; set; }
        #endregion
        #region Event handler
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (TraceSearchedAssemblies)
                NativeMethods.OutputDebugString("Missing assembly: " + args.Name + System.Environment.NewLine);

            if (!this.searchForThisAssembly(args.Name))
                return null;

            foreach(var searchpart in this.getSearchInfos())
            { 
                try
                {
                    // find all Files that could be imported.
                    string[] files = Directory.GetFiles(searchpart.Path, searchpart.Mask);

                    foreach (string file in files)
                    {
                        string filename = Path.GetFileName(file);
                        if (this.searchForThisAssembly(filename))
                        {
                            // Load the assembly 
                            AssemblyName an = new AssemblyName(args.Name);
                            string name = an.Name;

                            try
                            {
                                Assembly a = this.iAssemblyLoader.LoadAssembly(file);

                                an = a.GetName();

                                if (TraceSearchedAssemblies && TraceDetails)
                                {
                                    NativeMethods.OutputDebugString("compare [" + an + "] to [" + a.GetName() + "]");
                                }
                                if (an.FullName == args.Name)
                                {
                                    if (TraceSearchedAssemblies && TraceDetails)
                                        NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");

                                    return a;
                                }
                            }
                            catch (System.BadImageFormatException)
                            {
                            }
                            catch (System.IO.FileNotFoundException)
                            {
                                if (!IgnoreFileNotFoundExceptions)
                                    throw;
                            }
                        }
                    }
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                }
                catch (System.UnauthorizedAccessException)
                {
                }

            }

            if (TraceSearchedAssemblies && TraceDetails)
                NativeMethods.OutputDebugString("*** DID NOT FIND [" + args.Name + "] ***");

            return null;
        }
        #endregion

        #region constructor
        public CurrentDomainAssemblyResolver()
        {
            initialize(null);
        }

        public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader)
        {
            initialize(iAssemblyLoader);
        }

        private void initialize(IAssemblyLoader iAssemblyLoader)
        {
            this.wasInitialized = this.getInitialized();
            if (!this.wasInitialized)
            {
                setInitialized(true);

                if (iAssemblyLoader == null)
                    iAssemblyLoader = new DefaultAssemblyLoader();
                this.iAssemblyLoader = iAssemblyLoader;

                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                this.resolverAdded = true;
            }
        }
        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
#if DEBUG
            if (TraceDetails)
                NativeMethods.OutputDebugString("Remove CurrentDomain_AssemblyResolve...");
#endif
            try
            {
                if (this.resolverAdded)
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                }
            }
            catch (Exception)
            {
                // maybe the VisionObject was disposed before.
            }
        }

        #endregion

        #region support classes
        /// <summary>
        /// where to search
        /// </summary>
        public class SearchInfos
        {
            public string Path { get; set; }
            public string Mask { get; set; }
        } 
        #endregion
    }

    /// <summary>
    /// Simple Resolver, that works for GACed and local assemlies as long as they start with a certain string.
    /// </summary>
    public class SimpleCurrentDomainAssemblyResolver : CurrentDomainAssemblyResolver
    {
        #region constructors
        public SimpleCurrentDomainAssemblyResolver(string path, string mask, string assemblyNameStartString)
        {
            this.initialize(path, mask, assemblyNameStartString);
        }

        public SimpleCurrentDomainAssemblyResolver(SearchInfos[] searchInfos, string[] assemblyNameStartStrings)
        {
            this.initialize(searchInfos, assemblyNameStartStrings);
        }

        public SimpleCurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader, SearchInfos[] searchInfos, string[] assemblyNameStartStrings)
            : base(iAssemblyLoader)
        {
            this.initialize(searchInfos, assemblyNameStartStrings);
        }

        private bool initialized = false;
        private SearchInfos[] searchInfos;
        private string[] assemblyNameStartStrings;

        private void initialize(string path, string mask, string assemblyNameStartString)
        {
            if (!this.wasInitialized)
            {
                this.initialize(
                    new SearchInfos[] { 
                        new SearchInfos() { 
                            Path = path,
                            Mask = mask
                        }
                    },
                    new string[] { 
                        assemblyNameStartString.ToLower()
                    });
            }
        }

        private void initialize(SearchInfos[] searchInfos, string[] assemblyNameStartStrings)
        {
            if (!this.wasInitialized)
            {
                this.searchInfos = searchInfos;
                this.assemblyNameStartStrings = new string[assemblyNameStartStrings.Length];
                for (int i = 0; i < assemblyNameStartStrings.Length; i++)
                {
                    this.assemblyNameStartStrings[i] = assemblyNameStartStrings[i].ToLower();
                }
            }
        }
        #endregion
        #region overrides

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
            string nameLower = name.ToLower();

            foreach (var item in this.assemblyNameStartStrings)
            {
                if (nameLower.StartsWith(item))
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
        #endregion
    }
}
