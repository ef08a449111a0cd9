namespace Zalnenor.Mpc.Events
{
    using System;

    /// <summary>
    /// Carries a typed value, the context that the caller handed in, and the error of a call that
    /// failed.
    /// </summary>
    public class EventHandlerArgs<T> : EventArgs
    {
        public T Value { get; set; }

        public object Context { get; set; }

        public Exception Error { get; set; }
    }
}
