/*
 * Concrete resolver built from folders with file masks and a list of assembly-name prefixes. A
 * missing assembly is searched only when its requested name, and then each candidate file name,
 * starts with one of the prefixes, compared in lower case. The base constructor runs first and
 * hooks the event, and the derived constructor then stores the configuration the handler reads
 * later.
 */
using System;
using System.IO;


namespace ZalviRo.dordelix.AssemblyResolver
{
   /// <summary>
   /// This class implements simply options to add assemblies path resolutions, by adding path where to look ofr .net libraries
   /// Typically used for plug-ins choice is by choosing the file.
   /// </summary>
   public class SimpleCurrentDomainAssemblyResolver : CurrentDomainAssemblyResolver
   {
      private SearchInfos[] searchInfos;
      /// <summary>
      /// Held in lower case so searchForThisAssembly can compare them with a lower-cased name.
      /// </summary>
      private string[]                  assemblyNameStartStrings;

      private bool initialized = false;

      public SimpleCurrentDomainAssemblyResolver(string path, string mask, string assemblyNameStartString)
      {
         initialize(path, mask, assemblyNameStartString);
      }
      public SimpleCurrentDomainAssemblyResolver(SearchInfos[] searchInfos, string [] assemblyNameStartStrings)
      {
         initialize(searchInfos, assemblyNameStartStrings);
      }
      public SimpleCurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader, SearchInfos[] searchInfos, string [] assemblyNameStartStrings)
         : base(iAssemblyLoader)
      {
         initialize(searchInfos, assemblyNameStartStrings);
      }
      private void initialize(string path, string mask, string assemblyNameStartString)
      {
         // When the base reported an earlier initialization, no handler was hooked and the fields
         // stay unset.
         if (!wasInitialized)
         {
            SearchInfos[] s = new SearchInfos[]{new SearchInfos() {Path = path,Mask= mask}};
            initialize(s, new string[] { assemblyNameStartString.ToLower() });
         }
      }
      private void initialize(SearchInfos[] searchInfos, string[] assemblyNameStartStrings)
      {
         if (!wasInitialized)
         {
            this.searchInfos = searchInfos;
            // Copies into a new array, so later changes to the caller's array do not affect
            // matching.
            this.assemblyNameStartStrings = new string[assemblyNameStartStrings.Length];
            for (int i = 0; i < assemblyNameStartStrings.Length; i++)
               this.assemblyNameStartStrings[i] = assemblyNameStartStrings[i].ToLower();
         }
      }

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
         string leName = name.ToLower();
         foreach (string assemblyNameStartString in assemblyNameStartStrings)
         {
            if (leName.StartsWith(assemblyNameStartString))
               return true;
         }

         // An empty prefix list rejects every name; an empty prefix accepts every name.
         return false;
      }

      protected override SearchInfos[] getSearchInfos()
      {
         return searchInfos;
      }
   }
}
