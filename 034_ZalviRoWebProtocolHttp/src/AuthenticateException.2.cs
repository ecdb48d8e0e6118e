/*
 * Defines the authentication error type, which passes a message, an optional inner exception and
 * an AuthenticateExceptionEnum category to its generic Exception base.
 */
using System;

using ZalviRo.Core;

namespace ZalviRo.Web.Protocol.Http
{
    public class AuthenticateException : Exception<AuthenticateExceptionEnum>
    {
        public AuthenticateException(string msg, AuthenticateExceptionEnum type) : base(msg, null, type)
        {
        }

        /// <summary>
        /// Overloads without a category fall back to AuthenticateExceptionEnum.Generic.
        /// </summary>
        public AuthenticateException(string msg) : base(msg, null, AuthenticateExceptionEnum.Generic)
        {
        }

        public AuthenticateException(string msg, Exception innerException, AuthenticateExceptionEnum type) : base(msg, innerException, type)
        {
        }

        public AuthenticateException(string msg, Exception innerException) : base(msg, innerException, AuthenticateExceptionEnum.Generic)
        {
        }
    }
}
