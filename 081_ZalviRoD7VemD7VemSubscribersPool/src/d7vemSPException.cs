/*
 * Defines the exception type raised by the subscribers pool, which carries an
 * IVEMOfficeImplExceptionEnum category next to its message. Constructors given no category use
 * Generic. The static Throw helpers build the message and category for each known failure and
 * always throw.
 */
namespace ZalviRo.D7Vem.D7VemSubscribersPool {
    using System;
    using ZalviRo.dordelix;

    internal class d7vemSPException : ZalviRoException<IVEMOfficeImplExceptionEnum> {
        public d7vemSPException(string msg, IVEMOfficeImplExceptionEnum type) : base(msg, null, type) { }
        public d7vemSPException(string msg) : base(msg, null, IVEMOfficeImplExceptionEnum.Generic) { }
        public d7vemSPException(string msg, Exception innerException, IVEMOfficeImplExceptionEnum type) : base(msg, innerException, type) { }
        public d7vemSPException(string msg, Exception innerException) : base(msg, innerException, IVEMOfficeImplExceptionEnum.Generic) { }

        /// <summary>
        /// Declared void but never returns normally. A caller such as d7vemSPOffice.Pool still
        /// relies on the throw to stop its own flow.
        /// </summary>
        public static void ThrowSubscriberIdNotFound(string id) {
            throw new d7vemSPException("Subscriber id [" + id + "] does not exist.", IVEMOfficeImplExceptionEnum.SubscriberIdNotFound);
        }
        public static void ThrowPoolDisposed() {
            throw new d7vemSPException("The Subscribers Pool has been disposed.", IVEMOfficeImplExceptionEnum.PoolIsNowDisposed);
        }
        /// <summary>
        /// Callers such as d7vemSPExportManager.DeleteEx pass the exposed id, which is counted from
        /// 10000, not the real export id.
        /// </summary>
        public static void ThrowExportIdNotFound(int id) {
            throw new d7vemSPException("Export id [" + id.ToString() + "] does not exist.", IVEMOfficeImplExceptionEnum.ExportIdNotFound);
        }
        public static void ThrowExportIdIsNull() {
            throw new d7vemSPException("Internal error: NULL Export id encountered", IVEMOfficeImplExceptionEnum.ExportIdIsNull);
        }
    }
}
