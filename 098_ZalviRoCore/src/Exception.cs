/*
 * An exception that carries a value of its type parameter and shows it in Message. It renders
 * itself plus a limited number of inner exceptions, one per line, for the shared walker in
 * ExceptionBase.
 */
using System;

namespace ZalviRo.Core {

    public class Exception<TExceptionEnum> : ExceptionBase {
        private TExceptionEnum _type;
        public string Msg { get; private set; }

        public TExceptionEnum Type { get { return _type; } }

        public Exception( string msg, Exception innerException, TExceptionEnum type) : base( msg, innerException) {
            this._type = type;
            Msg = msg;
        }
        /// <summary>
        /// For a message "disk full" with type Io, this reads "disk full (type=[Io])".
        /// </summary>
        public override string Message {
            get {
                return (base.Message ?? string.Empty) + " (type=[" + _type.ToString() + "])";
            }
        }

        // maxLevelsToGet -> include N levels of innerException in the message
        public override string GetMessage( int maxLevelsToGet) {
            // The loop runs at least once, so a limit of 0 or less still yields this exception's
            // own message. With a limit of 2 and a chain of three, the first two messages come
            // back, one per line.
            string s = string.Empty;
            Exception e = this;
            do {
                s += e.Message + System.Environment.NewLine;

                e = e.InnerException;

                maxLevelsToGet--;
            } while( e != null && maxLevelsToGet > 0);

            return s;
        }
    }
}
