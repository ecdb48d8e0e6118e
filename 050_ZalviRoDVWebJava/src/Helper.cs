using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using ZalviRo.DVWeb.Google.Visualization.DataSource.Query;

namespace ZalviRo.DVWeb.Java
{
    /// <summary>
    /// This is the API exposed from this assembly (ZalviRo.DVWeb.Java.dll).
    /// You create an instance of this class using GetTqHelper to parse and execute TQ.
    /// </summary>
    public class Helper
    {
        private static bool isRunningInA64BitEnvironment = ZalviRo.Core.Environment.IsRunningIn64BitMode();

        // only those implemented in C# (not for example glue.dll, java.dll, apaqc.dll)
        private static HashSet<string> nativeDlls = new HashSet<string>() {
            "zalviro.java.jni", "zalviro.google.visualization.datasource.query.jni", "zalviro.google.visualization.datasource.query","ggotools"
        };

        /// <summary>
        /// Registers the resolver that loads the main NET assemblies.
        /// </summary>
        static Helper() {
            // The handler is registered the first time this type is used, but it reads the folder
            // only when a load is requested, so binPath must be set before any of the listed
            // assemblies is needed.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(resolveEventHandler);
        }

        private static object lockObj = new object();

        private static string __internal__binPath = null;

        private static string binPath
        {
            get
            {
                // binPath is static and is read by the resolver on whichever thread triggers the
                // load, so reads and writes share one lock.
                lock (lockObj)
                {
                    return __internal__binPath;
                }
            }
            set
            {
                lock (lockObj)
                {
                    __internal__binPath = value;
                }
            }
        }

        // assemblies for which we should load an architacture specific library
        private static string nativePath
        {
            get
            {
                return binPath;
            }
        }
        

        /// <summary>
        /// Frees only the embedded runtime. The shared worker pool is not disposed here.
        /// </summary>
        public static void Cleanup()
        {
            Google.Visualization.DataSource.Query.Helper.DeleteMainJavaEnv();
        } 

        /// <summary>
        /// Created an instance of ZalviRo.DVWeb.Google.Visualization.DataSource.Query.IHelper which provides methods to Parse and Execute TQ.
        /// 
        /// 'appPath' MUST point to the folder containing all NET/JNI AND Native dlls this package depends on.
        /// </summary>
        /// 
        public static IHelper GetTqHelper(bool inDedicatedThread, string appPath) {
            // Sets the folder for the whole process. A later call with another appPath changes
            // where every later load looks.
            binPath = appPath; // Is to be used when nativePath is invoked.  
            if (inDedicatedThread)
            {
                return new Threading.Helper();
            }
            else
            {
                return internalGetTqHelper();
            }
        }

        public static IHelper GetTqHelper(string appPath)
        {
            return GetTqHelper(true, appPath);
        }

        /// <summary>
        /// This is to be used from Desktop/Console applications
        /// </summary>
        /// <returns></returns>
        public static IHelper GetTqHelper() {
            // Uses the folder holding this assembly and, through the overload below, pooled worker
            // threads.
            return GetTqHelper(Path.GetDirectoryName(Assembly.GetAssembly(typeof(Helper)).Location));
        }

        /// <summary>
        /// Loads the known assemblies from the folder given to GetTqHelper.
        /// </summary>
        private static Assembly resolveEventHandler(object sender, ResolveEventArgs args) {
            Core.Win32.Kernel.OutputDebugString("resolveEventHandler: searching " + args.Name);

            // "ZalviRo.Google.Visualization.DataSource.Query, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"
            var index = args.Name.IndexOf(",");
            string name;
            // A display name such as the example above is cut at the first comma and lowercased to
            // match the set entries.
            if (index > 0)
            {
                name = args.Name.Substring(0, args.Name.IndexOf(",")).ToLower();
            }
            else {
                name = args.Name;
            }

            // Returning null for other names lets the runtime go on with its normal probing.
            if (nativeDlls.Contains(name))
            {

                string dll = name + ".dll";

                string path = Path.Combine(nativePath, dll);
                Core.Win32.Kernel.OutputDebugString("ZalviRo.Java.DVWeb.JNIResolver.Helper.resolveEventHandler() :LOADING " + path);
                try
                {
                    return Assembly.LoadFrom(path);
                }
                catch (Exception exception)
                {
                    Core.Win32.Kernel.OutputDebugString(exception.ToString());
                    // Logged and rethrown, so the failure reaches the code that needed the
                    // assembly.
                    throw;
                }

            }
            return null;
        }
        
        /// <summary>
        /// The type is created through reflection. The cast throws if it does not implement
        /// IHelper.
        /// </summary>
        internal static IHelper internalGetTqHelper()
        {
            var assembly = typeof(IHelper).Assembly; // 087 is built into this library
            var type = assembly.GetType("ZalviRo.DVWeb.Google.Visualization.DataSource.Query.Helper");
            return (IHelper)Activator.CreateInstance(type);
        }
    }
}
