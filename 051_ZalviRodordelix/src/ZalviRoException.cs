/*
 * Generic exception that carries a typed category value, appends it to its message, and renders
 * its inner-exception chain on request.
 */
namespace ZalviRo.dordelix
{
    using System;

    public class ZalviRoException<TZalviRoExceptionEnum> : ZalviRoExceptionBase
    {
        private TZalviRoExceptionEnum _type;

        public TZalviRoExceptionEnum Type
        {
            get
            {
                return _type;
            }
        }

        public ZalviRoException(string msg, Exception innerException, TZalviRoExceptionEnum type)
            : base(msg, innerException)
        {
            _type = type;
        }

        public override string Message
        {
            get
            {
                // For example, base message "Timeout" with type Read gives "Timeout
                // (type=[Read])".
                return (base.Message + " (type=[" + this.Type.ToString() + "])");
            }
        }

        /// <summary>
        /// Walks this exception and its inner exceptions, one line each, stopping after
        /// maxLevelsToGet lines. The do-while always emits the first message, even when
        /// maxLevelsToGet is zero or negative.
        /// </summary>
        public override string GetMessage(Int32 maxLevelsToGet)
        {
            var innerExceptionMessage = string.Empty;
            Exception innerException = this;

            do
            {
                innerExceptionMessage += innerException.Message + System.Environment.NewLine;
                innerException = innerException.InnerException;
                maxLevelsToGet--;
            } while (innerException != null && maxLevelsToGet > 0);

            return innerExceptionMessage;
        }
    }
}
