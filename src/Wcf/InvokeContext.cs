using System;
using Zalnenor.Mpc.Events;

namespace Zalnenor.Mpc.Wcf
{
    /// <summary>
    /// The user state of a service call: where its result or its error goes, and the caller's
    /// context, handed back with the result.
    /// </summary>
    public class InvokeContext<T> : IDisposable
    {
        public EventHandler<EventHandlerArgs<T>> CompletedEventHandler { get; set; }

        public ErrorEventHandler ErrorEventHandler { get; set; }

        public object Context { get; set; }

        /// <summary>
        /// Lets go of the handlers and the context once the call is complete.
        /// </summary>
        public void Dispose()
        {
            CompletedEventHandler = null;
            ErrorEventHandler = null;
            Context = null;
        }
    }
}
