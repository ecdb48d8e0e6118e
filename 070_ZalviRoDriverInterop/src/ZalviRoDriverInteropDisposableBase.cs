using System;
using ZalviRo.Core.IO;

namespace ZalviRo.Driver.Interop
{
    /// <summary>
    /// Base class for others zalviro driver classes.
    /// </summary>
    public abstract class ZalviRoDriverInteropDisposableBase:IZalviRoDriverInteropDisposable, IDisposable
    {
        /// <summary>
        /// Set by Dispose; the finalizer reads it to decide whether to log an undisposed instance.
        /// </summary>
        protected bool b;
        /// <summary>
        /// Destructor of object.
        /// See also https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.110).aspx
        /// </summary>
        ~ZalviRoDriverInteropDisposableBase()
        {
            // The finalizer releases nothing itself. It only writes a trace line, and only when
            // tracing is not Zero.
            if (!this.b)
            {
                if (Common.TraceCallMode != TraceCallMode.Zero)
                {
                    using (var writer = TraceCurrentMethod.CreateSimpleLogWriter())
                    {
                        var message = "Finalizer called for " + this.GetType().FullName + " without being disposed.";
                        TraceCurrentMethod.Log(writer, message);
                    }
                }
            }
        }
        /// <summary>
        /// Virtual method.
        /// Add more stuff related to disposal in derived classes. 
        /// </summary>
        public virtual void Dispose()
        {            
            this.b = true;
        }
        /// <summary>
        /// Force explicit call to the garbage collector
        /// See also: https://msdn.microsoft.com/en-us/library/system.gc.collect(v=vs.110).aspx
        /// </summary>
        /// <param name="generation">The number of the oldest generation to be garbage collected.</param>
        /// <param name="mode">One of the enumeration values that selects a garbage collection mode.</param>
        /// <param name="blocking">true to indicate that the garbage collection is blocking; otherwise, false.</param>
        public void CollectGarbage(int generation, int mode, bool blocking)
        {
            // The ints are passed on unchecked. GC.Collect throws ArgumentOutOfRangeException for
            // a negative generation or a mode outside GCCollectionMode.
            GC.Collect(generation, (GCCollectionMode)mode, blocking);
        }
    }
}
