/*
 * Exception for cache errors, carrying an OrmCacheExceptionType. The constructors without a type
 * use Generic, and Throw always throws with "ORM Cache error: " put before the message.
 */
using ZalviRo.Core;
using System;

namespace ZalviRo.TabularData.OrmCache
{
    public class OrmCacheException : ZalviRo.Core.Exception<OrmCacheExceptionType>
    {
        public OrmCacheException(string msg, OrmCacheExceptionType type) : base(msg, null, type) { }
        public OrmCacheException(string msg) : base(msg, null, OrmCacheExceptionType.Generic) { }
        public OrmCacheException(string msg, Exception innerException, OrmCacheExceptionType type) : base(msg, innerException, type) { }
        public OrmCacheException(string msg, Exception innerException) : base(msg, innerException, OrmCacheExceptionType.Generic) { }
        public static void Throw(string s, OrmCacheExceptionType type) { throw new ZalviRo.TabularData.OrmCache.OrmCacheException("ORM Cache error: " + s, type); }
    }
}
