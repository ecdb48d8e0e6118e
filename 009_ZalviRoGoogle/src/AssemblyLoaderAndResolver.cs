/*
 * Makes a System.Net.Http.Primitives.dll that sits beside this assembly available to the runtime.
 * The static constructor loads that file if it is present and hooks AssemblyResolve. The handler
 * then returns the loaded assembly when a request matches one exact full name.
 */
using System;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;

namespace ZalviRo.Google
{
    public class AssemblyLoaderAndResolver
    {

        public static object _referenceLog4net;

        static Assembly SystemNetHttpPrimitivesAssembly;
        static AssemblyLoaderAndResolver()
        {
            // Runs once, on first use of the type.
            // The old HTTP primitives assembly ships beside the old client libraries only.
            string primitives = Path.Combine(
                Path.GetDirectoryName(Assembly.GetAssembly(typeof(AssemblyLoaderAndResolver)).Location)
                ,
                "System.Net.Http.Primitives.dll");
            if (File.Exists(primitives))
                SystemNetHttpPrimitivesAssembly = Assembly.LoadFrom(primitives);
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            _referenceLog4net = log4net.Core.ErrorCode.AddressParseFailure;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The comparison is an exact string match, so any other version, culture or key token
            // returns null and resolution fails as usual. Null is also returned when the file was
            // absent at startup.
            if (args.Name== "System.Net.Http.Primitives, Version=1.5.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a") return SystemNetHttpPrimitivesAssembly;
            return null;
        }
    }
}
