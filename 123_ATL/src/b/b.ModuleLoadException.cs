/*
 * Serializable exception for a failed C++ module load; all three constructors pass straight to
 * Exception, and Nested is a fixed message text available to callers for a follow-on failure.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace b
{
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        public const String Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        /// Needed so deserialization can rebuild the exception; derived types call it to restore
        /// their own state too.
        /// </summary>
        protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public ModuleLoadException(String message, Exception innerException) : base(message, innerException)
        {
        }

        public ModuleLoadException(String message) : base(message)
        {
        }
    }
}
