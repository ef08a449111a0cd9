/*
 * Provides the base state action: an async action tied to an optional named model, whose validity
 * decides both whether it may run and whether it shows as available. Start subscribes to the
 * model's property changes, so each change re-reads IsValid and refreshes availability, and
 * CanExecute validates the model again just before running. On a successful finish the controller
 * switches to NextStateItemName and NextVisualState is then applied to the parent presenter. On
 * failure the controller switches to FailStateItemName. Subclasses change the success path by
 * overriding MoveToNextState.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.Models;
using Zalnenor.Mpc.Presenters;

namespace Zalnenor.Mpc.States
{
    public class StateAction : AsyncAction, IStateAction, INamedItem
    {
        public StateAction() { }

        /// <summary>
        /// Name passed to GetModel; when it is null or empty there is no model, so the action is
        /// always available and CanExecute always returns true.
        /// </summary>
        public string ModelItemName
        {
            get { return (string)GetValue(ModelItemNameProperty); }
            set { SetValue(ModelItemNameProperty, value); }
        }

        public static readonly DependencyProperty ModelItemNameProperty =
            DependencyProperty.Register("ModelItemName", typeof(string), typeof(StateAction), null);

        /// <summary>
        /// State the controller switches to on success; null or empty leaves the state as it is.
        /// </summary>
        public string NextStateItemName
        {
            get { return (string)GetValue(NextStateItemNameProperty); }
            set { SetValue(NextStateItemNameProperty, value); }
        }

        public static readonly DependencyProperty NextStateItemNameProperty =
            DependencyProperty.Register("NextStateItemName", typeof(string), typeof(StateAction), null);

        /// <summary>
        /// State the controller switches to on failure; null or empty leaves it unchanged.
        /// </summary>
        public string FailStateItemName
        {
            get { return (string)GetValue(FailStateItemNameProperty); }
            set { SetValue(FailStateItemNameProperty, value); }
        }

        public static readonly DependencyProperty FailStateItemNameProperty =
            DependencyProperty.Register("FailStateItemName", typeof(string), typeof(StateAction), null);

        public string NextVisualState
        {
            get { return (string)GetValue(NextVisualStateProperty); }
            set { SetValue(NextVisualStateProperty, value); }
        }

        public static readonly DependencyProperty NextVisualStateProperty =
            DependencyProperty.Register("NextVisualState", typeof(string), typeof(StateAction), null);

        public override void Start()
        {
            base.Start();

            if ( !string.IsNullOrEmpty( ModelItemName ) )
            {
                // Subscribes to the model once, however often Start is called.
                var model = GetModel( ModelItemName );

                if ( model != null )
                {
                    // Seeds the cached validity so availability is right before any property
                    // change arrives.
                    _isModelValid = model.IsValid;

                    model.PropertyChanged -= OnModelPropertyChanged;
                    model.PropertyChanged += OnModelPropertyChanged;
                    UpdateAvailability();
                }
            }
        }

        /// <summary>
        /// The model is validated here, not only read, so a model that never raised a change is
        /// still checked. An invalid model blocks execution, while a missing model does not.
        /// </summary>
        protected override bool CanExecute()
        {
            if( !string.IsNullOrEmpty( ModelItemName ) )
            {
                var model = GetModel( ModelItemName );

                if( model != null )
                {
                    model.Validate();

                    if( !model.IsValid )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        protected override void OnFinish(ActionResult stateActionResult)
        {
            if (stateActionResult.Successful)
            {
                // The state is changed before the visual state, so the parent presenter is updated
                // after the move. Whitespace-only names and a missing controller are ignored.
                MoveToNextState();
                if (NextVisualState != null  && NextVisualState.Trim().Length > 0 && Controller != null ) Controller.Presenter.SetParentVisualState(NextVisualState);
            }
            else
            {
                MoveToFailState();
            }
        }

        protected virtual void MoveToNextState()
        {
            if ( !string.IsNullOrEmpty( NextStateItemName ) && Controller != null )
                Controller.SetCurrentState( NextStateItemName );
        }

        protected virtual void MoveToFailState()
        {
            if ( !string.IsNullOrEmpty( FailStateItemName ) && Controller != null )
                Controller.SetCurrentState( FailStateItemName );
        }

        /// <summary>
        /// Any property change re-reads IsValid, since a change to any field may change validity.
        /// </summary>
        protected void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as Model;

            _isModelValid = model.IsValid;
            UpdateAvailability();
        }

        protected override bool GetAvailability()
        {
            return _isModelValid;
        }

        /// <summary>
        /// Cached model validity; it starts true, so an action without a model, or one not started
        /// yet, counts as available.
        /// </summary>
        private bool _isModelValid = true;
    }
}
