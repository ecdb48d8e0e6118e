/*
 * Exception whose message is chosen from an InvokeExceptionType value rather than passed to the
 * base constructor.
 */
using System;

namespace ZalviRo.Web.Services.Client
{
    public class InvokeException : Exception
    {
        /// <summary>
        /// Public field set only by the constructor.
        /// </summary>
        public InvokeExceptionType _exType;

        public InvokeException(InvokeExceptionType type)
        {
            _exType = type;
        }

        public override string Message
        {
            get
            {
                // Any type not matched below, including values added to the enum later, reports
                // "General error".
                string s = "General error";

                switch (_exType)
                {
                    case InvokeExceptionType.MethodInfoIsNull:
                        s = "Method information is not available.";
                        break;
                    case InvokeExceptionType.ServiceDescriptionIsNull:
                        s = "Service description is not available.";
                        break;
                    case InvokeExceptionType.ServiceObjectIsNull:
                        s = "Service object is not available.";
                        break;
                }
                return s;
            }
        }
    }
}
