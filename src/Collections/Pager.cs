using System;
using System.Runtime.Serialization;
using Zalnenor.Mpc.Filters;

namespace Zalnenor.Mpc.Collections
{
    /// <summary>
    /// Represents the navigation of pages.
    /// </summary>
    [DataContract(Namespace = "Zalnenor.Mpc")]
    public class Pager
    {
        /// <summary>
        /// The item total; changing Count recomputes PageCount.
        /// </summary>
        private int _count = 0;
        private int _pageSize = 10;

        public Pager()
        {
        }

        public Pager(Type type)
        {
            Type = type;
            // Setting PageSize also runs the Count setter, so PageCount becomes 1 even before any
            // items are known.
            PageSize = 10;
        }

        /// <summary>
        /// Goes to the next page if the current page is not the last page.
        /// </summary>
        public void Next()
        {
            if (CurrentPageIndex < PageCount - 1)
                CurrentPageIndex += 1;
        }

        /// <summary>
        /// Go to the previous page if the current page is not the first page.
        /// </summary>
        public void Previous()
        {
            if (CurrentPageIndex > 0)
                CurrentPageIndex -= 1;
        }

        /// <summary>
        /// Go to the last page.
        /// </summary>
        public void Last()
        {
            CurrentPageIndex = PageCount - 1;
        }

        /// <summary>
        /// Goto the first page.
        /// </summary>
        public void First()
        {
            CurrentPageIndex = 0;
        }

        /// <summary>
        /// Gets or sets the desired page size.
        /// </summary>
        [DataMember()]
        public int PageSize
        {
            get { return _pageSize; }
            // Re-assigning Count reruns the PageCount calculation with the new page size.
            set { _pageSize = value; Count = Count; }
        }

        /// <summary>
        /// Gets or sets the current page index.
        /// </summary>
        [DataMember()]
        public int CurrentPageIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the number of pages.
        /// </summary>
        [DataMember()]
        public int PageCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the number of items.
        /// </summary>
        [DataMember()]
        public int Count
        {
            get { return _count; }
            // PageCount is ceil(count / pageSize), never below 1. For example, 25 items at size 10
            // give 3 pages, and 0 items give 1 page.
            set { _count = value; int pageCount = (int)Math.Ceiling((double)_count / _pageSize); if (pageCount < 1) pageCount = 1; PageCount = pageCount; }
        }

        /// <summary>
        /// Gets or sets the CLR type name.
        /// </summary>
        [DataMember()]
        public string TypeName
        {
            get;
            set;
        }

        /// <summary>
        /// Filters travel with the pager, so the record list is filtered before it is paged.
        /// </summary>
        [DataMember()]
        public Filter[] Filters
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the system type of the collection.
        /// </summary>
        public Type Type
        {
            get
            {
                // Type is not serialized. It is rebuilt from TypeName, and Type.GetType returns
                // null if the name cannot be resolved.
                return Type.GetType(TypeName);
            }
            set
            {
                // The assembly-qualified name lets Type.GetType find types outside the calling
                // assembly.
                TypeName =  string.Format("{0},{1}",value.FullName, value.Assembly.FullName);
            }
        }
    }
}
