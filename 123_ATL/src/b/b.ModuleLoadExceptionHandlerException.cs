/*
 * Extends ModuleLoadException with a second exception, NestedException, kept beside the usual
 * InnerException. The serialization constructor and GetObjectData round-trip it under the key
 * "NestedException", so both must use the same key. ToString lays out the type, message, inner and
 * nested exceptions in one fixed template, turning nulls into empty text.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using System.Security;

namespace b
{
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// {0} takes the runtime type, {1} the message, {2} the InnerException text and {3} the
        /// NestedException text.
        /// </summary>
        private const String formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        private Exception _nestedException;

        protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            String key;
            Type exceptionType = typeof(Exception);
            key = "NestedException";
            // The key must match the one GetObjectData writes; SerializationInfo.GetValue throws
            // SerializationException when no value was stored under it.
            this.NestedException = (Exception)info.GetValue(key, exceptionType);
            GC.KeepAlive(this);
        }

        public ModuleLoadExceptionHandlerException(String message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public Exception NestedException
        {
            get
            {
                var result = this._nestedException;
                return result;
            }
            set
            {
                this._nestedException = value;
            }
        }

        /// <summary>
        /// Example: with only a message "load failed" and no inner or nested exception, the output
        /// shows the type and "load failed" followed by both marker pairs with empty lines between
        /// them.
        /// </summary>
        public override String ToString()
        {
            String innerText;
            String nestedText;
            // A null InnerException or NestedException becomes an empty string rather than failing
            // the ToString call.
            if (this.InnerException != null)
            {
                innerText = this.InnerException.ToString();
            }
            else
            {
                innerText = String.Empty;
            }
            if (this.NestedException != null)
            {
                nestedText = this.NestedException.ToString();
            }
            else
            {
                nestedText = String.Empty;
            }
            Object[] args = new Object[4];
            // GetType gives the runtime type, so a subclass shows its own name in {0}.
            Type thisType = base.GetType();
            args[0] = thisType;
            if (this.Message != null)
            {
                args[1] = this.Message;
            }
            else
            {
                args[1] = String.Empty;
            }
            if (innerText != null)
            {
                args[2] = innerText;
            }
            else
            {
                args[2] = String.Empty;
            }
            if (nestedText != null)
            {
                args[3] = nestedText;
            }
            else
            {
                args[3] = String.Empty;
            }
            var result = String.Format(formatString, args);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Calls the base first so the standard Exception fields are stored, then adds the nested
        /// exception typed as Exception for the deserialization constructor to read back.
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            Exception nestedException;
            Type exceptionType = typeof(Exception);
            nestedException = this.NestedException;
            info.AddValue("NestedException", nestedException, exceptionType);
            GC.KeepAlive(this);
        }
    }
}
