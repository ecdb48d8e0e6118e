/*
 * Defines the client's exception, which carries a CnDOAuth2ClientExceptionType together with a
 * message and an optional inner exception. The constructors accept these in several argument
 * orders. Those without a type use Generic, and the one taking only a type uses the type's name as
 * the message. GetScopes raises FacilityNotFound through the type-then-message form.
 */
namespace ZalviRo.OAuth2.Client
{
    public class CnDOAuth2ClientException : ZalviRo.Core.Exception<CnDOAuth2ClientExceptionType>
    {
        public CnDOAuth2ClientException(string msg, CnDOAuth2ClientExceptionType type)
            : base(msg, innerException: null, type: type)
        {
        }

        public CnDOAuth2ClientException(CnDOAuth2ClientExceptionType type, string msg)
            : base(msg: msg, innerException: null, type: type)
        {
        }

        public CnDOAuth2ClientException(CnDOAuth2ClientExceptionType type)
            : base(type.ToString(), innerException: null, type: type)
        {
        }

        public CnDOAuth2ClientException(string msg)
            : base(msg: msg, innerException: null, type: CnDOAuth2ClientExceptionType.Generic)
        {
        }

        public CnDOAuth2ClientException(string msg, System.Exception innerException, CnDOAuth2ClientExceptionType type)
            : base(msg, innerException: innerException, type: type)
        {
        }

        public CnDOAuth2ClientException(CnDOAuth2ClientExceptionType type, string msg, System.Exception innerException)
            : base(msg, innerException: innerException, type: type)
        {
        }

        public CnDOAuth2ClientException(string msg, System.Exception innerException)
            : base(msg: msg, innerException: innerException, type: CnDOAuth2ClientExceptionType.Generic)
        {
        }

        public CnDOAuth2ClientException(System.Exception innerException, string msg)
            : base(msg: msg, innerException: innerException, type: CnDOAuth2ClientExceptionType.Generic)
        {
        }
    }
}
