/*
 * Registers each live mail sender in a static set guarded by a static lock, and installs a
 * process-wide server certificate callback. The static constructor fills a protocol-name table and
 * assigns the callback once, before the class is first used. Each constructor adds its instance to
 * the set, creating the set on first registration. Dispose removes the instance and discards the
 * set when the last registered sender leaves. The callback accepts certificates with no policy
 * errors; for others it decides through a stack search that a flag gates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Diagnostics;

namespace VELNERA
{
    class DotNetMailSender : IDisposable
    {
        static internal Object _lockObj = new object();
        /// <summary>
        /// Keyed by instance, and the bool value carries no meaning. It is null until the first
        /// constructor runs and again after the last Dispose, and is read and replaced only under
        /// _lockObj here.
        /// </summary>
        static internal ConcurrentDictionary<DotNetMailSender, bool> _currentRunningDotnetMailSenders;
        /// <summary>
        /// Maps lowercase protocol names to SecurityProtocolType bit values and is filled only by
        /// the static constructor.
        /// </summary>
        static private Dictionary<string, int> _tlsVersions = new Dictionary<string, int>();

        static private bool RemoteServerCertificateValidationCallback(
            Object sender, 
            System.Security.Cryptography.X509Certificates.X509Certificate certificate, 
            System.Security.Cryptography.X509Certificates.X509Chain chain, 
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            bool rbRet = true;
            // A certificate with no policy errors takes the default of true and is accepted
            // without further checks.
            if (System.Net.Security.SslPolicyErrors.None != sslPolicyErrors)
            {
                bool bMethodFoundOnFrame = false;

                string senderTypeFullName = null;

                // The stack walk runs only while the flag is set. Otherwise bMethodFoundOnFrame
                // stays false and a certificate with errors is refused.
                if ((CodeGenExport.TlsCertValidate))
                {
                    senderTypeFullName = sender.GetType().FullName;

                    // analyze where came the bad certificate
                    StackTrace st = new StackTrace(true);
                    if (null != st)
                    {
                        // Frame 0 is this callback, so the loop walks outward through the callers
                        // and stops at the first frame whose method name equals the string.
                        for (int i = 0; i < st.FrameCount; ++i)
                        {
                            StackFrame sf = st.GetFrame(i);
                            System.Reflection.MethodBase mb = sf.GetMethod();
                            String methodName = mb.Name;
                            if ("CVELNERAO.SendWithDotNet" == methodName)
                            {
                                bMethodFoundOnFrame = true;
                                break; ;
                            } // if ("CVELNERAO.SendWithDotNet" == methodName)

                            string fileName = sf.GetFileName();
                            int fileLineNumber = sf.GetFileLineNumber();

                        } // for (int i = 0; i < st.FrameCount; ++i)
                    } // if (null != st)
                } // if ((CodeGenExport.TlsCertValidate))

                if (bMethodFoundOnFrame)
                {
                    rbRet = true;//yes this is it, we expect to accepot him
                } // if(bMethodFoundOnFrame)
                else
                {
                    rbRet = false;
                } // else [if(bMethodFoundOnFrame)]
            } // if (System.Net.Security.SslPolicyErrors.None != sslPolicyErrors)

            return rbRet;
        } // static private bool RemoteServerCertificateValidationCallback(...

        static DotNetMailSender()
        {
            _tlsVersions["tls"] = (int)System.Net.SecurityProtocolType.Tls;
            _tlsVersions["tls11"] = (int)System.Net.SecurityProtocolType.Tls11;
            _tlsVersions["tls12"] = (int)System.Net.SecurityProtocolType.Tls12;
            _tlsVersions["tls13"] = 12288; // TLS 1.3, not defined in this framework version
            _tlsVersions["sslv3"] = (int)System.Net.SecurityProtocolType.Ssl3;

            // Because this is the global ServicePointManager callback, it applies to every
            // connection in the process that uses it, not only to mail.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = DotNetMailSender.RemoteServerCertificateValidationCallback;
        } // static DotNetMailSender()

        public DotNetMailSender()
        {
            try
            {
                bool bUselessUnneededJustToHaveNotWarninOnSonarQube = CodeGenExport.TlsCertValidate;
                // Clears the flag that enables the callback's stack walk. This happens before the
                // lock is taken, so it is not ordered with other constructors.
                CodeGenExport.TlsCertValidate = false;
                System.Threading.Monitor.Enter(_lockObj);
                {
                    // Creating the set lazily under the lock keeps two constructors from each
                    // creating a set and losing one registration.
                    if (null == _currentRunningDotnetMailSenders)
                    {
                        _currentRunningDotnetMailSenders = new ConcurrentDictionary<DotNetMailSender, bool>();
                    } // if(null == _currentRunningDotnetMailSenders)

                    _currentRunningDotnetMailSenders[this] = true;
                }
            } // try
            finally
            {
                System.Threading.Monitor.Exit(_lockObj);
            }
        } // public DotNetMailSender()

        protected virtual void Dispose(bool Disposing)
        {
            if (Disposing)
            {
                try
                {
                    System.Threading.Monitor.Enter(_lockObj);
                    {
                        bool bUselessNearlyUnused;
                        _currentRunningDotnetMailSenders.TryRemove(this, out bUselessNearlyUnused);
                        // When the last sender leaves, the field is nulled so the next constructor
                        // starts a new set. ConcurrentDictionary does not implement IDisposable,
                        // so the as-cast yields null and the ?. call does nothing.
                        if (0 == _currentRunningDotnetMailSenders.Count)
                        {
                            (_currentRunningDotnetMailSenders as IDisposable)?.Dispose();
                            _currentRunningDotnetMailSenders = null;
                        } // if(0 == _currentRunningDotnetMailSenders.Count)
                    }
                } // try
                finally
                {
                    System.Threading.Monitor.Exit(_lockObj);
                }
            } // if (Disposing)
        } // protected virtual void Dispose(bool Disposing)

        /// <summary>
        /// Only a Dispose call unregisters the instance. There is no finalizer, so a sender that is
        /// never disposed stays in the static set and stays reachable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        } // public void Dispose()
    }
}
