/*
 * Abstract base for the typed exceptions, whose static GetMessage overloads pass any exception to
 * a new WalkExceptions, by default including type names and unwrapping AggregateException
 * children.
 */
using System;

namespace ZalviRo.Core
{
   public abstract class ExceptionBase : Exception
   {
      public ExceptionBase(string msg, Exception innerException)
         : base (msg, innerException)
      {

      }

      public static string GetMessage (bool includeExceptionName, Exception ex, int maxLevelsToGet)
      {
         return GetMessage(includeExceptionName, ex, maxLevelsToGet, true);
      }
      public static string GetMessage (bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)
      {
         // A fresh walker per call gives each request an empty set of already-seen exceptions.
         WalkExceptions walkExceptions = new WalkExceptions();
         return walkExceptions.GetMessage(includeExceptionName, ex, maxLevelsToGet, manageAggregateException);
      }
      public static string GetMessage (Exception ex, int maxLevelsToGet)
      {
         return GetMessage(true, ex,maxLevelsToGet);
      }
      /// <summary>
      /// WalkExceptions calls this override for ExceptionBase instances instead of walking their
      /// chain itself.
      /// </summary>
      public abstract string GetMessage(int maxLevelsToGet);
   }
}
