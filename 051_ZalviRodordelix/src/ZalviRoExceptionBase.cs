/*
 These exception base and templated classes allow one to create custom exceptions, and descend from these exception bases that provide context-sensitive messages.
 */

namespace ZalviRo.dordelix
{
    using System;

    /// <summary>
    /// Abstract exception base whose subclasses decide how their inner-exception chain is rendered
    /// into text.
    /// </summary>
    public abstract class ZalviRoExceptionBase : Exception
    {
        public ZalviRoExceptionBase(string msg, Exception innerException)
            : base(msg, innerException)
        {
        }

        /// <summary>
        /// When includeExceptionName is true, a line with the exception's type name comes first.
        /// Base-derived exceptions then render through their own override; others are walked here.
        /// </summary>
        public static string GetMessage(bool includeExceptionName, Exception ex, int maxLevelsToGet)
        {
            string msg;
            if (includeExceptionName)
            {
                msg = ex.GetType().ToString() + System.Environment.NewLine;
            }
            else
            {
                msg = string.Empty;
            }

            if (ex is ZalviRoExceptionBase)
            {
                var nex = (ZalviRoExceptionBase)ex;
                msg += nex.GetMessage(maxLevelsToGet);
            }
            else
            {
                // For example, maxLevelsToGet 2 over three nested exceptions gives two lines. At
                // least one line is always added.
                do
                {
                    msg += ex.Message + System.Environment.NewLine;
                    ex = ex.InnerException;
                    maxLevelsToGet--;
                } while (ex != null && maxLevelsToGet > 0);
            }

            return msg;
        }
        public static string GetMessage(Exception ex, int maxLevelsToGet)
        {
            bool includeExceptionName = true;
            return GetMessage(includeExceptionName, ex, maxLevelsToGet);
        }
        /// <summary>
        /// Implemented by subclasses, and called by the static overload for exceptions of this
        /// type.
        /// </summary>
        public abstract string GetMessage(Int32 maxLevelsToGet);
    }
}
