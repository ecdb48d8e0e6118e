/*
 * Builds a text report of an exception and its inner exceptions, recording each printed exception
 * in a set so that one reached again is skipped. ExceptionBase instances format themselves through
 * their own GetMessage, while other exceptions are walked level by level, with a level budget that
 * shrinks as the walk goes deeper. AggregateException children are formatted by recursion when
 * manageAggregateException is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core
{
   public class WalkExceptions
   {
      /// <summary>
      /// Shared by all recursive calls on this instance; reusing the instance for another report
      /// would keep suppressing exceptions printed before.
      /// </summary>
      HashSet<Exception> _alreadySeenExceptions = new HashSet<Exception>();

      #region GetMessage
      public string GetMessage (bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)
      {
         string ret = string.Empty;
         if (ex is ExceptionBase)
         {
            // An ExceptionBase met a second time contributes nothing, so it is not printed twice.
            if(_alreadySeenExceptions.Contains(ex))
               return string.Empty;
            _alreadySeenExceptions.Add(ex);

            if (includeExceptionName)
            {
               ret = ex.GetType().ToString() + Environment.NewLine;
            }
            else
            {
               ret = string.Empty;
            }
            ret += ((ExceptionBase) ex).GetMessage(maxLevelsToGet); ;
         }
         else
         {

            Exception walker = ex;
            // The loop runs at least once and uses up one level per pass, stopping at the end of
            // the chain or when the budget reaches zero.
            do
            {
               if (!_alreadySeenExceptions.Contains(ex))
               {
                  _alreadySeenExceptions.Add(ex);
                  // An AggregateException gets no type-name line, so only its children appear in
                  // the report.
                  if (includeExceptionName && !(ex is AggregateException))
                  {
                     ret = ex.GetType().ToString() + Environment.NewLine;
                  }
                  else
                  {
                     ret = string.Empty;
                  }

                  // Each non-null child is formatted by recursion with the full remaining budget,
                  // then recorded as seen.
                  if (manageAggregateException && walker is AggregateException)
                  {
                     AggregateException aex = walker as AggregateException;
                     foreach (Exception ex2 in aex.InnerExceptions)
                     {
                        if (ex2 != null && !_alreadySeenExceptions.Contains(ex2.InnerException))
                        {
                           ret += GetMessage(includeExceptionName, ex2, maxLevelsToGet, manageAggregateException);
                           _alreadySeenExceptions.Add(ex2);
                        }
                     }
                  }
                  else
                  {
                     _alreadySeenExceptions.Add(ex);
                     ret = ret + walker.Message + Environment.NewLine;
                     // Example: with maxLevelsToGet 3 the inner chain is formatted with 2; with 1
                     // no recursion happens.
                     if (null != ex.InnerException && maxLevelsToGet > 1)
                     {
                        // The recursive call runs through the inner chain with the remaining level
                        // count, and the seen-set keeps the outer loop from printing it again.
                        ret += GetMessage(includeExceptionName, ex.InnerException, maxLevelsToGet - 1, manageAggregateException);
                        _alreadySeenExceptions.Add(ex.InnerException);
                     }
                  }
               }
               walker = walker.InnerException;
               maxLevelsToGet--;
            }
            while (walker != null && maxLevelsToGet > 0);
         }
         return ret;
      }
      #endregion
   }
}
