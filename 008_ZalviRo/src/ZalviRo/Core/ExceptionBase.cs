using System;

namespace ZalviRo.Core {
    /// <summary>
    /// ExceptionBase is used for any C# code to tranlate an exception into another exception.  This pattern is commonly used when creating
    /// a library and throwing specific exceptions for the library.
    /// </summary>
    /// <remarks>Some candidate for Exceptions in your library: custom base exception, argument exception incorrect argument, business rule violation, assertion failred</remarks>
    /// <seealso cref="Exception{Type}"/>
    public abstract class ExceptionBase : Exception
    {
        /// <summary>
        /// Base for typed library exceptions. The static GetMessage overloads walk the exception
        /// chain through WalkExceptions, and each subclass supplies its own text through
        /// GetMessage(int).
        /// </summary>
        public ExceptionBase(string msg, Exception innerException)
            : base(msg, innerException)
        {

        }
        /// <summary>
        /// Gets the entire exception hierarchy into a string (exception message and also includes inner exception messages)
        /// </summary>
        /// <param name="includeExceptionName">Include the exception type into the exception message such as System.ArgumentException</param>
        /// <param name="ex">The exception that you are reading messages from</param>
        /// <param name="maxLevelsToGet">The max number of exception (perent-child) levels to get the messages from</param>
        /// <seealso cref="Exception{Type}()"/>
        /// <returns>The entire exception hierarchy into a string (exception message and also includes inner exception messages)</returns>
        public static string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet)
        {
            // Aggregate exceptions are expanded by default.
            return GetMessage(includeExceptionName, ex, maxLevelsToGet, true);
        }
        /// <summary>
        /// Gets the entire exception hierarchy into a string (exception message and also includes inner exception messages)
        /// </summary>
        /// <param name="includeExceptionName">Include the exception type into the exception message such as System.ArgumentException</param>
        /// <param name="ex">The exception that you are reading messages from</param>
        /// <param name="maxLevelsToGet">The max number of exception (perent-child) levels to get the messages from</param>
        /// <param name="manageAggregateException">Process the ex exception like this: ex.InnerException ?? ex  (true means do process the exceiption this way, false means use only ex)</param>
        /// <returns>The entire exception hierarchy into a string (exception message and also includes inner exception messages)</returns>
        public static string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)
        {
            // Each call uses a new WalkExceptions, so the set that stops repeats is not shared
            // between calls.
            var walkExceptions = new WalkExceptions();
            return walkExceptions.GetMessage(includeExceptionName, ex, maxLevelsToGet, manageAggregateException);
        }

        /// <summary>
        /// Gets the entire exception hierarchy into a string (exception message and also includes inner exception messages)
        /// </summary>
        /// <param name="includeAllCallStacks"></param>
        /// <param name="includeExceptionName">Include the exception type into the exception message such as System.ArgumentException</param>
        /// <param name="ex">The exception that you are reading messages from</param>
        /// <param name="maxLevelsToGet">The max number of exception (perent-child) levels to get the messages from</param>
        /// <param name="manageAggregateException">Process the ex exception like this: ex.InnerException ?? ex  (true means do process the exceiption this way, false means use only ex)</param>
        /// <returns>The entire exception hierarchy into a string (exception message and also includes inner exception messages)</returns>
        internal static string GetMessage(bool includeAllCallStacks, bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)
        {
            // Same walk, with stack traces appended where the walker finds them.
            var walkExceptions = new WalkExceptions { IncludeAllCallStacks = includeAllCallStacks };
            return walkExceptions.GetMessage(includeExceptionName, ex, maxLevelsToGet, manageAggregateException);
        }

        /// <summary>
        /// Gets the entire exception hierarchy into a string (exception message and also includes inner exception messages)
        /// </summary>
        /// <param name="ex">The exception that you are reading messages from</param>
        /// <param name="maxLevelsToGet">The max number of exception (perent-child) levels to get the messages from</param>
        /// <seealso cref="Exception{Type}()"/>
        /// <returns>The entire exception hierarchy into a string (exception message and also includes inner exception messages)</returns>
        public static string GetMessage(Exception ex, int maxLevelsToGet)
        {
            // Includes exception type names in the text.
            return GetMessage(true, ex, maxLevelsToGet);
        }



        /// <summary>
        /// Subclasses return their own text and that of their inner chain. WalkExceptions calls
        /// this for any ExceptionBase instead of walking that chain itself.
        /// </summary>
        public abstract string GetMessage(int maxLevelsToGet);

    }
}
