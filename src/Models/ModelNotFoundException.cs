/*
 * Exception type whose only constructor passes its message to Exception.
 */
namespace Zalnenor.Mpc.Models
{
    using System;

    public class ModelNotFoundException : Exception
    {
        public ModelNotFoundException(string message)
            : base(message)
        {
        }
    }
}
