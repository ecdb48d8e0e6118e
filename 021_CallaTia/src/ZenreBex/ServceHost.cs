/*
 * Pairs each ServiceHost with its InstanceProvider and gives the list two teardown passes. Each
 * pass skips null entries and nulls out what it handled, so a repeated call does nothing.
 * UploadService.OnStop runs DisposeInstanceProviders before CloseServiceHosts.
 */
using ZalviRo.WCF.Provider;
using System.Collections.Generic;

namespace ZenreBex
{
    class ServiceHostAndInstanceProvider
    {
        public ServiceHost ServiceHost { get; set; }
        public InstanceProvider InstanceProvider { get; set; }
    }

    class ServiceHostAndInstanceProviderList : List<ServiceHostAndInstanceProvider>
    {
        public void DisposeInstanceProviders()
        {
            foreach (var shandp in this)
            {
                if (shandp.InstanceProvider != null)
                {
                    shandp.InstanceProvider.Dispose();
                    shandp.InstanceProvider = null;
                }
            }
        }

        public void CloseServiceHosts()
        {
            foreach (var shandp in this)
            {
                if (shandp.ServiceHost != null)
                {
                    // If Close throws, the loop ends there, and later hosts keep their references;
                    // the exception reaches the caller.
                    shandp.ServiceHost.Close();
                    shandp.ServiceHost = null;
                }
            }
        }
    }
}
