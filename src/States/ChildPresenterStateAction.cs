/*
 * A state action that drives the state of a child presenter instead of its own. It calls Finish as
 * soon as it executes, and it overrides MoveToNextState: that override finds a presenter named
 * ChildPresenterName in the current state template of its controller's presenter and sets that
 * child's controller to NextStateItemName.
 */
using System;
using System.Windows;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.Controllers;

namespace Zalnenor.Mpc.States
{
    public class ChildPresenterStateAction : StateAction
    {
        #region ChildPresenterName

        /// <summary>
        /// Identifies the ChildPresenterName dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildPresenterNameProperty = DependencyProperty.Register(
            "ChildPresenterName",
            typeof(string),
            typeof(ChildPresenterStateAction),
            null);

        public string ChildPresenterName
        {
            get { return (string)GetValue(ChildPresenterNameProperty); }
            set { SetValue(ChildPresenterNameProperty, value); }
        }
        
        #endregion
        
        /// <summary>
        /// Immediately calls finish so that it's next executable state
        /// is called immediately.
        /// </summary>
        /// <param name="context"></param>
        protected override void OnExecute(object context)
        {
            base.OnExecute(context);

            Finish();
        }

        protected override void MoveToNextState()
        {
            // Nothing happens unless there is a controller and both names are non-empty. A named
            // child that is not a Presenter, or that has no controller, is skipped as well.
            if (this.Controller != null && !String.IsNullOrEmpty(this.ChildPresenterName) && !String.IsNullOrEmpty(this.NextStateItemName))
            {
                Presenter presenter = this.Controller.Presenter.GetCurrentStateTemplateChild(this.ChildPresenterName) as Presenter;
                if (presenter != null && presenter.Controller != null)
                    presenter.Controller.SetCurrentState(this.NextStateItemName);
            }
        }
    }
}
