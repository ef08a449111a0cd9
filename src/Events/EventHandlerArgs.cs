namespace Zalnenor.Mpc.Events
{
    using System;

    /// <summary>
    /// Carries a typed value and the context that the caller handed in.
    /// </summary>
    public class EventHandlerArgs<T> : EventArgs
    {
        public T Value { get; set; }

        public object Context { get; set; }
    }
}
