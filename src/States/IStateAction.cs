using System;

namespace Zalnenor.Mpc.States
{
    /// <summary>
    /// An action of a state that views can run by its name.
    /// </summary>
    public interface IStateAction
    {
        string ItemName { get; }

        bool IsAvailable { get; }

        void Execute(object context, Action<ActionResult> onComplete);
    }
}
