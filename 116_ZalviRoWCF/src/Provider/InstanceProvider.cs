using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace ZalviRo.WCF.Provider
{
    /// <summary />
    internal class InstanceProvider : IInstanceProvider
    {
        /// <summary />
        private readonly Type _serviceType;


        /// <summary />
        public InstanceProvider(Type serviceType) { _serviceType = serviceType; }


        /// <summary />
        public object GetInstance(InstanceContext instanceContext, Message message) { return new object(); }

        /// <summary />
        public object GetInstance(InstanceContext instanceContext) { return GetInstance(instanceContext, null); }

        /// <summary />
        public void ReleaseInstance(InstanceContext instanceContext, object instance) { }
    }
}
