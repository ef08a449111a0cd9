// Stand-in for the Silverlight runtime, which does not run here: collection views and paging (System.ComponentModel).
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;

namespace System.ComponentModel
{
    public delegate void CurrentChangingEventHandler(object sender, CurrentChangingEventArgs e);

    public class CurrentChangingEventArgs : EventArgs
    {
        public CurrentChangingEventArgs(bool isCancelable)
        {
            IsCancelable = isCancelable;
        }

        public bool IsCancelable { get; }

        /// <summary>
        /// Cancel can be set here even when IsCancelable is false. In Silverlight, setting it on an
        /// event that cannot be canceled throws InvalidOperationException.
        /// </summary>
        public bool Cancel { get; set; }
    }

    public class PageChangingEventArgs : CancelEventArgs
    {
        public PageChangingEventArgs(int newPageIndex)
        {
            NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; }
    }

    public struct SortDescription
    {
        public SortDescription(string propertyName, ListSortDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; }

        public ListSortDirection Direction { get; }
    }

    /// <summary>
    /// This class is empty here. The library's GroupDescription declares an abstract
    /// GroupNameFromItem and a GroupNames collection, so no grouping can be described with this
    /// stub.
    /// </summary>
    public abstract class GroupDescription
    {
    }

    public class SortDescriptionCollection : Collection<SortDescription>, INotifyCollectionChanged
    {
        private NotifyCollectionChangedEventHandler collectionChanged;

        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            add { collectionChanged += value; }
            remove { collectionChanged -= value; }
        }

        protected override void InsertItem(int index, SortDescription item)
        {
            base.InsertItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void RemoveItem(int index)
        {
            SortDescription old = this[index];
            base.RemoveItem(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old, index));
        }

        protected override void SetItem(int index, SortDescription item)
        {
            SortDescription old = this[index];
            base.SetItem(index, item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, old, index));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            collectionChanged?.Invoke(this, e);
        }
    }

    public interface ICollectionView : IEnumerable, INotifyCollectionChanged
    {
        bool CanFilter { get; }

        bool CanGroup { get; }

        bool CanSort { get; }

        CultureInfo Culture { get; set; }

        object CurrentItem { get; }

        int CurrentPosition { get; }

        Predicate<object> Filter { get; set; }

        ObservableCollection<GroupDescription> GroupDescriptions { get; }

        ReadOnlyObservableCollection<object> Groups { get; }

        bool IsCurrentAfterLast { get; }

        bool IsCurrentBeforeFirst { get; }

        bool IsEmpty { get; }

        SortDescriptionCollection SortDescriptions { get; }

        IEnumerable SourceCollection { get; }

        event EventHandler CurrentChanged;

        event CurrentChangingEventHandler CurrentChanging;

        bool Contains(object item);

        IDisposable DeferRefresh();

        bool MoveCurrentTo(object item);

        bool MoveCurrentToFirst();

        bool MoveCurrentToLast();

        bool MoveCurrentToNext();

        bool MoveCurrentToPosition(int position);

        bool MoveCurrentToPrevious();

        void Refresh();
    }

    public interface IPagedCollectionView
    {
        bool CanChangePage { get; }

        bool IsPageChanging { get; }

        int ItemCount { get; }

        int PageIndex { get; }

        int PageSize { get; set; }

        int TotalItemCount { get; }

        event EventHandler<EventArgs> PageChanged;

        event EventHandler<PageChangingEventArgs> PageChanging;

        bool MoveToFirstPage();

        bool MoveToLastPage();

        bool MoveToNextPage();

        bool MoveToPage(int pageIndex);

        bool MoveToPreviousPage();
    }
}
