/*
 * Exception for serialization errors in this namespace, carrying a SerializationExceptionEnum code
 * through the base Exception<T>. Overloads without a code use Generic, and the code-only overload
 * passes an empty message and no inner exception.
 */
using ZalviRo.Core;
using System;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class SerializationException : Exception<SerializationExceptionEnum>
    {
        public SerializationException(string msg, SerializationExceptionEnum type) : base(msg, null, type) { }
        public SerializationException(SerializationExceptionEnum type) : this(string.Empty, type) { }
        public SerializationException(string msg) : base(msg, null, SerializationExceptionEnum.Generic) { }

        public SerializationException(string msg, System.Exception innerException, SerializationExceptionEnum type)
            : base(msg, innerException, type) { }

        public SerializationException(string msg, System.Exception innerException)
            : base(msg, innerException, SerializationExceptionEnum.Generic) { }
    }
}
