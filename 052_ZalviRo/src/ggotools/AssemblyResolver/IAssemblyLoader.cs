/*
 * Loads an assembly from a file path for the resolver; the default implementation uses
 * Assembly.LoadFrom.
 */
using System.Reflection;

namespace ZalviRo.ggotools.AssemblyResolver
{
    public interface IAssemblyLoader
    {
        Assembly LoadAssembly(string path);
    }

    public class DefaultAssemblyLoader : IAssemblyLoader
    {
        public Assembly LoadAssembly(string path)
        {
            return Assembly.LoadFrom(path);
        }
    }
}
