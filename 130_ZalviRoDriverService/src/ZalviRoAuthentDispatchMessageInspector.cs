/*
 * Carries caller identity in custom message headers in the service's namespace. On a client, the
 * endpoint behavior adds an inspector that puts dvuser and cnxid headers on each request; on the
 * service, it adds an inspector that reads them and writes a resolved user name and the connection
 * id into the outgoing headers. The service host uses the parameterless constructor, so only the
 * dispatch side's reading matters there.
 */
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace ZalviRo.Driver.Service
{
    internal class ZalviRoAuthentDispatchMessageInspector : IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            string new_cnxID = null;
            string user = null;
            string company = null;
            Driver.WCF.MyAuthHelper.protocol protocol;

            // FindHeader returns -1 when the header is absent, leaving new_cnxID null.
            int idx = request.Headers.FindHeader("cnxid", "zalviro.dal.service");
            if (idx >= 0)
                new_cnxID = request.Headers.GetHeader<string>(idx);

            idx = request.Headers.FindHeader("dvuser", "zalviro.dal.service");
            if (idx >= 0)
            {
                string dvuser = request.Headers.GetHeader<string>(idx);
                string value;
                // When the value parses, the part after the protocol is split at '@':
                // "user1@company1" gives user "user1" and company "company1"; with no '@' the
                // company stays null.
                if (WCF.MyAuthHelper.CrackParameter(dvuser, out protocol, out value))
                {
                    string[] valueArray = value.Split('@');

                    user = valueArray[0];

                    if (valueArray.GetLength(0) > 1)
                    {
                        company = valueArray[1];
                    }
                }
                else
                {
                    // An unparsed header is taken whole as the user name.
                    user = dvuser;
                }
            }
            else
            {
                protocol = WCF.MyAuthHelper.protocol.windows;
                user = ServiceSecurityContext.Current.WindowsIdentity.Name;
                string[] serverNameValues = user.Split('\\');
                if (serverNameValues.GetLength(0) > 1)
                {
                    user = serverNameValues[1];
                }
            }

            // Both headers are added to the current operation's outgoing headers, which go out on
            // the reply; cnxid is added even when its value is null.
            OperationContext.Current.OutgoingMessageHeaders.Add(
                MessageHeader.CreateHeader("user", "zalviro.dal.service", user));
            OperationContext.Current.OutgoingMessageHeaders.Add(
                MessageHeader.CreateHeader("cnxid", "zalviro.dal.service", new_cnxID));

            // No correlation state is needed, as BeforeSendReply does nothing.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }

    internal class ZalviRoAuthentClientMessageInspector : IClientMessageInspector
    {
        internal string dvUser;
        internal string cnxID;

        public ZalviRoAuthentClientMessageInspector(string _dvUser, string _cnxID)
        {
            dvUser = _dvUser;
            cnxID = _cnxID;
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Only headers with non-null values are added, so the service falls back to the
            // Windows identity when dvUser is null.
            if (dvUser != null)
                request.Headers.Add(
                    MessageHeader.CreateHeader("dvuser", "zalviro.dal.service", dvUser));
            if (cnxID != null)
                request.Headers.Add(
                    MessageHeader.CreateHeader("cnxid", "zalviro.dal.service", cnxID));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }

    public class ZalviRoAuthentBehavior : IEndpointBehavior
    {
        private string dvUser;
        private string cnxID;

        public ZalviRoAuthentBehavior()
        {
        }

        /// <summary>
        /// Client-side constructor; these values are handed to the client inspector for every
        /// request on the endpoint.
        /// </summary>
        public ZalviRoAuthentBehavior(string _dvUser, string _cnxID)
        {
            dvUser = _dvUser;
            cnxID = _cnxID;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
            var inspector = new ZalviRoAuthentClientMessageInspector(dvUser, cnxID);
            clientRuntime.MessageInspectors.Add(inspector);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint,
                                          System.ServiceModel.Dispatcher.EndpointDispatcher endpointDispatcher)
        {
            // A fresh inspector per endpoint; it keeps no state between messages.
            var inspector = new ZalviRoAuthentDispatchMessageInspector();
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(inspector);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
