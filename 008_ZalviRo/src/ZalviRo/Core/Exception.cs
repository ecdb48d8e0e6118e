using System;
using System.Security.Permissions;

namespace ZalviRo.Core
{
    /// <summary>
    /// A typed exception.  Allows for more specific exceptions to be used in the code for better error catching and handling
    /// </summary>
    /// <seealso cref="ExceptionBase"/>
    public class Exception<TExceptionEnum> : ExceptionBase
    {
        private TExceptionEnum _type;
        /// <summary>
        /// Keeps the constructor message unchanged, while Message adds the type suffix.
        /// </summary>
        private string _msg;


        /// <summary>
        /// The custom description message that can be passed for the exception
        /// </summary>
        public string Msg
        {
            get { return this._msg; }
            private set { this._msg = value; }
        }
        /// <summary>
        /// The Enume type for the exception
        /// </summary>
        public TExceptionEnum Type
        {
            get
            {
                return this._type;
            }
        }


        /// <summary>
        /// Construct the exception with a custom enum description
        /// </summary>
        /// <remarks>The inner exception is optional</remarks>
        /// <param name="type">Exception type (this type is useful when catching exceptions and handling them specifically)</param>
        /// <param name="msg">The description message for the exception</param>
        /// <see cref="Exception{Type}"/>
        public Exception(string msg, Exception innerException, TExceptionEnum type)
            : base(msg, innerException)
        {
            this._type = type;
            this._msg = msg;
        }


        public override string Message
        {
            get
            {
                // A null base message becomes empty, for example "Not found (type=[Missing])".
                return (base.Message ?? string.Empty) + " (type=[" + this._type.ToString() + "])";
            }
        }

        /// <summary>
        /// The count is checked only after the first line, so this exception's message appears even
        /// when maxLevelsToGet is 0 or below. With 3, at most three messages are listed, one per
        /// line.
        /// </summary>
        public override string GetMessage(int maxLevelsToGet)
        {
            var buff = string.Empty;

            Exception tmp = this;
            do
            {
                buff += tmp.Message + Environment.NewLine;
                tmp = tmp.InnerException;
                --maxLevelsToGet;
            }
            while (tmp != null && maxLevelsToGet > 0);

            return buff;
        }
    }
}
