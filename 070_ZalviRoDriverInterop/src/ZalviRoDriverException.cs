/*
 * Exception thrown by the companies connector when opening its service channel fails; the
 * constructors only pass their arguments to Exception.
 */
using System;

namespace ZalviRo.Driver.Interop
{
    [Serializable]
    public class ZalviRoDriverException : Exception
    {
        public ZalviRoDriverException()
        {
        }

        public ZalviRoDriverException(string message)
            : base(message)
        {
        }

        public ZalviRoDriverException(string message, Exception inner)
            : base(message, inner)
        {
        }

    }
}
