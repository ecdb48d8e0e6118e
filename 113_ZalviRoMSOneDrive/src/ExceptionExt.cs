// ReSharper disable once CheckNamespace

namespace ZalviRo.MS.OneDrive
{
    using System;

    /// <summary>
    /// Builds one message from an exception and up to maxLevelsToGet levels of inner exceptions, so
    /// COM callers get a readable text.
    /// </summary>
    internal static class ExceptionExt
    {
        public static string GetMessage(this Exception ex, bool includeExceptionName = true, int maxLevelsToGet = 3)
        {
            var ret = string.Empty;

            var ex2 = ex;
            // A do-while always runs the body once, so a maxLevelsToGet of zero or less still
            // yields one level.
            do 
            {
                if (includeExceptionName)
                {
                    ret = ex.GetType() + ": ";
                }

                // Graph service errors carry the server's own text in Error; Message is the
                // fallback when Error is absent.
                if (ex is global::Microsoft.Graph.ServiceException)
                {
                    var ex3 = ex as global::Microsoft.Graph.ServiceException;

                    if (ex3.Error != null)
                    {
                        ret += ex3.Error.Message;
                    }
                    else
                    {
                        ret += ex.Message;
                    }
                }
                else if (ex is AggregateException)
                {
                    var ex4 = ex as AggregateException;

                    ret += ex.Message;
                    // Each inner exception of an aggregate is appended after "; ", e.g. "outer;
                    // first; second".
                    foreach (var ex2agg in ex4.InnerExceptions)
                    {
                        ret += "; ";
                        if (ex2agg is global::Microsoft.Graph.ServiceException)
                        {
                            var ex3 = ex2agg as global::Microsoft.Graph.ServiceException;

                            if (ex3.Error != null)
                            {
                                ret += ex3.Error.Message;
                            }
                            else
                            {
                                ret += ex2agg.Message;
                            }
                        }
                        else
                        {
                            ret += ex2agg.Message;
                        }
                    }
                }
                else
                { 
                    ret += ex2.Message;
                }

                // Stops when no inner exception remains or the level budget (default 3) is used
                // up.
                ex2 = ex2.InnerException;
                maxLevelsToGet--;
            } while (ex2 != null && maxLevelsToGet > 0);

            return ret;
        }
    }
}
