/*
 * Exception for repository configuration errors that carries a RepositoryExceptionExceptionEnum
 * category. Constructors that take no category use Generic, and those that take no inner exception
 * pass null to the base.
 */
using System;
using ZalviRo.Core;

namespace ZalviRo.Configuration.Repositories
{
    public class RepositoryException : ZalviRo.Core.Exception<RepositoryExceptionExceptionEnum>
    {
        #region Constructors

        public RepositoryException(string msg, RepositoryExceptionExceptionEnum type)
            : base(msg, null, type)
        {
        }

        /// <summary>
        /// Used where no specific category applies; FromString passes NoConfigData explicitly
        /// through the category overloads instead.
        /// </summary>
        public RepositoryException(string msg)
            : base(msg, null, RepositoryExceptionExceptionEnum.Generic)
        {
        }


        public RepositoryException(string msg, System.Exception innerException, RepositoryExceptionExceptionEnum type)
            : base(msg, innerException, type)
        {
        }

        public RepositoryException(string msg, System.Exception innerException)
            : base(msg, innerException, RepositoryExceptionExceptionEnum.Generic)
        {
        }
        #endregion
    }
}
