using System.ComponentModel;
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Models;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.States;

namespace Zalnenor.Mpc.Controllers
{
    /// <summary>
    /// Holds the models and states of a presenter and moves it between the states.
    /// </summary>
    public class Controller : IController, INotifyPropertyChanged
    {
        private readonly NamedItemCollection<Model> _models = new NamedItemCollection<Model>();
        private readonly NamedItemCollection<State> _states = new NamedItemCollection<State>();
        private IState _currentState;

        public event PropertyChangedEventHandler PropertyChanged;

        public NamedItemCollection<Model> Models
        {
            get { return _models; }
        }

        /// <summary>
        /// The first state is entered when the controller starts.
        /// </summary>
        public NamedItemCollection<State> States
        {
            get { return _states; }
        }

        public Presenter Presenter { get; private set; }

        public IState CurrentState
        {
            get { return _currentState; }
            private set
            {
                _currentState = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CurrentState"));
            }
        }

        public Model GetModel(string itemName)
        {
            return _models[itemName];
        }

        /// <summary>
        /// Makes the state of that name current, then shows its content on the presenter.
        /// </summary>
        public void SetCurrentState(string itemName)
        {
            var oldState = CurrentState;
            var newState = _states[itemName];

            CurrentState = newState;

            if (newState.ContentDefinition != null)
                newState.ContentDefinition.Execute(Presenter, oldState, newState);
        }

        /// <summary>
        /// Called when the controller is given to a presenter: starts the models and the state
        /// actions, then enters the first state.
        /// </summary>
        internal void Start(Presenter presenter)
        {
            Presenter = presenter;

            foreach (var model in _models)
                model.Start(this);

            foreach (var state in _states)
            {
                foreach (var stateAction in state.StateActions)
                {
                    stateAction.Controller = this;
                    stateAction.Start();
                }
            }

            if (_states.Count > 0)
                SetCurrentState(_states[0].ItemName);
        }

        /// <summary>
        /// Called when the presenter lets the controller go: stops the models.
        /// </summary>
        internal void Stop()
        {
            foreach (var model in _models)
                model.Stop();
        }
    }
}
