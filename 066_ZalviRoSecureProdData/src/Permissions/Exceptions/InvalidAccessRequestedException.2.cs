/*
 * Exception type for invalid access requests. It carries a type code through the base exception
 * and also the requested Rights.
 */
using System;

namespace ZalviRo.Secure.ProdData.Permissions.Exceptions
{
    public class InvalidAccessRequestedException : ZalviRo.Core.Exception<InvalidAccessRequestedExceptionType>
    {
        /// <summary>
        /// No constructor sets this, so callers assign it after construction.
        /// </summary>
        public Rights RequestedAccess { get; set; }

        #region "constructors"

        /// <summary>
        /// Both the message and the inner exception are passed as null here.
        /// </summary>
        public InvalidAccessRequestedException(InvalidAccessRequestedExceptionType type) :
            base(null, null, type)
		{
		}

		/// <summary>
		/// Constructors without a type argument use InvalidAccessRequestedExceptionType.Generic,
		/// and those without an inner exception pass null.
		/// </summary>
		public InvalidAccessRequestedException( string msg) :
            base(msg, null, InvalidAccessRequestedExceptionType.Generic)
		{
		}

		public InvalidAccessRequestedException( string msg, Exception innerException) :
            base(msg, innerException, InvalidAccessRequestedExceptionType.Generic)
		{
		}

		public InvalidAccessRequestedException( string msg, InvalidAccessRequestedExceptionType type) : 
            base(msg, null, type)
		{
		}

        public InvalidAccessRequestedException(string msg, Exception innerException, InvalidAccessRequestedExceptionType type) 
            : base(msg, innerException, type)
		{
		}

        #endregion
    }
}
