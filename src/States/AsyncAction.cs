using System;
using System.Windows;
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.Models;

namespace Zalnenor.Mpc.States
{
    /// <summary>
    /// An action that may finish later than it is executed. Subclasses do their work in OnExecute
    /// and call Finish when it is done.
    /// </summary>
    public class AsyncAction : DependencyObject, INamedItem
    {
        private Action<ActionResult> _onComplete;

        public string ItemName
        {
            get { return (string)GetValue(ItemNameProperty); }
            set { SetValue(ItemNameProperty, value); }
        }

        public static readonly DependencyProperty ItemNameProperty =
            DependencyProperty.Register("ItemName", typeof(string), typeof(AsyncAction), null);

        /// <summary>
        /// Whether the action can be offered now; views bind to it.
        /// </summary>
        public bool IsAvailable
        {
            get { return (bool)GetValue(IsAvailableProperty); }
            private set { SetValue(IsAvailableProperty, value); }
        }

        public static readonly DependencyProperty IsAvailableProperty =
            DependencyProperty.Register("IsAvailable", typeof(bool), typeof(AsyncAction), new PropertyMetadata(true));

        public IController Controller { get; set; }

        /// <summary>
        /// Called by the controller once it has been given to this action.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Runs OnExecute while CanExecute allows it; otherwise onComplete gets an unsuccessful
        /// result at once.
        /// </summary>
        public void Execute(object context, Action<ActionResult> onComplete)
        {
            if (CanExecute())
            {
                _onComplete = onComplete;
                OnExecute(context);
            }
            else if (onComplete != null)
            {
                onComplete(new ActionResult() { Successful = false });
            }
        }

        protected virtual void OnExecute(object context)
        {
        }

        protected virtual bool CanExecute()
        {
            return true;
        }

        protected void Finish()
        {
            Finish(new ActionResult() { Successful = true });
        }

        /// <summary>
        /// Ends the execution with the given result: OnFinish first, then the caller's callback.
        /// </summary>
        protected void Finish(ActionResult actionResult)
        {
            var onComplete = _onComplete;
            _onComplete = null;

            OnFinish(actionResult);

            if (onComplete != null)
                onComplete(actionResult);
        }

        protected virtual void OnFinish(ActionResult actionResult)
        {
        }

        protected void UpdateAvailability()
        {
            IsAvailable = GetAvailability();
        }

        /// <summary>
        /// What UpdateAvailability sets IsAvailable to.
        /// </summary>
        protected virtual bool GetAvailability()
        {
            return true;
        }

        /// <summary>
        /// The controller's model of that name, or null when there is none.
        /// </summary>
        protected Model GetModel(string itemName)
        {
            if (Controller != null)
                return Controller.GetModel(itemName);

            return null;
        }
    }
}
