namespace Zalnenor.Mpc.Collections
{
    /// <summary>
    /// An item that a controller keeps and finds by its name.
    /// </summary>
    public interface INamedItem
    {
        string ItemName { get; }
    }
}
