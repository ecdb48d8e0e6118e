/*
 * Contract that turns a file path into a loaded Assembly.
 */
using System.Reflection;

namespace ZalviRo.dordelix.AssemblyResolver
{
    public interface IAssemblyLoader
    {
        Assembly LoadAssembly(string path);
    }
}
