/*
 * Presents one page of data as a collection view and leaves fetching to whoever handles
 * GetPageRequest. Page moves and sort changes update the shared Pager, meaning its page index and
 * its filter list, and then raise GetPageRequest. The handler is expected to fetch that page and
 * pass the items back through FillCurrentPage, which replaces the contents, raises PageChanged and
 * selects the first item. The _isPageChanging flag links the two halves: a page move sets it, and
 * only FillCurrentPage or Reset clear it, so no further page move is requested until a page has
 * arrived. The current item is tracked as a plain index into the items of the page being shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Zalnenor.Mpc.Events;
using Zalnenor.Mpc.Filters;
using Zalnenor.Mpc.Presenters;

namespace Zalnenor.Mpc.Collections
{
    /// <summary>
    /// Wrapper for paging or sorting requests.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PagerView<T> : ObservableCollection<T>, ICollectionView, IPagedCollectionView, IDisposable where T : class
    {
        #region Constructors 

        /// <summary>
        /// Subscribing to the sort collection here means every later sort change rewrites the
        /// pager's filters and requests the page again.
        /// </summary>
        public PagerView()
        {
            FiltersChanged = false;
            ((INotifyCollectionChanged)_sortDescriptionCollection).CollectionChanged += OnSortDescriptionCollectionChanged;
        }

        /// <summary>
        /// The pager is assigned before any GetPageRequest handler can be attached, so the setter's
        /// page request goes nowhere and _isPageChanging stays false.
        /// </summary>
        public PagerView(Pager pager)
        {
            FiltersChanged = false;
            this.Pager = pager;
            ((INotifyCollectionChanged)_sortDescriptionCollection).CollectionChanged += OnSortDescriptionCollectionChanged;
        }

        #endregion

        #region Member Data 

        private Pager _pager;
        /// <summary>
        /// Reported through ICollectionView.Culture only; nothing in this class formats or compares
        /// with it.
        /// </summary>
        private CultureInfo _cultureInfo = CultureInfo.InvariantCulture;

        private EventHandler _currentChanged = null;
        private CurrentChangingEventHandler _currentChanging = null;
        private EventHandler<PagerEventArgs> _getPageRequest = null;
        private EventHandler<PageChangingEventArgs> _pageChanging = null;
        private EventHandler<EventArgs> _pageChanged = null;
        
        /// <summary>
        /// Index into the items now held, not into the whole data set. It starts at 0 and becomes
        /// -1 when MoveCurrentTo is given an item not on the page; Reset and an empty
        /// FillCurrentPage leave it as it was.
        /// </summary>
        private int _currentIndex = 0;
        /// <summary>
        /// Set by a page move and cleared only by FillCurrentPage or Reset; while it is set,
        /// GetCurrentPage raises neither PageChanging nor GetPageRequest.
        /// </summary>
        private bool _isPageChanging = false;
        private SortDescriptionCollection _sortDescriptionCollection = new SortDescriptionCollection();

        private bool FiltersChanged { get; set; }

        #endregion

        #region Collection Changes 

        /// <summary>
        /// The pager's filters carry one SortFilter per sort description, in order, beside its other
        /// filters. Any sort change other than a Move asks the host for the current page again as a
        /// filter update.
        /// </summary>
        private void OnSortDescriptionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A null filter list counts as empty. Other filters keep their order and the sort
            // filters go after them, e.g. filters [A, Sort(Name)] with descriptions [Date
            // descending] become [A, Sort(Date descending)]. This rewrite runs for Move too,
            // because the order of sort filters changes.
            if (this.Pager != null)
                this.Pager.Filters = (this.Pager.Filters ?? new Filter[0]).Where(filter => !(filter is SortFilter))
                    .Concat(_sortDescriptionCollection.Select(sort => new SortFilter() { PropertyName = sort.PropertyName, Direction = sort.Direction }))
                    .ToArray();

            // Reset Pager Here.
            if (e.Action != NotifyCollectionChangedAction.Move)
                Refresh();
        }

        #endregion

        #region Public Methods 

        /// <summary>
        /// Writes the field rather than the Pager property, so no page is requested; the new pager
        /// is built for T. Clearing the flag lets the next page move raise a request again even if
        /// an earlier one was never answered.
        /// </summary>
        public void Reset()
        {
            this._pager = new Pager(typeof(T));
            this.Clear();
            _isPageChanging = false;
            this.OnPropertyChanged(new PropertyChangedEventArgs("TotalItemCount"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("PageSize"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("PageIndex"));
        }

        /// <summary>
        /// Each Add raises its own collection change. PageChanged is raised before the first item
        /// becomes current and while IsPageChanging is still true; the flag is cleared last, which
        /// lets requests go out again. With an empty array the position keeps its old value and
        /// CurrentItem returns null because of its range check.
        /// </summary>
        public void FillCurrentPage(T[] items)
        {
            base.Clear();
            foreach (T item in items)
                base.Add(item);
            if (_pageChanged != null)
                _pageChanged(this, EventArgs.Empty);
            if (base.Count > 0)
                ((ICollectionView)this).MoveCurrentTo(base[0]);
            _isPageChanging = false;
        }

        /// <summary>
        /// The PageIndex notification goes out on every call, even when no request follows. A
        /// request needs a pager, at least one GetPageRequest handler and no page move in flight. A
        /// page move (filterUpdate false) marks the move as in flight and raises PageChanging with
        /// the pager's index as already updated by the caller. A filter update neither sets the
        /// flag nor raises PageChanging, so several refreshes in a row each raise a request.
        /// </summary>
        private void GetCurrentPage(bool filterUpdate)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs("PageIndex"));

            if (this.Pager != null && _getPageRequest != null && !_isPageChanging)
            {
                if (filterUpdate == false)
                {
                    _isPageChanging = true;

                    if (_pageChanging != null)
                        _pageChanging(this, new PageChangingEventArgs( this.Pager.CurrentPageIndex ));
                }

                if (_getPageRequest != null)
                {
                    _getPageRequest(this, new PagerEventArgs()
                        {
                            Pager = this.Pager,
                            FilterUpdate = filterUpdate
                        });
                }
            }
        }
        
        #endregion

        #region Event Delegates 

        public event EventHandler<PagerEventArgs> GetPageRequest
        {
            add { _getPageRequest += value; }
            remove { _getPageRequest -= value; }
        }

        /// <summary>
        /// Typed view of ICollectionView.CurrentItem; null when the position lies outside the page.
        /// </summary>
        public T CurrentItem
        {
            get
            {
                return ((ICollectionView)this).CurrentItem as T;
            }
        }

        #endregion
        
        #region Public Properties 

        /// <summary>
        /// Gets/Sets the pager object which controlls the paging details.
        /// </summary>
        public Pager Pager
        {
            get
            {
                return _pager;
            }
            // Assigning a pager requests its current page as a page move, then announces the three
            // properties that read from it.
            set 
            {
                _pager = value;
                GetCurrentPage(false);
                this.OnPropertyChanged(new PropertyChangedEventArgs("TotalItemCount"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("PageSize"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("PageIndex"));
            }
        }

        #endregion

        #region ICollectionView 

        bool ICollectionView.CanFilter
        {
            get { return false; }
        }

        bool ICollectionView.CanGroup
        {
            get { return false; }
        }

        /// <summary>
        /// Sorting counts as supported because SortDescriptions feed the pager's filters; the items
        /// held here are never reordered.
        /// </summary>
        bool ICollectionView.CanSort
        {
            get { return true; }
        }

        /// <summary>
        /// An item that is not a T becomes null before the lookup.
        /// </summary>
        bool ICollectionView.Contains(object item)
        {
            return base.Contains(item as T);
        }

        CultureInfo ICollectionView.Culture
        {
            get { return _cultureInfo; }
            set { _cultureInfo = value; }
        }

        event EventHandler ICollectionView.CurrentChanged
        {
            add { _currentChanged += value; }
            remove { _currentChanged -= value; }
        }

        event CurrentChangingEventHandler ICollectionView.CurrentChanging
        {
            add { _currentChanging += value; }
            remove { _currentChanging -= value; }
        }

        /// <summary>
        /// The position is checked against the page's item count, e.g. with 3 items a position of 3
        /// or -1 gives null.
        /// </summary>
        object ICollectionView.CurrentItem
        {
            get
            {
                if (_currentIndex > base.Count - 1 || _currentIndex < 0)
                    return null;
                else
                    return base[_currentIndex];
            }
        }

        int ICollectionView.CurrentPosition
        {
            get { return _currentIndex; }
        }

        IDisposable ICollectionView.DeferRefresh()
        {
            return new Syncronization<T>(this);
        }

        public class Syncronization<T1> : IDisposable where T1 : class
        {
            public Syncronization(PagerView<T1> pagerView)
            {
            }

            #region IDisposable Members

            void IDisposable.Dispose()
            {
            }

            #endregion
        }

        /// <summary>
        /// Filtering goes through the pager's filters instead; the getter reports no predicate and
        /// setting one throws.
        /// </summary>
        Predicate<object> ICollectionView.Filter
        {
            get
            {
                return null;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A new empty collection is returned on each read, so descriptions added to it have no
        /// effect.
        /// </summary>
        ObservableCollection<GroupDescription> ICollectionView.GroupDescriptions
        {
            get { return new ObservableCollection<GroupDescription>(); }
        }

        ReadOnlyObservableCollection<object> ICollectionView.Groups
        {
            get { return new ReadOnlyObservableCollection<object>(new ObservableCollection<object>()); }
        }

        bool ICollectionView.IsCurrentAfterLast
        {
            get { return false; }
        }

        /// <summary>
        /// True only after MoveCurrentTo was given an item not on the page, which sets the position
        /// to -1.
        /// </summary>
        bool ICollectionView.IsCurrentBeforeFirst
        {
            get { return _currentIndex < 0; }
        }

        bool ICollectionView.IsEmpty
        {
            get { return base.Count < 1; }
        }

        /// <summary>
        /// CurrentChanging is raised as not cancelable, so handlers cannot veto the move. An item
        /// not on the page sets the position to -1 and returns false.
        /// </summary>
        bool ICollectionView.MoveCurrentTo(object item)
        {
            // IndexOf gives -1 for an item not on the page, or for one that is not a T, since the
            // cast yields null.
            int newPosition = base.IndexOf(item as T);
            // CurrentChanging...

            if (_currentChanging != null)
                _currentChanging(this, new CurrentChangingEventArgs(false));

            // The events and the CurrentItem notification go out even when the position does not
            // change.
            _currentIndex = newPosition;

            if (_currentChanged != null)
                _currentChanged(this, EventArgs.Empty);

            this.OnPropertyChanged(new PropertyChangedEventArgs("CurrentItem"));

            return newPosition >= 0;
        }

        bool ICollectionView.MoveCurrentToFirst()
        {
            if (base.Count > 0)
            {
                return ((ICollectionView)this).MoveCurrentTo(base[0]);
            }

            return false;
        }

        bool ICollectionView.MoveCurrentToLast()
        {
            if (base.Count > 0)
            {
                return ((ICollectionView)this).MoveCurrentTo(base[base.Count - 1]);
            }

            return false;
        }

        /// <summary>
        /// From position -1 this moves to the first item; on the last item it returns false and
        /// raises no events.
        /// </summary>
        bool ICollectionView.MoveCurrentToNext()
        {
            if (_currentIndex + 1 < base.Count)
            {
                return ((ICollectionView)this).MoveCurrentTo(base[_currentIndex + 1]);
            }

            return false;
        }

        bool ICollectionView.MoveCurrentToPosition(int position)
        {
            if (position >= 0 && position < base.Count)
            {
                return ((ICollectionView)this).MoveCurrentTo(base[position]);
            }

            return false;
        }

        /// <summary>
        /// On the first item, _currentIndex - 1 is -1 and nothing moves.
        /// </summary>
        bool ICollectionView.MoveCurrentToPrevious()
        {
            if (_currentIndex - 1 >= 0)
            {
                return ((ICollectionView)this).MoveCurrentTo(base[_currentIndex - 1]);
            }

            return false;
        }

        /// <summary>
        /// Asks for the current page again as a filter update. It is allowed only while no page
        /// move is in flight, and it does not set IsPageChanging.
        /// </summary>
        public void Refresh()
        {
            GetCurrentPage(true);
        }
        
        public SortDescriptionCollection SortDescriptions
        {
            get { return _sortDescriptionCollection; }
        }

        /// <summary>
        /// The source is this page only, not the whole data set.
        /// </summary>
        IEnumerable ICollectionView.SourceCollection
        {
            get { return this; }
        }

        #endregion

        #region IPagedCollectionView 

        bool IPagedCollectionView.CanChangePage
        {
            get { return true; }
        }

        bool IPagedCollectionView.IsPageChanging
        {
            get { return _isPageChanging; }
        }

        /// <summary>
        /// Counts from the pager when there is one, otherwise from the items held; TotalItemCount
        /// uses the same rule.
        /// </summary>
        int IPagedCollectionView.ItemCount
        {
            get {
                if (this.Pager != null)
                    return this.Pager.Count;
                return base.Count;
            }
        }

        /// <summary>
        /// Each page move writes the pager's index before asking for the page. If a page move is
        /// already in flight, the index still changes but no request goes out.
        /// </summary>
        bool IPagedCollectionView.MoveToFirstPage()
        {
            if (this.Pager != null)
            {
                this.Pager.CurrentPageIndex = 0;
                GetCurrentPage(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// No range check: the index becomes PageCount - 1, e.g. PageCount 4 gives index 3.
        /// </summary>
        bool IPagedCollectionView.MoveToLastPage()
        {
            if (this.Pager != null)
            {
                this.Pager.CurrentPageIndex = this.Pager.PageCount - 1;
                GetCurrentPage(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refuses on the last page, e.g. with PageCount 5 an index of 4 returns false.
        /// </summary>
        bool IPagedCollectionView.MoveToNextPage()
        {
            if (this.Pager != null && (this.Pager.CurrentPageIndex < this.Pager.PageCount - 1))
            {
                this.Pager.CurrentPageIndex += 1;
                GetCurrentPage(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only indexes from 0 to PageCount - 1 are accepted; any other index returns false and
        /// changes nothing.
        /// </summary>
        bool IPagedCollectionView.MoveToPage(int pageIndex)
        {
            if (this.Pager != null && pageIndex < this.Pager.PageCount && pageIndex >= 0)
            {
                this.Pager.CurrentPageIndex = pageIndex;
                GetCurrentPage(false);
                return true;
            }
            return false;
        }

        bool IPagedCollectionView.MoveToPreviousPage()
        {
            if (this.Pager != null && this.Pager.CurrentPageIndex - 1 >= 0)
            {
                this.Pager.CurrentPageIndex -= 1;
                GetCurrentPage(false);
                return true;
            }
            return false;
        }

        event EventHandler<EventArgs> IPagedCollectionView.PageChanged
        {
            add { _pageChanged += value; }
            remove { _pageChanged -= value; }
        }

        event EventHandler<PageChangingEventArgs> IPagedCollectionView.PageChanging
        {
            add { _pageChanging += value; }
            remove { _pageChanging -= value; }
        }

        /// <summary>
        /// 0 when there is no pager.
        /// </summary>
        public int PageIndex
        {
            get {
                if (this.Pager != null)
                    return this.Pager.CurrentPageIndex;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Without a pager the getter reports 25 and the setter does nothing. Setting it neither
        /// requests a page nor raises PropertyChanged.
        /// </summary>
        public int PageSize
        {
            get
            {
                if (this.Pager != null)
                    return this.Pager.PageSize;
                return 25;
            }
            set {
                if (this.Pager != null)
                    this.Pager.PageSize = value;
            }
        }

        public int TotalItemCount
        {
            get {
                if (this.Pager != null)
                    return  this.Pager.Count;
                return base.Count;
            }
        }



        void IDisposable.Dispose()
        {
        }

        #endregion
    }
}
