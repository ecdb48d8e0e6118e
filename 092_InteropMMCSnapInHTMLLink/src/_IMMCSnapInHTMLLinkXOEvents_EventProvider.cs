/*
 * Relays events that a COM object raises through its connection point to .NET delegates. The
 * constructor holds the container only through a weak reference. The first add_ call of any event
 * runs Init, which looks up one connection point and creates the shared sink list. Each add_ wraps
 * its handler in a new sink helper, advises that sink and keeps the returned cookie. Each remove_
 * unadvises the first sink holding an equal delegate and, once no sink remains, releases the
 * connection point so the next add_ starts over through Init. Every add_, remove_ and Dispose
 * holds the lock on this instance while it touches that shared state.
 */
using System.Runtime.CompilerServices;
namespace Interop.MMCSnapInHTMLLink
{
    using System;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security.Permissions;
    using System.Diagnostics;
    using System.Collections;
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed partial class _IMMCSnapInHTMLLinkXOEvents_EventProvider : _IMMCSnapInHTMLLinkXOEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Refers to the container only weakly, so this provider does not keep it alive. Init reads
        /// Target each time it runs, which is why a subscription can only be set up while the
        /// container is still reachable.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper for each add_ call that succeeded, across all events, in the order
        /// they were subscribed. It is null before the first add_, and again after the last remove_
        /// or after Dispose, so every remove_ tests it for null first. Its Count therefore spans
        /// every event, not just the one being removed.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// The single connection point on which every sink is advised. Null doubles as the
        /// not-initialised flag: each add_ calls Init when it is null, and remove_ or Dispose set
        /// it back to null after releasing the COM reference.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the connection point for one fixed interface ID on the container and starts an
        /// empty sink list. It is only called from add_ methods, under the lock, and only while
        /// m_ConnectionPoint is null.
        /// </summary>
        private void Init()
        {
            IConnectionPoint tmpConnectionPoint = null;
            // The interface ID of the outgoing event interface requested from the container.
            // FindConnectionPoint matches on this exact value, so the container must expose a
            // connection point under it. The ID is passed by ref because the COM method takes the
            // IID by reference.
            System.Guid tmpIID = new Guid(0x8d8323eb, 0x5af8, 0x428d, 0xaf, 0x97, 0xad, 0x72, 0x97, 0x7f, 0xd4, 0xcd);
            ((IConnectionPointContainer)(m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            // The field is assigned only after FindConnectionPoint returns. If that call throws,
            // m_ConnectionPoint stays null and the list is not created, so the next add_ tries
            // Init again from scratch.
            m_ConnectionPoint = tmpConnectionPoint;
            // Replaces the list with an empty one. This drops no cookies, because Init runs only
            // while the connection point is null, and every path that nulls the connection point
            // also nulls the list.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Subscribes a handler by giving it its own sink object and its own advise cookie, rather
        /// than combining delegates into one sink. The connection point is initialised lazily
        /// first, so the first subscription to any event is what contacts the container.
        /// </summary>
        public void add_UpdateLocalCopyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                // The lock is this instance and is shared by every add_, remove_ and Dispose, so
                // the null check, Init and the list update cannot interleave with another thread.
                // Enter sets lockTaken to true only once the monitor is held, and the finally
                // block tests exactly that.
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // Null means that no sink is currently advised: on first use, after the last
                // remove_, or after Dispose. In each of these cases the container must be asked
                // for the connection point again.
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                // A new sink is made for each call, even for a handler that is already subscribed.
                // Adding the same delegate twice yields two sinks and two cookies, and it takes
                // two remove_ calls to undo both.
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // Advise registers the sink with the COM source and returns a cookie that
                // identifies this one registration. If Advise throws, the sink never reaches the
                // list, and the exception leaves the method after the finally block has released
                // the lock.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                // The cookie is kept on the sink because remove_ and Dispose hand it back to
                // Unadvise. Without it, this registration could not be cancelled.
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // Only this one delegate field is set. The sink's fields for the other events stay
                // null, and that is what lets the remove_ of any other event pass over this sink.
                tmpSinkHelper.m_UpdateLocalCopyOfXMLCEDelegate = handler;
                // The sink is appended last, after Advise has succeeded, so the list only ever
                // holds sinks that carry a cookie from a completed Advise.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                // Exit runs only if Enter actually acquired the monitor. Calling Exit without
                // owning the monitor throws SynchronizationLockException.
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Unsubscribes by finding the first sink whose UpdateLocalCopyOfXMLCE delegate equals the
        /// handler, unadvising its cookie and dropping it from the shared list. If the handler was
        /// never added, or if it is null, nothing matches and the call changes nothing.
        /// </summary>
        public void remove_UpdateLocalCopyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // The list is null before the first add_ and after the connection point has been
                // released, so a remove_ at either of those times does nothing.
                if ((m_aEventSinkHelpers != null))
                {
                    // Count is read once, before any removal. That is sound only because the loop
                    // breaks straight after RemoveAt. Because the count covers sinks of every
                    // event, it decides whether anything at all stays subscribed.
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // Delegate.Equals compares target and method, so a new delegate built from
                        // the same method on the same instance matches the one added earlier. The
                        // null test skips sinks that were created for other events.
                        if (((tmpSinkHelper.m_UpdateLocalCopyOfXMLCEDelegate != null) 
                                    && tmpSinkHelper.m_UpdateLocalCopyOfXMLCEDelegate.Equals(handler)))
                        {
                            // RemoveAt shifts later entries down by one, which does no harm here
                            // because the loop ends at one of the breaks below.
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Cancels this sink's registration with the COM source, using the
                            // cookie that add_ saved on the sink.
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // tmpCount is the size before removal. For example, with one Navigate
                            // sink and this one, tmpCount is 2, one sink remains, and the
                            // connection point is kept for that sink.
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // Reached only when tmpCount was 1, so the list is now empty.
                            // Releasing the object drops the runtime wrapper's reference to the
                            // connection point. Nulling both fields returns the provider to its
                            // starting state, so the next add_ of any event runs Init again.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                // Mirrors the add_ methods: the monitor is released only when this call acquired
                // it, even if Unadvise or ReleaseComObject threw.
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Follows the same sequence as every other add_: lock, Init if needed, new sink, Advise,
        /// store the cookie and the handler, then append. The only difference between these methods
        /// is which delegate field is written on the sink.
        /// </summary>
        public void add_Navigate(_IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // A Navigate subscription made while other events already have sinks reuses the
                // existing connection point. Init runs only when no sink of any event is advised.
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                // Zeroing the local gives it a value before the call. Advise writes the real
                // cookie through the out parameter.
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // Stored after Advise returns but still inside the lock, so no remove_ or Dispose
                // on another thread can see the sink before both the cookie and the handler are
                // set.
                tmpSinkHelper.m_NavigateDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removing a Navigate handler can release the connection point shared with all other
        /// events, but only when this sink was the only one left in the list.
        /// </summary>
        public void remove_Navigate(_IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // Sinks for other events have m_NavigateDelegate null and fail the first
                        // test, so Equals runs only on Navigate sinks.
                        if (((tmpSinkHelper.m_NavigateDelegate != null) 
                                    && tmpSinkHelper.m_NavigateDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // For example, if a single Navigate sink is the only entry, tmpCount
                            // is 1, and the code falls through to release and reset.
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            // Nulling the list together with the connection point keeps the two in
                            // step: outside the lock, both are set or both are null.
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Each handler gets its own COM advise, so the source holds one registration per
        /// subscribed handler, counted across all events together.
        /// </summary>
        public void add_UpdateXMLCE(_IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // The first UpdateXMLCE handler triggers Init only if no handler of any other
                // event is currently subscribed.
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // The sink helper itself is the object handed to COM as the event receiver. The
                // provider keeps only the cookie needed to detach it.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_UpdateXMLCEDelegate = handler;
                // The list keeps the sink reachable from managed code while it is subscribed. It
                // is also the only record from which remove_ and Dispose can find the sink's
                // cookie.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes one sink per call. If the same handler was added twice, the second sink stays
        /// advised until a second remove_.
        /// </summary>
        public void remove_UpdateXMLCE(_IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    // The loop scans from index 0, so the earliest matching subscription is the
                    // one removed.
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_UpdateXMLCEDelegate != null) 
                                    && tmpSinkHelper.m_UpdateXMLCEDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise runs while the lock is still held, so a concurrent add_
                            // cannot append a sink between this removal and the release decision
                            // below.
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // ReleaseComObject decrements the wrapper's reference count. After
                            // this the field must not be used, which is why null is assigned right
                            // after it.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// A null handler is accepted here. A sink is advised with a null delegate field, and no
        /// remove_ can match it later, because remove_ skips sinks whose field is null.
        /// </summary>
        public void add_UpdateXMLCSInfos(_IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // Null here after an earlier full teardown means a fresh FindConnectionPoint call
                // on the container, not reuse of the released object.
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // The out cookie from this Advise identifies only this sink; other sinks on the
                // same connection point have their own cookies.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_UpdateXMLCSInfosDelegate = handler;
                // Appending keeps subscription order, which remove_ relies on when it picks the
                // earliest match.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Runs entirely under the instance lock, so it cannot observe a sink that a concurrent
        /// add_ has not finished setting up.
        /// </summary>
        public void remove_UpdateXMLCSInfos(_IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    // If the list is empty, as it is after Init succeeded but Advise then threw,
                    // tmpCount is 0, the loop does not run and nothing is released.
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_UpdateXMLCSInfosDelegate != null) 
                                    && tmpSinkHelper.m_UpdateXMLCSInfosDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            // The cookie was written to the sink by add_UpdateXMLCSInfos before
                            // the sink was listed, so it always belongs to a registration made on
                            // this same connection point.
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // Only the last remaining sink of any event gets here. A lone
                            // UpdateXMLCSInfos subscriber tears the connection down by itself.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// If FindConnectionPoint or Advise fails, the exception reaches the caller and no sink is
        /// listed. The lock is still released by the finally block.
        /// </summary>
        public void add_ExecuteOnXMLCE(_IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                // Taking the lock before the null test means two threads subscribing at once
                // cannot both run Init and overwrite each other's connection point.
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // Every sink is advised on the one connection point found by Init. None is advised
                // on a connection point of its own.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // A handler that is a multicast delegate is stored as one value. remove_ has to be
                // given an equal multicast delegate to match it.
                tmpSinkHelper.m_ExecuteOnXMLCEDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Matches on delegate equality only, not on reference identity. Any equal delegate removes
        /// the earliest ExecuteOnXMLCE sink that holds one.
        /// </summary>
        public void remove_ExecuteOnXMLCE(_IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    // The snapshot of Count is taken while holding the lock, so no other thread
                    // can change the list between this read and the loop.
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_ExecuteOnXMLCEDelegate != null) 
                                    && tmpSinkHelper.m_ExecuteOnXMLCEDelegate.Equals(handler)))
                        {
                            // The sink leaves the list here, so Dispose will not try to unadvise
                            // its cookie a second time.
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // With no sinks left, keeping the connection point would serve
                            // nothing. Releasing it here also means a later add_ re-reads the
                            // container through the weak reference.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Wraps a ControlOnXMLCE handler in a sink just as the other add_ methods do. Whether this
        /// is the first subscription is judged by m_ConnectionPoint alone, not by the list.
        /// </summary>
        public void add_ControlOnXMLCE(_IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    // Init can throw here if the container has been collected, because the weak
                    // reference then yields no object to query.
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // A successful Advise means the COM source may start calling the sink. The handler
                // field is set in the next steps, inside the same lock.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_ControlOnXMLCEDelegate = handler;
                // From this point the sink counts toward tmpCount in every remove_ method,
                // whatever event each of them handles.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Detaches one ControlOnXMLCE subscription. Sinks of all other events stay advised
        /// whatever this call finds.
        /// </summary>
        public void remove_ControlOnXMLCE(_IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // Both halves are needed: without the null test, Equals would be called on
                        // a null field for sinks of other events.
                        if (((tmpSinkHelper.m_ControlOnXMLCEDelegate != null) 
                                    && tmpSinkHelper.m_ControlOnXMLCEDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // A count above 1 before removal means at least one sink, of any
                            // event, is still advised, so the shared connection point must stay.
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // Runs only when this removal emptied the list. Afterwards both
                            // m_ConnectionPoint and m_aEventSinkHelpers are null.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// The same lazy-initialise-then-advise path as the other add_ methods, storing the handler
        /// in the sink's GetStatusTextOfXMLCE field.
        /// </summary>
        public void add_GetStatusTextOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // Each call produces a distinct cookie for a distinct sink, even when the handler
                // is the same delegate passed again.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_GetStatusTextOfXMLCEDelegate = handler;
                // Without this Add, the sink would stay advised with no way for remove_ or Dispose
                // to reach its cookie.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Walks the shared list once and stops at the first GetStatusTextOfXMLCE sink whose
        /// delegate equals the handler.
        /// </summary>
        public void remove_GetStatusTextOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    // The loop bound is the full list size, so sinks of other events are visited
                    // but skipped by the null test.
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_GetStatusTextOfXMLCEDelegate != null) 
                                    && tmpSinkHelper.m_GetStatusTextOfXMLCEDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise takes the cookie alone; the sink object itself is not
                            // passed back to the connection point.
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // Reached only when the removed sink was the single entry in the whole
                            // list.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a GetLocalCopyOfXMLCE handler. The connection point, list and lock are the
        /// same ones that every other event of this provider uses.
        /// </summary>
        public void add_GetLocalCopyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // Init is skipped whenever any sink is advised. The interface ID looked up is
                // fixed, so every event goes through the same connection point.
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // The cookie comes back through the out parameter and is copied to the sink on the
                // next step.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_GetLocalCopyOfXMLCEDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Unsubscribes a GetLocalCopyOfXMLCE handler, and tears down the connection point as well
        /// when no other sink of any event remains.
        /// </summary>
        public void remove_GetLocalCopyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // Sinks hold exactly one non-null delegate field, so a sink can match in
                        // only one of the remove_ methods.
                        if (((tmpSinkHelper.m_GetLocalCopyOfXMLCEDelegate != null) 
                                    && tmpSinkHelper.m_GetLocalCopyOfXMLCEDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Detaching happens after the list entry is gone, still inside the
                            // lock.
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            // The list is dropped rather than cleared, matching the null test that
                            // every remove_ makes at its start.
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Lazily connects, then advises a new sink carrying the GetRegisteredXMLCS handler.
        /// </summary>
        public void add_GetRegisteredXMLCS(_IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // The sink is registered before it is recorded. If registration fails, the list is
                // left exactly as it was.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_GetRegisteredXMLCSDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// A remove_ call with no prior add_ finds the list null and returns at once.
        /// </summary>
        public void remove_GetRegisteredXMLCS(_IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // Equal delegates match even if they are different delegate objects, so a
                        // handler created again from the same method on the same instance is
                        // enough to unsubscribe.
                        if (((tmpSinkHelper.m_GetRegisteredXMLCSDelegate != null) 
                                    && tmpSinkHelper.m_GetRegisteredXMLCSDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // With tmpCount 1, this removal emptied the list, so the connection
                            // point is released before the fields are cleared.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Same subscription path, writing the handler into the sink's GetRegisteredXMLCE field.
        /// </summary>
        public void add_GetRegisteredXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // The source now holds the sink. The cookie is the only way back to this
                // registration.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_GetRegisteredXMLCEDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Finds and detaches the earliest GetRegisteredXMLCE sink equal to the handler, then
        /// decides from the count before removal whether to keep the connection point.
        /// </summary>
        public void remove_GetRegisteredXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_GetRegisteredXMLCEDelegate != null) 
                                    && tmpSinkHelper.m_GetRegisteredXMLCEDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // For example, with three sinks listed, tmpCount is 3 and the loop
                            // breaks here, leaving two sinks advised.
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a GetChildrenOfOneMMCPath handler through its own sink and cookie.
        /// </summary>
        public void add_GetChildrenOfOneMMCPath(_IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    // Only a provider with no advised sinks reaches Init; the connection point
                    // found is then shared by all later subscriptions.
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // Recorded on the sink so that remove_GetChildrenOfOneMMCPath can identify this
                // subscription later.
                tmpSinkHelper.m_GetChildrenOfOneMMCPathDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes at most one GetChildrenOfOneMMCPath subscription per call.
        /// </summary>
        public void remove_GetChildrenOfOneMMCPath(_IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        // Null fields belong to sinks advised for other events and never match.
                        if (((tmpSinkHelper.m_GetChildrenOfOneMMCPathDelegate != null) 
                                    && tmpSinkHelper.m_GetChildrenOfOneMMCPathDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // After the release, m_ConnectionPoint is nulled at once, so no later
                            // call reaches the released wrapper through this field.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Same lazy-initialise, advise and record sequence, using the sink's GetCurrentMMCPath
        /// field.
        /// </summary>
        public void add_GetCurrentMMCPath(_IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // If Advise throws, nothing has been written to the sink or the list, so the
                // provider's state is unchanged apart from a possible Init.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_GetCurrentMMCPathDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Unsubscribes the earliest GetCurrentMMCPath sink whose delegate equals the handler.
        /// </summary>
        public void remove_GetCurrentMMCPath(_IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_GetCurrentMMCPathDelegate != null) 
                                    && tmpSinkHelper.m_GetCurrentMMCPathDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // tmpCount was read before RemoveAt, so the test reflects how many
                            // sinks existed including the one just removed.
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            // Clearing the list here is what makes the next add_ go through Init,
                            // because the connection point is null as well.
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a GetCurrentXPath handler. A second subscription of the same delegate creates
        /// a second sink and a second cookie.
        /// </summary>
        public void add_GetCurrentXPath(_IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // Only this field identifies the sink as a GetCurrentXPath subscription; every
                // other delegate field on it stays null.
                tmpSinkHelper.m_GetCurrentXPathDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// A null handler matches nothing here, because the test requires a non-null stored
        /// delegate before Equals is called.
        /// </summary>
        public void remove_GetCurrentXPath(_IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_GetCurrentXPathDelegate != null) 
                                    && tmpSinkHelper.m_GetCurrentXPathDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Cancels only this subscription. Other sinks on the same connection
                            // point keep receiving calls.
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Advises a new sink for a GetCurrentInfos handler, creating the connection point first if
        /// none is held.
        /// </summary>
        public void add_GetCurrentInfos(_IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // Set while the lock is still held, so a concurrent remove_GetCurrentInfos cannot
                // scan this sink with a half-set state.
                tmpSinkHelper.m_GetCurrentInfosDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Unsubscribes the earliest matching GetCurrentInfos sink. Sinks listed after it are left
        /// in place.
        /// </summary>
        public void remove_GetCurrentInfos(_IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_GetCurrentInfosDelegate != null) 
                                    && tmpSinkHelper.m_GetCurrentInfosDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // One sink or more remains, so the shared connection point is kept for
                            // them.
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a GetXSLHierarchyOfXMLCE handler through a dedicated sink and cookie.
        /// </summary>
        public void add_GetXSLHierarchyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // The cookie returned here is later passed to Unadvise either by
                // remove_GetXSLHierarchyOfXMLCE or by Dispose, whichever comes first.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_GetXSLHierarchyOfXMLCEDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Finds the earliest GetXSLHierarchyOfXMLCE sink equal to the handler and detaches it.
        /// </summary>
        public void remove_GetXSLHierarchyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_GetXSLHierarchyOfXMLCEDelegate != null) 
                                    && tmpSinkHelper.m_GetXSLHierarchyOfXMLCEDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // The last sink is gone, so the connection point is released. A later
                            // add_ of any event looks it up again through the weak container
                            // reference.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Advises a sink carrying a SetModifiedFlag handler, after connecting lazily if needed.
        /// </summary>
        public void add_SetModifiedFlag(_IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                // Advise and the list update happen under one lock, so Dispose cannot run between
                // them and miss this cookie.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_SetModifiedFlagDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Detaches one SetModifiedFlag subscription. Repeated calls remove further equal
        /// subscriptions in the order they were added.
        /// </summary>
        public void remove_SetModifiedFlag(_IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_SetModifiedFlagDelegate != null) 
                                    && tmpSinkHelper.m_SetModifiedFlagDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // Any other sink still listed, whichever event it belongs to, keeps
                            // the connection point alive.
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Same subscription path for a RestoreBackup handler.
        /// </summary>
        public void add_RestoreBackup(_IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // The sink now carries both its cookie and its handler, which is everything
                // remove_ and Dispose read from it.
                tmpSinkHelper.m_RestoreBackupDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Unsubscribes the earliest RestoreBackup sink whose delegate equals the handler.
        /// </summary>
        public void remove_RestoreBackup(_IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_RestoreBackupDelegate != null) 
                                    && tmpSinkHelper.m_RestoreBackupDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // Only reached when the removed RestoreBackup sink was the sole entry
                            // in the list.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a CheckMonitoringCenterLicense handler via its own advised sink.
        /// </summary>
        public void add_CheckMonitoringCenterLicense(_IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // Stored into the field that remove_CheckMonitoringCenterLicense tests; no other
                // remove_ method reads it.
                tmpSinkHelper.m_CheckMonitoringCenterLicenseDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Detaches the first CheckMonitoringCenterLicense sink equal to the handler.
        /// </summary>
        public void remove_CheckMonitoringCenterLicense(_IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_CheckMonitoringCenterLicenseDelegate != null) 
                                    && tmpSinkHelper.m_CheckMonitoringCenterLicenseDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // With the list now empty, the COM reference is released and both
                            // shared fields are reset to null.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a ShowWaitDialog handler; the ShowWaitDialog and CloseWaitDialog
        /// subscriptions are separate sinks with separate cookies.
        /// </summary>
        public void add_ShowWaitDialog(_IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // This sink's ShowWaitDialog field is the only one set, so removing a
                // CloseWaitDialog handler never detaches it.
                tmpSinkHelper.m_ShowWaitDialogDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Detaches the earliest ShowWaitDialog sink equal to the handler.
        /// </summary>
        public void remove_ShowWaitDialog(_IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_ShowWaitDialogDelegate != null) 
                                    && tmpSinkHelper.m_ShowWaitDialogDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // Any remaining sink, such as a CloseWaitDialog subscription, keeps
                            // the connection point.
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a CloseWaitDialog handler through its own sink and cookie.
        /// </summary>
        public void add_CloseWaitDialog(_IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                // Written only after Advise has succeeded, like the delegate field in every other
                // add_.
                tmpSinkHelper.m_CloseWaitDialogDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Unsubscribes the earliest CloseWaitDialog sink whose delegate equals the handler.
        /// </summary>
        public void remove_CloseWaitDialog(_IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_CloseWaitDialogDelegate != null) 
                                    && tmpSinkHelper.m_CloseWaitDialogDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // Only the removal of the final sink of any event reaches this
                            // release.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a BackupCanBeRestored handler, connecting lazily like every other add_.
        /// </summary>
        public void add_BackupCanBeRestored(_IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler handler)
        {
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            int tmpCookie;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                tmpSinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
                tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_BackupCanBeRestoredDelegate = handler;
                // Listing the sink is what lets Dispose find and unadvise it if it is never
                // removed.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Detaches one BackupCanBeRestored subscription and releases the shared connection point
        /// if it was the last sink.
        /// </summary>
        public void remove_BackupCanBeRestored(_IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler handler)
        {
            int tmpCount;
            int index;
            _IMMCSnapInHTMLLinkXOEvents_SinkHelper tmpSinkHelper;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((m_aEventSinkHelpers != null))
                {
                    tmpCount = m_aEventSinkHelpers.Count;
                    for (index = 0; (index < tmpCount); index = (index + 1))
                    {
                        tmpSinkHelper = ((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index]));
                        if (((tmpSinkHelper.m_BackupCanBeRestoredDelegate != null) 
                                    && tmpSinkHelper.m_BackupCanBeRestoredDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if ((tmpCount > 1))
                            {
                                break;
                            }
                            // Releasing here and in Dispose is mutually exclusive: after this,
                            // m_ConnectionPoint is null, so Dispose skips its loop.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Takes any object but casts it to IConnectionPointContainer straight away, so an object
        /// that does not support that interface fails here with InvalidCastException rather than at
        /// the first add_. No connection point is looked up until an add_ call.
        /// </summary>
        public _IMMCSnapInHTMLLinkXOEvents_EventProvider(object container)
        {
            // With trackResurrection false, the reference is cleared as soon as the container
            // becomes unreachable, without waiting for finalization.
            m_wkConnectionPointContainer = new WeakReference(((IConnectionPointContainer)(container)), false);
        }

        /// <summary>
        /// Cancels every remaining subscription of every event and releases the connection point,
        /// leaving the same state as after the last remove_. With no connection point held, because
        /// nothing was subscribed or all handlers were removed, it only takes and releases the
        /// lock, so a second call does no COM work.
        /// </summary>
        public void Dispose()
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // The connection point and the list are set together, so a non-null connection
                // point means the list exists as well.
                if ((m_ConnectionPoint != null))
                {
                    // Count is read on each pass and the list is not changed inside the loop, so
                    // every sink is visited once, in subscription order.
                    for (int index = 0; (index < m_aEventSinkHelpers.Count); index = (index + 1))
                    {
                        // Sinks are unadvised but not removed from the list one by one; the whole
                        // list is dropped below instead.
                        m_ConnectionPoint.Unadvise(((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)(m_aEventSinkHelpers[index])).m_dwCookie);
                    }
                    // Released after all cookies have been unadvised, because Unadvise is called
                    // on this same object.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    // After this reset, the provider behaves as if newly made: a later add_ sees a
                    // null connection point and calls Init again.
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this);
                }
            }
            // Outside the lock and run on every call, even when nothing was subscribed; it tells
            // the garbage collector not to run a finalizer for this object.
            System.GC.SuppressFinalize(this);
        }
    }
}
