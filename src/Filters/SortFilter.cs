namespace Zalnenor.Mpc.Filters
{
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Sorts the record list by one property before it is paged.
    /// </summary>
    [DataContract(Namespace="Zalnenor.Mpc.Filters")]
    public class SortFilter : Filter
    {
        [DataMember()]
        public string PropertyName { get; set; }

        [DataMember()]
        public ListSortDirection Direction { get; set; }
    }
}
