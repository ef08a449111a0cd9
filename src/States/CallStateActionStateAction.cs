/*
 * Finishes as soon as it executes and, on success, runs another action of the controller's current
 * state, named by NextStateActionItemName, instead of switching state. The lookup goes from
 * controller to current state to action by name, and if any step gives null, nothing runs.
 */
using System.Windows;
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Controllers;

namespace Zalnenor.Mpc.States
{
    public class CallStateActionStateAction : StateAction
    {
        public CallStateActionStateAction() 
        { }

        public string NextStateActionItemName
        {
            get { return (string)GetValue(NextStateActionItemNameProperty); }
            set { SetValue(NextStateActionItemNameProperty, value); }
        }

        public static readonly DependencyProperty NextStateActionItemNameProperty =
            DependencyProperty.Register("NextStateActionItemName", typeof(string), typeof(CallStateActionStateAction), null);

        protected override void OnExecute(object context)
        {
            base.OnExecute( context );

            Finish();
        }

        /// <summary>
        /// Replaces the base state switch, so NextStateItemName is not used on success, while the
        /// base OnFinish still applies NextVisualState afterwards.
        /// </summary>
        protected override void MoveToNextState()
        {
            var nextStateAction = GetNextStateAction();

            if( nextStateAction != null )
                nextStateAction.Execute(Controller, OnStateActionComplete);
        }

        /// <summary>
        /// The called action's result is ignored.
        /// </summary>
        private void OnStateActionComplete(ActionResult actionResult)
        {

        }

        protected IState GetCurrentState()
        {
            IController controller = Controller;

            if (controller != null)
                return controller.CurrentState;

            return null;
        }

        protected IStateAction GetNextStateAction()
        {
            IState state = GetCurrentState();

            if (state != null)
                return state.GetStateAction(NextStateActionItemName, true);

            return null;
        }
    }
}
