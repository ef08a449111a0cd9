/*
 * Pairs a StateAction with an arbitrary context object, both set through the constructor and
 * replaceable afterwards through public setters.
 */
namespace Zalnenor.Mpc.States
{
    public class StateActionContext
    {
        public StateActionContext(StateAction stateAction, object context)
        {
            this.StateAction = stateAction;
            Context = context;
        }

        public StateAction StateAction
        {
            get;
            set;
        }

        public object Context
        {
            get;
            set;
        }
    }
}
