/*
 * Serialization error carrying a SerializationExceptionEnum code, passed with the message and any
 * inner exception to the Exception<T> base. Constructors without a code use Generic, and the
 * code-only constructor uses an empty message.
 */
using ZalviRo.Core;
using System;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class SerializationException : Exception<SerializationExceptionEnum>
    {
        public SerializationException(string msg, SerializationExceptionEnum type)
            : base(msg, null, type)
        {
        }
        /// <summary>
        /// SerializeAsJson throws this with SingleValueExpected when a single-value result has more
        /// than one row.
        /// </summary>
        public SerializationException(SerializationExceptionEnum type)
            : this(string.Empty, type)
        {
        }
        public SerializationException(string msg)
            : base(msg, null, SerializationExceptionEnum.Generic)
        {
        }

        public SerializationException(string msg, Exception innerException, SerializationExceptionEnum type) : base(msg, innerException, type)
        {
        }

        public SerializationException(string msg, Exception innerException) : base(msg, innerException, SerializationExceptionEnum.Generic)
        {
        }
    }

}
