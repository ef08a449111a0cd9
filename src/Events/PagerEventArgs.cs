/*
 * Event data carrying a Pager and a flag named FilterUpdate.
 */
namespace Zalnenor.Mpc.Events 
{
    using System;
    using Zalnenor.Mpc.Collections;

    public class PagerEventArgs : EventArgs
    {
        public Pager Pager { get; set; }

        public bool FilterUpdate { get; set; }
    }
}
