/*
 * Hooks the current AppDomain's AssemblyResolve event so that assemblies the runtime cannot find
 * are looked for in configured folders. Subclasses supply the abstract members: a name filter, the
 * folders and masks to scan, and the flag that tells whether hooking already happened. When the
 * event fires, the handler scans matching files, loads candidates through an IAssemblyLoader and
 * returns the one whose full name equals the requested name. Dispose removes the hook if this
 * instance added it.
 */
using System;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;


namespace ZalviRo.dordelix.AssemblyResolver
{
   public abstract class CurrentDomainAssemblyResolver : IDisposable
   {
      /// <summary>
      /// Folder and file pattern passed to Directory.GetFiles, for example Path "C:\plugins" and
      /// Mask "*.dll".
      /// </summary>
      public class SearchInfos
      {
         private string _path;
         private string _mask;
         public string Path
         {
            get
            {
               return _path;
            }

            set
            {
               _path = value;
            }
         }

         public string Mask
         {
            get
            {
               return _mask;
            }

            set
            {
               _mask = value;
            }
         }
      }
      private static class NativeMethods
      {
         [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
         public static extern void OutputDebugString(string s);

      }



      private IAssemblyLoader iAssemblyLoader;
      /// <summary>
      /// Value of getInitialized() read in the constructor; when true, this instance hooks nothing
      /// and derived classes skip their setup.
      /// </summary>
      protected bool wasInitialized;
      private bool _ignoreFileNotFoundExceptions;
      private bool _traceSearchedAssemblies;

      protected abstract bool getInitialized();
      protected abstract void setInitialized(bool b);
      protected abstract bool searchForThisAssembly(string name);
      protected abstract SearchInfos[] getSearchInfos();

      public bool IgnoreFileNotFoundExceptions
      {
         get
         {
            return _ignoreFileNotFoundExceptions;
         }

         set
         {
            _ignoreFileNotFoundExceptions = value;
         }
      }

      public bool TraceSearchedAssemblies
      {
         get
         {
            return _traceSearchedAssemblies;
         }

         set
         {
            _traceSearchedAssemblies = value;
         }
      }


      #region CurrentDomain_AssemblyResolve
      Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
      {
         if (TraceSearchedAssemblies)
            NativeMethods.OutputDebugString("Missing assembly: " + args.Name + Environment.NewLine);

         // Requests whose name fails the subclass filter are declined at once; returning null
         // leaves the assembly unresolved for the runtime.
         if (!searchForThisAssembly(args.Name))
            return null;

         SearchInfos [] searchInfos = getSearchInfos();
         foreach(SearchInfos searchInfo in searchInfos)
         {
         // A missing or inaccessible folder is skipped and the search goes on with the next
         // SearchInfos.
         try
         {
            string[] files = Directory.GetFiles(searchInfo.Path, searchInfo.Mask);
            foreach (var file in files)
            {
               string name = Path.GetFileName(file);
               // Each file name goes through the same filter as the requested name, so unrelated
               // files are never loaded.
               if (!searchForThisAssembly(name))
                  continue;

               AssemblyName assemblyName = new AssemblyName(args.Name);
               try
               {
                  Assembly assembly = iAssemblyLoader.LoadAssembly(file);

                  assemblyName = assembly.GetName();

                  // Only an exact full-name match is returned; a file with the right prefix but,
                  // say, another version is loaded and passed over.
                  if (assemblyName.FullName == args.Name)
                     return assembly;
               }
               catch (BadImageFormatException)
               {
               }
               catch (FileNotFoundException)
               {
                  // Unless ignored, the FileNotFoundException leaves the handler and reaches the
                  // code that triggered the resolve.
                  if (!IgnoreFileNotFoundExceptions)
                     throw;
               }
            }

         }
         catch (DirectoryNotFoundException)
         {
         }
         catch (UnauthorizedAccessException)
         {
         }
         }
         // Null after all folders are scanned means no file matched.
         return null;
      }
      #endregion

      /// <summary>
      /// Lets Dispose detach only the handler this instance attached.
      /// </summary>
      private bool resolverAdded = false;
      /// <summary>
      /// Initial a CurrentDomainAssemblyResolver using the default assembly loader
      /// </summary>
      public CurrentDomainAssemblyResolver()
      {
         initialize(null);
      }
      /// <summary>
      /// Initial a CurrentDomainAssemblyResolver using the given assemblyloader
      /// </summary>
      /// <param name="iAssemblyLoader"></param>
      public CurrentDomainAssemblyResolver(IAssemblyLoader iAssemblyLoader)
      {
         initialize(iAssemblyLoader);
      }
      /// <summary>
      /// Runs from the base constructors, so the subclass overrides of getInitialized and
      /// setInitialized run before the subclass constructor body; the search members are only used
      /// later, when the event fires.
      /// </summary>
      private void initialize(IAssemblyLoader iAssemblyLoader)
      {
         wasInitialized = getInitialized();
         if (!wasInitialized)
         {
            setInitialized(true);
            // Without a loader, DefaultAssemblyLoader is used, which loads by file path.
            if (null == iAssemblyLoader)
               iAssemblyLoader = new DefaultAssemblyLoader();
            this.iAssemblyLoader = iAssemblyLoader;
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            resolverAdded = true;
         }
      }
      public virtual void Dispose()
      {
         try
         {
            // A new delegate over the same instance method compares equal to the one added, so
            // this removes the hook.
            if (resolverAdded)
               AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
         }
         catch (Exception) { }
      }
   }
}
