/*
 * Exception type whose kind is an M3MIExceptionKind. Native return codes map to kinds by a plain
 * numeric cast, and the MvxSock message ID travels in ErrorMessageId. ThrowM3MIException assembles
 * the error text from the native last error, the code, the message ID and the transaction context,
 * then throws.
 */
using ZalviRo.Core;
using System;

namespace ZalviRo.M3.MI.Client
{
    public class M3MIException : Exception<M3MIExceptionKind>
    {
        public string ErrorMessageId { get; set; }

        public string MI { get; set; }

        public M3MIException(string msg, M3MIExceptionKind type, string errorMessageId = null) :
            base(msg, null, type)
        {
            ErrorMessageId = errorMessageId;
        }

        public M3MIException(string msg, Exception innerException, M3MIExceptionKind type, string errorMessageId = null) :
            base(msg, innerException, type)
        {
            ErrorMessageId = errorMessageId;
        }

        public M3MIException(string msg) :
            this(msg, null, M3MIExceptionKind.Generic)
        {
        }

        public M3MIException(string msg, Exception innerException) :
            this(msg, innerException, M3MIExceptionKind.Generic)
        {
        }

        /// <summary>
        /// The return code is cast straight to the kind, so code n becomes the enum member with
        /// value n.
        /// </summary>
        public M3MIException(string msg, uint rc, string errorMessageId = null) :
            this(msg, (M3MIExceptionKind)rc, errorMessageId)
        {
        }

        public M3MIException(string msg, Exception innerException, uint rc) :
            base(msg, innerException, (M3MIExceptionKind)rc)
        {
        }

        public static void ThrowM3MIException(uint rc, string lastError, string errorMessageId, string trx, string mi)
        {
            // Traced with rc 7, lastError "Failed", id "X1", trx "T", mi "M": "Failed (7, X1,
            // Transaction: M.T)". Without a transaction it ends ", Program: M)".
            string msg = lastError + " (" + rc.ToString();
            if (!string.IsNullOrWhiteSpace(errorMessageId))
            {
                msg = msg + ", " + errorMessageId;
            }
            if (!string.IsNullOrWhiteSpace(trx))
            {
                msg += ", Transaction: ";
                if (!string.IsNullOrWhiteSpace(mi))
                {
                    msg = msg + mi + '.';
                }
                msg += trx;
            }
            else if (!string.IsNullOrWhiteSpace(mi))
            {
                msg = msg + ", Program: " + mi;
            }
            msg += ")";

            throw new M3MIException(msg, rc, errorMessageId);
        }

        public static void ThrowM3MIException(uint rc, string lastError, string errorMessageId)
        {
            ThrowM3MIException(rc, lastError, errorMessageId, null, null);
        }

        /// <summary>
        /// True only when the kind is ErrorFromMvxSockAccess and the message ID matches exactly.
        /// </summary>
        public bool IsM3MRS001MI_NoDataError()
        {
            return Type == M3MIExceptionKind.ErrorFromMvxSockAccess && ErrorMessageId == "CR43303";
        }
    }
}
