using Zalnenor.Mpc.Models;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.States;

namespace Zalnenor.Mpc.Controllers
{
    /// <summary>
    /// Moves a presenter between states and holds the models that the states act on.
    /// </summary>
    public interface IController
    {
        Presenter Presenter { get; }

        /// <summary>
        /// Changes are announced through INotifyPropertyChanged, so views can bind to it.
        /// </summary>
        IState CurrentState { get; }

        void SetCurrentState(string itemName);

        Model GetModel(string itemName);
    }
}
