namespace Zalnenor.Mpc.States
{
    /// <summary>
    /// A state of a controller, holding the actions that can run while it is current.
    /// </summary>
    public interface IState
    {
        string ItemName { get; }

        /// <summary>
        /// With nullIfNotFound true an unknown name gives null; otherwise it throws
        /// StateActionNotFoundException.
        /// </summary>
        IStateAction GetStateAction(string itemName, bool nullIfNotFound);
    }
}
