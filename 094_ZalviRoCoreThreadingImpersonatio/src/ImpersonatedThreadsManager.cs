/*
 * Keeps one background thread per Windows identity name, each running under that identity.
 * GetImpersonatedThread creates and starts the thread on first request, and Start blocks until the
 * thread reports ready or failed. On its own thread, Run calls two helper methods found by
 * reflection to grant a SID access to the process, the thread and the impersonated token. It then
 * impersonates the identity, records process and thread ids, and waits for Stop.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using ZalviRo.Configuration.Common;

using ZalviRo.Core.Security.Principal;

namespace ZalviRo.Core.Threading.Impersonation
{
    public class ImpersonatedThreadsManager
    {
        public static ImpersonatedThreadsManager Instance { get { return _instance; } }

        public ImpersonatedThread GetImpersonatedThread(WindowsIdentity identity)
        {
            // The cache key is the identity's name, while the SID string from identity.User is
            // passed as the grant target in place of the constructor's default.
            return MapDomainUserToImpersonatedThread.GetOrAdd(identity.Name, (key) =>
            {
                var res = new ImpersonatedThread(identity, identity.User.Value);
                // NOTE: access is granted only to the impersonated user's SID

                res.Start();

                // Start returns only after Run has set the ready event, so any failure is already
                // stored here; throwing from the factory keeps the failed thread out of the
                // dictionary.
                if (res.Exception != null)
                {
                    throw res.Exception;
                }

                return res;
            });
        }

        internal ConcurrentDictionary<string, ImpersonatedThread> MapDomainUserToImpersonatedThread { get; private set; } = new ConcurrentDictionary<string, ImpersonatedThread>();

        public ImpersonatedThreadsManager()
        {
        }

        /// <summary>
        /// Created eagerly; the public constructor still allows separate managers, each with its
        /// own map.
        /// </summary>
        private static ImpersonatedThreadsManager _instance = new ImpersonatedThreadsManager();
    }

    public class ImpersonatedThread
    {
        public int ThreadProcessId { get; private set; }
        public int ThreadThreadId { get; private set; }

        public Exception Exception { get; private set;  }

        static ImpersonatedThread()
        {
            StaticCtor();
        }

        /// <summary>
        /// Resolves both grant helpers once per process by name from the assembly that defines
        /// SecurityHelper; the static wrappers below invoke these cached MethodInfo objects.
        /// </summary>
        static void StaticCtor()
        {
            ISettingsFolders settingsFolders = new SettingsFolders();
            _zalviroCoreCpp = typeof(ZalviRo.Core.Cpp.Security.SecurityHelper).Assembly; // 117 is built into this library

            var SecurityHelper = _zalviroCoreCpp.GetType(@"ZalviRo.Core.Cpp.Security.SecurityHelper");
            _grantAccessOnCurrentProcessAndThreadToSID = SecurityHelper.GetMethod(@"GrantAccessOnCurrentProcessAndThreadToSID", BindingFlags.Public | BindingFlags.Static);
            _grantAccessOnCurrentThreadTokenToSID = SecurityHelper.GetMethod(@"GrantAccessOnCurrentThreadTokenToSID", BindingFlags.Public | BindingFlags.Static);
        }

        static Assembly _zalviroCoreCpp;
        static MethodInfo _grantAccessOnCurrentProcessAndThreadToSID;
        static MethodInfo _grantAccessOnCurrentThreadTokenToSID;


        /// <summary>
        /// Set only by Run, on both success and failure; Start waits on it.
        /// </summary>
        ManualResetEvent _readyEvent = new ManualResetEvent(false);
        /// <summary>
        /// Signalling this releases Run's final wait, which disposes the impersonation scope and
        /// lets the thread end.
        /// </summary>
        ManualResetEvent _stopEvent = new ManualResetEvent(false);

        WindowsIdentity _identity;
        string _sidToGrantAccessTo;

        public ImpersonatedThread(WindowsIdentity identity, string sidToGrantAccessTo = "S-1-1-0")
        {
            _identity = identity;
            _sidToGrantAccessTo = sidToGrantAccessTo;
            // NOTE: "S-1-1-0" means "Everyone"
        }

        public void Start()
        {
            // Does nothing while a previously started thread is still alive.
            if (_thread != null && _thread.ThreadState != System.Threading.ThreadState.Stopped && _thread.ThreadState != System.Threading.ThreadState.Aborted)
            {
                return;
            }

            // A background thread does not keep the process running at exit; the identity reaches
            // Run as the thread parameter.
            _thread = new System.Threading.Thread(this.Run)
            {
                IsBackground = true,
                Name = "ImpersonatedThread (" + _identity.Name + ")"
            };

            _thread.Start(_identity);

            _readyEvent.WaitOne();
        }

        public void Stop(bool waitForTermination = false)
        {
            if (_thread == null)
            {
                return;
            }

            _stopEvent.Set();

            // Without waiting, the thread may still be reverting impersonation when Stop returns.
            if (waitForTermination)
            {
                _thread.Join();
            }
        }

        static void GrantAccessOnCurrentProcessAndThreadToSID(string sid)
        {
            _grantAccessOnCurrentProcessAndThreadToSID.Invoke(null, new object[] { sid });
        }

        static void GrantAccessOnCurrentThreadTokenToSID(string sid)
        {
            _grantAccessOnCurrentThreadTokenToSID.Invoke(null, new object[] { sid });
        }

        void Run(object param)
        {
            try
            {
                var identity = param as WindowsIdentity;
                if (identity != null)
                {
                    // Runs before impersonating, while the thread still has the process identity,
                    // so the process and thread objects can be opened for the grant.
                    GrantAccessOnCurrentProcessAndThreadToSID(_sidToGrantAccessTo);

                    ImpersonateUserBase iu = new ZalviRo.Core.Security.Principal.ImpersonateUser();

                    using (iu.Impersonate(identity))
                    {
                        // The token grant comes after Impersonate because only then does the
                        // thread carry the impersonated token.
                        GrantAccessOnCurrentThreadTokenToSID(_sidToGrantAccessTo);

                        // NOTE: now the current thread has same identity of the user whose identity has been impersonated

                        var wi = WindowsIdentity.GetCurrent();

                        // Recorded before the ready event is set, so callers see both ids once
                        // Start returns.
                        this.ThreadProcessId = Process.GetCurrentProcess().Id;
                        this.ThreadThreadId = AppDomain.GetCurrentThreadId();

                        // NOTE: unblocks Start() method
                        _readyEvent.Set();

                        // NOTE: blocks till the end of the impersonation
                        _stopEvent.WaitOne();
                    }
                }
            }
            catch (Exception e)
            {
                // Kept for the caller to read after Start returns; GetImpersonatedThread rethrows
                // it.
                this.Exception = e;

                // NOTE: unblocks Start() method
                _readyEvent.Set();
            }
        }

        Thread _thread = null;
    }

}
