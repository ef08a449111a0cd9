/*
 * Abstract data-contract base for filters, declaring SortFilter as a known subtype.
 */
namespace Zalnenor.Mpc.Filters
{
    using System.Runtime.Serialization;

    [KnownType(typeof(SortFilter))]
    [DataContract(Namespace="Zalnenor.Mpc.Filters")]
    public abstract class Filter
    {
    }
}
