/*
 * Callback signature for reporting an error message with its exception.
 */
namespace Zalnenor.Mpc.Events 
{
    using System;
    
    public delegate void ErrorEventHandler(string message, Exception exception);
}
