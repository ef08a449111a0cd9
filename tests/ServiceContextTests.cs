/*
 * Runs a WCF client through ServiceContext against a local HttpListener that fakes a SOAP 1.1
 * service. GreeterClient turns the task-based channel call into an event, passing the
 * InvokeContext as user state. GreeterContext builds the client with the text or binary binding
 * and an address derived from Host.Source. Context reserves a free port, optionally starts Serve
 * on it, and points Host.Source at the app under /shop/ClientBin. The tests check a normal answer
 * with its context, failures routed to the error or completed handler, binding settings, and the
 * ClientBin requirement.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Xunit;
using Zalnenor.Mpc.Events;
using Zalnenor.Mpc.Wcf;

namespace Zalnenor.Mpc.Tests
{
    /// <summary>
    /// Serve reads the name argument and writes the response elements in this urn:shop namespace.
    /// </summary>
    [ServiceContract(Namespace = "urn:shop")]
    public interface IGreeter
    {
        [OperationContract]
        Task<string> GreetAsync(string name);
    }

    public class GreetCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly string _result;

        public GreetCompletedEventArgs(string result, Exception error, object userState) : base(error, false, userState)
        {
            _result = result;
        }

        public string Result
        {
            get
            {
                // Reading Result on a failed call throws, with Error inside a
                // TargetInvocationException, instead of returning null.
                RaiseExceptionIfNecessary();
                return _result;
            }
        }
    }

    public class GreeterClient : ClientBase<IGreeter>
    {
        public GreeterClient(Binding binding, EndpointAddress address) : base(binding, address)
        {
        }

        public event EventHandler<GreetCompletedEventArgs> GreetCompleted;

        public void GreetAsync(string name, object userState)
        {
            // Runs on a task continuation; a faulted task gives a null result and the
            // AggregateException's inner exception as Error, and userState carries the
            // InvokeContext back.
            Channel.GreetAsync(name).ContinueWith(t => GreetCompleted(this, new GreetCompletedEventArgs(t.IsFaulted ? null : t.Result, t.Exception?.InnerException, userState)));
        }
    }

    public class GreeterContext : ServiceContext<GreeterClient, IGreeter>
    {
        public GreeterContext(bool binary = false)
        {
            // The flag changes only which binding is used; the address comes from the base class.
            ServiceClient = new GreeterClient(binary ? GetBinaryBinding() : GetTextBinding(), GetEndpointAddress());
        }

        public GreeterClient Client
        {
            get { return ServiceClient; }
        }

        public void Greet(string name, InvokeContext<string> invokeContext)
        {
            ServiceClient.GreetAsync(name, invokeContext);
        }

        protected override string GetServiceUri()
        {
            // Appended to the server URI, which the tests show is Host.Source cut before
            // /ClientBin, so Greeter.svc lands under the listener's prefix.
            return GetServerUri() + "/Greeter.svc";
        }
    }

    public class ServiceContextTests : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Shop = "urn:shop";
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Completed by the handler that receives the outcome; its value is the EventHandlerArgs or
        /// the error message.
        /// </summary>
        private readonly TaskCompletionSource<object> _done = new TaskCompletionSource<object>();

        public void Dispose()
        {
            // Headers is shared static state, so the Tenant entry is removed to keep it out of
            // other tests' calls.
            ServiceHeaderBehavior.Headers.Remove("Tenant");
            _listener.Close();
        }

        [Fact]
        public async Task Call_GivesServiceAnswerAndContext()
        {
            // Every call now carries a Tenant header, which the fake service echoes in its
            // greeting.
            ServiceHeaderBehavior.Headers["Tenant"] = "Acme";

            Context(true).Greet("Ann", new InvokeContext<string> { CompletedEventHandler = OnGreeted, Context = "basket" });

            // The ten-second limit makes a lost callback fail the test instead of hanging it.
            var args = Assert.IsType<EventHandlerArgs<string>>(await _done.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal("Hello Ann of Acme", args.Value);
            Assert.Equal("basket", args.Context);
        }

        // Rows: nothing listens, to the error handler; the service faults (no Tenant header), to the completed handler.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public async Task FailedCall_ReachesErrorHandlerElseCompletedHandler(bool listening, bool errorHandler)
        {
            Exception error = null;
            var invokeContext = new InvokeContext<string> { CompletedEventHandler = OnGreeted, Context = "basket" };
            if (errorHandler)
            {
                invokeContext.ErrorEventHandler = (message, exception) => { error = exception; _done.SetResult(message); };
            }

            Context(listening).Greet("Ann", invokeContext);

            object result = await _done.Task.WaitAsync(TimeSpan.FromSeconds(10));
            if (errorHandler)
            {
                string message = Assert.IsType<string>(result);
                // The message names the completed handler that could not be called and embeds each
                // exception of the chain between line breaks.
                Assert.StartsWith("Method ServiceContextTests.OnGreeted cannot be called", message);
                Assert.NotNull(error.InnerException);
                for (var e = error; e != null; e = e.InnerException)
                {
                    Assert.Contains("\r\n" + e + "\r\n", message);
                }
            }
            else
            {
                var args = Assert.IsType<EventHandlerArgs<string>>(result);
                // Without an error handler the completed handler still runs, with no value, the
                // original context and the fault as Error.
                Assert.Null(args.Value);
                Assert.Equal("basket", args.Context);
                Assert.IsType<FaultException>(args.Error);
            }
        }

        [Theory]
        [InlineData(false, typeof(TextMessageEncodingBindingElement))]
        [InlineData(true, typeof(BinaryMessageEncodingBindingElement))]
        public void Bindings_AreConfigured(bool binary, Type encoding)
        {
            Host("http://localhost/shop/ClientBin/Shop.xap");

            Binding binding = new GreeterContext(binary).Client.Endpoint.Binding;

            var elements = binding.CreateBindingElements();
            // The encoding element comes first in the binding's stack.
            Assert.IsType(encoding, elements[0]);
            Assert.Equal(int.MaxValue, elements.Find<HttpTransportBindingElement>().MaxReceivedMessageSize);
            Assert.Equal(int.MaxValue, elements.Find<HttpTransportBindingElement>().MaxBufferSize);
            Assert.All(new[] { binding.OpenTimeout, binding.SendTimeout, binding.ReceiveTimeout }, t => Assert.Equal(TimeSpan.FromMinutes(3), t));
        }

        [Fact]
        public void SourceWithoutClientBin_Throws()
        {
            Host("http://localhost/shop/Shop.xap");

            // Without a ClientBin segment in Host.Source no server URI can be derived, so
            // construction throws.
            var error = Assert.Throws<Exception>(() => new GreeterContext());
            Assert.Contains("Could not find ClientBin", error.Message);
        }

        private void OnGreeted(object sender, EventHandlerArgs<string> e)
        {
            _done.SetResult(e);
        }

        private static void Host(string source)
        {
            new Application().Host.Source = new Uri(source);
        }

        // The app is served from /shop/ on a free port; its service answers there if listening.
        private GreeterContext Context(bool listening)
        {
            // Port 0 makes the OS pick a free port; the probe is stopped so the HttpListener can
            // take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/shop/";
            probe.Stop();
            if (listening)
            {
                // HttpListener prefixes must end in a slash.
                _listener.Prefixes.Add(site + "Greeter.svc/");
                _listener.Start();
                Task.Run(Serve);
            }
            // Set before the context is built, since the address is derived from Host.Source.
            Host(site + "ClientBin/Shop.xap");
            return new GreeterContext();
        }

        private async Task Serve()
        {
            while (true)
            {
                var http = await _listener.GetContextAsync();
                var request = XDocument.Load(http.Request.InputStream);
                // A missing Tenant header gets a SOAP fault with status 500, which the client
                // surfaces as a FaultException; otherwise it gets GreetResponse/GreetResult, the
                // names WCF expects for the task-based Greet operation.
                var tenant = request.Descendants(XName.Get("Tenant", ServiceHeaderBehavior.HeaderNamespace)).SingleOrDefault();
                var name = request.Descendants(Shop + "name").Single();
                var body = tenant == null
                    ? new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", "No tenant"))
                    : new XElement(Shop + "GreetResponse", new XElement(Shop + "GreetResult", "Hello " + name.Value + " of " + tenant.Value));
                var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", body));
                http.Response.StatusCode = tenant == null ? 500 : 200;
                http.Response.ContentType = "text/xml; charset=utf-8";
                http.Response.Close(Encoding.UTF8.GetBytes(envelope.ToString()), false);
            }
        }
    }
}
