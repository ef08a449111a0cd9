namespace Zalnenor.Mpc.ValidationServices
{
    /// <summary>
    /// One reason why a property of a model is invalid.
    /// </summary>
    public class ValidationResult
    {
        public string Property { get; set; }

        public string Reason { get; set; }
    }
}
