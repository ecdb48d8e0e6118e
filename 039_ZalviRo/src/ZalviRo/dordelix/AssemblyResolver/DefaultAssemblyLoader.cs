/*
 * Loads an assembly from a file path with Assembly.LoadFrom, for the resolver.
 */
using System.Reflection;

namespace ZalviRo.dordelix.AssemblyResolver
{
    public class DefaultAssemblyLoader : IAssemblyLoader
    {
        public Assembly LoadAssembly(string path)
        {
            return Assembly.LoadFrom(path);
        }

    }
}
