/*
 * Exposes the subscriber pool as a COM office object. Subscriber calls go to a static virtual pool
 * shared by every instance, CreateObject goes straight to the real VEM office, and the count
 * queries go to a static real pool. That pool is created lazily and can be shut down once with
 * DisposePool. ModifyFlags and GC_Collect change process-wide helper settings and run the garbage
 * collector.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.ggotools.InteropServices;

using D7VEMLib;
using ZalviRo.Data;
using ZalviRo.Core;
using ZalviRo.Configuration;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Win32;
using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;
using ZalviRo.D7Vem.D7VemSubscribersPool.VirtualPool;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{	
	[Guid("7900F450-4F3C-40eb-9498-2287FA142993"),
	ComVisible(true),
	ComDefaultInterface(typeof(IVEMOffice))]
	public class d7vemSPOffice: IVEMOffice2, IDisposable, Id7vemSPOffice
	{
		static bool _poolDisposed = false;
		static SubscribersPool _pool = null;
		static readonly object _poolSync = new object();
		/// <summary>
		/// The pool is created on first use and never again after DisposePool; it is created under
		/// a lock, so threads arriving at once share one pool.
		/// </summary>
		static internal SubscribersPool Pool
		{
			get
			{
				// Checked before the lock, so after DisposePool every use of Pool throws,
				// including the count queries below.
				if(_poolDisposed)
				{
					d7vemSPException.ThrowPoolDisposed();
				}
				lock(_poolSync)
				{
					if(_pool == null)
					{
						_pool = new SubscribersPool();
					}
				}
				return _pool;
			}
		}
		
		public static bool PoolDisposed
		{
			get
			{
				return _poolDisposed;
			}
		}

		/// <summary>
		/// Created with the type and never replaced, so all office instances share the same
		/// subscribers.
		/// </summary>
		static Subscribers _virtualPool = new Subscribers();
		static internal Subscribers VirtualPool
		{
			get
			{
				return _virtualPool;
			}
		}

        ~d7vemSPOffice()
        {
        	this.Dispose();
        }
        
		public d7vemSPOffice()
		{
		}

		#region IVEMOffice Functions
		public void BrowseSubscribers(ref object ret)
		{
			ret = _virtualPool.BrowseSubscribers();
		}

		public object CreateObject(string ProgID)
		{
			using(AutoReleaseComObjects arelco = new AutoReleaseComObjects())
			{
				IVEMOffice vemOffice = Helpers.GetVemOffice();
				arelco.Insert(0, vemOffice);

				return vemOffice.CreateObject(ProgID);
			}
		}
		
		public void Delete(string ID)
		{
			_virtualPool.Delete(ID);
		}
		
		public void DeleteAll()
		{
			_virtualPool.DeleteAll();
		}
		
		public VEMExportManager Enter(String ID)
		{
			VEMExportManager ret = null;
			IVEMExportManager vemExMng = _virtualPool.Enter(ID);
			ret = vemExMng as VEMExportManager;
			return ret;
		}
		
		public String Subscribe()
		{
			String ret = _virtualPool.Subscribe();
			return ret;
		}
		
		public String SubscribeEx(String ConnectionID)
		{
			String ret = _virtualPool.SubscribeEx(ConnectionID);
			return ret;
		}
		
		public void OnOutputsChanged()
		{
			_virtualPool.OnOutputsChanged();
		}
		#endregion IVEMOffice Functions

		#region IVEMOffice2 Functions
		public object BrowseSubscribers2()
		{
			object ret = _virtualPool.BrowseSubscribers();
			return ret;
		}
		
		public bool IsValidSubscriberId(String ID)
		{
			return _virtualPool.IsValidSubsriberId(ID);
		}
		#endregion IVEMOffice2 Functions
			
		#region ID7VemSPOffice Functions
		public void DisposePool(int flags,
		                        object extra)
		{
			Kernel.OutputDebugString("d7vemSPOffice.DisposePool\n");

			// Errors from the pool's Dispose are ignored, and the flag is set even when Dispose
			// fails, so from then on the Pool getter throws and never builds a new pool.
			if(_poolDisposed == false)
			{
				try
				{
					if(_pool != null)
					{
						_pool.Dispose();
					}
				}
				catch(Exception)
				{
					//ignore any exception
				}
				_poolDisposed = true;
			}
		}

		public IVEMSubscriberController GetSubscriberController()
		{
			IVEMSubscriberController ret = new d7vemSPSubscriberController();
			return ret;
		}
		
		public uint GetThreadId()
		{
			return (uint)AppDomain.GetCurrentThreadId();
		}

		/// <summary>
		/// Reading through Pool creates the pool on first use and throws once it has been disposed.
		/// </summary>
		public int GetAvailableSubscribersCount()
		{
			return Pool.RealSubscribers.GetAvailableSubscribersCount();
		}

		public int GetKnownSubscribersCount()
		{
			return Pool.RealSubscribers.GetKnownSubscribersCount();
		}

		public int GetActiveSubscribersCount()
		{
			return Pool.GetActiveSubscribersCount();
		}

		/// <summary>
		/// Changes the value only when flagToTest's bit is in flags: with flags 0x3 and flagToTest
		/// 0x2 it returns add, and with flags 0x1 it returns currentValue unchanged.
		/// </summary>
		private static bool updateFlag(bool currentValue,
		                               int flags,
		                               bool add,
		                               int flagToTest)
		{
			if((flags & flagToTest) != 0)
			{
				if(add)
				{
					currentValue = true;
				}
			   	else
				{
					currentValue = false;
				}
			}
			
			return currentValue;
		}
		
		public void ModifyFlags(int remove,
		                        int add,
		                        object extra)
		{
			// For each setting, removal is applied before addition, so a bit present in both
			// remove and add ends up set.
			Helpers.ForceInProcess = updateFlag(Helpers.ForceInProcess, remove, false, (int)Id7vemSPOfficeSetFlagsEnum.UseD7VEMInProcess);
			Helpers.ForceInProcess = updateFlag(Helpers.ForceInProcess, add, true, (int)Id7vemSPOfficeSetFlagsEnum.UseD7VEMInProcess);
			
			Helpers.DisableGCCollect = updateFlag(Helpers.DisableGCCollect, remove, false, (int)Id7vemSPOfficeSetFlagsEnum.DisableAutomaticGCCollect);
			Helpers.DisableGCCollect = updateFlag(Helpers.DisableGCCollect, add, true, (int)Id7vemSPOfficeSetFlagsEnum.DisableAutomaticGCCollect);
		}
		
		public void GC_Collect(int flags,
		                       object extra)
		{
	    	GC.Collect();
			var flgs = (Id7vemSPOfficeGC_CollectFlags)flags;
	    	// Compares the whole flags value rather than testing a bit, so waiting for finalizers
	    	// happens only when flags equals exactly that enum value.
	    	if(flgs == Id7vemSPOfficeGC_CollectFlags.WaitForPendingFinalizers)
	    	{
				GC.WaitForPendingFinalizers();
	    	}
		}
		
		public void Dispose()
        {
		}
		#endregion ID7VemSPOffice Functions
	}
}
