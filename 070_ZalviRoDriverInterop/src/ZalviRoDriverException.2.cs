using System;
using System.Security.Permissions; // For SecurityPermissionAttribute.

namespace ZalviRo.Driver.Interop
{
    /// <summary>
    /// Thrown when an DAL error occurs.
    /// </summary>
    public class ZalviRoDriverException : Exception
    {
        /// <summary>
        /// Default construcor
        /// </summary>
        public ZalviRoDriverException()
            : base()
        {
        }

        /// <summary>
        /// Value constructor
        /// </summary>
        /// <param name="message">Message</param>
        public ZalviRoDriverException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Value constructor
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="inner">Inner</param>
        public ZalviRoDriverException(string message,
           System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
