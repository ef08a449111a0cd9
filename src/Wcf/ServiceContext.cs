/*
 * Serves as a base for WCF client wrappers and routes every asynchronous Completed event of a
 * generated client into one generic handler. Assigning ServiceClient hooks each event whose name
 * ends in Completed to OnServiceCallCompleted by reflection, closed over the type of the event
 * args' Result property, and adds a ServiceHeaderBehavior to the endpoint. The handler expects
 * each call's user state to be an InvokeContext of that type, holding a completed handler, an
 * error handler and a caller context, and disposes it after dispatch. Bindings and addresses come
 * from virtual methods, and GetServiceUri must be overridden because the base throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Zalnenor.Mpc.Events;

namespace Zalnenor.Mpc.Wcf
{
    public class ServiceContext<ServiceClientType, ChannelType>
        where ServiceClientType : ClientBase<ChannelType>
        where ChannelType : class
    {
        protected ServiceClientType ServiceClient
        {
            get
            {
                return _serviceClient;
            }
            set
            {
                // Events and the header behavior are hooked on each non-null assignment, and null
                // is stored without hooking anything.
                _serviceClient = value;

                if (_serviceClient != null)
                {
                    AddEventHandlers( _serviceClient );
                    AddServiceHeaderBehavior( _serviceClient.Endpoint );
                }
            }
        }
        private void AddEventHandlers(object serviceClient)
        {
            var serviceClientType = serviceClient.GetType();
            var eventInfos = serviceClientType.GetEvents();
            // Removes the nine-character suffix Completed, so GetItemsCompleted becomes GetItems,
            // and the suffix is added back below to fetch the event.
            var eventNames = eventInfos.Where( eventInfo => eventInfo.Name.EndsWith( "Completed" ) ).Select( eventInfo => eventInfo.Name.Remove( eventInfo.Name.Length - 9 ) );

            foreach (var eventName in eventNames)
            {
                var eventInfo = serviceClientType.GetEvent(eventName + "Completed");
                // The first generic argument of the event's handler type is taken as its completed
                // event args type.
                var completedEventArgsType = eventInfo.EventHandlerType.GetGenericArguments()[0];
                var resultPropertyInfo = completedEventArgsType.GetProperty("Result");
                MethodInfo eventHandlerMethodInfo = null;

                // With a Result property the handler is closed over its type, so a string result
                // gives OnServiceCallCompleted<string>, and without one it is closed over object.
                if (resultPropertyInfo != null)
                {
                    eventHandlerMethodInfo = GetType().GetMethod("OnServiceCallCompleted", BindingFlags.NonPublic | BindingFlags.Instance ).MakeGenericMethod(new Type[] { resultPropertyInfo.PropertyType });
                }
                else
                {
                    eventHandlerMethodInfo = GetType().GetMethod("OnServiceCallCompleted", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(new Type[] { typeof(object) });
                }

                // The delegate is bound to this instance, and its parameters fit the event's
                // handler type only when the event args derive from AsyncCompletedEventArgs.
                eventInfo.AddEventHandler(serviceClient, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, eventHandlerMethodInfo));
            }
        }

        protected ServiceContext() 
        { }

        /// <summary>
        /// Built from GetServiceUri, so this throws unless that method is overridden.
        /// </summary>
        protected virtual EndpointAddress GetEndpointAddress()
        {
            return new EndpointAddress(GetServiceUri());
        }

        /// <summary>
        /// Plain-text HTTP binding with no security, size limits of Int32.MaxValue and three-minute
        /// timeouts.
        /// </summary>
        protected virtual Binding GetTextBinding()
        {
            var textBinding = new BasicHttpBinding(BasicHttpSecurityMode.None);

            textBinding.MaxBufferSize = Int32.MaxValue;
            textBinding.MaxReceivedMessageSize = Int32.MaxValue;
            textBinding.ReceiveTimeout = TimeSpan.FromMinutes(3);
            textBinding.SendTimeout = TimeSpan.FromMinutes(3);
            textBinding.OpenTimeout = TimeSpan.FromMinutes(3);

            return textBinding;
        }

        protected virtual void AddServiceHeaderBehavior( ServiceEndpoint serviceEndpoint )
        {
            serviceEndpoint.EndpointBehaviors.Add( new ServiceHeaderBehavior() );
        }

        /// <summary>
        /// Binary message encoding over HTTP, with the same size limits and timeouts as the text
        /// binding.
        /// </summary>
        protected virtual Binding GetBinaryBinding()
        {
            CustomBinding customBinding = new CustomBinding();

            var messageElement = new BinaryMessageEncodingBindingElement();
            var transportElement = new HttpTransportBindingElement();

            customBinding.Elements.Add(messageElement);
            customBinding.Elements.Add(transportElement);

            transportElement.MaxBufferSize = Int32.MaxValue;
            transportElement.MaxReceivedMessageSize = Int32.MaxValue;
            customBinding.ReceiveTimeout = TimeSpan.FromMinutes(3);
            customBinding.SendTimeout = TimeSpan.FromMinutes(3);
            customBinding.OpenTimeout = TimeSpan.FromMinutes(3);

            return new CustomBinding(customBinding);
        }

        /// <summary>
        /// The site root is everything in the application's source URI before /ClientBin, and an
        /// application not served from a ClientBin folder throws.
        /// </summary>
        protected virtual string GetServerUri()
        {
            var index = Application.Current.Host.Source.AbsoluteUri.IndexOf("/ClientBin");
            if (index < 0)
                throw new Exception("Could not find ClientBin, you must run application from a website");

            var uri = new Uri(Application.Current.Host.Source.AbsoluteUri.Substring(0, index));

            return uri.AbsoluteUri;
        }

        protected virtual string GetServiceUri()
        {
            throw new NotImplementedException("Please implement GetServiceUri()");
        }

        /// <summary>
        /// Runs for every completed call, and the InvokeContext is disposed when dispatch ends,
        /// even if a handler throws.
        /// </summary>
        protected virtual void OnServiceCallCompleted<ArgType>( object sender, System.ComponentModel.AsyncCompletedEventArgs asyncCompletedEventArgs )
        {
            using (InvokeContext<ArgType> context = asyncCompletedEventArgs.UserState as InvokeContext<ArgType>)
            {
                // An error with no error handler falls through to the completed handler, with the
                // default value and the error: Result would rethrow the error.
                if( asyncCompletedEventArgs.Error != null && context.ErrorEventHandler != null ) 
                {
                    // Placeholders used in the message when no completed handler is there to name
                    // the failing method.
                    string completedMethodName = "Unknown";
                    string completedMethodDeclaringTypeName = "Unknown";

                    if( context.CompletedEventHandler != null )
                    {
                        completedMethodName = context.CompletedEventHandler.Method.Name;
                        completedMethodDeclaringTypeName = context.CompletedEventHandler.Method.DeclaringType.Name;
                    }

                    StringBuilder exceptionStringBuilder = new StringBuilder();

                    exceptionStringBuilder.AppendFormat( "Method {0}.{1} cannot be called\r\n", completedMethodDeclaringTypeName, completedMethodName );
                    exceptionStringBuilder.AppendFormat( "WCF exception thrown\r\n" );

                    var exception = asyncCompletedEventArgs.Error;

                    // Appends the error and then each inner exception, outermost first.
                    while( exception != null )
                    {
                        exceptionStringBuilder.AppendFormat( "{0}\r\n", exception );
                        exception = exception.InnerException;
                    }

                    // The error handler gets the formatted text plus the original exception, and
                    // the completed handler is not called.
                    context.ErrorEventHandler.Invoke( exceptionStringBuilder.ToString(), asyncCompletedEventArgs.Error );
                }
                else if( context.CompletedEventHandler != null )
                {
                    // Args with no Result property give default(ArgType), which is null for the
                    // handler closed over object.
                    var resultPropertyInfo = asyncCompletedEventArgs.GetType().GetProperty("Result");
                    if( resultPropertyInfo != null && asyncCompletedEventArgs.Error == null )
                        context.CompletedEventHandler.Invoke(this, new EventHandlerArgs<ArgType>() { Value = (ArgType)resultPropertyInfo.GetValue(asyncCompletedEventArgs, null), Context = context.Context});
                    else
                        context.CompletedEventHandler.Invoke(this, new EventHandlerArgs<ArgType>() { Value = default(ArgType), Context = context.Context, Error = asyncCompletedEventArgs.Error});
                }
            }
        }

        private ServiceClientType _serviceClient = default(ServiceClientType);
    }
}
