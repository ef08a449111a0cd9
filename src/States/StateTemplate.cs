/*
 * A data template that acts as a state template: executing it installs itself as the presenter's
 * content for the state change, then queues focus for the child named by FocusControlName.
 */
namespace Zalnenor.Mpc.States
{
    using System.Windows;
    using System.Windows.Controls;
    using Zalnenor.Mpc.Presenters;

    public class StateTemplate : DataTemplate, IStateTemplate, IContentDefinition
    {
        public string FocusControlName { get; set; }

        public Style Style { get; set; }

        public void Execute(Presenter presenter, IState oldState, IState newState)
        {
            // Content is set before focus is queued; the lookup goes through the presenter's
            // current state template.
            presenter.SetContentDefinition(this, oldState, newState);

            FocusHelper.Focus(presenter, this, this.FocusControlName);
        }

        private static class FocusHelper
        {
            public static void Focus(Presenter presenter, StateTemplate contentDefinition, string focusControlName)
            {
                // BeginInvoke defers the lookup to the dispatcher, so it runs after Execute
                // returns.
                presenter.Dispatcher.BeginInvoke(() =>
                    {
                        if (!string.IsNullOrEmpty(contentDefinition.FocusControlName))
                        {
                            var control = presenter.GetCurrentStateTemplateChild(contentDefinition.FocusControlName) as Control;

                            // A missing child, or one that is not a Control, is skipped without
                            // error.
                            if (control != null)
                            {
                                control.Focus();
                            }
                        }
                    });
            }
        }
    }
}
