namespace Zalnenor.Mpc.States
{
    /// <summary>
    /// The outcome of an action: whether it succeeded, and what it loaded, if anything.
    /// </summary>
    public class ActionResult
    {
        public bool Successful { get; set; }

        public object Result { get; set; }
    }
}
