/*
 * Drives PagerModel paging and sorting end to end against an in-memory action. Start wires an
 * ItemsModel into a Controller and Presenter, and assigning a Pager sends the first GetPage
 * request. ItemsAction records each request, sorts and slices Source by the pager's filters and
 * page index, and finishes with a (page, total) tuple that ItemsModel turns into Pager.Count and
 * the current page. The other tests cover page-count arithmetic, refused page moves, the single
 * pending request rule, how SortDescriptions map onto SortFilters, and a DataContractSerializer
 * round trip of a Pager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Xunit;
using Zalnenor.Mpc.Collections;
using Zalnenor.Mpc.Controllers;
using Zalnenor.Mpc.Events;
using Zalnenor.Mpc.Filters;
using Zalnenor.Mpc.Models;
using Zalnenor.Mpc.Presenters;
using Zalnenor.Mpc.States;

namespace Zalnenor.Mpc.Tests
{
    public class PagingTests
    {
        /// <summary>
        /// 23 items with Ids 1 to 23 and four names from Id mod 4 (Id 4 is n0, Id 5 is n1), so the
        /// default page size of 10 gives three pages, the last holding three.
        /// </summary>
        private static readonly Item[] Source = Enumerable.Range(1, 23).Select(i => new Item { Id = i, Name = "n" + i % 4 }).ToArray();

        public class Item
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        public class KeptFilter : Filter
        {
        }

        // Serves sorted pages of Source; with Hold, only on Reply.
        public class ItemsAction : GetPageAction
        {
            public readonly List<PagerEventArgs> Requests = new List<PagerEventArgs>();
            public bool Hold;
            private ActionResult _reply;

            protected override void OnExecute(PagerEventArgs e)
            {
                Requests.Add(e);
                IEnumerable<Item> items = Source;
                // Sorts are applied last to first; since OrderBy is stable, the first SortFilter
                // ends up as the primary key and ties keep Source order.
                foreach (var sort in (e.Pager.Filters ?? new Filter[0]).OfType<SortFilter>().Reverse())
                {
                    Func<Item, object> key = typeof(Item).GetProperty(sort.PropertyName).GetValue;
                    items = sort.Direction == ListSortDirection.Ascending ? items.OrderBy(key) : items.OrderByDescending(key);
                }
                var page = items.Skip(e.Pager.CurrentPageIndex * e.Pager.PageSize).Take(e.Pager.PageSize).ToArray();
                _reply = new ActionResult { Successful = true, Result = (page, Source.Length) };
                // With Hold the result waits for Reply, leaving the request pending.
                if (!Hold)
                    Reply();
            }

            public void Reply()
            {
                Finish(_reply);
            }
        }

        public class ItemsModel : PagerModel<ItemsModel, Item>
        {
            protected override void OnGetPageRequestComplete(ActionResult actionResult)
            {
                // Casts back the tuple ItemsAction built; any other Result shape would throw here.
                var (page, total) = ((Item[], int))actionResult.Result;
                Items.Pager.Count = total;
                Items.FillCurrentPage(page);
            }
        }

        private static ItemsModel Start(ItemsAction action)
        {
            var model = new ItemsModel { ItemName = "items", GetPageAction = action };
            new Presenter { Controller = new Controller { Models = { model } } };
            // Assigning the Pager sends the first request, so one is already recorded when Start
            // returns.
            model.Items.Pager = new Pager(typeof(Item));
            return model;
        }

        private static IEnumerable<string> Sorts(Pager pager) => pager.Filters.OfType<SortFilter>().Select(f => f.PropertyName + " " + f.Direction);

        [Fact]
        public void AppPagesAndSortsItsListThroughPagerModel()
        {
            var action = new ItemsAction();
            var model = Start(action);
            var items = model.Items;
            var view = (IPagedCollectionView)items;
            var changing = new List<int>();
            var changed = 0;
            view.PageChanging += (s, e) => changing.Add(e.NewPageIndex);
            view.PageChanged += (s, e) => changed++;

            Assert.Single(action.Requests);
            Assert.Equal(Source.Take(10), items);
            Assert.Equal(23, view.TotalItemCount);
            Assert.Same(Source[0], items.CurrentItem);

            Assert.True(view.MoveToNextPage());
            Assert.Equal(Source.Skip(10).Take(10), items);
            Assert.True(view.MoveToLastPage());
            Assert.Equal(Source.Skip(20), items);
            Assert.True(view.MoveToPage(1));
            Assert.Same(Source[10], items.CurrentItem);
            Assert.Equal(3, changed);
            // One initial request plus one per accepted move.
            Assert.Equal(4, action.Requests.Count);

            items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Descending));
            Assert.True(action.Requests.Last().FilterUpdate);
            // Name descending puts the six n3 Ids first, then n2 (2 to 22), n1, n0, each tie in Id
            // order; the pager stays on page 1, so rows 10 to 19 give 18, 22, then the six n1 Ids
            // and 4, 8.
            Assert.Equal(new[] { 18, 22, 1, 5, 9, 13, 17, 21, 4, 8 }, items.Select(i => i.Id));
            // PageChanging fired only for the three moves; the sort raised none.
            Assert.Equal(new[] { 1, 2, 1 }, changing);

            model.Clear();
            Assert.Empty(items);
            // Clear empties the list without asking for a new page.
            Assert.Equal(5, action.Requests.Count);
        }

        /// <summary>
        /// Worked: 21 over 10 rounds up to 3, 12 over 5 to 3, and 0 still gives one page.
        /// </summary>
        [Theory]
        [InlineData(0, 10, 1)]
        [InlineData(20, 10, 2)]
        [InlineData(21, 10, 3)]
        [InlineData(12, 5, 3)]
        public void PageCountIsCountOverPageSizeRoundedUpAndAtLeastOne(int count, int pageSize, int pageCount)
        {
            // Count is set first: the last row needs PageSize to recount it.
            Assert.Equal(pageCount, new Pager(typeof(Item)) { Count = count, PageSize = pageSize }.PageCount);
        }

        [Fact]
        public void PageMovesStopAtTheFirstAndLastPage()
        {
            // 25 items in pages of 10: Previous on page 0 and Next on page 2 both leave the index
            // where it is.
            var pager = new Pager(typeof(Item)) { Count = 25 };
            pager.Previous();
            var first = pager.CurrentPageIndex;
            pager.Last();
            pager.Next();
            Assert.Equal((0, 2), (first, pager.CurrentPageIndex));

            var action = new ItemsAction();
            var view = (IPagedCollectionView)Start(action).Items;
            Assert.False(view.MoveToPreviousPage());
            Assert.False(view.MoveToPage(-1));
            Assert.False(view.MoveToPage(3));
            Assert.True(view.MoveToPage(2));
            Assert.False(view.MoveToNextPage());
            // Refused moves send nothing: only the first page and the move to page 2 were
            // requested.
            Assert.Equal(2, action.Requests.Count);
        }

        [Fact]
        public void NoRequestIsSentWhileOneIsPendingUntilFilledOrReset()
        {
            var action = new ItemsAction { Hold = true };
            var items = Start(action).Items;
            var view = (IPagedCollectionView)items;
            // The first request is still held, so the view reports a page change in progress and
            // ignores both the move and Refresh.
            Assert.True(view.IsPageChanging);
            view.MoveToNextPage();
            items.Refresh();
            Assert.Single(action.Requests);

            action.Reply();
            Assert.False(view.IsPageChanging);
            view.MoveToNextPage();
            Assert.Equal(2, action.Requests.Count);

            // The second request is still held; Reset drops that pending state so the next move is
            // sent.
            items.Reset();
            Assert.False(view.IsPageChanging);
            Assert.True(view.MoveToFirstPage());
            Assert.Equal(3, action.Requests.Count);
        }

        [Fact]
        public void SortDescriptionsBecomeSortFiltersInOrderBesideOtherFilters()
        {
            var action = new ItemsAction();
            var items = Start(action).Items;
            var kept = new KeptFilter();
            items.Pager.Filters = new Filter[] { kept };
            items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Descending));
            items.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
            Assert.Equal(new[] { "Name Descending", "Id Ascending" }, Sorts(items.Pager));

            items.SortDescriptions.RemoveAt(0);
            items.SortDescriptions.Clear();
            // Removing every sort description strips only SortFilters, leaving the non-sort filter
            // in place.
            Assert.Equal(new Filter[] { kept }, items.Pager.Filters);
            // Five requests: the first page, then one per sort change; assigning Filters directly
            // sent none.
            Assert.Equal(5, action.Requests.Count);
        }

        [Fact]
        public void PagerWithSortFiltersSurvivesDataContractSerializer()
        {
            var pager = new Pager(typeof(Item)) { Count = 12, PageSize = 5, CurrentPageIndex = 2 };
            // The second SortFilter leaves Direction unset, which is Ascending as the enum's zero
            // value.
            pager.Filters = new Filter[] { new SortFilter { PropertyName = "Name", Direction = ListSortDirection.Descending }, new SortFilter { PropertyName = "Id" } };
            var serializer = new DataContractSerializer(typeof(Pager));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, pager);
            stream.Position = 0;
            var back = (Pager)serializer.ReadObject(stream);

            // Count 12 in pages of 5 still gives PageCount 3 after deserializing.
            Assert.Equal(new[] { 12, 5, 2, 3 }, new[] { back.Count, back.PageSize, back.CurrentPageIndex, back.PageCount });
            Assert.Equal(typeof(Item), back.Type);
            Assert.Equal(new[] { "Name Descending", "Id Ascending" }, Sorts(back));
        }
    }
}
