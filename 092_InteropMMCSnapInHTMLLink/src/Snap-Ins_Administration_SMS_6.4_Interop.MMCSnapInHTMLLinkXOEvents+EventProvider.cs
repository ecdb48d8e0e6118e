/*
 * Connects events raised by a COM object to .NET delegates through the standard connection-point
 * mechanism. The constructor keeps the object's IConnectionPointContainer, and the first add_ call
 * looks up one connection point and creates a list of sink helpers. Every add_ method builds a new
 * sink helper, advises it on that connection point, stores the returned cookie and the caller's
 * delegate in it, and keeps it in the list. Each remove_ method finds the first helper holding an
 * equal delegate for its event, unadvises it by cookie, and releases the connection point when the
 * last helper is gone. All these methods and Dispose lock on the provider instance.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace Interop.MMCSnapInHTMLLink
{
	/// <summary>
	/// Disposable so that a holder can unadvise every remaining sink in one call instead of
	/// removing handlers one by one.
	/// </summary>
	internal sealed class _IMMCSnapInHTMLLinkXOEvents_EventProvider : _IMMCSnapInHTMLLinkXOEvents_Event, IDisposable
	{
		/// <summary>
		/// Set once by the constructor and kept for the provider's lifetime, so Init can look the
		/// connection point up again after Dispose or after the last remove has released it.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Sink helpers currently advised, in subscription order; null until the first add_ and
		/// again after a teardown. It is created and cleared together with m_ConnectionPoint, so a
		/// non-null connection point implies a non-null list.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// Null doubles as the not-connected flag: each add_ calls Init when it sees null, and the
		/// remove_ methods and Dispose set it back to null after releasing the wrapper.
		/// </summary>
		private IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Called only from the add_ methods while the lock is held. If FindConnectionPoint throws,
		/// both fields stay null and the next add_ simply tries again.
		/// </summary>
		private void Init()
		{
			IConnectionPoint pCP = null;
			// Interface ID of the outgoing event interface whose connection point is requested,
			// built from a fixed 16-byte array; it has to match the ID the COM object publishes
			// for these events.
			Guid riid = new Guid(new byte[16]
			{
				235,
				35,
				131,
				141,
				248,
				90,
				141,
				66,
				175,
				151,
				173,
				114,
				151,
				127,
				212,
				205
			});
			// The connection point comes back through an out parameter; every Advise and Unadvise
			// below goes through it.
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out pCP);
			m_ConnectionPoint = (IConnectionPoint)pCP;
			// A new list on every Init, so helpers from before a full teardown are never mixed
			// with new ones.
			m_aEventSinkHelpers = new ArrayList();
		}

		/// <summary>
		/// Gives the delegate its own sink helper instead of combining it with other delegates:
		/// Advise returns a cookie that identifies this one helper, and the remove_ method later
		/// needs that cookie to detach exactly this subscription.
		/// </summary>
		public void add_UpdateLocalCopyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				// Lazy connection: the first subscription to any event, or the first after a full
				// teardown, looks up the connection point.
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				// If Advise throws, the helper is never stored; the exception leaves after the
				// finally releases the lock, and the list stays as it was.
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateLocalCopyOfXMLCEDelegate = RHS;
				// Stored only after the cookie and delegate are set, so every helper in the list
				// can be both matched and unadvised.
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Detaches at most one subscription: the first helper, in subscription order, whose
		/// delegate for this event equals RHS.
		/// </summary>
		public void remove_UpdateLocalCopyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_UpdateLocalCopyOfXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				// A null list means nothing is subscribed, either before the first add_ or after a
				// teardown, so there is nothing to remove.
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				// An empty but non-null list can remain when Init succeeded and Advise then threw;
				// it is skipped because the do-while body reads index 0 before testing the bound.
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					// Helpers created for other events leave this field null and are skipped;
					// Delegate.Equals compares target and method, so a separately created but
					// equal delegate also matches.
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateLocalCopyOfXMLCEDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateLocalCopyOfXMLCEDelegate.Equals(RHS))
					{
						// On a mismatch only the index advances; once num reaches count the loop
						// ends with nothing changed, so removing an unknown delegate does nothing.
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					// count was read before RemoveAt, so count <= 1 means the list is now empty.
					// Example: three helpers with a match at index 1 gives count 3, and the
					// connection stays; a single helper gives count 1, and the connection point is
					// released.
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						// Nulling the list as well keeps both fields null together, so the next
						// add_ of any event goes through Init again.
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same subscribe path as the other add_ methods; only the helper field that receives RHS
		/// differs, and that field is what remove_Navigate compares against.
		/// </summary>
		public void add_Navigate(_IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				// Each Advise gets its own cookie from the source, so subscribing the same
				// delegate twice yields two helpers with two cookies.
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_NavigateDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Duplicate subscriptions are undone one per call: with the same handler added twice, the
		/// first call removes the earlier helper and the second call the later one.
		/// </summary>
		public void remove_Navigate(_IMMCSnapInHTMLLinkXOEvents_NavigateEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					// A null m_NavigateDelegate marks a helper that belongs to some other event.
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_NavigateDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_NavigateDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// A null RHS still advises a helper, with a null delegate field; the remove_ counterpart
		/// skips null fields, so such a helper stays advised until Dispose.
		/// </summary>
		public void add_UpdateXMLCE(_IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateXMLCEDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The scan runs under the same lock as the add_ methods, so the list cannot change between
		/// reading its count and removing an entry.
		/// </summary>
		public void remove_UpdateXMLCE(_IMMCSnapInHTMLLinkXOEvents_UpdateXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateXMLCEDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateXMLCEDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					// Example: two helpers, one for another event at index 0 and one holding RHS
					// at index 1; count is 2, so after removal the connection point and the other
					// helper stay live.
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The lock is the provider instance itself, shared with every other add_, remove_ and
		/// Dispose, so subscriptions to different events are serialized too.
		/// </summary>
		public void add_UpdateXMLCSInfos(_IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateXMLCSInfosDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Returns early without touching the connection point when nothing has been added since
		/// construction or the last teardown.
		/// </summary>
		public void remove_UpdateXMLCSInfos(_IMMCSnapInHTMLLinkXOEvents_UpdateXMLCSInfosEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateXMLCSInfosDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_UpdateXMLCSInfosDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						// ReleaseComObject drops this wrapper's reference to the connection point;
						// the field is nulled right after so no later call reaches the released
						// wrapper.
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Creates a new helper even when helpers for other events exist, so the list grows by one
		/// for every successful add_ of any event.
		/// </summary>
		public void add_ExecuteOnXMLCE(_IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ExecuteOnXMLCEDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The scan stops at the first match, so each call makes at most one Unadvise.
		/// </summary>
		public void remove_ExecuteOnXMLCE(_IMMCSnapInHTMLLinkXOEvents_ExecuteOnXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ExecuteOnXMLCEDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ExecuteOnXMLCEDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					// Unadvise takes the cookie saved when this helper was advised; that cookie is
					// how the source knows which sink to drop.
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Init is skipped once the connection point exists; every event shares the single
		/// connection point found for the event interface.
		/// </summary>
		public void add_ControlOnXMLCE(_IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ControlOnXMLCEDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The do-while bound num &lt; count stays valid only because the loop breaks right after
		/// its single RemoveAt; the list never shrinks during scanning.
		/// </summary>
		public void remove_ControlOnXMLCE(_IMMCSnapInHTMLLinkXOEvents_ControlOnXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ControlOnXMLCEDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ControlOnXMLCEDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Monitor.Exit sits in finally, so the lock is released even when Init or Advise throws.
		/// </summary>
		public void add_GetStatusTextOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetStatusTextOfXMLCEDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Example of a miss: two helpers, neither holding RHS; num goes 0, 1, 2, the loop stops,
		/// and the method returns with the list and connection untouched.
		/// </summary>
		public void remove_GetStatusTextOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetStatusTextOfXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetStatusTextOfXMLCEDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetStatusTextOfXMLCEDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// After Dispose this still works: m_ConnectionPoint is null again, so Init finds the
		/// connection point anew through the kept container.
		/// </summary>
		public void add_GetLocalCopyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetLocalCopyOfXMLCEDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// After Dispose the list is null, so this returns at once without calling Unadvise.
		/// </summary>
		public void remove_GetLocalCopyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetLocalCopyOfXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetLocalCopyOfXMLCEDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetLocalCopyOfXMLCEDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The number of helpers in the list equals successful add_ calls minus successful remove_
		/// calls since the last teardown, across all events together.
		/// </summary>
		public void add_GetRegisteredXMLCS(_IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetRegisteredXMLCSDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Only m_GetRegisteredXMLCSDelegate is compared, so handlers registered through other add_
		/// methods are never matched here.
		/// </summary>
		public void remove_GetRegisteredXMLCS(_IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCSEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetRegisteredXMLCSDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetRegisteredXMLCSDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Init runs before the helper is created, so Advise is never called on a null connection
		/// point.
		/// </summary>
		public void add_GetRegisteredXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetRegisteredXMLCEDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Example: four helpers with RHS only at index 3; indices 0 to 2 are skipped, index 3 is
		/// removed, and count 4 keeps the connection.
		/// </summary>
		public void remove_GetRegisteredXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetRegisteredXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetRegisteredXMLCEDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetRegisteredXMLCEDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Each call adds exactly one helper and one Advise, whatever delegates are already
		/// subscribed.
		/// </summary>
		public void add_GetChildrenOfOneMMCPath(_IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetChildrenOfOneMMCPathDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// When the helper removed here is the only one left, the teardown happens even though this
		/// event was unrelated to the others that were removed earlier.
		/// </summary>
		public void remove_GetChildrenOfOneMMCPath(_IMMCSnapInHTMLLinkXOEvents_GetChildrenOfOneMMCPathEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetChildrenOfOneMMCPathDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetChildrenOfOneMMCPathDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The cookie is written into the helper before the helper enters the list, since remove_
		/// and Dispose read it from there.
		/// </summary>
		public void add_GetCurrentMMCPath(_IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentMMCPathDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// num increases only on a mismatch; a match ends the loop through break.
		/// </summary>
		public void remove_GetCurrentMMCPath(_IMMCSnapInHTMLLinkXOEvents_GetCurrentMMCPathEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentMMCPathDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentMMCPathDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// A delegate already combined from several handlers is stored as one value, so removing it
		/// later needs an equal combined delegate.
		/// </summary>
		public void add_GetCurrentXPath(_IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentXPathDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same lookup as the other remove_ methods, restricted to m_GetCurrentXPathDelegate;
		/// helpers of other events pass through the continue branch.
		/// </summary>
		public void remove_GetCurrentXPath(_IMMCSnapInHTMLLinkXOEvents_GetCurrentXPathEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentXPathDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentXPathDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Subscribing never checks for an existing equal handler; duplicates are allowed and each
		/// one is advised.
		/// </summary>
		public void add_GetCurrentInfos(_IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentInfosDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// A failed match leaves the connection point open even when the list holds only helpers of
		/// other events.
		/// </summary>
		public void remove_GetCurrentInfos(_IMMCSnapInHTMLLinkXOEvents_GetCurrentInfosEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentInfosDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetCurrentInfosDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The per-event field of the helper is the only difference from the other add_ methods;
		/// everything else, including the shared list, is common.
		/// </summary>
		public void add_GetXSLHierarchyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetXSLHierarchyOfXMLCEDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// After a successful RemoveAt the helper is no longer reachable from the provider, so its
		/// cookie is used once, right here.
		/// </summary>
		public void remove_GetXSLHierarchyOfXMLCE(_IMMCSnapInHTMLLinkXOEvents_GetXSLHierarchyOfXMLCEEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetXSLHierarchyOfXMLCEDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_GetXSLHierarchyOfXMLCEDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Lock, lazy Init, Advise, record cookie and delegate, then store: the helper is kept only
		/// if every earlier step succeeded.
		/// </summary>
		public void add_SetModifiedFlag(_IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_SetModifiedFlagDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Example: one helper holding RHS; count is 1, so it is removed, unadvised, and both
		/// fields become null.
		/// </summary>
		public void remove_SetModifiedFlag(_IMMCSnapInHTMLLinkXOEvents_SetModifiedFlagEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_SetModifiedFlagDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_SetModifiedFlagDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Like every add_, this may run Init, so the first subscription of any event pays for the
		/// connection-point lookup.
		/// </summary>
		public void add_RestoreBackup(_IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_RestoreBackupDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The early returns for a null or empty list happen inside try, so the finally still
		/// releases the lock.
		/// </summary>
		public void remove_RestoreBackup(_IMMCSnapInHTMLLinkXOEvents_RestoreBackupEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_RestoreBackupDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_RestoreBackupDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The helper is advised before RHS is stored in it; both are set before the lock is
		/// released and the helper becomes visible to remove_ or Dispose.
		/// </summary>
		public void add_CheckMonitoringCenterLicense(_IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_CheckMonitoringCenterLicenseDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// RemoveAt comes before Unadvise, so the helper has already left the list when Unadvise is
		/// called.
		/// </summary>
		public void remove_CheckMonitoringCenterLicense(_IMMCSnapInHTMLLinkXOEvents_CheckMonitoringCenterLicenseEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_CheckMonitoringCenterLicenseDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_CheckMonitoringCenterLicenseDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Uses the same connection point and list as all other events, so this subscription keeps
		/// the connection alive for them too.
		/// </summary>
		public void add_ShowWaitDialog(_IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ShowWaitDialogDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// When this is the last helper, removing it also ends the connection used by every other
		/// event; a later add_ of any event reconnects.
		/// </summary>
		public void remove_ShowWaitDialog(_IMMCSnapInHTMLLinkXOEvents_ShowWaitDialogEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ShowWaitDialogDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_ShowWaitDialogDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Advise uses the existing connection point unless an earlier teardown nulled it, in which
		/// case Init supplies a new one first.
		/// </summary>
		public void add_CloseWaitDialog(_IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_CloseWaitDialogDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Matching reads m_CloseWaitDialogDelegate only; equality goes through Delegate.Equals,
		/// not reference identity.
		/// </summary>
		public void remove_CloseWaitDialog(_IMMCSnapInHTMLLinkXOEvents_CloseWaitDialogEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_CloseWaitDialogDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_CloseWaitDialogDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The helper list keeps each helper referenced for as long as it is advised, until
		/// remove_BackupCanBeRestored or Dispose takes it out.
		/// </summary>
		public void add_BackupCanBeRestored(_IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = new _IMMCSnapInHTMLLinkXOEvents_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper, out pdwCookie);
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie = pdwCookie;
				_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_BackupCanBeRestoredDelegate = RHS;
				m_aEventSinkHelpers.Add(_IMMCSnapInHTMLLinkXOEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Same single-removal scan as the other events; when nothing matches, the connection and
		/// list stay exactly as they were.
		/// </summary>
		public void remove_BackupCanBeRestored(_IMMCSnapInHTMLLinkXOEvents_BackupCanBeRestoredEventHandler RHS)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				int num = 0;
				if (0 >= count)
				{
					return;
				}
				do
				{
					_IMMCSnapInHTMLLinkXOEvents_SinkHelper _IMMCSnapInHTMLLinkXOEvents_SinkHelper = (_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[num];
					if (_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_BackupCanBeRestoredDelegate == null || !_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_BackupCanBeRestoredDelegate.Equals(RHS))
					{
						num++;
						continue;
					}
					m_aEventSinkHelpers.RemoveAt(num);
					m_ConnectionPoint.Unadvise(_IMMCSnapInHTMLLinkXOEvents_SinkHelper.m_dwCookie);
					if (count <= 1)
					{
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
					break;
				}
				while (num < count);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException at construction if the object does not support
		/// IConnectionPointContainer; no connection is made until the first add_.
		/// </summary>
		public _IMMCSnapInHTMLLinkXOEvents_EventProvider(object pContainer)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)pContainer;
		}

		/// <summary>
		/// Unadvises every remaining helper by its cookie, in list order, then releases the
		/// connection point and clears both fields; on a provider never subscribed or already torn
		/// down it only suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint != null)
				{
					// The list is non-null here because Init creates it whenever it sets
					// m_ConnectionPoint, and every teardown nulls both.
					for (int i = 0; i < m_aEventSinkHelpers.Count; i++)
					{
						m_ConnectionPoint.Unadvise(((_IMMCSnapInHTMLLinkXOEvents_SinkHelper)m_aEventSinkHelpers[i]).m_dwCookie);
					}
					Marshal.ReleaseComObject(m_ConnectionPoint);
					m_ConnectionPoint = null;
					// The container reference is kept, so an add_ after Dispose reconnects through
					// Init.
					m_aEventSinkHelpers = null;
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
			// Runs after the lock is released and tells the garbage collector not to run a
			// finalizer for this instance.
			GC.SuppressFinalize(this);
		}
	}
}
