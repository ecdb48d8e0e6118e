/*
 * Abstracts how the resolver turns a candidate file path into an Assembly.
 */
using System.Reflection;

namespace ZalviRo.dordelix.AssemblyResolver
{
    public interface IAssemblyLoader
    {
        Assembly LoadAssembly(string path);
    }
}
