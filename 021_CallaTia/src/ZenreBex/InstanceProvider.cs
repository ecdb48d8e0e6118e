/*
 * Implements the WCF instance provider by building one UploadService from
 * BQServiceProviderParameters in the constructor. Every GetInstance call returns that same object,
 * so all calls on a host share one service instance. ReleaseInstance does nothing, so the instance
 * lives until Dispose, which ServiceHostAndInstanceProviderList calls on stop.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using ZalviRo.Google.BigQuery.Client.Upload.WCF;
namespace ZenreBex
{
    class InstanceProvider : IInstanceProvider, IDisposable
    {
        IUploadService uploadService;

        public InstanceProvider(Object reservedForFutureUseProbablySomethingToFindTheConfig)
        {
            // `as` gives null for any argument that is not BQServiceProviderParameters, and that
            // null is passed on to UploadService.
            BQServiceProviderParameters parameters = reservedForFutureUseProbablySomethingToFindTheConfig as BQServiceProviderParameters;
            uploadService = new UploadService(parameters);
        }
        /// <summary>
        /// Leaves uploadService null, so GetInstance returns null and Dispose has nothing to
        /// release.
        /// </summary>
        public InstanceProvider(Type serviceType) { }
        
        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            return uploadService;
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            return this.GetInstance(instanceContext, null);
        }

        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
        }
        
        bool disposed = false;

        /// <summary>
        /// Runs only once. If the service does not implement IDisposable, the cast throws
        /// InvalidCastException; that exception and any thrown by Dispose are swallowed, and
        /// disposed is still set.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                try
                {
                    if (uploadService != null)
                        ((IDisposable)uploadService).Dispose();
                    uploadService = null;
                }
                catch (Exception)
                {
                }
                disposed = true;
            }
        }        
    }
}
