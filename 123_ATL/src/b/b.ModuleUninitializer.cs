/*
 * Keeps a process-wide stack of EventHandler callbacks to run when the application domain unloads
 * or the process exits. The static constructor creates the shared lock before the single instance,
 * whose private constructor hooks SingletonDomainUnload to both events. AddHandler pushes handlers
 * under the lock, and SingletonDomainUnload later calls every handler under the same lock in stack
 * order, newest first. Handlers are never popped, so they stay on the stack after running.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace b
{
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Guards both pushing and enumeration so a handler cannot be added while the stack is
        /// being walked.
        /// </summary>
        private static Object @lock;

        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            var lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                {
                    // Passing lockTaken by ref lets the finally block release the monitor only if
                    // it was really acquired.
                    Monitor.Enter(@lock, ref lockTaken);
                    // Prepares the delegate ahead of time so it can be called inside the
                    // constrained region at unload without further preparation.
                    RuntimeHelpers.PrepareDelegate(handler);
                    base.Push(handler);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // Created before the instance so AddHandler always finds a lock object.
            @lock = new Object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // The same delegate serves both events, so the walk runs for whichever of them is
            // raised.
            EventHandler value = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += value;
            AppDomain.CurrentDomain.ProcessExit += value;
        }

        [SecurityCritical, PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            var lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                {
                    Monitor.Enter(@lock, ref lockTaken);
                    var enumerator = base.GetEnumerator();
                    try
                    {
                        // A Stack enumerates last-pushed first: if A then B were added, B runs
                        // before A. An exception from a handler stops the remaining ones, while
                        // the finally blocks still dispose the enumerator and release the lock.
                        while (enumerator.MoveNext())
                        {
                            var handler = (EventHandler)enumerator.Current;
                            handler(source, arguments);
                        }
                    }
                    finally
                    {
                        var disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
