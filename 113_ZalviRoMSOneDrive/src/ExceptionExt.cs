// ReSharper disable once CheckNamespace

namespace ZalviRo.MS.OneDrive
{
    using System;

    internal static class ExceptionExt
    {
        /// <summary>
        /// Flattens an exception chain into one line: each level adds "; " plus, optionally, the
        /// runtime type name and a message, up to maxLevelsToGet levels. For example, an Exception
        /// "A" wrapping an IOException "B" gives "System.Exception: A; System.IO.IOException: B".
        /// ex must not be null, because the first pass dereferences it.
        /// </summary>
        public static string GetMessage(this Exception ex, bool includeExceptionName = true, int maxLevelsToGet = 3)
        {
            var ret = string.Empty;

            var current = ex;
            // This is a do-while loop, so the top-level exception is always written, even when
            // maxLevelsToGet is zero or negative.
            do 
            {
                if (current != ex)
                {
                    ret += "; ";
                }

                if (includeExceptionName)
                {
                    ret += current.GetType() + ": ";
                }

                // Graph service errors carry their detail in Error, so Error.Message is preferred.
                // The exception's own Message is the fallback when Error is null.
                if (current is global::Microsoft.Graph.ServiceException)
                {
                    var serviceException = current as global::Microsoft.Graph.ServiceException;

                    if (serviceException.Error != null)
                    {
                        ret += serviceException.Error.Message;
                    }
                    else
                    {
                        ret += current.Message;
                    }
                }
                else if (current is AggregateException)
                {
                    var aggregateException = current as AggregateException;

                    ret += current.Message;
                    // Each wrapped exception of an AggregateException gets its own "; "-separated
                    // entry, one level deep, without walking that exception's own inner chain.
                    foreach (var innerException in aggregateException.InnerExceptions)
                    {
                        ret += "; ";
                        if (innerException is global::Microsoft.Graph.ServiceException)
                        {
                            var serviceException = innerException as global::Microsoft.Graph.ServiceException;

                            if (serviceException.Error != null)
                            {
                                ret += serviceException.Error.Message;
                            }
                            else
                            {
                                ret += innerException.Message;
                            }
                        }
                        else
                        {
                            ret += innerException.Message;
                        }
                    }
                }
                else
                { 
                    ret += current.Message;
                }

                // The walk continues into InnerException. For an AggregateException that is its
                // first wrapped exception.
                current = current.InnerException;
                // Each level counts against the limit, so the default of 3 stops after the outer
                // exception and two inner ones.
                maxLevelsToGet--;
            } while (current != null && maxLevelsToGet > 0);

            return ret;
        }
    }
}
