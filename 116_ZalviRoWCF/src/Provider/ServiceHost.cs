/*
 * Service host that keeps an instance provider from its constructor until open time and registers
 * it with the service through a ServiceBehavior.
 */
using System;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace ZalviRo.WCF.Provider
{
    /// <summary />
    public class ServiceHost : System.ServiceModel.ServiceHost
    {
        private IInstanceProvider instanceProvider;

        /// <summary />
        public ServiceHost(IInstanceProvider instanceProvider, Type serviceType, params Uri[] baseAddresses) : base(serviceType, baseAddresses)
        {
            this.instanceProvider = instanceProvider;
        }

        /// <summary />
        protected override void OnOpen(TimeSpan timeout)
        {
            // The behavior is added before calling base.OnOpen so it is already in the description
            // when the base open runs.
            Description.Behaviors.Add(new ServiceBehavior(instanceProvider));

            base.OnOpen(timeout);
        }
    }
}
