/*
 * Exception type whose only constructor passes its message to Exception.
 */
namespace Zalnenor.Mpc.States
{
    using System;

    public class StateActionNotFoundException : Exception
    {
        public StateActionNotFoundException(string message)
            : base(message)
        {
        }
    }
}
