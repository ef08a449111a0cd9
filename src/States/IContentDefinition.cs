/*
 * Contract for objects applied to a presenter during a state transition.
 */
using Zalnenor.Mpc.Presenters;

namespace Zalnenor.Mpc.States
{
    public interface IContentDefinition
    {
        void Execute (Presenter presenter, IState oldState, IState newState);
    }
}
