/*
 * Appends a folder to the process's PATH variable unless an entry equal to it, ignoring case and a
 * trailing backslash, is already there. The constructor does all the work, so creating an instance
 * is the call.
 */
using System;
using System.Linq;

namespace ZalviRo.dordelix.Environment
{
   public class AddPathIfNotPresent
   {
      public AddPathIfNotPresent(string newPath)
      {
         addPathIfNotPresent(newPath, false);
      }
      public AddPathIfNotPresent(string newPath, bool addAsFirstPath)
      {
         addPathIfNotPresent(newPath, addAsFirstPath);
      }
      private static object lockObj= new object();

      private static void addPathIfNotPresent(string newPath, bool addAsFirstPath)
      {
         newPath = newPath.Trim();
         if (newPath == string.Empty)
            return;
         string pathToSearch1 = newPath.ToLower();
         string pathToSearch2 = null;
         // Example: "C:\Tools\" is searched as "c:\tools\" and "c:\tools"; "C:\Tools" as
         // "c:\tools" and "c:\tools\".
         if (newPath.EndsWith("\\"))
            pathToSearch2 = pathToSearch1.Substring(0,pathToSearch1.Length-1);
         else 
            pathToSearch2 = pathToSearch1 + "\\";
         // The lock serializes the read, check and write of PATH among callers of this class.
         lock (lockObj)
         {
            string oldPath = System.Environment.GetEnvironmentVariable("PATH");
            string[] aPaths = oldPath.Split(';');
            int count = (from p in aPaths where p.ToLower() == pathToSearch1 || p.ToLower() == pathToSearch2 select 1).Count();
            if (0 == count)
            {
               // Adds a separator before the new entry if needed; the entry is then followed by
               // its own ";".
               if (!oldPath.EndsWith(";"))
                  oldPath += ";";
               oldPath += newPath;
               oldPath += ";";
               // Changes only the current process's environment.
               System.Environment.SetEnvironmentVariable("PATH", oldPath);
            }

         }
      }


   }
}
