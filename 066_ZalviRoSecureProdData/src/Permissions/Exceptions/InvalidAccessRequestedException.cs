using System;

namespace ZalviRo.Secure.ProdData.Permissions.Exceptions
{
    /// <summary>
    /// Exception which is thrown if a user attempts to access a resource for which he has no access.
    /// </summary>
    public class InvalidAccessRequestedException : ZalviRo.Core.Exception<InvalidAccessRequestedExceptionType>
    {
        /// <summary>
        /// Access which was requested for the access denied.
        /// </summary>
        public Rights RequestedAccess
        {
            // No constructor sets this, so it keeps the default Rights value unless the thrower
            // assigns it after construction. Constructors that take no type argument use
            // InvalidAccessRequestedExceptionType.Generic. The inner exception is null unless one
            // is passed.
            get;
            set;
        }

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">The unique exception type.</param>
        public InvalidAccessRequestedException(InvalidAccessRequestedExceptionType type
                                )
               : base(null, null, type)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="msg">message to accompany the exception.</param>
        /// <param name="type">The unique exception type.</param>
        public InvalidAccessRequestedException(string msg,
                                InvalidAccessRequestedExceptionType type
                                )
               : base(msg, null, type)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="msg">message to accompany the exception.</param>
        public InvalidAccessRequestedException(string msg
                                )
               : base(msg, null, InvalidAccessRequestedExceptionType.Generic)
        {
        }

       /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="msg">message to accompany the exception.</param>
        /// <param name="innerException">Inner exception which caused this exception to be thrown.</param>
        /// <param name="type">The unique exception type.</param>
        public InvalidAccessRequestedException(string msg, Exception innerException,
                                InvalidAccessRequestedExceptionType type
                                )
               : base(msg, innerException, type)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="msg">message to accompany the exception.</param>
        /// <param name="innerException">Inner exception which caused this exception to be thrown.</param>
        public InvalidAccessRequestedException(string msg, Exception innerException
                                )
               : base(msg, innerException, InvalidAccessRequestedExceptionType.Generic)
        {
        }

        #endregion Constructors
    }

}
