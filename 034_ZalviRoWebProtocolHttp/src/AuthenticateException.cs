/*
 * Exception type for authentication failures that carries an AuthenticateExceptionEnum category
 * beside the message. The overloads without an explicit category use Generic, and those without an
 * inner exception pass null to the base.
 */
using System;
using ZalviRo.Core;
using ZalviRo.Web.Protocol.Http;

namespace ZalviRo.Web.Protocol.Http
{
    public class AuthenticateException : Core.Exception<AuthenticateExceptionEnum>
    {
        public AuthenticateException(string msg, AuthenticateExceptionEnum type)
            : base(msg, null, type)
        {
        }

        public AuthenticateException(string msg)
            : base(msg, null, AuthenticateExceptionEnum.Generic)
        {
        }

        public AuthenticateException(string msg, System.Exception innerException, AuthenticateExceptionEnum type)
            : base(msg, innerException, type)
        {
        }

        public AuthenticateException(string msg, System.Exception innerException)
            : base(msg, innerException, AuthenticateExceptionEnum.Generic)
        {
        }

    }

}
