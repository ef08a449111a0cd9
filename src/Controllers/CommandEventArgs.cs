/*
 * Event data that carries the name of a command to its handlers.
 */
using System;
namespace Zalnenor.Mpc.Controllers
{
    public class CommandEventArgs : EventArgs
    {
        public string CommandName
        {
            get;
            set;
        }
    }
}
