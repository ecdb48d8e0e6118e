/*
 * The pool's exception type, which carries an IVEMOfficeImplExceptionEnum category; constructors
 * given no category use Generic. The static Throw helpers always throw but are declared void, so
 * the compiler still treats the lines after a call as reachable.
 */
using System;
using ZalviRo.Core.Cpp;
using D7VEMLib;
using ZalviRo.ggotools;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    internal class d7vemSPException : ZalviRoException<IVEMOfficeImplExceptionEnum>
    {
        public d7vemSPException(string msg, IVEMOfficeImplExceptionEnum type) : base(msg, null, type) { }
        public d7vemSPException(string msg) : base(msg, null, IVEMOfficeImplExceptionEnum.Generic) { }
        public d7vemSPException(string msg, Exception innerException, IVEMOfficeImplExceptionEnum type) : base(msg, innerException, type) { }
        public d7vemSPException(string msg, Exception innerException) : base(msg, innerException, IVEMOfficeImplExceptionEnum.Generic) { }
        /// <summary>
        /// Each message puts the offending id in brackets, and each helper sets the matching enum
        /// category.
        /// </summary>
        public static void ThrowSubscriberIdNotFound(string id) { throw new d7vemSPException("Subscriber id [" + id + "] does not exist.", IVEMOfficeImplExceptionEnum.SubscriberIdNotFound); }
        public static void ThrowPoolDisposed() { throw new d7vemSPException("The Subscribers Pool has been disposed.", IVEMOfficeImplExceptionEnum.PoolIsNowDisposed); }
        public static void ThrowExportIdNotFound(int id) { throw new d7vemSPException("Export id [" + id + "] does not exist.", IVEMOfficeImplExceptionEnum.ExportIdNotFound); }
        public static void ThrowExportIdIsNull() { throw new d7vemSPException("Internal error: NULL Export id encountered", IVEMOfficeImplExceptionEnum.ExportIdIsNull); }
    }
}
