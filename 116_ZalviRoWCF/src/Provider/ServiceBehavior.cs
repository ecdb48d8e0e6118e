using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace ZalviRo.WCF.Provider
{
    /// <summary>
    /// Hands the host's instance provider to every endpoint's dispatcher, so the service objects
    /// come from it.
    /// </summary>
    public class ServiceBehavior : IServiceBehavior
    {
        private readonly IInstanceProvider instanceProvider;

        /// <summary />
        public ServiceBehavior(IInstanceProvider instanceProvider)
        {
            this.instanceProvider = instanceProvider;
        }

        /// <summary />
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase cdb in serviceHostBase.ChannelDispatchers)
            {
                var cd = cdb as ChannelDispatcher;
                if (cd == null) continue;
                foreach (EndpointDispatcher ed in cd.Endpoints)
                {
                    ed.DispatchRuntime.InstanceProvider = instanceProvider;
                }
            }
        }

        /// <summary />
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        /// <summary />
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }
    }
}
