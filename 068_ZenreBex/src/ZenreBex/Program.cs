/*
 * Hosts one upload service for each BQServiceConfiguration section of the executable's config
 * file, over a named pipe or, when the NetTcpAddress appSetting is set, over net.tcp. For every
 * such section Main builds parameters, an InstanceProvider that creates the shared UploadService,
 * a host, a binding and an authorization manager, and then opens the host. Each host is paired
 * with its provider in a list, so that after Enter is pressed the providers are disposed first and
 * the hosts closed afterwards.
 */
using System;
using CallaTia;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using ZalviRo.WCF.Provider;
using ZalviRo.Google.BigQuery.Client.Upload.WCF;
using System.Configuration;
using System.Collections.Generic;
using ServiceHost = ZalviRo.WCF.Provider.ServiceHost;

namespace ZenreBex
{
    class Program
    {
        static void Main(string[] args)
        {
 

            ServiceHostAndInstanceProviderList serviceHosts = new ServiceHostAndInstanceProviderList();

            try
            {
                ConfigurationUserLevel userLevel = ConfigurationUserLevel.None;
                Configuration config = ConfigurationManager.OpenExeConfiguration(userLevel);

                foreach (var s in config.Sections)
                {
                    // The match is on the exact type, so a section whose class derives from
                    // BQServiceConfiguration is skipped.
                    if (s.GetType() == typeof(BQServiceConfiguration))
                    {
                        BQServiceConfiguration cnfg = s as BQServiceConfiguration;

                        ZenreBex.InstanceProvider provider = null;
                        // appSettings NetTcpAddress (e.g. net.tcp://127.0.0.1:23456) picks net.tcp: Mono can't host net.pipe
                        string tcpAddress = ConfigurationManager.AppSettings["NetTcpAddress"];
                        // The setting is global rather than per section: whenever it is set, every
                        // section's host uses the same TCP address.
                        bool useTCP = !string.IsNullOrEmpty(tcpAddress);

                        BQServiceProviderParameters cnfgParameters = BQServiceProviderParameters.FromAppSettings(cnfg);

                        // There is one provider, and so one UploadService, per section; the host
                        // below hands that same instance to every call.
                        provider = new ZenreBex.InstanceProvider(cnfgParameters);

                        // Each section needs a distinct PipeString, or two hosts claim the same
                        // address and the second Open throws; an empty one gives the bare CallaTia
                        // pipe.
                        ServiceHost paymentHost = new ServiceHost(provider, typeof(DummyUploadService)
                           , new Uri[]{new Uri("net.pipe://localhost/CallaTia" + (string.IsNullOrEmpty(cnfgParameters.PipeString) ? string.Empty : "_" + cnfgParameters.PipeString)) });
                        
                        // With TCP, the pipe-addressed host built above is replaced by one at the
                        // TCP address that uses the same provider, and only the replacement is
                        // stored and opened.
                        if (useTCP)
                        { paymentHost = new ServiceHost(provider, typeof(DummyUploadService), new Uri[] { new Uri(tcpAddress) }); }

                        serviceHosts.Add(new ServiceHostAndInstanceProvider()
                        {
                            ServiceHost = paymentHost,
                            InstanceProvider = provider
                        });

                        // Declared dynamic so that MaxReceivedMessageSize below resolves at run
                        // time on whichever binding class ends up here; pipeBinding keeps the
                        // named pipe binding even after a switch to TCP.
                        dynamic paymentBinding = new NetNamedPipeBinding();
                        NetNamedPipeBinding pipeBinding = paymentBinding;
                        if (useTCP)
                        { paymentBinding = new NetTcpBinding(SecurityMode.None); }
                        // Both binding classes derive from Binding, which owns the timeouts; 0
                        // hours, 3 minutes and 30 seconds gives 210 seconds each way.
                        var paymentTCPBinding = (Binding)paymentBinding;
                        paymentTCPBinding.ReceiveTimeout = new TimeSpan(
                                         //int hours,
                                         0,
                                         //int minutes,
                                         3,
                                         //int seconds,
                                         30
                           );
                        paymentTCPBinding.SendTimeout = new TimeSpan(
                                         //int hours,
                                         0,
                                         //int minutes,
                                         3,
                                         //int seconds,
                                         30
                           );

                        // Raises the message size cap to int.MaxValue bytes, about 2 GB.
                        paymentBinding.MaxReceivedMessageSize = int.MaxValue;

                        // This acts on the named pipe binding object whichever transport was
                        // chosen; in the TCP case the endpoint gets the TCP binding created with
                        // SecurityMode.None instead.
                        pipeBinding.Security.Mode = NetNamedPipeSecurityMode.Transport;

                        // Fault messages sent back to callers will carry the service's exception
                        // details.
                        paymentHost.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
                        UploadServiceAuthManager paymentAuthManager = new UploadServiceAuthManager()
                        {
                        };

                        // The host's authorization behavior receives the config-driven
                        // UploadServiceAuthManager, and UseWindowsGroups builds the caller's
                        // principal from its Windows group memberships.
                        var enhancedPaymentAuthManager = paymentHost.Description.Behaviors.Find<System.ServiceModel.Description.ServiceAuthorizationBehavior>();
                        enhancedPaymentAuthManager.ServiceAuthorizationManager = paymentAuthManager;
                        enhancedPaymentAuthManager.PrincipalPermissionMode = System.ServiceModel.Description.PrincipalPermissionMode.UseWindowsGroups;

                        // The empty address places the endpoint at the host's base address, which
                        // is the pipe or TCP URI chosen above.
                        paymentHost.AddServiceEndpoint(typeof(IUploadService), paymentBinding, string.Empty);


                        // Hosts open one at a time inside the loop, so earlier sections are
                        // already listening while later ones are still being configured.
                        paymentHost.Open();
                    }
                }
                Console.Write("running (enter to stop)...");
                Console.ReadLine();
                Console.Write("disposing...");
                // Providers, and with them each shared UploadService, are disposed before the
                // hosts close; because each entry is nulled, the repeat call in finally skips
                // them.
                serviceHosts.DisposeInstanceProviders();
                Console.Write("closing...");
                serviceHosts.CloseServiceHosts();
                Console.Write("closed...");
                Console.ReadLine();
            }
            catch (Exception ex)
            {
                // Any failure, including one while opening a host, ends up here; only the message
                // is printed, and the program then waits for Enter before finally runs.
                Console.WriteLine(ex.Message);
                Console.ReadLine();

            }
            finally
            {
                // Runs on both paths; on the normal path every provider is already null and is
                // skipped.
                serviceHosts.DisposeInstanceProviders();
            }
        }
    }

    /// <summary>
    /// Keeps a host and the provider feeding it together, so shutdown can reach both in the order
    /// it chooses.
    /// </summary>
    class ServiceHostAndInstanceProvider
    {
        public ServiceHost ServiceHost { get; set; }
        public ZenreBex.InstanceProvider InstanceProvider { get; set; }
    }

    class ServiceHostAndInstanceProviderList : List<ServiceHostAndInstanceProvider>
    {
        /// <summary>
        /// Nulling each InstanceProvider after disposing it makes repeat calls skip that entry;
        /// InstanceProvider.Dispose also guards itself with its own disposed flag.
        /// </summary>
        public void DisposeInstanceProviders()
        {
            foreach (var c in this)
            {
                if (c.InstanceProvider != null)
                {
                    c.InstanceProvider.Dispose();
                    c.InstanceProvider = null;
                }
            }

        }
        /// <summary>
        /// Close is called on each host still present and the entry is then cleared, so a second
        /// call closes nothing.
        /// </summary>
        public void CloseServiceHosts()
        {
            foreach (var c in this)
            {
                if (c.ServiceHost != null)
                {
                    c.ServiceHost.Close();
                    c.ServiceHost = null;
                }
            }

        }

    }
}
