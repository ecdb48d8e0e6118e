/*
 * Flattens an exception and its chain of inner exceptions into a list, then formats that list as
 * text with one line per exception. GetExceptions clears a per-instance seen-set and hands off to
 * a recursive walker that uses the set to skip exceptions it has already collected. When asked,
 * that walker expands an AggregateException into its children instead of listing the aggregate
 * itself. GetMessage builds on GetExceptions and can prefix type names and clip each entry.
 * Because the seen-set is an instance field reset on each call, one instance must not be used by
 * two threads at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELNERA
{
    class WalkExceptions : IDisposable
    {
        /// <summary>
        /// One set is shared by all recursion levels of a single GetExceptions call, so an
        /// exception reached both through the chain and through recursion is listed once.
        /// </summary>
        HashSet<Exception> _alreadySeenExceptions = new HashSet<Exception>();

        public WalkExceptions()
        {
        } // public WalkExceptions()

        /// <summary>
        /// Each entry ends with a newline. A positive shortenRowsByLineMaxLength joins the name and
        /// the message with ": " and clips the entry. Zero or less puts a newline before the
        /// message, even when the name is left out, so the entry then starts with an empty line.
        /// </summary>
        public string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException, int shortenRowsByLineMaxLength)
        {
            string messageToShow = null;
            IList<Exception> exceptions = GetExceptions(ex, maxLevelsToGet, manageAggregateException);

            StringBuilder sb = new StringBuilder();
            foreach(Exception exception in exceptions)
            {
                messageToShow = string.Empty;
                if (includeExceptionName)
                {
                    messageToShow = exception.GetType().ToString();
                } // if (includeExceptionName)

                if (0 < shortenRowsByLineMaxLength)
                {
                    messageToShow += ": ";
                } // if (0 < shortenRowsByLineMaxLength)
                else
                {
                    messageToShow += Environment.NewLine;
                } // else [if (0 < shortenRowsByLineMaxLength)]

                messageToShow += exception.Message;

                if (0 < shortenRowsByLineMaxLength)
                {
                    // j is the smaller of the limit and the length, and i raises it to at least 32
                    // but never past the length. With a limit of 10, a 50-character entry keeps 32
                    // characters plus "..."; a limit of 100 keeps all 50 and adds nothing. Entries
                    // of 32 characters or fewer are never clipped.
                    int b, i, j;
                    b = messageToShow.Length;
                    j = (shortenRowsByLineMaxLength < b) ? shortenRowsByLineMaxLength : b;
                    i = (32 > j) ? 32 : ((shortenRowsByLineMaxLength < b) ? shortenRowsByLineMaxLength : b);
                    if (i > b)
                    {
                        i = b;
                    } // if (i > b)
                    string s;
                    s = messageToShow.Substring(0, i);
                    messageToShow = s;
                    if (messageToShow.Length < b)
                    {
                        messageToShow += "...";
                    } // if (messageToShow.Length < b)
                } // if (shortenRowsByLineMaxLength > 0)

                sb.Append(messageToShow);
                sb.Append(Environment.NewLine);
            } // foreach(Exception exception in exceptions)

            string retRow = sb.ToString();
            System.GC.KeepAlive(this); //as I saw it on Net
            return retRow;
        } // public string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException, int shortenRowsByLineMaxLength)

        public string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)
        {
            return GetMessage(includeExceptionName, ex, maxLevelsToGet, manageAggregateException, 0);
        } // public string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet, bool manageAggregateException)

        /// <summary>
        /// The set is reset first so that exceptions from an earlier call on this instance are not
        /// suppressed. A limit of 1 collects only ex itself, and values of 0 or less behave the
        /// same because the loop body runs once. A null ex throws NullReferenceException when its
        /// InnerException is read.
        /// </summary>
        public IList<Exception> GetExceptions(Exception ex, int maxLevelsToGet, bool manageAggregateException)
        {
            IList<Exception> ret = null;
            _alreadySeenExceptions.Clear();
            ret = GetExceptionsInternal(ex, maxLevelsToGet, manageAggregateException);
            return ret;
        } // public IList<Exception> GetExceptions(Exception ex, int maxLevelsToGet, bool manageAggregateException)

        /// <summary>
        /// Each pass handles one exception, then steps to its InnerException with one level fewer.
        /// For example, A→B→C with a limit of 3: A is added, and recursion on B returns B and C.
        /// The loop then revisits B and C, finds them already seen and adds nothing, giving A, B,
        /// C.
        /// </summary>
        private IList<Exception> GetExceptionsInternal(Exception ex, int maxLevelsToGet, bool manageAggregateException)
        {
            List<Exception> resultList = null;
            resultList = new List<Exception>();
            do
            {
                if (!_alreadySeenExceptions.Contains(ex))
                {
                    _alreadySeenExceptions.Add(ex);

                    // The aggregate itself is not listed. Each non-null child is walked with the
                    // same limit, and a child is skipped when its own InnerException is already
                    // seen. Afterwards the loop steps to the aggregate's InnerException, which is
                    // its first child, so that child is then found already seen.
                    if (manageAggregateException && ZalviRo.MfcInterop.Helper.IsAggregateException(ex))
                    {
                        System.AggregateException a = ex as System.AggregateException;
                        foreach (Exception csex in a.InnerExceptions)
                        {
                            if ((null != csex) && !_alreadySeenExceptions.Contains(csex.InnerException))
                            {
                                resultList.AddRange(GetExceptionsInternal(csex, maxLevelsToGet, manageAggregateException));
                                _alreadySeenExceptions.Add(csex);
                            } // if ((null != csex) && !_alreadySeenExceptions.Contains(csex.InnerException))
                        } // foreach (Exception csex in a.InnerExceptions)
                    } // if(manageAggregateException && Helper.IsAggregateException(ex))
                    else
                    {
                        resultList.Add(ex);
                        _alreadySeenExceptions.Add(ex);
                        // Recursion happens only while more than one level remains, and it passes
                        // one level fewer down.
                        if ((null != ex.InnerException) && (1 < maxLevelsToGet))
                        {
                            resultList.AddRange(GetExceptionsInternal(ex.InnerException, maxLevelsToGet - 1, manageAggregateException));
                            _alreadySeenExceptions.Add(ex.InnerException);
                        } // if (null != ex.InnerException)
                    } // else [if(manageAggregateException && Helper.IsAggregateException(ex))]
                } // if (!alreadySeenExceptions.Contains(ex))

                ex = ex.InnerException;
                maxLevelsToGet--;
            } while (null != ex && 0 < maxLevelsToGet);

            System.GC.KeepAlive(this); // as I saw in an imterop presentation 
            return resultList;
        } // private IList<Exception> GetExceptionsInternal(Exception ex, int maxLevelsToGet, bool manageAggregateException)

        /// <summary>
        /// Holds nothing to release. The seen-set is not cleared here and is left to the garbage
        /// collector.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            if (Disposing)
            {
            } // if (Disposing)
        } // protected virtual void Dispose(bool Disposing)

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
            System.GC.KeepAlive(this); // as I saw in an imterop presentation 
        } // public void Dispose()
    }
}
