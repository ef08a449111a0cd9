/*
 * A data template, declarable in XAML, that a state transition runs: it hands itself to the
 * presenter as the new content, then queues focusing a named child.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Zalnenor.Mpc.Presenters;

namespace Zalnenor.Mpc.States
{
    public class ContentDefinition : DataTemplate, IContentDefinition
    {
        public string FocusControlName { get; set; }
        public Style Style { get; set; }

        public ContentDefinition () { }

        public void Execute (Presenter presenter, IState oldState, IState newState)
        {
            presenter.SetContentDefinition (this, oldState, newState);
            FocusHelper.Focus (presenter, this, FocusControlName);
        }

        static class FocusHelper
        {
            public static void Focus (
                Presenter presenter,
                ContentDefinition contentDefinition,
                string focusControlName)
            {
                // BeginInvoke defers the lookup until the dispatcher runs queued work after this
                // call returns, so the new template's children can exist first.
                presenter.Dispatcher.BeginInvoke (() =>
                    {
                        // A null or empty name leaves focus unchanged.
                        if (!String.IsNullOrEmpty (contentDefinition.FocusControlName))
                        {
                            Control control = presenter.GetCurrentStateTemplateChild (contentDefinition.FocusControlName) as Control;

                            // A missing child, or one that isn't a Control, is ignored.
                            if (control != null)
                            {
                                control.Focus ();
                            }
                        }
                    });
            }
        }
    }
}
