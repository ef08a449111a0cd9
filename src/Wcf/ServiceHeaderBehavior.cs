using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Zalnenor.Mpc.Wcf
{
    /// <summary>
    /// Puts the headers that the application shares across its services on each outgoing message.
    /// </summary>
    public class ServiceHeaderBehavior : IEndpointBehavior
    {
        /// <summary>
        /// The namespace of the message headers written.
        /// </summary>
        public const string HeaderNamespace = "Zalnenor.Mpc.Wcf";

        private static readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        /// <summary>
        /// Header names and values, set once by the application for all of its services.
        /// </summary>
        public static IDictionary<string, string> Headers
        {
            get { return _headers; }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(new ServiceHeaderInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        private class ServiceHeaderInspector : IClientMessageInspector
        {
            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                foreach (KeyValuePair<string, string> header in _headers)
                {
                    request.Headers.Add(MessageHeader.CreateHeader(header.Key, HeaderNamespace, header.Value));
                }

                return null;
            }

            public void AfterReceiveReply(ref Message reply, object correlationState)
            {
            }
        }
    }
}
