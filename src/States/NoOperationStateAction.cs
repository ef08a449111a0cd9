using System.Windows;
using Zalnenor.Mpc.Presenters;

namespace Zalnenor.Mpc.States
{
    /// <summary>
    /// Does nothing.
    /// </summary>
    public class NoOperationStateAction : StateAction
    {
        /// <summary>
        /// Immediately calls finish so that it's next executable state
        /// is called immediately.
        /// </summary>
        /// <param name="context"></param>
        protected override void OnExecute(object context)
        {
            base.OnExecute(context);
            // Nothing runs between the base call and Finish, so this action completes within
            // Execute.
            Finish();
        }
    }
}
