/*
 * Builds readable text from an exception and its inner exceptions, and remembers each exception it
 * has printed so that shared or repeated ones show once. ExceptionBase instances print themselves
 * through their own GetMessage(int). Any other exception is printed here, recursing into its inner
 * exceptions and into each member of an AggregateException. One instance carries its seen set
 * across its recursive calls, so each top-level call needs a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Core {
	public class WalkExceptions {
        /// <summary>
        /// Holds every exception already written by this instance; a second visit to the same
        /// exception returns nothing.
        /// </summary>
        HashSet<Exception> _alreadySeenExceptions = new HashSet<Exception>();

        internal bool IncludeAllCallStacks { get; set; }

        public string GetMessage( bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException) {
            string res = string.Empty;
            if( ex is ExceptionBase) { 
                #region [C]... whn we can cast all the way down
                if( _alreadySeenExceptions.Contains( ex)) return String.Empty;

                _alreadySeenExceptions.Add( ex);

                if( includeExceptionName) {
                    res = ex.GetType().ToString() + System.Environment.NewLine;
                } else {
                    res = string.Empty;
                }

                res += ((ExceptionBase)ex).GetMessage( maxLevelsToGet);

                // The stack trace is added only when some text was produced.
                if( IncludeAllCallStacks && !string.IsNullOrEmpty( res) && !string.IsNullOrWhiteSpace( ex.StackTrace))
                    res += System.Environment.NewLine + ex.StackTrace;
                #endregion  ... [C] whn we can cast all the way down
            } else { 
                #region [C2]... nth other than count the number of levels to obey 'maxLevelsToGet'
                Exception ex2 = ex;
                do {
                    // Only the first pass does work, because after it ex is in the set. Later
                    // passes just step ex2 down the chain and count down the limit, while deeper
                    // levels are printed by the recursion below.
                    if( !_alreadySeenExceptions.Contains( ex)) {

                        _alreadySeenExceptions.Add( ex);

                        // An aggregate gets no type-name line, since only its members are printed.
                        if( includeExceptionName && (ex is AggregateException) == false) {
                            res = ex.GetType().ToString() + System.Environment.NewLine;
                        } else {
                            res = string.Empty;
                        }

                        if( manageAggregateException && ex2 is AggregateException) {
                            foreach( var e in (ex2 as AggregateException).InnerExceptions) {
                                // A member is skipped when it is null or when its own inner
                                // exception was already printed; each member gets the same limit,
                                // not a reduced one.
                                if( e != null && !_alreadySeenExceptions.Contains( e.InnerException)) {
                                    res += GetMessage( includeExceptionName, e, maxLevelsToGet, manageAggregateException);
                                    _alreadySeenExceptions.Add( e);
                                }
                            }
                        } else {
                            _alreadySeenExceptions.Add( ex);
                            res += ex2.Message + System.Environment.NewLine;
                            // With a chain A to B to C and a limit of 5, this prints A, then B at
                            // a limit of 4, then C at 3. With a limit of 1, only A's message
                            // appears.
                            if( ex.InnerException != null && maxLevelsToGet > 1) {
                                // The recursion gets the remaining count.
                                res += GetMessage( includeExceptionName, ex.InnerException, maxLevelsToGet - 1, manageAggregateException);

                                // Only the inner exception's stack trace is appended here, after
                                // its text.
                                if( IncludeAllCallStacks && !string.IsNullOrWhiteSpace( ex.InnerException.StackTrace))
                                    res += System.Environment.NewLine + ex.InnerException.StackTrace;

                                _alreadySeenExceptions.Add( ex.InnerException);
                            }
                        }
                    }

                    ex2 = ex2.InnerException;
                    maxLevelsToGet--;
                } while( ex2 != null && maxLevelsToGet > 0);
                #endregion  ... [C2] nth other than count the number of levels to obey 'maxLevelsToGet'
            }
            return res;
        }
	}
}
