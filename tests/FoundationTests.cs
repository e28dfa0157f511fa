/*
 * Checks VirtualizingCollection's paging and Refresh against a counting provider, and that
 * DbConnectionString parses a connection string and builds it back.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using AmpliCommonControls.DbConnectionControls;
using Utilities.DataVirtualization;
using Xunit;

namespace Tests
{
    public class FoundationTests
    {
        /// <summary>
        /// Serves the numbers 0 to Total - 1 and logs where each fetch starts, so the test can see
        /// which pages were loaded.
        /// </summary>
        private class CountingProvider : IItemsProvider<int>
        {
            public int Total;
            public readonly List<int> FetchedStarts = new List<int>();

            public int FetchCount()
            {
                return Total;
            }

            public IList<int> FetchRange(int startIndex, int count)
            {
                FetchedStarts.Add(startIndex);
                // The count is cut to what remains, e.g. start 20 with count 10 and Total 25 gives
                // five items.
                return Enumerable.Range(startIndex, System.Math.Min(count, Total - startIndex)).ToList();
            }
        }

        [Fact]
        public void VirtualizingCollectionLoadsPagesOnDemandAndRefreshRereads()
        {
            CountingProvider provider = new CountingProvider { Total = 25 };
            // Page size 10: 25 items make pages starting at 0, 10 and 20.
            VirtualizingCollection<int> items = new VirtualizingCollection<int>(provider, 10);

            Assert.Equal(25, items.Count);
            Assert.Equal(23, items[23]);
            // Reading index 23 loads only the page starting at 20.
            Assert.Equal(new[] { 20 }, provider.FetchedStarts);
            Assert.Equal(21, items[21]);
            Assert.Equal(new[] { 20 }, provider.FetchedStarts);
            Assert.Equal(Enumerable.Range(0, 25), items.ToList());
            // Enumerating loads the two missing pages; page 20 is served from what was already
            // loaded.
            Assert.Equal(new[] { 20, 0, 10 }, provider.FetchedStarts);

            NotifyCollectionChangedAction? raised = null;
            items.CollectionChanged += (s, e) => raised = e.Action;
            provider.Total = 5;
            // Refresh reads the count again and drops the loaded pages, so page 0 is fetched anew,
            // and it raises Reset.
            items.Refresh();
            Assert.Equal(NotifyCollectionChangedAction.Reset, raised);
            Assert.Equal(5, items.Count);
            Assert.Equal(4, items[4]);
            Assert.Equal(0, provider.FetchedStarts.Last());
            // With five items, index 5 is out of range.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => items[5]);
        }

        [Fact]
        public void DbConnectionStringRoundTripsItsFields()
        {
            // The quoted password keeps its ";" and "=" as data.
            DbConnectionString parsed = new DbConnectionString("Server=127.0.0.1;Port=3306;Database=methodics;User Id=publisher;Password=\"a;b=c\"");
            Assert.Equal("127.0.0.1", parsed.Server);
            Assert.Equal("3306", parsed.Port);
            Assert.Equal("methodics", parsed.Database);
            Assert.Equal("publisher", parsed.UserId);
            Assert.Equal("a;b=c", parsed.Password);

            parsed.Server = "db.local";
            DbConnectionString again = new DbConnectionString(parsed.ToString());
            Assert.Equal("db.local", again.Server);
            Assert.Equal("a;b=c", again.Password);
            // ToString output parses back to the same string.
            Assert.Equal(parsed.ToString(), again.ToString());
        }
    }
}
