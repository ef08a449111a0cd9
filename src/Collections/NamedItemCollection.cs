using System.Collections.ObjectModel;
using System.Linq;

namespace Zalnenor.Mpc.Collections
{
    /// <summary>
    /// Keeps items by their ItemName. An item without a name is refused with a NamedItemException.
    /// </summary>
    public class NamedItemCollection<T> : Collection<T>
        where T : class, INamedItem
    {
        /// <summary>
        /// The first item of that name, or null when there is none.
        /// </summary>
        public T this[string itemName]
        {
            get { return this.FirstOrDefault(item => item.ItemName == itemName); }
        }

        protected override void InsertItem(int index, T item)
        {
            CheckItemName(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            CheckItemName(item);
            base.SetItem(index, item);
        }

        private static void CheckItemName(T item)
        {
            if (string.IsNullOrEmpty(item.ItemName))
                throw new NamedItemException(item.GetType());
        }
    }
}
