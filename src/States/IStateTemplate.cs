/*
 * Contract: execute against a presenter given the old and new states.
 */
namespace Zalnenor.Mpc.States
{
    using Zalnenor.Mpc.Presenters;

    public interface IStateTemplate
    {
        void Execute(Presenter presenter, IState oldState, IState newState);
    }
}
