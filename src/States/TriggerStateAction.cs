/*
 * A trigger action that runs a named action of the current state of the nearest parent presenter's
 * controller. Invoke walks from the element to its parent presenter, that presenter's controller,
 * the controller's current state and the named state action; a null at any step makes it do
 * nothing. The trigger's parameter goes to the state action.
 */
using System.Windows;
using System.Windows.Interactivity;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.Presenters;

namespace Zalnenor.Mpc.States
{
    public class TriggerStateAction : TriggerAction<UIElement>
    {
        #region StateActionItemName

        public static readonly DependencyProperty StateActionItemNameProperty = DependencyProperty.Register(
            "StateActionItemName",
            typeof(string),
            typeof(TriggerStateAction),
            null);

        public string StateActionItemName
        {
            get { return (string)GetValue(StateActionItemNameProperty); }
            set { SetValue(StateActionItemNameProperty, value); }
        }
        #endregion

        protected override void Invoke(object parameter)
        {
            IStateAction stateAction = GetStateAction();
            if (stateAction != null)
                stateAction.Execute(parameter, OnStateActionComplete);
        }

        /// <summary>
        /// Completion is accepted and ignored, so the action's result does not reach the trigger.
        /// </summary>
        private void OnStateActionComplete(ActionResult actionResult)
        {
        }

        protected Presenter GetPresenter()
        {
            return Presenter.GetParentPresenter(this.AssociatedObject);
        }

        protected IController GetController()
        {
            Presenter presenter = GetPresenter();
            if (presenter != null)
                return presenter.Controller;
            return null;
        }

        protected IState GetCurrentState()
        {
            IController controller = GetController();
            if (controller != null)
                return controller.CurrentState;
            return null;
        }

        protected IStateAction GetStateAction()
        {
            IState currentState = GetCurrentState();
            if (currentState != null)
                return currentState.GetStateAction(this.StateActionItemName, true);
            return null;
        }
    }
}
