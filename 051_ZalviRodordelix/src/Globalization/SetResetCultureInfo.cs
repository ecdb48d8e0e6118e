/*
 * Switches the current thread's CurrentCulture to a given culture or to the invariant one, and
 * puts back the culture captured at construction on Dispose, so a using block can run
 * culture-sensitive formatting or parsing under a fixed culture.
 */
using System;
using System.Threading;
using System.Globalization;

namespace ZalviRo.dordelix.Globalization {
    public class SetResetCultureInfo : IDisposable {
        CultureInfo prevCultureInfo;
        bool _disposed;

        public SetResetCultureInfo(CultureInfo newCultureInfo) {
            this.prevCultureInfo = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = newCultureInfo;
        }

        public SetResetCultureInfo() {
            this.prevCultureInfo = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// The flag makes repeated Dispose calls restore only once, and the restore applies to
        /// whichever thread calls Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (_disposed) {
                return;
            }

            if (disposing) {
                if (this.prevCultureInfo != null) {
                    Thread.CurrentThread.CurrentCulture = this.prevCultureInfo;
                }
            }

            _disposed = true;
        }

        public void Dispose() {
            Dispose(true);
        }
    }
}
