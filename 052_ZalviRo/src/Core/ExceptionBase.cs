/*
 * Turns an exception and its chain of inner exceptions into one block of text, one message per
 * line. Each static GetMessage overload creates a new WalkExceptions, so the set of exceptions
 * already visited lasts for that call only. An ExceptionBase formats itself through its own
 * GetMessage. Any other exception is walked level by level, with AggregateException children
 * expanded if asked and call stacks added if asked.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Core
{
    // https://docs.microsoft.com/en-us/dotnet/standard/exceptions/how-to-create-user-defined-exceptions
    // https://docs.microsoft.com/en-us/dotnet/standard/exceptions/best-practices-for-exceptions
    public abstract class ExceptionBase : Exception
    {
        /// <summary>
        /// WalkExceptions calls this for any ExceptionBase it meets instead of walking the chain
        /// itself, so it must cover up to maxLevelsToGet levels.
        /// </summary>
        public abstract string GetMessage(int maxLevelsToGet);

        public ExceptionBase(string msg, Exception innerException) : base(msg, innerException)
        {
        }

        public static string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet) // 20_08_13
        {
            return GetMessage(includeExceptionName, ex, maxLevelsToGet, true);
        }

        public static string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException) // 20_08_13
        {
            WalkExceptions we = new WalkExceptions();
            return we.GetMessage(includeExceptionName, ex, maxLevelsToGet, manageAggregateException);
        }

        /// <summary>
        /// Of these overloads, only this one sets IncludeAllCallStacks.
        /// </summary>
        internal static string GetMessage(bool includeAllCallStacks, bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException) // 20_08_13
        {
            WalkExceptions we = new WalkExceptions() { IncludeAllCallStacks = includeAllCallStacks };
            return we.GetMessage(includeExceptionName, ex, maxLevelsToGet, manageAggregateException);
        }

        public static string GetMessage(Exception ex, int maxLevelsToGet)
        {
            // Includes the type name and, through the overload it calls, expands aggregate
            // exceptions.
            return GetMessage(true, ex, maxLevelsToGet);
        }
    }

    public class Exception<TExceptionEnum> : ExceptionBase
    {
        public String Msg { get; private set; }

        private TExceptionEnum _type;
        public TExceptionEnum Type { get { return _type; } }

        public Exception(String msg, Exception innerException, TExceptionEnum type) :
            base(msg, innerException)
        {
            _type = type;
            Msg = msg;
        }

        public override String Message
        {
            // A null base message becomes empty, so the suffix is always there; for a type value
            // Foo the text ends with " (type=[Foo])".
            get { return (base.Message ?? String.Empty) + " (type=[" + _type.ToString() + "])"; }
        }

        public override string GetMessage(int maxLevelsToGet)
        {
            string msg = String.Empty;
            // The do-while writes this exception's line even when maxLevelsToGet is zero or
            // negative; with a budget of 2 and a chain of three, the first two messages are
            // returned.
            Exception e = this;
            do
            {
                // Inner exceptions add their Message property, so an inner Exception<T> also shows
                // its own type suffix.
                msg += e.Message + Environment.NewLine;
                e = e.InnerException;
                maxLevelsToGet--;
            } while (e != null && maxLevelsToGet > 0);

            return msg;
        }
    }

    // <sumary>
    // Walk through an exception (and its inner exceptions)
    // </sumary>
    public class WalkExceptions
    {
        /// <summary>
        /// Holds every exception already written in this walk, so that recursion into inner and
        /// aggregated exceptions does not write the same one twice.
        /// </summary>
        HashSet<Exception> _alreadySeenExceptions = new HashSet<Exception>();

        internal bool IncludeAllCallStacks { get; set; }

        public string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException) // 20_08_13
        {
            String msg = String.Empty;

            if (ex is ExceptionBase)
            {
                // A repeated visit yields an empty string, which also stops cycles back to this
                // exception.
                if (_alreadySeenExceptions.Contains(ex)) return string.Empty;
                _alreadySeenExceptions.Add(ex);

                if (includeExceptionName) msg = ex.GetType().ToString() + Environment.NewLine;
                else msg = String.Empty;
                // The override formats the whole chain below an ExceptionBase, so the depth budget
                // is passed on unchanged.
                msg += ((ExceptionBase)(object)ex).GetMessage(maxLevelsToGet);

                // May 2020
                if (IncludeAllCallStacks && !String.IsNullOrEmpty(msg) && !String.IsNullOrWhiteSpace(ex.StackTrace)) msg += Environment.NewLine + ex.StackTrace;
            }
            else
            {
                Exception currentLevelException = ex;
                do
                {
                    if (!_alreadySeenExceptions.Contains(ex))
                    {
                        _alreadySeenExceptions.Add(ex);

                        // An AggregateException gets no type line of its own, because each of its
                        // inner exceptions is walked and prints its own name.
                        if (includeExceptionName && !(ex is AggregateException)) msg = ex.GetType().ToString() + Environment.NewLine;
                        else msg = String.Empty;

                        if (manageAggregateException && currentLevelException is AggregateException) // 20_08_31
                        {
                            AggregateException exx = (currentLevelException as AggregateException);
                            foreach (Exception exxx in exx.InnerExceptions)
                            {
                                if (exxx != null && !_alreadySeenExceptions.Contains(exxx.InnerException))
                                {
                                    // Each aggregated exception gets the full depth budget, not a
                                    // reduced one.
                                    msg += GetMessage(includeExceptionName, exxx, maxLevelsToGet, manageAggregateException);
                                    _alreadySeenExceptions.Add(exxx);
                                }
                            }
                        }
                        else
                        {
                            _alreadySeenExceptions.Add(ex);

                            msg += currentLevelException.Message + Environment.NewLine;

                            // Recursion goes into the inner exception only while more than one
                            // level remains; with a budget of 3 it writes the outer message, the
                            // inner one at 2 and its inner one at 1, and stops there.
                            if (ex.InnerException != null && maxLevelsToGet > 1)
                            {
                                msg += GetMessage(includeExceptionName, ex.InnerException, maxLevelsToGet - 1, manageAggregateException);

                                // May 2020
                                if (IncludeAllCallStacks && !String.IsNullOrEmpty(msg) && !String.IsNullOrWhiteSpace(ex.InnerException.StackTrace)) msg += Environment.NewLine + ex.InnerException.StackTrace;

                                _alreadySeenExceptions.Add(ex.InnerException);
                            }
                        }
                    }

                    currentLevelException = currentLevelException.InnerException;
                    // Each pass down the chain uses one level of the budget.
                    maxLevelsToGet--;
                } while (currentLevelException != null && maxLevelsToGet > 0);
            }

            return msg;
        }
    }
}
