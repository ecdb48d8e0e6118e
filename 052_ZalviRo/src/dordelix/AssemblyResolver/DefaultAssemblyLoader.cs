/*
 * Default IAssemblyLoader: loads the assembly at a file path with Assembly.LoadFrom.
 */
using System.Reflection;

namespace ZalviRo.dordelix.AssemblyResolver
{
   public class DefaultAssemblyLoader : IAssemblyLoader
   {
      public Assembly LoadAssembly (string path)
      {
         return Assembly.LoadFrom (path);
      }

   }
}
