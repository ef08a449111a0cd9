/*
 * Runs a named action of the current state of its presenter's controller, and is enabled only
 * while that action exists and reports itself available. On load the button finds its parent
 * presenter and binds a private CurrentState property to the controller's CurrentState. Each state
 * change then binds a private availability property to the action's IsAvailable, or sets it false
 * when no state or action is found, and a change to that property sets IsEnabled. A click looks
 * the action up again and executes it with the button's DataContext as context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Diagnostics;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.Collections;

namespace Zalnenor.Mpc.States
{
    public class StateActionHyperLinkButton : System.Windows.Controls.HyperlinkButton
    {
        public StateActionHyperLinkButton()
        {
            // Starts disabled, so the button does nothing until a state with an available action
            // is found.
            IsEnabled = false;
            // The controller is looked up on Loaded rather than here, and if none is found then,
            // the button stays disabled.
            Loaded += OnLoaded;
        }

        protected void OnLoaded( object sender, RoutedEventArgs e )
        {
            var controller = GetController();

            if( controller != null )
            {
                Debug.WriteLine("Setting controller binding for state action button {0}", Name);
                // A binding rather than a one-time read, so OnCurrentStateChanged runs now and
                // again on every later state switch.
                SetBinding( CurrentStateProperty, new Binding("CurrentState") { Source = controller } );
            }
        }

        public string StateActionItemName
        {
            get { return (string)GetValue(StateActionItemNameProperty); }
            set { SetValue(StateActionItemNameProperty, value); }
        }

        public static readonly DependencyProperty StateActionItemNameProperty =
            DependencyProperty.Register("StateActionItemName", typeof(string), typeof(StateActionHyperLinkButton), null);

        protected override void OnClick()
        {
            base.OnClick();
            Debug.WriteLine("Click for state action button {0}", Name);

            // Looked up again at click time rather than cached, so the action of the state that is
            // current now is the one that runs.
            var stateAction = GetStateAction();

            if (stateAction != null)
                stateAction.Execute(DataContext, OnStateActionComplete );
        }

        /// <summary>
        /// The action's result is ignored.
        /// </summary>
        private void OnStateActionComplete( ActionResult actionResult )
        {
            
        }
          
        protected Presenter GetPresenter()
        {
            return Presenter.GetParentPresenter(this);
        }

        protected IController GetController()
        {
            Presenter presenter = GetPresenter();

            if( presenter != null )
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
            IState state = GetCurrentState();

            if (state != null)
                return state.GetStateAction(StateActionItemName, true);

            return null;
        }

        /// <summary>
        /// Private property that only receives the controller's CurrentState through the binding,
        /// so that its callback fires on each change.
        /// </summary>
        private static readonly DependencyProperty CurrentStateProperty = 
            DependencyProperty.Register("CurrentState", typeof(IState), typeof(StateActionHyperLinkButton), new PropertyMetadata( new PropertyChangedCallback( OnCurrentStateChanged ) ) );

        private static void OnCurrentStateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var stateActionButton = dependencyObject as StateActionHyperLinkButton;

            var state = dependencyPropertyChangedEventArgs.NewValue as IState;

            Debug.WriteLine("Current state changed for state action button {0}", stateActionButton.Name);

            // With a state, availability follows the action's IsAvailable binding, and without a
            // state or action it is forced to false, which disables the button.
            if (state != null)
            {
                var stateAction = stateActionButton.GetStateAction();

                if (stateAction != null)
                {
                    Debug.WriteLine("Found action {0} for action button {1}", stateAction.ItemName, stateActionButton.Name);
                    stateActionButton.SetBinding(IsStateActionAvailableProperty, new Binding("IsAvailable") { Source = stateAction });
                }
                else
                {
                    Debug.WriteLine("No action {0} for state action button {1} found", stateActionButton.StateActionItemName, stateActionButton.Name);
                    stateActionButton.SetValue(IsStateActionAvailableProperty, false);
                }
            }
            else
            {
                Debug.WriteLine("No state found for state action button {0}", stateActionButton.Name);
                stateActionButton.SetValue(IsStateActionAvailableProperty, false);
            }
        }

        /// <summary>
        /// Private property fed by the action's IsAvailable binding; its change callback sets
        /// IsEnabled.
        /// </summary>
        private static readonly DependencyProperty IsStateActionAvailableProperty =
                    DependencyProperty.Register("IsStateActionAvailable", typeof(bool), typeof(StateActionHyperLinkButton), new PropertyMetadata( new PropertyChangedCallback( OnIsStateActionAvailableChanged ) ) );

        private static void OnIsStateActionAvailableChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var stateActionButton = dependencyObject as StateActionHyperLinkButton;

            // The action is looked up again, so a true value left over while the current state has
            // no such action still disables the button.
            if( stateActionButton.GetStateAction() != null && (bool)dependencyPropertyChangedEventArgs.NewValue )
                stateActionButton.IsEnabled = true;
            else
                stateActionButton.IsEnabled = false;

            Debug.WriteLine("State action button {0} IsEnabled = {1}", stateActionButton.Name, stateActionButton.IsEnabled);
        }
    }
}
