using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

namespace ZalviRo.dordelix.AssemblyResolver
{
	/// <summary>
	/// helper class to create and track an instance of AssemblyResolver
	/// </summary>
	public abstract class CurrentDomainAssemblyResolver : IDisposable
    {
        private IAssemblyLoader iAssemblyLoader;

        /// <summary>
        /// overriding classes must return true if current instance already has been initialized, otherwise return false
        /// </summary>
        /// <returns></returns>
        protected abstract bool getInitialized();

        /// <summary>
        /// overriding classes must store that current instance has been initialized
        /// </summary>
        protected abstract void setInitialized(bool b);

        /// <summary>
        /// overriding classes may specify specific rules for identifying assemblies
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        protected abstract bool searchForThisAssembly(string name);

        /// <summary>
        /// overridding class must specify hos to locate assemblies
        /// </summary>
        /// <returns></returns>
        protected abstract SearchInfos[] getSearchInfos();

        /// <summary>
        /// if we ask for an unknown assembly, on false throw a file not found exception
        /// </summary>
        public bool IgnoreFileNotFoundExceptions
        { get; set; }

        /// <summary>
        /// default false
        /// outputdebugstring is writing occurences of searched assemblies
        /// </summary>
        public bool TraceSearchedAssemblies { get; set; }

        /// <summary>
        /// default false
        /// when true, comparison between searched assemblies is also tracked
        /// </summary>
        public bool TraceDetails { get; set; }

        /// <summary>
        /// main method called when an assembly could not be resolved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (TraceSearchedAssemblies)
                NativeMethods.OutputDebugString("Missing assembly: " + args.Name + Environment.NewLine);

            // Assemblies that the subclass does not claim are left to other resolvers.
            if (!searchForThisAssembly(args.Name))
                return null;

            // returns paths & masks to load dll or exe from
            SearchInfos[] info_arr = getSearchInfos();

            foreach(SearchInfos info in info_arr)
            {
                try
                {
                    // get files refering to name Mask
                    string[] files = Directory.GetFiles(info.Path, info.Mask);

                    // try load every file in directory
                    // looking for the right file
                    foreach (String file in files)
                    {
                        string fileName = Path.GetFileName(file);
                        // File names are filtered with the same rule as the requested assembly
                        // name.
                        if (!searchForThisAssembly(fileName))
                        {
                            continue;
                        }
                        // name of the searched assembly
                        var aver = new AssemblyName(args.Name);

                        try
                        {
                            // try to load the file
                            Assembly i = iAssemblyLoader.LoadAssembly(file);
                            aver = i.GetName();
                            if (TraceSearchedAssemblies && TraceDetails)
                                NativeMethods.OutputDebugString("compare [" + aver + "] to [" + i.GetName() + "]");
                            // Only an exact full name match, version and key included, is
                            // accepted.
                            if (aver.FullName == args.Name)
                            {
                                if (TraceSearchedAssemblies && TraceDetails)
                                    NativeMethods.OutputDebugString("*** FOUND [" + args.Name + "] ***");
                                return i;
                            }
                        }
                        catch (BadImageFormatException) { }
                        catch (FileNotFoundException)
                        {
                            if(!IgnoreFileNotFoundExceptions)
                                // must forward the exception, otherwise assembly resolver didn't assume it had success
                                throw;
                        }
                        // bad file, try another one or fail
                    } // no one of the files had the suitable extension
                } // bad directory, try others
                catch (DirectoryNotFoundException) { }
                catch (UnauthorizedAccessException) { }
            } // out of searched directories

            if (TraceSearchedAssemblies && TraceDetails)
                NativeMethods.OutputDebugString("*** DID NOT FIND [" + args.Name + "] ***");
            // Null lets other handlers, or the runtime, go on with the failure.
            return null;
        }
        // already added the CurrentDomain_AssemblyResolve to the current resolver ?
        bool resolverAdded = false;

        /// <summary>
        /// constructor using this assembli's loader which used standard Assembly.Load
        /// </summary>
        public CurrentDomainAssemblyResolver() { initialize(null); }

        /// <summary>
        /// constructor using a specific IAssemblyLoader
        /// </summary>
        /// <param name="iAssemblyLoader"></param>
        public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader) { initialize(iAssemblyLoader); }

        /// <summary>
        /// was this instance already initialized ?
        /// read from singleton
        /// </summary>
        protected bool wasInitialized;

        /// <summary>
        /// initialize before using
        /// </summary>
        /// <param name="iAssemblyLoader"></param>
        private void initialize(IAssemblyLoader iAssemblyLoader)
        {
            // The initialized flag is kept by the subclass, so only the first instance adds a
            // handler; later instances stay inert.
            wasInitialized = getInitialized();
            if (!wasInitialized)
            {
                setInitialized(true);

                if (iAssemblyLoader == null)
                    iAssemblyLoader = new DefaultAssemblyLoader();

                this.iAssemblyLoader = iAssemblyLoader;

                // add a handler
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                resolverAdded = true;
            }
        }

        /// <summary>
        /// cleanup
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                // Only the instance that added the handler removes it.
                if (resolverAdded)
                    AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// specifies where to search
        /// </summary>
        public class SearchInfos
        {
            /// <summary>
            /// path to search in
            /// </summary>
            public string Path { get; set; }

            /// <summary>
            /// mask to search with
            /// May be ex: *.*, *.dll ...
            /// </summary>
            public string Mask { get; set; }
        }
        
        // native methods used for debug traces
		private static class NativeMethods
		{
			[DllImport("kernel32", EntryPoint = "OutputDebugStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
			public static extern void OutputDebugString(string s);
		}
	}
}
