/*
 * Defines the application's exception type, which passes a message, an optional inner exception
 * and a DradaViaExceptionEnum category to the generic base exception; constructors without a
 * category use Generic.
 */
using System;

namespace DradaVia
{
    /// <summary>
    /// Category carried by DradaViaException; Generic is used when no category is given.
    /// </summary>
    public enum DradaViaExceptionEnum : int
    {
        Zero = 0,
        Generic = 1,
        /// <summary>
        /// Raised by OneSapHostServer when the configured host cannot be resolved to an IPv4
        /// address.
        /// </summary>
        CantGetSapServerIP = 2
    }

    public class DradaViaException : ZalviRo.dordelix.ZalviRoException<DradaViaExceptionEnum>
    {
        public DradaViaException(string msg, DradaViaExceptionEnum type)
            : base(msg, null, type)
        {
        }

        public DradaViaException(string msg)
            : base(msg, null, DradaViaExceptionEnum.Generic)
        {
        }

        public DradaViaException(string msg, Exception innerException, DradaViaExceptionEnum type)
            : base(msg, innerException, type)
        {
        }
        public DradaViaException(string msg, Exception innerException)
            : base(msg, innerException, DradaViaExceptionEnum.Generic)
        {
        }
    }
}
