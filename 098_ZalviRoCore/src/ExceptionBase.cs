/*
 * Base for exceptions that can render their own inner chain, with static helpers that turn any
 * exception into text. Every static overload ends in a new WalkExceptions, so the set of
 * exceptions already printed starts empty on each call. The defaults are five levels, type names
 * shown and AggregateException members expanded.
 */
using System;

namespace ZalviRo.Core {
    public abstract class ExceptionBase : Exception {
        public abstract string GetMessage( int maxLevelsToGet);    // include N levels of innerException in the message

        public ExceptionBase( string msg, Exception innerException) : base( msg, innerException) {;}

        public static string GetMessage( bool includeExceptionName, Exception ex, int maxLevelsToGet = 5) {
            return GetMessage( includeExceptionName, ex, maxLevelsToGet, true);
        }

        public static string GetMessage( bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException) {
            WalkExceptions walkExceptions = new WalkExceptions();
            return walkExceptions.GetMessage( includeExceptionName, ex, maxLevelsToGet, manageAggregateException); 
        }

        /// <summary>
        /// Only this internal overload can ask for call stacks to be appended.
        /// </summary>
        internal static string GetMessage( bool includeAllCallStacks, bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException) {
            WalkExceptions walkExceptions = new WalkExceptions() { IncludeAllCallStacks = includeAllCallStacks };
            return walkExceptions.GetMessage( includeExceptionName, ex, maxLevelsToGet, manageAggregateException);
        }

        public static string GetMessage( bool includeExceptionName, Exception ex) {
            return GetMessage( includeExceptionName, ex, 5);
        }

        public static string GetMessage( Exception ex, int maxLevelsToGet = 5) { 
            return GetMessage(true, ex, maxLevelsToGet);
        }
    }
}
