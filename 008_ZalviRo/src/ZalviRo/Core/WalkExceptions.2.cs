/*
 * Builds readable text from chains of nested exceptions. ExceptionBase lets subclasses render
 * their own chain, and its static GetMessage overloads pass the work to a new WalkExceptions.
 * WalkExceptions keeps a set of exceptions already handled, so an instance reached again adds no
 * text. Exception<TExceptionEnum> carries an enum-typed category that is appended to its Message.
 * Text is built one line per exception with Environment.NewLine, up to maxLevelsToGet levels of
 * nesting.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Core
{
    public abstract class ExceptionBase : Exception
    {
        /// <summary>
        /// Implementations return text for this exception and its inner exceptions, up to
        /// maxLevelsToGet levels.
        /// </summary>
        public abstract string GetMessage( int maxLevelsToGet );

        #region CONSTRUCTORS

        public ExceptionBase(string msg, Exception innerException) : base(msg, innerException) { }
        #endregion

        #region GETMESSAGE

        /// <summary>
        /// Sets manageAggregateException to true. The two-argument overload below also sets
        /// includeExceptionName to true.
        /// </summary>
        public static string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet)
        {
            return GetMessage( includeExceptionName, ex, maxLevelsToGet, true );
        }

        public static string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)
        {
            // A new walker is made for each call, so exceptions seen in one call do not affect the
            // next.
            WalkExceptions we = new WalkExceptions();
            return we.GetMessage(includeExceptionName, ex, maxLevelsToGet, manageAggregateException);
        }
        public static string GetMessage(Exception ex, int maxLevelsToGet)
        {
            return GetMessage(true, ex, maxLevelsToGet);
        }

        #endregion
    }

    public class Exception<TExceptionEnum> : ExceptionBase
    {
        /// <summary>
        /// Msg keeps the message exactly as passed to the constructor, without the type suffix that
        /// Message adds.
        /// </summary>
        public string Msg { get; private set; }

        public TExceptionEnum Type { get { return _type; } }
        private TExceptionEnum _type;

        public Exception(string msg, Exception innerException, TExceptionEnum type)
            : base(msg, innerException)
        {
            _type = type;
            Msg = msg;
        }

        public override string Message
        {
            get
            {
                // For message "Timeout" and type Network, this gives "Timeout (type=[Network])". A
                // null base message becomes an empty prefix.
                return (base.Message ?? string.Empty) + " (type=[" + _type.ToString() + "])";
            }
        }
        #region GETMESSAGE

        /// <summary>
        /// Follows InnerException and writes one line for each level. Because the loop is a
        /// do-while, this exception's line is always written, even when maxLevelsToGet is 0 or
        /// less. For a chain A, B, C with a limit of 2, lines are written for A and B. Each line
        /// uses the virtual Message, so a nested Exception&lt;T&gt; also gets its type suffix.
        /// </summary>
        public override string GetMessage(int maxLevelsToGet)
        {
            string methodResult = String.Empty;
            Exception exception = this;
            do
            {
                methodResult += exception.Message + Environment.NewLine;
                exception = exception.InnerException;
                maxLevelsToGet--;
            } while ((exception != null) && (maxLevelsToGet > 0));
            return methodResult;
        }

        #endregion

    }

    public class WalkExceptions
    {
        /// <summary>
        /// Every exception already rendered during this walker's life is stored here and skipped
        /// later.
        /// </summary>
        private HashSet<Exception> _alreadySeenExceptions = new HashSet<Exception>();

        public string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)
        {
            string methodResult = string.Empty;

            // An ExceptionBase is rendered by its own GetMessage, headed by its type name when
            // requested. If the same instance comes up again, this call returns an empty string.
            if (ex is ExceptionBase)
            {
                if (_alreadySeenExceptions.Contains(ex))
                    return string.Empty;
                _alreadySeenExceptions.Add(ex);

                if (includeExceptionName)
                    methodResult = ex.GetType().ToString() + Environment.NewLine;
                else
                    methodResult = string.Empty;
                methodResult += ((ExceptionBase)ex).GetMessage(maxLevelsToGet);
            }
            else
            {
                Exception exception = ex;
                do
                {
                    if (!_alreadySeenExceptions.Contains(ex))
                    {
                        _alreadySeenExceptions.Add(ex);
                        if (includeExceptionName && !(ex is AggregateException))
                            methodResult = ex.GetType().ToString() + Environment.NewLine;
                        else
                            methodResult = string.Empty;
                        // For an AggregateException, each non-null inner exception is rendered by
                        // recursion with the same level budget, and no name line is written for
                        // the aggregate itself. Any other exception writes its message line and
                        // then renders its inner exception by recursion with one level fewer.
                        if (manageAggregateException && exception is AggregateException)
                        {
                            AggregateException ae = exception as AggregateException;
                            foreach (Exception ex2 in ae.InnerExceptions)
                            {
                                if ((ex2 != null) && (!_alreadySeenExceptions.Contains(ex2.InnerException)))
                                {
                                    methodResult += GetMessage(includeExceptionName, ex2, maxLevelsToGet, manageAggregateException);
                                    _alreadySeenExceptions.Add(ex2);
                                }
                            }
                        }
                        else
                        {
                            _alreadySeenExceptions.Add(ex);
                            methodResult += exception.Message + Environment.NewLine;
                            if ((ex.InnerException != null) && (maxLevelsToGet > 1))
                            {
                                // Inner exceptions are followed by recursion with the level
                                // budget left after this level.
                                methodResult += GetMessage(includeExceptionName, ex.InnerException, maxLevelsToGet - 1, manageAggregateException);
                                _alreadySeenExceptions.Add(ex.InnerException);
                            }
                        }
                    }
                    // With a limit of 3, this loop steps at most three exceptions down the
                    // InnerException chain from the one passed in.
                    exception = exception.InnerException;
                    maxLevelsToGet--;
                } while ((exception != null) && (maxLevelsToGet > 0));
            }
            return methodResult.ToString();
        }
    }
}
