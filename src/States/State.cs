using Zalnenor.Mpc.Collections;

namespace Zalnenor.Mpc.States
{
    /// <summary>
    /// A state of a controller: its name, the actions that can run while it is current, and the
    /// content that the presenter shows then.
    /// </summary>
    public class State : IState, INamedItem
    {
        private readonly NamedItemCollection<StateAction> _stateActions = new NamedItemCollection<StateAction>();

        public string ItemName { get; set; }

        public NamedItemCollection<StateAction> StateActions
        {
            get { return _stateActions; }
        }

        /// <summary>
        /// A ContentDefinition or a StateTemplate, run on the presenter when this state becomes
        /// current.
        /// </summary>
        public IContentDefinition ContentDefinition { get; set; }

        public IStateAction GetStateAction(string itemName, bool nullIfNotFound)
        {
            var stateAction = _stateActions[itemName];

            if (stateAction == null && !nullIfNotFound)
                throw new StateActionNotFoundException(string.Format("State action '{0}' was not found in state '{1}'", itemName, ItemName));

            return stateAction;
        }
    }
}
