/*
 * Wraps Argon2 failures in an exception that carries an Argon2ExceptionType. The constructors that
 * take a type build their message from the native library's error text through
 * Wrapper.GetErrorMessage.
 */
using System;

namespace ZalviRo.Argon2
{
    public class Argon2Exception : Core.Exception<Argon2ExceptionType>
    {
        public Argon2Exception(Argon2ExceptionType type) : base(Wrapper.GetErrorMessage(type), null, type)
        {

        }
        /// <summary>
        /// The message is the native text for the type, then a comma, then msg. Constructors
        /// without a type fall back to Generic.
        /// </summary>
        public Argon2Exception(string msg, Argon2ExceptionType type) : base($"{Wrapper.GetErrorMessage(type)}, {msg}", null, type)
        {

        }
        public Argon2Exception(string msg) : base(msg, null, Argon2ExceptionType.Generic)
        {

        }
        public Argon2Exception(string msg, Exception innerException, Argon2ExceptionType type) : base(msg, innerException, type)
        {
        }
        public Argon2Exception(string msg, Exception innerException) : base(msg, innerException, Argon2ExceptionType.Generic)
        {
        }
    }
}
