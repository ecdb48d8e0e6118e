/*
 * Turns an exception and its chain of inner exceptions into text for the ExceptionBase.GetMessage
 * overloads. One instance serves one top-level call, and its set of already-seen exceptions is
 * shared across the recursive calls so that each exception contributes its text once. Exceptions
 * derived from ExceptionBase format themselves through their own GetMessage(int). Other exceptions
 * are written level by level, with recursion into inner exceptions and into the children of an
 * AggregateException, and IncludeAllCallStacks adds stack traces.
 */
using System;
using System.Collections.Generic;



namespace ZalviRo.Core
{
    public class WalkExceptions
    {
        /// <summary>
        /// Exception does not override equality, so this set matches exceptions by reference
        /// identity.
        /// </summary>
        private HashSet<Exception> _alreadySeenExceptions = new HashSet<Exception>();

        internal bool IncludeAllCallStacks { get; set; }

        public string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)
        {
            string buff = string.Empty;

            // An ExceptionBase already written by this instance contributes an empty string;
            // otherwise it is marked as seen before its text is built.
            if (ex is ExceptionBase)
            {
                if (this._alreadySeenExceptions.Contains(ex))
                {
                    return string.Empty;
                }
                this._alreadySeenExceptions.Add(ex);
                if (includeExceptionName)
                {
                    buff = ex.GetType().ToString() + Environment.NewLine;
                }
                else
                {
                    buff = string.Empty;
                }

                // The exception walks its own levels here; Exception<T>, for example, writes one
                // Message line per level up to maxLevelsToGet.
                buff += ((ExceptionBase)ex).GetMessage(maxLevelsToGet);

                // The stack trace is added once, after the text, and only when some text was
                // produced.
                if (this.IncludeAllCallStacks && !string.IsNullOrEmpty(buff) && !string.IsNullOrWhiteSpace(ex.StackTrace))
                {
                    buff += Environment.NewLine + ex.StackTrace;
                }
            }
            else
            {
                Exception tmp = ex;
                do
                {
                    if (!this._alreadySeenExceptions.Contains(ex))
                    {
                        this._alreadySeenExceptions.Add(ex);
                        // The type name of an AggregateException wrapper is left out; only the
                        // type names of its children appear, through the recursive calls.
                        if (includeExceptionName && !(ex is AggregateException))  // Only used this when Task (Parallel theoritically throw sthis otherwise pointless)
                        {
                            buff = ex.GetType().ToString() + Environment.NewLine;
                        }
                        else
                        {
                            buff = string.Empty;
                        }
                        // When aggregate handling is on, each non-null child is formatted
                        // recursively with the same level budget. The children's text replaces the
                        // aggregate's own message.
                        if (manageAggregateException && tmp is AggregateException)  // Only used this when Task (Parallel theoritically throw sthis otherwise pointless)
                        {
                            foreach (var exception in (tmp as AggregateException).InnerExceptions)
                            {
                                if (exception != null && !this._alreadySeenExceptions.Contains(exception.InnerException))
                                {
                                    buff += this.GetMessage(includeExceptionName, exception, maxLevelsToGet, manageAggregateException);
                                    this._alreadySeenExceptions.Add(exception);
                                }
                            }
                        }
                        else
                        {
                            this._alreadySeenExceptions.Add(ex);
                            buff += tmp.Message + Environment.NewLine;

                            if ((ex.InnerException != null) && (maxLevelsToGet > 1))
                            {
                                // The recursive call receives the level count left after this
                                // level, so the limit applies to the chain as a whole.
                                buff += this.GetMessage(includeExceptionName, ex.InnerException, maxLevelsToGet - 1, manageAggregateException);
                                // The inner exception's stack trace is added after that inner
                                // exception's text, not after the outer message.
                                if (this.IncludeAllCallStacks && !string.IsNullOrWhiteSpace(ex.InnerException.StackTrace))
                                {
                                    buff += Environment.NewLine + ex.InnerException.StackTrace;
                                }
                                this._alreadySeenExceptions.Add(ex.InnerException);
                            }
                        }
                    }

                    tmp = tmp.InnerException;
                    --maxLevelsToGet;
                }
                while (tmp != null && maxLevelsToGet > 0);
            }

            // Returns an empty string when every exception reached had already been written by
            // this instance.
            return buff;
        }
    }
}
