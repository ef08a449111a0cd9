/*
 * Tests of the state machine: a Presenter given a Controller enters a state, and StateActions, run
 * against a named model, move to a next state, a fail state or a child Presenter's state.
 * StatesApp builds the object graph that the tests share. Start hands the Controller to the
 * Presenter, and Run executes an action of Edit by name. Each test then reads the current state
 * name, the visual state left on the parent Presenter, or the model's Stop count. Letting go of
 * the controller is expected to call Stop on its models.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Xunit;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.Models;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.States;
using Zalnenor.Mpc.ValidationServices.Attributes;

namespace Zalnenor.Mpc.Tests
{
    /// <summary>
    /// RequiredString makes a null or empty Name invalid, which is what keeps Submit from moving.
    /// Stops counts calls to Stop, so a test can see when the controller lets the model go.
    /// </summary>
    public class FormModel : Model
    {
        private string _name;

        [RequiredString(MessageFormat = "{0} is required")]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // SubmitIsAvailableOnlyWhileTheModelIsValid relies on this notice: setting Name to
                // "" makes Submit unavailable with no call to Validate.
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Agreed raises no change notice; IfTrueStateAction reads it only when it runs.
        /// </summary>
        public bool Agreed { get; set; }

        public int Stops { get; private set; }

        public override void Stop()
        {
            Stops++;
        }
    }

    public class SubmitAction : StateAction
    {
        public bool Fails { get; set; }

        public object Context { get; private set; }

        /// <summary>
        /// Context keeps what the action was run with. Fails picks the outcome: success is expected
        /// to lead to NextStateItemName ("Done") and failure to FailStateItemName ("Edit").
        /// </summary>
        protected override void OnExecute(object context)
        {
            Context = context;
            Finish(new ActionResult { Successful = !Fails });
        }
    }

    /// <summary>
    /// The app both test classes share: a Presenter inside a parent Presenter, its Controller with
    /// the model "Form" and the states "Edit" (holding "Submit") and "Done".
    /// </summary>
    public class StatesApp
    {
        public readonly FormModel Form = new FormModel { ItemName = "Form" };
        public readonly SubmitAction Submit = new SubmitAction { ItemName = "Submit", ModelItemName = "Form", NextStateItemName = "Done", FailStateItemName = "Edit", NextVisualState = "Submitted" };
        public readonly State Edit;
        public readonly Controller Controller = new Controller();
        public readonly Presenter Parent = new Presenter();
        public readonly Presenter Presenter = new Presenter();

        /// <summary>
        /// Either content definition may be null; only the child-presenter test gives Edit any
        /// content.
        /// </summary>
        public StatesApp(IContentDefinition editContent = null, IContentDefinition doneContent = null)
        {
            Edit = new State { ItemName = "Edit", ContentDefinition = editContent, StateActions = { Submit } };
            Controller.Models.Add(Form);
            Controller.States.Add(Edit);
            Controller.States.Add(new State { ItemName = "Done", ContentDefinition = doneContent });
            // Because Presenter sits inside Parent, the tests expect NextVisualState ("Submitted")
            // to be set on Parent rather than on Presenter.
            Parent.Content = Presenter;
        }

        public string StateName
        {
            get { return Controller.CurrentState.ItemName; }
        }

        /// <summary>
        /// The controller is not handed to the Presenter until this call, so a test can subscribe
        /// to events or add actions beforehand. It returns this so that construction and start fit
        /// in one expression.
        /// </summary>
        public StatesApp Start()
        {
            Presenter.Controller = Controller;
            return this;
        }

        public void Run(string stateActionName)
        {
            // Passing false makes an unknown name throw StateActionNotFoundException instead of
            // yielding null, as the last test shows.
            Edit.GetStateAction(stateActionName, false).Execute(null, null);
        }
    }

    public class ControllerTests
    {
        [Fact]
        public void SubmitMovesToDoneOnceTheModelIsValidAndSetsTheParentsVisualState()
        {
            var app = new StatesApp();
            var announced = new List<string>();
            app.Controller.PropertyChanged += (sender, e) => announced.Add(e.PropertyName);

            app.Start();
            Assert.Equal("Edit", app.StateName);
            // Exactly one notice is expected, for CurrentState and for nothing else, at the moment
            // the Presenter takes the controller.
            Assert.Equal(new[] { "CurrentState" }, announced);

            // Name is still null, so the model is invalid and Submit leaves the state at Edit.
            app.Run("Submit");
            Assert.Equal("Edit", app.StateName);

            app.Form.Name = "Ann";
            app.Run("Submit");
            Assert.Equal("Done", app.StateName);
            Assert.Equal("Submitted", VisualStateManager.GetCurrentState(app.Parent));

            // Letting the controller go stops its models.
            Assert.Equal(0, app.Form.Stops);
            app.Presenter.Controller = null;
            Assert.Equal(1, app.Form.Stops);
        }

        [Fact]
        public void SubmitIsAvailableOnlyWhileTheModelIsValid()
        {
            var app = new StatesApp().Start();
            Assert.False(app.Submit.IsAvailable);

            app.Form.Name = "Ann";
            // Validate is called explicitly here; setting Name alone is not relied on to make
            // Submit available.
            app.Form.Validate();
            Assert.True(app.Submit.IsAvailable);

            app.Form.Name = "";
            Assert.False(app.Submit.IsAvailable);
        }

        [Fact]
        public void AnActionThatFinishesUnsuccessfullyMovesToTheFailState()
        {
            var app = new StatesApp().Start();
            app.Form.Name = "Ann";
            app.Submit.Fails = true;
            // Moving to Done first means that a return to Edit can only come from
            // FailStateItemName. The null visual state shows that a failed run does not set
            // NextVisualState.
            app.Controller.SetCurrentState("Done");

            app.Run("Submit");

            Assert.Equal("Edit", app.StateName);
            Assert.Null(VisualStateManager.GetCurrentState(app.Parent));
        }

        [Theory]
        [InlineData("Skip", false, "Done")]
        [InlineData("IfAgreed", true, "Done")]
        [InlineData("IfAgreed", false, "Edit")]
        [InlineData("SubmitNow", false, "Done")]
        public void TheLibrarysActionsMoveAsTheyShould(string stateActionName, bool agreed, string expectedState)
        {
            // Traced: Skip always goes to Done. IfAgreed goes to Done only when Agreed is true,
            // and otherwise stays in Edit. SubmitNow runs Submit, which moves to Done because Name
            // holds a valid value.
            var app = new StatesApp();
            app.Edit.StateActions.Add(new NoOperationStateAction { ItemName = "Skip", NextStateItemName = "Done" });
            app.Edit.StateActions.Add(new IfTrueStateAction { ItemName = "IfAgreed", ModelItemName = "Form", ModelPropertyName = "Agreed", NextStateItemName = "Done" });
            app.Edit.StateActions.Add(new CallStateActionStateAction { ItemName = "SubmitNow", NextStateActionItemName = "Submit" });
            app.Start();
            app.Form.Name = "Ann";
            app.Form.Agreed = agreed;

            app.Run(stateActionName);

            Assert.Equal(expectedState, app.StateName);
        }

        [Fact]
        public void ChildPresenterActionSetsTheStateOfTheNamedChildPresenter()
        {
            var child = new Controller { States = { new State { ItemName = "Closed" }, new State { ItemName = "Open" } } };
            // Edit's content builds a StackPanel that holds a Presenter named "Child", and the
            // action finds that Presenter by this name.
            var app = new StatesApp(new ContentDefinition { Content = () => new StackPanel { Children = { new Presenter { Name = "Child", Controller = child } } } });
            app.Edit.StateActions.Add(new ChildPresenterStateAction { ItemName = "OpenChild", ChildPresenterName = "Child", NextStateItemName = "Open" });
            app.Start();

            app.Run("OpenChild");

            Assert.Equal("Open", child.CurrentState.ItemName);
            // The parent stays in Edit, so this action's NextStateItemName names the child's
            // state, not the parent's.
            Assert.Equal("Edit", app.StateName);
        }

        [Theory]
        [InlineData("Nope", "Agreed", "Model with name 'Nope' was not found")]
        [InlineData("Form", "Nope", "Property with name 'Nope' not found")]
        [InlineData("Form", "Name", "'Name' found in model 'Form' must be boolean")]
        public void IfTrueThrowsItsOwnMessageForAMissingModelOrPropertyOrANonBoolOne(string modelName, string propertyName, string message)
        {
            var app = new StatesApp();
            app.Edit.StateActions.Add(new IfTrueStateAction { ItemName = "If", ModelItemName = modelName, ModelPropertyName = propertyName, NextStateItemName = "Done" });
            app.Start();
            app.Form.Name = "Ann";

            // xUnit's Throws<Exception> passes only when the thrown type is exactly Exception, not
            // a subclass of it.
            var error = Assert.Throws<Exception>(() => app.Run("If"));

            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void GetStateActionGivesNullOrThrowsForAnUnknownName()
        {
            var edit = new StatesApp().Edit;

            // Passing true gives null for an unknown name, while false throws.
            Assert.Null(edit.GetStateAction("Nope", true));
            Assert.Throws<StateActionNotFoundException>(() => edit.GetStateAction("Nope", false));
        }
    }
}
