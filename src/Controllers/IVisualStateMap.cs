using Zalnenor.Mpc.Models;

namespace Zalnenor.Mpc.Controllers
{
    /// <summary>
    /// Maps a model's property change to a change of the view; the application supplies the maps.
    /// </summary>
    public interface IVisualStateMap
    {
        bool Evaluate(IController controller, Model model, string propertyName);

        void Execute(IController controller);
    }
}
