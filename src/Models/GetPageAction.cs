/*
 * Passes the untyped execution context to a typed overload for subclasses, as PagerEventArgs, or
 * as null if it is another type.
 */
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Events;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.States;

namespace Zalnenor.Mpc.Models
{
    public class GetPageAction : AsyncAction
    {
        protected override void OnExecute(object context)
        {
            base.OnExecute(context);

            OnExecute(context as PagerEventArgs);
        }

        protected virtual void OnExecute(PagerEventArgs pagerEventArgs)
        {
        }
    }
}
