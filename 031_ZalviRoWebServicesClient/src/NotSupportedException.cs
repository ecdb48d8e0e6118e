/*
 * Exception describing an unsupported feature from a NotSupportedExceptionType value.
 */
using System;

namespace ZalviRo.Web.Services.Client
{
    /// <summary>
    /// Inside this namespace the name binds to this class rather than System.NotSupportedException,
    /// because enclosing-namespace types win over using directives.
    /// </summary>
    public class NotSupportedException : Exception
    {
        public NotSupportedExceptionType _exType;

        public NotSupportedException(NotSupportedExceptionType type)
        {
            _exType = type;
        }

        public override string Message
        {
            get
            {
                // Any type not matched below reports this fallback text.
                string s = "Unknown unsupported feature";

                switch(_exType)
                {
                    case NotSupportedExceptionType.MultiDimArrays:
                        s = "Multidimensional arrays are not supported";
                        break;
                    case NotSupportedExceptionType.CantResizeNonArray:
                        s = "Only arrays can be resized.";
                        break;
                    case NotSupportedExceptionType.CantGetSizeOnNonArray:
                        s = "Can't query array size on non array.";
                        break;
                }
                return s;
            }
        }
    }
}
