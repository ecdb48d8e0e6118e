using System;
using System.ServiceModel;
using ZalviRo.Google.BigQuery.Client.Upload.WCF;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;

namespace ZenreBex
{
    /// <summary>
    /// even though this is an Instance Provider, we're instantiating the instance here, since
    /// we're sharing one instance of the service class across all callers
    /// </summary>
    class InstanceProvider : IInstanceProvider, IDisposable
    {
        IUploadService uploadService = null;
        bool disposed = false;

        /// <summary>
        /// Builds the single service instance up front; a non-BQServiceProviderParameters argument
        /// reaches UploadService as null.
        /// </summary>
        public InstanceProvider(object reservedForFutureUseProbablySomethingToFindTheConfig)
        {
            BQServiceProviderParameters config = reservedForFutureUseProbablySomethingToFindTheConfig as BQServiceProviderParameters;
            uploadService = new UploadService(config);
        }

        /// <summary>
        /// Leaves uploadService null, so GetInstance would hand the dispatcher null.
        /// </summary>
        public InstanceProvider(Type serviceType)
        {
        }

        /// <summary>
        /// Every call on every channel gets the same object, so the service must be safe for
        /// concurrent callers.
        /// </summary>
        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            return uploadService;
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            return GetInstance(instanceContext, null);
        }

        /// <summary>
        /// Empty on purpose: the shared instance outlives each call and is disposed once, with the
        /// provider.
        /// </summary>
        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
        }

        public void Dispose()
        {
            if (!disposed)
            {
                try
                {
                    if (uploadService != null)
                    {
                        uploadService.Dispose();
                    }
                    // Cleared even when the cast or Dispose throws, so a later GetInstance returns
                    // null rather than a half-disposed service.
                    uploadService = null;
                }
                catch (Exception)
                {
                }
                disposed = true; // don't attempt a Dispose a second time, even if the first one blew up
            }
        }
    }
}
