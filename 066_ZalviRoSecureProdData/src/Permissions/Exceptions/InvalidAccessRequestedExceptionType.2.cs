using System;

namespace ZalviRo.Secure.ProdData.Permissions.Exceptions {
    /// <summary>
    /// Specifies the type of need that generated the exception.
    /// </summary>
    public enum InvalidAccessRequestedExceptionType {

        /// <summary>
        /// No specific access exception.
        /// </summary>
        Zero,

        /// <summary>
        /// Exception thrown for an unexpected reason.
        /// </summary>
        Generic,

        /// <summary>
        /// Exception thrown when an invalid permission was requested. This usually means a user gave a correct
        /// requested permission but an unknown type of object.
        /// </summary>
        InvalidAccessRequested,

    }

}
