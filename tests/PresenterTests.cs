/*
 * Exercises the Presenter against a StatesApp with an Edit and a Done state. The tests check which
 * template's content is shown and focused, and how StateActionHyperLinkButton and
 * TriggerStateAction run the Submit action with their DataContext. They also check when a visual
 * state map switches state and how ValidationService collects binding errors. Each app test builds
 * its app, calls Start, then drives the form or the controller and checks state and focus.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Xunit;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.Models;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.States;
using Zalnenor.Mpc.ValidationServices;

namespace Zalnenor.Mpc.Tests
{
    /// <summary>
    /// Matches only a change of Name to exactly "Ann"; any other property or value leaves the state
    /// alone.
    /// </summary>
    public class DoneWhenAnnMap : IVisualStateMap
    {
        public bool Evaluate(IController controller, Model model, string propertyName)
        {
            return propertyName == "Name" && ((FormModel)model).Name == "Ann";
        }

        public void Execute(IController controller)
        {
            controller.SetCurrentState("Done");
        }
    }

    public class PresenterTests
    {
        [Fact]
        public void PresenterShowsEachStatesContentAndFocusesItsNamedControl()
        {
            // The first definition is shown at start and the second after the switch to Done; each
            // names the control to focus inside its content.
            var app = new StatesApp(
                new ContentDefinition { FocusControlName = "NameBox", Content = () => new StackPanel { Children = { new Control(), new ContentControl { Name = "NameBox" } } } },
                new StateTemplate { FocusControlName = "Back", Content = () => new ContentControl { Name = "Back" } }).Start();

            var nameBox = (FrameworkElement)app.Presenter.GetCurrentStateTemplateChild("NameBox");
            Assert.Same(nameBox, FocusManager.GetFocusedElement());
            Assert.Same(app.Presenter, Presenter.GetParentPresenter(nameBox));

            app.Controller.SetCurrentState("Done");

            // Children of the template that was left are no longer found once the state changes.
            Assert.Null(app.Presenter.GetCurrentStateTemplateChild("NameBox"));
            Assert.Same(app.Presenter.GetCurrentStateTemplateChild("Back"), FocusManager.GetFocusedElement());
        }

        [Fact]
        public void StateActionButtonIsEnabledWhileItsActionIsAvailableAndRunsItWithItsDataContext()
        {
            var button = new StateActionHyperLinkButton { StateActionItemName = "Submit", DataContext = "form data" };
            var app = new StatesApp(new ContentDefinition { Content = () => button }).Start();
            // The button is checked after its parent reports Loaded; while the form is invalid,
            // Submit is not available.
            app.Parent.RaiseLoaded();
            Assert.False(button.IsEnabled);

            app.Form.Name = "Ann";
            app.Form.Validate();
            Assert.True(button.IsEnabled);

            button.RaiseClick();
            Assert.Equal("form data", app.Submit.Context);
            Assert.Equal("Done", app.StateName);
            // In Done the Submit action is not available, and going back to Edit makes it
            // available again.
            Assert.False(button.IsEnabled);

            app.Controller.SetCurrentState("Edit");
            Assert.True(button.IsEnabled);
        }

        [Fact]
        public void TriggerStateActionRunsTheNamedActionWhenTheEventFires()
        {
            var app = new StatesApp(new ContentDefinition
            {
                Content = () =>
                {
                    var link = new HyperlinkButton { Name = "Send", DataContext = "form data" };
                    Interaction.GetTriggers(link).Add(new EventTrigger { EventName = "Click", Actions = { new TriggerStateAction { StateActionItemName = "Submit" } } });
                    return link;
                }
            }).Start();
            app.Form.Name = "Ann";
            // Setting Name alone does not change state here, since no map is registered.
            Assert.Equal("Edit", app.StateName);

            ((HyperlinkButton)app.Presenter.GetCurrentStateTemplateChild("Send")).RaiseClick();

            Assert.Equal("Done", app.StateName);
            Assert.Equal("form data", app.Submit.Context);
        }

        [Fact]
        public void VisualStateMapRunsOnPropertyChangesOnceTheModelIsStartedAndWhenItMatches()
        {
            var app = new StatesApp();
            app.Form.VisualStateMaps.Add(new DoneWhenAnnMap());
            app.Form.Name = "Ann";
            // The map does not fire for the Name set before Start.
            app.Start();

            app.Form.Name = "Bob";
            // Bob fails Evaluate, so Execute is skipped.
            Assert.Equal("Edit", app.StateName);

            app.Form.Name = "Ann";
            Assert.Equal("Done", app.StateName);
        }

        [Fact]
        public void ValidationServiceErrorsCollectsTheElementsBindingErrorsUntilRemoved()
        {
            var nameBox = new ContentControl();
            var errors = new List<ValidationError>();
            var error = new ValidationError("Name is required", null);
            ValidationService.SetErrors(nameBox, errors);

            // Added and Removed events edit the list given to SetErrors in place.
            nameBox.RaiseBindingValidationError(new ValidationErrorEventArgs(ValidationErrorEventAction.Added, error));
            Assert.Equal(new[] { error }, errors);

            nameBox.RaiseBindingValidationError(new ValidationErrorEventArgs(ValidationErrorEventAction.Removed, error));
            Assert.Empty(errors);
        }
    }
}
