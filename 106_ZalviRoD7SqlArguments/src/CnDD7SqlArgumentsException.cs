/*
 * Defines the exception raised for argument-value errors and passes a
 * CnDD7SqlArgumentsExceptionEnum category to the ZalviRoException base. Overloads without a
 * category fall back to Generic, and overloads without an inner exception pass null.
 */
using ZalviRo.dordelix;
using System;

namespace ZalviRo.D7Sql.Arguments
{
    public class CnDD7SqlArgumentsException : ZalviRoException<CnDD7SqlArgumentsExceptionEnum>
    {

        public CnDD7SqlArgumentsException(string msg, CnDD7SqlArgumentsExceptionEnum type)
            : base(msg, null, type)
        {
        }

        public CnDD7SqlArgumentsException(string msg)
            : base(msg, null, CnDD7SqlArgumentsExceptionEnum.Generic)
        {
        }

        public CnDD7SqlArgumentsException(string msg, Exception innerException, CnDD7SqlArgumentsExceptionEnum type)
            : base(msg, innerException, type)
        {
        }

        public CnDD7SqlArgumentsException(string msg, Exception innerException)
            : base(msg, innerException, CnDD7SqlArgumentsExceptionEnum.Generic)
        {
        }

    }
}
